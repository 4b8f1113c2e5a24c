/*
 * Caches users by row id, so each user is loaded from the database at most once per cache unless
 * the lookup finds nothing.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elravan.API.Data.User
{
    public class UserCache
    {
        public UserCache(IDatabaseCoreBase database)
        {
            Database = database;
        }
        public IDatabaseCoreBase Database { get; }

        // key = userRowId, value = user object
        private Dictionary<Guid, IUserBase> _users;

        /// <summary>
        /// A null id returns null. A user the database does not return is not stored, so it is
        /// fetched again on the next call.
        /// </summary>
        public async Task<IUserBase> GetUserAsync(Guid? rowId)
        {
            if (!rowId.HasValue)
                return null;
            else if (_users == null)
                _users = new Dictionary<Guid, IUserBase>();

            if (_users.ContainsKey(rowId.Value))
                return _users[rowId.Value];

            IUserBase user = await Database.GetUserAsync(rowId.Value).ConfigureAwait(false);
            if (user != null)
                _users.Add(rowId.Value, user);

            return user;
        }
    }
}
