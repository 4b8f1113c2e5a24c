using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Couchbase.Lite;
using Couchbase.Lite.Query;

using DorvaLix.Couchbase;
using Elravan.API.Data.Communication;
using Elravan.API.Search;
using Elravan.Couchbase.Communication;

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
            // The record lives in the signed-in user's own Communication list, where User reads it;
            // ClearedOn is stamped with the current time only when the message is already read,
            // otherwise it stays null so the message still counts as uncleared.
            var user = (Couchbase.User.User)Manager.User;
            var comm = user.Communication.FirstOrDefault(c => c.MessageId == message.RowId);
            if (comm == null)
                user.Communication.Add(comm = new UserCommunication(user) { MessageId = message.RowId, PresentedOn = DateTimeOffset.Now });
            if (isRead)
                comm.ClearedOn = DateTimeOffset.Now;
            // The user is saved before the record is returned, so the caller gets the stored object.
            this.Save(user);
            return comm;
        }

        /// <summary>
        /// Finds the messages of an area (any area when NotSet) shown between the start and end
        /// dates, for the given app version; with a user, the messages that user cleared are left
        /// out.
        /// </summary>
        public async Task<IList<IMessage>> FindMessagesAsync(MessageSearchOptions options)
        {
            var results = new List<IMessage>();
            var user = options.UserId.HasValue ? await GetUserAsync(options.UserId.Value).ConfigureAwait(false) as Couchbase.User.User : null;
            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    throw new NotImplementedException("FindMessagesAsync on server is not yet implemented!");
                case QuerySources.Mobile:
                    var where = CreateDocumentTypeIdFilter(nameof(Message));
                    if (options.Area != MessageAreas.NotSet)
                        where = where.And(Expression.Property(nameof(Message.Area)).EqualTo(Expression.Int((int)options.Area)));
                    using (var query = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database)).Where(where))
                    {
                        foreach (var row in await query.ExecuteAsync().ConfigureAwait(false))
                        {
                            var message = Get<Message>(row.GetId());
                            if ((options.EndDate.HasValue && message.StartDate > options.EndDate)
                                || (options.StartDate.HasValue && message.EndDate < options.StartDate)
                                || (!string.IsNullOrEmpty(message.Version) && options.Version != null && message.Version != options.Version))
                                continue;
                            if (user != null && user.Communication.Any(c => c.MessageId == message.RowId && c.ClearedOn != null))
                                continue;
                            results.Add(message);
                        }
                    }
                    break;
            }
            return results;
        }
    }
}
