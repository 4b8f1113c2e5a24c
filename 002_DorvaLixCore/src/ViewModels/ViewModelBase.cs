using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// Base of every screen's view model: title and icon, activation, connectivity and
    /// validation on top of the busy and error state of BindableBase.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        private string _title;
        /// <summary>
        /// Gets or sets the title shown for the view.
        /// </summary>
        public virtual string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _icon;
        /// <summary>
        /// Gets or sets the icon (a glyph of the icon font) shown for the view.
        /// </summary>
        public virtual string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        private bool _isActivated;
        /// <summary>
        /// Gets or sets whether the view model has been activated; Activated sets it.
        /// </summary>
        public virtual bool IsActivated
        {
            get => _isActivated;
            set => SetProperty(ref _isActivated, value);
        }

        private bool _needsConnectivity;
        /// <summary>
        /// Gets or sets whether the view can only work while the device is connected.
        /// </summary>
        public virtual bool NeedsConnectivity
        {
            get => _needsConnectivity;
            set => SetProperty(ref _needsConnectivity, value);
        }

        private bool _isConnected;
        /// <summary>
        /// Gets or sets whether the device is connected.
        /// </summary>
        public virtual bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        /// <summary>
        /// Called when the view is shown. The base marks the model as activated.
        /// </summary>
        public virtual Task Activated(object sender = null)
        {
            IsActivated = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when the view goes away. The base has nothing to release.
        /// </summary>
        public virtual Task Deactivated()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Validates the whole object against its attributes.
        /// </summary>
        /// <returns>The failures, or null when valid.</returns>
        protected virtual List<ValidationResult> Validate()
        {
            return IsValid(out var results) ? null : results;
        }

        /// <summary>
        /// Validates the named properties against their attributes.
        /// </summary>
        /// <returns>The failures, or null when valid.</returns>
        protected List<ValidationResult> Validate(params string[] propertyNames)
        {
            return IsValid(out var results, propertyNames) ? null : results;
        }
    }
}
