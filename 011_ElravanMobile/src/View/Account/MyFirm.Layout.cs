/*
 * Builds the account page's firm view in code: a title, an error label, an access message, a
 * bindable stack of user rows and an add-user button, all inside a scroll view. Each user row is
 * produced by a fresh UserRowTemplate, which gets the page as root and as its only resource
 * parent. Row controls bind to their own item (IsSelected, User). Page-wide flags such as CanEdit
 * are read through the page's BindingContext. Taps in a row go to handlers on the page, and
 * resources are looked up on the page before the application dictionary.
 */
using DorvaLix.Xamarin.Forms.Behaviors;
using DorvaLix.Xamarin.Forms.UI;
using Elravan.Mobile.View.Private.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Elravan.Mobile.View.Account
{
	public partial class MyFirm
	{
		/// <summary>
		/// The firm's users, each row built by the template below, over the access message and
		/// the add-user action.
		/// </summary>
		private void InitializeComponent()
		{
			Title = "My Firm";

			var message = new Label { TextColor = (Color)Application.Current.Resources["DarkRed"] };
			message.SetBinding(Label.TextProperty, "GrantAccessToVolumeMessage");
			message.SetBinding(VisualElement.IsVisibleProperty, "HasAccessToCurrentVolume", converter: (IValueConverter)Application.Current.Resources["NotBoolConverter"]);

			var error = new Label { Style = (Style)Application.Current.Resources["ErrorMessage"] };
			error.SetBinding(Label.TextProperty, "ErrorMessage");
			error.SetBinding(VisualElement.IsVisibleProperty, "ErrorMessage", converter: (IValueConverter)Application.Current.Resources["NotIsStringEmptyConverter"]);

			var users = new StackLayout { Spacing = 0 };
			users.SetBinding(BindableLayout.ItemsSourceProperty, "VolumeModel.Items");
			BindableLayout.SetItemTemplate(users, new DataTemplate(() =>
				new UserRowTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate()));

			var addUser = new Button { Text = "Add User", Style = (Style)Application.Current.Resources["ButtonGreenOutline"] };
			addUser.SetBinding(Button.CommandProperty, "AddUserCommand");
			addUser.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");

			Content = new ScrollView
			{
				Content = new StackLayout
				{
					Padding = (Thickness)Application.Current.Resources["PagePadding"],
					Children = { error, message, users, addUser }
				}
			};
		}

		private sealed partial class UserRowTemplate
		{
			/// <summary>The page whose handlers and binding context the row uses.</summary>
			internal MyFirm root;

			/// <summary>The elements whose resources are searched before the application's.</summary>
			internal object[] parentValues;

			/// <summary>
			/// Returns a new grid on each call, with a 60-wide selection column, a star details
			/// column and a 40-wide action column. Its rows are an auto-height content row, a
			/// 3-unit gap, a 1-unit separator row and another 3-unit gap. Both root and
			/// parentValues must be set before this is called.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var grid = new Grid
				{
					ColumnSpacing = 0,
					RowSpacing = 0
				};
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });

				// The action button is created first so it can be registered under "ActionButtons"
				// in a name scope owned by this row's grid. Because every row gets its own scope,
				// the same name can repeat across rows.
				var actionButtons = new ActionButton();
				var nameScope = new NameScope();
				NameScope.SetNameScope(grid, nameScope);
				((INameScope)nameScope).RegisterName("ActionButtons", actionButtons);
				// StyleId is filled with the registered name only when nothing else has set it.
				if (actionButtons.StyleId == null)
					actionButtons.StyleId = "ActionButtons";

				// Selection column
				var selectionGrid = new Grid();
				// The selection cell stacks the indicator and the switch in one place. The
				// indicator's visibility goes through NotBoolConverter on CanEdit, while the
				// switch binds CanEdit directly.
				Grid.SetRow(selectionGrid, 0);
				Grid.SetColumn(selectionGrid, 0);

				var selectedIndicator = new StackLayout
				{
					Spacing = 0,
					HorizontalOptions = LayoutOptions.Center
				};
				Grid.SetRow(selectedIndicator, 0);
				Grid.SetColumn(selectedIndicator, 0);
				// Source is the page and the path goes through its BindingContext, because this
				// row's own binding context is the user item, which carries no CanEdit.
				selectedIndicator.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.CanEdit", converter: (IValueConverter)GetResource("NotBoolConverter"), source: root));

				var checkLabel = new FontAwesomeLabel
				{
					Text = "\uF00C",
					TextColor = (Color)GetResource("Green"),
					Padding = new Thickness(0, 3, 0, 0)
				};
				// With no source given, this binds to the row's item.
				checkLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
				selectedIndicator.Children.Add(checkLabel);
				selectionGrid.Children.Add(selectedIndicator);

				var selectedSwitch = new Switch
				{
					OnColor = (Color)GetResource("Green"),
					HorizontalOptions = LayoutOptions.Center,
					Margin = Device.RuntimePlatform == Device.UWP ? new Thickness(4, 4, 0, 0) : new Thickness(4, 0, 0, 0)
				};
				Grid.SetRow(selectedSwitch, 0);
				Grid.SetColumn(selectedSwitch, 0);
				selectedSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanEdit", source: root));
				// IsToggled binds two-way by default, so flipping the switch writes back to the
				// item's IsSelected.
				selectedSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected"));
				selectionGrid.Children.Add(selectedSwitch);
				grid.Children.Add(selectionGrid);

				// User details column
				var details = new StackLayout
				{
					Spacing = 0,
					Padding = new Thickness(5)
				};
				Grid.SetRow(details, 0);
				Grid.SetColumn(details, 1);
				// Tapping the details calls the same page handler that the action button uses
				// further down.
				var detailsTap = new TapBehavior();
				detailsTap.Tapped += root.TapBehavior_OnTapped;
				details.Behaviors.Add(detailsTap);

				var nameLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				// The name is built from the whole User object by the converter, while email and
				// phone bind to single properties.
				nameLabel.SetBinding(Label.TextProperty,
					new Binding("User", converter: (IValueConverter)GetResource("UserFullNameConverter")));
				details.Children.Add(nameLabel);

				var emailLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
				emailLabel.SetBinding(Label.TextProperty, new Binding("User.Email"));
				details.Children.Add(emailLabel);

				var phoneLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
				phoneLabel.SetBinding(Label.TextProperty, new Binding("User.WorkPhone"));
				// When WorkPhone is empty, the phone label is hidden, so it takes no space in the
				// details stack.
				phoneLabel.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("User.WorkPhone", converter: (IValueConverter)GetResource("NotIsStringEmptyConverter")));
				details.Children.Add(phoneLabel);
				grid.Children.Add(details);

				// Action menu column
				Grid.SetRow(actionButtons, 0);
				Grid.SetColumn(actionButtons, 2);
				actionButtons.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanEdit", source: root));

				// The 1-unit spacing over the light background shows as a thin line between the
				// edit and delete items, which have their own background.
				var buttonContent = new StackLayout
				{
					Spacing = 1,
					BackgroundColor = (Color)GetResource("LightBackgroundColor")
				};

				var editItem = new StackLayout
				{
					Padding = new Thickness(7),
					BackgroundColor = (Color)GetResource("BackgroundColor")
				};
				var editTap = new TapBehavior();
				editTap.Tapped += root.EditUser_Tapped;
				editItem.Behaviors.Add(editTap);
				var editLabel = new Label
				{
					LineBreakMode = LineBreakMode.TailTruncation,
					FormattedText = new FormattedString
					{
						Spans =
						{
							new Span { Text = "\uF044", FontFamily = "FontAwesome Solid" },
							new Span { Text = " " },
							new Span { Text = "Edit User" }
						}
					}
				};
				editItem.Children.Add(editLabel);
				buttonContent.Children.Add(editItem);

				var deleteItem = new StackLayout
				{
					Padding = new Thickness(7),
					BackgroundColor = (Color)GetResource("BackgroundColor")
				};
				var deleteTap = new TapBehavior();
				deleteTap.Tapped += root.DeleteUser_Tapped;
				deleteItem.Behaviors.Add(deleteTap);
				var deleteLabel = new Label
				{
					LineBreakMode = LineBreakMode.TailTruncation,
					TextColor = (Color)GetResource("Red"),
					FormattedText = new FormattedString
					{
						Spans =
						{
							new Span { Text = "\uF057", FontFamily = "FontAwesome Solid" },
							new Span { Text = " " },
							new Span { Text = "Delete User" }
						}
					}
				};
				deleteItem.Children.Add(deleteLabel);
				buttonContent.Children.Add(deleteItem);

				// The edit and delete items become the action button's content through its
				// ButtonContentProperty.
				actionButtons.SetValue(ActionButton.ButtonContentProperty, buttonContent);
				var actionTap = new TapBehavior();
				actionTap.Tapped += root.TapBehavior_OnTapped;
				actionButtons.Behaviors.Add(actionTap);
				grid.Children.Add(actionButtons);

				// Separator
				var separator = new BoxView
				{
					HeightRequest = 1,
					BackgroundColor = (Color)GetResource("LightBackgroundColor")
				};
				// The separator sits in the 1-unit row and spans all three columns, with the
				// 3-unit rows as gaps above and below it.
				Grid.SetRow(separator, 2);
				Grid.SetColumn(separator, 0);
				Grid.SetColumnSpan(separator, 3);
				grid.Children.Add(separator);

				return grid;
			}

			/// <summary>
			/// Checks each VisualElement in parentValues in order, and the first dictionary holding
			/// the key wins. Entries that are not VisualElements are skipped, and parentValues must
			/// not be null. For example, with parentValues holding only the page, a "Green" defined
			/// on the page is used instead of the application's. When no parent has the key, it is
			/// read from the application dictionary.
			/// </summary>
			private object GetResource(string key)
			{
				foreach (var parent in parentValues)
				{
					var element = parent as VisualElement;
					if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}

				return Application.Current.Resources[key];
			}
		}
	}
}
