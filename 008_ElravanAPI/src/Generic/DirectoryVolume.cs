/*
 * A bindable record of one directory volume. The stored fields (IDs, audit dates and users,
 * Quantity, ListingId) are settable through SetProperty, while Title, BookYear and IsMostRecent
 * are fixed by the constructor.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using System;

namespace Elravan.API.Generic
{
    public class DirectoryVolume : BindableCore, IDirectoryVolume
    {
        /// <summary>
        /// The caller supplies these derived values, and nothing here computes them from Volume. A
        /// later change to Volume therefore leaves Title, BookYear and IsMostRecent as they were.
        /// </summary>
        public DirectoryVolume(string title, int bookYear, bool isMostRecent)
        {
            Title = title;
            BookYear = bookYear;
            IsMostRecent = isMostRecent;
        }

        private string _volume;
        public string Volume { get { return _volume; } set { SetProperty(ref _volume, value); } }


        private Guid _rowId;
        public Guid RowId { get { return _rowId; } set { SetProperty(ref _rowId, value); } }

        private DateTimeOffset _createDate;
        public DateTimeOffset CreateDate { get { return _createDate; } set { SetProperty(ref _createDate, value); } }

        private Guid _createUserId;
        public Guid CreateUserId { get { return _createUserId; } set { SetProperty(ref _createUserId, value); } }

        private DateTimeOffset? _modifyDate;
        public DateTimeOffset? ModifyDate { get { return _modifyDate; } set { SetProperty(ref _modifyDate, value); } }

        private Guid? _modifyUserId;
        public Guid? ModifyUserId { get { return _modifyUserId; } set { SetProperty(ref _modifyUserId, value); } }

        private int _quantity;
        public int Quantity { get { return _quantity; } set { SetProperty(ref _quantity, value); } }


        private Guid _listingId;
        public Guid ListingId { get { return _listingId; } set { SetProperty(ref _listingId, value); } }

        /// <summary>
        /// Title, BookYear and IsMostRecent are get-only and assigned only in the constructor.
        /// </summary>
        public string Title { get; }

        public int BookYear { get; }

        public bool IsMostRecent { get; }
    }
}
