using System;
using System.Windows.Input;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// ICommandCreator interface.
    /// </summary>
    public interface ICommandCreator
    {
        /// <summary>
        /// Creates an object that implements the System.Windows.Input.ICommand interface.
        /// </summary>
        /// <param name="execute"></param>
        /// <returns></returns>
        ICommand CreateCommand( Action execute );

        /// <summary>
        /// Creates an object that implements the System.Windows.Input.ICommand interface.
        /// </summary>
        /// <param name="execute"></param>
        /// <returns></returns>
        ICommand CreateCommand<T>( Action<T> execute );

        /// <summary>
        /// Creates an object that implements the System.Windows.Input.ICommand interface.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        /// <returns></returns>
        ICommand CreateCommand<T>( Action<T> execute, Func<T, bool> canExecute );

        /// <summary>
        /// Creates an object that implements the System.Windows.Input.ICommand interface.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        /// <returns></returns>
        ICommand CreateCommand( Action execute, Func<bool> canExecute );

    }
}
