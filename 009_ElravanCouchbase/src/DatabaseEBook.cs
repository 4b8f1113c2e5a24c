/*
 * Reads and writes the book's directory data: groups, listings and their ads, business types,
 * countries, states, cities, airports, newspapers, table-of-contents entries and filler ads. The
 * data lives in a local Couchbase Lite database or, for some calls, on a Couchbase server cluster.
 * Most readers choose a path by GetQuerySource() or by whether Database is set. Locally, a
 * QueryBuilder query filtered by document type returns ids, and each id is loaded and filled
 * through FromDocument; on the server, a N1QL query or GetAsync is used and images come back as
 * separate blobs. Initialize picks the bucket and gateway names, SetupDatabase builds the indexes
 * the local queries use, and SaveAsync tags documents with the "ads" or "data" channel that the
 * replicator pulls. The search methods at the end gather listings for a Document, or print them to
 * the console when none is given.
 */
using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;
using Couchbase.Query;
using DorvaLix.Couchbase;
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.API.Search;
using Elravan.Couchbase.Data;
using Elravan.Document;
using Elravan.Document.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Airport = Elravan.Couchbase.Data.Airport;
using BusinessType = Elravan.Couchbase.Data.BusinessType;
using City = Elravan.Couchbase.Data.City;
using Country = Elravan.Couchbase.Data.Country;
using NumberedObject = Elravan.Couchbase.Data.NumberedObject;
using State = Elravan.Couchbase.Data.State;

namespace Elravan.Couchbase
{
	/// <summary>
	/// Database wrapper for the directory book. Bucket and gateway names start at fixed defaults
	/// and are replaced by Initialize when the manager is a Database. Replication stays off until
	/// RestartReplicator is called.
	/// </summary>
	[Description("e-RED BOOK")]
	public class DatabaseEBook : DatabaseBase, IDocumentDatabase, IDatabaseEBook
	{
		/// <summary>
		/// Full-text index on the listing CardName property, created in SetupDatabase with accents
		/// ignored.
		/// </summary>
		public const string CardNameIndex = "FTX_Directory_CardName";
		/// <summary>
		/// Full-text index on the listing County property, created in SetupDatabase with accents
		/// ignored.
		/// </summary>
		public const string CountyIndex = "FTX_Directory_County";
		/// <summary>
		/// Full-text index on city Name. GetCitiesAsync(string, ...) matches against it by name
		/// prefix.
		/// </summary>
		public const string CityNameIndex = "FTX_City_CityName";
		public IConfig Config { get; } = new Config();

		/// <summary>
		/// isForGrid makes the replicator push local changes as well as pull. AutoStartReplicator
		/// starts as false, so GetReplicatorConfiguration returns null until RestartReplicator
		/// raises the flag.
		/// </summary>
		public DatabaseEBook(DatabaseManager owner, bool isForGrid = false) : base(owner)
		{
			IsForGrid = isForGrid;
			AutoStartReplicator = false;
		}

		public bool IsForGrid { get; }

		public const string EBookDatabaseName = "ElravanEBook";
		public override string DatabaseName => EBookDatabaseName;

		/// <summary>
		/// Default bucket name. Initialize replaces it with a name that carries the volume letter.
		/// </summary>
		private string _bucketName = "ElravanEBook";
		public override string BucketName => _bucketName;

		/// <summary>
		/// Default Sync Gateway database name. Initialize replaces it together with the bucket
		/// name.
		/// </summary>
		private string _syncGatewayName = "ebook";
		public override string SyncGatewayName => _syncGatewayName;

		/// <summary>
		/// Has an effect only when the manager is a Database. Call it before the names are used,
		/// because BucketName and SyncGatewayName read these fields directly.
		/// </summary>
		internal void Initialize()
		{
			if (Manager is Database db)
			{
				// A Volume of zero means no volume is set, so the first character of
				// Database.CurrentVolume is used instead.
				char volume = db.Volume == 0 ? Elravan.Couchbase.Database.CurrentVolume[0] : db.Volume;
				// The previous-volume instance steps one letter back, so a current volume of 'K'
				// gives 'J'.
				if (this == db.EBookPreviousCB) { volume = Convert.ToChar(volume - 1); }

				// Volume 'H' has its own names rather than the letter appended as is.
				if (volume == 'H')
				{
					_bucketName = "ElravanEBookH2";
					_syncGatewayName = "ebookh2";
				}
				else
				{
					// For other volumes the letter is appended as is to the bucket name and in
					// lower case to the gateway name, so 'K' gives "ElravanEBookK" and "ebookk".
					_bucketName = $"ElravanEBook{volume}";
					_syncGatewayName = $"ebook{volume.ToString().ToLower()}";
				}
			}
		}

		/// <summary>
		/// Returns null while AutoStartReplicator is false. Otherwise it builds a continuous
		/// replicator to the gateway for SyncGatewayName, authenticated through
		/// Helpers.GetGatewayAuthenticator.
		/// </summary>
		protected override ReplicatorConfiguration GetReplicatorConfiguration()
		{
			if (!AutoStartReplicator) { return null; }
			// Channels match what SaveAsync assigns: "data" for ordinary documents and "ads" for
			// DirectoryAd and FillerAd.
			string[] channels = new[] { "data", "ads" };
			// When the manager turns ad channels off, only "data" is pulled, so ad and filler
			// documents are not replicated.
			if (Manager is Database db && !db.UseAdChannel) { channels = new[] { "data" }; }

			return new ReplicatorConfiguration(Database, new URLEndpoint(Manager.GetDatabaseUri(SyncGatewayName)))
			{
				Continuous = true,
				ReplicatorType = IsForGrid ? ReplicatorType.PushAndPull : ReplicatorType.Pull,
				Channels = channels,
				Authenticator = Helpers.GetGatewayAuthenticator()
			};
		}

		/// <summary>
		/// GetReplicatorConfiguration only builds a configuration while AutoStartReplicator is
		/// true. This method raises the flag for the base restart and lowers it again afterwards.
		/// With resetConfig false the flag is not raised, so it keeps the value it had before the
		/// call.
		/// </summary>
		public override void RestartReplicator(bool resetConfig = true)
		{
			if (resetConfig) { AutoStartReplicator = true; }
			base.RestartReplicator(resetConfig);
			AutoStartReplicator = false;
		}

