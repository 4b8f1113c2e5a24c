using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace DorvaLix.Core
{
    /// <summary>
    /// Bindable business object that supports property notification
    /// and busyness interface elements
    /// </summary>
    [Serializable]
    public class BindableCore : INotifyPropertyChanged
    {
        /// <summary>
        /// Equals is the static object.Equals, so two nulls count as equal and a reference type
        /// compares by its own Equals override; only a real change sets the field and raises
        /// PropertyChanged. Returns true when the value changed.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storedValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storedValue, newValue))
                return false;

            storedValue = newValue;
            OnPropertyChanged(propertyName);

            return true;
        }


        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Property Changed Event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call to raise the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Omit this parameter to auto-fire for the current Propertyname</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Reading the event once through ?. avoids a null reference when no handler is
            // attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion



        /// <summary>
        /// The IsSelected setter is also called by ObservableCollectionExtended.SelectedItem on
        /// every BindableBase item so that only the chosen item reads as selected.
        /// </summary>
        private bool _isSelected = false;

        /// <summary>
        /// Property that tracks whether the item is selected. This property is primarily UI driven.
        /// </summary>
        public virtual bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }



    /// <summary>
    /// Bindable business object that supports property notification
    /// and busyness interface elements
    /// </summary>
    [Serializable]
    public class BindableBase : BindableCore, IDataErrorInfo
    {
        #region Busy State Tracking

        private bool _isBusy;
        /// <summary>
        /// This tracks whether the object is busy to do an async task. Optional.
        /// </summary>
        public virtual bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private bool _showBusyIndicator;
        /// <summary>
        /// This property tracks whether the UI should update a busy indicator.
        /// </summary>
        public virtual bool ShowBusyIndicator
        {
            get => _showBusyIndicator;
            set => SetProperty(ref _showBusyIndicator, value);
        }

        private string _busyMessage;
        /// <summary>
        /// This property tracks a message that can be bound to the UI if somehting in the object
        /// needs to update the user on the object for potentially long running tasks.
        /// </summary>
        public virtual string BusyMessage
        {
            get => _busyMessage;
            set => SetProperty(ref _busyMessage, value);
        }

        private string _errorMessage;
        /// <summary>
        /// This property can be used to display an error message to the user.
        /// </summary>
        public virtual string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                SetProperty(ref _errorMessage, value);
            }

        }

        private bool _canRetry;
        /// <summary>
        /// Allows the UI to retry the same action again if an error occurred.
        /// </summary>
        public virtual bool CanRetry
        {
            get => _canRetry;
            set => SetProperty(ref _canRetry, value);
        }

        #endregion



        #region Validation Support

        /// <summary>
        /// Validates the entire object against attributes on the
        /// object only.
        /// </summary>
        /// <param name="results">
        /// The list of validation errors. One item per error message.
        /// </param>
        /// <returns></returns>
        public virtual bool IsValid(out List<ValidationResult> results)
        {
            // The true argument makes TryValidateObject check all validation attributes, not just
            // [Required]; errors are appended to results, which starts out empty.
            var ctx = new ValidationContext(this);
            results = new List<ValidationResult>();
            return Validator.TryValidateObject(this, ctx, results, true);
        }

        /// <summary>
        /// Calls validation on the specified property list.
        /// </summary>
        /// <param name="results">
        /// The list of validation errors. One item per error message.
        /// </param>
        /// <param name="propertyNames">The list of properties to check validation on.</param>
        /// <returns>true or false</returns>
        public virtual bool IsValid(out List<ValidationResult> results, params string[] propertyNames)
        {
            // Properties are checked in the order given; any failure sets the result to false, and
            // every error message from every name is collected.
            bool isValid = true;
            results = new List<ValidationResult>();
            var propertyResults = new List<ValidationResult>();

            PropertyInfo[] properties = GetType().GetProperties();
            var ctx = new ValidationContext(this);

            foreach (var prop in propertyNames)
            {
                propertyResults.Clear();

                ctx.MemberName = prop;
                // First throws InvalidOperationException when a name matches no public property,
                // and the match on Name is case sensitive.
                var value = properties.First(p => p.Name.Equals(prop)).GetValue(this);

                // propertyResults is cleared on each pass so that only this property's errors are
                // appended to results.
                if (!Validator.TryValidateProperty(value, ctx, propertyResults))
                {
                    results.AddRange(propertyResults);
                    isValid = false;
                }
            }
            return isValid;
        }



        /// <summary>
        /// Sets the ErrorMessage from an exception. Passing null clears the error message.
        /// </summary>
        /// <param name="error">The exception to display. If null the error message is cleared.</param>
        /// <param name="includeStackTrace">Controls whether a full exception with error message and stace trace messages are included.</param>
        public void SetError(Exception error, bool includeStackTrace = false)
        {
            // A null exception clears ErrorMessage, so SetError(null) resets the error display.
            if (error == null)
            {
                ErrorMessage = null;
                return;
            }

            var sb = new StringBuilder();
            sb.Append(error.Message);
            // AppendToken puts the inner message on its own line after the outer one; only one
            // level of inner exception is read.
            if (error.InnerException != null)
            {
                sb.AppendToken(error.InnerException.Message, Environment.NewLine);
            }
            if (includeStackTrace)
            {
                sb.AppendToken( error.StackTrace, Environment.NewLine);
            }

            ErrorMessage = sb.ToString();
        }

        /// <summary>
        /// This is just another helper to support IDataErrorInfo - Error property also displays Errors
        /// if used against a grid.
        /// </summary>
        [NotMapped]
        public string Error
        {
            // Error is a pass-through to ErrorMessage for IDataErrorInfo, so setting either one
            // raises PropertyChanged for ErrorMessage.
            get { return ErrorMessage; }
            set { ErrorMessage = value; }
        }

        /// <summary>
        /// Implement this method to allow IDataErrorInfo support for each property
        /// So you can do:
        /// string name = custy["Entity"];
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                var results = new List<ValidationResult>();

                // An unknown column name returns null, which IDataErrorInfo treats as no error.
                PropertyInfo prop = GetType().GetProperty(columnName);
                if (prop == null)
                    return null;

                if (Validator.TryValidateProperty(prop.GetValue(this),
                    new ValidationContext(this, null, null) { MemberName = columnName }, results))
                    return null;

                // Only the first failing rule's message is returned, even when several rules fail
                // on the property.
                return results.First().ErrorMessage;
            }
        }

        /// <summary>
        /// Allows you to set a list of validation results into a single
        /// error message that is dosplayed in the Error Message Property.
        /// This is typicaly used to create a UI visible representatino
        /// of an error without forcing things like Databinding Errors
        /// to be shopwn.
        /// </summary>
        /// <param name="results">The validation results that were previously returned by Valid()</param>
        protected virtual void SetError(List<ValidationResult> results)
        {
            // A null list clears the message; an empty list gives an empty string rather than
            // null.
            if (results == null)
            {
                ErrorMessage = null;
                return;
            }

            var sb = new StringBuilder();

            foreach (var result in results)
            {
                // Each result becomes a bulleted, tab-indented line, with lines joined by '\n'.
                sb.AppendToken("•\t" + result.ErrorMessage, '\n');
            }

            ErrorMessage = sb.ToString();
        }
        #endregion

    }
}
