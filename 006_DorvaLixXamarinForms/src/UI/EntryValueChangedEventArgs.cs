/*
 * Event data that pairs the View which raised a value change with the value, both fixed at
 * construction.
 */
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class EntryValueChangedEventArgs : EventArgs
	{
		public EntryValueChangedEventArgs( View originator, object value )
		{
			Value = value;
			Originator = originator;
		}

		public object Value { get; }
		public View Originator { get; }
	}
}
