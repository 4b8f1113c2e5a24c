/*
 * Cancelable event data that holds the value an entry currently has, plus an observable list that
 * starts empty and that receivers can add items to.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class EntryItemsNeededEventArgs : CancelEventArgs
	{
		public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

		public EntryItemsNeededEventArgs( object currentValue )
		{
			CurrentValue = currentValue;
		}

		public object CurrentValue { get; }
	}
}
