/*
 * A list of library items that can nest, because each item carries its own item list. Lookup by
 * Guid and removal both recurse depth-first through those nested lists. MoveItemUpDown reorders a
 * single level and rewrites DisplayOrder to match the positions.
 */
using System;
using Newtonsoft.Json;

namespace DorvaLix.CMS.API.Data
{
    public class CmsLibraryItemList : CmsDataItemList<CmsLibraryItem, CmsLibrary>
    {
        #region Constructors

        public CmsLibraryItemList()
            : base(null)
        {
        }

        /// <summary>
        /// ParentId is copied from the parent's UniqueID once, here. It is not refreshed if that ID
        /// changes later, and setting Parent does not update it.
        /// </summary>
        public CmsLibraryItemList(CmsLibrary owner, CmsLibraryItem parent = null)
            : base(owner)
        {
            Parent = parent;
            ParentId = parent?.UniqueID;
        }

        #endregion Constructors

        #region Properties

        [JsonIgnore()]
        public CmsLibraryItem Parent { get; set; }

        public int? ParentId { get; set; }

        #endregion Properties

        #region Methods

        #region New Methods

        /// <summary>
        /// Depth-first: each item is checked, then its whole subtree, before moving on to the next
        /// sibling, so the first match in that order wins. Returns null when nothing matches.
        /// </summary>
        public CmsLibraryItem FindByGuid(Guid itemGuid)
        {
            foreach(var nextItem in this)
            {
                if(nextItem.LibraryItemGuid.Equals(itemGuid))
                {
                    return nextItem;
                }
                else 
                {
                    var cng = nextItem.Items.FindByGuid(itemGuid);

                    if(cng != null)
                    {
                        return cng;
                    }
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Removes the first match found depth-first from whichever list holds it. It returns right
        /// after Remove, so the loop never continues over the changed list.
        /// </summary>
        public bool RemoveItem(CmsLibraryItem item)
        {
            foreach (CmsLibraryItem nextItem in this)
            {
                if (nextItem == item)
                {
                    Remove(nextItem);
                    return true;
                }

                if (nextItem.Items.RemoveItem(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Before moving, every item's DisplayOrder is rewritten to its 1-based position, even when
        /// the move is then refused. After that the item swaps places and orders with its
        /// neighbour. For A, B, C with C moving up, orders become 1, 2, 3, then C and B swap to
        /// give A, C, B with orders 1, 2, 3, and (C, B) is returned.
        /// </summary>
        public Tuple<CmsLibraryItem, CmsLibraryItem> MoveItemUpDown(bool up, CmsLibraryItem item)
        {
            // First Set the display order to the index
            int indx = 0;

            foreach (var itm in this)
            {
                itm.DisplayOrder = ++indx;
            }

            // Now Move the requested item up or down
            if (item != null)
            {
                // An item not in this list gives -1; that returns null in either direction.
                int tmpPos = this.IndexOf(item);

                // Bail out now if that is not possible
                if (up && tmpPos <= 0)
                {
                    return null;
                }

                // Moving down is refused when the item is not in the list or is already last.
                if (!up && (tmpPos < 0 || tmpPos >= Count - 1))
                {
                    return null;
                }

                // Get the affected index
                int neighborPos = tmpPos + (up ? -1 : 1);

                // Swap the display orders
                var neigh = this[neighborPos];

                // After the renumbering each order equals its position plus one, so these
                // adjustments simply exchange the two values.
                neigh.DisplayOrder = neigh.DisplayOrder + (up ? 1 : -1);
                item.DisplayOrder = item.DisplayOrder + (up ? -1 : 1);

                // Swap the items
                this[neighborPos] = item;
                this[tmpPos] = neigh;

                return new Tuple<CmsLibraryItem, CmsLibraryItem>
                    (item, neigh);
            }

            return null;
        }

        /// <summary>
        /// When FindByID returns null for an unknown ID, the result is null, but the renumbering
        /// still runs.
        /// </summary>
        public virtual Tuple<CmsLibraryItem, CmsLibraryItem> MoveItemUpDown 
            (bool up, int itemID)
        {
            return MoveItemUpDown(up, FindByID(itemID));
        }

        #endregion Methods
    }
}
