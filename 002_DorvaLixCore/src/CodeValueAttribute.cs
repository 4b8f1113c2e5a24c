using System;

namespace DorvaLix.Core
{    
    /// <summary>
    /// Provides a value code value attribute for use when creating lists. Generally used
    /// in conjunction with CodeNameAttribute and LocalizedDescriptionAttribute.
    /// 
    /// Use in enums (on items on fields) or properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class CodeValueAttribute : Attribute
    {
        /// <summary>
        /// The value is typed object so enum items can carry numbers, strings or other constants;
        /// callers must cast it back to the type they expect.
        /// </summary>
        public CodeValueAttribute(object CodeValue)
        {
            this.CodeValue = CodeValue;
        }

        public object CodeValue { get; }
    }
}
