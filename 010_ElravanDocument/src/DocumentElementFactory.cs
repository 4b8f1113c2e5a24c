/*
 * Builds the document's layout elements (pages, columns, groups, geographic entries, listings, ads
 * and drawing primitives) through virtual methods, so a subclass can swap in its own element
 * types. Most creators pass the factory's Document into the new element, so Document must be set
 * before they run. CreatePage and CreateColumn take their owner as an argument instead.
 * CreateAdForFiller is built on CreateAdvertisement, so overriding the latter also changes filler
 * ads.
 */
using Elravan.API.Data;
using Elravan.Document.Drawing;

namespace Elravan.Document
{
    public class DocumentElementFactory
    {
        /// <summary>
        /// Can only be assigned from inside this assembly. CreateTextBox, CreateRectangle and
        /// CreateLine read Document.Setup, so they need it to be non-null.
        /// </summary>
        public Document Document {get; internal set;}
        
        public virtual Page CreatePage(Document owner, int pageNumber)
        {
            return new Page(owner) {PageNumber = pageNumber};
        }
        public virtual Column CreateColumn(Page owner)
        {
            return new Column(owner);
        }

        public virtual Group CreateGroup(IDirectoryGroup dataItem, GroupLabelTypes labelType = GroupLabelTypes.NotSet)
        {
            return new Group(Document, dataItem, labelType);
        }

        public virtual GroupBuddy CreateGroupBuddy(IDirectoryGroup dataItem)
        {
            return new GroupBuddy(Document, dataItem);
        }

        public virtual Country CreateCountry(ICountry dataItem, bool isCompact = false)
        {
            return new Country(Document, dataItem, isCompact);
        }
        public virtual State CreateState(IState dataItem, ICountry country, Group group = null)
        {
            return new State(Document, dataItem, country, group);
        }

        /// <summary>
        /// The constructor's trailing true is fixed here, so callers of this method cannot choose
        /// it.
        /// </summary>
        public virtual City CreateCity(ICity dataItem, Group group = null, State owningState = null)
        {
            return new City(Document, dataItem, group, owningState, true);
        }

        public virtual CityContinuation CreateCityContinuation(City city, ContinuationTypes continuationType)
        {
            return new CityContinuation(Document, city, continuationType);
        }
        public virtual BusinessType CreateBusinessType(IBusinessType dataItem, Group owner = null)
        {
            return new BusinessType(Document, dataItem, owner);
        }
        public virtual Listing CreateListing(IDirectory listing, City parent, IDirectoryGroup group)
        {
            return new Listing(Document, listing, group, parent);
        }

        /// <summary>
        /// Wraps a FakeDirectory that carries the requested width and height in an ordinary
        /// advertisement with no parent listing. It then marks the ad IsFiller and writes the
        /// height onto the ad itself. For example, CreateAdForFiller(w, 40f) returns an ad whose
        /// Height was last set to 40, whatever the constructor assigned.
        /// </summary>
        public virtual Advertisement CreateAdForFiller(AdWidths width, float height)
        {
            var listingFaker = new FakeDirectory() {CardName = "FILLER", AdWidth = width, AdHeight = height};
            var ad = CreateAdvertisement(listingFaker, null);
            ad.IsFiller = true;
            ad.Height = height;
            return ad;
        }

        public virtual Advertisement CreateAdvertisement(IDirectory item, Listing parent)
        {
            return new Advertisement(Document, item, parent);
        }
        public virtual Airport CreateAirport(IAirport dataItem, Group group, IDataElement owner = null)
        {
            return new Airport(Document, dataItem, group, owner);
        }
        public virtual ConsulateCountry CreateConsulateCountry(string countryName, Group group = null)
        {
            return new ConsulateCountry(Document, countryName, group);
        }
        /// <summary>
        /// When specificHeight is true, this returns a TextBoxSpecificHeight typed as a plain
        /// TextBox. Otherwise it returns an ordinary TextBox; both get the document's Setup.
        /// </summary>
        public virtual TextBox CreateTextBox(string text, bool specificHeight = false)
        {
            if (specificHeight)
                return new TextBoxSpecificHeight(text, Document.Setup);
            return new TextBox(text, Document.Setup);
        }
        public virtual Rectangle CreateRectangle(float height)
        {
            return new Rectangle(Document.Setup, height);
        }
        public virtual Line CreateLine(float thickness)
        {
            return new Line(Document.Setup, thickness);
        }
        
    }
}
