/*
 * Adds two settings for a favorites search on top of the directory search options, and inherits
 * their defaults, persistence and Reset.
 */
using System;

namespace Elravan.API.Search
{
    [Serializable]
    public class MyFavoritesSearchOptions : DirectorySearchOptions
    {
        #region Public Properties
        /// <summary>
        /// Neither property here is persisted or cleared by the inherited Reset, so both keep their
        /// values across a reset.
        /// </summary>
        private bool _loadCards;
        /// <summary>
        /// Load the Card objects, not just the search results.
        /// </summary>
        public bool LoadCards
        {
            get { return _loadCards; }
            set { this.SetProperty(ref _loadCards, value); }
        }


        private Guid? _cardGuid;
        public Guid? CardGuid
        {
            get { return _cardGuid; }
            set { this.SetProperty(ref _cardGuid, value); }
        }
        #endregion
    }
}
