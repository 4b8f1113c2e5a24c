
/*
 * Identifies which database a busy modal concerns: EBook, Core, or none set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
	public enum BusyDatabases
	{
		NotSet,
		EBook,
		Core
	}
}
