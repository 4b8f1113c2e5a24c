using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// View model that edits one item, with save and cancel commands.
    /// </summary>
    public class ViewModelItem<T> : ViewModelBase, IViewModelItem
    {
        /// <summary>
        /// The item is stored without calling OnItemChanged, since derived constructors have not
        /// run yet. Save can only run while there is an item.
        /// </summary>
        public ViewModelItem(T item, ICommandCreator creator)
        {
            _item = item;
            _hasItem = item != null;
            SaveCommand = creator.CreateCommand(async () => await SaveItem(), () => HasItem);
            CancelCommand = creator.CreateCommand(async () => await DoCancel());
        }

        private T _item;
        /// <summary>
        /// Gets or sets the item edited; a new item calls OnItemChanged.
        /// </summary>
        public T Item
        {
            get => _item;
            set
            {
                if (SetProperty(ref _item, value))
                    OnItemChanged();
            }
        }

        /// <summary>
        /// Called after Item changes; overrides copy the item's values into the model.
        /// </summary>
        protected virtual void OnItemChanged()
        {
            HasItem = Item != null;
        }

        private bool _hasItem;
        /// <summary>
        /// Gets or sets whether there is an item; OnItemChanged sets it from Item.
        /// </summary>
        public bool HasItem
        {
            get => _hasItem;
            set => SetProperty(ref _hasItem, value);
        }

        private bool _isModified;
        /// <summary>
        /// Gets or sets whether the item has unsaved changes.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set => SetProperty(ref _isModified, value);
        }

        private bool _isModal;
        /// <summary>
        /// Gets or sets whether the view model is presented as a modal.
        /// </summary>
        public bool IsModal
        {
            get => _isModal;
            set => SetProperty(ref _isModal, value);
        }

        /// <summary>
        /// Gets the save command; it runs SaveItem.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the cancel command; it runs DoCancel.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Raised with the item once it has been saved.
        /// </summary>
        public event EventHandler<T> ItemSaved;

        /// <summary>
        /// Overrides store the item; the base marks it unmodified and raises ItemSaved.
        /// </summary>
        protected virtual Task SaveItem()
        {
            IsModified = false;
            ItemSaved?.Invoke(this, Item);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Overrides drop the edits and leave; the base marks the item unmodified.
        /// </summary>
        protected virtual Task DoCancel()
        {
            IsModified = false;
            return Task.CompletedTask;
        }
    }
}
