/*
 * Tests the Couchbase Lite document layer against a local database in a fresh temporary folder for
 * each test instance; Dispose deletes that folder. TestDb supplies the names and an optional
 * continuous replicator. Item and Part are a sample owner document with an owned child collection.
 * OpenAsync creates a TestDb and opens it on the folder. The tests cover saving, reading back
 * after a reopen, delete markers, collection saves that delete removed items, type-filtered
 * queries, owner assignment, the typed getter and setter extensions, and replication going offline
 * when the sync endpoint cannot be reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;
using DorvaLix.Couchbase;
using Xunit;

namespace Elravan.Tests.Couchbase
{
    public class CouchbaseTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test opens its database in its
        /// own folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cbtest-" + Guid.NewGuid());

        /// <summary>
        /// Runs after each test. The tests close their database first, and then the recursive
        /// delete removes the files left in the folder.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private class TestDb : DatabaseBase
        {
            public TestDb(DatabaseManager manager) : base(manager) { }
            public Uri Endpoint { get; set; }
            public override string DatabaseName => "test";
            public override string SyncGatewayName => "test";
            public override string BucketName => "test";
            /// <summary>
            /// With no Endpoint the configuration is null, and the database opens without
            /// replication. With an Endpoint, replication is continuous, so it keeps running and
            /// reporting activity until it is stopped.
            /// </summary>
            protected override ReplicatorConfiguration GetReplicatorConfiguration() =>
                Endpoint == null ? null : new ReplicatorConfiguration(Database, new URLEndpoint(Endpoint)) { Continuous = true };
            protected override void SetupDatabase() { }
        }

        public class Item : DocumentBase
        {
            public Item() : this(nameof(Item)) { }
            /// <summary>
            /// Parts is created in the constructor with this item as owner, so parts added to it
            /// take this item as their Owner.
            /// </summary>
            public Item(string type) : base(type) => Parts = new DocumentCollectionOwned<Item, Part>(this);
            public string Name { get; set; }
            public int? Count { get; set; }
            public DocumentCollectionOwned<Item, Part> Parts { get; }

            /// <summary>
            /// The base reads the shared fields first. GetListOwned then rebuilds Parts and passes
            /// this item, so each loaded part gets it as owner.
            /// </summary>
            public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
            {
                base.FromDocument(doc, database);
                Name = doc.GetString(nameof(Name));
                Count = doc.GetIntOptional(nameof(Count));
                doc.GetListOwned(Parts, nameof(Parts), database, this);
            }

            /// <summary>
            /// Fields are written under the same names FromDocument reads, so a save and a load
            /// carry Name, Count and the parts list across.
            /// </summary>
            public override MutableDocument ToDocument()
            {
                var doc = base.ToDocument();
                doc.SetString(nameof(Name), Name);
                doc.SetIntOptional(nameof(Count), Count);
                doc.SetList(nameof(Parts), Parts);
                return doc;
            }
        }

        public class Part : DocumentBaseOwned<Item>
        {
            /// <summary>
            /// The parameterless constructor leaves the owner null. Adding the part to an owner's
            /// collection sets it.
            /// </summary>
            public Part() : this(null) { }
            public Part(Item owner) : base(owner, nameof(Part)) { }
        }

        private async Task<TestDb> OpenAsync(DatabaseManager manager = null, Uri endpoint = null)
        {
            // A manager is created when none is given. Without an endpoint the database gets no
            // replicator.
            var db = new TestDb(manager ?? new DatabaseManager("http://localhost:4984/")) { Endpoint = endpoint };
            await db.OpenAsync(_dir);
            return db;
        }

        [Fact]
        public async Task DocumentIsSavedReadBackAfterReopenAndDeleted()
        {
            var db = await OpenAsync();
            var item = new Item { RowId = Guid.NewGuid(), Name = "Alpha", Count = 3 };
            item.Parts.Add(new Part());
            Assert.True(db.Save(item));
            // Closing and reopening the same folder shows the document was written to disk, not
            // just held in memory.
            db.Close();
            await db.OpenAsync(_dir);

            // The document id is the type name, a tilde and the RowId, so the item can be fetched
            // by building that string.
            var back = db.Get<Item>($"Item~{item.RowId}");
            Assert.Equal(("Alpha", 3), (back.Name, back.Count));
            // The loaded part's Owner is the very instance that was loaded, not a separate copy.
            Assert.Same(back, Assert.Single(back.Parts).Owner);
            Assert.False(db.IsDeleted(item.Id));

            // Deleting leaves a marker behind. Get then returns null, IsDeleted turns true, and a
            // second Delete reports false.
            Assert.True(db.Delete(back));
            Assert.Null(db.Get<Item>(item.Id));
            Assert.True(db.IsDeleted(item.Id));
            Assert.False(db.Delete(back));
            db.Close();
        }

        [Fact]
        public async Task CollectionSaveDeletesRemovedAndClearedItems()
        {
            var db = await OpenAsync();
            var items = Enumerable.Range(0, 3).Select(i => new Item { RowId = Guid.NewGuid(), Name = "n" + i }).ToArray();
            var list = new DocumentCollection<Item>();
            var changes = 0;
            // The second, empty handler shows that other subscribers do not change the count.
            // AddItems raises one change per item, three in all.
            list.CollectionChanged += (s, e) => changes++;
            list.CollectionChanged += (s, e) => { };
            list.AddItems(items);
            Assert.Equal(3, changes);
            // The first Save writes all three items. After Remove, the next Save deletes the
            // removed document and keeps the others.
            list.Save(db);
            list.Remove(items[1]);
            list.Save(db);

            Assert.Null(db.Get<Item>(items[1].Id));
            Assert.NotNull(db.Get<Item>(items[0].Id));
            Assert.Same(items[2], list.FindById(items[2].RowId));

            // Clear followed by Save deletes every document the list held.
            list.Clear();
            list.Save(db);
            Assert.All(items, i => Assert.Null(db.Get<Item>(i.Id)));
            db.Close();
        }

        [Fact]
        public async Task QueryByTypeFilterOrdersAndLimits()
        {
            var db = await OpenAsync();
            foreach (var name in new[] { "c", "a", "b" })
                db.Save(new Item { RowId = Guid.NewGuid(), Name = name });
            // This document's type shares the Item prefix. The descending query below would put
            // "z" first if the Item id filter matched it.
            db.Save(new Item("ItemLine") { RowId = Guid.NewGuid(), Name = "z" });

            // Sorting descending by Name with a limit of two gives c and b. Each result's id is
            // passed back to Get to load the item.
            var names = QueryBuilder.Select(SelectResult.Expression(Meta.ID).As("id"))
                .From(DataSource.Database(db.Database))
                .Where(DatabaseBase.CreateDocumentTypeIdFilter(nameof(Item)))
                .OrderBy(Ordering.Property(nameof(Item.Name)).Descending())
                .Limit(Expression.Int(2))
                .Execute().Select(r => db.Get<Item>(r.GetId()).Name);
            Assert.Equal(new[] { "c", "b" }, names);

            // With an alias, both filter helpers take the alias as their second argument. OR-ing
            // the ItemLine type match with the Item id filter counts all four documents.
            var count = QueryBuilder.Select(SelectResult.Expression(Function.Count(Meta.ID.From("x"))).As("n"))
                .From(DataSource.Database(db.Database).As("x"))
                .Where(DatabaseBase.CreateWhereDocumentTypeEquals("ItemLine", "x").Or(DatabaseBase.CreateDocumentTypeIdFilter(nameof(Item), "x")))
                .Execute().Single().GetInt("n");
            Assert.Equal(4, count);
            db.Close();
        }

        [Fact]
        public async Task OwnedDocumentsTakeTheirOwner()
        {
            var db = await OpenAsync();
            var owner = new Item { RowId = Guid.NewGuid() };
            // The part starts with a different owner. Adding it to another owner's collection
            // replaces that owner, as the Same check shows.
            var part = new Part(new Item()) { RowId = Guid.NewGuid() };
            new DocumentCollectionOwned<Item, Part>(owner) { part };
            Assert.Same(owner, part.Owner);

            // GetOwned attaches the given owner to the loaded part, and it returns null when the
            // id does not exist.
            db.Save(part);
            Assert.Same(owner, db.GetOwned<Part, Item>(part.Id, owner).Owner);
            Assert.Null(db.GetOwned<Part, Item>("Part~missing", owner));
            db.Close();
        }

        [Fact]
        public void ExtensionGettersReadWhatSettersWroteAndRejectBadValues()
        {
            var link = new Item { RowId = Guid.NewGuid() };
            var when = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.Zero);
            // The extension methods are tested on an in-memory document that is never saved, so no
            // database is opened.
            var doc = new MutableDocument("d");
            doc.SetDocumentLink("link", link);
            doc.SetDate("when", when);
            doc.SetString("bad", "no-guid");
            doc.SetIntOptional("none", null);
            doc.SetGuid("g", link.RowId);

            // Setting RowId alone gives Id its type-tilde-RowId form, which the link stores.
            Assert.Equal($"Item~{link.RowId}", link.Id);
            // A link reads back as the type name and the RowId. A value that is not a link gives a
            // pair of nulls.
            Assert.Equal(("Item", (Guid?)link.RowId), doc.GetDocumentLink("link"));
            Assert.Equal(((string)null, (Guid?)null), doc.GetDocumentLink("bad"));
            Assert.Equal(when, doc.GetDateOptional("when"));
            // A string that is neither a date nor a GUID gives null from the optional getters.
            // GetGuidRequired throws ArgumentException for a missing key and FormatException for a
            // malformed value.
            Assert.Null(doc.GetDateOptional("bad"));
            Assert.Null(doc.GetGuid("bad"));
            Assert.Equal(link.RowId, doc.GetGuidRequired("g"));
            Assert.Throws<ArgumentException>(() => doc.GetGuidRequired("missing"));
            Assert.Throws<FormatException>(() => doc.GetGuidRequired("bad"));
            Assert.Null(doc.GetIntOptional("none"));
            // ToWhereClause lowercases the text and puts a backslash before each apostrophe and
            // each backslash.
            Assert.Equal("o\\'neil\\\\x", "O'Neil\\x".ToWhereClause());
        }

        [Fact]
        public async Task UnreachableSyncEndpointGoesOfflineThenReachesTheErrorHandler()
        {
            // The manager points at a local port expected to have no listener, so replication
            // cannot connect.
            var manager = new DatabaseManager("http://localhost:1/");
            // RunContinuationsAsynchronously keeps the awaiting test from continuing inside the
            // event handler's call.
            var offline = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var db = new TestDb(manager) { Endpoint = manager.GetDatabaseUri("test") };
            db.PropertyChanged += (s, e) =>
            {
                // Offline is detected through the BusyMessage change event instead of polling
                // ActivityLevel.
                if (e.PropertyName == nameof(DatabaseBase.BusyMessage) && db.BusyMessage == "Offline")
                    offline.TrySetResult(true);
            };
            await db.OpenAsync(_dir);
            // Each wait is capped at thirty seconds, so a replicator that never reports fails the
            // test instead of hanging it.
            await offline.Task.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.Equal(ReplicatorActivityLevel.Offline, db.ActivityLevel);

            var error = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler is attached only after the database goes offline. The test passes only
            // if DatabaseError is raised again after that point.
            manager.DatabaseError += (s, e) => error.TrySetResult(e.Exception);
            Assert.NotNull(await error.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            db.StopReplicator();
            db.Close();
        }
    }
}
