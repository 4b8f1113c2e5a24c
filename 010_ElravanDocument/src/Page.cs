using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorvaLix.Core;
using Elravan.API.Data;

namespace Elravan.Document
{
    /// <summary>
    /// Page
    /// </summary>
    /// <remarks>
    /// A page element holds all of the contents of a single physical page in
    /// the final document.  Once the document output has been determined, all
    /// that is left to the page to do is assist the DocumentRenderer in drawing
    /// its contents.  
    /// </remarks>
    public class Page
    {
        #region Fields

        /// <summary>
        /// The document that owns this page, and to which it belongs.
        /// </summary>
        protected Document _owner;

        /// <summary>
        /// A list of DataElements that have been placed on this page
        /// </summary>
        protected DataElementList _elements;

        /// <summary>
        /// A list of the Columns that exist on this page.
        /// </summary>
        protected ColumnList _columns;
        
        /// <summary>
        /// The DataElement buffer container.  If null, the buffer is the elements
        /// list from the Document object.
        /// </summary>
        protected List<IDataElement> _buffer;
        
        /// <summary>
        /// A list of dataelements that have been determined to not fit on this
        /// page and have been returned in the buffer.  
        /// </summary>
        /// <remarks>
        /// It is not cleared at the start of the Fill method because it may
        /// contain elements that were returned to the buffer by a previous
        /// page's fill
        /// </remarks>
        protected List<IDataElement> _elementToSkip = new List<IDataElement>();

        /// <summary>
        /// A list of all City objects currently on this page (can be multiple
        /// City objects of the same state/city).
        /// </summary>
        protected List<IDataElement> _sectionsOnPage = new List<IDataElement>();
        
        #endregion
        
        #region con(de)structor(s)

        /// <summary>
        /// CTor used by the Document class.
        /// </summary>
        /// <param name="Owner">
        /// The document that is lays out this page.
        /// </param>
        public Page(Document Owner)
        {
            _owner = Owner;
            Height = Owner.Setup.PageHeight;
            Width = Owner.Setup.PageWidth;
            // PageNumber starts at 0, so the += gives StartingPageNumber plus the count of pages
            // already made; with a start of 1 and 3 pages already made this page is 4. The count
            // must be read before the Add on the next line, or every page would be one higher.
            PageNumber += _owner.Options.StartingPageNumber + _owner.Pages.Count;
            // The page adds itself to the owner's list, so building a Page has a side effect; a
            // Page made only for a test or a measure still counts toward later page numbers.
            _owner.Pages.Add(this);
            // Columns are made after the page has joined the owner's list and has its height and
            // width, so ColumnList can read those from this page.
            _columns = new ColumnList(this);
        }

        #endregion

        #region Properties
     
        /// <summary>
        /// The height of this page.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// The width of this page.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// The document that owns this page.
        /// </summary>
        public Document Owner { get { return _owner; } }

        /// <summary>
        /// The list of DataElements on this page.
        /// </summary>
        public DataElementList Elements { 
            get 
            {
                // The list is made on first read, so merely reading Elements makes it non-null;
                // HasElements and Render read the field instead so that they do not allocate it.
                return _elements ?? (_elements = new DataElementList());
            } 
        }

        /// <summary>
        /// Whether or not there are elements on this page.
        /// </summary>
        public bool HasElements
        {
            get { return (_elements != null && _elements.Count > 0); }
        }

        /// <summary>
        /// The columns that exist on this page.
        /// </summary>
        public ColumnList Columns
        {
            get { return _columns; }
        }
        
        /// <summary>
        /// The DataElement buffer that the Fill method should use
        /// </summary>
        /// <remarks>
        /// If this property is null, the buffer is the elements list in the
        /// Document object.
        /// </remarks>
        public List<IDataElement> Buffer
        {
            get
            {
                // With no local buffer the owner's list is handed back itself, so a change made
                // through Buffer changes the document's own list.
                if (_buffer == null)
                    return _owner.Elements;

                return _buffer;
            }
        }

        /// <summary>
        /// Returns the length of vertical space remaining on this page
        /// starting at the top of the page (the first column) or the specified
        /// column if it is not null.
        /// </summary>
        /// <param name="CallingColumn">
        /// The column requesting the remaining height.
        /// </param>
        /// <param name="IncludePadding">
        /// Whether or not to include the padding applied to Advertisements.
        /// </param>
        /// <returns>
        /// The remaining height within the columns of this page starting
        /// at the top of the page or the column that is specified.
        /// </returns>
        public float RemainingHeight(Column CallingColumn = null, bool IncludePadding = true)
        {
            // start at the beginning for the specified column (CallingColumn
            // is null so i is 0)
            int i = 0;

            // A column not found on this page gives an IndexOf of -1, which Math.Max turns into 0,
            // so the sum then covers the whole page and not nothing.
            if (CallingColumn != null)
                // set i to the index of the specified column
                i = Math.Max(Columns.IndexOf(CallingColumn), 0);

            // initialize the remaining height value
            float ret = 0f;

            // add the remaining height for each column (starting with i)
            for (; i < Columns.Count; i++)
            {
                Column col = Columns[i];

                // The sum adds each column from i to the end. Two columns of height 100 holding 40
                // and 70 give 60 + 30 = 90, even though no single column has 90 free.
                if (IncludePadding)
                    ret += col.Height - col.Elements.Height;
                else
                    ret += col.Height - col.Elements.HeightNoPadding;
            }

            return ret;
        }

        /// <summary>
        /// Determines the maximum amount of space within a single contiguous column of
        /// this page starting with the calling column (or from the first column if null)
        /// </summary>
        /// <param name="callingColumn">
        /// The column requesting the remaining contiguous height
        /// </param>
        public float RemainingContiguousHeight(Column callingColumn = null, bool includePadding = true)
        {
            // Unlike RemainingHeight this takes the largest single column gap rather than the sum.
            // Columns with 60 and 30 free give 60 here and 90 there.
            float ret = 0f;
            int i = 0;

            // As in RemainingHeight, a column not found on this page falls back to index 0.
            if (callingColumn != null)
                i = Math.Max(Columns.IndexOf(callingColumn), 0);

            // go through each column and see which has the most height remaining
            for (; i < Columns.Count; i++)
            {
                // take the greater of the current value or the remaining height
                // of this column
                ret = Math.Max(ret, (includePadding ? 
                    Columns[i].RemainingHeight : Columns[i].RemainingHeightNoPadding));
            }

            return ret;
        }

