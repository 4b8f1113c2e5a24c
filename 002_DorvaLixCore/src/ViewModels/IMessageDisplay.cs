using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// IMessageDisplay interface class.
    /// </summary>
    public interface IMessageDisplay
    {
        /// <summary>
        /// Gets or sets the current application's name.
        /// </summary>
        string ApplicationName { get; set; }

        /// <summary>
        /// Shows an application message.
        /// </summary>
        Task DisplayMessage( string message, string title = null, string okButtonText = "Ok" );

        /// <summary>
        /// Shows an application error message.
        /// </summary>
        Task DisplayError( Exception error, string title = null, string okButtonText = "Ok", bool includeStackTrace = true );

        /// <summary>
        /// Displays a list of validation results.
        /// </summary>
        /// <param name="results"></param>
        Task DisplayValidationResults( List<ValidationResult> results, string title = null, string okButtonText = "Close" );

        /// <summary>
        /// Asks a question of the user.
        /// </summary>
        Task<bool?> DisplayAlert( string message, string title = null,
                                    string yesText = "Yes", string noText = "No", string cancelText = null );
    }
}
