/*
 * Action button colors, each tagged with a CodeName holding a resource-style key; NotSet carries
 * an empty name.
 */
using DorvaLix.Core;

using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
	public enum ActionButtonColors
	{
		[CodeName("")]
		NotSet,
		[CodeName("ActionButtonRed")]
		Red,
		[CodeName("ActionButtonGreen")]
		Green,
		[CodeName("ActionButtonYellow")]
		Yellow,
		[CodeName("ActionButtonBlue")]
		Blue
	}
}
