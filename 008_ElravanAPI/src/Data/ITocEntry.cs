using System;
using System.ComponentModel;

namespace Elravan.API.Data
{
    /// <summary>
    /// Base object for "Table of Contents"
    /// </summary>
    public interface ITocEntry : IDataObject
    {
        /// <summary>
        /// Gets or sets the type of entry that this represents
        /// </summary>
        TocEntryTypes EntryType { get; set; }

        /// <summary>
        /// Creates the section string for country / state
        /// </summary>
        String Section { get; set; }

        /// <summary>
        /// Gets or sets the name of the table of contents entry
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// The second name, to help with sorting and keep 'counties' from interfering
        /// </summary>
        String SubName { get; set; }

        /// <summary>
        /// Gets or sets the order in which the entry should appear in a group
        /// </summary>
        Int32 DisplayOrder { get; set; }

        /// <summary>
        /// Gets a display name, specifically for city and county names to show the difference
        /// </summary>
        String DisplayName { get; }

        /// <summary>
        /// Gets or sets the text contents (rich text) of the toc entry
        /// </summary>
        Byte[] Contents { get; set; }
    }
}
