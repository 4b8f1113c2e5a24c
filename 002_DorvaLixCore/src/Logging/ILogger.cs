using System;

namespace DorvaLix.Core.Logging
{
    /// <summary>
    /// ILogger interface.
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Gets or sets a value that indicates which types of entries will be written to the system log.
        /// </summary>
        LogEntryTypes EntryTypes { get; set; }

        /// <summary>
        /// Writes a line of text to the system log.
        /// </summary>
        /// <param name="text">Item of text to write to the log.</param>
        /// <param name="entryType">A value that indicates the type of information the text item contains.</param>
        void WriteLine( string text, LogEntryTypes entryType = LogEntryTypes.Information );

        /// <summary>
        /// Writes an entry of information related to an exception to the log.
        /// </summary>
        /// <param name="ex">Exception to write to the log.</param>
        void WriteException( Exception ex );
    }
}
