using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// View model of a list that is loaded, refreshed and paged by GetItems.
    /// </summary>
    public class CollectionViewModel<T> : ViewModelBase, ICollectionViewModel
    {
        public CollectionViewModel(ICommandCreator creator)
        {
            Items = new ObservableCollectionExtended<T>();
            RefreshCommand = creator.CreateCommand(async () => await GetItems());
            LoadMoreCommand = creator.CreateCommand(async () => await LoadMore());
        }

        private ObservableCollectionExtended<T> _items;
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public ObservableCollectionExtended<T> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        private DateTime _lastRefresh;
        /// <summary>
        /// Gets or sets when the items were last loaded.
        /// </summary>
        public DateTime LastRefresh
        {
            get => _lastRefresh;
            set => SetProperty(ref _lastRefresh, value);
        }

        private bool _hasMoreItems;
        /// <summary>
        /// Gets or sets whether another page can be loaded.
        /// </summary>
        public bool HasMoreItems
        {
            get => _hasMoreItems;
            set => SetProperty(ref _hasMoreItems, value);
        }

        private int _pageNumber;
        /// <summary>
        /// Gets or sets the number of the last page loaded, from 0.
        /// </summary>
        public int PageNumber
        {
            get => _pageNumber;
            set => SetProperty(ref _pageNumber, value);
        }

        private int _pageSize;
        /// <summary>
        /// Gets or sets the number of items in a page.
        /// </summary>
        public int PageSize
        {
            get => _pageSize;
            set => SetProperty(ref _pageSize, value);
        }

        private string _loadingMessage;
        /// <summary>
        /// Gets or sets the message shown while items load.
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            set => SetProperty(ref _loadingMessage, value);
        }

        /// <summary>
        /// Gets the command that reloads the items from the first page.
        /// </summary>
        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Gets the command that loads the next page.
        /// </summary>
        public ICommand LoadMoreCommand { get; }

        /// <summary>
        /// Overrides fetch the items. The base starts again from the first page when clearAll
        /// is set, and notes the time of the load.
        /// </summary>
        /// <param name="clearAll">Drop the items already loaded.</param>
        /// <param name="insertNotAppend">Put new items at the top instead of the end.</param>
        protected virtual Task GetItems(bool clearAll = true, bool insertNotAppend = false)
        {
            if (clearAll)
            {
                Items.Clear();
                PageNumber = 0;
            }
            LastRefresh = DateTime.Now;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Appends the next page.
        /// </summary>
        protected virtual async Task LoadMore()
        {
            PageNumber++;
            await GetItems(false);
        }
    }
}
