/*
 * Turns the search fields inherited from DocumentSearchOptions into a Couchbase Lite
 * where-expression for the eBook database, then optionally post-filters the listings that come
 * back. GetWhere starts from a Directory document-type filter and ANDs on one clause for each
 * field that is filled in: group, country, state, city, card name, county, phone and postal code.
 * It resolves names to row ids through the database and the document cache. Newspaper searches
 * express state and city as a RowId IN list, built by the two GetNewspapersInClause overloads.
 * When a postal code resolves to a known zip, GetWhere stores it and sets NeedsSecondPass, so
 * DoSecondPass must run after GetWhere on the listings its query returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Couchbase.Lite.Query;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.Document;
using Elravan.Document.Database;
using Elravan.Couchbase.Data;
using Elravan.API.EBook;

namespace Elravan.Couchbase.EBook
{
    public class SearchOptions : DocumentSearchOptions
    {
        public SearchOptions(Guid userId) : base(userId)
        {

        }

        /// <summary>
        /// Set by GetWhere only when a postal code resolved to a zip record; while it is false,
        /// DoSecondPass returns at once.
        /// </summary>
        public bool NeedsSecondPass { get; private set; }
        /// <summary>
        /// Zip record found by the last GetWhere; DoSecondPass measures each listing's distance
        /// from its latitude and longitude.
        /// </summary>
        IZipCode ZipCode { get; set; }

        /// <summary>
        /// The machine query is built by GetWhere instead, so only the human-readable form comes
        /// from the base class and every other call yields null.
        /// </summary>
        public override async Task<string> GetQueryStringAsync(Document.Document document, bool isHumanReadable = false)
        {
            // A contents entry opens its part of the book whole: only a typed search must be specific.
            _validateInput = !IsTOC;
            if (isHumanReadable)
                return await base.GetQueryStringAsync(document, true).ConfigureAwait(false);

            return null;
        }

        public async Task<IExpression> GetWhere(DatabaseEBook database, Document.Document document)
        {
            // Every later clause is ANDed onto this one, so results stay limited to Directory
            // documents.
            var where = DatabaseBase.CreateDocumentTypeIdFilter("Directory", null);
            // Used only for the state-name lookup: MasterListInternational narrows it to
            // International, Newspapers to Domestic, and every other group keeps All.
            var internationalFlag = InternationalFlag.All;
            var useMasterList = false;

            switch (GroupCode)
            {
                case DirectoryGroupCodes.MasterList:
                    where = where.And(Expression.Property("GroupGuid").EqualTo(Expression.String(database.Config.MasterListGroupGuid.ToString())));
                    where = where.And(Expression.Property("CountryGuid").EqualTo(Expression.String(database.Config.DefaultCountryGuid.ToString())));
                    // This flag makes the funeral home business type filter below apply to both
                    // master list cases.
                    useMasterList = true;
                    break;
                case DirectoryGroupCodes.MasterListInternational:
                    where = where.And(Expression.Property("GroupGuid").EqualTo(Expression.String(database.Config.MasterListGroupGuid.ToString())));
                    where = where.And(Expression.Property("CountryGuid").NotEqualTo(Expression.String(database.Config.DefaultCountryGuid.ToString())));
                    useMasterList = true;
                    internationalFlag = InternationalFlag.International;

                    // Names shorter than three characters skip this lookup, but the general
                    // country handling further down still adds a country filter for names of two
                    // or more characters.
                    if (CountryName?.Length >= 3)
                    {
                        var countries = await database.GetCountriesAsync(CountryName).ConfigureAwait(false);
                        where = where.And(Expression.Property("CountryGuid").In(GetInClause(countries)));
                    }
                    break;
                case DirectoryGroupCodes.All:
                    break;
                case DirectoryGroupCodes.Newspapers:
                    var dgNewspapers = await database.GetGroupAsync(DirectoryGroupCodes.Newspapers).ConfigureAwait(false);
                    where = where.And(Expression.Property("GroupGuid").EqualTo(Expression.String(dgNewspapers.RowId.ToString())));
                    internationalFlag = InternationalFlag.Domestic;
                    break;
                case DirectoryGroupCodes.Consulates:
                    var dgConsulates = await database.GetGroupAsync(DirectoryGroupCodes.Consulates).ConfigureAwait(false);
                    where = where.And(Expression.Property("GroupGuid").EqualTo(Expression.String(dgConsulates.RowId.ToString())));

                    // Business type names shorter than two characters add no filter.
                    if (BusinessTypeName?.Length >= 2)
                    {
                        var bt = await database.GetBusinessTypesAsync(BusinessTypeName, true).ConfigureAwait(false);
                        where = where.And(Expression.Property("BusinessTypeGuid").In(GetInClause(bt)));
                    }
                    break;
                case DirectoryGroupCodes.USChambers:
                    // Callers must route this group elsewhere; reaching it here throws.
                    throw new NotSupportedException("This should be handled outside of SearchOptions");
                // Any other code is looked up as a group and matched by that group's row id.
                default:
                    var dg = await database.GetGroupAsync(GroupCode).ConfigureAwait(false);
                    where = where.And(Expression.Property("GroupGuid").EqualTo(Expression.String(dg.RowId.ToString())));
                    break;
            }

            // Handle the funeral home business type, if necessary
            if (useMasterList)
                where = where.And(Expression.Property("BusinessTypeGuid").EqualTo(Expression.String(database.Config.FuneralHomeBusinessTypeGuid.ToString())));

            // Handle Country
            if (CountryGuid.HasValue)
            {
                where = where.And(Expression.Property("CountryGuid").EqualTo(Expression.String(CountryGuid.Value.ToString())));
            }
            else if (!string.IsNullOrWhiteSpace(CountryName) && CountryName.Length >= 2)
            {
                // Consulates match case-insensitively on the text of ConsulateCountry, so a name
                // such as "land" matches every value containing it; other groups resolve the name
                // to country rows and filter by their ids.
                if (GroupCode == DirectoryGroupCodes.Consulates)
                {
                    var countries = Function.Lower(Expression.Property("ConsulateCountry")).Like(Expression.String("%" + CountryName.ToLower() + "%"));
                    where = where.And(countries);
                }
                else
                {
                    var countries = await database.GetCountriesAsync(CountryName).ConfigureAwait(false);
                    where = where.And(Expression.Property("CountryGuid").In(GetInClause(countries)));
                }
            }

            // Handle state/city combos
            IState[] states = null;
            // A state id wins over a state name; states is kept for the city-name lookup below and
            // stays null when neither is given.
            if (StateGuid.HasValue)
            {
                var state = await document.Cache.States.GetAsync(StateGuid).ConfigureAwait(false);
                states = new[] { state };

                // For newspapers, a state becomes the RowId list of that state's newspapers and
                // ads; when a city is also given, the city block builds that list instead, so the
                // state adds no clause here.
                if (GroupCode == DirectoryGroupCodes.Newspapers)
                {
                    if (!HasCity)
                    {
                        var rowIds = await GetNewspapersInClause(database, states).ConfigureAwait(false);
                        where = where.And(Expression.Property("RowId").In(rowIds));
                    }
                }
                else
                {
                    where = where.And(Expression.Property("StateGuid").EqualTo(Expression.String(StateGuid.Value.ToString())));
                }
            }
            else if (!string.IsNullOrWhiteSpace(StateName) && StateName.Length >= 2)
            {
                // The lookup may return several states; all are kept for the IN clause and for the
                // city-name lookup.
                var state = await database.GetStatesAsync(internationalFlag, StateName).ConfigureAwait(false);
                states = state.ToArray();

                if (GroupCode == DirectoryGroupCodes.Newspapers)
                {
                    if (!HasCity)
                    {
                        var rowIds = await GetNewspapersInClause(database, states).ConfigureAwait(false);
                        where = where.And(Expression.Property("RowId").In(rowIds));
                    }
                }
                else
                {
                    where = where.And(Expression.Property("StateGuid").In(GetInClause(states)));
                }
            }

            // Handle City name
            if (CityGuid.HasValue)
            {
                // As with states, a newspaper search turns the city into the row ids of newspapers
                // and ads.
                if (GroupCode == DirectoryGroupCodes.Newspapers)
                {
                    var city = await document.Cache.Cities.GetAsync(CityGuid).ConfigureAwait(false);
                    var rowIds = await GetNewspapersInClause(database, new[] { city }).ConfigureAwait(false);
                    where = where.And(Expression.Property("RowId").In(rowIds));
                }
                else
                {
                    where = where.And(Expression.Property("CityGuid").EqualTo(Expression.String(CityGuid.Value.ToString())));
                }
            }
            else if (!string.IsNullOrWhiteSpace(CityName) && CityName.Length >= 2)
            {
                // The states found above, if any, are passed along so the city-name lookup can use
                // them.
                var cities = await database.GetCitiesAsync(CityName, document?.Cache, states).ConfigureAwait(false);

                if (GroupCode == DirectoryGroupCodes.Newspapers)
                {
                    var rowIds = await GetNewspapersInClause(database, cities.ToArray()).ConfigureAwait(false);
                    where = where.And(Expression.Property("RowId").In(rowIds));
                }
                else
                {
                    where = where.And(Expression.Property("CityGuid").In(GetInClause(cities)));
                }
            }

            // The match text becomes a quoted prefix term: a normalized card name of smith yields
            // 'smith*'.
            if (CardName?.Length >= 3)
                where = where.And(FullTextExpression.Index("FTX_Directory_CardName").Match("'" + NormalizeCardName() + "*\'"));

            // County uses its own full-text index with the same prefix form, but the text is used
            // as typed.
            if (County?.Length >= 3)
                where = where.And(FullTextExpression.Index("FTX_Directory_County").Match("'" + County + "*\'"));

            if (Phone?.Length >= 3)
            {
                var p = Phone.ToLower();

                // Exactly three characters are treated as an area code: '555' matches phones
                // starting with 555 and, when GetCitiesByAreaCodeAsync returns cities, also limits
                // CityGuid to them. Longer input such as '5551' matches anywhere in Phone or
                // AltPhone.
                if (Phone.Length == 3)
                {
                    where = where.And(Function.Lower(Expression.Property("Phone")).Like(Expression.String(p + "%")));

                    var cities = (await database.GetCitiesByAreaCodeAsync(p, document?.Cache).ConfigureAwait(false)).ToArray();
                    if(cities.Length!=0)
                        where = where.And(Expression.Property("CityGuid").In(GetInClause(cities)));
                }
                else
                {
                    where = where.And(Function.Lower(Expression.Property("Phone"))
                        .Like(Expression.String("%" + p + "%")).Or(Function.Lower(Expression.Property("AltPhone"))
                        .Like(Expression.String("%" + p + "%"))));
                }
            }

            if (PostalCode?.Length >= 5)
            {
                // An unknown zip falls back to a case-insensitive prefix match on PostalCode and
                // leaves NeedsSecondPass unchanged.
                ZipCode = database.GetZipCode(PostalCode);
                if (ZipCode == null)
                {
                    where = where.And(Function.Lower(Expression.Property("PostalCode")).Like(Expression.String(PostalCode.ToLower() + "%")));
                }
                else
                {
                    // For a known zip, this finds every zip record whose point lies within the
                    // radius, then collects the cities of those zips. Matching is by city, so a
                    // listing can sit in a nearby city yet lie outside the radius; that is why
                    // NeedsSecondPass is set.
                    var distanceFormula = ZipCodeRadiusFormula(ZipCode.Latitude, ZipCode.Longitude);

                    var cities = new List<ICity>();
                    // The query runs at once and is disposed by the using block; the cities of
                    // each close postal code are looked up one after another.
                    using (var query = QueryBuilder.Select(SelectResult.Property("PostalCode"))
                        .From(DataSource.Database(database.Database))
                        .Where(DatabaseBase.CreateDocumentTypeIdFilter("ZipCode", null)
                            .And(distanceFormula.LessThanOrEqualTo(Expression.Double((int)PostalCodeRadius)))))
                    {
                        foreach (var result in query.Execute())
                        {
                            var closePostalCode = result.GetString("PostalCode");

                            var innerCities = await database.GetCitiesByZipCodeAsync(closePostalCode, document?.Cache).ConfigureAwait(false);
                            cities.AddRange(innerCities);
                        }
                    }
                    where = where.And(Expression.Property("CityGuid").In(GetInClause(cities)));
                    NeedsSecondPass = true;
                }
            }

            return where;
        }

        /// <summary>
        /// Uses the zip record from the last GetWhere. Listings that are neither transparent nor
        /// suppressed and lie farther than the radius from it are marked ClosedAd, with their ad
        /// height and width set to zero. Other listings are left as they are, and the list is
        /// changed in place.
        /// </summary>
        public void DoSecondPass(List<IDirectory> listings, Document.Document document)
        {
            if (!NeedsSecondPass)
                return;

            foreach (var listing in listings)
            {
                if (!listing.IsTransparent() && !listing.IsSuppressed() && ZipCode != null)
                {
                    var distanceBetweenPoints = MathExtensions.EarthMilesBetweenPoints(ZipCode.Latitude, ZipCode.Longitude, listing.Latitude, listing.Longitude);

                    // The radius is cast to int before comparing, the same cast GetWhere uses in
                    // its query.
                    if (distanceBetweenPoints > (int)PostalCodeRadius)
                    {
                        ((Data.Directory)listing).Options |= DirectoryOptions.ClosedAd;

                        listing.AdHeight = 0;
                        listing.AdWidth = AdWidths.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the spherical law of cosines as a query expression over each document's Latitude
        /// and Longitude properties, scaled by a constant, so GetWhere can compare it with the
        /// radius inside the query.
        /// </summary>
        public static IExpression ZipCodeRadiusFormula(double latitude, double longitude)
        {
            var lat = Expression.Double(latitude);
            var lng = Expression.Double(longitude);

            return Function.Acos(Function.Sin(Function.Radians(lat)).Multiply(Function.Sin(Function.Radians(Expression.Property("Latitude")))).Add(Function.Cos(Function.Radians(lat)).Multiply(Function.Cos(Function.Radians(Expression.Property("Latitude")))).Multiply(Function.Cos(Function.Radians(lng).Subtract(Function.Radians(Expression.Property("Longitude"))))))).Multiply(Expression.Double(3955));
        }

        /// <summary>
        /// Each document becomes a string of its RowId, the form GetWhere compares ids in; an empty
        /// input gives an empty array.
        /// </summary>
        public static IExpression[] GetInClause(IEnumerable<IDataObject> docs)
        {
            var clause = new List<IExpression>();

            foreach (var doc in docs)
            {
                clause.Add(Expression.String(doc.RowId.ToString()));
            }

            return clause.ToArray();
        }

        /// <summary>
        /// For each state in order, collects the ItemId of every newspaper entry plus the RowId of
        /// every newspaper ad; the ids are not deduplicated.
        /// </summary>
        async Task<IExpression[]> GetNewspapersInClause(DatabaseEBook database, IState[] states)
        {
            var newspaperIds = new List<IExpression>();

            foreach (var state in states)
            {
                var eds = await database.GetNewspapersForStateAsync(state.RowId, null).ConfigureAwait(false);

                foreach (var ed in eds)
                {
                    newspaperIds.Add(Expression.String(ed.ItemId.ToString()));
                }

                var ads = await database.GetNewspaperAdsForStateAsync(state.RowId).ConfigureAwait(false);

                // The foreach casts each ad to Directory; an element of another type throws
                // InvalidCastException.
                foreach (Directory ad in ads)
                {
                    newspaperIds.Add(Expression.String(ad.RowId.ToString()));
                }
            }

            return newspaperIds.ToArray();
        }

        /// <summary>
        /// Unlike the state overload, newspaper entries are fetched for each city and kept only
        /// when IsInUse is true; cities that are null or have no StateGuid are skipped.
        /// </summary>
        async Task<IExpression[]> GetNewspapersInClause(DatabaseEBook database, ICity[] cities)
        {
            var newspaperIds = new List<IExpression>();

            foreach (var city in cities)
            {
                if (city?.StateGuid != null)
                {
                    var result = await database.GetNewspapersForStateAsync(city.StateGuid.Value, city).ConfigureAwait(false);

                    foreach (var ed in result)
                    {
                        if (ed.IsInUse)
                            newspaperIds.Add(Expression.String(ed.ItemId.ToString()));
                    }
                }
            }

            // c.StateGuid is read with a null check on c, like the loop above.
            foreach (var stateGuid in cities.Where(c => c?.StateGuid != null).Select(c => c.StateGuid.Value).Distinct())
            {
                // Ads are fetched once per distinct state, so two cities in one state add that
                // state's ads only once.
                var ads = await database.GetNewspaperAdsForStateAsync(stateGuid).ConfigureAwait(false);

                foreach (Directory ad in ads)
                {
                    newspaperIds.Add(Expression.String(ad.RowId.ToString()));
                }
            }

            return newspaperIds.ToArray();
        }
    }
}
