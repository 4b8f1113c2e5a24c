using System;

namespace DorvaLix.Core
{
    /// <summary>
    /// This is a simple 'exportable' attribute that tells us we can export
    /// this property when we create a data export.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExportableAttribute : Attribute
    {
        /// <summary>
        /// A null exportAs leaves ExportAs null, which lets export code fall back to the property
        /// name.
        /// </summary>
        public ExportableAttribute(string exportAs = null)
        {
            ExportAs = exportAs;
        }

        public string ExportAs { get; }
    }

    /// <summary>
    /// Allows setting an export order
    /// </summary>
    public class ExportableOrderedAttribute : ExportableAttribute
    {
        /// <summary>
        /// ExportOrder is only a sort key; ties and gaps between numbers are left to the export
        /// code to resolve.
        /// </summary>
        public ExportableOrderedAttribute(int exportOrder, string exportAs = null) : base(exportAs)
        {
            ExportOrder = exportOrder;
        }

        public int ExportOrder { get; }
    }

    /// <summary>
    /// Attribute that marks a field importable with an alias
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ImportableAttribute : Attribute
    {
        /// <summary>
        /// A null alias leaves Alias null, so import code can match on the property name instead.
        /// </summary>
        public ImportableAttribute(string alias = null)
        {
            Alias = alias;
        }

        public string Alias { get; }
    }
}
