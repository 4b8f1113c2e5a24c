/*
 * Builds the data templates the card editor uses to draw its item lists. Each property makes a new
 * template whenever it is read, and each template builds its views only when used, looking up
 * colors and font sizes from resources at that point.
 */
using Xamarin.Forms;

using DorvaLix.Xamarin.Forms.Behaviors;
using Elravan.Mobile.View.Private.Controls;

namespace Elravan.Mobile.View.Private.Editors
{
	public partial class CardEditor : DialogPage
	{
		internal DataTemplate EmailTemplate => CreateTextTemplate();

		internal DataTemplate WebsiteTemplate => CreateTextTemplate();

		internal DataTemplate ContactTemplate => new DataTemplate(() => new ContactView());

		internal DataTemplate NoteTaskTemplate => new DataTemplate(() => new NoteTaskView
		{
			ShowCardInformation = false
		});

		internal DataTemplate GroupSelectionTemplate => new DataTemplate(() =>
		{
			var checkBox = new CheckBox();
			// Two-way, so ticking the box writes back to the item's IsSelected.
			checkBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);

			var label = new Label
			{
				FontSize = (double)FindResource("RegularFont")
			};
			label.SetBinding(Label.TextProperty, "Group.GroupName");

			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { checkBox, label }
			};
		});

		private DataTemplate CreateTextTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					TextColor = (Color)FindResource("Blue"),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				// The dot path binds the label to the item itself, not to one of its properties.
				label.SetBinding(Label.TextProperty, ".");
				label.Behaviors.Add(new TapBehavior());
				return label;
			});
		}
	}
}
