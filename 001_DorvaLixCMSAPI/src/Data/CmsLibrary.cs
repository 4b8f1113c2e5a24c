/*
 * Represents a library: a named set of items, each of which can hold child items, together with
 * the categories that belong to it. The constructor creates both lists with this library as owner,
 * so Items and Categories are not null after construction and cannot be replaced from outside. The
 * lookup methods search the top-level list first and then descend into child lists through the
 * protected CheckItemForItem overloads, which derived types may override. RemoveItem hands off to
 * the item list's own recursive removal.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace DorvaLix.CMS.API.Data
{
    public class CmsLibrary : CmsDataItem
    {
        #region Fields

        protected CmsLibraryItemList _items;
        protected CmsLibraryCategoryList _categories;

        #endregion Fields

        #region Constructors

        public CmsLibrary()
            : base()
        {
            _items = new CmsLibraryItemList(this);
            _categories = new CmsLibraryCategoryList(this);
        }

        #endregion Constructors

        #region Properties

        public CmsLibraryItemList Items
        {
            get { return _items; }
        }

        public CmsLibraryCategoryList Categories
        {
            get { return _categories; }
        }

        public string LibraryName { get; set; }

        public string LibraryKey { get; set; }

        public string FileExtAllowed { get; set; }

        public string Description { get; set; }

        public DateTime? CreateDate { get; set; }

        public string CreateUserName { get; set; }

        /// <summary>
        /// Not serialized. No code here keeps it in step with FeaturedItemID; each one is set
        /// separately.
        /// </summary>
        [JsonIgnore()]
        public CmsLibraryItem FeaturedItem { get; set; }

        public int? FeaturedItemID { get; set; }

        public Guid LibraryGuid { get; set; }

        [JsonIgnore()]
        public string CategoryNames
        {
            // Category names sorted by name and joined with ", ". An empty category list gives an
            // empty string.
            get { return _categories.NamesToDelimitedString(", "); }
        }

        [JsonIgnore()]
        public string UrlGuid => new ShortGuid(LibraryGuid).ToString();

        #endregion Properties

        #region Methods

        /// <summary>
        /// First tries FindByID on the top-level list. Then, for each top-level item in list order,
        /// it looks in that item's children and their children through CheckItemForItem. Returns
        /// the first match found, or null if there is none.
        /// </summary>
        public CmsLibraryItem FindItemByID(int itemID)
        {
            CmsLibraryItem ret = Items.FindByID(itemID);

            if (ret != null)
            {
                return ret;
            }

            foreach (CmsLibraryItem nextItem in Items)
            {
                ret = CheckItemForItem(nextItem, itemID);

                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }

        public CmsLibraryItem FindItemByGuid(Guid ItemGuid)
        {
            CmsLibraryItem ret = Items.FindByGuid(ItemGuid);

            if (ret != null)
            {
                return ret;
            }

            foreach (CmsLibraryItem nextItem in Items)
            {
                ret = CheckItemForItem(nextItem, ItemGuid);

                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches two levels below Item: first its own child list, then each child's child list.
        /// Returns the first hit, or null.
        /// </summary>
        protected virtual CmsLibraryItem CheckItemForItem(CmsLibraryItem Item, int ItemID)
        {
            CmsLibraryItem ret = Item.Items.FindByID(ItemID);

            if (ret != null)
            {
                return ret;
            }

            foreach (CmsLibraryItem nextItem in Item.Items)
            {
                ret = nextItem.Items.FindByID(ItemID);

                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Same two-level search as the ID overload, using FindByGuid on each child list.
        /// </summary>
        protected virtual CmsLibraryItem CheckItemForItem(CmsLibraryItem Item, Guid ItemGuid)
        {
            CmsLibraryItem ret = Item.Items.FindByGuid(ItemGuid);

            if (ret != null)
            {
                return ret;
            }

            foreach (CmsLibraryItem nextItem in Item.Items)
            {
                ret = nextItem.Items.FindByGuid(ItemGuid);

                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns what Items.RemoveItem reports, so false means that search found no matching item
        /// at any depth.
        /// </summary>
        public virtual bool RemoveItem(CmsLibraryItem Item)
        {
            return Items.RemoveItem(Item);
        }

        #endregion Methods
    }
}
