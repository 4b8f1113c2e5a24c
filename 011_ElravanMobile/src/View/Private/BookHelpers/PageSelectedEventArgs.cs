
/*
 * Delegate signature for handlers that receive PageSelectedEventArgs from a sender.
 */
namespace Elravan.Mobile.View.Private.BookHelpers
{
	public delegate void PageSelectedEventHandler(object sender, PageSelectedEventArgs args);
}
