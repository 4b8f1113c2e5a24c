/*
 * Serves as a bindable form model for choosing a password. Data annotations require a minimum
 * length and a confirmation that matches, and the entered text can be handed out as a
 * SecureString.
 */
using DorvaLix.Core;
using Elravan.API.Attributes;

using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security;

namespace Elravan.API.Security
{
    public class PasswordEntry :BindableBase
    {
        private string _password;
        [Display(Name="Please enter your password")]
        [Password(ErrorMessage = "Please enter a password at least {0} characters long.")]
        public string Password { get { return _password; } set { SetProperty(ref _password, value); } }


        private string _passwordConfirm;

        /// <summary>
        /// The Compare attribute makes validation fail unless this value equals Password.
        /// </summary>
        [Display(Name = "Please confirm your password")]
        [Compare("Password", ErrorMessage ="The passwords do not match")]
        [DataType(DataType.Password)]
        public string PasswordConfirm { get { return _passwordConfirm; } set { SetProperty(ref _passwordConfirm, value); } }
        /// <summary>
        /// Each read builds a new SecureString from the current Password through NetworkCredential;
        /// the plain text still lives in the _password field.
        /// </summary>
        public SecureString SecurePassword => new NetworkCredential(string.Empty, Password).SecurePassword;
    }
}
