using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elravan.API.Attributes;
using Elravan.API.Data;
using DorvaLix.Core;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Elravan.API.Search
{
    /// <summary>
    /// Base class for search options
    /// </summary>
    [Serializable]
    public abstract class SearchOptionsBase : BindableBase
    {
        #region Public Abstract Functions
        /// <summary>
        /// Each subclass decides which fields go back to defaults; persisted display or sort
        /// settings are often kept.
        /// </summary>
        public abstract void Reset();
        #endregion

        #region Presistence Properties / Functions
        /// <summary>
        /// Properties to persist
        /// </summary>
        public virtual List<PropertyInfo> PropertiesToPersist
        {
            get
            {
                // The properties are picked by the SearchOptionPersist attribute, so adding that
                // attribute to a public instance property is enough to include it in persistence.
                return GetType().GetProperties(new Type[] { typeof(SearchOptionPersistAttribute) }, BindingFlags.Instance | BindingFlags.Public);
            }
        }
        #endregion

        #region Common Search Options
        private int _pageSize;
        /// <summary>
        /// Maximum number of rows to return
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set { this.SetProperty(ref _pageSize, value); }
        }

        private int _pageIndex;
        /// <summary>
        /// Start of the data set.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { this.SetProperty(ref _pageIndex, value); }
        }

        /// <summary>
        /// SQL Limit string to use in stored procedures.
        /// </summary>
        public string LimitString
        {
            get
            {
                // A PageSize of zero or less means no limit and yields an empty string. For
                // example, a PageSize of 50 yields " LIMIT 50", with a leading space for appending
                // to a query.
                if (PageSize > 0)
                {
                    return string.Format(" LIMIT {0:0}", PageSize);
                }
                return string.Empty;
            }
        }
        #endregion

    }

    /// <summary>
    /// Base class for obtaing search options.
    /// </summary>
    public abstract class SearchOptionsFactory
    {
        /// <summary>
        /// Loads Options for the specific type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public abstract T LoadOptions<T>() where T : SearchOptionsBase, new();

        /// <summary>
        /// Saves the specifice options
        /// </summary>
        /// <param name="options"></param>
        public abstract void SaveOptions(SearchOptionsBase options);
    }

}
