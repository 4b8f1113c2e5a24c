/*
 * Read-only view of a friend: a user id, an email and a first and last name.
 */
using System;

namespace Elravan.API.Data.User
{
    public interface IFriend : IDataObject
    {
        Guid UserId { get; }

        String Email { get; }

        String FirstName { get; }

        String LastName { get; }
    }
}
