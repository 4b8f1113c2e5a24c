/*
 * Label whose constructor switches its font to the solid FontAwesome family.
 */
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class FontAwesomeLabel : Label
	{
		public FontAwesomeLabel()
		{
			FontFamily = "FontAwesome Solid";
		}
	}
}
