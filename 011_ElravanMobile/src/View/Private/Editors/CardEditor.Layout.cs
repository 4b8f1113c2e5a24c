/*
 * Builds the card editor's view tree in code: a scroll view holding a database-busy indicator
 * above busy-wrapped content with card details, an image, and bound lists of contacts, notes and
 * groups. Values come from bindings on the page's binding context, and resources are looked up on
 * the page first, then application-wide.
 */
using System.Collections.Generic;
using DorvaLix.Xamarin.Forms.Behaviors;
using DorvaLix.Xamarin.Forms.UI;
using Elravan.Mobile.View.Private.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Editors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardEditor : DialogPage
	{
		public CardEditor()
		{
			InitializeComponent ();
		}

		private void InitializeComponent()
		{
			NavigationPage.SetBackButtonTitle(this, "Back");
			NavigationPage.SetHasNavigationBar(this, true);
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

			var scroll = new ScrollView();
			scroll.SetBinding(VisualElement.IsVisibleProperty, "HasItem");

			var root = new Grid();
			root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var databaseIsBusy = new DatabaseIsBusy();
			Grid.SetRow(databaseIsBusy, 0);
			databaseIsBusy.SetValue(DatabaseIsBusy.DatabaseProperty, BusyDatabases.Core);
			root.Children.Add(databaseIsBusy);

			var busy = new BusyTemplate();
			Grid.SetRow(busy, 1);

			var content = new StackLayout
			{
				Spacing = 0,
				Margin = (Thickness)FindResource("PagePadding")
			};

			var header = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 10,
				Padding = new Thickness(0)
			};
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var cardName = new Label { FontSize = (double)FindResource("MediumFont") };
			Grid.SetRow(cardName, 0);
			Grid.SetColumnSpan(cardName, 2);
			cardName.SetBinding(Label.TextProperty, "Item.CardName");
			header.Children.Add(cardName);

			var details = new StackLayout { VerticalOptions = LayoutOptions.Start };
			Grid.SetRow(details, 1);
			Grid.SetColumn(details, 0);

			var errorMessage = new Label { TextColor = (Color)FindResource("DarkRed") };
			errorMessage.SetBinding(Label.TextProperty, "ErrorMessage");
			errorMessage.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("ErrorMessage", "NotIsStringEmptyConverter"));
			details.Children.Add(errorMessage);

			var address = new Label();
			address.SetBinding(Label.TextProperty, "Item.AddressFull");
			address.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.AddressFull", "NotIsStringEmptyConverter"));
			details.Children.Add(address);

			var contactGrid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 5
			};
			contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			AddBoundRow(contactGrid, "Item.MobilePhone");
			AddBoundRow(contactGrid, "Item.Fax");
			AddBoundRow(contactGrid, "HasEmail");
			AddBoundRow(contactGrid, "HasWebsite");
			AddBoundRow(contactGrid, "Item.Notes");

			var phoneIcon = CreateIcon("\uF095", 0);
			contactGrid.Children.Add(phoneIcon);

			var phone = new Label { TextColor = (Color)FindResource("Blue") };
			Grid.SetRow(phone, 0);
			Grid.SetColumn(phone, 1);
			phone.SetBinding(Label.TextProperty, "Item.Phone");
			var phoneTap = new TapBehavior();
			phoneTap.SetBinding(TapBehavior.CommandProperty, "PhoneCommand");
			phoneTap.SetBinding(TapBehavior.CommandParameterProperty, "Item.Phone");
			phone.Behaviors.Add(phoneTap);
			contactGrid.Children.Add(phone);

			var mobileIcon = CreateIcon("\uF3CD", 1);
			mobileIcon.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.MobilePhone", "NotIsStringEmptyConverter"));
			contactGrid.Children.Add(mobileIcon);

			var mobile = new Label();
			Grid.SetRow(mobile, 1);
			Grid.SetColumn(mobile, 1);
			mobile.SetBinding(Label.TextProperty, "Item.MobilePhone");
			mobile.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.MobilePhone", "NotIsStringEmptyConverter"));
			var mobileTap = new TapBehavior();
			mobileTap.SetBinding(TapBehavior.CommandProperty, "PhoneCommand");
			mobileTap.SetBinding(TapBehavior.CommandParameterProperty, "Item.MobilePhone");
			mobile.Behaviors.Add(mobileTap);
			contactGrid.Children.Add(mobile);

			var faxIcon = CreateIcon("\uF1AC", 2);
			faxIcon.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.Fax", "NotIsStringEmptyConverter"));
			contactGrid.Children.Add(faxIcon);

			var fax = new Label();
			Grid.SetRow(fax, 2);
			Grid.SetColumn(fax, 1);
			fax.SetBinding(Label.TextProperty, "Item.Fax");
			fax.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.Fax", "NotIsStringEmptyConverter"));
			contactGrid.Children.Add(fax);

			var emailIcon = CreateIcon("\uF0E0", 3);
			emailIcon.VerticalOptions = LayoutOptions.Start;
			emailIcon.SetBinding(VisualElement.IsVisibleProperty, "HasEmail");
			contactGrid.Children.Add(emailIcon);

			var emails = new StackLayoutView();
			Grid.SetRow(emails, 3);
			Grid.SetColumn(emails, 1);
			emails.SetValue(StackLayout.SpacingProperty, 0d);
			emails.SetBinding(StackLayoutView.ItemsSourceProperty, "Emails");
			emails.SetBinding(StackLayoutView.ItemTappedCommandProperty, "EmailCommand");
			emails.SetBinding(VisualElement.IsVisibleProperty, "HasEmail");
			emails.SetValue(StackLayoutView.ItemTemplateProperty, EmailTemplate);
			contactGrid.Children.Add(emails);

			var websiteIcon = CreateIcon("\uF0C1", 4);
			websiteIcon.SetBinding(VisualElement.IsVisibleProperty, "HasWebsite");
			contactGrid.Children.Add(websiteIcon);

			var websites = new StackLayoutView();
			Grid.SetRow(websites, 4);
			Grid.SetColumn(websites, 1);
			websites.SetValue(StackLayout.SpacingProperty, 0d);
			websites.SetBinding(StackLayoutView.ItemsSourceProperty, "Websites");
			websites.SetBinding(StackLayoutView.ItemTappedCommandProperty, "WebsiteCommand");
			websites.SetBinding(VisualElement.IsVisibleProperty, "HasWebsite");
			websites.SetValue(StackLayoutView.ItemTemplateProperty, WebsiteTemplate);
			contactGrid.Children.Add(websites);

			var notesIcon = CreateIcon("\uF249", 5);
			notesIcon.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.Notes", "NotIsStringEmptyConverter"));
			contactGrid.Children.Add(notesIcon);

			var notesText = new Label { LineBreakMode = LineBreakMode.WordWrap };
			Grid.SetRow(notesText, 5);
			Grid.SetColumn(notesText, 1);
			notesText.SetBinding(Label.TextProperty, "Item.Notes");
			notesText.SetBinding(VisualElement.IsVisibleProperty, ConvertedBinding("Item.Notes", "NotIsStringEmptyConverter"));
			contactGrid.Children.Add(notesText);

			details.Children.Add(contactGrid);
			header.Children.Add(details);

			var adImage = new Image
			{
				Aspect = Aspect.AspectFit,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(adImage, 1);
			Grid.SetColumn(adImage, 1);
			adImage.SetBinding(Image.SourceProperty, "AdImageSource");
			header.Children.Add(adImage);

			content.Children.Add(header);

			content.Children.Add(CreateDivider());
			content.Children.Add(new Label
			{
				Text = "Contacts",
				Style = (Style)FindResource("Heading2")
			});

			var contacts = new StackLayout
			{
				Spacing = 5,
				BackgroundColor = (Color)FindResource("LightBackgroundColor")
			};
			contacts.SetBinding(BindableLayout.ItemsSourceProperty, "Contacts");
			BindableLayout.SetItemTemplate(contacts, ContactTemplate);
			content.Children.Add(contacts);

			content.Children.Add(CreateDivider());
			content.Children.Add(new Label
			{
				Text = "Notes / Tasks",
				Style = (Style)FindResource("Heading2")
			});

			var notes = new StackLayout
			{
				Spacing = 5,
				BackgroundColor = (Color)FindResource("LightBackgroundColor")
			};
			notes.SetBinding(BindableLayout.ItemsSourceProperty, "Notes");
			BindableLayout.SetItemTemplate(notes, NoteTaskTemplate);
			content.Children.Add(notes);

			content.Children.Add(CreateDivider());
			content.Children.Add(new Label
			{
				Text = "Grouping(s)",
				StyleClass = new List<string> { "Heading2" }
			});

			var groupsPanel = new StackLayout();
			groupsPanel.SetBinding(VisualElement.IsVisibleProperty, "UserIsAgentOrHigher");
			var groups = new StackLayout { Spacing = 0 };
			groups.SetBinding(BindableLayout.ItemsSourceProperty, "Groups");
			BindableLayout.SetItemTemplate(groups, GroupSelectionTemplate);
			groupsPanel.Children.Add(groups);
			content.Children.Add(groupsPanel);

			busy.SetValue(BusyTemplate.ContentProperty, content);
			root.Children.Add(busy);
			scroll.Content = root;
			SetValue(DialogContentProperty, scroll);
		}

		private object FindResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private Binding ConvertedBinding(string path, string converterKey, object parameter = null)
		{
			return new Binding(path, converter: (IValueConverter)FindResource(converterKey), converterParameter: parameter);
		}

		private void AddBoundRow(Grid grid, string path)
		{
			var row = new RowDefinition();
			// The bound value passes through the converter with parameter "Auto". Rows are
			// appended in call order, so the five calls become rows 1–5, matching the icon row
			// indices.
			row.SetBinding(RowDefinition.HeightProperty, ConvertedBinding(path, "BoolToGridLengthConverter", "Auto"));
			grid.RowDefinitions.Add(row);
		}

		private static FontAwesomeLabel CreateIcon(string glyph, int row)
		{
			var icon = new FontAwesomeLabel
			{
				Text = glyph,
				Margin = new Thickness(0, 4, 0, 0)
			};
			Grid.SetRow(icon, row);
			Grid.SetColumn(icon, 0);
			return icon;
		}

		private BoxView CreateDivider()
		{
			return new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = (Color)FindResource("LightBackgroundColor"),
				Margin = new Thickness(0, 15, 0, 0)
			};
		}
	}
}
