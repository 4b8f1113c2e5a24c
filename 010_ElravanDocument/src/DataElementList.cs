/*
 * Keeps document data elements stacked vertically: adding, inserting or removing through the list
 * sets each element's Top from the running bottom edge, so elements sit one after another.
 * FirstElement and LastElement find the outermost elements that are neither State nor filler
 * Advertisement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLix.Document;

namespace Elravan.Document
{
    public class DataElementList : List<IDataElement>
    {
        public DataElementList()
            : base()
        {
            Capacity = 16;
        }

        public float Height
        {
            // Bottom edge of the lowest element, not a sum of heights; 0 for an empty list.
            get
            {
                var result = 0f;
                foreach (var d in this)
                    if (d.Top + d.Height > result)
                        result = d.Top + d.Height;
                return result;
            }
        }

        public float HeightNoPadding
        {
            get
            {
                var result = 0f;
                foreach (var d in this)
                    if (d.Top + d.HeightNoPadding > result)
                        result = d.Top + d.HeightNoPadding;
                return result;
            }
        }

        public float TotalHeight
        {
            get { return this.Select(e => e.TotalHeight).Sum(); }
        }

        public new void Add(IDataElement Item)
        {
            // Places the new element directly under the current lowest bottom edge.
            Item.Top = Height;
            base.Add(Item);
        }

        public new void Insert(int Index, IDataElement Item)
        {
            // Index must name an existing element, since its Top is read before inserting; e.g.
            // tops 0 and 10 with heights 10, inserting a height-5 item at 1 puts it at 10 and
            // moves the old second to 15.
            float offset = this[Index].Top;
            base.Insert(Index, Item);
            for (; Index < Count; Index++)
            {
                this[Index].Top = offset;
                offset += this[Index].Height;
            }
        }

        public void Remove(IDataElement Item, bool RecalcTops)
        {
            // Without recalculation the remaining elements keep their Tops, leaving a gap.
            if (!RecalcTops)
                base.Remove(Item);
            else
                Remove(Item);
        }

        public new void Remove(IDataElement Item)
        {
            var offset = Item.Top;
            var t = offset;
            base.Remove(Item);
            // Elements at or below the removed one's Top are restacked from that Top in list
            // order.
            foreach (var d in this)
                if (!(d.Top < offset))
                {
                    d.Top = t;
                    t += d.Height;
                }
        }

        public IDataElement FirstElement()
        {
            // Returns null when the list is empty or every element is skipped.
            foreach (var e in this)
            {
                if (e is State)
                    continue;
                var ad = e as Advertisement;
                if (ad != null && ad.IsFiller)
                    continue;
                return e;
            }
            return null;
        }

        public IDataElement LastElement()
        {
            for (int iE = Count - 1; iE >= 0; iE--)
            {
                IDataElement e = this[iE];
                if (e is State)
                    continue;
                var ad = e as Advertisement;
                if (ad != null && ad.IsFiller)
                    continue;
                return e;
            }
            return null;
        }
    }
}