        /// <summary>
        /// The physical page number of this page.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// Whether or not there are any elements on this page, or if there are
        /// only advertisements. 
        /// </summary>
        public bool ContainsAdsOnly
        {
            get
            {
                // ret stays true only while Elements is empty; the name adsOnly is the reverse of
                // its use, since it turns true once a non-ad element is seen.
                bool ret = true;
                bool adsOnly = false;
                
                foreach (IDataElement e in Elements) {
                    ret = false;

                    if (e is Advertisement) {
                        // An ad is skipped so the scan goes on looking for a non-ad element.
                        continue;
                    }

                    adsOnly = true;
                    break;
                }

                // The columns are only scanned when the page-level elements held nothing but ads.
                // In columns a CityContinuation also counts as an ad, since it only carries on a
                // city begun before.
                if (!adsOnly) {
                    foreach (Column col in Columns) {
                        foreach (IDataElement e in col.Elements) {
                            if (e is Advertisement || e is CityContinuation)
                                continue;

                            adsOnly = true;
                            // The break only leaves the inner loop; the outer loop goes on to the
                            // next column, which does not change the result once adsOnly is true.
                            break;
                        }
                    }
                }

                // True only when the page-level list is not empty and no non-ad element was found.
                // A page whose content sits only in columns and whose Elements is empty returns
                // false, even when those columns hold only ads.
                return (!ret && !adsOnly);
            }
        }

        /// <summary>
        /// A list of all City and PageChunks on this page (unlike the CurrentCity,
        /// this will hold each individual chunk if chunked.
        /// </summary>
        public List<IDataElement> SectionsOnPage { get { return _sectionsOnPage; } }
        
        /// <summary>
        /// Whether or not the page contains any content
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Reading Elements here allocates the list when it is null, which is harmless but
                // leaves the field set.
                if (Elements.Count > 0)
                    return false;

                foreach (Column col in Columns)
                {
                    if (col.Elements.Count > 0)
                        return false;
                }

