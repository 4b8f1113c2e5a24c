using System.Windows.Input;
using System;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// ICollectionViewModel.
    /// </summary>
    public interface ICollectionViewModel
    {
        /// <summary>
        /// Gets or sets the LastRefresh.
        /// </summary>
        DateTime LastRefresh { get; set; }

        /// <summary>
        /// Gets or sets the HasMoreItems.
        /// </summary>
        bool HasMoreItems { get; set; }

        /// <summary>
        /// Gets or sets the IsBusy.
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Gets or sets the ShowBusyIndicator.
        /// </summary>
        bool ShowBusyIndicator { get; set; }

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        int PageSize { get; set; }

        /// <summary>
        /// Gets or sets the LoadingMessage.
        /// </summary>
        string LoadingMessage { get; set; }

        /// <summary>
        /// Gets the RefreshCommand.
        /// </summary>
        ICommand RefreshCommand { get; }

        /// <summary>
        /// Gets the LoadMoreCommand.
        /// </summary>
        ICommand LoadMoreCommand { get; }
    }
}
