/*
 * Holds the filter, sort and display choices for an invoice search, together with pick lists of
 * states, cities and companies and two running totals that outside code can read but not set. Each
 * settable property goes through SetProperty from BindableBase, so bound views are told about
 * changes. Properties marked SearchOptionPersist are the ones the base class's PropertiesToPersist
 * finds by that attribute for saving and reloading. The constructor and Reset set the same
 * starting filter: open invoices of any type, newest first, shown as cards.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Attributes;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.User;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elravan.API.Search
{
    [Serializable]
    public class InvoiceSearchOptions : SearchOptionsBase
    {
        #region Public Properties

        /// <summary>
        /// Not persisted and not touched by Reset, so the firm scope must be set by the caller on
        /// each new instance and survives a reset.
        /// </summary>
        private Guid _firmGuid;
        public Guid FirmGuid
        {
            get { return _firmGuid; }
            set { this.SetProperty(ref _firmGuid, value); }
        }

        private Guid? _filterUserId;
        [SearchOptionPersist]
        public Guid? FilterUserId
        {
            get { return _filterUserId; }
            set { this.SetProperty(ref _filterUserId, value); }
        }

        private InvoiceSortings _sorting;
        [SearchOptionPersist]
        public InvoiceSortings Sorting
        {
            get { return _sorting; }
            set { this.SetProperty(ref _sorting, value); }
        }

        /// <summary>
        /// NotSet is the starting value; the EnumList attribute supplies an "(all)" entry for the
        /// picker built from InvoiceTypes.
        /// </summary>
        private InvoiceTypes _invoiceType;
        [SearchOptionPersist]
        [Display(Name = "Type")]
        [EnumList(typeof(InvoiceTypes), false, "(all)")]
        public InvoiceTypes InvoiceType
        {
            get { return _invoiceType; }
            set { this.SetProperty(ref _invoiceType, value); }
        }

        private InvoiceStatuses _status;
        [SearchOptionPersist]
        [Display(Name = "Status")]
        [EnumList(typeof(InvoiceStatuses), false, "(all)")]
        public InvoiceStatuses Status
        {
            get { return _status; }
            set { this.SetProperty(ref _status, value); }
        }

        private string _state;
        public string State
        {
            get { return _state; }
            set { this.SetProperty(ref _state, value); }
        }

        private string _city;
        public string City
        {
            get { return _city; }
            set { this.SetProperty(ref _city, value); }
        }

        /// <summary>
        /// Not persisted and not cleared by Reset, so typed search text stays after a reset.
        /// </summary>
        private string _searchText;
        [Display(Name = "Search Text", Prompt = "(enter text to search on)")]
        public string SearchText
        {
            get { return _searchText; }
            set { this.SetProperty(ref _searchText, value); }
        }

        private Guid? _listingId;
        public Guid? ListingId
        {
            get { return _listingId; }
            set { this.SetProperty(ref _listingId, value); }
        }

        // Display style for Cards view
        private CardDisplayStyles _displayStyle;
        [SearchOptionPersist]
        public CardDisplayStyles DisplayStyle
        {
            get { return _displayStyle; }
            set { this.SetProperty(ref _displayStyle, value); }
        }
        #endregion

        #region Derrived Public Properties

        /// <summary>
        /// List of States
        /// </summary>
        public DistinctStringList StateNames { get; protected set; }

        /// <summary>
        /// List of Cities
        /// </summary>
        public DistinctStringList CityNames { get; protected set; }

        /// <summary>
        /// List of Company IDs and Names
        /// </summary>
        public Dictionary<int, string> CompanyNames { get; protected set; }

        /// <summary>
        /// Total Amount of the invoices displayed
        /// </summary>
        public double TotalAmount { get; protected set; }

        /// <summary>
        /// Total Balance Due of the invoices displayed
        /// </summary>
        public double BalanceDue { get; protected set; }
        #endregion

        /// <summary>
        /// These four defaults are repeated in Reset; changing one without the other makes a fresh
        /// instance and a reset instance filter differently.
        /// </summary>
        public InvoiceSearchOptions()
        {
            Status = InvoiceStatuses.Open;
            InvoiceType= InvoiceTypes.NotSet;
            Sorting = InvoiceSortings.DateNewest;
            DisplayStyle = CardDisplayStyles.Cards;
        }

        public override void Reset()
        {
            FilterUserId = null;
            Sorting = InvoiceSortings.DateNewest;
            InvoiceType = InvoiceTypes.NotSet;
            Status = InvoiceStatuses.Open;
            DisplayStyle = CardDisplayStyles.Cards;
            State = null;
            City = null;
            ListingId = null;
            // The pick lists only get values through their protected setters and may still be
            // null, so the null-conditional calls skip them instead of throwing; when present they
            // are emptied in place rather than replaced.
            StateNames?.Clear();
            CityNames?.Clear();
            CompanyNames?.Clear();
            // Totals are zeroed so no figures from the last result set remain after the filters
            // change.
            TotalAmount = 0.0;
            BalanceDue = 0.0;
        }
    }
}
