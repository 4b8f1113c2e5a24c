using DorvaLix.Core;
using Elravan.API.Data.Tracking;
using System;
using System.Collections.Generic;

namespace Elravan.API.Data
{
    /// <summary>
    /// Writes success and failure log entries and reads them back. Each write returns the Guid of
    /// the new entry, so a later entry can point to it through relatedLogId.
    /// </summary>
    public interface IDatabaseLog
    {
        /// <summary>
        /// Logs a successful event
        /// </summary>
        /// <param name="area"></param>
        /// <param name="data"></param>
        /// <param name="subArea"></param>
        /// <param name="relatedLogId"></param>
        /// <param name="dataObjectRowId"></param>
        /// <param name="details"></param>
        /// <param name="userId"></param>
        /// <param name="volume"></param>
        /// <returns>Guid of the log entry</returns>
        Guid LogSuccess(LogAreas area, string data, LogSubAreas subArea = LogSubAreas.NotSet, Guid? relatedLogId = null, Guid? dataObjectRowId = null, Type detailsType = null, object details = null, Guid? userId = null, string volume = null);

        /// <summary>
        /// Logs an failure event
        /// </summary>
        /// <param name="area"></param>
        /// <param name="data"></param>
        /// <param name="error"></param>
        /// <param name="subArea"></param>
        /// <param name="relatedLogId"></param>
        /// <param name="dataObjectRowId"></param>
        /// <param name="details"></param>
        /// <param name="userId"></param>
        /// <param name="volume"></param>
        /// <returns>Guid of the log entry</returns>
        Guid LogFailure(LogAreas area, string data, Exception error = null, LogSubAreas subArea = LogSubAreas.NotSet, Guid? relatedLogId = null, Guid? dataObjectRowId = null, Type detailsType = null, object details = null, Guid? userId = null, string volume = null);

        /// <summary>
        /// Looks up the log entries associated to the user and filtering options passed via extensions
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="logArea"></param>
        /// <returns></returns>
        IEnumerable<ILogEntry> GetLogEntries(bool? isSuccess = null, LogAreas logArea = LogAreas.NotSet);

    }
}
