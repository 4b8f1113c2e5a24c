/*
 * Builds a paged directory book from database rows. Callers add groups, countries, states, cities
 * and listings; each becomes a layout element appended in reading order to one shared element
 * list, and Generate then cuts that list into one section per group and lets pages consume
 * elements until nothing more fits. The Add methods work downward (country to states, state to
 * cities, city to listings), while four dictionaries keyed by row id stop a group, country, state
 * or city element from being created twice. Parents with no qualifying children are removed again.
 * Advertisements gathered on a city-like element are inserted right after it, Render needs
 * Generate to have finished first, and Reset empties everything for a new build.
 */
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.EBook;
using Elravan.Document.Database;
using Elravan.Document.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace Elravan.Document
{
    /// <summary>
    /// Holds the whole state of one build: the Add methods fill Elements, and GenerateSection
    /// empties it again page by page.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// Set only after Generate gets through its layout without throwing; Render refuses to run
        /// while it is false.
        /// </summary>
        private bool _generateCalled = false;
        /// <summary>
        /// Row id to element maps: an id already present reuses the stored element instead of
        /// adding a second one, and an empty country or state is dropped from its map when it is
        /// taken out of Elements.
        /// </summary>
        private readonly Dictionary<Guid, Group> _groupsAdded = new Dictionary<Guid, Group>();
        private readonly Dictionary<Guid, Country> _countriesAdded = new Dictionary<Guid, Country>();
        private readonly Dictionary<Guid, State> _statesAdded = new Dictionary<Guid, State>();
        private readonly Dictionary<Guid, City> _citiesAdded = new Dictionary<Guid, City>();

        /// <summary>
        /// Checked before each listing in AddGroupAsync and before each section and page in
        /// Generate; cancelling stops early and leaves the elements already added in place.
        /// </summary>
        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        /// <summary>
        /// A null factory or cache gets a default. The default cache casts the database to
        /// IDatabaseEBook, so a database without that interface throws InvalidCastException here.
        /// The factory's Document is pointed back at this instance.
        /// </summary>
        public Document(IDocumentDatabase database, DocumentSetup setup, DocumentElementFactory factory = null, Cache cache = null)
        {
            Database = database;
            Setup = setup;
            ElementFactory = factory ?? new DocumentElementFactory();
            ElementFactory.Document = this;
            Options = new DocumentOptions();
            Cache = cache ?? new Cache((IDatabaseEBook)database);
            Elements = new DocumentElementList(this);

            Pages = new List<Page>();
        }
        
        // EVENTS
        public event LayoutProgressEventHandler LayoutProgress;
        
        // PROPERTIES

        public DocumentElementList Elements { get; }
        /// <summary>
        /// Skips zero-height and hidden elements, such as the all-ads cities that AddCityAsync
        /// hides.
        /// </summary>
        public IEnumerable<IDataElement> VisibleElements => this.Elements.Where((e) => e.Height > 0 && e.Visible);
        public DocumentOptions Options { get; }
        public DocumentSetup Setup { get; }
        public IDocumentDatabase Database { get; }
        public IUserBase User { get; set; }
        public IDatabaseCoreBase DatabaseUser { get; set; }
        public DocumentElementFactory ElementFactory { get; }
        public Cache Cache { get; }
        public IDocumentLogger Logger { get; set; }
        public Group CurrentGroup { get; protected set; }
        /// <summary>
        /// Reset puts this back to zero.
        /// </summary>
        public int CityNumber { get; set; }

        public List<Page> Pages { get; }
        /// <summary>
        /// Derived from the volume in Options through BookTitle on every read.
        /// </summary>
        public string Title => BookTitle(Options.Volume);
        public DocumentRenderer Renderer { get; set; }

        public Guid? SearchLogEntryId { get; set; }

        /// <summary>
        /// Used only when LayoutProgress has no handlers; see OnLayoutProgress.
        /// </summary>
        public IProgress<LayoutProgressEventArgs> Progress { get; set; }

        /// <summary>
        /// Returns false only for a null country, otherwise true, even when the country is removed
        /// again. When listings are given, only their states or cities in this country are used,
        /// and each one is looked up once. For example, listings in states A, A and B of this
        /// country plus state C of another country give states A and B. Without listings, the
        /// database supplies every state or city of the country.
        /// </summary>
        public virtual async Task<bool> AddCountryAsync(ICountry coreCountry, Group group = null, IDirectory[] listings = null)
        {
            if (coreCountry == null)
                return false;
            if (!_countriesAdded.TryGetValue(coreCountry.RowId, out Country country))
            {
                country = ElementFactory.CreateCountry(coreCountry, false);
                _countriesAdded.Add(coreCountry.RowId, country);
                Elements.Add(country);
            }
            // A country that can have states is filled through AddStateAsync; any other country
            // takes its cities directly.
            if (coreCountry.CanHaveStates)
            {
                bool stateAdded = false;
                IEnumerable<IState> states;
                if (listings == null)
                    states = await Database.GetStatesAsync(coreCountry.RowId, Cache).ConfigureAwait(false);
                else
                {
                    var stateList = new List<IState>();
                    foreach (var stateId in listings.Where((IDirectory l) => l.StateGuid != null && l.CountryGuid.Equals(coreCountry.RowId)).Select((l) => l.StateGuid).Distinct())
                    {
                        var state = await Cache.States.GetAsync(stateId).ConfigureAwait(false);
                        stateList.Add(state);
                    }
                    states = stateList;
                }
                // States are added in StateName order. The first state that survives becomes the
                // country's Buddy, unless the country is a default one.
                foreach (var coreState in states.OrderBy(s => s.StateName))
                {
                    var state = await AddStateAsync(coreState, group, listings).ConfigureAwait(false);
                    if (state != null)
                    {
                        stateAdded = true;
                        if (country.Buddy == null && !country.IsDefault)
                            country.Buddy = state;
                    }
                }
                // A country with no state that has visible listings is removed again, and
                // forgotten so a later call adds it again. The true return value does not reflect
                // this.
                if (!stateAdded)
                {
                    Elements.Remove(country);
                    _countriesAdded.Remove(coreCountry.RowId);
                }
            }
            else
            {
                // This flag tracks cities, not states: the country stays only if at least one city
                // comes back non-null.
                bool stateAdded = false;
                IEnumerable<ICity> cities;
                if (listings == null)
                    cities = await Database.GetCitiesAsync(coreCountry.RowId, null, Cache).ConfigureAwait(false);
                else
                {
                    var cityList = new List<ICity>();
                    // Only listings of this country count here, as in the state branch above.
                    foreach (var cityID in listings.Where((IDirectory l) => l.CityGuid != null && l.CountryGuid.Equals(coreCountry.RowId)).Select((l) => l.CityGuid).Distinct())
                    {
                        var city = await Cache.Cities.GetAsync(cityID).ConfigureAwait(false);
                        cityList.Add(city);
                    }
                    cities = cityList;
                }
                // Cities are taken here in the order given, with no sorting, unlike the database
                // path in AddStateAsync.
                foreach (var coreCity in cities)
                {
                    var city = await AddCityAsync(coreCity, group, listings).ConfigureAwait(false);
                    if (city != null)
                    {
                        stateAdded = true;
                        // Only the first surviving city becomes the Buddy; later ones never
                        // replace it.
                        if (country.Buddy == null)
                            country.Buddy = city;
                    }
                }
                if (!stateAdded)
                {
                    Elements.Remove(country);
                    _countriesAdded.Remove(coreCountry.RowId);
                }
            }
            return true;
        }

        /// <summary>
        /// coreState is dereferenced at once, so it must not be null. A new state element gets its
        /// country from the cache. Cities come from the database sorted by SortName, or from the
        /// distinct city ids of the given listings that belong to this state.
        /// </summary>
        public virtual async Task<State> AddStateAsync(IState coreState, Group group = null, IDirectory[] listings = null)
        {
            if (!_statesAdded.TryGetValue(coreState.RowId, out State state))
            {
                var country = await Cache.Countries.GetAsync(coreState.CountryGuid).ConfigureAwait(false);
                state = ElementFactory.CreateState(coreState, country, group);
                _statesAdded.Add(coreState.RowId, state);
                Elements.Add(state);
            }
            IEnumerable<ICity> cities;
            if (listings == null)
                cities = (await Database.GetCitiesAsync(coreState.CountryGuid, coreState.RowId, Cache).ConfigureAwait(false)).OrderBy((c)=>c.SortName);
            else
            {
                var cityList = new List<ICity>();
                // Nullable Equals is false for a listing with no state id, so such listings never
                // match here.
                foreach (var cityID in listings.Where((IDirectory l) => l.StateGuid.Equals(coreState.RowId)).Select((l) => l.CityGuid).Distinct())
                {
                    var city = await Cache.Cities.GetAsync(cityID).ConfigureAwait(false);
                    cityList.Add(city);
                }
                cities = cityList;
            }
            bool cityAdded = false;
            foreach (var coreCity in cities)
            {
                var city = await AddCityAsync(coreCity, group, listings).ConfigureAwait(false);
                // A city holding only ads does not keep the state alive, even though AddCityAsync
                // has already added it (hidden) to Elements.
                if (city != null && !city.IsAllAds)
                {
                    cityAdded = true;
                    if (state.Buddy == null)
                        state.Buddy = city;
                }
             }
            // The state was added before its cities were checked. It is taken out when none
            // qualify, and forgotten so a later call adds it again; the caller gets null.
            if (!cityAdded)
            { 
                Elements.Remove(state);
                _statesAdded.Remove(coreState.RowId);
                return null;
            }
            return state;
        }

        /// <summary>
        /// Returns null and adds no element when none of the city's listings is visible in the
        /// book. Without supplied listings, it fetches those of the group, or of the master list
        /// group when there is no group. Supplied arrays are narrowed to this city's id, so callers
        /// can pass the whole array down from the country or state level.
        /// </summary>
        public virtual async Task<City> AddCityAsync(ICity coreCity, Group group = null, IDirectory[] listings = null)
        {
            if (listings == null)
                listings = (await Database.GetListingsAsync(group?.DataItem.RowId ?? Database.Config.MasterListGroupGuid,
                      coreCity.RowId, Options.IncludeBookFillers).ConfigureAwait(false)).ToArray();
            else
                listings = listings.Where((l) => l.CityGuid.Equals(coreCity.RowId)).ToArray();
            // Every listing is initialized before IsVisibleInBook is asked below.
            foreach (var l in listings)
                await l.InitializeForBookAsync(Cache).ConfigureAwait(false);

            if (listings.Count(l => l.IsVisibleInBook()) == 0)
                return null;

            City city;
            if (!_citiesAdded.TryGetValue(coreCity.RowId, out city))
            {
                city = ElementFactory.CreateCity(coreCity, group);
                _citiesAdded.Add(coreCity.RowId, city);
                Elements.Add(city);
            }
            // Listings are added in SortName order. AddListingAsync collects their unplaced ads on
            // the city, and AddAdvertisements inserts them next.
            foreach (var coreListing in listings.OrderBy((IDirectory l) => l.SortName))
                await AddListingAsync(coreListing, city);
            AddAdvertisements(city);
            // A city made up only of ads is hidden and marked as placed on the document itself, so
            // the unplaced count at the end of Generate does not report it.
            if (city.IsAllAds)
            {
                city.Visible = false;
                city.PlacedOn = this;
            }
            return city;
        }

        /// <summary>
        /// Sorts the collected ads and inserts them directly after the element, in sorted order.
        /// For example, with the city at index 10 and ads a and b, a goes to 11 and b to 12, and
        /// everything after moves down by two.
        /// </summary>
        private void AddAdvertisements(City city)
        {
            if (city.Ads.Count == 0)
                return;

            city.Ads.Sort(new AdSorter(true));

            int pos = Elements.IndexOf(city);
            foreach (var ad in city.Ads)
                Elements.Insert(++pos, ad);
        }

        /// <summary>
        /// The group element is created once per row id. Its GroupBuddy follows it only when it has
        /// height. A supplied itemList is used as it is; only a list fetched here is initialized.
        /// Listings are then sorted by SortName and laid out in one of three ways, depending on the
        /// group.
        /// </summary>
        public virtual async Task AddGroupAsync(IDirectoryGroup item, IEnumerable<IDirectory> itemList = null)
        {
            Group grp;
            if (!_groupsAdded.TryGetValue(item.RowId, out grp))
            {
                grp = ElementFactory.CreateGroup(item, GroupLabelTypes.NotSet);
                _groupsAdded.Add(item.RowId, grp);
                Elements.Add(grp);
                if (grp.GroupBuddy.HeightNoPadding > 0)
                    Elements.Add(grp.GroupBuddy);
            }
            if (itemList == null)
            {
                itemList = (await Database.GetListingsAsync(item.RowId, null, Options.IncludeFillerAds).ConfigureAwait(false)).ToArray();
                foreach (var listing in itemList)
                    await listing.InitializeForBookAsync(Cache).ConfigureAwait(false);
            }

            IEnumerable<IDirectory> listings = itemList.OrderBy((IDirectory il) => il.SortName);
            // With IncludeOldAds, only listings that have an ad file, zero ad height and width One
            // are kept.
            if (Options.IncludeOldAds)
                listings = listings.Where((l) => l.AdHeight == 0 && l.AdWidth == AdWidths.One &&
                    !string.IsNullOrWhiteSpace(l.AdFilename));
            Guid countryGuid = Guid.Empty;
            Guid stateGuid = Guid.Empty;
            Guid cityGuid = Guid.Empty;
            IDataElement state = null;
            City city = null;
            // A run of consecutive listings with the same key shares one business-type heading.
            // Discounts key on GroupGuid and get a heading named after the group's BookName with a
            // new random id; the others key on BusinessTypeGuid and get their heading from the
            // cache. The list is sorted by SortName, not by key, so keys A, A, B, A give three
            // headings.
            if (item.BusinessTypeAsCity())
            { //Communications Media and Discount Cards have 'fake cities' as the business types
                // Starting at Guid.Empty makes a null key open a heading. A first listing whose
                // key is Guid.Empty opens none and is added with no owner.
                Guid? btID = Guid.Empty;
                BusinessType bt = null;
                foreach (var listing in listings)
                {
                    if (Cancellation.IsCancellationRequested)
                        return;

                    Guid? x;
                    switch (item.GroupCode)
                    {
                        case DirectoryGroupCodes.Discounts:
                            x = listing.GroupGuid;
                            break;
                        default:
                            x = listing.BusinessTypeGuid;
                            break;
                    }
                    if (btID != x)
                    {
                        // The ads of the previous business type are inserted when its run ends,
                        // the last one's after the loop.
                        if (bt != null)
                            AddAdvertisements(bt);
                        if (item.GroupCode == DirectoryGroupCodes.Discounts)
                        {
                            bt = ElementFactory.CreateBusinessType(new FakeBusinessType { RowId = Guid.NewGuid(), Name = item.BookName }, grp);
                            btID = listing.GroupGuid;
                        }
                        else
                        {
                            bt = ElementFactory.CreateBusinessType(
                                await Cache.BusinessTypes.GetAsync(listing.BusinessTypeGuid).ConfigureAwait(false), grp);
                            btID = listing.BusinessTypeGuid;
                        }
                        Elements.Add(bt);
                    }
                    await AddListingAsync(listing, bt).ConfigureAwait(false);
                }
                if (bt != null)
                    AddAdvertisements(bt);
            }
            else if (item.UseStateHeaders())
            {
                switch (item.GroupCode)
                {
                    // Handlers of AddListingToOutput can skip single listings. A new state heading
                    // starts whenever the state id differs from the previous listing's, and a new
                    // city heading whenever the city id does. Listings here need both ids, because
                    // .Value throws on a missing one.
                    case DirectoryGroupCodes.Lifetime_Member:
                        {
                            foreach (var listing in listings)
                            {
                                if (Cancellation.IsCancellationRequested)
                                    return;

                                if (AddListingToOutput != null)
                                {
                                    var args = new CancelEventArgs(false);
                                    AddListingToOutput(listing, args);
                                    if (args.Cancel)
                                        continue;
                                }
                                if (stateGuid != listing.StateGuid)
                                {
                                    var stateCountry = await Cache.Countries.GetAsync(listing.CountryGuid).ConfigureAwait(false);
                                    state = ElementFactory.CreateState(
                                        await Cache.States.GetAsync(listing.StateGuid).ConfigureAwait(false), stateCountry, grp);
                                    Elements.Add(state);
                                    stateGuid = listing.StateGuid.Value;
                                }
                                if (cityGuid != listing.CityGuid)
                                {
                                    city = ElementFactory.CreateCity(
                                        await Cache.Cities.GetAsync(listing.CityGuid).ConfigureAwait(false), grp, (State)state);
                                    Elements.Add(city);
                                    cityGuid = listing.CityGuid.Value;
                                }
                                await AddListingAsync(listing, city).ConfigureAwait(false);
                            }
                            break;
                        }
                    // Ignores the listings and lays out the numbered airports from the database.
                    // An airport whose own state differs from its entry's state gets ", " and that
                    // state's abbreviation appended to its name, changing the airport object
                    // itself. Each airport becomes a city element carrying its number.
                    case DirectoryGroupCodes.Airports:
                        {
                            foreach (var numberedAirport in (await Database.GetAirportsAsync().ConfigureAwait(false)))
                            {
                                if (Cancellation.IsCancellationRequested)
                                    return;

                                if (numberedAirport.State != null)
                                {
                                    if (numberedAirport.State.RowId != numberedAirport.Airport.StateGuid)
                                    {
                                        var s = await Cache.States.GetAsync(numberedAirport.Airport.StateGuid).ConfigureAwait(false);
                                        if( s != null )
                                            numberedAirport.Airport.AirportName += $", {s.StateAbbr}";

                                    }
                                    if (stateGuid != numberedAirport.State.RowId)
                                    {
                                        // Recorded even when the state name is blank. Such a state
                                        // gets no heading, and its airports attach to the previous
                                        // heading held in state.
                                        stateGuid = numberedAirport.State.RowId;
                                        var s = await Cache.States.GetAsync(stateGuid).ConfigureAwait(false);
                                        if (!string.IsNullOrWhiteSpace(s.StateName))
                                        {
                                            var country = await Cache.Countries.GetAsync(s.CountryGuid).ConfigureAwait(false);
                                            state = ElementFactory.CreateState(s, country, grp);
                                            stateGuid = s.RowId;
                                            Elements.Add(state);
                                        }
                                    }
                                }
                                else if (countryGuid != numberedAirport.Country.RowId && stateGuid != numberedAirport.Country.RowId)
                                {
                                    // Add Country (as state) here
                                    stateGuid = numberedAirport.Country.RowId;
                                    var country = await Cache.Countries.GetAsync(stateGuid).ConfigureAwait(false);
                                    // The country is built as a heading in the state position; the
                                    // true flag sets it apart from the countries made in
                                    // AddCountryAsync.
                                    state = ElementFactory.CreateCountry(country, true);
                                    Elements.Add(state);
                                }

                                city = ElementFactory.CreateAirport(numberedAirport.Airport, grp, state);
                                city.CityNumberSpecific = numberedAirport.Number;
                                Elements.Add(city);
                            }
                            break;
                        }
                    // The whole array is passed down, and AddCountryAsync, AddStateAsync and
                    // AddCityAsync filter it by id themselves. A stateless listing triggers its
                    // country only when the country id changes from the previous stateless one;
                    // any other listing triggers its state when the state id changes.
                    default:
                        {
                            IDirectory[] listingArray = listings.ToArray();
                            foreach (var listing in listingArray)
                            {
                                if (Cancellation.IsCancellationRequested)
                                    return;

                                if (listing.StateGuid == null)
                                {
                                    if (countryGuid != listing.CountryGuid)
                                    {
                                        var c = await Cache.Countries.GetAsync(listing.CountryGuid).ConfigureAwait(false);
                                        await AddCountryAsync(c, grp, listingArray).ConfigureAwait(false);
                                        // A listing with no country id is recorded as Guid.Empty.
                                        countryGuid = listing.CountryGuid ?? Guid.Empty;
                                    }
                                }
                                else if (stateGuid != listing.StateGuid)
                                {
                                    var s = await Cache.States.GetAsync(listing.StateGuid).ConfigureAwait(false);
                                    await AddStateAsync(s, grp, listingArray).ConfigureAwait(false);
                                    stateGuid = listing.StateGuid ?? Guid.Empty;
                                }
                            }
                            break;
                        }
                }
            }
            else
            {
                // Switches on the code of the group element, not of the source item.
                switch (grp.GroupCode)
                {
                    case DirectoryGroupCodes.Consulates:
                        {
                            string conCountryName = null;
                            // Listings are reordered by consulate country, then by
                            // StateAbbrCityName. Those with a blank consulate country are left
                            // out. Names are compared with ordinal string Equals, so a difference
                            // in case alone opens a new heading.
                            foreach (var listing in listings.OrderBy((l) => l.ConsulateCountry).ThenBy((l) => l.StateAbbrCityName))
                            {
                                if (Cancellation.IsCancellationRequested)
                                    return;

                                if (!string.IsNullOrWhiteSpace(listing.ConsulateCountry))
                                {
                                    if (!listing.ConsulateCountry.Equals(conCountryName))
                                    {
                                        if (city != null)
                                            AddAdvertisements(city);
                                        city = ElementFactory.CreateConsulateCountry(listing.ConsulateCountry, grp);
                                        Elements.Add(city);
                                        conCountryName = listing.ConsulateCountry;
                                    }
                                    await AddListingAsync(listing, city).ConfigureAwait(false);
                                }
                            }
                            break;
                        }
                    // Opens a business-type heading when the business type changes, and a city
                    // heading when the city changes. A previous city's ads are inserted only when
                    // the city changes.
                    case DirectoryGroupCodes.MasterListInternational:
                        Guid? btID = Guid.Empty;
                        foreach (var listing in listings)
                        {
                            if (Cancellation.IsCancellationRequested)
                                return;

                            if (btID != listing.BusinessTypeGuid)
                            {
                                var bt = ElementFactory.CreateBusinessType(
                                    await Cache.BusinessTypes.GetAsync(listing.BusinessTypeGuid).ConfigureAwait(false), grp);
                                Elements.Add(bt);
                                btID = listing.BusinessTypeGuid;
                            }
                            if (cityGuid != listing.CityGuid)
                            {
                                if (city != null)
                                    AddAdvertisements(city);
                                city = ElementFactory.CreateCity(
                                    await Cache.Cities.GetAsync(listing.CityGuid).ConfigureAwait(false), grp);
                                Elements.Add(city);
                                cityGuid = listing.CityGuid.Value;
                            }
                            await AddListingAsync(listing, city).ConfigureAwait(false);
                        }
                        break;
                    default:
                        {
                            // One city heading for each run of equal city ids. The previous city's
                            // ads are inserted when the run ends.
                            foreach (var listing in listings)
                            {
                                if (Cancellation.IsCancellationRequested)
                                    return;

                                if (cityGuid != listing.CityGuid)
                                {
                                    if (city != null)
                                        AddAdvertisements(city);
                                    city = ElementFactory.CreateCity(
                                        await Cache.Cities.GetAsync(listing.CityGuid).ConfigureAwait(false), grp);
                                    Elements.Add(city);
                                    cityGuid = listing.CityGuid.Value;
                                }
                                await AddListingAsync(listing, city).ConfigureAwait(false);
                            }
                            break;
                        }
                }
                // Inserts the ads of the last city, or consulate country, left open by any of the
                // three branches above.
                if (city != null)
                    AddAdvertisements(city);
            }
        }

        /// <summary>
        /// Raised only for Lifetime_Member groups, with the listing as sender; setting Cancel
        /// leaves that listing out.
        /// </summary>
        public event EventHandler<CancelEventArgs> AddListingToOutput;

        /// <summary>
        /// Always creates and returns the element, but adds it to Elements only when its data is
        /// visible in the book. An ad is queued on the owner only when an owner is given and the ad
        /// is not already placed.
        /// </summary>
        public virtual async Task<Listing> AddListingAsync(IDirectory coreListing, City owner = null)
        {
            var grp = await Cache.Groups.GetAsync(coreListing.GroupGuid).ConfigureAwait(false);
            var listing = ElementFactory.CreateListing(coreListing, owner, grp);
            if (listing.DataItem.IsVisibleInBook())
            {
                await listing.DataItem.InitializeForBookAsync(Cache).ConfigureAwait(false);
                if (listing.Ad != null && listing.Ad.PlacedBy == null)
                    owner?.Ads.Add(listing.Ad);
                Elements.Add(listing);
            }
            return listing;
        }

        /// <summary>
        /// Walks the distinct group ids in first-seen order and hands each group only its own
        /// listings. AddGroupAsync does not initialize supplied lists.
        /// </summary>
        public async Task AddListingsAsync(List<IDirectory> listings)
        {
            foreach (var groupID in listings.Select((l) => l.GroupGuid).Distinct())
            {
                var grp = await Cache.Groups.GetAsync(groupID).ConfigureAwait(false);
                await AddGroupAsync(grp, listings.Where((l) => l.GroupGuid.Equals(groupID))).ConfigureAwait(false);
            }
        }

        // PUBLIC METHODS

        public async Task<bool> Generate(DocumentRenderer renderer = null)
        {
            try
            {
                OnLayoutProgress($"{Elements.Count} items to process", 0);
                // Group elements mark where sections begin. With no groups, the whole list is one
                // section without a header.
                List<Group> groups = Elements.OfType<Group>().ToList();

                OnLayoutProgress($"Processing Data Objects ({Math.Max(groups.Count, 1)} section(s))", 0);
                // What each section leaves unplaced, since every section replaces Elements.
                var unplaced = new List<IDataElement>();
                if (groups.Count == 0)
                {
                    GenerateSection(false);
                    unplaced.AddRange(Elements);
                }
                else
                {
                    // A snapshot of the full list, so that sections can be cut from it while
                    // Elements is cleared and refilled.
                    var elements = new DocumentElementList(this);
                    elements.AddRange(Elements);

                    for (int index = 0; index < groups.Count; index++)
                    {
                        if (Cancellation.IsCancellationRequested)
                            return false;

                        // A section runs from its group up to the next group, not including it;
                        // the last section runs to the end. For example, with groups at 0, 40 and
                        // 90 among 120 elements, the sections are 0–39, 40–89 and 90–119.
                        int startIndex = elements.IndexOf(groups[index]);
                        int endIndex = elements.Count;
                        if (index < groups.Count - 1)
                            endIndex = elements.IndexOf(groups[index + 1]);
                        
                        // Add the elements (this is necessary to preserve the links to children in the group elements)
                        Elements.Clear();
                        Elements.AddRange(elements.GetRange(startIndex, endIndex - startIndex));
                        
                        GenerateSection(true);
                        // Whatever GenerateSection could not place stays in Elements.
                        unplaced.AddRange(Elements);
                    }
                }
                // Add Page Numbers to Pages
                int pageNum = Options.StartingPageNumber;
                // Numbers pages one after another. For example, start 5 with three pages gives 5,
                // 6 and 7.
                foreach (var page in Pages)
                    page.PageNumber = pageNum++;

                var msg = new StringBuilder("FINISHED.");
                // An element counts as an error unless its PlacedOn is this document. This is why
                // all-ads cities are marked that way in AddCityAsync.
                var errorElements = unplaced.Where((e) => e.PlacedOn != this).ToArray();
                if (errorElements.Length > 0)
                {
                    msg.Append($"\nERROR: {errorElements.Length} element(s) could NOT placed!\n\nCheck the log file for details.");
                }
                OnLayoutProgress(msg.ToString(), 50, true);
                _generateCalled = true;
                // Rendering happens only when a renderer is passed and the build was not
                // cancelled; unplaced elements do not stop it.
                if (renderer != null && !Cancellation.IsCancellationRequested)
                {
                    Render(renderer);
                }
                await Task.FromResult(0);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                OnLayoutProgress("ERROR: " + ex.Message, 100, true, ex);
                // Rethrows only when nobody listens for progress; otherwise the error has been
                // reported and false is returned.
                if (LayoutProgress == null && Progress == null)
                    throw;
                else
                    return false;
            }
            finally
            {
                // Runs on every exit, including the cancellation return and a rethrow.
                Logger?.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Each pass creates one page. The first pass of a grouped section places Elements[0] as
        /// the group header, so that element must be a Group. Fill receives the element carried
        /// over from the previous page and returns the next one to carry. A full-page ad that comes
        /// back gets a page of its own.
        /// </summary>
        protected virtual void GenerateSection(bool firstElementIsGroupHeader)
        {
            bool first = false;
            IDataElement nextElement = null;
            while (Elements.Count > 0)
            {
                int elementCount = Elements.Count;
                if (Cancellation.IsCancellationRequested)
                    break;
                // The page number is the starting number plus the pages made so far.
                var page = ElementFactory.CreatePage(this, Options.StartingPageNumber + Pages.Count);
                if (firstElementIsGroupHeader && !first)
                {
                    CurrentGroup = (Group)Elements[0];
                    page.PlaceGroup(CurrentGroup);
                    Elements.RemoveAt(0);
                    first = true;
                }
                nextElement = page.Fill(nextElement);
                var fs = nextElement as Advertisement;
                if (fs != null && fs.IsFullPage)
                {
                    AddPageForFullPageAd(fs);
                    nextElement = null;
                }
                // A pass that removes nothing ends the section, so an element that fits on no page
                // does not make pages forever. What remains is reported by Generate as not placed.
                if (elementCount == Elements.Count)
                    break;
            }
        }

        /// <summary>
        /// Places the ad on a page made for it and removes it from Elements, so GenerateSection
        /// does not place it again.
        /// </summary>
        internal void AddPageForFullPageAd(Advertisement ad)
        {
            var page = ElementFactory.CreatePage(this, Options.StartingPageNumber + Pages.Count-1);
            page.PlaceAd(ad, true);
            Elements.Remove(ad);
        }
        public void Reset()
        {
            // Empties the pages and elements so the next build starts from nothing.
            Pages.Clear();
            Elements.Clear();
            // The elements made for groups, countries, states and cities go with the old layout.
            _groupsAdded.Clear();
            _countriesAdded.Clear();
            _statesAdded.Clear();
            _citiesAdded.Clear();
            CurrentGroup = null;
            CityNumber = 0;
        }
        /// <summary>
        /// Uses the renderer passed in, not the Renderer property. The defaults cover every page.
        /// </summary>
        public void Render(DocumentRenderer renderer, int startPage = 0, int endPage = Int32.MaxValue)
        {
            if (!_generateCalled)
                throw new NotSupportedException("Please call Generate BEFORE Render.");
            renderer.RenderDocument(startPage, endPage);
        }

        /// <returns>false if processing should stop</returns>
        public virtual bool OnLayoutProgress(string message, int percentComplete, bool isComplete = false, Exception ex = null)
        {
            // With no listener, processing always continues.
            if (LayoutProgress == null && Progress == null)
                return true;
            var e = new LayoutProgressEventArgs
            {
                Message = message,
                PercentComplete = percentComplete,
                IsComplete = isComplete,
                Exception = ex
            };
            // The event takes precedence; when it has handlers, Progress receives nothing.
            if (LayoutProgress != null)
                LayoutProgress(this, e);
            else
                Progress.Report(e);
            // A handler stops processing by setting Cancel on the event arguments.
            return !e.Cancel;
        }

        /// <summary>
        /// Calls are dropped at compile time unless DEBUG is defined where they are made.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void WriteLog(string message, LogEntryTypes entryType)
        {
            // Every flag in entryType must be enabled in the logger's EntryTypes for the line to
            // be written.
            if (Logger != null && (Logger.EntryTypes & entryType) == entryType)
                Logger.WriteLine(message);
        }

        /// <summary>
        /// The year comes from the volume through DocumentOptions.BookYearFromVolume; the volume
        /// string itself is also put into the title.
        /// </summary>
        public static string BookTitle(string volume)
        {
            return $"Red Book {DocumentOptions.BookYearFromVolume(volume) } Volume {volume}";
        }
    }
}
