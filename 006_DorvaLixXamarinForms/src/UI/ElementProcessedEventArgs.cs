/*
 * Carries one View built by HtmlTextView to the ElementProcessed handlers, before the view is
 * added to the layout.
 */
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class ElementProcessedEventArgs : EventArgs
	{
		public ElementProcessedEventArgs( View element )
		{
			Element = element;
		}

		public View Element { get; }
	}
}
