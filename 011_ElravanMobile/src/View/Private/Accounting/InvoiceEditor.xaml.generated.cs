/*
 * Builds in code the views for one invoice line item: a read-only grid and an edit grid, stacked
 * in one layout. The read-only grid binds IsVisible to IsEditing through the NotBoolConverter
 * resource, while the edit grid binds IsEditing directly. Most bindings resolve against the row's
 * line item. The edit and delete taps instead reach the page's BindingContext through the element
 * named InvoiceEditorPage and pass the item itself. The description entry also sends its events to
 * handlers on root, so root must be set before LoadDataTemplate runs.
 */
using Xamarin.Forms;
using DorvaLix.Xamarin.Forms.Behaviors;
using DorvaLix.Xamarin.Forms.UI;

namespace Elravan.Mobile.View.Private.Accounting {
	public partial class InvoiceEditor : DialogPage {
		private sealed partial class LineItemTemplate {
			/// <summary>The page whose handlers and named scope the row uses.</summary>
			internal InvoiceEditor root;

			//DataTemplate
			internal object LoadDataTemplate () {
				// Returned as the template's root view; both grids are added to it, and their
				// IsVisible bindings decide which one is shown.
				var layout = new StackLayout { Spacing = 0d };

				var lineItemGrid = new Grid { ColumnSpacing = 0d, RowSpacing = 0d };
				lineItemGrid.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsEditing", converter: (IValueConverter)GetResource ("NotBoolConverter")));
				lineItemGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				lineItemGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				// The third row, 5 units high, holds only the separator. The columns are 35 for
				// the edit icon, star for the description, 80 for the total and 35 for the delete
				// icon.
				lineItemGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (5) });
				lineItemGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (35) });
				lineItemGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1.0, GridUnitType.Star) });
				lineItemGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (80) });
				lineItemGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (35) });

				var editIcon = new FontAwesomeLabel {
					Text = "\uF044",
					FontSize = (double)GetResource ("MediumFont"),
					TextColor = (Color)GetResource ("Blue"),
				};
				Grid.SetRow (editIcon, 0);
				Grid.SetColumn (editIcon, 0);
				var editTap = new TapBehavior ();
				// The binding source is the named page element, so the path looks up the command
				// on the page's view model rather than on the line item.
				editTap.SetBinding (TapBehavior.CommandProperty, new Binding ("BindingContext.EditLineItemCommand", source: root.FindByName ("InvoiceEditorPage")));
				// Path "." passes the row's line item as the command parameter, telling the
				// command which row was tapped.
				editTap.SetBinding (TapBehavior.CommandParameterProperty, new Binding ("."));
				editIcon.Behaviors.Add (editTap);
				lineItemGrid.Children.Add (editIcon);

				var descriptionLabel = new Label ();
				Grid.SetRow (descriptionLabel, 0);
				Grid.SetColumn (descriptionLabel, 1);
				descriptionLabel.SetBinding (Label.TextProperty, new Binding ("Description"));
				lineItemGrid.Children.Add (descriptionLabel);

				var totalLabel = new Label ();
				Grid.SetRow (totalLabel, 0);
				Grid.SetColumn (totalLabel, 2);
				// C2 formats Total as currency with two decimals in the current culture, e.g. 12.5
				// shows as $12.50 under en-US.
				totalLabel.SetBinding (Label.TextProperty, new Binding ("Total", stringFormat: "{0:C2}"));
				totalLabel.HorizontalTextAlignment = TextAlignment.End;
				lineItemGrid.Children.Add (totalLabel);

				var quantityLabel = new Label ();
				Grid.SetRow (quantityLabel, 1);
				Grid.SetColumn (quantityLabel, 1);
				// Spans the description and total columns, so the right-aligned quantity text
				// lines up under the total.
				Grid.SetColumnSpan (quantityLabel, 2);
				quantityLabel.SetBinding (Label.TextProperty, new Binding ("QuantityAmount"));
				quantityLabel.FontSize = (double)GetResource ("MicroFont");
				quantityLabel.TextColor = (Color)GetResource ("LightTextColor");
				quantityLabel.HorizontalTextAlignment = TextAlignment.End;
				lineItemGrid.Children.Add (quantityLabel);

				var deleteIcon = new FontAwesomeLabel {
					Text = "\uF057",
					FontSize = (double)GetResource ("MediumFont"),
					TextColor = (Color)GetResource ("Red"),
					HorizontalTextAlignment = TextAlignment.End,
				};
				Grid.SetRow (deleteIcon, 0);
				Grid.SetColumn (deleteIcon, 3);
				var deleteTap = new TapBehavior ();
				deleteTap.SetBinding (TapBehavior.CommandProperty, new Binding ("BindingContext.DeleteLineItemCommand", source: root.FindByName ("InvoiceEditorPage")));
				deleteTap.SetBinding (TapBehavior.CommandParameterProperty, new Binding ("."));
				deleteIcon.Behaviors.Add (deleteTap);
				lineItemGrid.Children.Add (deleteIcon);

				var separator = new BoxView {
					HeightRequest = 1d,
					Margin = new Thickness (0d, 2d),
					BackgroundColor = (Color)GetResource ("LightBackgroundColor"),
				};
				Grid.SetRow (separator, 2);
				Grid.SetColumn (separator, 0);
				// Spans all four columns so the line runs under the whole row.
				Grid.SetColumnSpan (separator, 4);
				lineItemGrid.Children.Add (separator);

				layout.Children.Add (lineItemGrid);

				var editGrid = new Grid ();
				editGrid.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsEditing"));
				editGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1.0, GridUnitType.Star) });
				editGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				editGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				editGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				editGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

				var descriptionField = new EntryField ();
				Grid.SetRow (descriptionField, 0);
				Grid.SetColumn (descriptionField, 0);
				// EntryField is pointed at a property by name through DataPropertyNameProperty
				// instead of a SetBinding call; this one edits Description.
				descriptionField.SetValue (EntryField.DataPropertyNameProperty, "Description");
				// Each template instance subscribes the page's handlers to its own field, so every
				// realized row adds its own pair of subscriptions on root.
				descriptionField.ItemsNeeded += root.ProductDescription_OnItemsNeeded;
				descriptionField.ValueChanged += root.ProductDescription_OnValueChanged;
				editGrid.Children.Add (descriptionField);

				var quantityField = new EntryField ();
				Grid.SetRow (quantityField, 0);
				Grid.SetColumn (quantityField, 1);
				quantityField.SetValue (EntryField.DataPropertyNameProperty, "Quantity");
				editGrid.Children.Add (quantityField);

				var amountField = new EntryField ();
				Grid.SetRow (amountField, 0);
				Grid.SetColumn (amountField, 2);
				amountField.SetValue (EntryField.DataPropertyNameProperty, "Amount");
				editGrid.Children.Add (amountField);

				var buttons = new StackLayout {
					Margin = new Thickness (0d, 3d, 0d, 0d),
					Spacing = 25d,
					Orientation = StackOrientation.Horizontal,
				};
				Grid.SetRow (buttons, 1);
				Grid.SetColumn (buttons, 0);
				Grid.SetColumnSpan (buttons, 3);

				var saveButton = new Button {
					Style = (Style)GetResource ("ButtonGreen"),
					Text = "Save Changes",
				};
				// SaveCommand and CancelCommand resolve against the line item itself, unlike the
				// edit and delete commands, which go through the page.
				saveButton.SetBinding (Button.CommandProperty, new Binding ("SaveCommand"));
				buttons.Children.Add (saveButton);

				var discardButton = new Button {
					Style = (Style)GetResource ("ButtonYellowOutline"),
					Text = "Discard Changes",
				};
				discardButton.SetBinding (Button.CommandProperty, new Binding ("CancelCommand"));
				buttons.Children.Add (discardButton);

				editGrid.Children.Add (buttons);
				layout.Children.Add (editGrid);

				return layout;
			}

			/// <summary>
			/// Tries the page's own Resources first, skipping them when the dictionary is null or
			/// lacks the key. Otherwise it reads Application.Current.Resources by indexer, with no
			/// check for a miss. Callers cast the result directly, so the stored value must have
			/// the expected type.
			/// </summary>
			private object GetResource (string key) {
				object value;
				if (root.Resources != null && root.Resources.TryGetValue (key, out value))
					return value;
				return Application.Current.Resources[key];
			}
		}
	}
}
