using DorvaLix.Core;
using Elravan.API.EBook;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Elravan.API.Data
{
    /// <summary>
    /// Read access to a book database, with replication control. IDatabaseManager exposes two of
    /// these, EBook and EBookPrevious, so the same calls can run against either one.
    /// </summary>
    public interface IDatabaseEBook
    {
        #region Directory

        /// <summary>
        /// Gets a card numbered object by it's guid
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        Task<IDirectory> GetListingAsync(Guid? rowId);

        #endregion

        #region DirectoryGroup

        /// <summary>
        /// Gets a directory group object by it's guid
        /// </summary>
        /// <param name="groupGuid"></param>
        /// <returns></returns>
        Task<IDirectoryGroup> GetGroupAsync(Guid? groupGuid);

        /// <summary>
        /// Gets a directory group object by it's specific code
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        Task<IDirectoryGroup> GetGroupAsync(DirectoryGroupCodes groupCode);

        #endregion

        #region Country

        /// <summary>
        /// Gets a country object by it's guid
        /// </summary>
        /// <param name="countryGuid"></param>
        /// <returns></returns>
        Task<ICountry> GetCountryAsync(Guid? countryGuid);

        #endregion

        #region State

        /// <summary>
        /// Gets a state object by it's guid
        /// </summary>
        /// <param name="stateGuid"></param>
        /// <returns></returns>
        Task<IState> GetStateAsync(Guid? stateGuid);

        #endregion

        #region City

        /// <summary>
        /// Gets a city object by it's guid
        /// </summary>
        /// <param name="cityGuid"></param>
        /// <returns></returns>
        Task<ICity> GetCityAsync(Guid? cityGuid, Cache cache = null);

        #endregion

        #region BusinessType

        /// <summary>
        /// Gets a business type object by it's guid
        /// </summary>
        /// <param name="btGuid"></param>
        /// <returns></returns>
        Task<IBusinessType> GetBusinessTypeAsync(Guid? btGuid);

        #endregion

        #region TOC

        /// <summary>
        /// Reads the table of contents and groups it by type of entry
        /// </summary>
        /// <returns></returns>
        Task<List<TocEntryGroup>> GetGroupedTocAsync();

        /// <summary>
        /// A list of the groups that can be searched on
        /// </summary>
        List<IDirectoryGroup> SearchableGroups { get; }

        #endregion

        #region Numbering

        /// <summary>
        /// Gets a list of objects numbered to be used for the specific state (in presented order)
        /// ALSO: This ALSO figures out which ones are currently 'in use'
        /// </summary>
        /// <param name="stateGuid"></param>
        /// <param name="city">Sorts the list with items closest to the city first</param>
        /// <returns></returns>
        Task<IEnumerable<INumberedObject>> GetAirportsForStateAsync(Guid stateGuid, ICity city = null);

        /// <summary>
        /// Gets a list of objects numbered to be used for the specific state (in presented order)
        /// ALSO: This ALSO figures out which ones are currently 'in use'
        /// </summary>
        /// <param name="stateGuid"></param>
        /// <param name="city">Sorts the list with items closest to the city first</param>
        /// <returns></returns>
        Task<IEnumerable<INumberedObject>> GetNewspapersForStateAsync(Guid stateGuid, ICity city = null);

        #endregion

        #region Ads

        /// <summary>
        /// Gets a list of state-based newspaper directories that have ads for a state
        /// </summary>
        /// <param name="stateGuid"></param>
        /// <returns></returns>
        Task<IEnumerable<IDirectory>> GetNewspaperAdsForStateAsync(Guid stateGuid);

        #endregion

        #region Replication

        /// <summary>
        /// Restarts the replicator with a config file change (if necessary)
        /// </summary>
        /// <param name="resetConfig">True to reset the config (default), False to just restart the replication process</param>
        void RestartReplicator(bool resetConfig = true);

        /// <summary>
        /// Stops (but does not kill) a replicator when / if it is in process
        /// </summary>
        /// <param name="forceStop">If forced, it will kill the replication if in process</param>
        void StopReplicator(bool forceStop = false);

        /// <summary>
        /// Determines if the current database is busy processing
        /// </summary>
        /// <returns></returns>
        Boolean IsBusy { get; set; }

        /// <summary>
        /// Raised when a property changes, so callers can watch values such as IsBusy.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Gets directory info for a listing.
        /// </summary>
        Task<DirectoryInfo> GetDirectoryInfoAsync(IDirectory directory);

    }
}
