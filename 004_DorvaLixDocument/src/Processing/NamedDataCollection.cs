/*
 * Observable list of named items that can serve as either side of a mapping. Exists matches names
 * ignoring case, and AllowMultipleMappings, fixed at construction, tells Mapper whether mapped
 * items stay listed.
 */
namespace DorvaLix.Document.Processing
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class NamedDataCollection : ObservableCollection<NamedDataItem>, IDataItemCollection<NamedDataItem>
    {
        public NamedDataCollection(bool allowMultipleMappings = false)
        {
            AllowMultipleMappings = allowMultipleMappings;
        }

        public bool AllowMultipleMappings { get; }

        public bool Exists(string name)
        {
            return this.FirstOrDefault(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) != null;
        }
    }
}
