using System;

namespace DorvaLix.Core
{
    /// <summary>
    /// Attribute to denote an Enum field or a Property that should evaluated
    /// against a resource file and retrieve a value from the resource to be
    /// displayed instead of the description provided in the attribute.
    /// 
    /// Used with Flexpad ObservableCollectionExtended class and resource language key
    /// editing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property,
                    AllowMultiple = true)]
    public sealed class LocalizedDescriptionAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple is true, so one member may carry several of these, one per language code;
        /// the language code defaults to "en-us" when omitted.
        /// </summary>
        public LocalizedDescriptionAttribute(string Description, string LanguageCode = "en-us")
        {
            this.Description = Description;
            this.LanguageCode = LanguageCode;
        }

        public string Description { get; }

        /// <summary>
        /// Reference this enum or property for this language code
        /// </summary>
        public string LanguageCode { get; }
    }
}
