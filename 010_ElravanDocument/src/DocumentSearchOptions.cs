/*
 * Builds a directory search from user-entered criteria and turns it into either a SQL query string
 * or a readable summary of the same search. Bindable properties hold the criteria.
 * GetQueryStringAsync reads them once per call: the group code first picks the base filters, the
 * FROM/join text and the country mode, then each location, name, phone and postal field adds its
 * own filter. A flag records whether at least one criterion is specific enough. Without one the
 * method throws, unless _validateInput is off. GetInClause and GetStateNewspaperFromClause are
 * overridable helpers for the list filters and the newspaper join.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.EBook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elravan.Document.Database;
using System.Threading.Tasks;

namespace Elravan.Document
{
    /// <summary>
    /// Criteria holder whose setters go through SetProperty, so it can be bound to UI fields; the
    /// query is built on demand rather than kept in sync.
    /// </summary>
    public class DocumentSearchOptions : BindableBase
    {
        private bool _isTOC;

        public List<IDirectory> Listings { get; } = new List<IDirectory>();

        /// <summary>
        /// Defaults target the "Search" table, the master-list group and empty extra field/join
        /// lists; UserId is fixed for the object's lifetime.
        /// </summary>
        public DocumentSearchOptions(Guid userId)
        {
            this.SearchTableName = "Search";
            this.ExtraFields = new List<string>();
            this.ExtraJoins = new List<string>();
            this.UserId = userId;
            this.GroupCode = DirectoryGroupCodes.MasterList;
        }

        public bool IsTOC {
            get { return _isTOC; }
            set { SetProperty(ref _isTOC, value); }
        }

        public Guid UserId { get; }

        /// <summary>
        /// When null, GetQueryStringAsync uses no "s." prefix and emits no SELECT or FROM, so only
        /// the WHERE part is returned.
        /// </summary>
        protected string SearchTableName { get; set; }

        #region Group

        private DirectoryGroupCodes _groupCode;
        public DirectoryGroupCodes GroupCode {
            get { return _groupCode; }
            set { SetProperty(ref _groupCode, value); }
        }

        private Guid? _groupGuid;

        public Guid? GroupGuid {
            get { return _groupGuid; }
            set { SetProperty(ref _groupGuid, value); }
        }
        #endregion

        private string _countryName;
        public string CountryName
        {
            get { return _countryName; }
            set { SetProperty(ref _countryName, value); }
        }

        private Guid? _countryGuid;

        public Guid? CountryGuid {
            get { return _countryGuid; }
            set { SetProperty(ref _countryGuid, value); }
        }

        private string _stateName;

        public string StateName {
            get { return _stateName; }
            set { SetProperty(ref _stateName, value); }
        }

        private Guid? _stateGuid;

        public Guid? StateGuid {
            get { return _stateGuid; }
            set { SetProperty(ref _stateGuid, value); }
        }

        private string _cityName;

        public string CityName {
            get { return _cityName; }
            set { SetProperty(ref _cityName, value); }
        }

        private Guid? _cityGuid;

        public Guid? CityGuid {
            get { return _cityGuid; }
            set { SetProperty(ref _cityGuid, value); }
        }

        private string _businessTypeName;

        public string BusinessTypeName {
            get { return _businessTypeName; }
            set { SetProperty(ref _businessTypeName, value); }
        }

        private string _cardName;

        public string CardName {
            get { return _cardName; }
            set { SetProperty(ref _cardName, value); }
        }

        private string _county;

        public string County {
            get { return _county; }
            set { SetProperty(ref _county, value); }
        }

        private string _phone;

        public string Phone {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }

        private string _postalCode;

        public string PostalCode {
            get { return _postalCode; }
            set { SetProperty(ref _postalCode, value); }
        }

        private PostalCodeRadiuses _postalCodeRadius;

        public PostalCodeRadiuses PostalCodeRadius {
            get { return _postalCodeRadius; }
            set { SetProperty(ref _postalCodeRadius, value); }
        }

        private Guid? _handSetGuid;

        public Guid? HandSetGuid {
            get { return _handSetGuid; }
            set { SetProperty(ref _handSetGuid, value); }
        }

        private string _handSetName;

        public string HandSetName {
            get { return _handSetName; }
            set { SetProperty(ref _handSetName, value); }
        }

        /// <summary>
        /// Defaults to Print so a new options object has a defined format without any assignment.
        /// </summary>
        private BookFormats _format = BookFormats.Print;

        public BookFormats Format {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }

        #region Processing

        /// <summary>
        /// Separator between SQL conditions; ReadableAnd plays the same role in the human-readable
        /// text.
        /// </summary>
        private const string WhereAnd = " AND ";
        private const string ReadableAnd = " and ";
        /// <summary>
        /// When false, a search with no specific criterion is still built instead of throwing
        /// SearchOptionsException.
        /// </summary>
        protected bool _validateInput = true;

        /// <summary>
        /// Extra SELECT columns appended after "s.*"; GetStateNewspaperFromClause adds to this
        /// list.
        /// </summary>
        public List<string> ExtraFields { get; }

        /// <summary>
        /// Extra join text appended after the FROM clause, separated by spaces.
        /// </summary>
        public List<string> ExtraJoins { get; }

        public string NormalizeCardName()
        {
            return NormalizeCardName(this.CardName);
        }

        /// <summary>
        /// Lowercases, removes the phrases "funeral home" and "funeral service", then trims; e.g.
        /// "Smith Funeral Home" becomes "smith". Null or whitespace input is returned unchanged.
        /// </summary>
        public static string NormalizeCardName( string cardName )
        {
            if( string.IsNullOrWhiteSpace( cardName ) )
            {
                return cardName;
            }

            StringBuilder sb = new StringBuilder( cardName.ToLower() );

            sb.Replace( "funeral home", "" );
            sb.Replace( "funeral service", "" );

            return sb.ToString().Trim();
        }

        /// <summary>
        /// True when a city is chosen by id, or when at least two characters of city name were
        /// typed.
        /// </summary>
        protected bool HasCity
        {
            get {
                if( this.CityGuid != null )
                {
                    return true;
                }
                if( !string.IsNullOrWhiteSpace( this.CityName ) &&
                    this.CityName.Length >= 2)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Builds three buffers side by side (WHERE conditions, FROM/joins, readable text) and
        /// returns the readable text when isHumanReadable is set, otherwise the SQL.
        /// </summary>
        public virtual async Task<string> GetQueryStringAsync( Document document, bool isHumanReadable = false)
        {
            var where = new StringBuilder();
            var joins = new StringBuilder();
            var humanQuery = new StringBuilder();
            // Column prefix for the search table alias; empty when there is no search table.
            var tc = this.SearchTableName == null ? "" : "s.";
            joins.Append( this.SearchTableName == null ? "" : $" FROM {this.SearchTableName} AS s");

            var db = document.Database;

            // Domestic unless the group switch changes it; it decides whether a country id counts
            // as a criterion and which states GetStatesAsync searches.
            var isIntl = InternationalFlag.Domestic;

            // The newspaper group replaces this with the joined State alias so the state filter
            // applies to the newspaper's state.
            var stateGuidField = tc + "StateGuid";

            // Set by any filter narrow enough on its own; checked before the query is finished.
            bool hasSearchCriteria = false;
            if( this.GroupGuid != null )
            {
                // A chosen group id overrides GroupCode: the stored group's code is written to the
                // backing field before the switch reads it.
                var group = await db.GetGroupAsync( this.GroupGuid ).ConfigureAwait( false );
                this._groupCode = group.GroupCode;
            }
            // The readable text always starts with the group description, whatever criteria
            // follow.
            humanQuery.Append( this.GroupCode.GetDescription() );

            bool isFuneralHome = false;

            switch( this.GroupCode )
            {
                // Domestic master list: master-list group limited to the default country. Those
                // two SQL conditions are added only in SQL mode.
                case DirectoryGroupCodes.MasterList:
                    if( !isHumanReadable )
                    {
                        where.AppendToken( $"{tc}GroupGuid='{db.Config.MasterListGroupGuid}'", WhereAnd );
                        where.AppendToken( $"{tc}CountryGuid='{db.Config.DefaultCountryGuid}'", WhereAnd );
                    }

                    isFuneralHome = true;
                    break;

                // International master list: same group, any country except the default one.
                case DirectoryGroupCodes.MasterListInternational:
                    if( !isHumanReadable )
                    {
                        where.AppendToken( $"{tc}GroupGuid='{db.Config.MasterListGroupGuid}'", WhereAnd );
                        where.AppendToken( $"{tc}CountryGuid<>'{db.Config.DefaultCountryGuid}'", WhereAnd );
                    }

                    isFuneralHome = true;
                    isIntl = InternationalFlag.International;

                    // Fewer than three letters of country name (or none) leaves the group filter
                    // without a country condition and without setting hasSearchCriteria.
                    if( !(this.CountryName?.Length >= 3) )
                    {
                        break;
                    }

                    hasSearchCriteria = true;
                    if( isHumanReadable )
                    {
                        humanQuery.AppendToken( $"Country contains \"{this.CountryName}\"", ReadableAnd );
                        break;
                    }

                    // The typed name can match several countries; all of them go into one IN list.
                    var countries = await db.GetCountriesAsync( this.CountryName ).ConfigureAwait( false );
                    where.AppendToken( this.GetInClause( tc + "CountryGuid", countries ), WhereAnd );


                    break;

                // Discards the default FROM and joins through StateNewspaper instead. The state
                // filter then targets sNews.rowid and states are looked up with the All flag.
                case DirectoryGroupCodes.Newspapers:
                    joins.Clear();
                    var newspaperClause = GetStateNewspaperFromClause();
                    joins.Append( newspaperClause.Item1 );
                    stateGuidField = newspaperClause.Item2;
                    isIntl = InternationalFlag.All;
                    break;

                // The business group filter is added on its own, but the group alone counts as a
                // criterion. A business type name of two or more letters narrows it to matching
                // types through an IN list.
                case DirectoryGroupCodes.Business:
                    var businessGroup = await db.GetGroupAsync( this.GroupCode ).ConfigureAwait( false );
                    where.AppendToken( $"{tc}GroupGuid='{businessGroup.RowId}'", WhereAnd );

                    if (this.BusinessTypeName?.Length >= 2)
                    {
                        var businessTypes = await db.GetBusinessTypesAsync( this.BusinessTypeName, true )
                        .ConfigureAwait( false );
                        where.AppendToken( this.GetInClause( "BusinessTypeGuid", businessTypes ), WhereAnd );
                        humanQuery.AppendToken( $"business type starts with \"{this.BusinessTypeName}\"", ReadableAnd );

                    }
                    hasSearchCriteria = true;
                    break;

                // Returns a fixed Airport query (or the word "Airports") at once; none of the
                // other criteria and no validation apply.
                case DirectoryGroupCodes.Airports:
                    var airportQuery = isHumanReadable ? "Airports" 
                        :  "SELECT a.*, a.airport_id AS ID FROM Airport AS a";
                    return airportQuery;

                case DirectoryGroupCodes.All:
                    break;

                // Any other group filters by that group's row id and counts as a criterion on its
                // own.
                default:
                    var group2 = await db.GetGroupAsync( this.GroupCode ).ConfigureAwait( false );
                    if( !isHumanReadable )
                    {
                        where.AppendToken( $"{tc}GroupGuid='{group2.RowId}'", WhereAnd );
                    }
                    hasSearchCriteria = true;

                    break;
            }

            // Both master-list groups are also limited to the configured funeral-home business
            // type; this condition has no table prefix.
            if( isFuneralHome && !isHumanReadable )
            {
                where.AppendToken( $"{"BusinessTypeGuid"}='{db.Config.FuneralHomeBusinessTypeGuid}'", WhereAnd );
            }



            //-------------------------------------------
            // Country
            if( this.CountryGuid != null )
            {
                // Only international searches treat a chosen country as specific; domestic
                // searches already carry the default-country filter.
                if( isIntl == InternationalFlag.International )
                {
                    hasSearchCriteria = true;
                }

                // Readable mode resolves ids to names through the document cache; SQL mode
                // compares ids directly.
                if (isHumanReadable)
                {
                    var country = await document.Cache.Countries.GetAsync(this.CountryGuid)
                                                                .ConfigureAwait(false);
                    humanQuery.AppendToken($"Country={country.CountryName}", ReadableAnd);
                }
                else
                {
                    where.AppendToken( $"{tc}CountryGuid='{this.CountryGuid}'", WhereAnd );
                }
            }

            //-------------------------------------------
            // State
            if( this.StateGuid != null )
            {

                // A chosen state counts as a criterion only for a table-of-contents search or the
                // newspaper group.
                if( this.IsTOC || this.GroupCode == DirectoryGroupCodes.Newspapers )
                {
                    hasSearchCriteria = true;
                }

                if (isHumanReadable)
                {
                    var state = await document.Cache.States.GetAsync(this.StateGuid).ConfigureAwait(false);
                    humanQuery.AppendToken($"State is {state.StateName}", ReadableAnd);
                }
                else
                {
                    where.AppendToken( $"{stateGuidField}='{this.StateGuid}'", WhereAnd );
                }

            }
            else if( !string.IsNullOrWhiteSpace( this.StateName ) &&
                     this.StateName.Length >= 2)
            {
                hasSearchCriteria = true;
                // Typed state names of two or more letters are resolved to matching states within
                // the international mode chosen above.
                var states = (await db.GetStatesAsync( isIntl, this.StateName ).ConfigureAwait( false )).ToArray();
                // If the name matches two or more states outside the newspaper group, the flag is
                // reset and no state filter is added. For example, a name matching three states
                // adds nothing, and this also clears a true set earlier by the group or country
                // steps.
                if( states.Length >= 2 && this.GroupCode != DirectoryGroupCodes.Newspapers )
                {
                    hasSearchCriteria = false;
                }
                if( hasSearchCriteria )
                {
                    if( isHumanReadable )
                    {
                        humanQuery.AppendToken( $"State contains {this.StateName}", ReadableAnd );
                    }
                    else
                    {
                        where.AppendToken( this.GetInClause( stateGuidField, states ), WhereAnd );
                    }
                }
            }

            //-------------------------------------------
            // City
            if( this.CityGuid != null )
            {
                // A chosen city adds a filter but does not by itself count as specific enough.
                if (isHumanReadable)
                {
                    var city = await document.Cache.Cities.GetAsync(this.CityGuid).ConfigureAwait(false);
                    humanQuery.AppendToken($"City sounds like {city.Name}", ReadableAnd);
                }
                else
                {
                    where.AppendToken($"{tc}CityGuid='{this.CityGuid}'", WhereAnd);
                }
            }
            else if( !string.IsNullOrWhiteSpace( this.CityName ) &&
                     this.CityName.Length >= 2)
            {
                // Typed city names of two or more letters count as a criterion; in SQL mode every
                // matching city goes into one IN list.
                hasSearchCriteria = true;

                if( isHumanReadable )
                {
                    humanQuery.AppendToken( $"City contains {this.CityName} (or similar)", ReadableAnd );
                }
                else
                {
                    var cities = await db.GetCitiesAsync( this.CityName ).ConfigureAwait( false );
                    where.AppendToken( this.GetInClause( $"{tc}CityGuid", cities ), WhereAnd );
                }
            }

            //-------------------------------------------
            // Card Name
            if( (this.CardName ?? string.Empty).Length >= 3 )
            {
                // Card names need at least three characters. SQL uses the normalized name as a
                // prefix match with quotes doubled, while the readable text shows the name as
                // typed.
                hasSearchCriteria = true;

                if( isHumanReadable )
                {
                    humanQuery.AppendToken( $"Card Name contains {this.CardName} (or similar)", ReadableAnd );
                }
                else
                {
                    where.AppendToken( $"{tc}CardName LIKE '{this.NormalizeCardName()?.Replace( "'", "''" )}%'", WhereAnd );
                }
            }

            //-------------------------------------------
            // County
            if( (this.County??string.Empty).Length >= 3)
            {
                // County, phone and postal code all become prefix LIKE matches with single quotes
                // doubled. They need three, three and five characters respectively.
                hasSearchCriteria = true;

                if( isHumanReadable )
                {
                    humanQuery.AppendToken( $"County contains {this.County} (or similar)", ReadableAnd );
                }
                else
                {
                    where.AppendToken( $"{tc}County LIKE '{this.County.Replace( "'", "''" )}%'", WhereAnd );
                }
            }


            //-------------------------------------------
            // Phone
            if( (this.Phone ?? string.Empty).Length >= 3 )
            {
                hasSearchCriteria = true;

                if( isHumanReadable )
                {
                    humanQuery.AppendToken( $"Phone starts with {this.Phone}", ReadableAnd );
                }
                else
                {
                    where.AppendToken( $"{tc}Phone LIKE '{this.Phone.Replace( "'", "''" )}%'", WhereAnd );
                }
            }

            //-------------------------------------------
            // Postal Code
            if (this.PostalCode?.Length >= 5)
            {
                hasSearchCriteria = true;

                if (isHumanReadable)
                {
                    // The radius only changes the readable wording; the SQL condition is a plain
                    // postal-code prefix match either way.
                    if (this.PostalCodeRadius == PostalCodeRadiuses.NotSet)
                    {
                        humanQuery.AppendToken($"Postal code starts with {this.PostalCode}", ReadableAnd);
                    }
                    else
                    {
                        humanQuery.AppendToken($"Within {(int)this.PostalCodeRadius} miles of {this.PostalCode}", ReadableAnd);
                    }
                }
                else
                {
                    where.AppendToken($"{tc}PostalCode LIKE '{this.PostalCode.Replace("'", "''")}%'", WhereAnd);
                }
            }

            // Runs after every section has had a chance to set the flag, so any single specific
            // criterion is enough.
            if (!hasSearchCriteria && this._validateInput)
            {
                throw new SearchOptionsException("Your search is not specific enough.");
            }

            //-------------------------------------------
            // Finalize query
            var query = new StringBuilder();
            // Assembles "SELECT s.*", any extra fields, the FROM/join text, extra joins, and
            // finally the collected conditions after " WHERE ".
            if (this.SearchTableName != null)
            {
                query.Append($"SELECT {tc}*");
                query.AppendToken(this.ExtraFields.ToStringDelimited(','), ',');
                query.Append( ' ' );
                query.Append( joins );
                query.AppendToken( this.ExtraJoins.ToStringDelimited(' '), ' ' );
            }
            query.AppendToken( where.ToString(), " WHERE " );
            return isHumanReadable ? humanQuery.ToString() : query.ToString();
        }

        /// <summary>
        /// Produces "field IN ('id1','id2')" from the items' row ids. With no items it returns an
        /// empty string, so an unmatched name adds no condition.
        /// </summary>
        protected virtual string GetInClause(string fieldName, IEnumerable<IDataObject> items)
        {
            var items2 = new StringBuilder();
            foreach (var item in items)
            {
                items2.AppendToken($"'{item.RowId}'", ',');
            }

            if (items2.Length > 0)
            {
                items2.Insert(0, fieldName + " IN (");
                items2.Append(')');
            }

            return items2.ToString();
        }

        /// <summary>
        /// Adds the newspaper state id to the selected columns. It returns the StateNewspaper join
        /// text, with the search table as the newspaper side, together with the field the state
        /// filter should compare.
        /// </summary>
        protected virtual Tuple<string, string> GetStateNewspaperFromClause()
        {
            this.ExtraFields.Add("sNews.rowid AS NewspaperStateId"); 
            
            return new Tuple<string, string>(
                @"FROM StateNewspaper AS sn INNER JOIN " + $"{this.SearchTableName} AS s ON s.rowid = sn.NewspaperGuid\r\n" +
                "\t\t\t\t\t\tINNER JOIN State AS sNews ON sNews.rowid = sn.StateGuid"
                , "sNews.rowid");
        }
        #endregion
    }
}
