/*
 * Holds the settings for one kind of user: descriptions, option flags, note and search limits, and
 * market options, each mapped to and from a Couchbase Lite document under its property name.
 * Setting RowId places the document in a channel named after its own id. SaveRelations does extra
 * work while ModifyDate is unset: it gathers the ids of all user types from DatabaseCore and sets
 * them as the channels of every message that a search with default options returns, then saves
 * each message. That work runs to completion before SaveRelations returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data.User;
using Elravan.API.Search;
using Elravan.Couchbase.Communication;

namespace Elravan.Couchbase.User
{
    [JsonObject(IsReference = true)]
    public class UserType : CouchbaseDocument, IUserType
    {
        public UserType()
          : base("UserType")
        {
        }

        public override Guid RowId
        {
            get
            {
                return base.RowId;
            }

            set
            {
                // The early return keeps channels from being rebuilt when the same id is set
                // again; any new id replaces the channel list with that id's own channel.
                if (base.RowId == value)
                    return;
                base.RowId = value;
                channels = new string[1] { value.ToChannel() };
            }
        }

        public DateTimeOffset CreateDate { get; set; }
        public Guid CreateUserId { get; set; }
        public DateTimeOffset? ModifyDate { get; set; }
        public Guid? ModifyUserId { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
        public UserTypeOptions Options { get; set; }
        public int NotesPerListingCount { get; set; }
        public int SearchesPerTimeSpan { get; set; }
        public int SearchLimitTimeSpanInHours { get; set; }
        /// <summary>
        /// This int UserTypeId is separate from RowId; users refer to their type by the Guid RowId.
        /// </summary>
        public int UserTypeId { get; set; }
        public MarketBuyerOptions MarketBuyerOption { get; set; }
        public MarketSellerOptions MarketSellerOption { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            CreateDate = doc.GetDate(nameof(CreateDate));
            CreateUserId = doc.GetGuidRequired(nameof(CreateUserId));
            ModifyDate = doc.GetDateOptional(nameof(ModifyDate));
            ModifyUserId = doc.GetGuid(nameof(ModifyUserId));
            Description = doc.GetString(nameof(Description));
            Tag = doc.GetString(nameof(Tag));
            Options = (UserTypeOptions)doc.GetInt(nameof(Options));
            NotesPerListingCount = doc.GetInt(nameof(NotesPerListingCount));
            SearchesPerTimeSpan = doc.GetInt(nameof(SearchesPerTimeSpan));
            SearchLimitTimeSpanInHours = doc.GetInt(nameof(SearchLimitTimeSpanInHours));
            UserTypeId = doc.GetInt(nameof(UserTypeId));
            MarketBuyerOption = (MarketBuyerOptions)doc.GetInt(nameof(MarketBuyerOption));
            MarketSellerOption = (MarketSellerOptions)doc.GetInt(nameof(MarketSellerOption));
        }

        public override MutableDocument ToDocument()
        {
            MutableDocument mutableDocument = base.ToDocument();
            mutableDocument.SetDate(nameof(CreateDate), CreateDate);
            mutableDocument.SetGuid(nameof(CreateUserId), CreateUserId);
            mutableDocument.SetDate(nameof(ModifyDate), ModifyDate);
            mutableDocument.SetGuid(nameof(ModifyUserId), ModifyUserId);
            mutableDocument.SetString(nameof(Description), Description);
            mutableDocument.SetString(nameof(Tag), Tag);
            mutableDocument.SetInt(nameof(Options), (int)Options);
            mutableDocument.SetInt(nameof(NotesPerListingCount), NotesPerListingCount);
            mutableDocument.SetInt(nameof(SearchesPerTimeSpan), SearchesPerTimeSpan);
            mutableDocument.SetInt(nameof(SearchLimitTimeSpanInHours), SearchLimitTimeSpanInHours);
            mutableDocument.SetInt(nameof(UserTypeId), UserTypeId);
            mutableDocument.SetInt(nameof(MarketBuyerOption), (int)MarketBuyerOption);
            mutableDocument.SetInt(nameof(MarketSellerOption), (int)MarketSellerOption);
            return mutableDocument;
        }

        public override void SaveRelations(DatabaseBase database)
        {
            base.SaveRelations(database);
            // The message update runs only when ModifyDate has no value and the database is a
            // DatabaseCore; otherwise only the base relations are saved.
            if (!ModifyDate.HasValue && database is DatabaseCore database1)
            {
                // Task.Run moves the async work to the thread pool so that blocking on it with
                // GetResult does not wait on the caller's synchronization context; any exception
                // inside comes back out of GetResult.
                Task.Run(async () =>
                {
                    var typeIds = new List<string>();
                    foreach (var obj in await database1.GetUserTypesAsync().ConfigureAwait(false))
                        typeIds.Add(obj.RowId.ToString());

                    foreach (Message message in await database1.FindMessagesAsync(new MessageSearchOptions()).ConfigureAwait(false))
                    {
                        // Each message's channel list is replaced with the ids of all user types,
                        // so every earlier channel on the message is dropped.
                        message.channels = typeIds.ToArray();
                        database1.Save(message);
                    }
                }).GetAwaiter().GetResult();
            }
        }
    }
}
