using System;

using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Query;

using DorvaLix.Couchbase;

using UserCommunication = Elravan.Couchbase.User.UserCommunication;

namespace Elravan.Couchbase
{
    /// <summary>
    /// Core.User
    /// </summary>
    public partial class DatabaseCore : DatabaseBase, API.Data.IDatabaseCoreBase
    {
        /// <summary>
        /// Persist the operational message.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isRead"></param>
        /// <returns></returns>
        public API.Data.User.IUserCommunication LogMessage(API.Data.Communication.IMessage message, bool isRead)
        {
            // ClearedOn is stamped with the current time only when the message is already read;
            // otherwise it stays null so the message still counts as uncleared.
            var comm = new UserCommunication(this.Manager.User as Couchbase.User.User) { MessageId = message.RowId, ClearedOn = isRead ? DateTimeOffset.Now : (DateTimeOffset?)null };
            // The record is saved before it is returned, so the caller gets the stored object.
            this.Save(comm);
            return comm;
        }
    }
}
