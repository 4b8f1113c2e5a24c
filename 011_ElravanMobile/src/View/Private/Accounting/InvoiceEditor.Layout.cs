/*
 * Builds the invoice editor form in code as a TableView of titled sections: entry cells bound by
 * property name, two list sections for line items and payments, and buttons bound to commands on
 * the inherited binding context. InitializeComponent registers the page under its XAML name,
 * merges the shared Forms styles, adds the sections in display order and sets the table as the
 * dialog content. List sections draw their bound collections through BindableLayout, with an add
 * link and totals below. Style and size lookups go through GetStaticResource, which needs
 * Resources set first.
 */
using System.Collections.Generic;
using DorvaLix.Xamarin.Forms.Behaviors;
using DorvaLix.Xamarin.Forms.UI;
using Elravan.Mobile.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Accounting
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoiceEditor : DialogPage
	{
		/// <summary>The page under its XAML name, which the row templates bind through.</summary>
		private InvoiceEditor InvoiceEditorPage;

		/// <summary>
		/// The page name is registered before the row templates are built, so their bindings
		/// through that name can resolve it. Resources is replaced before any GetStaticResource
		/// call, so the merged styles are searched.
		/// </summary>
		private void InitializeComponent()
		{
			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("InvoiceEditorPage", this);
			if (StyleId == null)
			{
				StyleId = "InvoiceEditorPage";
			}
			InvoiceEditorPage = this;

			Resources = new ResourceDictionary();
			Resources.MergedDictionaries.Add(new Elravan.Mobile.Styles.Forms());

			var tableView = new TableView
			{
				Margin = (Thickness)GetStaticResource("PagePadding"),
				Intent = TableIntent.Form,
				HasUnevenRows = true
			};
			tableView.Effects.Add(new TableViewNoLines());

			var billToSection = new TableSection { Title = "Bill To" };
			billToSection.Add(CreateEntryCell("CompanyName"));
			billToSection.Add(CreateEntryCell("Address1"));
			billToSection.Add(CreateEntryCell("Address2"));
			billToSection.Add(CreateEntryCell("CityName"));
			billToSection.Add(CreateEntryCell("StateName"));
			billToSection.Add(CreateEntryCell("CountryName"));
			billToSection.Add(CreateEntryCell("PostalCode"));

			var copyButton = new Button
			{
				Style = (Style)GetStaticResource("ButtonRedOutline"),
				Text = "Copy from RB App address to 'Bill To'",
				HorizontalOptions = LayoutOptions.Start
			};
			copyButton.SetBinding(Button.CommandProperty, "CopyFromListingCommand");
			Grid.SetColumn(copyButton, 1);

			var copyGrid = new Grid { StyleClass = new List<string> { "EntryCellWrapper" } };
			copyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			copyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			copyGrid.Children.Add(new Label { StyleClass = new List<string> { "EntryCellLabel" } });
			copyGrid.Children.Add(copyButton);
			billToSection.Add(new ViewCell { View = copyGrid });
			tableView.Root.Add(billToSection);

			var detailsSection = new TableSection { Title = "Details" };
			detailsSection.Add(CreateEntryCell("InvoiceType"));
			detailsSection.Add(CreateEntryCell("InvoiceDate"));
			detailsSection.Add(CreateEntryCell("InvoiceNumber"));
			detailsSection.Add(CreateEntryCell("Terms"));
			detailsSection.Add(CreateEntryCell("PoNumber"));
			tableView.Root.Add(detailsSection);

			var contactSection = new TableSection { Title = "Attention (Contact)" };
			contactSection.Add(CreateEntryCell("ContactName"));
			contactSection.Add(CreateEntryCell("Phone"));
			contactSection.Add(CreateEntryCell("ContactEmail"));
			tableView.Root.Add(contactSection);

			tableView.Root.Add(CreateListSection("Line Items", "LineItems", new DataTemplate(LoadLineItemTemplate), "(add line item)", "AddLineItemCommand"));
			tableView.Root.Add(CreateListSection("Payments", "PaymentList", new DataTemplate(LoadPaymentTemplate), "(add payment)", "AddPaymentCommand"));

			var otherSection = new TableSection { Title = "Other" };
			otherSection.Add(CreateEntryCell("Message"));
			otherSection.Add(CreateEntryCell("TermsAndConditions"));
			var printButton = new Button { Style = (Style)GetStaticResource("ButtonRedOutline"), Text = "Print", HorizontalOptions = LayoutOptions.Start };
			printButton.SetBinding(Button.CommandProperty, "PrintCommand");
			otherSection.Add(new ViewCell { View = printButton });
			tableView.Root.Add(otherSection);

			SetValue(DialogPage.DialogContentProperty, tableView);
		}

		/// <summary>The line-item row template (InvoiceEditor.xaml.generated.cs).</summary>
		private object LoadLineItemTemplate() => new LineItemTemplate { root = this }.LoadDataTemplate();

		/// <summary>The payment row template (InvoiceEditorPayment.xaml).</summary>
		private object LoadPaymentTemplate() => new InvoiceEditorPayment();

		private static EntryCellDataAnnotation CreateEntryCell(string dataPropertyName)
		{
			var cell = new EntryCellDataAnnotation();
			cell.SetValue(EntryCellDataAnnotation.DataPropertyNameProperty, dataPropertyName);
			return cell;
		}

		/// <summary>
		/// Produces one ViewCell holding a two-column grid. The left label shows only while IsWide
		/// is true. The star column holds the bound rows followed by the add link and totals. Both
		/// paths resolve against the inherited binding context.
		/// </summary>
		private TableSection CreateListSection(string title, string itemsSourcePath, DataTemplate itemTemplate, string addText, string addCommandPath)
		{
			var wideLabel = new Label { StyleClass = new List<string> { "EntryCellLabel" } };
			wideLabel.SetBinding(VisualElement.IsVisibleProperty, "IsWide");

			var items = new StackLayout();
			items.SetBinding(BindableLayout.ItemsSourceProperty, itemsSourcePath);
			BindableLayout.SetItemTemplate(items, itemTemplate);

			// UWP gets 7 units of right padding; other platforms get none.
			var content = new StackLayout
			{
				Spacing = 0,
				Padding = Device.RuntimePlatform == Device.UWP ? new Thickness(0, 0, 7, 0) : new Thickness()
			};
			Grid.SetColumn(content, 1);
			content.Children.Add(items);
			content.Children.Add(CreateTotalsGrid(addText, addCommandPath));

			var wrapper = new Grid { StyleClass = new List<string> { "EntryCellWrapper" } };
			wrapper.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			wrapper.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			wrapper.Children.Add(wideLabel);
			wrapper.Children.Add(content);

			var section = new TableSection { Title = title };
			section.Add(new ViewCell { View = wrapper });
			return section;
		}

		private Grid CreateTotalsGrid(string addText, string addCommandPath)
		{
			var grid = new Grid { Margin = new Thickness(0, 5, 0, 0) };
			// The columns are 35 for the icon, star for the add text and captions, 100 for
			// amounts, and an empty trailing 35. Row 0 holds the add controls and rows 1 to 3 the
			// totals.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var addIcon = new FontAwesomeLabel
			{
				Text = "\uF055",
				TextColor = (Color)GetStaticResource("Green"),
				FontSize = (double)GetStaticResource("MediumFont")
			};
			// The icon and the text each carry a tap behaviour bound to the same command, so
			// tapping either one runs it.
			addIcon.Behaviors.Add(CreateTapBehavior(addCommandPath));
			grid.Children.Add(addIcon);

			var addLabel = new Label
			{
				Text = addText,
				TextColor = (Color)GetStaticResource("Green")
			};
			addLabel.Behaviors.Add(CreateTapBehavior(addCommandPath));
			grid.Children.Add(addLabel, 1, 0);

			AddTotalRow(grid, 1, "Total", "Total");
			AddTotalRow(grid, 2, "Payments", "Payments");
			AddTotalRow(grid, 3, "Balance Due", "BalanceDue");
			return grid;
		}

		private static void AddTotalRow(Grid grid, int row, string caption, string amountPath)
		{
			grid.Children.Add(new Label { Text = caption, FontAttributes = FontAttributes.Bold }, 1, row);

			var amount = new Label
			{
				HorizontalTextAlignment = TextAlignment.End,
				FontAttributes = FontAttributes.Bold
			};
			// Amounts are shown as currency with two decimals, so 1234.5 displays as $1,234.50
			// under an en-US culture.
			amount.SetBinding(Label.TextProperty, amountPath, stringFormat: "{0:C2}");
			grid.Children.Add(amount, 2, row);
		}

		private static TapBehavior CreateTapBehavior(string commandPath)
		{
			var tap = new TapBehavior();
			tap.SetBinding(TapBehavior.CommandProperty, commandPath);
			return tap;
		}

		/// <summary>
		/// The page dictionary is checked first, including its merged dictionaries. Otherwise the
		/// application's resources are used, and that indexer throws KeyNotFoundException if the
		/// key is in neither.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
