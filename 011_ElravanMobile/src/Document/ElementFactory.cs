
/*
 * Maps each element kind the document requests onto its mobile subclass and binds it to the
 * factory's Document, or to that document's Setup for lines and rectangles. Callers get base-typed
 * elements back, so the mobile overrides take effect without callers knowing the concrete types.
 */
using Elravan.API.Data;
using Elravan.Document;

namespace Elravan.Mobile.Document
{
    /// <summary>
    /// This class is responsible for creating document elements for our eBook in
    /// the preferred manner of the governing document. In this case the Elravan.
    /// </summary>
    public class ElementFactory : DocumentElementFactory
    {
        #region Override Methods

        /// <summary>
        /// The page is built from the owner argument rather than the factory's Document, and
        /// pageNumber is not passed on.
        /// </summary>
        public override Elravan.Document.Page CreatePage(Elravan.Document.Document owner, int pageNumber)
        {
            return new Page(owner);
        }

        /// <summary>
        /// When the caller omits labelType it defaults to FirstItemOnly, and the value is forwarded
        /// unchanged.
        /// </summary>
        public override Elravan.Document.Group CreateGroup(IDirectoryGroup dataItem, GroupLabelTypes labelType = GroupLabelTypes.FirstItemOnly)
        {
            return new Group(Document, dataItem, labelType);
        }

        public override Elravan.Document.State CreateState(IState dataItem, ICountry country, Elravan.Document.Group group = null)
        {
            return new Elravan.Mobile.Document.State(Document, dataItem, country, group);
        }

        public override Elravan.Document.City CreateCity(ICity dataItem, Elravan.Document.Group group = null, Elravan.Document.State owningState = null)
        {
            return new City(Document, dataItem, group, owningState);
        }

        public override Elravan.Document.Listing CreateListing(IDirectory listing, Elravan.Document.City parent, IDirectoryGroup group)
        {
            return new Listing(Document, listing, group, parent);
        }

        public override Elravan.Document.Advertisement CreateAdvertisement(IDirectory item, Elravan.Document.Listing parent)
        {
            return new Elravan.Mobile.Document.Advertisement(Document, item, parent);
        }

        /// <summary>
        /// Unlike CreateCity and CreateState, the group argument has no default here, although
        /// owner may still be omitted.
        /// </summary>
        public override Elravan.Document.Airport CreateAirport(IAirport dataItem, Elravan.Document.Group group, IDataElement owner = null)
        {
            return new Elravan.Mobile.Document.Airport(Document, dataItem, group, owner);
        }

        public override Elravan.Document.Drawing.Line CreateLine(float thickness)
        {
            return new Line(Document.Setup, thickness);
        }

        public override Elravan.Document.Drawing.Rectangle CreateRectangle(float height)
        {
            return new Rectangle(Document.Setup, height);
        }

        #endregion
    }
}
