using System.Windows.Input;


namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// IViewModelItem interface defines properties that the ViewModelHandler class will implement to satisfy interface
    /// contracts established by classes and interfaces based on the the ViewModel family of classes.
    /// </summary>
    public interface IViewModelItem
    {
        /// <summary>
        /// Gets a value indicating whether this instance has item.
        /// </summary>
        bool HasItem { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is modified.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Gets value indicating whether the view model is presented as a modal..
        /// </summary>
        bool IsModal { get; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        ICommand CancelCommand { get; }
    }
}
