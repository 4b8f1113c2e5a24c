/*
 * Implements the core ICommandCreator by wrapping each supplied delegate, with or without a
 * can-execute check, in a Xamarin.Forms Command or Command<T>, and returning it as a plain
 * ICommand.
 */
namespace DorvaLix.Xamarin.Forms.Model
{
	public class CommandCreator : DorvaLix.Core.ViewModels.ICommandCreator
	{
		public System.Windows.Input.ICommand CreateCommand(System.Action execute)
		{
			return new global::Xamarin.Forms.Command(execute);
		}

		public System.Windows.Input.ICommand CreateCommand<T>(System.Action<T> execute)
		{
			return new global::Xamarin.Forms.Command<T>(execute);
		}

		/// <summary>
		/// The predicate receives the same command parameter that is passed to execute.
		/// </summary>
		public System.Windows.Input.ICommand CreateCommand<T>(System.Action<T> execute, System.Func<T, bool> canExecute)
		{
			return new global::Xamarin.Forms.Command<T>(execute, canExecute);
		}

		public System.Windows.Input.ICommand CreateCommand(System.Action execute, System.Func<bool> canExecute)
		{
			return new global::Xamarin.Forms.Command(execute, canExecute);
		}
	}
}
