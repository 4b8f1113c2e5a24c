/*
 * Represents one entry in a library, which can carry categories, comments and child items of its
 * own. The constructor ties the item to its library. It builds the category and child lists with
 * that library as owner, and the comment list with this item as owner. Read-only text properties
 * derive from the stored fields: relative and ranged date strings from CreateDate and EndTime, a
 * breadcrumb title from the ParentItem chain, and a file type from PathName. Those derived text
 * properties are marked JsonIgnore, so only the stored fields are serialized.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace DorvaLix.CMS.API.Data
{
    public class CmsLibraryItem : CmsDataItemOwned<CmsLibrary>
    {
        #region Fields

        protected DistinctStringList _siteNames = new DistinctStringList();
        protected CmsLibraryCategoryList _categories = null;
        protected CmsLibraryItemList _items = null;
        protected CmsLibraryItemCommentList _comments = null;
        private CmsLibraryItem _parentItem = null;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The child list gets the library as owner but no parent item, so its Parent and ParentId
        /// stay null.
        /// </summary>
        public CmsLibraryItem(CmsLibrary owner)
            : base(owner)
        {
            Library = owner;
            _categories = new CmsLibraryCategoryList(owner);
            _items = new CmsLibraryItemList(owner);
            _comments = new CmsLibraryItemCommentList(this);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get-only and set from the owner passed to the constructor.
        /// </summary>
        [JsonIgnore()]
        public CmsLibrary Library { get; }

        public string PathName { get; set; }

        public string Title { get; set; }

        [JsonIgnore()]
        public virtual string TitleForSorting => Title;

        public string SubTitle { get; set; }

        public string Description { get; set; }

        public CmsLibraryCategoryList CategoryList => _categories;

        public string CategoryIDs { get; set; }

        [JsonIgnore()]
        public string CategoryNamesAsString =>
            List.ToStringDelimited(_categories, ',');

        public int? Rating { get; set; }

        public DateTime? CreateDate { get; set; }

        [JsonIgnore()]
        public string CreateDateAsString
        {
            get
            {
                if (!CreateDate.HasValue)
                {
                    return string.Empty;
                }

                DateTime curDate = DateTime.Now;
                TimeSpan diff = curDate.Subtract(CreateDate.Value);
                // Whole hours of the absolute difference, truncated, so a date in the future is
                // grouped by its distance. A time less than an hour ahead has negative
                // TotalMinutes and so reports "Just Now".
                int hours = (int)Math.Abs(diff.TotalHours);

                if (hours < 24)
                {
                    if (hours < 1)
                    {
                        if (diff.TotalMinutes < 10)
                        {
                            return "Just Now";
                        }

                        // The "0" format rounds the minutes, so 35.6 minutes shows as 36.
                        return $"{diff.TotalMinutes.ToString("0")} Minutes Ago";
                    }

                    if (hours < 2)
                    {
                        return "1 Hour Ago";
                    }

                    return $"{hours.ToString("#,##0")} Hours Ago";
                }

                if (hours >= 24 && hours < 48)
                {
                    return "Yesterday";
                }

                curDate = CreateDate.Value;
                return curDate.ToString("MMMM d, yyyy");
            } // Close get
        }

        public string CreateUserName { get; set; }

        /// <summary>
        /// Never null: an unset PathName gives an empty string.
        /// </summary>
        [JsonIgnore()]
        public string FileURL => PathName ?? string.Empty;

        public CmsLibraryItemCommentList Comments => _comments;

        public CmsLibraryItemList Items => _items;

        [JsonIgnore()]
        public CmsLibraryItem ParentItem
        {
            get { return _parentItem; }
            // Setting the parent also copies its UniqueID into ParentItemID, and a null parent
            // clears that ID. Assigning ParentItemID directly does not change ParentItem.
            set
            {
                _parentItem = value;
                ParentItemID = _parentItem?.UniqueID ?? (int?)null;
            }
        }

        public int? ParentItemID { get; set; }

        public Guid LibraryItemGuid { get; set; }

        public string LibraryItemKey { get; set; }

        public string UrlGuid { get; set; }

        public bool IsFeatured { get; set; }

        public int? DisplayOrder { get; set; }

        public string UserDefined1 { get; set; }

        public string UserDefined2 { get; set; }

        public string UserDefined3 { get; set; }

        public string UserDefined4 { get; set; }

        public string UserDefined5 { get; set; }

        public string TimeZoneID { get; set; }

        public DateTime? EndTime { get; set; }

        [JsonIgnore()]
        public string DatesAsString
        {
            get
            {
                StringBuilder dts = new StringBuilder();

                if (CreateDate.HasValue)
                {
                    dts.Append(CreateDate.Value.ToString("MMM dd yyyy h:mm tt"));
                }

                if (EndTime.HasValue)
                {
                    // Without a CreateDate, the end is compared with DateTime.MinValue. Unless
                    // EndTime falls on that same first day, the other-day branch runs and the text
                    // begins with the dash.
                    DateTime strtTm = CreateDate.GetValueOrDefault
                        (DateTime.MinValue);

                    if (EndTime.Value.Year == strtTm.Year && EndTime.Value.Month == strtTm.Month && EndTime.Value.Day == strtTm.Day)
                    {
                        // Same day
                        dts.AppendFormat(" – {0}", EndTime.Value.ToString("h:mm tt"));
                    }
                    else
                    {
                        dts.Append(" – ");
                        dts.Append(EndTime.Value.ToString("MMM dd h:mm tt"));
                    }
                }

                return dts.ToString();
            }
        }

        [JsonIgnore()]
        public string DatesOnlyAsString
        {
            get
            {
                if (!CreateDate.HasValue)
                {
                    return string.Empty;
                }

                StringBuilder dts = new StringBuilder();

                if (!EndTime.HasValue)
                {
                    dts.Append(CreateDate.Value.ToString("MMMM d, yyyy"));
                }
                else
                {
                    if (EndTime.Value.Year != CreateDate.Value.Year)
                    {
                        dts.AppendFormat("{0} – {1}", CreateDate.Value.ToString("MMMM d, yyyy"), EndTime.Value.ToString("MMMM d, yyyy"));
                    }
                    else
                    {
                        if (EndTime.Value.Month != CreateDate.Value.Month)
                        {
                            dts.AppendFormat("{0} – {1}, {2}", CreateDate.Value.ToString("MMMM d"), EndTime.Value.ToString("MMMM d"), CreateDate.Value.Year.ToString());
                        }
                        else
                        {
                            if (EndTime.Value.Day != CreateDate.Value.Day)
                            {
                                dts.AppendFormat("{0} – {1}", CreateDate.Value.ToString("MMMM d"), EndTime.Value.ToString("d, yyyy"));
                            }
                            else
                            {
                                dts.Append(CreateDate.Value.ToString("MMMM d, yyyy"));
                            }
                        }
                    }
                }

                return dts.ToString();
            }
        }

        [JsonIgnore()]
        public string TimesAsString
        {
            get
            {
                if (!CreateDate.HasValue)
                {
                    return string.Empty;
                }

                StringBuilder dts = new StringBuilder();
                dts.Append(CreateDate.Value.ToString("h:mm tt"));

                if (!EndTime.HasValue)
                {
                    dts.Insert(0, "Starts: ");
                }
                else
                {
                    if (EndTime.Value.Year == CreateDate.Value.Year
                        && EndTime.Value.Month == CreateDate.Value.Month
                        && EndTime.Value.Day == CreateDate.Value.Day)
                    {
                        // Same day
                        dts.AppendFormat(" – {0}", EndTime.Value.ToString("h:mm tt"));
                    }
                    else
                    {
                        // Clears the time-only start added above, so the rebuilt text begins with
                        // the dated form.
                        dts.Clear();
                        dts.Append(CreateDate.Value.ToString("MMM dd h:mm tt"));
                        dts.Append(" – ");
                        dts.Append(EndTime.Value.ToString("MMM dd h:mm tt"));
                    }
                }
                return dts.ToString();
            }
        }

        [JsonIgnore()]
        public virtual string FullTitle
        {
            get
            {
                StringBuilder tmp = new StringBuilder(Title);

                CmsLibraryItem curItem = ParentItem;

                while (curItem != null)
                {
                    tmp.Insert(0, " – ");
                    tmp.Insert(0, curItem.Title);

                    curItem = curItem.ParentItem;
                }

                tmp.Insert(0, " – ");
                tmp.Insert(0, Library.LibraryName);
                return tmp.ToString();
            }
        }

        [JsonIgnore()]
        public CmsLibraryItem FeaturedItem
        {
            get
            {
                CmsLibraryItemList tmp = Items;

                if (tmp == null)
                {
                    return null;
                }

                return tmp.FirstOrDefault(i => i.IsFeatured);
            }
        }

        [JsonIgnore()]
        public string ParentTitle => ParentItem?.Title ?? string.Empty;

        [JsonIgnore]
        public string ParentUrlGuid => ParentItem?.UrlGuid ?? string.Empty;

        public string FriendlyUrl { get; set; }

        public string LanguageCode { get; set; }

        [JsonIgnore]
        public FileTypes FileType
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(PathName))
                {
                    if (FileHelper.IsFileAnImage(PathName))
                    {
                        return FileTypes.Image;
                    }

                    if (FileHelper.IsFileAVideo(PathName))
                    {
                        return FileTypes.Video;
                    }

                    // A path without an extension yields an empty string here and falls through to
                    // NotSet.
                    switch (System.IO.Path.GetExtension(PathName).ToLower())
                    {
                        case ".doc":
                        case ".docx":
                        case ".dotx":
                            return FileTypes.Word;

                        case ".xls":
                        case ".xlsx":
                            return FileTypes.Excel;

                        case ".ppt":
                        case ".pptx":
                            return FileTypes.PowerPoint;

                        case ".pdf":
                            return FileTypes.PDF;

                        case ".zip":
                        case ".zipx":
                            return FileTypes.Zip;

                        case ".txt":
                            return FileTypes.Text;

                        default:
                            return FileTypes.NotSet;
                    }
                }

                return FileTypes.NotSet;
            }
        }

        public string RuntimeTypeItems { get; set; }

        #endregion Properties
    }
}
