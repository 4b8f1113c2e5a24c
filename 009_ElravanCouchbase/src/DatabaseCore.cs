/*
 * Runs the core local database for the signed-in user: it opens it, loads the user record, picks
 * replication channels from that user, builds indexes, and answers favorite and card-group
 * requests. OpenAsync holds back the replicator until the user is loaded, then watches the user's
 * own document. Close removes that watcher. DocumentChanged reloads the user and restarts
 * replication when fields that decide the channels change. Each query method uses GetQuerySource
 * to choose between a N1QL query sent through the cluster and a local QueryBuilder query.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;

using Elravan.API.Data;
using Elravan.API.Exceptions;
using Elravan.API.Search;
using DorvaLix.Couchbase;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Elravan.Couchbase.Data;
using System.ComponentModel;
using Couchbase.Lite.Sync;
using Elravan.Couchbase.EBook;

namespace Elravan.Couchbase;

[Description("Core / User")]
public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
{
	#region Fields

	/// <summary>
	/// Token returned by AddDocumentChangeListener in OpenAsync; Close passes it back to
	/// RemoveChangeListener, and only does so while the database is open.
	/// </summary>
	private ListenerToken _userChangeListener;

	#endregion

	#region Constructors

	public DatabaseCore(DatabaseManager owner) : base(owner) { }

	#endregion

	#region Private Methods

	// note: full text index formats are named "{FT}_{NameName}" instead of "IX_{TableName}_{IndexName}"
	private const string _noteFullTextIndexName = "FTS_Note";
	private const string _contactFullTextIndexName = "FTS_Contact";
	private const string _productFullTextIndexName = "FTS_ProductName";
	private const string _invoiceFullTextIndexName = "FTS_Invoice";

	/// <summary>
	/// Document id of the user record, made by building a User from Manager.UserId and reading its
	/// Id; DocumentChanged ignores every change whose id differs from it.
	/// </summary>
	private string? UserId { get; set; }

	#endregion

	#region Properties

	/// <summary>
	/// The app's manager, which holds the signed-in user and the other databases.
	/// </summary>
	private new Database Manager => (Database)base.Manager;

	public override string DatabaseName => "ElravanCore";

	public override string BucketName => "ElravanCore";

	public override string SyncGatewayName => "core";

	public override string BusyMessage
	{
		get => base.BusyMessage;
		// Only the exact text "Connecting" is replaced with "Busy"; every other value, null
		// included, is passed through unchanged.
		set
		{
			if ("Connecting".Equals(value))
			{
				base.BusyMessage = "Busy";
			}
			else
			{
				base.BusyMessage = value;
			}
		}
	}

	#endregion

	#region Public Methods

	public override async Task OpenAsync(string? pathName)
	{
		// The replicator is started here, after the user is known, so the first sync uses the
		// user's channels and not only the bare user id; only when asked to start on open.
		var startReplicator = AutoStartReplicator;
		AutoStartReplicator = false;

		await base.OpenAsync(pathName);
		// The caller's setting is restored whether or not the database opened, so later opens
		// behave as asked.
		AutoStartReplicator = startReplicator;
		if (IsDatabaseOpen)
		{
			var user = new User.User { RowId = Manager.UserId };
			UserId = user.Id;

			if (Manager is Database database)
			{
				try
				{
					// The user is fetched only when the manager has none yet. Any failure in the
					// lookup or in SetUserAsync is swallowed, so opening goes on and
					// GetReplicatorConfiguration falls back to the single user id channel.
					if (database.User == null)
					{
						user = (User.User)await GetUserAsync(Manager.UserId).ConfigureAwait(false);
						await database.SetUserAsync(user, true).ConfigureAwait(false);
					}
				}
				catch { }
			}

			// Started only after the user is set, so GetReplicatorConfiguration can read the
			// user's channels.
			if (startReplicator)
				RestartReplicator(true);
			_userChangeListener = Database!.AddDocumentChangeListener(UserId!, DocumentChanged);
		}

		// Raised at the end of every OpenAsync, even when the database did not open.
		OpenChangedAfterCheckingForUser?.Invoke(this, EventArgs.Empty);
	}
	public event EventHandler? OpenChangedAfterCheckingForUser;

	public override void Close(bool deleteOnClose = false)
	{
		if (IsDatabaseOpen)
		{
			Database!.RemoveChangeListener(_userChangeListener);
		}

		base.Close(deleteOnClose);
	}

	protected override ReplicatorConfiguration? GetReplicatorConfiguration()
	{
		// Returns null, so nothing is replicated, when the manager is not a Database or no user id
		// is set. A loaded user gives two channels (row id and user type), or three when it has a
		// firm; with no loaded user only the bare user id channel is used.
		if (Manager is Database owner && owner.UserId != System.Guid.Empty)
		{
			var channels = new List<string>();
			if (owner.User != null)
			{
				channels.Add(owner.User.RowId.ToChannel());
				channels.Add(owner.User.UserTypeId.ToChannel());
				if (owner.User.FirmGuid != null)
				{
					channels.Add(owner.User.FirmGuid.Value.ToChannel());
				}
			}
			else
			{
				channels.Add(owner.UserId.ToChannel());
			}

			// Replication is continuous in both directions against the gateway database named by
			// SyncGatewayName.
			return new ReplicatorConfiguration(Database!, new URLEndpoint(Manager.GetDatabaseUri(SyncGatewayName)!))
			{
				Continuous = true,
				ReplicatorType = ReplicatorType.PushAndPull,
				Channels = channels.ToArray(),
				Authenticator = Helpers.GetGatewayAuthenticator()
			};
		}
		return null;
	}

	protected override void SetupDatabase()
	{
		// The value indexes pair a Type equality with a key property, matching lookups that filter
		// on document type and card; the full-text indexes ignore accents, so "cafe" also finds
		// "café".
		Database!.CreateIndex("IX_Note_CardGuid", IndexBuilder
			.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value("Note"))),
				ValueIndexItem.Expression(Expression.Property("CardGuid"))
			)
		);

		var noteFTIndex = IndexBuilder.FullTextIndex(
			FullTextIndexItem.Property("NoteText"),
			FullTextIndexItem.Property("CountryName"),
			FullTextIndexItem.Property("StateName"),
			FullTextIndexItem.Property("CityName"),
			FullTextIndexItem.Property("CompanyName"),
			FullTextIndexItem.Property("ContactName"));

		Database!.CreateIndex(_noteFullTextIndexName, noteFTIndex.IgnoreAccents(true));

		Database!.CreateIndex("IX_Note_ContactId", IndexBuilder
			.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("ContactId"))
			)
		);

		Database!.CreateIndex("IX_Contact_CardGuid", IndexBuilder
			.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value("Contact"))),
				ValueIndexItem.Expression(Expression.Property("CardGuid"))
			)
		);

		var contactFTIndex = IndexBuilder.FullTextIndex(
			FullTextIndexItem.Property("ContactName"),
			FullTextIndexItem.Property("Title"),
			FullTextIndexItem.Property("Email"),
			FullTextIndexItem.Property("Note"));

		Database!.CreateIndex(_contactFullTextIndexName, contactFTIndex.IgnoreAccents(true));

		var productNameFTIndex = IndexBuilder.FullTextIndex(
			FullTextIndexItem.Property("ProductName"));

		Database!.CreateIndex(_productFullTextIndexName, productNameFTIndex.IgnoreAccents(true));

		var invoiceFTIndex = IndexBuilder.FullTextIndex(
			FullTextIndexItem.Property("CompanyName"),
			FullTextIndexItem.Property("Address1"),
			FullTextIndexItem.Property("CityName"),
			FullTextIndexItem.Property("StateName"),
			FullTextIndexItem.Property("ContactName"),
			FullTextIndexItem.Property("InvoiceType"),
			FullTextIndexItem.Property("PoNumber"));

		Database!.CreateIndex(_invoiceFullTextIndexName, invoiceFTIndex.IgnoreAccents(true));
	}

	/// <summary>
	/// Reacts only to changes of the user document. When InUserUpdating is set, one notification is
	/// consumed and the flag cleared, so a change the manager itself wrote is not reloaded.
	/// </summary>
	private async void DocumentChanged(object? sender, DocumentChangedEventArgs e)
	{
		if (e.DocumentID.Equals(UserId))
		{
			if (Manager is Database database)
			{
				if (database.InUserUpdating)
				{
					database.InUserUpdating = false;
					return;
				}

				var previousUser = database.User;
				var user = await GetAsync<User.User>(e.DocumentID);
				// If the user document cannot be read while a user is loaded, the current user is
				// kept.
				if (database.User != null && user == null)
				{
					return;
				}

				bool resetUser = false;
				if (database.User != null)
				{
					// Any change to type, firm or row id changes the channel list; for example a
					// firm going from null to a value adds a firm channel, so replication must
					// restart.
					if (previousUser?.UserTypeId != user?.UserTypeId || previousUser?.FirmGuid != user?.FirmGuid || user?.RowId != previousUser?.RowId)
					{
						resetUser = true;
					}
				}
				else
				{
					resetUser = true;
				}

				// A different number of volumes also forces a restart.
				if (previousUser is User.User pUser && user != null && pUser.Volumes.Count != user.Volumes.Count)
				{
					resetUser = true;
				}

				// The new user is stored before the restart so the new replicator configuration
				// reads it.
				await database.SetUserAsync(user, true);

				if (resetUser)
				{
					RestartReplicator(true);
				}
			}
		}
	}

	#region Favorites

	/// <summary>
	/// The favorite's id comes from the user and card alone, so this is a direct fetch by key;
	/// userId defaults to the signed-in user.
	/// </summary>
	public async Task<IFavorite?> GetFavorite(Guid listingId, Guid? userId = null)
	{
		var fav = new Favorite { UserId = userId ?? Manager.UserId, CardGuid = listingId };
		return await GetAsync<Favorite>(fav.Id);
	}

	public async Task<IEnumerable<IFavorite>> GetFavorites(MyFavoritesSearchOptions options)
	{
		var favs = new DocumentCollection<Favorite>();
		var db = Manager as Database;

		// Any source other than Server or Mobile leaves the result empty.
		switch (GetQuerySource(false))
		{
			case QuerySources.Server:
				// Favorite ids take the form "Favorite~{user}~{card}": the LIKE prefix returns all
				// of a user's favorites, and a CardGuid narrows it to the single id
				// "Favorite~U~C".
				var where = $"meta().id LIKE 'Favorite~{options.UserId ?? Manager.UserId}~%'";
				if (options.CardGuid != null)
				{
					where = $"meta().id = 'Favorite~{options.UserId ?? Manager.UserId}~{options.CardGuid.Value}'";
				}

				// This path sorts newest first and applies LimitString, but it does not honour
				// LoadCards.
				var serverResults = await this.Manager.TheCluster!.QueryAsync<dynamic>($"SELECT * FROM {BucketName} AS Favorite WHERE {where} ORDER BY CreateDate DESC{options.LimitString}");
				await favs.AddQueryResults(serverResults);
				break;
			case QuerySources.Mobile:
				var localWhere = Meta.ID.Like(Expression.String($"Favorite~{options.UserId ?? Manager.UserId}~%"));
				if (options.CardGuid != null)
				{
					localWhere = Meta.ID.EqualTo(Expression.String($"Favorite~{options.UserId ?? Manager.UserId}~{options.CardGuid.Value}"));
				}

				using (var query = QueryBuilder
					.Select(
						SelectResult.Expression(Meta.ID))
					.From(DataSource.Database(Database!))
					.Where(localWhere))
				{
					// The local path applies no order or limit. With LoadCards, favorites whose
					// card cannot be found are dropped, and none are added when the manager is not
					// a Database.
					foreach (var result in query.Execute())
					{
						var fav = new Favorite();
						fav.FromDocument(Database!.GetDocument(result.GetId())!, this);
						if (options.LoadCards)
						{
							if (db != null)
							{
								fav.Listing = await db.GetCardAsync(fav.CardGuid, fav.IsUserCard).ConfigureAwait(false);
								if (fav.Listing != null)
								{
									favs.Add(fav);
								}
							}
						}
						else
						{
							favs.Add(fav);
						}
					}
				}
				break;
		}

		return favs!;
	}

	/// <summary>
	/// Returns true only when something changed; it returns false when removing a missing favorite
	/// or adding one that already exists.
	/// </summary>
	public async Task<bool> AddFavorite(Guid cardGuid, bool isUserCard, bool remove = false, Guid? userId = null)
	{
		var favorite = await GetFavorite(cardGuid, userId) as Favorite;
		var exists = favorite != null;

		if (remove)
		{
			if (!exists)
			{
				return false;
			}

			await DeleteAsync(favorite!);
		}
		else
		{
			if (exists)
			{
				return false;
			}

			favorite = new Favorite()
			{
				RowId = System.Guid.NewGuid(),
				CardGuid = cardGuid,
				UserId = userId ?? Manager.UserId,
				IsUserCard = isUserCard
			};

			await SaveAsync(favorite);
		}
		return true;
	}
	#endregion

	#region Card Groups

	/// <summary>
	/// Ordinary cards are read from the EBook listing store; user cards live here under the id
	/// built from their row id.
	/// </summary>
	public async Task<ICard?> GetCardAsync(Guid rowId, bool isUser = false)
	{
		if (!isUser)
		{
			return await Manager.EBook.GetListingAsync(rowId).ConfigureAwait(false);
		}

		return await GetAsync<UserCard>(new UserCard { RowId = rowId }.Id).ConfigureAwait(false);
	}

	public async Task<ICardGroup?> GetGroupAsync(Guid? rowId)
	{
		if (rowId == null)
		{
			return null;
		}

		return await GetAsync<UserCardGroup>(new UserCardGroup { RowId = rowId.Value }.Id).ConfigureAwait(false);
	}

	/// <summary>
	/// Counts the grouping documents stored under this firm and group. With none, the group is
	/// deleted outright; otherwise it is only marked inactive and stamped, so its cards keep a
	/// valid group. Throws UserFirmNotSetException when the user has no firm. For example, three
	/// groupings give SetInactive.
	/// </summary>
	public async Task<DeleteResults> DeleteGroupAsync(Guid? rowId)
	{
		var cardGroup = await GetGroupAsync(rowId).ConfigureAwait(false) as UserCardGroup;
		if (cardGroup == null)
		{
			return DeleteResults.NotFound;
		}

		var firmGuid = Manager.User?.FirmGuid ?? throw new UserFirmNotSetException();
		int listingCount = 0;
		switch (GetQuerySource(false))
		{
			case QuerySources.Server:
				var results = await Manager.TheCluster!.QueryAsync<dynamic>($@"SELECT COUNT(CardGuid) AS Count FROM `{BucketName}`
									WHERE meta().id LIKE 'UserCardGrouping~{firmGuid}~{rowId}~%'")
									.ConfigureAwait(false);
				QueryHelpers.CheckQueryResult(results);
				var rows = await results.ToArrayAsync().ConfigureAwait(false);
				// The count stays 0, and the group is deleted, unless exactly one row comes back.
				if (rows.Length == 1)
				{
					listingCount = rows[0].Count;
				}
				break;
			case QuerySources.Mobile:
				foreach (var row in QueryBuilder.Select(
							SelectResult.Expression(Function.Count(Expression.Property("CardGuid"))).As("Count"))
							.From(DataSource.Database(Database!))
							.Where(Meta.ID.Like(Expression.String($"UserCardGrouping~{firmGuid}~{rowId}~%")))
							.Execute())
				{
					listingCount = row.GetInt("Count");
				}
				break;
		}

		if (listingCount == 0)
		{
			Delete(cardGroup);
			return DeleteResults.Success;
		}

		cardGroup.IsActive = false;
		cardGroup.ModifyUserId = Manager.UserId;
		cardGroup.ModifyDate = DateTimeOffset.Now;
		await SaveAsync(cardGroup).ConfigureAwait(false);
		return DeleteResults.SetInactive;
	}

	public async Task<IEnumerable<IUserCardGroup>> FindUserCardGroupsAsync(UserCardGroupSearchOptions options)
	{
		var groups = new List<IUserCardGroup>();

		// Both paths filter on type, firm and the optional active flag, and sort by DisplayOrder
		// then GroupName.
		switch (GetQuerySource(false))
		{
			case QuerySources.Server:  // we are going to our server
				var query = new StringBuilder();
				query.Append($"SELECT meta(g).id FROM `{BucketName}` AS g");
				query.Append($" WHERE {CreateDocumentTypeIdFilterForServer("UserCardGroup", "g")} AND g.`{nameof(UserCardGroup.OwnerFirmGuid)}`='{options.FirmGuid}'");
				if (options.IsActive != null)
				{
					query.Append($" AND IsActive={(options.IsActive == true ? "TRUE" : "FALSE")}");
				}
				query.Append($" ORDER BY {nameof(UserCardGroup.DisplayOrder)}, {nameof(UserCardGroup.GroupName)}");

				var results = await Manager.TheCluster!.QueryAsync<dynamic>(query.ToString());
				QueryHelpers.CheckQueryResult(results);

				await foreach (var result in results.Rows)
				{
					// Each row carries only an id, so every group is loaded with a separate Get.
					groups.Add(Get<UserCardGroup>((string)result.id));
				}
				break;
			case QuerySources.Mobile:  // we are going to our couchbase lite
				IExpression? localFilter = CreateDocumentTypeIdFilter("UserCardGroup", null);
				localFilter = localFilter.And(Expression.Property(nameof(UserCardGroup.OwnerFirmGuid)).EqualTo(Expression.String(options.FirmGuid.ToString())));
				if (options.IsActive != null)
				{
					localFilter = localFilter.And(Expression.Property(nameof(UserCardGroup.IsActive)).EqualTo(Expression.Boolean(options.IsActive.Value)));
				}

				var orderedQuery = QueryBuilder
					.Select(SelectResult.Expression(Meta.ID))
					.From(DataSource.Database(Database!))
					.Where(localFilter).OrderBy(Ordering.Property(nameof(UserCardGroup.DisplayOrder)).Ascending(),
								Ordering.Property(nameof(UserCardGroup.GroupName)).Ascending());
				IQuery localQuery = orderedQuery;

				// Paging exists only on the local path. Page size 20 and page index 2 give a limit
				// of 20 at offset 40; a page size of 0 returns all matches.
				if (options.PageSize > 0)
				{
					localQuery = orderedQuery.Limit(Expression.Int(options.PageSize),
						Expression.Int(options.PageIndex * options.PageSize));
				}

				foreach (var result in localQuery.Execute())
				{
					groups.Add(Get<UserCardGroup>(result.GetId()));
				}
				break;
		}
		return groups;
	}

	#endregion

	#endregion
}
