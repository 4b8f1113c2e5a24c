using System;
using System.ComponentModel.DataAnnotations;

namespace Elravan.API.Attributes
{
    /// <summary>
    /// Passes only strings that, after trailing whitespace is trimmed, reach MinLength and do not
    /// contain "welcome" in any letter case.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class PasswordAttribute : DataTypeAttribute
    {
        public PasswordAttribute()
            : base(DataType.Password)
        {
        }

        public int MinLength { get; set; } = 4;

        public override bool IsValid(object value)
        {
            if (value is string s)
            {
                // Only trailing whitespace is trimmed, so spaces padding the end cannot make up
                // the minimum length.
                s = s.TrimEnd();

                if (s.Length >= MinLength && s.IndexOf("welcome", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When the name carries a format placeholder, MinLength is put into slot {0}; otherwise
        /// the name is returned as is.
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            if (name.IndexOf('{') < 0)
            {
                return name;
            }

            return string.Format(name, MinLength);
        }
    }
}
