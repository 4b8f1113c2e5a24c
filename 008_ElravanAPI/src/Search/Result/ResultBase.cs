/*
 * Gives search result rows a RowId that raises change notifications, meeting IDataObject for every
 * result that derives from it.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;

namespace Elravan.API.Search.Result
{
    public class ResultBase : BindableBase, IDataObject
    {
        private Guid _rowId;
        public Guid RowId
        {
            get { return _rowId; }
            set { this.SetProperty(ref _rowId, value); }
        }
    }
}
