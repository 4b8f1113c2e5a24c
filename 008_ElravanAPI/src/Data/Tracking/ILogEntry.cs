using System;
using System.ComponentModel;
using System.Linq;

namespace Elravan.API.Data.Tracking
{
    /// <summary>
    /// Default log entry object
    /// </summary>
    public interface ILogEntry : IDataObject
    {
        /// <summary>
        /// Gets or sets the id of the user involved in the entry
        /// </summary>
        Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the date the log entry took place (servers time, not local time)
        /// </summary>
        DateTimeOffset LogDate { get; set; }

        /// <summary>
        /// Gets or sets the area of the application the log entry is being logged for
        /// </summary>
        LogAreas LogArea { get; set; }

        /// <summary>
        /// Gets or sets the (sub-) area where the entry is being logged in the parent area
        /// </summary>
        LogSubAreas SubArea { get; set; }

        /// <summary>
        /// Gets or sets the platform represented where this log signed in from
        /// </summary>
        DorvaLix.Core.PlatformCodes PlatformCode { get; set; }

        /// <summary>
        /// Gets or sets the data described to be logged for the entry
        /// </summary>
        String Data { get; set; }

        /// <summary>
        /// Gets or sets the content of an exception message
        /// </summary>
        String ExceptionMessage { get; set; }

        /// <summary>
        /// Gets or sets the content of an exceptions stack trace
        /// </summary>
        String ExceptionStackTrace { get; set; }

        /// <summary>
        /// Gets or sets if the log entry is for a success or a failure
        /// </summary>
        Boolean IsSuccess { get; set; }

        /// <summary>
        /// Obsolete (does not apply)
        /// </summary>
        Guid? RelatedLogId { get; set; }

        /// <summary>
        /// If the log entry relates to a data object listed in the EntityType class, the guid is stored here
        /// </summary>
        Guid? DataObjectRowId { get; set; }

        /// <summary>
        /// If the log entry has to do with the book itself (ie searching), then the volume can be stored here
        /// </summary>
        String Volume { get; set; }

        /// <summary>
        /// If the log entry has some 'extended' data to store with it
        /// </summary>
        String DetailsType { get; set; }

        /// <summary>
        /// If the log entry has some 'extended' data to store with it
        /// </summary>
        String Details { get; set; }
    }

    /// <summary>
    /// Description for the majority log areas
    /// </summary>
    public enum LogAreas
    {
        /// <summary>
        /// NotSet is the default that GetLogEntries uses.
        /// </summary>
        [Description("")]
        NotSet = 0,
        /// <summary>
        /// App startup.
        /// </summary>
        [Description("App startup")]
        Initialize = 1,
        /// <summary>
        /// Search and contents.
        /// </summary>
        [Description("Search / Contents")]
        Search = 2,
        /// <summary>
        /// Notes and tasks.
        /// </summary>
        [Description("Notes and Tasks")]
        Notes = 3,
        /// <summary>
        /// The e-book area.
        /// </summary>
        [Description("e-RED BOOK")]
        eBook = 4,
        /// <summary>
        /// Account management.
        /// </summary>
        [Description("Account Management")]
        AccountManagement = 5,
        /// <summary>
        /// What the user does in the e-book
        /// </summary>
        [Description("User Activity")]
        UserActivity = 6,
        /// <summary>
        /// Choosing and drawing the advertisements
        /// </summary>
        [Description("Advertisements")]
        AdLogic = 7
    }
}
