/*
 * Generic base for view models that hold a selected item and a bindable list of actions for it.
 * Subclasses call this base in PopulateActions to record the item, then rebuild Actions
 * themselves.
 */
namespace Elravan.API.Models
{
    using DorvaLix.Core;
    using DorvaLix.Core.ViewModels;
    using Elravan.API.Data.User;
    using System.Collections.ObjectModel;

    public class ActionsViewModel<T> : BindableCore, IActionsViewModel
    {
        private bool _areActionsDisplayed;

        private T _selectedItem;

        protected bool _hookupCommandsCalled;

        public ObservableCollection<ActionItem> Actions { get; } = new ObservableCollection<ActionItem>();

        public ActionsViewModel(ICommandCreator creator) { }

        public bool AreActionsDisplayed
        {
            get => this._areActionsDisplayed;
            set => this.SetProperty(ref this._areActionsDisplayed, value);
        }

        public T SelectedItem
        {
            get => this._selectedItem;
            set => this.SetProperty(ref this._selectedItem, value);
        }

        /// <summary>
        /// Subclasses rely on this assignment having set SelectedItem before they test it for null.
        /// </summary>
        public virtual void PopulateActions(T item, IUserBase user)
        {
            this.SelectedItem = item;
        }
    }
}
