/*
 * Lays out and paginates a city heading inside a directory document. The constructor builds text
 * boxes for the name, county, population, area code and newspaper/airport numbers; Populate
 * positions them and ShuffleElements rewraps or moves them to fit the column width. The city owns
 * its Listings and an ad list created on first use. Through CalculateSizes it lazily works out how
 * many leading children must stay with the heading, and their height. DoesFit, HeightNeededToFit
 * and WillFit use those figures against a buffer of pending elements to decide whether the heading
 * may be placed, while Render assigns the sequential city number just before drawing and
 * CityContinuation builds the continued label for a city broken across a column or page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elravan.API.Data;
using Elravan.Document.Drawing;
using Elravan.Document.Interaction;
using System.Threading.Tasks;

namespace Elravan.Document
{
    /// <summary>
    /// Heading element for one data item; TheCity is non-null only when that item implements ICity,
    /// and text and layout paths fall back to null, empty or UNKNOWN otherwise.
    /// </summary>
    public class City : DataElement<IDataObject>
    {
        #region Private Properties
        /// <summary>
        /// Created lazily by Ads; HasAds reads this field directly, so asking whether ads exist
        /// never creates the list.
        /// </summary>
        protected AdvertisementList	_adList	= null;
        protected readonly Document	_doc;
        private readonly Group _ownerGroup;
        protected TextBox _cityNumber = null;
        protected TextBox _cityName = null;
        protected TextBox _county = null;
        protected TextBox _population = null;
        protected TextBox _areaCode = null;
        /// <summary>
        /// Raw newspaper and airport strings kept for the NewspaperNumbers and AirportNumbers
        /// accessors; they are set only in the non-compact branch of Populate.
        /// </summary>
        protected String _newsNum = null;
        protected String _airNum = null;
        protected readonly State _owningState;
        /// <summary>
        /// Null when the constructor received no data item, which makes TheCity null and makes
        /// Height treat the heading as not a real city.
        /// </summary>
        protected readonly bool? _isDataItemCity;
        #endregion

        #region Constructors
        /// <summary>
        /// With a null data item the id becomes Guid.Empty and construction stops before
        /// populating, so no text boxes exist. Passing populate false leaves layout to a derived
        /// class, which can call the protected Populate itself.
        /// </summary>
        public City( Document document, IDataObject dataItem, Group group = null, State owningState = null, bool populate = true )
            : base( document, dataItem )
        {
            _doc			= document;
            DataItemId = dataItem?.RowId ?? Guid.Empty;

            _ownerGroup		= group;
            _owningState	= owningState;

            if( dataItem == null ) return;
            _isDataItemCity = dataItem is ICity;

            if( populate ) 
                Populate( document, group );
        }

        /// <summary>
        /// Creates the text boxes in a fixed order, positions them on row zero relative to the name
        /// width, and finally hands them to ShuffleElements for overflow handling. Compact groups
        /// get no population or newspaper/airport line, and County returns null for them.
        /// </summary>
        protected void Populate( Document document, Group group )
        {
            TextBox t2 = null;

            _cityName	= AddText(	document
                        ,	ItemText.ToUpper()
                        ,	document.Setup.FontBold76
                        ,	HorizontalAlignments.Left
                        ,	VerticalAlignments.Top );
            // Left edge for the county and follow-on lines: the name width plus 3, or 0 when no
            // name box was returned. Example: a name 40 wide gives 43.
            float indent = ( _cityName?.StringWidth + 3 ) ?? 0f;

            bool compact = false;
            bool hasNumber = false; 

            if( group != null ) {
                compact		= group.CompactCities;
                hasNumber	= group.NumberCities;
            }

            // The area code is wrapped in parentheses and right-aligned on row zero.
            if( TheCity != null && !String.IsNullOrWhiteSpace( TheCity.AreaCode ) )
                _areaCode	= AddText(	document
                            ,	"(" + TheCity.AreaCode + ")"
                            ,	document.Setup.FontBold76
                            ,	HorizontalAlignments.Right
                            ,	VerticalAlignments.Top );

            _county 	= AddText(	document
                        ,	County
                        ,	document.Setup.FontItalic76
                        ,	HorizontalAlignments.Left
                        ,	VerticalAlignments.Top );

            if( _county != null )
                _county.Left  = indent;

            if( TheCity != null && !compact ) {
                // A zero or missing population adds no line; the format inserts group separators,
                // so 12345 becomes Pop. 12,345.
                if( TheCity.Population.GetValueOrDefault( 0 ) > 0 )  {
                    _population	= AddText(	document
                                ,	String.Format("Pop. {0:#,##0}", TheCity.Population.GetValueOrDefault(0) )
                                ,	null
                                ,	HorizontalAlignments.Left
                                ,	VerticalAlignments.Top );
                }

                // Builds one combined line, with the space added only when both parts exist. When
                // neither is set, the line is still added with empty text.
                StringBuilder sb = new StringBuilder();

                _newsNum = TheCity.NewspaperNumbers;
                _airNum = TheCity.AirportNumbers;

                if( !String.IsNullOrWhiteSpace( _newsNum ) )
                    sb.AppendFormat( "Newspaper: {0}", _newsNum );

                if( !String.IsNullOrWhiteSpace( _airNum ) ) {
                    if( sb.Length > 0 )
                        sb.Append( ' ' );

                    sb.AppendFormat( "Airport: {0}", _airNum );
                }

                t2 = AddText(	document
                        ,	sb.ToString()
                        ,	null
                        ,	HorizontalAlignments.Left
                        ,	VerticalAlignments.Top );
            }

            if( hasNumber ) {
                // The number box is sized from its initial three-digit text and keeps that width;
                // Render later replaces the text through CityNumber.
                _cityNumber = AddText(	document
                            ,	 "999"
                            ,	document.Setup.FontBold
                            ,	HorizontalAlignments.Right
                            ,	VerticalAlignments.Top );
                _cityNumber.Width = _cityNumber.StringWidth;
            }

            // Every box starts on row zero; later steps stack lines below by their heights.
            this.PaddingTop = 2f;

            float top = 0f;

            if( _cityName != null )
                _cityName.Top = 0f;

            if( _cityNumber != null ) {
                _cityNumber.Top	= 0f;
                if( _cityName != null ) {
                    // Shifts the name right past the number and gap and narrows it by the same
                    // amount, so its right edge stays where it was.
                    _cityName.Left		= _cityNumber.Left + _cityNumber.Width + document.Setup.NumberGap;
                    _cityName.Width		-= _cityNumber.Left + _cityNumber.Width + document.Setup.NumberGap;
                }
                // Example: an indent of 43 with a number 12 wide becomes 57, so the county and
                // detail lines clear both the number and the name.
                indent += _cityNumber.Width + 2f;
            }

            if( _county != null ) {
                _county.Top = top;
                // Reassigned after the number adjustment; the earlier assignment used the indent
                // from before it.
                _county.Left = indent;
                _county.Width = _county.StringWidth;
                _county.ClassName = "county";
            }

            // Population follows the county on the same row, 2 units after it, or starts at the
            // indent when there is no county.
            if( _population != null ) {
                _population.Top = top;
                if( _county == null )
                    _population.Left = indent;
                else
                    _population.Left = _county.Left + _county.StringWidth + 2f;

                _population.Width = _population.StringWidth;
            }

            if( _areaCode != null ) {
                _areaCode.Top = top;
                _areaCode.ClassName = "area";
            }

            // The newspaper/airport line goes one row below the county, or below the population
            // when there is no county; with neither, it stays on row zero.
            if( t2 != null ) {
                if( _county != null || _population != null ) {
                    if( _county != null )
                        t2.Top = _county.Top + _county.Height;
                    else if( _population != null )
                        t2.Top = _population.Top + _population.Height;
                }

                t2.Left = indent;
                t2.Width = t2.StringWidth;
            }

            ShuffleElements( document, indent, _cityName, _population, _areaCode, t2, _county );
        }

        /// <summary>
        /// Compact groups wrap the name instead of moving boxes and return early. Other groups push
        /// the population, area code and detail line down when they run past Setup.ColumnWidth,
        /// then right-align the detail line if it still overflows.
        /// </summary>
        protected virtual void ShuffleElements( Document document, float left, TextBox cityName, TextBox population, TextBox areaCode, TextBox airNews, TextBox county )
        {
            if(	OwnerGroup != null 
                &&	OwnerGroup.DataItem.CompactCities() ) {
                // Width left for the name: the column width less the name's left edge, the number
                // width, and the county plus a 3-unit gap.
                var w = this.Document.Setup.ColumnWidth - (cityName?.Left ?? 0f);

                if( _cityNumber != null )
                    w -= _cityNumber.Width;

                if( county != null )
                    w -= county.StringWidth + 3;

                if( cityName != null ) {
                    // BreakText splits the name to that width. When it yields more than one line,
                    // the first stays in the existing box and each further line gets a new box
                    // inserted right after the previous one in DrawingElements, so drawing order
                    // follows reading order.
                    var text = cityName.BreakText( w, false, false );
                    var index = DrawingElements.IndexOf( cityName );
                    if( text.Count > 1 ) {
                        cityName.Text = text[0];
                        var t = cityName.Top;

                        for( int i = 1; i < text.Count; i++ ) {
                            var c = this.Document.ElementFactory.CreateTextBox( text[i], false );
                            c.Font = cityName.Font;
                            c.Left = cityName.Left;
                            c.Width = c.StringWidth;
                            t += c.Height;
                            c.Top = t;
                            if( county != null ) {
                                county.Top = c.Top;
                                county.Left = c.Left + c.StringWidth + 3;
                            }

                            DrawingElements.Insert( ++index, c );
                        }
                    }
                }
                return;
            } else {
                // Population that runs past the column drops one row and is pulled left to the
                // indent, or further left so that it ends 36 units inside the column; the detail
                // line follows it down.
                if( population != null && population.Left + population.StringWidth > document.Setup.ColumnWidth) {
                    population.Top += population.Height;
                    population.Left = Math.Min( left, document.Setup.ColumnWidth - population.StringWidth - 36);
                    if( airNews != null )
                        airNews.Top = population.Top + population.Height;
                }

                if( areaCode != null ) {
                    // areaLeft estimates where text on the area code's row ends, adding the county
                    // and population widths only when they share that row.
                    float areaLeft = left;

                    if( county != null && county.Top == areaCode.Top )
                        areaLeft += county.StringWidth;

                    if( population != null && population.Top == areaCode.Top )
                        areaLeft += population.StringWidth + 3;	// Make sure we stay afa from the pop.

                    // When the code does not fit after that text with a 3-unit gap, it first tries
                    // the detail line's row. Otherwise the population moves below the county and
                    // the detail line below whatever sits above it, leaving the area code alone on
                    // its row.
                    if( areaLeft + 3.0f + areaCode.StringWidth > document.Setup.ColumnWidth ) {
                        if(	airNews != null 
                            &&	airNews.Left + airNews.StringWidth + 3 + areaCode.StringWidth <= document.Setup.ColumnWidth ) {
                            areaCode.Top = airNews.Top;
                        }else {
                            if( population != null ) {
                                if( county != null ) {
                                    population.Top = county.Top + county.Height;
                                } else {
                                    population.Top += population.Height;
                                }
                                population.Left = left;
                            }
                            if( airNews != null ) {
                                if( population != null )
                                    airNews.Top = population.Top + population.Height;
                                else if( county != null )
                                    airNews.Top = county.Top + county.Height;
                                else
                                    airNews.Top += airNews.Height;
                            }
                        }
                        // if the code doesn't fit beside the county but fits beside the population
                        if( (county != null  &&
                             county.Top == areaCode.Top	 &&
                             population != null	&&
                             population.Top > areaCode.Top	&&
                             county.Left	+ county.StringWidth + 3 + areaCode.StringWidth > document.Setup.ColumnWidth	&&
                             population.Left	+ population.StringWidth + 3 + areaCode.StringWidth <= document.Setup.ColumnWidth) )
                            areaCode.Top = population.Top;
                    }
                }
            }

            // A detail line still wider than the column is given the full column width and
            // right-aligned. It keeps the indent only when the area code shares its row; otherwise
            // it starts at 0.
            if( airNews != null && airNews.StringWidth + airNews.Left > document.Setup.ColumnWidth ) {
                airNews.Left	= left;
                airNews.Width	= document.Setup.ColumnWidth;
                if (areaCode != null && areaCode.Top == airNews.Top ) {
                    airNews.Width -= areaCode.Width - 5f;
                } else {
                    airNews.Left = 0f;
                }
                airNews.HorizontalAlignment = HorizontalAlignments.Right;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Hidden elements report zero. A real city with no owning group or a compact group also
        /// reports zero when none of its listings is visible, including when it has none; other
        /// cases return the base height.
        /// </summary>
        public override float Height 
        {
            get {
                if( !Visible ) 
                    return 0f;

                // individual listings have their height based on their case.
                // if not compact cities, then the heading is necessary
                if( OwnerGroup != null && !OwnerGroup.CompactCities ) 
                    return base.Height;

                // not real city
                if( !_isDataItemCity.GetValueOrDefault( false ) ) 
                    return base.Height;

                bool hasVisible = false;
                foreach( Listing l in Listings ) {
                    if( !l.IsTransparent ) {
                        hasVisible = true;
                        break;
                    }
                }

                if( !hasVisible )
                    return 0f;

                return base.Height;
            }
        }
        public Document Document { get { return _doc; } }
        public Group OwnerGroup { get { return _ownerGroup; } }
        /// <summary>
        /// Null unless the constructor saw an ICity; the _isDataItemCity == true test guards the
        /// cast.
        /// </summary>
        public virtual ICity TheCity { 
            get { 
                return _isDataItemCity == true ? (ICity)DataItem : null; 
            } 
        }
        /// <summary>
        /// An explicit owning state overrides the state the base class would report.
        /// </summary>
        public override IState StateOwner {
            get {
                return _owningState != null ? _owningState.DataItem : base.StateOwner;
            }
        }
        #endregion

        #region Group Management
        public AdvertisementList Ads
        {
            get {
                // Created on first access; later calls return the same list.
                return _adList ?? (_adList = new AdvertisementList( this ));
            }
        }
        protected List<Listing> _listings = new List<Listing>();
        public List<Listing> Listings { get { return _listings; } }
        /// <summary>
        /// Filters Listings into a fresh list on each call; adding to or removing from the result
        /// does not change Listings.
        /// </summary>
        public List<Listing>	VisibleListings { get { return Listings.Where( l => !l.IsTransparent ).ToList(); } }
        public bool HasAds { get { return ( _adList == null ) ? false : _adList.Count > 0; } }
        /// <summary>
        /// True only when ads exist and no listing is visible, which includes a city with no
        /// listings.
        /// </summary>
        public bool IsAllAds {
            get {
                if( !HasAds ) return false;

                foreach( Listing l in Listings )
                    if( !l.IsTransparent ) return false;

                return true;
            }
        }

        #region These are overridden for page headings
        /// <summary>
        /// Non-city items give an empty string, which String.Compare orders before any city name.
        /// </summary>
        public override string PageHeaderSort {
            get { return TheCity != null ? TheCity.SortName : String.Empty; }
        }
        public override string PageHeaderText {
            get 	{
                if( _ownerGroup != null && !_ownerGroup.PageHeaderShowsCities )
                    return String.Empty;
                else
                    return TheCity?.Name ?? String.Empty;
            }
        }
        /// <summary>
        /// Picks the header label in this order: the book name when the group hides cities; the
        /// state abbreviation or full name, per UseLongHeaderTitles; then, for stateless cities,
        /// the country name if that country uses more than one header column, else
        /// Consts.International. A stateless city in the default country throws.
        /// </summary>
        public override string PageHeaderLabel {
            get {
                if( _ownerGroup != null && !_ownerGroup.PageHeaderShowsCities )
                    return _ownerGroup.BookName;
                if( TheCity != null ) {
                    if( TheCity.State != null ) {
                        if( !_doc.Options.UseLongHeaderTitles )
                            return TheCity.State.StateAbbr;
                        else
                            return TheCity.State.StateName;
                    }
                    if( TheCity.Country.IsDefault ) {
                        throw new Exception( "USA needs to have a state" );
                    }
                    if( TheCity.Country.BookHeaderColumnCount > 1 )
                        return TheCity.Country.CountryName;
                    else
                        return Consts.International;
                } else
                    return String.Empty;
            }
        }
        /// <summary>
        /// Lets shared code ask any element for its city; a heading owns itself.
        /// </summary>
        public override City CityOwner { get { return this; } }
        #endregion

        public bool HasUnplacedMultiColumnAds
        {
            get
            {
                if( Ads.Count( a => a.PlacedOn == null ) > 0 ) return true;
                return false;
            }
        }
        public float UnplacedMultiColumnAdHeight
        {
            get
            {
                // Sums TotalHeight over ads whose PlacedOn is null; the result is 0 when every ad
                // is placed or there are none.
                float h = 0.0f;
                foreach( Advertisement a in Ads.Where( a => a.PlacedOn == null ) ) {
                    h += a.TotalHeight;
                }
                return h;
            }
        }
        public IEnumerable<Advertisement> UnplacedMultiColumnAds { get { return Ads.Where( a => a.PlacedOn == null ); } }

        /// <summary>
        /// -1 means not yet computed; the getter runs CalculateSizes once and returns the cached
        /// value afterwards.
        /// </summary>
        protected float _totalHeightOfAllElements = -1;
        public float	TotalHeightOfAllElements { 
            get {
                if( _totalHeightOfAllElements == -1 )
                    CalculateSizes();
                return _totalHeightOfAllElements;
            }
            protected set
            {
                _totalHeightOfAllElements = value;
            }
        }
        /// <summary>
        /// Null when every listing is transparent.
        /// </summary>
        public Listing LastVisibleListing { get { var ret = VisibleListings; return ret.Count == 0 ? null : ret[ret.Count - 1]; } }
        /// <summary>
        /// Returns the listing just past the MinChildCount leading listings, so that count must be
        /// below Listings.Count.
        /// </summary>
        public Listing MinVisibleListing { get { return Listings[MinChildCount]; } }


        protected float _totalHeightOfMinChildren = -1;
        public float TotalHeightOfMinChildren { 
            get {
                if( _totalHeightOfMinChildren == -1 )
                    CalculateSizes();
                return _totalHeightOfMinChildren;
            }
            protected set {
                _totalHeightOfMinChildren = value;
            }
        }
        /// <summary>
        /// Heading height plus the heights of the listings that must accompany it; runs
        /// CalculateSizes first if needed.
        /// </summary>
        public float MinHeightNeeded { 
            get {
                if( _totalHeightOfMinChildren == -1 )
                    CalculateSizes();
                return Height + TotalHeightOfMinChildren;
            }
        }

        protected int _minChildCount = -1;
        public int MinChildCount {
            get {
                if( _minChildCount == -1 )
                    CalculateSizes();
                return _minChildCount;
            }
            protected set {
                _minChildCount = value;	
            }
        }

        /// <summary>
        /// Counts visible listings that are not yet placed.
        /// </summary>
        public int UnplacedListingCount { get { return Listings.Where( l => l.PlacedOn == null && !l.IsTransparent ).Count(); } }
        #endregion

        #region Text properties
        /// <summary>
        /// The heading text depends on the group code. County groups show the state name, state
        /// groups prefix the state abbreviation, and international groups show the country name for
        /// non-default countries. US city groups append the state when the city's state differs
        /// from the owning one; other codes, or no group, give the plain name, and non-city items
        /// give UNKNOWN.
        /// </summary>
        public virtual string ItemText
        {
            get {
                if( TheCity != null ) {
                    if( OwnerGroup != null ) {
                        switch( OwnerGroup.GroupCode ) {
                            case DirectoryGroupCodes.Counties:
                            case DirectoryGroupCodes.FutureCountyCode:
                            case DirectoryGroupCodes.FutureCountyCode2:
                                // Without a state, the break falls through to the plain city name.
                                if( TheCity.State != null )
                                    return TheCity.State.StateName;
                                break;

                            case DirectoryGroupCodes.IntlCountryCities:
                                if( !TheCity.Country.IsDefault )
                                    return TheCity.Country.CountryName ?? String.Empty;
                                return TheCity.State.StateAbbr + ", " + TheCity.Name;

                            case DirectoryGroupCodes.StateCities:
                                return TheCity.State.StateAbbr + ", " + TheCity.Name;

                            case DirectoryGroupCodes.UsaCities:
                                if( _owningState != null && _owningState.DataItem.RowId != TheCity.State.RowId )
                                    return TheCity.Name + ", " + TheCity.State.StateAbbr;
                                return TheCity.Name;
                        }
                    }
                    return TheCity.Name;
                }

                return "UNKNOWN";
            }
        }
        /// <summary>
        /// Null for non-city items and compact groups; Populate passes this straight to AddText and
        /// null-checks the resulting box.
        /// </summary>
        public virtual string County
        {
            get {
                if( TheCity == null )
                    return null;

                if( OwnerGroup != null && OwnerGroup.CompactCities )
                    return null;

                return TheCity.County;
            }
        }
        #endregion

        #region Number Fields
        /// <summary>
        /// True for compact groups and for the two county group codes, false in every other case,
        /// including when there is no group.
        /// </summary>
        public bool DoListingsNeedCityInfo
        {
            get 
            {
                if( OwnerGroup != null ) {
                    if( OwnerGroup.CompactCities ) return true;
                    switch( OwnerGroup.GroupCode ) {
                        case DirectoryGroupCodes.Counties:
                        case DirectoryGroupCodes.FutureCountyCode2:
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Reads back the digits written by Render, or -1 when the heading has no number box;
        /// without a box, the setter does nothing.
        /// </summary>
        public int CityNumber { 
            get {
                if( _cityNumber != null ) 
                    return Convert.ToInt32( _cityNumber.Text );
                return -1;
            }
            set
            {
                if( _cityNumber != null ) 
                    _cityNumber.Text = value.ToString( "0" );
            }
        }
        /// <summary>
        /// Height still to be laid out: the heading itself while unplaced, plus unplaced ads and
        /// unplaced listings, transparent ones included.
        /// </summary>
        public float UnplacedElementHeight
        {
            get
            {
                return	( PlacedOn == null ? Height : 0 )
                     + UnplacedMultiColumnAdHeight
                     + Listings.Where( l => l.PlacedOn == null ).Sum( l => l.Height );
            }
        }
        /// <summary>
        /// When non-zero, Render uses this number instead of advancing the document counter.
        /// </summary>
        public int CityNumberSpecific { get; set; }
        #endregion

        #region Text values
        public string AreaCode { get { return _areaCode?.Text; } }
        public string CountyText { get { return _county?.Text; } }
        public string Population { get { return _population?.Text; } }
        public string NewspaperNumbers { get { return _newsNum; } }
        public string AirportNumbers { get { return _airNum; } }
        #endregion

        #region Standard Overrides
        /// <summary>
        /// Orders cities by PageHeaderSort using String.Compare; a null city compares as a run of Z
        /// characters, so it sorts after most names.
        /// </summary>
        public static bool operator > ( City a, City b )
        {
            string aString = a == null ? "ZZZZZZZZZZ" : a.PageHeaderSort;
            string bString  = b == null ? "ZZZZZZZZZZ" : b.PageHeaderSort;
            return String.Compare( aString, bString ) > 0;
        }
        public static bool operator < ( City a, City b )
        {
            string aString = a == null ? "ZZZZZZZZZZ" : a.PageHeaderSort;
            string bString  = b == null ? "ZZZZZZZZZZ" : b.PageHeaderSort;
            return String.Compare( aString, bString ) < 0;
        }

        /// <summary>
        /// Reading TotalHeightOfAllElements, TotalHeightOfMinChildren or MinChildCount here can
        /// trigger CalculateSizes.
        /// </summary>
        public override string ToString()
        {
            return String.Format( "{0}: {1} (ht: {2}; listing count: {3}; tot ht: {4}; min ht: {5}; min cnt: {6}; unplaced count: {7:0}",
                                  GetType().Name,
                                  ItemText,
                                  Height,
                                  Listings.Count,
                                  TotalHeightOfAllElements,
                                  TotalHeightOfMinChildren,
                                  MinChildCount,
                                  UnplacedListingCount );
        }
        #endregion

        #region Buffers
        /// <summary>
        /// After the base check, a heading that is placed and whose buddy chain holds no placed
        /// element is accepted without further checks. Otherwise, including every unplaced heading,
        /// it fits only when HeightNeededToFit does not exceed the given height.
        /// </summary>
        public override bool DoesFit( float height, List<IDataElement> buffer )
        {
            if( !base.DoesFit( height, buffer ) ) return false;

            bool first = true;

            if( PlacedOn == null )
                first = false;
            else {
                // don't allow artificially high buffers if we're at the top of the
                // buffer
                for( IDataElement t = Buddy; t != null; t = t.Buddy ) {
                    if( t.PlacedOn != null ) {
                        first = false;
                        break;
                    }
                }
            }

            if( first )
                return true;

            return HeightNeededToFit( buffer ) <= height;
        }
        /// <summary>
        /// Throws when the heading is not in the buffer. Looks at the next MinChildCount slots
        /// after it and adds their heights, skipping ads, which still use up a slot. Example: a
        /// heading at 3 with MinChildCount 2 checks slots 4 and 5; if slot 4 is an ad, only slot 5
        /// adds height.
        /// </summary>
        public float HeightNeededToFit( List<IDataElement> buffer )
        {
            int i = buffer.IndexOf( this );
            if( i == -1 ) throw new ArgumentException( "City not found in buffer. The city has already been placed..." );

            // start with the height of the heading and the number of children needed
            float h = Height;
            for( int c = i + 1; c <= i + MinChildCount && c < buffer.Count; c++ ) {
                IDataElement t = buffer[c];

                if( t is Advertisement ) continue;

                h += t.Height;
            }

            return h;
        }
        /// <summary>
        /// Unlike HeightNeededToFit, this walks only unplaced elements, counts ads toward both
        /// height and the child count, and stops at the first element owned by another city or
        /// after MinChildCount children.
        /// </summary>
        public bool WillFit( List<IDataElement> buffer, float heightAvail, float contiguousHeight )
        {
            int index = buffer.IndexOf( this );
            if( index == -1 ) throw new ArgumentException( "City not found in element collection. The city has already been placed...\n\n" + ToString() );

            int children = 0;

            float heightNeeded = Height;

            for( int i = index + 1; i < buffer.Count(); i++ ) {
                IDataElement t = buffer[i];

                if( t.PlacedOn != null ) continue;
                if( t.CityOwner != this ) break;

                heightNeeded += t.Height;
                children++;

                // Does an ad need to be moved?
                Advertisement needsToMove = null;
                if( t is Listing ) {
                    Listing l = t as Listing;
                    // A listing brings its ad along only when that listing is the one that places
                    // it.
                    if( l.Ad != null && l.Ad.PlacedBy == l ) needsToMove = l.Ad;
                } else if( t is Advertisement ) {
                    Advertisement a = t as Advertisement;
                    needsToMove = a;
                }
                // A single-column ad tied to these children must fit in the contiguous space plus
                // AdFitFudgeFactor, or the group cannot start here.
                if( needsToMove != null && needsToMove.PlacedOn == null ) {
                    // need to see if this one will fit in this column.
                    if( needsToMove.Columns == 1 && needsToMove.TotalHeight > contiguousHeight + _doc.Setup.AdFitFudgeFactor )
                        return false;
                }

                if( children >= MinChildCount )
                    break;
            }

            if( heightNeeded > heightAvail ) return false;

            return true;
        }
        /// <summary>
        /// Returns false as soon as an unplaced ad is missing from the buffer; placed ads are
        /// ignored.
        /// </summary>
        public bool AreAllUnplacedAdsInBuffer( List<IDataElement> Buffer )
        {
            foreach( Advertisement a in Ads ) {
                if( a.PlacedOn == null ) {
                    if( !Buffer.Contains( a ) ) return false;
                }
            }
            return true;
        }
        #endregion

        #region Calculate Methods
        /// <summary>
        /// Decides how many leading listings must travel with the heading, and caches that count
        /// and the heights. With up to 3 visible listings it keeps all but one, at least 1; 4 to 6
        /// keep 3; more keep 4; any ad lowers 3 or more visible listings to 2. Example: 5 visible
        /// listings give 3 without ads and 2 with them.
        /// </summary>
        protected virtual void CalculateSizes()
        {
            switch( VisibleListings.Count ) {
                case 0:
                case 1:
                case 2:
                    MinChildCount = Math.Max( VisibleListings.Count - 1, 1 );
                    break;
                case 3:
                    MinChildCount = Math.Max( VisibleListings.Count - 1, 1 );
                    if( Ads.Count > 0 )
                        MinChildCount = 2;
                    break;
                case 4:
                case 5:
                case 6:
                    MinChildCount = 3;
                    if( Ads.Count > 0 ) MinChildCount = 2;
                    break;
                default:
                    MinChildCount = 4;
                    if( Ads.Count > 0 ) MinChildCount = 2;
                    break;
            }

            // break out this city if we are not at it's listing beginning.
            if( Listings.Count > 0 && Listings[0].IsVisibleInBook == false ) {
                int t;
                Listing lis = Listings.FirstOrDefault( l => l.IsVisibleInBook );
                if( lis == null )
                    t = Listings.Count;
                else
                    t = Listings.IndexOf( lis ) + 1;
                MinChildCount = Math.Max( MinChildCount, t );
            }

            TotalHeightOfMinChildren = 0.0f;
            // The sum walks Listings in order, transparent ones included, and stops at the first
            // listing that places its own ad, shrinking the count to end there.
            for( int i = 0; i < Math.Min( _listings.Count, MinChildCount ); i++ ) {
                var l = _listings[i];
                TotalHeightOfMinChildren += l.Height;

                if( l.Ad != null && l.Ad.PlacedBy == l ) {
                    MinChildCount = i + 1;
                    break;
                }
            }
            // Clamps the count to the listings present; with no listings it becomes 0.
            MinChildCount = Math.Min( MinChildCount, _listings.Count );

            // Heights of all listings plus the ad list's TotalHeight.
            TotalHeightOfAllElements = Listings.Sum( l => l.Height ) + Ads.TotalHeight;
        }
        #endregion

        #region Mosaic methods
        /// <summary>
        /// The continuation keeps this heading and reads its text and area code.
        /// </summary>
        public CityContinuation CreateContinuation(ContinuationTypes ContinuationType)
        {
            return new CityContinuation( _doc, this, ContinuationType );
        }
        #endregion

        #region Rendering
        public override void Render(DocumentRenderer renderer)
        {
            // Zero height, such as a compact city with no visible listings, skips rendering and so
            // uses up no number.
            if( Height == 0 ) return;

            if( _cityNumber != null ) {
                // The document counter advances only for headings without a specific number, so a
                // fixed number does not shift the ones after it.
                int n = CityNumberSpecific == 0
                    ? ++renderer.Document.CityNumber
                    : CityNumberSpecific;
                CityNumber = n;
            }

            base.Render( renderer );
        }
        #endregion

        #region Actions
        public override async Task<ActionItemList> GetActionsAsync( Document document )
        {
            // Actions come from the city data item, using the document's user and database user;
            // non-city items give null.
            if( DataItem is ICity ci ) {
                return await ci.GetActionsAsync( document.User, document.DatabaseUser ).ConfigureAwait( false );
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Continued label for a city broken across a column or page. It has no data item of its own
    /// and takes its id and page-header values from the city.
    /// </summary>
    public class CityContinuation : DataElement<IDataObject>
    {
        protected City _city;
        protected ContinuationTypes _contType;

        public CityContinuation( Document document, City item, ContinuationTypes continuationType )
            : base( document, null )
        {
            _city = item;
            DataItemId	= item != null ? item.DataItemId : (Guid?)null;
            _contType	= continuationType;

            string labelText = string.Empty;
            // Starts at the element width and is narrowed when an area code takes the right end.
            float widthOfLabel = Width;

            switch( ContinuationType ) {
                case ContinuationTypes.ColumnTop:
                    labelText = Consts.ContinuedColumnTop;
                    // Only column-top continuations repeat the area code, right-aligned flush with
                    // the element's right edge.
                    if ( _city != null && !string.IsNullOrWhiteSpace( item.AreaCode ) ) {
                        AreaCode = AddText( document, item.AreaCode, document.Setup.FontContinuation,
                                            HorizontalAlignments.Left, VerticalAlignments.Top );
                        AreaCode.ClassName = "area";
                        AreaCode.Top = 0;
                        AreaCode.Left = Width - AreaCode.StringWidth;
                        AreaCode.Width = AreaCode.StringWidth;
                        widthOfLabel -= AreaCode.Width;
                    }
                    break;
                case ContinuationTypes.ColumnBottom:
                    labelText = Consts.ContinuedColumnBottom;
                    break;
                case ContinuationTypes.PageBottom:
                    labelText = Consts.ContinuedPageBottom;
                    break;
            }

            // The label reads as the city's heading text followed by the wording for the
            // continuation type; the box keeps the set width when rendering rather than its string
            // width.
            Text = AddText( document, item.ItemText + " " + labelText, document.Setup.FontContinuation,
                            HorizontalAlignments.Left, VerticalAlignments.Top );
            Text.Width = widthOfLabel;
            Text.UseStringWidthWhenRendering = false;
            Text.Top = 0;
        }

        public override City CityOwner { get { return _city; } }
        protected TextBox Text { get; set; }
        protected TextBox AreaCode { get; set; }
        public ContinuationTypes ContinuationType { get { return _contType; } }
        /// <summary>
        /// These three pass through CityOwner, so they need the continuation to have been built
        /// with a city.
        /// </summary>
        public override string PageHeaderSort { get { return CityOwner.PageHeaderSort; } }
        public override string PageHeaderText { get { return CityOwner.PageHeaderText; } }
        public override string PageHeaderLabel { get { return CityOwner.PageHeaderLabel; } }

        /// <summary>
        /// Null when there is no city; otherwise the city's own actions.
        /// </summary>
        public override async Task<ActionItemList> GetActionsAsync(Document document)
        {
            if( _city == null )
                return null;
            return await _city.GetActionsAsync( document ).ConfigureAwait( false );
        }
    }
}
