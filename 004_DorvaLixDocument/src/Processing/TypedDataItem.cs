/*
 * Mapping item bound to a reflected property. Name is the given name, but a null or whitespace
 * name, such as " ", makes it the property's own name.
 */
namespace DorvaLix.Document.Processing
{
    using System.Reflection;

    public class TypedDataItem : IDataItem
    {
        public TypedDataItem(int index, PropertyInfo property, string name = null)
        {
            Index = index;
            Property = property;
            Name = string.IsNullOrWhiteSpace(name) ? property.Name : name;
        }

        public int Index { get; set; }

        public string Name { get; }

        public PropertyInfo Property { get; }
    }
}
