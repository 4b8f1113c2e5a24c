using System;
using Elravan.API.EBook;
using Elravan.Document;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace Elravan.Mobile.Document
{
    public class Page : Elravan.Document.Page
    {

        public Page(Elravan.Document.Document Owner) : base(Owner)
        {
        }

        public Renderer Renderer
        {
            get { return Owner.Renderer as Renderer; }
        }

        /// <summary>
        /// Get the element that is at the given point.  For elements that have columns, will
        /// first narrow down column by looking at left and right.  Will then look at all elements
        /// for the column that have a TOP less then the point, and order them by descending.  This
        /// means the elements that overlap the point the most vertically will be first.  Then orders
        /// those elements by the left, so the smaller the LEFT number, the earlier the element.
        /// So what this basically does is find the elements that overlap the POINT the most vertically and are 
        /// the most left in the stack.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public IDataElement ElementFromPoint(SKPoint point)
        {
            // FIRST LOOK FOR THE ELEMENT ON THIS MAIN EMENT LIST
            if (HasElements == true)
            {
                // Page-level elements are checked first, in ascending Top, then Left order, and
                // hit-tested against their area without padding.
                foreach (var element in Elements.OrderBy(e=>e.Top).ThenBy(e=>e.Left))
                {
                    if (element.Top <= point.Y)
                    {
                        var rect = SKRect.Create(element.Left, element.Top + element.PaddingTop, element.Width, element.HeightNoPadding);
                        if (rect.Contains(point) == true)
                        {
                            return element;
                        }
                    }
                }
            }

            // THEN LOOK FOR COLUMNS
            foreach (Column column in Columns)
            {
                if (column.IsEmpty == false)
                {
                    // Only a column whose horizontal span includes the point is searched, edges
                    // included.
                    if (column.Left + column.Width >= point.X && column.Left <= point.X)
                    {
                        // LOOP THROUGH THE SORTED COLUMN
                        foreach (var element in column.Elements.Where(e=>e.Top <= point.Y).OrderByDescending(e=>e.Top).ThenBy(e=>e.Left))
                        {
                            // Transparent elements are hit only through their listing's ad area;
                            // anything else that is transparent is skipped.
                            if (element.IsTransparent == true)
                            {
                                if (!(element is Elravan.Document.Listing listing) || listing.Ad == null) continue;
                                var rect = SKRect.Create(listing.Ad.Left, listing.Ad.Top, listing.Ad.Width, listing.Ad.HeightNoPadding);
                                if (!rect.Contains(point)) continue;
                                return element;
                            }
                            // Height here is the absolute difference between HeightNoPadding and
                            // Top.
                            var rect1 = SKRect.Create(element.Left, element.Top, element.Width, Math.Abs(element.HeightNoPadding - element.Top));
                            if (rect1.Contains(point) == true)
                            {
                                return element;
                            }
                        }
                    }
                }
            }

            return null;
        }

        

        /// <summary>
        /// Left empty so no page header is drawn on mobile.
        /// </summary>
        protected override void RenderHeader(DocumentRenderer renderer)
        {
        }

        /// <summary>
        /// Renders the page
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="isThumbnail"></param>
        public void Render(SKSurface surface, bool isThumbnail)
        {
            // Page numbers start at 1, while the renderer's page index starts at 0.
            this.Renderer?.RenderPage(this.PageNumber - 1, surface, isThumbnail);
        }
    }
}
