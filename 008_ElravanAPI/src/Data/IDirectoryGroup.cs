using System;

namespace Elravan.API.Data
{
    /// <summary>
    /// Base object for a directory group
    /// </summary>
    public interface IDirectoryGroup : ICardGroup, IDataObject
    {
        /// <summary>
        /// Gets or sets the name of the book these groups belong to
        /// </summary>
        String BookName { get; set; }

        /// <summary>
        /// Gets or sets a special code / Id for system-critical groups
        /// </summary>
        DirectoryGroupCodes GroupCode { get; set; }

        /// <summary>
        /// Option settings for the group.
        /// </summary>
        DirectoryGroupOptions Options { get; set; }
    }

    /// <summary>
    /// A titled block of text attached to a directory.
    /// </summary>
    public interface IDirectoryTextEntry : IDataObject
    {
        /// <summary>
        /// The directory that owns this entry.
        /// </summary>
        Guid DirectoryId { get; set; }

        string Header { get; set; }

        string Contents { get; set; }

        /// <summary>
        /// The position of the entry among the directory's text entries.
        /// </summary>
        int DisplayOrder { get; set; }
    }
}