		/// <summary>
		/// Every value index starts with a boolean Type test, so each one covers a single document
		/// type. The other items are the properties that the lookups below filter or sort on. The
		/// three full-text indexes ignore accents.
		/// </summary>
		protected override void SetupDatabase()
		{
			Database.CreateIndex("IX_Country_Name", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value("Country"))),
				ValueIndexItem.Expression(Expression.Property("CountryName"))));
			Database.CreateIndex("IX_State_CountryGuid", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.String("State"))),
				ValueIndexItem.Expression(Expression.Property("CountryGuid"))));
			Database.CreateIndex("IX_City_CountryGuid", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.String("City"))),
				ValueIndexItem.Expression(Expression.Property("CountryGuid"))));
			Database.CreateIndex("IX_City_AreaCode", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.String("City"))),
				ValueIndexItem.Expression(Expression.Property("AreaCode"))));
			Database.CreateIndex("IX_City_PostalCode", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.String("City"))),
				ValueIndexItem.Expression(Expression.Property("PostalCode"))));
			// Used by GetCitiesAsync(string, ...) for prefix matching on city names.
			Database.CreateIndex(CityNameIndex, IndexBuilder.FullTextIndex(FullTextIndexItem.Property("Name")).IgnoreAccents(true));
			// Serves listing queries by group, together with state (GetNewspaperAdsForStateAsync)
			// or without it (GetListingsAsync).
			Database.CreateIndex("IX_Directory_GroupGuid", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value(typeof(Directory).Name))),
				ValueIndexItem.Expression(Expression.Property("GroupGuid")),
				ValueIndexItem.Expression(Expression.Property("StateGuid"))));
			Database.CreateIndex("IX_Directory_CityGuid", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value(typeof(Directory).Name))),
				ValueIndexItem.Expression(Expression.Property("CityGuid"))));
			Database.CreateIndex("IX_Directory_BusinessTypeGuid", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value(typeof(Directory).Name))),
				ValueIndexItem.Expression(Expression.Property("BusinessTypeGuid"))));
			Database.CreateIndex(CardNameIndex, IndexBuilder.FullTextIndex(FullTextIndexItem.Property("CardName")).IgnoreAccents(true));
			Database.CreateIndex(CountyIndex, IndexBuilder.FullTextIndex(FullTextIndexItem.Property("County")).IgnoreAccents(true));
			// Serves GetFillers, which filters on Width and a range of Height.
			Database.CreateIndex("IX_FillerAd_WidthHeight", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value(nameof(FillerAd)))),
				ValueIndexItem.Expression(Expression.Property("Width")),
				ValueIndexItem.Expression(Expression.Property("Height"))));
			// Composite index over numbered objects by item type and owner.
			Database.CreateIndex("IX_NumberedObject_TypeOwnerId", IndexBuilder.ValueIndex(
				ValueIndexItem.Expression(Expression.Property("Type").EqualTo(Expression.Value(nameof(NumberedObject)))),
				ValueIndexItem.Expression(Expression.Property("ItemType")),
				ValueIndexItem.Expression(Expression.Property("OwnerId"))));
		}

		/// <summary>
		/// Assigns a channel only when the document has none, so channels that are set explicitly
		/// are kept. Ads and filler ads go to "ads" and everything else goes to "data".
		/// </summary>
		public override Task<bool> SaveAsync<T>(T document, UpsertOptions options = null)
		{
			if ((document != null) && (document.channels == null))
			{
				if ((document is DirectoryAd) || (document is FillerAd))
				{ document.channels = new[] { "ads" }; }
				else
				{ document.channels = new[] { "data" }; }
			}

			return base.SaveAsync(document, options);
		}

		/// <summary>
		/// Builds a DirectoryGroup only to derive the document id from the row guid, then fetches
		/// it with GetAsync. A null guid returns null.
		/// </summary>
		public async Task<IDirectoryGroup> GetGroupAsync(Guid? groupGuid)
		{
			if (!groupGuid.HasValue) { return null; }

			DirectoryGroup dg = new DirectoryGroup() { RowId = groupGuid.Value };
			return await GetAsync<DirectoryGroup>(dg.Id).ConfigureAwait(false);
		}

		/// <summary>
		/// The Invalid code has no document of its own. It is looked up as NotSet, and the result
		/// is then relabelled as Invalid. That matches the Invalid pseudo group that
		/// SearchableGroups inserts.
		/// </summary>
		public async Task<IDirectoryGroup> GetGroupAsync(DirectoryGroupCodes groupCode)
		{
			IDirectoryGroup dg = null;
			DirectoryGroupCodes origGroupCode = groupCode;
			if (groupCode == DirectoryGroupCodes.Invalid) { groupCode = DirectoryGroupCodes.NotSet; }

			switch (GetQuerySource())
			{
				case QuerySources.Server:
					// The group code is passed as a query parameter, not spliced into the N1QL
					// text.
					QueryOptions options = new QueryOptions().Parameter("$groupCode", (int)groupCode);
					IQueryResult<object> qrServer = await Manager.TheCluster.QueryAsync<object>($@"SELECT meta().id AS {"id"} FROM `{BucketName}` WHERE {CreateDocumentTypeIdFilterForServer(typeof(DirectoryGroup).Name)}" +
						" AND GroupCode=$groupCode", options);
					QueryHelpers.CheckQueryResult(qrServer);
					object[] docIds = await qrServer.Rows.ToArrayAsync();

					// On the server the first matching id wins when several groups share the code.
					if (docIds.Length > 0)
					{ dg = await GetAsync<DirectoryGroup>((string)((dynamic)docIds[0]).id).ConfigureAwait(false); }
					break;

				case QuerySources.Mobile:
					using (IWhere query = QueryBuilder
						.Select(SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(typeof(DirectoryGroup).Name).And(Expression.Property("GroupCode").EqualTo(Expression.Value((int)groupCode)))))
					{
						List<Result> results = query.Execute().AllResults();
						// Locally a group is returned only when exactly one document matches. No
						// match, or more than one, gives null.
						if (results.Count == 1)
						{
							DirectoryGroup dg1 = new DirectoryGroup();
							dg1.FromDocument(Database.GetDocument(results[0].GetId()), this);
							dg = dg1;
						}
					}
					break;
			}

			// Only the returned object is relabelled. The stored NotSet document is not changed.
			if (dg != null && origGroupCode == DirectoryGroupCodes.Invalid)
			{
				dg.GroupCode = DirectoryGroupCodes.Invalid;
				dg.GroupName = EnumHelper.GetDescription(dg.GroupCode);
			}

			return dg;
		}

		/// <summary>
		/// Loads every business type and filters in memory, with no query-side name filter. A type
		/// is kept when BookNameNoSpaces contains businessTypeName, ignoring case, so an empty
		/// string keeps every type. With buyersGuideOnly true, only types marked IsBuyersGuide are
		/// kept.
		/// </summary>
		public async Task<IEnumerable<IBusinessType>> GetBusinessTypesAsync(string businessTypeName, bool buyersGuideOnly = true)
		{
			List<BusinessType> bts = new List<BusinessType>();

			using (IWhere query = QueryBuilder
				.Select(SelectResult.Expression(Meta.ID))
				.From(DataSource.Database(Database))
				.Where(CreateDocumentTypeIdFilter(typeof(BusinessType).Name)))
			{
				// One Cache is shared by every FromDocumentAsync call in the loop.
				Cache cache = new Cache(this);
				foreach (Result row in query.Execute())
				{
					BusinessType bt = new BusinessType();
					await bt.FromDocumentAsync(Database.GetDocument(row.GetId()), this, cache).ConfigureAwait(false);
					if (!buyersGuideOnly || bt.IsBuyersGuide)
					{
						if (bt.BookNameNoSpaces.IndexOf(businessTypeName, StringComparison.OrdinalIgnoreCase) >= 0)
						{ bts.Add(bt); }
					}
				}
			}

			await Task.CompletedTask;
			return bts;
		}

		/// <summary>
		/// Reads the local document when a Couchbase Lite database is open. Otherwise it asks the
		/// server through GetAsync.
		/// </summary>
		public async Task<IBusinessType> GetBusinessTypeAsync(Guid? btGuid)
		{
			if (!btGuid.HasValue) { return null; }

			BusinessType bt = new BusinessType() { RowId = btGuid.Value };
			if (Database != null)
			{ await bt.FromDocumentAsync(Database.GetDocument(bt.Id), this, null).ConfigureAwait(false); }
			else
			{ bt = await GetAsync<BusinessType>(bt.Id).ConfigureAwait(false); }

			return bt;
		}

		/// <summary>
		/// Locally a missing document returns null instead of a half-filled Country.
		/// </summary>
		public async Task<ICountry> GetCountryAsync(Guid? countryGuid)
		{
			if (!countryGuid.HasValue) { return null; }

			Country country = new Country() { RowId = countryGuid.Value };

			if (Database != null)
			{
				var doc = Database.GetDocument(country.Id);
				if (doc == null) { return null; }
				country.FromDocument(doc, this);
			}
			else
			{ country = await GetAsync<Country>(country.Id).ConfigureAwait(false); }

			return country;
		}

		/// <summary>
		/// Matches countries whose lower-cased name contains the lower-cased text, ordered by name.
		/// An empty string matches every country, which GetAirportsAsync relies on. The server path
		/// throws NotImplementedException.
		/// </summary>
		public async Task<IEnumerable<ICountry>> GetCountriesAsync(string countryName)
		{
			List<Country> countries = new List<Country>();

			switch (GetQuerySource())
			{
				case QuerySources.Server:
					await Task.CompletedTask;
					throw new NotImplementedException("Need to implement GetCountriesAsync for server.");

				case QuerySources.Mobile:
					using (IOrderBy query = QueryBuilder
						.Select(SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(typeof(Country).Name).And(
							Function.Lower(Expression.Property("CountryName")).Like(Expression.String('%' + countryName.ToLower() + '%'))))
						.OrderBy(Ordering.Property("CountryName")))
					{
						foreach (Result row in query.Execute())
						{
							Country c = new Country();
							c.FromDocument(Database.GetDocument(row.GetId()), this);
							countries.Add(c);
						}
					}
					break;
			}
			return countries;
		}

		/// <summary>
		/// Lists one country for each distinct CountryGuid used by listings. The default country is
		/// excluded, so only other countries appear. Each guid that parses is resolved through
		/// GetCountryAsync.
		/// </summary>
		public async Task<IEnumerable<ICountry>> GetCountriesWithListingsAsync()
		{
			List<ICountry> countries = new List<ICountry>();

			using (IWhere query = QueryBuilder
				.SelectDistinct(SelectResult.Property("CountryGuid"))
				.From(DataSource.Database(Database))
				.Where(CreateDocumentTypeIdFilter(typeof(Directory).Name).And(Expression.Property("CountryGuid").NotEqualTo(Expression.String(Config.DefaultCountryGuid.ToString())))))
			{
				foreach (Result row in query.Execute())
				{
					if (Guid.TryParse(row["CountryGuid"].String, out Guid guid))
					{
						ICountry country = await GetCountryAsync(guid).ConfigureAwait(false);
						countries.Add(country);
					}
				}
			}

			return countries;
		}

		/// <summary>
		/// Same local-or-server lookup as GetCountryAsync. A missing local document returns null.
		/// </summary>
		public async Task<IState> GetStateAsync(Guid? stateId)
		{
			if (!stateId.HasValue) { return null; }

			State state = new State() { RowId = stateId.Value };
			if (Database != null)
			{
				var doc = Database.GetDocument(state.Id);
				if (doc == null) { return null; }
				state.FromDocument(doc, this);
			}
			else
			{ state = await GetAsync<State>(state.Id).ConfigureAwait(false); }

			return state;
		}

		/// <summary>
		/// Finds states by name or abbreviation, ordered by name, and reuses State objects from the
		/// cache when one is passed. The server path throws NotImplementedException.
		/// </summary>
		public async Task<IEnumerable<IState>> GetStatesAsync(InternationalFlag flag, string stateNameOrAbbr, Cache cache = null)
		{
			List<State> states = new List<State>();
			switch (GetQuerySource())
			{
				case QuerySources.Server:
					await Task.CompletedTask;
					throw new NotImplementedException("Need to implement GetStatesAsync");

				case QuerySources.Mobile:
					IExpression expression = CreateDocumentTypeIdFilter(typeof(State).Name);
					// Domestic keeps states of the configured default country and International
					// keeps all other countries. Any other flag, such as All, adds no country
					// filter.
					switch (flag)
					{
						case InternationalFlag.Domestic:
							expression = expression.And(Expression.Property("CountryGuid").EqualTo(Expression.String(Config.DefaultCountryGuid.ToString())));
							break;

						case InternationalFlag.International:
							expression = expression.And(Expression.Property("CountryGuid").NotEqualTo(Expression.String(Config.DefaultCountryGuid.ToString())));
							break;
					}
					// Text of exactly two characters is treated as an abbreviation and matched
					// exactly without regard to case, so "pa" finds "PA". Longer text is matched
					// as a substring of StateName. Null or blank text adds no name filter.
					if (stateNameOrAbbr?.Length == 2)
					{
						expression = expression.And(Function.Lower(Expression.Property("StateAbbr")).EqualTo(Expression.String(stateNameOrAbbr.ToLower())));
					}
					else if (!string.IsNullOrWhiteSpace(stateNameOrAbbr))
					{
						expression = expression.And(Function.Lower(Expression.Property("StateName")).Like(Expression.String($"%{stateNameOrAbbr.ToLower()}%")));
					}

					using (IOrderBy query = QueryBuilder
						.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("RowId"), SelectResult.Property("StateName"), SelectResult.Property("StateAbbr"))
						.From(DataSource.Database(Database))
						.Where(expression)
						.OrderBy(Ordering.Property("StateName")))
					{
						foreach (Result row in query.Execute())
						{
							Guid rowId = row.GetGuidRequired("RowId");
							if ((cache != null) && cache.States.ContainsKey(rowId))
							{ states.Add((State)cache.States[rowId]); }
							else
							{
								State state = new State();
								state.FromDocument(Database.GetDocument(row.GetId()), this);
								// Newly built states are added to the cache, so later calls that
								// share it get the same instance.
								cache?.States.Add(rowId, state);
								states.Add(state);
							}
						}
					}
					break;
			}
			return states;
		}

		/// <summary>
		/// Lists the states of one country, ordered by name, through the same cache reuse as the
		/// overload above.
		/// </summary>
		public async Task<IEnumerable<IState>> GetStatesAsync(Guid countryGuid, Cache cache = null)
		{
			List<State> states = new List<State>();
			switch (GetQuerySource())
			{
				case QuerySources.Server:
					await Task.CompletedTask;
					throw new NotImplementedException("Need to implement GetStatesAsync for server");

				case QuerySources.Mobile:
					using (IOrderBy query = QueryBuilder
						.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("RowId"))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(typeof(State).Name).And(Expression.Property("CountryGuid").EqualTo(Expression.String(countryGuid.ToString()))))
						.OrderBy(Ordering.Property("StateName")))
					{
						foreach (Result row in query.Execute())
						{
							Guid rowId = row.GetGuidRequired("RowId");
							if ((cache != null) && cache.States.ContainsKey(rowId))
							{ states.Add((State)cache.States[rowId]); }
							else
							{
								State state = new State();
								state.FromDocument(Database.GetDocument(row.GetId()), this);
								cache?.States.Add(rowId, state);
								states.Add(state);
							}
						}
					}
					break;
			}
			return states;
		}

		/// <summary>
		/// cache is passed to FromDocumentAsync so related objects can be reused while the city is
		/// filled.
		/// </summary>
		public async Task<ICity> GetCityAsync(Guid? cityId, Cache cache = null)
		{
			if (!cityId.HasValue) { return null; }

			City city = new City() { RowId = cityId.Value };
			if (Database != null)
			{
				await city.FromDocumentAsync(Database.GetDocument(city.Id), this, cache).ConfigureAwait(false);
			}
			else
			{ city = await GetAsync<City>(city.Id).ConfigureAwait(false); }

			return city;
		}

		/// <summary>
		/// Lists the cities of a country, optionally limited to one state, ordered by Name. Without
		/// a local database it throws NotImplementedException.
		/// </summary>
		public async Task<IEnumerable<ICity>> GetCitiesAsync(Guid countryGuid, Guid? stateGuid = null, Cache cache = null)
		{
			List<City> cities = new List<City>();
			if (Database == null)
			{
				await Task.CompletedTask;
				throw new NotImplementedException("Need ti implement GetCitiesAsync for server");
			}

			IExpression where = CreateDocumentTypeIdFilter(typeof(City).Name);
			where = where.And(Expression.Property("CountryGuid").EqualTo(Expression.String(countryGuid.ToString())));
			if (stateGuid != null) { where = where.And(Expression.Property("StateGuid").EqualTo(Expression.String(stateGuid.Value.ToString()))); }

			using (IOrderBy query = QueryBuilder
				.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("RowId"))
				.From(DataSource.Database(Database))
				.Where(where)
				.OrderBy(Ordering.Property("Name")))
			{
				foreach (Result row in query.Execute())
				{
					Guid rowId = row.GetGuidRequired("RowId");
					if ((cache != null) && cache.Cities.ContainsKey(rowId))
					{ cities.Add((City)cache.Cities[rowId]); }
					else
					{
						City c = new City();
						await c.FromDocumentAsync(Database.GetDocument(row.GetId()), this, cache).ConfigureAwait(false);
						cities.Add(c);
						// The city is added to the cache only after FromDocumentAsync has finished
						// filling it.
						cache?.Cities.Add(rowId, c);
					}
				}
			}
			return cities;
		}

		/// <summary>
		/// A blank name returns an empty list without running a query.
		/// </summary>
		public async Task<IEnumerable<ICity>> GetCitiesAsync(string cityName, Cache cache = null, IState[] states = null)
		{
			List<City> cities = new List<City>();
			if (!string.IsNullOrWhiteSpace(cityName))
			{
				if (Database == null)
				{
					await Task.CompletedTask;
					throw new NotImplementedException("Need to implement GetCitiesAsync for server");
				}

				// The text is sent to the full-text index as a prefix term, so "spring" becomes
				// "'spring*'" and matches words that begin with it.
				IExpression where = CreateDocumentTypeIdFilter(typeof(City).Name).And(FullTextExpression.Index(CityNameIndex).Match($"'{cityName}*'"));
				// When states are given, only cities whose StateGuid is among them are kept.
				if (states != null) { where = where.And(Expression.Property("StateGuid").In(Couchbase.EBook.SearchOptions.GetInClause(states))); }

				using (IOrderBy query = QueryBuilder
					.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("RowId"))
					.From(DataSource.Database(Database))
					.Where(where)
					.OrderBy(Ordering.Property("Name")))
				{
					foreach (Result row in query.Execute())
					{
						Guid rowId = row.GetGuidRequired("RowId");
						if ((cache != null) && cache.Cities.ContainsKey(rowId))
						{ cities.Add((City)cache.Cities[rowId]); }
						else
						{
							City city = new City();
							await city.FromDocumentAsync(Database.GetDocument(row.GetId()), this, cache).ConfigureAwait(false);
							cities.Add(city);
							cache?.Cities.Add(rowId, city);
						}
					}
				}
			}
			return cities;
		}

		/// <summary>
		/// Exact match on AreaCode, ignoring case. A blank code returns an empty list.
		/// </summary>
		public async Task<IEnumerable<ICity>> GetCitiesByAreaCodeAsync(string areaCode, Cache cache = null)
		{
			List<City> cities = new List<City>();
			if (!string.IsNullOrWhiteSpace(areaCode))
			{
				using (IWhere query = QueryBuilder
					.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("RowId"))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(City).Name).And(Function.Lower(Expression.Property("AreaCode")).EqualTo(Expression.String(areaCode.ToLower())))))
				{
					foreach (Result row in query.Execute())
					{
						Guid rowId = row.GetGuidRequired("RowId");
						if ((cache != null) && cache.Cities.ContainsKey(rowId))
						{ cities.Add((City)cache.Cities[rowId]); }
						else
						{
							City c = new City();
							await c.FromDocumentAsync(Database.GetDocument(row.GetId()), this, cache).ConfigureAwait(false);
							cities.Add(c);
							cache?.Cities.Add(rowId, c);
						}
					}
				}
			}
			return cities;
		}

		/// <summary>
		/// Prefix match on PostalCode, so "191" matches "19103" and "19147". A blank code returns
		/// an empty list.
		/// </summary>
		public async Task<IEnumerable<ICity>> GetCitiesByZipCodeAsync(string zipCode, Cache cache = null)
		{
			List<City> cities = new List<City>();
			if (!string.IsNullOrWhiteSpace(zipCode))
			{
				using (IWhere query = QueryBuilder
					.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("RowId"))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(City).Name).And(Function.Lower(Expression.Property("PostalCode")).Like(Expression.String($"{zipCode.ToLower()}%")))))
				{
					foreach (Result row in query.Execute())
					{
						Guid rowId = row.GetGuidRequired("RowId");
						if ((cache != null) && cache.Cities.ContainsKey(rowId))
						{ cities.Add((City)cache.Cities[rowId]); }
						else
						{
							City c = new City();
							await c.FromDocumentAsync(Database.GetDocument(row.GetId()), this, cache).ConfigureAwait(false);
							cities.Add(c);
							cache?.Cities.Add(rowId, c);
						}
					}
				}
			}
			return cities;
		}

		/// <summary>
		/// On the server the listing and its ad are separate documents, and the ad image is a
		/// separate blob. All three are joined into one Directory whose ad sits in AdImage.
		/// </summary>
		public async Task<IDirectory> GetListingAsync(Guid? rowId)
		{
			if (!rowId.HasValue) { return null; }

			// The server path is used only when the manager prefers the server and it is
			// reachable. Otherwise the local database is read.
			if (Manager.UseServer && IsServerAvailable)
			{
				Directory listing = new Directory() { RowId = rowId.Value };
				Directory result = await GetAsync<Directory>(listing.Id).ConfigureAwait(false);
				if (result != null && result.HasAd())
				{
					// DirectoryAd(result) builds the ad object whose Id locates the listing's ad
					// document.
					DirectoryAd ad = new DirectoryAd(result);
					DirectoryAd adResult = await GetAsync<DirectoryAd>(ad.Id).ConfigureAwait(false);
					if (adResult != null)
					{
						Blob blob = await GetBlobFromServerAsync(adResult, nameof(DirectoryAd.Image)).ConfigureAwait(false);
						adResult.Image = blob?.Content;
						result.AdImage = adResult;
					}
				}
				return result;
			}
			else
			{
				Directory listing = new Directory() { RowId = rowId.Value };
				global::Couchbase.Lite.Document listingDoc = Database.GetDocument(listing.Id);
				// A missing listing gives null, so callers can look elsewhere.
				if (listingDoc == null) { return null; }
				listing.FromDocument(listingDoc, this);
				if (listing.HasAd())
				{
					DirectoryAd ad = new DirectoryAd(listing);
					global::Couchbase.Lite.Document doc = Database.GetDocument(ad.Id);
					// With no local ad document, AdImage is left null.
					if (doc == null)
					{
						listing.AdImage = null;
					}
					else
					{
						ad.FromDocument(doc, this);
						listing.AdImage = ad;
					}
				}
				return listing;
			}
		}

		/// <summary>
		/// Returns false with ErrorMessage set when the object is not a Directory.
		/// </summary>
		public async Task<bool> SaveListingAsync(IDirectory listing)
		{
			if (!(listing is Directory dir))
			{
				ErrorMessage = "Listing does not derive from Directory!";
				return false;
			}

			// The ad is detached before the listing is saved, so it is not stored inside the
			// listing document. The ad is then saved with its Image removed, and the image goes up
			// as a PNG blob. On return, the passed listing's AdImage and the ad's Image are null.
			if (Manager.UseServer && IsServerAvailable)
			{
				DirectoryAd image = dir.AdImage;
				dir.AdImage = null;
				if (!await SaveAsync(dir).ConfigureAwait(false)) { return false; }

				if (image != null)
				{
					byte[] img = image.Image;
					image.Image = null;
					image.channels = new[] { "ads" };
					if (!await SaveAsync(image).ConfigureAwait(false))
					{
						// A failed ad save sets ErrorMessage, but the method still goes on to the
						// blob and returns true.
						ErrorMessage = $"Listing's ad not saved (id={image.Id})";
					}

					if (img != null)
					{ await SaveBlobToServerAsync(image.Id, new Blob("image/png", img), nameof(DirectoryAd.Image)).ConfigureAwait(false); }
				}
			}
			else
			{
				// Locally the listing is stored as it is through Save.
				return Save(dir);
			}
			return true;
		}
		/// <summary>
		/// Lists the listings of a group, optionally in one city. With includeFillers false, filler
		/// listings are left out. The server path throws NotImplementedException.
		/// </summary>
		public async Task<IEnumerable<IDirectory>> GetListingsAsync(Guid groupGuid, Guid? cityGuid = null, bool includeFillers = true)
		{
			List<Directory> listings = new List<Directory>();
			if (Database == null) // Couchbase server
			{
				await Task.CompletedTask.ConfigureAwait(false);
				throw new NotImplementedException("GetListingsAsync needs to be implemented for server");
			}
			else // Couchbase Lite
			{
				IExpression where = CreateDocumentTypeIdFilter(typeof(Directory).Name);
				where = where.And(Expression.Property("GroupGuid").EqualTo(Expression.String(groupGuid.ToString())));
				if (cityGuid.HasValue) { where = where.And(Expression.Property("CityGuid").EqualTo(Expression.String(cityGuid.Value.ToString()))); }
				using (IWhere query = QueryBuilder
					.Select(SelectResult.Expression(Meta.ID), SelectResult.Property("Options"))
					.From(DataSource.Database(Database))
					.Where(where))
				{
					foreach (Result row in query.Execute())
					{
						// The Filler bit (32) of Options marks a filler listing. Those are dropped only when
						// includeFillers is false.
						if (includeFillers || ((row.GetInt("Options") & (int)DirectoryOptions.Filler) != (int)DirectoryOptions.Filler))
						{
							Directory dir = new Directory();
							dir.FromDocument(Database.GetDocument(row.GetId()), this);
							listings.Add(dir);
						}
					}
				}
			}

			return listings;
		}

		/// <summary>
		/// Explicit interface member that loads every text entry whose DirectoryId equals the given
		/// listing guid.
		/// </summary>
		IEnumerable<IDirectoryTextEntry> IDocumentDatabase.GetDirectoryTextEntries(Guid directoryGuid)
		{
			List<DirectoryTextEntry> entries = new List<DirectoryTextEntry>();
			using (IWhere query = QueryBuilder
				.Select(SelectResult.Expression(Meta.ID))
				.From(DataSource.Database(Database))
				.Where(CreateDocumentTypeIdFilter(typeof(DirectoryTextEntry).Name).And(Expression.Property("DirectoryId").EqualTo(Expression.String(directoryGuid.ToString())))))
			{
				foreach (Result row in query.Execute())
				{
					DirectoryTextEntry dte = new DirectoryTextEntry();
					dte.FromDocument(Database.GetDocument(row.GetId()), this);
					entries.Add(dte);
				}
			}
			return entries;
		}

		/// <summary>
		/// Checks whether the listing has a favorite, a contact and a note for the current user.
		/// PageSize is 1 because only existence matters. When the manager is not an
		/// IDatabaseManager, every flag keeps its default.
		/// </summary>
		public async Task<DirectoryInfo> GetDirectoryInfoAsync(IDirectory directory)
		{
			DirectoryInfo info = new DirectoryInfo(directory);
			MyFavoritesSearchOptions options = new MyFavoritesSearchOptions()
			{
				UserId = Manager.UserId,
				CardGuid = directory.RowId,
				PageSize = 1
			};
			if (Manager is IDatabaseManager mgr)
			{
				IEnumerable<IFavorite> favorites = await mgr.Core.GetFavorites(options);
				if (favorites.Any()) { info.IsFavorite = true; }

				ContactSearchOptions cOptions = new ContactSearchOptions()
				{
					CardGuid = directory.RowId,
					UserId = mgr.UserId,
					OwnerFirmGuid = mgr.User?.FirmGuid ?? Guid.NewGuid(),
					PageSize = 1
				};
				IEnumerable<IContact> contacts = await mgr.Core.FindContactsAsync(cOptions).ConfigureAwait(false);
				if (contacts.Any()) { info.HasContacts = true; }

				NoteSearchOptions noteOptions = new NoteSearchOptions()
				{
					CardGuid = directory.RowId,
					UserId = mgr.UserId,
					OwnerFirmGuid = mgr.User?.FirmGuid ?? Guid.NewGuid(),
					PageSize = 1
				};
				IEnumerable<INote> notes = await mgr.Core.FindNotesAsync(noteOptions).ConfigureAwait(false);
				if (notes.Any()) { info.HasNotes = true; }
			}
			return info;
		}

		/// <summary>
		/// Same split as in SaveListingAsync: the ad is saved without its image and the image is
		/// stored as a PNG blob. This branch depends on UseServer alone and does not check
		/// IsServerAvailable.
		/// </summary>
		public async Task<bool> SaveDirectoryAd(DirectoryAd ad)
		{
			if (Manager.UseServer)
			{
				byte[] image = ad.Image;
				ad.Image = null;
				ad.channels = new[] { "ads" };
				if (!await SaveAsync(ad).ConfigureAwait(false)) { return false; }

				if (image != null)
				{
					await SaveBlobToServerAsync(ad.Id, new Blob("image/png", image), nameof(DirectoryAd.Image));
				}
				return true;
			}
			else
			{
				return Save(ad);
			}
		}

		/// <summary>
		/// Same local-or-server lookup as GetCountryAsync. A missing local document returns null.
		/// </summary>
		public async Task<IAirport> GetAirportAsync(Guid? rowId)
		{
			if (!rowId.HasValue) { return null; }

			Airport airport = new Airport() { RowId = rowId.Value };
			if (Database != null)
			{
				var doc = Database.GetDocument(airport.Id);
				if (doc == null) { return null; }
				airport.FromDocument(doc, this);
			}
			else
			{ airport = await GetAsync<Airport>(airport.Id).ConfigureAwait(false); }

			return airport;
		}

		/// <summary>
		/// Numbers airports across all countries, with the default country first and the rest by
		/// name. Only countries that CanHaveStates are visited. For each state, every numbered
		/// airport is resolved to its Airport, with its state, country and number attached.
		/// </summary>
		public async Task<IEnumerable<NumberedAirport>> GetAirportsAsync()
		{
			List<NumberedAirport> airports = new List<NumberedAirport>();
			IEnumerable<ICountry> countries = await GetCountriesAsync(string.Empty).ConfigureAwait(false);
			foreach (ICountry country in countries.OrderByDescending(y => y.IsDefault).ThenBy(y => y.CountryName))
			{
				if (country.CanHaveStates)
				{
					IEnumerable<IState> states = await GetStatesAsync(country.RowId).ConfigureAwait(false);
					foreach (IState state in states)
					{
						IEnumerable<INumberedObject> nos = await GetAirportsForStateAsync(state.RowId).ConfigureAwait(false);
						foreach (INumberedObject no in nos)
						{
							airports.Add(new NumberedAirport()
							{
								Airport = await GetAirportAsync(no.ItemId).ConfigureAwait(false),
								State = state,
								Country = country,
								Number = no.Number
							});
						}
					}
				}
			}
			return airports;
		}

		/// <summary>
		/// Returns the state's numbered airports in Number order. Those whose numbers appear in the
		/// city's AirportNumbers list get IsInUse set. The objects are the state's own instances,
		/// so the flag is set on them directly.
		/// </summary>
		public async Task<IEnumerable<INumberedObject>> GetAirportsForStateAsync(Guid stateGuid, ICity city = null)
		{
			List<NumberedObject> airports = new List<NumberedObject>();
			List<int> cityAirportNumbers = null;
			if (!string.IsNullOrWhiteSpace(city?.AirportNumbers))
			{ cityAirportNumbers = city.AirportNumbers.ToIntegerList(); }
			State state = (State)await GetStateAsync(stateGuid).ConfigureAwait(false);
			foreach (NumberedObject no in state.Airports.OrderBy(a => a.Number))
			{
				if ((cityAirportNumbers != null) && (cityAirportNumbers.Contains(no.Number))) { no.IsInUse = true; }
				airports.Add(no);
			}
			return airports;
		}

		/// <summary>
		/// Newspaper version of GetAirportsForStateAsync: the state's numbered newspapers in Number
		/// order, with IsInUse set for those the city lists.
		/// </summary>
		public async Task<IEnumerable<INumberedObject>> GetNewspapersForStateAsync(Guid stateGuid, ICity city = null)
		{
			List<NumberedObject> newspapers = new List<NumberedObject>();
			List<int> cityNewspaperNumbers = null;
			if (!string.IsNullOrWhiteSpace(city?.NewspaperNumbers))
			{ cityNewspaperNumbers = city.NewspaperNumbers.ToIntegerList(); }
			State state = (State)await GetStateAsync(stateGuid).ConfigureAwait(false);
			foreach (NumberedObject no in state.Newspapers.OrderBy(n => n.Number))
			{
				if ((cityNewspaperNumbers != null) && (cityNewspaperNumbers.Contains(no.Number))) { no.IsInUse = true; }
				newspapers.Add(no);
			}
			return newspapers;
		}



		/// <summary>
		/// Returns the listings in the Newspapers group for one state that have an AdHeight above
		/// zero. The group is looked up first because its RowId is part of the filter.
		/// </summary>
		public async Task<IEnumerable<IDirectory>> GetNewspaperAdsForStateAsync(Guid stateGuid)
		{
			List<Directory> listings = new List<Directory>();

			IDirectoryGroup group = await GetGroupAsync(DirectoryGroupCodes.Newspapers).ConfigureAwait(false);
			switch (GetQuerySource())
			{
				case QuerySources.Mobile:
					using (IWhere query = QueryBuilder
						.Select(SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(typeof(Directory).Name)
							.And(Expression.Property("GroupGuid").EqualTo(Expression.String(group.RowId.ToString())))
							.And(Expression.Property("StateGuid").EqualTo(Expression.String(stateGuid.ToString())))
							.And(Expression.Property("AdHeight").GreaterThan(Expression.Int(0)))))
					{
						foreach (Result row in query.Execute())
						{
							Directory dir = new Directory();
							dir.FromDocument(Database.GetDocument(row.GetId()), this);
							listings.Add(dir);
						}
					}
					break;

				case QuerySources.Server:
					throw new NotImplementedException("Need to implement GetNewspaperAdsForStateAsync");
			}
			return listings;
		}

		/// <summary>
		/// Returns a list of Categories that can be searched.
		/// </summary>
		public List<IDirectoryGroup> SearchableGroups
		{
			get
			{
				List<IDirectoryGroup> groups = new List<IDirectoryGroup>();
				using (IOrderBy query = QueryBuilder
					.Select(SelectResult.Expression(Meta.ID))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(DirectoryGroup).Name).And(Expression.Property("DisplayOrder").GreaterThan(Expression.Value(0))))
					.OrderBy(Ordering.Property("DisplayOrder").Ascending(), Ordering.Property("BookName").Ascending()))
				{
					{
						foreach (Result row in query.Execute())
						{
							DirectoryGroup dg = new DirectoryGroup();
							dg.FromDocument(Database.GetDocument(row.GetId()), this);
							bool skip = false;
							switch (dg.GroupCode)
							{
								case DirectoryGroupCodes.WebSiteDesigner:
								case DirectoryGroupCodes.WebhostCa:
								case DirectoryGroupCodes.WebhostPa:
									skip = true;
									break;
							}
							if (!skip) { groups.Add(dg); }
						}

						// With more than one group, a pseudo group for the Invalid code is
						// inserted second. It copies the first group's RowId, color, order and
						// options. GetGroupAsync resolves the Invalid code through the NotSet
						// document.
						if (groups.Count > 1)
						{
							groups.Insert(1, new DirectoryGroup()
							{
								RowId = groups[0].RowId,
								GroupName = EnumHelper.GetDescription(DirectoryGroupCodes.Invalid),
								GroupCode = DirectoryGroupCodes.Invalid,
								BookName = EnumHelper.GetDescription(DirectoryGroupCodes.Invalid),
								Color = groups[0].Color,
								DisplayOrder = groups[0].DisplayOrder,
								Options = groups[0].Options
							});
						}
					}
				}
				return groups;
			}
		}

		/// <summary>
		/// Groups table-of-contents entries by Section in query order. A new group starts whenever
		/// the section changes from the previous entry. Because DisplayOrder sorts first, a section
		/// whose entries are not next to each other forms several groups: sections A, B, A give
		/// three groups.
		/// </summary>
		public async Task<List<TocEntryGroup>> GetGroupedTocAsync()
		{
			List<TocEntryGroup> groups = new List<TocEntryGroup>();
			string section = null;
			TocEntryGroup currentGroup = null;

			switch (GetQuerySource())
			{
				case QuerySources.Server:
					IQueryResult<object> qrServer = await Manager.TheCluster.QueryAsync<object>($@"SELECT meta().id FROM `{BucketName}` WHERE meta().id LIKE 'TocEntry~%'
																														ORDER BY DisplayOrder, Section,
																															Name, SubName");
					QueryHelpers.CheckQueryResult(qrServer);
					foreach (dynamic row in await qrServer.Rows.ToArrayAsync())
					{
						TocEntry te = await GetAsync<TocEntry>((string)row.id).ConfigureAwait(false);

						// Cover and Law entries keep their Contents in a server blob, which is
						// fetched separately.
						if (te.EntryType is TocEntryTypes.Cover or TocEntryTypes.Law)
						{
							Blob blob = await GetBlobFromServerAsync(te, nameof(TocEntry.Contents)).ConfigureAwait(false);
							te.Contents = blob?.Content;
						}

						if (currentGroup == null || !object.Equals(section, te.Section))
						{
							currentGroup = new TocEntryGroup() { Name = te.Section };
							groups.Add(currentGroup);
							section = te.Section;
						}
						currentGroup.Add(te);
					}
					break;
				// Every source other than Server reads the local database.
				default:
					using (IOrderBy query = QueryBuilder
						.Select(SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(typeof(TocEntry).Name))
						.OrderBy(Ordering.Property("DisplayOrder").Ascending(),
							Ordering.Property("Section").Ascending(),
							Ordering.Property("Name").Ascending(),
							Ordering.Property("SubName").Ascending()))
					{
						foreach (Result row in query.Execute())
						{
							TocEntry te = new TocEntry();
							te.FromDocument(Database.GetDocument(row.GetId()), this);
							if (currentGroup == null || !object.Equals(section, te.Section))
							{
								currentGroup = new TocEntryGroup() { Name = te.Section };
								groups.Add(currentGroup);
								section = te.Section;
							}
							currentGroup.Add(te);
						}
					}
					break;
			}

			foreach (TocEntryGroup g in groups)
			{
				// Entries with a blank section are grouped under the name "Resources".
				if (string.IsNullOrWhiteSpace(g.Name)) { g.Name = "Resources"; }
			}

			return groups;
		}

		/// <summary>
		/// Builds a legend from the group's distinct SpecialRequirements values. The first word
		/// becomes the key and the rest of the text after the first space becomes the value, so "V
		/// Veteran section" gives key "V" and value "Veteran section". Values of a single word are
		/// skipped.
		/// </summary>
		public Dictionary<string, string> GetCemeteryLegend(IDirectoryGroup group)
		{
			Dictionary<string, string> legend = new Dictionary<string, string>();
			using (IOrderBy query = QueryBuilder
						.SelectDistinct(SelectResult.Property("SpecialRequirements"))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(typeof(Directory).Name).And(Expression.Property("GroupGuid").EqualTo(Expression.Value(group.RowId.ToString()))))
						.OrderBy(Ordering.Property("SpecialRequirements").Ascending()))
			{
				foreach (Result row in query.Execute())
				{
					string reqAndSym = row.GetString("SpecialRequirements");
					if (!string.IsNullOrWhiteSpace(reqAndSym))
					{
						string[] reqAndSymSplit = reqAndSym.Split(' ');
						if (reqAndSymSplit.Length != 1) legend.Add(reqAndSymSplit[0], reqAndSym.Substring(reqAndSymSplit[0].Length + 1));
					}
				}
			}
			return legend;
		}

		/// <summary>
		/// Finds filler ads of the exact width whose Height lies in a window from 10 below to 5
		/// above the requested height, both divided by 72. A height of 100 gives 90/72 = 1.25 to
		/// 105/72 ≈ 1.458. The candidates and height/72 are then passed to FillerAdList.Populate.
		/// </summary>
		public IFillerAd[] GetFillers(AdWidths width, float height)
		{
			List<IFillerAd> fillers = new List<IFillerAd>();
			float minHeight = (height - 10) / 72;
			float maxHeight = (height + 5) / 72;

			using (IWhere query = QueryBuilder
				.Select(SelectResult.Expression(Meta.ID))
				.From(DataSource.Database(Database))
				.Where(CreateDocumentTypeIdFilter(typeof(FillerAd).Name)
					.And(Expression.Property("Width").EqualTo(Expression.Int((int)width)))
					.And(Expression.Property("Height").Between(Expression.Float(minHeight), Expression.Float(maxHeight)))))
			{
				foreach (Result row in query.Execute())
				{
					FillerAd fa = new FillerAd();
					fa.FromDocument(Database.GetDocument(row.GetId()), this);
					fillers.Add(fa);
				}
			}

			FillerAdList fal = new FillerAdList();
			fal.Populate(height / 72, fillers.ToArray());
			return fal.ToArray();
		}

		/// <summary>
		/// Only the first five characters identify the document, so "12345-6789" is looked up as
		/// "12345". A blank code or a missing document gives null.
		/// </summary>
		public IZipCode GetZipCode(string postalCode)
		{
			if (string.IsNullOrWhiteSpace(postalCode)) { return null; }
			if (postalCode.Length > 5) { postalCode = postalCode.Substring(0, 5); }

			ZipCode zipCode = new ZipCode() { PostalCode = postalCode };
			global::Couchbase.Lite.Document d = Database.GetDocument(zipCode.Id);
			if (d != null)
			{ zipCode.FromDocument(d, this); return zipCode; }

			return null;
		}

		/// <summary>
		/// Counts are gathered only when mobile is used without the server. Otherwise all five are
		/// zero. Listings are counted in the default group only, and countries are those returned
		/// by GetCountriesWithListingsAsync.
		/// </summary>
		public async Task<(int Listings, int Groups, int Countries, int Ads, int Fillers)> GetCountsAsync()
		{
			int listingCount = 0, groupCount = 0, countryCount = 0, adCount = 0, fillerCount = 0;
			if (!Manager.UseServer && Manager.UseMobile)
			{
				using (IWhere countQuery = QueryBuilder
					.Select(SelectResult.Expression(Function.Count(Expression.Property("RowId"))))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(Directory).Name).And(Expression.Property("GroupGuid").EqualTo(Expression.String(API.Data.Consts.DefaultGroupGuid.ToString())))))
				{
					IResultSet rs = await countQuery.ExecuteAsync().ConfigureAwait(false);
					listingCount = rs.FirstOrDefault()?.GetInt(0) ?? 0;
				}

				using (IWhere countQuery = QueryBuilder
					.Select(SelectResult.Expression(Function.Count(Expression.Property("RowId"))))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(DirectoryGroup).Name)))
				{
					IResultSet rs = await countQuery.ExecuteAsync().ConfigureAwait(false);
					groupCount = rs.FirstOrDefault()?.GetInt(0) ?? 0;
				}

				IEnumerable<ICountry> countries = await GetCountriesWithListingsAsync().ConfigureAwait(false);
				countryCount = countries.Count();

				using (IWhere countQuery = QueryBuilder
					.Select(SelectResult.Expression(Function.Count(Expression.Property("RowId"))))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(DirectoryAd).Name)))
				{
					IResultSet rs = await countQuery.ExecuteAsync().ConfigureAwait(false);
					adCount = rs.FirstOrDefault()?.GetInt(0) ?? 0;
				}

				// Filler ads are counted on Key because the RowId count is not used for this type.
				using (IWhere countQuery = QueryBuilder
					.Select(SelectResult.Expression(Function.Count(Expression.Property(nameof(FillerAd.Key)))))
					.From(DataSource.Database(Database))
					.Where(CreateDocumentTypeIdFilter(typeof(FillerAd).Name)))
				{
					IResultSet rs = await countQuery.ExecuteAsync().ConfigureAwait(false);
					fillerCount = rs.FirstOrDefault()?.GetInt(0) ?? 0;
				}
			}
			return (listingCount, groupCount, countryCount, adCount, fillerCount);
		}

		/// <summary>
		/// Runs the query that the search options build and keeps each listing that
		/// IsVisibleInBook, preparing it with InitializeForBookAsync. Cancelling the document stops
		/// the loop and returns null, which PopulateDocumentFromSearchAsync reports as false. The
		/// options must be the Couchbase SearchOptions type, or an ArgumentException is thrown.
		/// </summary>
		public async Task<List<IDirectory>> GetDocumentListingsAsync(DocumentSearchOptions options, Document.Document document)
		{
			Couchbase.EBook.SearchOptions couchOptions = options as Couchbase.EBook.SearchOptions
				?? throw new ArgumentException("Options are not for Couchbase.");
			List<IDirectory> listings = new List<IDirectory>();
			// Without a document (console output) the listings are prepared through a cache of their own.
			Cache cache = document?.Cache ?? new Cache(this);
			using (IWhere query = QueryBuilder
				.Select(SelectResult.Expression(Meta.ID))
				.From(DataSource.Database(Database))
				.Where(await couchOptions.GetWhere(this, document).ConfigureAwait(false)))
			{
				// Enumeration and loading run on the thread pool. Cancellation is checked before
				// each row.
				await Task.Run(async () =>
				{
					foreach (Result row in query.Execute())
					{
						if (document?.Cancellation.IsCancellationRequested == true) { break; }
						Directory listing = new Directory();
						listing.FromDocument(Database.GetDocument(row.GetId()), this);
						if (listing.IsVisibleInBook())
						{
							await listing.InitializeForBookAsync(cache).ConfigureAwait(false);
							listings.Add(listing);
						}
					}
				});
				if (document?.Cancellation.IsCancellationRequested == true) { return null; }
			}
			// Some options need a second pass over the finished list, which DoSecondPass does.
			if (couchOptions.NeedsSecondPass)
			{ couchOptions.DoSecondPass(listings, document); }
			return listings;
		}

		/// <summary>
		/// Collects the listings of each newspaper owned by the states that match
		/// options.StateName. City and card name must start with the given text. For County, Phone
		/// and PostalCode, a blank option or a blank value on the listing lets the listing through.
		/// </summary>
		public async Task<List<IDirectory>> PopulateNewspapersFromSearchAsync(DocumentSearchOptions options, Document.Document document)
		{
			List<IDirectory> listings = new List<IDirectory>();
			// Without a document (console output) the listings are prepared through a cache of their own.
			Cache cache = document?.Cache ?? new Cache(this);
			foreach (State state in await GetStatesAsync(InternationalFlag.All, options.StateName, cache))
			{
				foreach (NumberedObject np in state.Newspapers)
				{
					// A listing that cannot be found is skipped.
					Directory listing = (Directory)await GetListingAsync(np.ItemId).ConfigureAwait(false);
					if (listing != null)
					{
						if (string.IsNullOrWhiteSpace(options.CityName) || listing.CityName.StartsWith(options.CityName, StringComparison.OrdinalIgnoreCase))
						{
							if (string.IsNullOrWhiteSpace(options.CardName) || listing.CardName.StartsWith(options.CardName, StringComparison.OrdinalIgnoreCase))
							{
								if (string.IsNullOrWhiteSpace(options.County) || string.IsNullOrWhiteSpace(listing.County) ||
									listing.County.StartsWith(options.County, StringComparison.OrdinalIgnoreCase))
								{
									if (string.IsNullOrWhiteSpace(options.Phone) || string.IsNullOrWhiteSpace(listing.Phone) ||
										listing.Phone.StartsWith(options.Phone, StringComparison.OrdinalIgnoreCase))
									{
										if (string.IsNullOrWhiteSpace(options.PostalCode) || string.IsNullOrWhiteSpace(listing.PostalCode) ||
											listing.PostalCode.StartsWith(options.PostalCode, StringComparison.OrdinalIgnoreCase))
										{
											// The newspaper's numbering is attached to the listing
											// so the book can show its number.
											listing.Numbering = np;
											// A newspaper listed under another state is moved
											// under the owning state. Its city name first gets its
											// own state abbreviation appended, so a listing in
											// "Camden" in NJ shown under PA reads "Camden, NJ".
											if (!(listing.StateGuid == np.OwnerId))
											{
												listing.CityName = $"{listing.CityName}, {listing.StateAbbr}";
												listing.StateGuid = np.OwnerId;
												listing.StateName = state.StateName;
												listing.StateAbbr = state.StateAbbr;
											}
											await listing.InitializeForBookAsync(cache).ConfigureAwait(false);
											listings.Add(listing);
										}
									}
								}
							}
						}
					}
				}
			}
			return listings;
		}

		/// <summary>
		/// Dispatches on the group code. Newspapers are gathered by state, Dynamic adds the whole
		/// group to the document and returns true, and any other code runs the query search. It
		/// returns true when listings were found, even if cancellation stopped them from being
		/// added.
		/// </summary>
		public async Task<bool> PopulateDocumentFromSearchAsync(DocumentSearchOptions options, Document.Document document)
		{
			List<IDirectory> listings;

			switch (options.GroupCode)
			{
				case DirectoryGroupCodes.Newspapers:
					listings = await PopulateNewspapersFromSearchAsync(options, document).ConfigureAwait(false);
					break;

				case DirectoryGroupCodes.Dynamic:
					IDirectoryGroup dg = await GetGroupAsync(options.GroupGuid).ConfigureAwait(false);
					await document.AddGroupAsync(dg).ConfigureAwait(false);
					return true;

				default:
					listings = await GetDocumentListingsAsync(options, document).ConfigureAwait(false);
					break;
			}

			if (listings == null) { return false; }

			// Without a document, the results are printed as a numbered list such as "1: <card
			// name>".
			if (document is null)
			{
				int i = 0;
				foreach (IDirectory listing in listings)
				{
					Console.WriteLine($"{++i}: {listing.CardName}");
				}
			}
			else if (!document.Cancellation.IsCancellationRequested)
			{
				// Listings are added on the thread pool, and only when the document has not been
				// cancelled.
				await Task.Run(async () =>
				{
					await document.AddListingsAsync(listings).ConfigureAwait(false);
				});
			}

			return listings.Count > 0;
		}
	}
}
