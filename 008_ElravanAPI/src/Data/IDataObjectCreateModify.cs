/*
 * Audit stamps: creation date and user are required, while modify date and user are nullable for
 * records never changed.
 */
using System;

namespace Elravan.API.Data
{
    public interface IDataObjectCreateModify : IDataObject
    {
        DateTimeOffset CreateDate { get; set; }
        Guid CreateUserId { get; set; }
        DateTimeOffset? ModifyDate { get; set; }
        Guid? ModifyUserId { get; set; }
    }
}
