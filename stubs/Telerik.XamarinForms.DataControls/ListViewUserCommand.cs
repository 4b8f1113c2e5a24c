// Stand-in for Telerik UI for Xamarin's RadListView user commands
// (Telerik.XamarinForms.DataControls.ListView.Commands): a command the list runs on an event.
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView.Commands
{
	public enum CommandId { LoadOnDemand }

	public class ListViewUserCommand : BindableObject
	{
		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListViewUserCommand));

		public CommandId Id { get; set; }

		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
	}
}
