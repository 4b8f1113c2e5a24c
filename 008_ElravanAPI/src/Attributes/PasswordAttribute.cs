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
        /// When the error message carries a format placeholder, MinLength is put into slot {0};
        /// otherwise the message is returned as is. Without one, the default message names the field.
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            if (ErrorMessage == null)
            {
                return base.FormatErrorMessage(name);
            }

            if (ErrorMessage.IndexOf('{') < 0)
            {
                return ErrorMessage;
            }

            return string.Format(ErrorMessage, MinLength);
        }
    }
}
