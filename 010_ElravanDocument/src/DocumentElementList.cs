using System;
using System.Collections.Generic;
using System.Linq;

namespace Elravan.Document
{
    public class DocumentElementList : List<IDataElement>
    {
        protected Document _document;
        /// <summary>
        /// Starts with room for 512 elements to avoid repeated growth while a document is laid out.
        /// </summary>
        public DocumentElementList(Document Doc)
        {
            _document = Doc;
            Capacity = 512;
        }

        /// <summary>
        /// Calculates distance from this item to another.
        /// Will not count the height of an element if the element was
        /// previously placed onto a page.
        /// (This is used to determine if we should keep placing content on an existing page or
        /// to start a new one.)
        /// </summary>
        public float DistanceBetween(IDataElement Source, IDataElement Dest, IDataElement ElementDoingTheSeeking)
        {
            float ret = 0.0f;
            
            // If either element is not in the list, its index is -1; the Math.Max on the lower
            // bound keeps the loop from starting below zero.
            var sourceIdx = this.IndexOf(Source);
            var destIdx = this.IndexOf(Dest);

            // Both ends are counted inclusively, whichever of source and dest comes first.
            for (var i = Math.Max(Math.Min(sourceIdx, destIdx), 0); i <= Math.Max(sourceIdx, destIdx); i++)
            {
                IDataElement next = this[i];
                if (next.PlacedOn == null)
                    ret += next.TotalHeight;
                // The seeker's own height is added before the loop stops, so it counts toward the
                // distance.
                if (next == ElementDoingTheSeeking)
                    break;
            }
            return ret;
        }
        public float DistanceTo(IDataElement Dest, IDataElement ElementDoingTheSeeking)
        {
            if (Count == 0)
                return 0.0f;
            return DistanceBetween(this[0], Dest, ElementDoingTheSeeking);
        }

        // cannot pre-calculate because we do not know how many
        // lines a piece of advertising will take up.
        // this does not count the column header.
        public float CityHeight(City City)
        {
            float ret = 0.0f;
            var index = IndexOf(City);
            if (index == -1)
                return 0.0f;
            for (var i = index; i < Count; i++)
            {
                IDataElement next = this[i];
                // skip wide ads
                if (next is Advertisement ad && 1 < (int)ad.DataItem.AdWidth)
                    continue;

                // The city's block ends at the first element owned by another city or by none, so
                // only a contiguous run is summed.
                if (next.CityOwner == null || next.CityOwner.DataItemId != City.DataItemId)
                    break;
                // Uses Height, not TotalHeight, so the column header is excluded.
                ret += next.Height;
            }
            return ret;
        }

        public virtual int RemainingListingCount(City Owner)
        {
            return this.Where(i => i.CityOwner == Owner).Count();
        }

        /// <summary>
        /// Will count the distance from this object to another once placed on this list.
        /// </summary>
        public float DistanceTo(IDataElement Element)
        {
            // The target's own height with its buddy is the starting value, even if it is not
            // found in the list.
            float ret = Element.HeightWithBuddy;
            foreach (IDataElement i in this)
            {
                if (i == Element)
                    break;

                // Ads already placed on a page take no more space; everything else counts whether
                // placed or not.
                if ((i is Advertisement == false || i.PlacedOn == null))
                {
                    ret += i.TotalHeight;
                    City city = i as  City;
                    if (city != null)
                    {
                        // A city also reserves the height of its minimum children, so a heading is
                        // not left alone at a page bottom.
                        ret += city.TotalHeightOfMinChildren;
                    }
                }
            }
            return ret;
        }

    }
}
