namespace DorvaLix.Core
{
    public static class BoolExtensions
    {
        /// <summary>
        /// Converts a nullable bool to "Yes" or "No"
        /// </summary>
        /// <param name="value">Nullable boolean</param>
        /// <param name="TrueText">Text returned when the value is true</param>
        /// <param name="FalseText">Text when when value is false</param>
        /// <param name="NullText">Text when the value is null</param>
        /// <returns>"Yes", "No" or empty string</returns>
        public static string ToText(this bool? value, string TrueText = "Yes", string FalseText = "NO", string NullText = "")
        {
            // A null value matches neither comparison and falls through to NullText.
            if (value == true)
                return TrueText;
            else if (value == false)
                return FalseText;

            return NullText;
        }

        /// <summary>
        /// Converts a bool to "Yes" or "No"
        /// </summary>
        /// <param name="value">boolean</param>
        /// <param name="TrueText">Text returned when the value is true</param>
        /// <param name="FalseText">Text when when value is false</param>
        /// <returns>"Yes" or "No"</returns>
        public static string ToText(this bool value, string TrueText = "Yes", string FalseText = "NO")
        {
            // The default false text is "NO" in capitals while the true text is "Yes".
            if (!value)
                return FalseText;

            return TrueText;
        }
    }
}
