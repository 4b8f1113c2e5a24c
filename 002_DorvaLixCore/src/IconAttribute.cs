using System;

namespace DorvaLix.Core
{

    /// <summary>
    /// Allows mapping an icon name to an Enum or Enum value so
    /// you can retrieve an icon reference for that enum value
    /// to display using an icon processor (ie. Flexpad UIHelper class
    /// that supports fontawsome, iconfinder.com and flaticon.com icons).
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class IconAttribute : Attribute
    {
        /// <summary>
        /// The icon name is stored as passed, and mapping it to a glyph is left to whichever icon
        /// processor reads it.
        /// </summary>
        public IconAttribute(String icon)
        {
            Icon = icon;
        }

        public string Icon{ get; }
    }
}
