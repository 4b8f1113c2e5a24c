using System;

namespace DorvaLix.Core.Logging
{
    /// <summary>
    /// Bitfield that stores flags indicating the type of information an item
    /// of log text contains.
    /// </summary>
    [Flags]
    public enum LogEntryTypes
    {
        /// <summary>
        /// Gets a value indicating that this instance is none.
        /// </summary>
        None        = 0,
        /// <summary>
        /// Gets a value indicating that this entry contains information.
        /// </summary>
        Information = 1,
        /// <summary>
        /// Gets a value indicating that this entry is an error.
        /// </summary>
        Errors      = 2,

        /// <summary>
        /// Gets a value indicating that this entry is an all types.
        /// </summary>
        All         = 3,
    }
}
