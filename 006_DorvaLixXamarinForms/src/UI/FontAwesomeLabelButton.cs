
/*
 * The same tap-to-command label as LabelButton, but set in the solid FontAwesome font family.
 */
namespace DorvaLix.Xamarin.Forms.UI
{
	public class FontAwesomeLabelButton : LabelButton
	{
		public FontAwesomeLabelButton()
		{
			FontFamily = "FontAwesome Solid";
		}
	}
}
