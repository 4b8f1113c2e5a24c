/*
 * Tests the Xamarin.Forms controls, converters and behaviours through the Phone and Screen
 * helpers. The constructor initialises the phone. Show puts a view on the main page and pumps
 * pending UI work, and Screen types into, taps and reads what is displayed. Signup carries the
 * annotations from which EntryField builds an entry, picker, date entry, checkbox or autocomplete,
 * and the tests check that input made through those controls reaches the model as typed values.
 * Other tests cover validation messages, value converters, a StackLayout that follows collection
 * changes, HTML rendering, tap commands and message dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Xamarin.Forms.Behaviors;
using DorvaLix.Xamarin.Forms.Converters;
using DorvaLix.Xamarin.Forms.Model;
using DorvaLix.Xamarin.Forms.UI;
using FormsPlatform;
using Xamarin.Forms;
using Xunit;

namespace Elravan.Tests.Forms
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, and these share the one application and
    /// its screen.
    /// </summary>
    [Collection("Phone")]
    public class FormsTests
    {
        public enum Plan { NotSet, Basic, Premium }

        public class Town { public string Title { get; set; } }

        public class Signup
        {
            [Required, Display(Name = "Name", Prompt = "Your name")] public string Name { get; set; }
            /// <summary>
            /// The picker built from Plan includes NotSet at index 0, so index 2 selects Premium.
            /// </summary>
            [EnumList(typeof(Plan))] public Plan Plan { get; set; }
            [Picker(true, nameof(Town.Title), nameof(Town.Title))] public Town Home { get; set; }
            [DataType(DataType.Date), Display(Prompt = "Born")] public DateTimeOffset? Born { get; set; }
            [Checkbox, Display(Name = "Agree")] public bool Agree { get; set; }
            /// <summary>
            /// Typing filters ItemsSource by Title. The chosen title is written to the property as
            /// a string, while ValueChanged carries the item itself.
            /// </summary>
            [AutoComplete(false, nameof(Town.Title), null, false, false), Display(Prompt = "Town")] public string Near { get; set; }
        }

        /// <summary>
        /// xUnit constructs the class for each test, so the phone is initialised before every test.
        /// </summary>
        public FormsTests() => Phone.Init();

        static T Show<T>(T view) where T : View
        {
            // Setting the view as the main page's content lets the Screen helpers find it after
            // the pump.
            new Application { MainPage = new ContentPage { Content = view } };
            Phone.Pump();
            return view;
        }

        [Fact]
        public void EntryFieldBuildsItsControlFromTheAnnotationsAndWritesTypedValuesBack()
        {
            // The invariant culture fixes the date format, so eight typed digits read as month,
            // day and year.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var towns = new List<Town> { new Town { Title = "Springfield" }, new Town { Title = "Shelbyville" }, new Town { Title = "Ogdenville" } };
            var model = new Signup();
            // One EntryField per Signup property. Each builds its control from that property's
            // annotations, and all share the towns as ItemsSource.
            var fields = new[] { "Name", "Plan", "Home", "Born", "Agree", "Near" }
                .Select(n => new EntryField { DataPropertyName = n, ItemsSource = towns }).ToList();
            var form = new StackLayout { BindingContext = model };
            fields.ForEach(form.Children.Add);
            Show(form);
            object chosen = null;
            fields[5].ValueChanged += (s, e) => chosen = e.Value;

            // The entry is found by the prompt text from its Display attribute.
            Assert.True(Screen.Type("Your name", "Ann"));
            ((Picker)fields[1].InputControl).SelectedIndex = 2;
            ((Picker)fields[2].InputControl).SelectedIndex = 2;
            // The date entry holds an Entry. Completed reformats the raw digits and parses them
            // into Born.
            var date = ((DateEntry)fields[3].InputControl).Children.OfType<Entry>().Single();
            date.Text = "03152024";
            date.SendCompleted();
            ((StackLayout)fields[4].InputControl).Children.OfType<CheckBox>().Single().IsChecked = true;
            // After a partial name is typed, only the matching town is shown, and tapping it
            // selects it.
            Assert.True(Screen.Type("Town", "spr"));
            Assert.DoesNotContain("Shelbyville", Screen.Text());
            Assert.True(Screen.Tap("Springfield"));

            Assert.Equal("03/15/2024", date.Text);
            // Plan index 2 gives Premium, and Home index 2 gives the third town. The autocomplete
            // wrote the title string to Near, while ValueChanged reported the town object.
            Assert.Equal(("Ann", Plan.Premium, towns[2], new DateTime(2024, 3, 15), true, "Springfield", towns[0]),
                (model.Name, model.Plan, model.Home, model.Born?.Date, model.Agree, model.Near, chosen));
        }

        [Fact]
        public void EntryFieldShowsTheValidationMessageOfAnEmptyRequiredValue()
        {
            // The control exists once DataPropertyName and BindingContext are set, so no Show is
            // needed. Completed on the empty required value runs validation.
            var field = new EntryField { DataPropertyName = "Name", BindingContext = new Signup() };
            ((Entry)field.InputControl).SendCompleted();

            Assert.False(field.IsValid);
            Assert.True(field.ValidationLabel.IsVisible);
            // The message names the field by its Display name.
            Assert.Contains("Name", field.ValidationLabel.Text);
            // A dotted path through a null object gives no control bound to that object.
            Assert.Null(new EntryField { DataPropertyName = "Home.Title", BindingContext = new Signup() }.InputControl);
        }

        [Fact]
        public void ConvertersTheAppUsesGiveTheirTruthValues()
        {
            // Local helper that runs a converter to bool with no parameter.
            bool Convert(IValueConverter c, object value) => (bool)c.Convert(value, typeof(bool), null, CultureInfo.InvariantCulture);

            // The null converters test only for null, so an empty array counts as not null.
            Assert.Equal(new[] { true, false }, new[] { Convert(new NullToBoolConverter(), null), Convert(new NullToBoolConverter(), new byte[0]) });
            Assert.Equal(new[] { false, true }, new[] { Convert(new NotNullToBoolConverter(), null), Convert(new NotNullToBoolConverter(), new byte[0]) });
            // Null and empty strings both count as empty, and only real text gives true.
            Assert.Equal(new[] { false, false, true }, new[] { null, "", "Failed" }.Select(v => Convert(new NotIsStringEmptyConverter(), v)));
            // NotBool reads the string "False" as false before inverting it.
            Assert.Equal(new[] { false, true }, new object[] { true, "False" }.Select(v => Convert(new NotBoolConverter(), v)));
            Assert.Equal(new[] { true, false }, new[] { new int[0], new[] { 1 } }.Select(v => Convert(new CollectionIsEmptyConverter(), v)));
        }

        [Fact]
        public void StackLayoutViewFollowsAddsRangesInsertsMovesReplacesAndRemoves()
        {
            // The view is built before the changes, so it starts with one label and must follow
            // each later change.
            var items = new ObservableCollectionExtended<string> { "a" };
            var view = new StackLayoutView
            {
                ItemTemplate = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, "."); return l; }),
                ItemsSource = items
            };
            string Shown() => string.Join(",", view.Children.Cast<Label>().Select(l => l.Text));

            // AddRange appends both items in one change, after the existing one.
            items.AddRange(new[] { "b", "c" });
            Assert.Equal("a,b,c", Shown());
            items.Insert(1, "x");
            Assert.Equal("a,x,b,c", Shown());
            // Moving index 0 to 3 puts the first item last. Replacing index 1 and then removing
            // index 0 leaves y, c, a.
            items.Move(0, 3);
            Assert.Equal("x,b,c,a", Shown());
            items[1] = "y";
            items.RemoveAt(0);
            Assert.Equal("y,c,a", Shown());

            // When the template gives a ViewCell its View is shown, and tapping it sets
            // SelectedItem to the bound item.
            var cells = Show(new StackLayoutView
            {
                ItemTemplate = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, "."); return new ViewCell { View = l }; }),
                ItemsSource = new[] { "Pick me" }
            });
            Assert.True(Screen.Tap("Pick me"));
            Assert.Equal("Pick me", cells.SelectedItem);
        }

        [Fact]
        public void HtmlTextViewTurnsHtmlIntoFormattedLabels()
        {
            var view = new HtmlTextView { Html = "<p>Call <b>now</b> or <a href=\"http://example.test/\">write</a></p><ul><li>First</li></ul>" };

            // The paragraph becomes one Label whose spans keep the bold run and give the link a
            // tap gesture. The list item becomes a row of a bullet label and a text label.
            var paragraph = (Label)view.Children[0];
            Assert.Equal("Call now or write", paragraph.FormattedText.ToString());
            Assert.Equal(FontAttributes.Bold, paragraph.FormattedText.Spans.Single(s => s.Text == "now").FontAttributes);
            Assert.Single(paragraph.FormattedText.Spans.Single(s => s.Text == "write").GestureRecognizers);
            var item = (StackLayout)view.Children[1];
            Assert.Equal(new[] { "●", "First" }, item.Children.Cast<Label>().Select(l => l.Text));

            // A style without a color keeps TextColor, and a relative image source is joined onto BaseUrl.
            var styled = new HtmlTextView { TextColor = Color.Red, BaseUrl = "http://example.test/", Html = "<p style=\"font-weight:bold\">Plain</p><img src=\"logo.png\">" };
            Assert.Equal(Color.Red, ((Label)styled.Children[0]).TextColor);
            Assert.Equal(new Uri("http://example.test/logo.png"), ((UriImageSource)((Image)styled.Children[1]).Source).Uri);
        }

        [Fact]
        public void TapBehaviorSetOnAViewRunsItsCommandAndHonoursTheTapCount()
        {
            object ran = null;
            var icon = Show(new Label { Text = "Edit" });
            // The attached properties work on a view that has no TapBehavior added. Tapping runs
            // the command with the set parameter.
            TapBehavior.SetCommand(icon, new Command<int>(n => ran = n));
            TapBehavior.SetCommandParameter(icon, 7);
            var doubleTap = new Label();
            // A behaviour added with NumberOfTapsRequired passes that count to the gesture
            // recognizer it attaches.
            doubleTap.Behaviors.Add(new TapBehavior { NumberOfTapsRequired = 2 });

            Assert.True(Screen.Tap("Edit"));
            // The command runs after the tap returns, so the test keeps pumping until it has run.
            Assert.True(Phone.RunUntil(() => ran != null));
            Assert.Equal(7, ran);
            Assert.Equal(2, doubleTap.GestureRecognizers.OfType<TapGestureRecognizer>().Single().NumberOfTapsRequired);
        }

        [Fact]
        public void MessageDisplayLeavesOutTheStackTraceWhenAskedAndCancelGivesNull()
        {
            Show(new Label());
            var display = new MessageDisplay { ApplicationName = "Elravan" };
            Exception error;
            try { throw new InvalidOperationException("Broken"); } catch (Exception e) { error = e; }

            // The returned task is discarded, and the pump opens the dialog. With
            // includeStackTrace false, the dialog shows only the exception message.
            _ = display.DisplayError(error, includeStackTrace: false);
            Phone.Pump();
            Assert.Equal("Broken", Screen.OpenDialog.Message);
            Screen.Tap("Ok");

            // Given a cancel text, the alert offers Yes, No and that text. Choosing it completes
            // the task with null.
            var answer = display.DisplayAlert("Save changes?", cancelText: "Cancel");
            Phone.Pump();
            Assert.Equal(new[] { "Yes", "No", "Cancel" }, Screen.OpenDialog.Buttons);
            Screen.Tap("Cancel");
            Assert.True(Phone.RunUntil(() => answer.IsCompleted));
            Assert.Null(answer.Result);
        }
    }
}
