/*
 * Holds the settings for a product search within one firm: a name to match, an active-state choice
 * taken from a fixed list of three options, and a persisted sort field and direction. IsActive
 * always refers to an entry of IsActiveOptions, which is why both the constructor and Reset pick
 * it from that list by its Value.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Attributes;
using Elravan.API.Data.Accounting;
using System;
using System.Linq;

using DAttrs = System.ComponentModel.DataAnnotations;

namespace Elravan.API.Search
{
    [Serializable]
    public class ProductOptions : SearchOptionsBase
    {
        #region Public Properties
        private Guid _firmGuid;
        /// <summary>
        /// FirmGuid of the Products to view
        /// </summary>
        public Guid FirmGuid
        {
            get { return _firmGuid; }
            set { this.SetProperty(ref _firmGuid, value); }
        }

        private string _productName;
        /// <summary>
        /// The name of the Product to search on
        /// </summary>
        [DAttrs.Display (Name = "Product Name", Prompt ="(product name)")]
        public string ProductName
        {
            get { return _productName; }
            set { this.SetProperty(ref _productName, value); }
        }

        /// <summary>
        /// Options for IsActive
        /// </summary>
        public BooleanCollection IsActiveOptions { get; } = new BooleanCollection("Active","Inactive", "(all)");

        /// <summary>
        /// Holds a whole list entry rather than a bool, so the picker can show its Name and the
        /// search can read its Value.
        /// </summary>
        private NameValueItem _isActive;
        /// <summary>
        /// IsActive value to filter on
        /// </summary>
        [Picker(false, "Name", "Value")]
        public NameValueItem IsActive
        {
            get { return _isActive; }
            set { this.SetProperty(ref _isActive, value); }
        }

        private string _sortField;
        [SearchOptionPersist]
        public string SortField
        {
            get { return _sortField; }
            set { this.SetProperty(ref _sortField, value); }
        }

        /// <summary>
        /// An auto-property, so unlike the other settings a change here raises no notification.
        /// </summary>
        [SearchOptionPersist]
        public bool Ascending { get; set; }
        #endregion

        public ProductOptions()
        {
            // Starts on the entry whose Value is true; if the list had none, FirstOrDefault would
            // leave IsActive null.
            IsActive = IsActiveOptions.FirstOrDefault(nv => nv.Value == true);
        }

        /// <summary>
        /// Only the name and active-state filter are restored; FirmGuid, SortField and Ascending
        /// keep their values.
        /// </summary>
        public override void Reset()
        {
            ProductName = null;
            IsActive = IsActiveOptions.FirstOrDefault(nv => nv.Value == true);
        }
    }
}
