using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// ValidationHelpers class.
    /// </summary>
    public static class ValidationHelpers
    {
        /// <summary>
        /// ResultsAsString method joins a list of validation results into a string.
        /// </summary>
        /// <param name="results"></param>
        public static string ResultsAsString( this List<ValidationResult> results )
        {
            var results_text = new StringBuilder();

            if ( results != null )
            {
                foreach ( var result in results )
                {
                    // AppendToken is assumed to put the separator only between entries. Each entry
                    // is prefixed with a bullet and tab, and a null ErrorMessage still produces a
                    // bullet.
                    results_text.AppendToken( "●\t" + result.ErrorMessage, Environment.NewLine );
                }
            }

            // A null or empty list yields an empty string rather than null.
            return results_text.ToString();
        }
    }
}