                return true;
            }
        }

        public City CurrentCity { get; set; }
        
        protected City LastCityOnPage
        {
            get
            {
                // LastOrDefault gives null when no City has been recorded on this page yet.
                return SectionsOnPage.OfType<City>().LastOrDefault();
            }
        }

        public int PassNumber { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Fills this page's columns with DataElements from the Document objects DataElements collection.
        /// </summary>
        /// <param name="FirstElementToPlace">
        /// If not null, the DataElement that should be placed first.
        /// </param>
        /// <returns>
        /// The DataElement (City or Ad) that capped this page
        /// </returns>
        public virtual IDataElement Fill(IDataElement FirstElementToPlace = null)
        {
            // PassNumber is reset per call; the loops below count it up so it tells how many
            // place-and-retreat passes the last attempt used.
            this.PassNumber = 0;
            IDataElement stopElement = null;
            StopElementTypes stopElementType = StopElementTypes.None;

            #region Check for full page ads on existing multi-column ads

            // A multi-column ad carried over from the page before is placed first so it takes the
            // top of the page and pushes every column down by its height.
            if (FirstElementToPlace != null)
            {
                if (FirstElementToPlace is Advertisement)
                {
                    Advertisement ad = (FirstElementToPlace as Advertisement);
                    if (ad.IsMultiColumn)
                    {
                        this.PlaceAd(ad, true);
                    }
                }
            }

            #endregion

            // if there are no Elements return null to indicate this was the
            // last (partial) page
            if (Owner.Elements.Count == 0) {
                // An empty buffer returns null, which callers take to mean no more pages are
                // needed; a first ad placed above still stays on this page.
                return null;
            }

            #region Place the Group if there is one

            // Index 0 is read without a check; this is only reached after the Count test above, so
            // it cannot be out of range here.
            IDataElement el = Owner.Elements[0];

            // if the first element is a /g element and it hasn't been placed
            // yet, it should be placed
            if (!el.IsInline && !(el is Advertisement))
            {
                // A leading non-inline element that is not an ad is treated as a group header and
                // spans the top of the page, moving every column's top down.
                PlaceGroup(el);   
            }

            #endregion

            #region Determine initial page DataElements objects to Use

            // this is going to loop 10 times attempting to correct any issues with the
            // page break, which will have occurred b/c of the lack of height to place
            // content - ads that break city continuation on other pages most likely
            for (int i = 1; i <= 10; i++) {
                // Cancellation is checked at each loop level so a cancelled layout stops quickly,
                // leaving the page in whatever state the last pass reached.
                if (this.Owner.Cancellation.IsCancellationRequested) {
                    break;
                }
                // reset the pass count
                this.PassNumber = 0;

                // 20 passes are allowed where elements are placed and then retreated.
                // this is to accomodate city continutaion and multi-column ads that cause issues
                while (this.PassNumber++ < 20)
                {
                    if (this.Owner.Cancellation.IsCancellationRequested) {
                        break;
                    }
                    // hold on to the stopping conditions so that they can be compared after
                    // restorative work has been performed and always start with content elements
                    IDataElement mStopElement = stopElement;
                    // The earlier stop point and type are saved before FillPage can overwrite the
                    // ref values, so a failed pass can fall back to them.
                    StopElementTypes mStopElementType = stopElementType;

                    // True means no multi-column ad needed work, so the page is settled and the
                    // inner loop ends.
                    if (FillPage(ref stopElement, ref stopElementType))
                    {
                        break;  // loop
                    }

                    // a previous stopping point exists, refill the columns up to it
                    if (mStopElement != null)
                    {
                        // A failed pass after an earlier good stop point refills up to that point
                        // and restores it, which keeps the layout from moving back and forth
                        // between two stop points. The first failed pass has no earlier point and
                        // goes round again with the new stop FillPage set.
                        this.FillColumns(mStopElement, mStopElementType);
                        stopElement = mStopElement;
                        stopElementType = mStopElementType;
                        break;
                    }
                }

                #region last ditch effort to get ads on the right page

                // goForIt stays true unless an ad below is pulled back off, in which case the
                // outer loop runs again with the new stop point.
                bool goForIt = true;
                // see if there are any ads that should be placed on this page but
                // aren't... last effort to get it on the page
                List<Advertisement> ads = Elements.OfType<Advertisement>().ToList();
                // The ads are walked from the last one placed, so the most recent ad is the first
                // one taken back off.
                for (int i2 = ads.Count - 1; i2 >= 0; i2--)
                {
                    if (this.Owner.Cancellation.IsCancellationRequested) {
                        break;
                    }
                    Advertisement ad = ads[i2];
                    // An ad whose city is placed on a later page is removed from this page, since
                    // it would come before the listings it goes with.
                    if (ad.CityOwner.PlacedOnPageNumber > this.PageNumber)
                    {
                        this.PlaceAd(ad, false);
                        goForIt = false;

                        #region just in case, return the last page element as the stopping point

                        // The stop becomes the ad's city by default. A full-page ad is itself the
                        // exact stop element, while any other ad keeps the city open so the next
                        // page carries on with it.
                        stopElement = ad.CityOwner;

                        if (ad.IsFullPage)
                        {
                            stopElement = ad;
                            stopElementType = StopElementTypes.ExactElement;
                        }
                        else
                        {
                            stopElementType = StopElementTypes.KeepCityOpen;
                        }

                        #endregion

                        // Only one ad is taken off per outer loop; the page is refilled before any
                        // other is looked at.
                        break;
                    }
                }
                if (goForIt) {
                    break;
                }

                #endregion

                // This extra increment is lost, since the next outer loop sets PassNumber back to
                // 0 before it is read.
                this.PassNumber++;
            }

            #endregion

            // the elements placed on this page are no longer part of the buffer
            foreach (IDataElement e in Elements) {
                // Elements placed on the page, at page level or in a column, are taken out of the
                // owner's buffer so that the next page starts after them. This must run before
                // CleanPage, which moves inline ads from Elements into columns.
                Owner.Elements.Remove(e);
            }

            foreach (Column col in Columns) {
                foreach (IDataElement e in col.Elements) {
                    Owner.Elements.Remove(e);
                }
            }

            // this strips out unused DataElements, resets column heights, cleans
            // and adds continuations
            CleanPage();  

            // Fillers are only made when the option is on and the layout was not cancelled.
            if (this.Owner.Options.IncludeFillerAds && !this.Owner.Cancellation.IsCancellationRequested) {
                // determine whether group allows fillers, default is true in case there is no group
                bool useFillers = true;
                // With no current group, fillers are used.
                if (this.Owner.CurrentGroup != null)
                {
                    useFillers = this.Owner.CurrentGroup.UseFillers;
                }
                if (useFillers)
                {
                    // performs final tasks - fills columns evenly or adds filler ads
                    CreateFillers();
                }
            }

            return stopElement;
        }

        /// <summary>
        /// Default implemenation of the fill page method. 
        /// </summary>
        /// <param name="StopElement">
        /// The DataElement that stopped the Fill of this page, or null 
        /// if this page was filled completely.
        /// </param>
        /// <param name="StopElementType">
        /// How the placement should treat the stop element.
        /// </param>
        /// <returns>
        /// True if the page was filled without having to place or postpone
        /// multi-column ads, false if another pass is needed.
        /// </returns>
        /// <remarks>
        /// When overridden in a decending class, this method could handle page 
        /// placement by brute force first pass, then a second pass to corect
        /// any last page ad problems
        /// </remarks>
        protected virtual bool FillPage(ref IDataElement StopElement, ref StopElementTypes StopElementType)
        {
            // first pass... fill columns
            FillColumns(StopElement, StopElementType);

            #region work with any multi-column ads on the page that want to stick out

            // When no section has been recorded, the city of the next buffer element is added so
            // its multi-column ads are still looked at. Owner.Elements[0] is read without a check,
            // so the buffer must not be empty when this runs; Fill returns early on an empty
            // buffer.
            if (SectionsOnPage.Count == 0 && this.Owner.Elements[0].CityOwner != null)
                SectionsOnPage.Add(this.Owner.Elements[0].CityOwner);

            // Only the first unplaced multi-column ad found is dealt with, since the method
            // returns after it; every later one waits for another pass.
            foreach (City c in SectionsOnPage.OfType<City>())
            {
                if (!c.HasUnplacedMultiColumnAds)
                    continue;

                foreach (Advertisement ad in c.UnplacedMultiColumnAds)
                {
                    // Ads already on the page, and the ad that is the current stop, are skipped so
                    // the same ad does not restart the passes without end.
                    if (IsElementOnPage(ad) || ad == StopElement)
                    {
                        continue;
                    }

                    // an unplaced ad, now need to decide what to do
                    // if it will fit, try to do it now... if not, try again later if possible
                    if (WillAdFit(ad))
                    {
                        // forget about what stopped us from placing that ad, since
                        // we are placing an ad
                        StopElement = null;
                        // The old stop is dropped because placing the ad moves the columns, so the
                        // old stop point is no longer right.
                        StopElementType = StopElementTypes.None;

                        // place it
                        if (!PlaceAd(ad, true))
                        {
                            // it didn't fit, hack off the bottom...
                            PlaceAd(ad, false);

                            // keep the group section open b/c we will start the next section (group or city)
                            // in the buffer
                            StopElementType = StopElementTypes.KeepCityOpen;

                            // set stop element to this ad
                            StopElement = ad;
                        }
                    }
                    else
                    {
                        // set stop element to this ad
                        StopElement = ad;

                        // keep the group section open b/c we will start the next section (group or city)
                        // in the buffer
                        StopElementType = StopElementTypes.KeepCityOpen;
                    }

                    // second pass
                    return false;
                }
            }
            #endregion

            // first pass was good, no ads ahead
            return true;
        }

        /// <summary>
        /// Fills the columns with elements (clears existing elements), 
        /// which means clearing them first, too.
        /// </summary>
        /// <param name="stopElement">
        /// The DataElement that caused the page placement to stop
        /// </param>
        /// <param name="stopType">
        /// How the stop element is treated, e.g. whether the City that owns it
        /// remains open so the next page starts with it on top.
        /// </param>
        /// <returns>
        /// The number of elements placed in the columns.
        /// </returns>
        protected virtual int FillColumns(IDataElement stopElement, StopElementTypes stopType)
        {
            // SectionsOnPage is rebuilt from the page-level elements, the ads and group, because
            // the columns are cleared next and fill again from scratch.
            SectionsOnPage.Clear();

            int ret = 0;
            // Distinct keeps each city once even when several of its page-level ads are placed.
            this.SectionsOnPage.AddRange(
                Elements.Cast<IDataElement>().Where(e => e.CityOwner != null).Select
                (e => e.CityOwner).Distinct());

            // remove all elements and start with a clean state
            foreach (Column col in Columns)
            {
                if (this.Owner.Cancellation.IsCancellationRequested) {
                    break;
                }
                // PlacedOn is cleared before the list is emptied, so no element still points at a
                // column it has left.
                col.Elements.ForEach(e =>
                {
                    e.PlacedOn = null;
                });
                col.Elements.Clear();
            }

            // loop through the columns, filling each as we go returning the last
            // stop element to the calling method so that it can be used in future
            // placements of this page

            int nextElement = 0;

            // nextElement carries the buffer index across columns, so each column starts where the
            // one before it stopped.
            foreach (Column col in Columns)
            {
                if (this.Owner.Cancellation.IsCancellationRequested) {
                    break;
                }
                // FillColumn returns -1 when the stopElement was reached, which usually
                // happens, telling this method that no more placements are necessary
                nextElement = col.Fill(nextElement, stopElement, stopType);

                // This counts the whole column, including anything Column.Fill added that was not
                // taken from the buffer.
                ret += col.Elements.Count;

                // stopElement was reached, we are done
                if (nextElement == -1)
                    break;
            }

            // The result is the sum of column element counts, even when the fill stopped early
            // because of cancellation.
            return ret;
        }

        /// <summary>
        /// Whether or not the specified element has been placed on this page.
        /// </summary>
        /// <param name="Element">The element to look for.</param>
        /// <returns>True if the element is on this page or in one of its columns.</returns>
        protected bool IsElementOnPage(IDataElement Element)
        {
            // Contains uses the list's own equality test; both page level and every column are
            // searched.
            if (Elements.Contains(Element))
                return true;

            foreach (Column col in Columns)
            {
                if (col.Elements.Contains(Element))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Perform some cleanup work - reset column heights, cleans and adds continuations
        /// </summary>
        protected virtual void CleanPage() 
        {
            // grab non-inline ads and assign them to their columns
            List<Advertisement> ads = Elements.OfType<Advertisement>().Where(e => !e.IsInline).ToList();
            // Non-inline ads are sorted and stacked from the top of the content area, below a
            // group header if there is one, so each ad's Top is the bottom of the one before it.
            if (ads.Count > 0)
            {
                AdSorter sorter = new AdSorter(true);
                ads.Sort(sorter);

                float nextTop = Owner.Setup.ContentTop;
                // Elements[0] is safe here because ads holds at least one of its entries.
                if (Elements[0] is Group)
                    nextTop += Elements[0].Height;

                foreach (Advertisement ad in ads)
                {
                    ad.Top = nextTop;
                    nextTop += ad.Height;
                }
            }

            // index is shared across all inline ads, so inline ads land at rising positions
            // whichever column they go to; the first goes to index 0.
            int index = 0;
            foreach (Advertisement aInline in Elements.OfType<Advertisement>().Where(e => e.IsInline).ToList())
            {
                // The column is found by an exact float match on Left; an inline ad whose Left
                // matches no column stays at page level.
                Column col = Columns.FirstOrDefault(c => c.Left == aInline.Left);
                if (col != null)
                {
                    // The column top is moved back up by the ad's height, since placing it at page
                    // level had pushed it down and it now sits inside the column.
                    col.Top -= (aInline.Height);
                    if (index >= col.Elements.Count)
                    {
                        col.Elements.Add(aInline);
                    }
                    else
                    {
                        col.Elements.Insert(index, aInline);
                    }

                    // both of these are necessary, but order doesn't matter here
                    aInline.PlacedOn = col;
                    // Left is set to 0 once the ad is in a column, so its position counts from the
                    // column and not from the page.
                    aInline.Left = 0;

                    index++;
                    // The second argument of Remove is false; what it controls is not shown here.
                    Elements.Remove(aInline, false);
                }
            }

            // Every column is cleaned before any gets continuations, so continuations are added to
            // a settled layout.
            foreach (Column col in Columns) {
                col.Clean();
            }

            foreach (Column col in Columns) {
                col.AddContinuations();
            }
        }

        /// <summary>
        /// Fills the space left on this page with filler ads, or spreads the
        /// column elements evenly where there is too little space for an ad.
        /// </summary>
        protected virtual void CreateFillers()
        {
            #region 3 column ad

            // The full-width filler can only be as tall as the shortest column's free space,
            // starting from the whole content height. Free space of 120, 80 and 95 gives 80.
            float maxFillerHt3Col = Owner.Setup.ContentHeight;

            foreach (Column Col in Columns)
            {
                if (Col.RemainingHeight < maxFillerHt3Col)
                    maxFillerHt3Col = Col.RemainingHeight;
            }

            // A gap no taller than MinFillerAdHeight gets no filler, and the height is set to 0 so
            // the later steps do not take it off again.
            if (maxFillerHt3Col > Owner.Setup.MinFillerAdHeight)
            {
                Advertisement fillerAd = Owner.ElementFactory.CreateAdForFiller(AdWidths.Three, maxFillerHt3Col);
                this.Elements.Add(fillerAd);
                fillerAd.PlacedOn = this;
                fillerAd.Left = Owner.Setup.LeftMargin;
                // The filler is pinned to the bottom of the content area. With ContentTop 50,
                // ContentHeight 700 and a filler of 80 its Top is 670.
                fillerAd.Top = (Owner.Setup.ContentTop + Owner.Setup.ContentHeight) - maxFillerHt3Col;

                // all the columns are reduced by the same amount
                Columns.ForEach(c => c.Height -= maxFillerHt3Col);
            }
            else {
                maxFillerHt3Col = 0;
            }
            #endregion

            #region 2 column ads

            // will be used for the 2 column ads if there is anything left
            float maxFillerHt2Col = Owner.Setup.ContentHeight;
            int leftColIndex = 0;
            
            // Even pages take the two-column filler from columns 1 and 2, odd pages from 0 and 1,
            // so the filler sits toward the outer edge of the spread. At least three columns are
            // needed.
            if ((this.PageNumber % 2) == 0) // even page, adjust left col
                leftColIndex = 1;

            for (int i = 0; i < 2; i++)
            {
                if (Columns[i + leftColIndex].RemainingHeight < maxFillerHt2Col)
                    maxFillerHt2Col = Columns[i + leftColIndex].RemainingHeight;
            }

            if (maxFillerHt2Col > Owner.Setup.MinFillerAdHeight)
            {
                // With a full-width filler below, the two-column filler is made shorter by
                // ContinuationGap so the two do not touch.
                Advertisement fillerAd = Owner.ElementFactory.CreateAdForFiller(
                    AdWidths.Two, maxFillerHt2Col - (maxFillerHt3Col == 0 ? 0 : Owner.Setup.ContinuationGap));

                this.Elements.Add(fillerAd);
                fillerAd.PlacedOn = this;
                fillerAd.Left = Columns[leftColIndex].Left;
                // The two-column filler sits directly above the full-width one. With 50 + 700 - 80
                // - 60 its Top is 610.
                fillerAd.Top = (Owner.Setup.ContentTop + Owner.Setup.ContentHeight) - maxFillerHt3Col - maxFillerHt2Col;

                // Inside this branch maxFillerHt2Col is above MinFillerAdHeight, so this test only
                // holds if that minimum is negative.
                if (maxFillerHt3Col == 0 && maxFillerHt2Col == 0)
                {
                    fillerAd.PaddingTop = 0;
                }
                fillerAd.PaddingBottom = 0;

                for (int i = 0; i < 2; i++)
                {
                    Columns[i + leftColIndex].Height -= maxFillerHt2Col;
                }
            }
            else {
                maxFillerHt2Col = 0;
            }

            #endregion

            #region 1 column ad
            foreach (Column col in Columns)
            {
                // The 1-column filler fills what remains in each column after the wider fillers.
                float curMaxHeight = col.RemainingHeight;

                if (curMaxHeight > Owner.Setup.MinFillerAdHeight)
                {
                    Advertisement fillerAd = Owner.ElementFactory.CreateAdForFiller(AdWidths.One,
                        curMaxHeight - (maxFillerHt2Col > 0 || maxFillerHt3Col > 0 ? Owner.Setup.ContinuationGap : 0 ));

                    // In an empty column the filler fills the whole space with no top padding.
                    if (col.Elements.Count == 0) // there are no other elements, so remove the spacing from the ad
                    {
                        fillerAd.PaddingTop = 0;
                        fillerAd.Height = curMaxHeight;
                    }

                    col.Elements.Add(fillerAd);
                    fillerAd.PlacedOn = col;
                }
                else
                {
                    // Too little space for a filler is spread as equal gaps between elements. With
                    // 30 left and 4 elements each of the 3 gaps is 10. With 1 or 2 elements the
                    // whole remaining height is used as the one gap.
                    if (col.Elements.Count > 2) {
                        curMaxHeight = curMaxHeight / ((float)col.Elements.Count - 1);
                    }

                    float nextTop = 0;
                    foreach (IDataElement elem in col.Elements)
                    {
                        // The first element keeps its Top and later ones are laid out under it;
                        // the test is by reference, so it only holds for the first entry.
                        if (elem == col.Elements[0])
                        {
                            nextTop = elem.Top;
                        }
                        else
                        {
                            elem.Top = nextTop;
                        }

                        nextTop += elem.Height + curMaxHeight;
                    }
                }
            }
            #endregion

            #region if each column only has a 1/4 page ad, move the page to the right one and flip the left margin

            // Columns move only when the page holds no half-page ad, checking page-level ads.
            if (Elements.OfType<Advertisement>().All(a => a.AdWidth != AdWidths.Two))
            {
                // determine the index of the column with a 1/4 page ad in it, which is
                // going to need to be on the right side of current formatting
                int singleAdColIndex = (this.PageNumber % 2) == 0 ? 0 : (this.Columns.Count - 1);

                // get the single column of this page
                Column curCol = Columns[singleAdColIndex];
                // This only acts when that column holds just one element, and it is a filler ad.
                if (curCol.Elements.Count == 1)
                {
                    Advertisement fillerAd = curCol.Elements[0] as Advertisement;
                    if (fillerAd != null && fillerAd.IsFiller)
                    {
                        if (singleAdColIndex == 0) // need to make the single ad the right column now...
                        {
                            // The first assignment to Left is overwritten two lines below before
                            // it is read.
                            this.Columns[singleAdColIndex].Left = Columns[Columns.Count - 1].Left;
                            for (int i = (this.Columns.Count - 1); i > 0; i--)
                            {
                                // Each other column moves one column slot left, with a width plus
                                // a gap of 150 + 10 moving it 160.
                                this.Columns[i].Left -= (Owner.Setup.ColumnWidth + Owner.Setup.ColumnGap);
                            }
                            this.Columns[singleAdColIndex].Left = Columns[Columns.Count - 1].Left + (Owner.Setup.ColumnWidth + Owner.Setup.ColumnGap);
                        }
                        else { 
                            // On odd pages the last column goes to the left margin and every other
                            // one moves one slot right.
                            this.Columns[singleAdColIndex].Left = Owner.Setup.LeftMargin;
                            for (int i = 0; i < (this.Columns.Count - 1); i++)
                            {
                                this.Columns[i].Left += (Owner.Setup.ColumnWidth + Owner.Setup.ColumnGap);
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Places a trailing edge group element on this page.
        /// </summary>
        /// <param name="Group">The group element to place at the top of the page.</param>
        public void PlaceGroup(IDataElement Group)
        {
            // A group that is the first element has no top padding, so it sits flush on the
            // content top.
            if (Elements.Count == 0) { 
                Group.PaddingTop = 0;
            }
            Elements.Add(Group);
            Group.PlacedOn = this;
            
            // must ensure this is part of the content area
            Group.Top = Owner.Setup.ContentTop;
            // A group spans the whole content width from the first column's left edge.
            Group.Left = this.Columns[0].Left;
            Group.Width = Owner.Setup.ContentWidth;

            // add element's height to top of column
            foreach (Column c in Columns) {
                c.Top += Group.Height;
            }
        }

        /// <summary>
        /// Places a trailing edge Ad on this page, or removes it again.
        /// </summary>
        /// <param name="ad">The advertisement to place or remove.</param>
        /// <param name="isAdding">True to place the ad, false to remove it.</param>
        /// <returns>True if all elements on the page still fit.</returns>
        public bool PlaceAd(Advertisement ad, bool isAdding = true)
        {
            #region adding the ad to the page

            if (isAdding)
            {
                Elements.Add(ad);
                // Only the first element on the page loses its top padding and is pinned to
                // ContentTop. Later ads keep the Top they already had, and CleanPage stacks
                // non-inline ads again.
                if (Elements.Count == 1)
                {
                    ad.PaddingTop = 0;
                    ad.Top = Owner.Setup.ContentTop;
                }

                ad.PlacedOn = this;
                ad.PlacedBy = this;
                // need to correct the left property since this may have been
                // cached by Owner
                ad.Left = Owner.Setup.LeftMargin;

                if (ad.CityOwner != null)
                {
                    // The city is recorded once even when several of its ads are placed.
                    if (!SectionsOnPage.Contains(ad.CityOwner))
                    {
                        SectionsOnPage.Add(ad.CityOwner);
                    }
                }
            }

            #endregion
            #region removing the ad

            else
            {
                // removing
                Elements.Remove(ad);
                ad.PlacedOn = null;
                ad.PlacedBy = null;

                if (ad.CityOwner != null)
                {
                    // make sure this ad wasn't the last element on this page that needs this city
                    bool contains = false;

                    // check the column n.b. with new fill algo, an ad can be placed after the city, and
                    // it can stick out in the middle of fill processing
                    if (Elements.FirstOrDefault(e => e.CityOwner == ad.CityOwner) != null)
                    {
                        contains = true;
                    }
                    else
                    {
                        foreach (Column col in Columns) {
                            if (col.Elements.FirstOrDefault(e => e.CityOwner == ad.CityOwner) != null)
                            {
                                contains = true;
                                break;
                            }
                        }
                    }
                    if (!contains) 
                    {
                        SectionsOnPage.Remove(ad.CityOwner);
                    }
                }
            }
            #endregion

            // On removal the height is made negative, so the same shifts below undo what adding
            // did.
            float adHeight = ad.Height;
            int leftColIndex = 0;
            
            if (!isAdding)
                adHeight *= -1;

            switch (ad.AdWidth)
            {
                case AdWidths.Three:
                    foreach (Column col in Columns)
                    {
                        col.Top += adHeight;
                    }
                    break;

                // A half-page ad covers two neighbouring columns: 0 and 1 on even pages, 1 and 2
                // on odd ones. Only the ad's Left moves on odd pages, by one column width plus
                // gap.
                case AdWidths.Two:
                    // if on an odd page, change left col index to 1 since we are
                    // making adjustments
                    if ((PageNumber % 2) != 0) {
                        leftColIndex = 1;
                        ad.Left += (Owner.Setup.ColumnWidth + Owner.Setup.ColumnGap);
                    }

                    int idx = leftColIndex;
                    for (int i = 0; i < 2; i++)
                    {
                        Columns[idx + i].Top += adHeight;
                    }
                    break;
                case AdWidths.One:
                    // A quarter-page ad goes in the column holding its parent element, then in the
                    // first column holding its city, then in the outer column.
                    if (isAdding)
                    {
                        Column stackedCol = null, cityStartCol = null;
                        foreach (Column col in Columns)
                        {
                            foreach (IDataElement elem in col.Elements)
                            {
                                // only place stacked ads in a co-owned city, i.e. another page has part of the city
                                // and hasn't filled to the bottom, which is the cause of the stack
                                if (elem.CityOwner == ad.CityOwner && cityStartCol == null)
                                {
                                    cityStartCol = col;
                                }
                                if (elem == ad.Parent)
                                {
                                    stackedCol = col;
                                    break;
                                }
                            }
                        }

                        Column useCol = stackedCol ?? cityStartCol ?? this.Columns[(PageNumber % 2) == 0 ? 0 : (this.Columns.Count - 1)];

                        // if the first column has too much space in it, see if we can find another that has less
                        if (useCol.RemainingHeightNoPadding <= (adHeight - Owner.Setup.AdFitFudgeFactor))
                        {
                            foreach (Column col in Columns)
                            {
                                if (col == useCol)
                                    continue;

                                // reset useCol if this one has more room
                                if (col.RemainingHeightNoPadding >= (adHeight - Owner.Setup.AdFitFudgeFactor))
                                {
                                    useCol = col;
                                    break;
                                }
                            }
                        }

                        // need to adjust the left value in case the ad was cloned
                        ad.Left = useCol.Left;

                        // The ad takes the column's current top and pushes that column down by its
                        // height.
                        ad.Top = useCol.Top;
                        useCol.Top += adHeight;
                    }
                    else
                    {
                        // this works if we are removing the first ad on the page only
                        Column col = Columns.FirstOrDefault(c => c.Left == ad.Left);
                        if (col != null)
                        {
                            col.Top += adHeight;
                        }
                    }
                    break;
            }
            
            // make sure all elements fit
            foreach (IDataElement elem in Elements)
            {
                // The test only covers page-level elements; the fudge factor lets an element run
                // that far past the content bottom and still count as fitting.
                if (elem.Top + elem.Height > Owner.Setup.ContentTop + Owner.Setup.ContentHeight
                    + Owner.Setup.AdFitFudgeFactor)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Used to determine whether or not the specified City, which is going to 
        /// Start a new Column or the Page, can fit on this page.
        /// </summary>
        /// <param name="requestingColumn">
        /// The Column requesting the fit check
        /// </param>
        /// <param name="city">
        /// The city that we are determining the placement of
        /// </param>
        /// <returns>
        /// True if the city can be started on this page, or if there is more to
        /// be placed on this page as a result of the city's placement, i.e. ads
        /// associated with the city.
        /// </returns>
        /// <remarks>
        /// the <parmref>requestingColumn</parmref> is null when the city is to start
        /// a new page, not a column
        /// </remarks>  
        public bool WillCityFit(Column requestingColumn, City city, List<IDataElement> buffer = null)
        {
            // this is needed or WillFit may return a false positive b/c the element
            // list used doesn't include the element trying to be placed which may be
            // at the bottom of the page
            if (buffer == null) {
                // The owner's buffer is used when none is given, so the element being placed is
                // included in the fit check.
                buffer = Owner.Elements;
            }

            bool fits = city.WillFit(
                    buffer,
                    RemainingHeight(requestingColumn, false),
                    RemainingContiguousHeight(requestingColumn, false));

            if (!fits)
            {
                // if the page contains only ads right now, we need to let the city start
                // on this page.  Any ads that are associates with it will be part of the
                // page.  ContainsAdsOnly is used because this method is called as we are
                // stepping through the elements to try to add.  It does not include the
                // current parameter
                if (ContainsAdsOnly)
                {
                    // make sure not to let Ads begin a column for a city that will span
                    // multiple columns and/or pages
                    foreach (Advertisement ad in Elements.OfType<Advertisement>())
                    {
                        if (ad.CityOwner != city)
                            continue;

                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        public bool WillAdFit(Column requestingColumn, Advertisement ad)
        {
            // An ad already on the page always fits.
            if (this.Elements.Contains(ad))
            {
                return true;
            }

            // we used to use requesting column, but it adjusts to evenly
            // distribute all columns, bad for ads
            float remainingHeight = RemainingContiguousHeight(requestingColumn, false);

            // The ad's total height is tested against the largest single column gap plus the fudge
            // factor.
            if (ad.TotalHeight > remainingHeight + Owner.Setup.AdFitFudgeFactor)
            {
                return false;
            }

            return true;
        }

        public bool WillAdFit(Advertisement Ad)
        {
            // Taking the fudge factor off the ad's height is the same as adding it to the room
            // left.
            float adHeight = Ad.Height - Owner.Setup.AdFitFudgeFactor;

            // using a bool instead of returning because I want to use it
            // below
            bool ret = false;

            switch (Ad.AdWidth)
            {
                case AdWidths.One:
                    // determine the height that will be remaining from just
                    // full page ads on this page

                    float remainingHeight = Owner.Setup.ContentHeight;

                    // A quarter-page ad is only tested against height left after full-page ads;
                    // other ads and column content are ignored.
                    foreach (Advertisement a in Elements.OfType<Advertisement>())
                    {
                        if (a.AdWidth == AdWidths.Three)
                        {
                            remainingHeight -= a.Height;
                        }
                    }

                    if (adHeight <= remainingHeight)
                    {
                        ret = true;
                    }
                    break;
                case AdWidths.Two:
                case AdWidths.Three:
                    float height = 0f, sumHeight = 0f;
                    // get the total height of all ads b/c they stack
                    if (Ad.AdWidth == AdWidths.Two)
                    {
                        // A half-page ad counts every non-inline page element; a full-page ad
                        // counts the list's own Height.
                        sumHeight = Elements.Where(e => !e.IsInline).Sum(e => e.Height);
                    }
                    else
                    {
                        sumHeight = Elements.Height;
                    }

                    height = Owner.Setup.ContentHeight - sumHeight;

                    if (adHeight <= height)
                    {
                        ret = true;
                    }
                    else
                    {
                        // check height with padding removed
                        sumHeight = Elements.Sum(e => e.HeightNoPadding);
                        adHeight = Ad.HeightNoPadding - Owner.Setup.AdFitFudgeFactor;

                        height = Owner.Setup.ContentHeight - sumHeight;

                        if (adHeight <= height)
                        {
                            ret = true;
                        }
                    }

                    break;
            }

            // try to determine when too much space is left between ads and the
            // bottom of the page, only when the current ad belongs to a city that
            // was not started on this page already
            if (ret)
            {
                // This reads Ad.CityOwner without a null check, so an ad that fits here must have
                // an owning city. An ad whose city starts on a later page never fits here; one
                // whose city began on an earlier page always fits.
                if (Ad.CityOwner.PlacedOnPageNumber > PageNumber) {
                    return false;
                }
                if (Ad.CityOwner.PlacedOnPageNumber < PageNumber) {
                    return true;
                }

                // if the height of all elements and ads on the page + ad height is significantly less than 
                // the page height and a distance to the city exists, we will not count this ad fitting
                // on this page...
                float pageH = Elements.TotalHeight + Ad.TotalHeight;
                float distToCity = Owner.Elements.DistanceTo(Ad.CityOwner);

                if (pageH + distToCity > Owner.Setup.ContentHeightEmptyPage)
                {
                    return false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Render this page using the specified DocumentRenderer
        /// </summary>
        /// <param name="renderer">The DocumentRenderer that draws this page.</param>
        public virtual void Render(DocumentRenderer renderer)
        {
            // With RevealElements set, the content area is drawn grey behind everything else.
            if (this.Owner.Options.RevealElements)
            {
                new Drawing.Rectangle(Owner.Setup, Owner.Setup.ContentHeight)
                {
                    BackgroundColor = Colors.LightGray,
                    Top = Owner.Setup.ContentTop,
                    Left = Owner.Setup.LeftMargin,
                    Width = Owner.Setup.ContentWidth
                }.Render(renderer);
            }

            RenderHeader(renderer);

            // The field is tested so drawing does not allocate an empty list.
            if (_elements != null)
            {
                foreach (IDataElement element in Elements)
                {
                    renderer.RenderElement(element);
                }
            }

            foreach (Column col in _columns)
            {
                // Only column drawing stops on cancellation; a cancelled page has no footer.
                if (this.Owner.Cancellation.IsCancellationRequested) {
                    return;
                }
                renderer.RenderColumn(col);
            }

            RenderFooter(renderer);
        }

        /// <summary>
        /// Calculates and determines the page title and label to use in the header for this page
        /// </summary>
        /// <param name="Title">The page header for this page's content (state/city)</param>
        /// <param name="Label">The page label (state code/city code).</param>
        public void GetPageTitleAndLabel(out string Title, out string Label)
        {
            StringBuilder strTitle = new StringBuilder();
            StringBuilder strLabel = new StringBuilder();

            bool showCities = true;
            bool groupHeaderUsed = false;
            bool? showStateLevelTitle = null;

            if (Owner.CurrentGroup != null)
            {
                // A group that shows cities and has header text takes the label slot, and the
                // states are then shown in the title.
                showCities = Owner.CurrentGroup.PageHeaderShowsCities;

                strTitle.Append(Owner.CurrentGroup.PageHeaderText);

                if (showCities && strTitle.Length > 0) //stand-alone group element gets the 'Group' header and acts like city in the mix
                {
                    strLabel.Append(Owner.CurrentGroup.PageHeaderText);
                    strTitle.Clear();
                    groupHeaderUsed = true;
                    showStateLevelTitle = true;
                }
            }

            if (showCities && !this.IsEmpty)
            {
                IDataElement firstCity = null;
                IDataElement lastCity = null;

                foreach (Column col in Columns)
                {
                    firstCity = col.FirstCity;

                    if (firstCity != null)
                    {
                        break;
                    }
                }

                for (int i = Columns.Count - 1; i >= 0; i--)
                {
                    lastCity = Columns[i].LastCity;

                    if (lastCity != null)
                    {
                        break;
                    }
                }

                // With no city in any column, the first and last non-filler ads stand in for them.
                if (firstCity == null)
                {
                    firstCity = Elements.OfType<Advertisement>().FirstOrDefault(a => !a.IsFiller);
                    lastCity = Elements.OfType<Advertisement>().LastOrDefault(a => !a.IsFiller);
                }

                // The state-level title is off by default unless the group path set it.
                if (!showStateLevelTitle.HasValue)
                {
                    showStateLevelTitle = false;
                }

                if (firstCity != null && lastCity != null)
                {
                    IState stateFirst = firstCity.StateOwner;
                    IState stateLast = lastCity.StateOwner;

                    if (stateFirst != null && stateLast != null)
                    {
                        // When the page spans two states, the title shows the state range and the
                        // city labels are left out.
                        if (stateFirst.RowId != stateLast.RowId)
                        {
                            strTitle.Append(Owner.Options.UseLongHeaderTitles ? stateFirst.StateName + " - " + stateLast.StateName
                                : stateFirst.StateAbbr + " - " + stateLast.StateAbbr);

                            showStateLevelTitle = true;
                        }
                        // if it's a new group, we don't need to display the state labels here
                        // since they will show in the group header next to the group label
                        else if (groupHeaderUsed)
                        {
                            strTitle.Append(Owner.Options.UseLongHeaderTitles ? stateFirst.StateName
                                : stateFirst.StateAbbr);
                        }
                    }
                }

                if (showStateLevelTitle == false)
                {
                    if (firstCity != null)
                    {
                        strLabel.Append(firstCity.PageHeaderText);
                        strTitle.Append(firstCity.PageHeaderLabel);
                    }

                    if (lastCity != null)
                    {
                        bool appendLastText = true;
                        bool appendLastLabel = true;

                        if (firstCity != null)
                        {
                            if (lastCity.PageHeaderText.Equals(firstCity.PageHeaderText))
                            {
                                appendLastText = false;
                            }

                            // A failure comparing labels is raised again with both cities' header
                            // details in the message.
                            try
                            {
                                if (lastCity.PageHeaderLabel.Equals(firstCity.PageHeaderLabel))
                                {
                                    appendLastLabel = false;
                                }
                            }
                            catch
                            {
                                throw new Exception(string.Format(
                                        @"{0} F: {1} - {2}; L: {3} - {4}",
                                        ((firstCity as City) != null ? (firstCity as City).OwnerGroup.PageHeaderShowsCities : (bool?)null)
                                        , firstCity.PageHeaderLabel ?? "NULL"
                                        , ((firstCity as City) != null ? (firstCity as City).StateOwner : null)
                                        , lastCity.PageHeaderLabel ?? "NULL"
                                        , ((lastCity as City) != null ? (lastCity as City).TheCity?.State : null)
                                        )
                                    );
                            }
                        }

                        if (appendLastText)
                        {
                            strLabel.AppendToken(lastCity.PageHeaderText, " - ");
                        }

                        if (appendLastLabel)
                        {
                            strTitle.AppendToken(lastCity.PageHeaderLabel, " - ");
                        }
                    }
                }
            }

            if (Owner.CurrentGroup != null)
            {
                if (Owner.CurrentGroup.LabelType == GroupLabelTypes.CountryOrState)
                {
                    if (this.SectionsOnPage.Count > 0)
                    {
                        ICountry country1 = null;
                        ICountry country2 = null;

                        if (SectionsOnPage[0].CityOwner != null)
                        {
                            // The cast to ICity assumes each city's DataItem is an ICity; any
                            // other type throws here.
                            country1 = ((ICity)SectionsOnPage[0].CityOwner.DataItem).Country;
                        }

                        if (SectionsOnPage[SectionsOnPage.Count - 1].CityOwner != null)
                        {
                            country2 = ((ICity)SectionsOnPage[SectionsOnPage.Count - 1].CityOwner.DataItem).Country;
                        }

                        // if the first country is known, show the country name
                        if (country1 != null)
                        {
                            strLabel.Append(country1.CountryName.ToUpper());
                        }

                        // make sure that if the second country isn't null, the condition of
                        // (both aren't null) must be true to show it... also, make sure they do not
                        // refer to the same country
                        if (country2 != null && !(country1 != null && country2.RowId == country1.RowId))
                        {
                            strLabel.AppendToken(country2.CountryName.ToUpper(), " - ");
                        }
                    }
                }
                else if (!Owner.Options.UseLongHeaderTitles)
                {
                    // Short titles for the advertiser group show the first and last listing card
                    // names on the page.
                    if (Owner.CurrentGroup.GroupCode == DirectoryGroupCodes.Advertiser)
                    {
                        Listing l1 = Columns.FindFirstLast<Listing>(true);
                        Listing l2 = Columns.FindFirstLast<Listing>(false);

                        if (l1 != null)
                        {
                            strLabel.Append(l1.CardName);

                            if (l2 != null && !l2.CardName.Equals(l1.CardName))
                            {
                                strLabel.AppendToken(l2.CardName, " - ");
                            }
                        }
                    }
                }
            }

            // The two outputs are swapped unless a group header was used, so the label text is the
            // title in the common case.
            if (!groupHeaderUsed)
            {
                Title = strLabel.ToString();
                Label = strTitle.ToString();
            }
            else
            {
                Title = strTitle.ToString();
                Label = strLabel.ToString();
            }

            // A page number is added to the label only when the title is blank.
            if (Owner.Options.IncludePageNumbersInTitles && String.IsNullOrWhiteSpace(Title))
            {
                Label = String.Format("{0} (page {1:N0})", Label, PageNumber);
            }
        }
        
        /// <summary>
        /// Renders this page's header using the specified DocumentRenderer.
        /// </summary>
        /// <param name="renderer">
        /// The DocumentRenderer object that will be rendering this Column's content
        /// </param>
        protected virtual void RenderHeader(DocumentRenderer renderer)
        {
            // The label on even pages is moved right by the width of "9999" plus 5 to leave room
            // for a four-digit page number.
            float sizeTitle = renderer.Document.Setup.CalculateStringWidth("9999", renderer.Document.Setup.FontPageHeader) + 5;

            Drawing.TextBox edBook = new Drawing.TextBoxSpecificHeight(string.Format(
                "{0:0000} RED BOOK", Owner.Options.BookYear), renderer.Document.Setup)
            {
                Width = Owner.Setup.ContentWidth,
                Left = Owner.Setup.LeftMargin,
                Top = Owner.Setup.TopMargin,
                Font = renderer.Document.Setup.FontBookEdition,
            };

            Drawing.TextBox pageNum = new Drawing.TextBox(PageNumber.ToString("###0"), renderer.Document.Setup)
            {
                Font = renderer.Document.Setup.FontPageHeader,
                Width = Owner.Setup.ContentWidth,
                Left = Owner.Setup.LeftMargin,
                Top = Owner.Setup.TopMargin
            };

            // Even pages put the page number on the left and the edition on the right; odd pages
            // put the number on the right and leave the edition at its default alignment.
            if ((PageNumber % 2) == 0) // even
            {
                pageNum.VerticalAlignment = VerticalAlignments.Middle;

                edBook.HorizontalAlignment = HorizontalAlignments.Right;
                edBook.VerticalAlignment = VerticalAlignments.Middle;
            }
            else
            {
                pageNum.VerticalAlignment = VerticalAlignments.Middle;
                pageNum.HorizontalAlignment = HorizontalAlignments.Right;
            }

            string title, label;
            GetPageTitleAndLabel(out title, out label);

            Drawing.TextBox textBand = new Drawing.TextBox(title, renderer.Document.Setup);
            textBand.Width = Owner.Setup.ContentWidth;
            textBand.Left = Owner.Setup.LeftMargin;
            textBand.Top = Owner.Setup.TopMargin;
            textBand.HorizontalAlignment = HorizontalAlignments.Center;
            textBand.VerticalAlignment = VerticalAlignments.Middle;
            textBand.Font = renderer.Document.Setup.FontPageHeader;

            Drawing.TextBox textBand2 = null;

            if (!String.IsNullOrWhiteSpace(label))
            {
                textBand2 = new Drawing.TextBox(label, renderer.Document.Setup)
                {
                    Top = Owner.Setup.TopMargin,
                    Font = renderer.Document.Setup.FontPageHeader,
                    Left = Owner.Setup.LeftMargin
                };
                if ((PageNumber % 2) == 0)
                {
                    textBand2.VerticalAlignment = VerticalAlignments.Middle;
                    textBand2.Left += sizeTitle;
                }
                else
                {
                    textBand2.HorizontalAlignment = HorizontalAlignments.Right;
                    textBand2.VerticalAlignment = VerticalAlignments.Middle;
                }

                textBand2.Width = Owner.Setup.ContentWidth - sizeTitle;
            }

            pageNum.Render(renderer);
            // The edition box takes the page number box's height, so pageNum must be drawn first
            // to have its height.
            edBook.Height = pageNum.Height;
            edBook.Render(renderer);
            textBand.Render(renderer);

            if (textBand2 != null)
            {
                textBand2.Render(renderer);
            }
        }

        /// <summary>
        /// Renders this page's footer using the specified DocumentRenderer.
        /// </summary>
        /// <param name="renderer">The DocumentRenderer that draws this page.</param>
        protected virtual void RenderFooter(DocumentRenderer renderer)
        {
        }
        #endregion
    }
}
