/*
 * Holds the criteria for searching contacts. It scopes the search to a user and, optionally, one
 * card. It adds free search text capped at 100 characters and a sort order that starts as newest
 * first. Reset puts the editable filters back to those starting values.
 */
using DorvaLix.Core.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Elravan.API.Search
{
    public class ContactSearchOptions : SearchOptionsBase
    {
        private ContactOrderings _ordering = ContactOrderings.NewestFirst;
        public Guid _userId;
        public Guid? _cardGuid;
        /// <summary>
        /// UserId and CardGuid are set through SetProperty, while OwnerFirmGuid is a plain
        /// auto-property.
        /// </summary>
        public Guid UserId { get { return _userId; } set { SetProperty(ref _userId, value); } }
        public Guid OwnerFirmGuid { get; set; }
        public Guid? CardGuid { get { return _cardGuid; } set { SetProperty(ref _cardGuid, value); } }

        private string _searchText;
        [Display(Name = "Search Text", Prompt = "(search name, title, email, comments)")]
        [StringLength(100, ErrorMessage = "Please enter no more than 100 characters.")]
        public string SearchText { get { return _searchText; } set { SetProperty(ref _searchText, value); } }
        [Display(Name = "Order By")]
        [EnumList(typeof(ContactOrderings), false)]
        public ContactOrderings Ordering { get { return _ordering; } set { SetProperty(ref _ordering, value); } }
        /// <summary>
        /// Clears only the user-editable filters; UserId and OwnerFirmGuid keep their values, so
        /// the search stays scoped to the same user and firm after a reset.
        /// </summary>
        public override void Reset()
        {
            CardGuid = null;
            SearchText = null;
            Ordering = ContactOrderings.NewestFirst;
        }
    }
}
