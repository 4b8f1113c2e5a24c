/*
 * Observable list of items built from an object's properties, used as a mapping side.
 * LoadImportableProperties fills it from the properties marked with ImportableAttribute.
 * AllowMultipleMappings is fixed at construction and controls whether Mapper removes items once
 * they are mapped.
 */
namespace DorvaLix.Document.Processing
{
    using DorvaLix.Core;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Exists(string) compares item names (the alias, else the property name) exactly, with case;
    /// Exists(PropertyInfo) compares property names.
    /// </summary>
    public class TypedDataCollection : ObservableCollection<TypedDataItem>, IDataItemCollection<TypedDataItem>
    {
        public TypedDataCollection(bool allowMultipleMappings = false)
        {
            AllowMultipleMappings = allowMultipleMappings;
        }

        public bool AllowMultipleMappings { get; }

        public bool Exists(string name)
        {
            return this.FirstOrDefault(t => t.Name.Equals(name)) != null;
        }

        public bool Exists(PropertyInfo info)
        {
            return this.FirstOrDefault(t => t.Property.Name.Equals(info.Name)) != null;
        }

        /// <summary>
        /// Items are appended after any items already in the list.
        /// </summary>
        public void LoadImportableProperties(Type itemType)
        {
            var index = 0;
            // get all public importable props that are writable
            var props = itemType.GetProperties(new Type[] { typeof(ImportableAttribute) }, BindingFlags.Instance | BindingFlags.Public);
            foreach (var prop in props) {
                // Read-only properties are skipped without using up an index.
                if (!prop.CanWrite) {
                    continue;
                }
                var attribute = prop.GetCustomAttribute<ImportableAttribute>();
                // Indexes count only the properties actually added, so they run 0, 1, 2 without
                // gaps. A missing or blank alias falls back to the property name.
                Add(new TypedDataItem(index++, prop, attribute?.Alias));
            }
        }
    }
}
