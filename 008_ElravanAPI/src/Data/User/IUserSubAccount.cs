/*
 * Links a parent user to a sub-user, with notes and an isolated flag. UserId is read-only, while
 * SubUserId is settable.
 */
using System;

namespace Elravan.API.Data.User
{
    public interface IUserSubAccount : IDataObjectCreateModify, IDataObject
    {
        Guid UserId { get; }

        Guid SubUserId { get; set; }

        String Notes { get; set; }

        Boolean IsIsolated { get; set; }
    }
}
