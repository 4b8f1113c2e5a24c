using System;
using System.Collections.Generic;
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
            // ClearedOn is stamped with the current time only when the message is already read;
            // otherwise it stays null so the message still counts as uncleared.
            var comm = new UserCommunication(this.Manager.User as Couchbase.User.User) { MessageId = message.RowId, ClearedOn = isRead ? DateTimeOffset.Now : (DateTimeOffset?)null };
            // The record is saved before it is returned, so the caller gets the stored object.
            this.Save(comm);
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
                            if (options.UserId.HasValue && Database.GetDocument($"{nameof(UserCommunication)}~{options.UserId}~{message.RowId}")?.GetDateOptional(nameof(UserCommunication.ClearedOn)) != null)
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
