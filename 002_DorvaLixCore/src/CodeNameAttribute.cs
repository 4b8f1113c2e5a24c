using System;

namespace DorvaLix.Core
{
    /// <summary>
    /// Provides a text code label attribute that dos not conflict with DescriptionAttribute
    /// mainly so you can have descriptions AND codes independent of one another.
    /// 
    /// Use in enums (on items on fields) or properties. This attribute always
    /// must be assigned or no processing will be performed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class CodeNameAttribute : Attribute
    {
        /// <summary>
        /// The code name is stored as given; null or empty is not rejected here, so any checks
        /// belong to the code that reads the attribute.
        /// </summary>
        public CodeNameAttribute(string CodeName)
        {
            this.CodeName = CodeName;
        }

        public String CodeName { get; }
    }
}
