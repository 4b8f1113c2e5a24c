namespace DorvaLix.Document.Processing
{
    using System.Collections.Generic;

    /// <summary>
    /// A list of items that a Mapper maps from or to.
    /// </summary>
    public interface IDataItemCollection<T> : ICollection<T>
        where T : IDataItem
    {
        /// <summary>
        /// When false, an item leaves the list once it is mapped.
        /// </summary>
        bool AllowMultipleMappings { get; }

        bool Exists(string name);
    }
}
