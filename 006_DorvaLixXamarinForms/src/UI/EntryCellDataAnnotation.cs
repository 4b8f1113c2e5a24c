/*
 * Builds a labelled input control for one property of the cell's BindingContext and picks the
 * control type from that property's data annotations. Setting BindingContext or DataPropertyName
 * runs OnBindingContextChanged. It resolves the property, following a dotted path if needed, and
 * reads its Display, DataType and validation attributes. It then creates an Entry, Editor, picker,
 * date or time control, checkbox list, autocomplete or checkbox, and lays it out in a three-column
 * grid. The control's events copy the new value into Value and call OnValueChanged, which
 * validates it, raises ValueChanged and may run ReturnPressedCommand. _inBindingContextChanged
 * mutes that path while a control is being built.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Xamarin.Forms.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
    /// <summary>
    /// The cell's View is a Grid created once in the constructor; its children are filled only
    /// after a property has been resolved, and are replaced on every rebuild.
    /// </summary>
    public class EntryCellDataAnnotation : ViewCell
    {
        #region Bindable properties

        /// <summary>
        /// A change calls OnBindingContextChanged directly, so the control is rebuilt whether the
        /// name is set before or after the BindingContext. The default empty name builds nothing.
        /// </summary>
        public static readonly BindableProperty DataPropertyNameProperty = BindableProperty.Create(nameof(DataPropertyName), typeof(string), typeof(EntryCellDataAnnotation), "", propertyChanged: (s, o, n) => ((EntryCellDataAnnotation)s).OnBindingContextChanged());
        /// <summary>
        /// Supplies items to pickers, the checkbox list and the autocomplete. For MultiSelect and
        /// AutoComplete it is filled from the property's own value when unset, and the enum picker
        /// replaces it with its generated items.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(EntryCellDataAnnotation));
        /// <summary>
        /// Written by Validate on every check; it stays false until the first validation runs.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryCellDataAnnotation), defaultValue: false);
        /// <summary>
        /// Run after a value passes validation, but only when the originating event asks to move on
        /// (Entry or Editor Completed, picker, date and time changes) and CanExecute(null) is true.
        /// </summary>
        public static readonly BindableProperty ReturnPressedCommandProperty = BindableProperty.Create(nameof(ReturnPressedCommand), typeof(Command), typeof(EntryCellDataAnnotation));
        public static readonly BindableProperty KeyboardReturnTypeProperty = BindableProperty.Create(nameof(KeyboardReturnType), typeof(ReturnType), typeof(EntryCellDataAnnotation), ReturnType.Default);
        /// <summary>
        /// When no specific keyboard is requested, an Entry gets a keyboard created with no flags
        /// instead of Keyboard.Default.
        /// </summary>
        public static readonly BindableProperty IsPlainTextProperty = BindableProperty.Create(nameof(IsPlainText), typeof(bool), typeof(EntryCellDataAnnotation), false);

        #endregion

        /// <summary>
        /// Only the empty grid and its columns are set up here; the label and input control are
        /// added later by OnBindingContextChanged.
        /// </summary>
        public EntryCellDataAnnotation()
        {
            //create the viewcell view
            var gridView = new Grid() { StyleClass = new[] { "EntryCellWrapper" } };
            gridView.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); //label column
            gridView.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star }); //input column
            gridView.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); // icon column

            // Created now but placed in the grid only when a control is built; IsTabStop false
            // keeps focus moving past it.
            Label = new Label() { IsTabStop = false, StyleClass = new[] { "EntryCellLabel" } };

            View = gridView;
        }

        #region Properties

        public string DataPropertyName { get => (string)GetValue(DataPropertyNameProperty); set => SetValue(DataPropertyNameProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public Command ReturnPressedCommand { get => (Command)GetValue(ReturnPressedCommandProperty); set => SetValue(ReturnPressedCommandProperty, value); }
        public ReturnType KeyboardReturnType { get => (ReturnType)GetValue(KeyboardReturnTypeProperty); set => SetValue(KeyboardReturnTypeProperty, value); }
        public bool IsPlainText { get => (bool)GetValue(IsPlainTextProperty); set => SetValue(IsPlainTextProperty, value); }

        /// <summary>
        /// The object that directly owns the resolved property, which is the last object reached on
        /// a dotted path. It is the Source of every binding and the instance in the validation
        /// context.
        /// </summary>
        protected object EntryViewBindingContext { get; set; }
        /// <summary>
        /// Holds only the final property name, never the dotted path, so bindings and reflection
        /// look it up on EntryViewBindingContext.
        /// </summary>
        protected string EntryViewBindingPath { get; set; }
        public Label Label { get; }
        /// <summary>
        /// The control placed in the grid's middle column after a build.
        /// </summary>
        public View InputControl { get; protected set; }
        protected Label ValidationLabel { get; set; }

        /// <summary>
        /// The latest value taken from the control's events. It is what Validate checks and what
        /// ValueChanged reports, and for MultiSelect it is the item list itself.
        /// </summary>
        public object Value { get; protected set; }

        #endregion

        #region Build()

        /// <summary>
        /// Resolves DataPropertyName against BindingContext and reads the property's attributes. It
        /// then chooses and creates an input control and lays out the grid. It runs on every
        /// BindingContext change and every DataPropertyName change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Let base process this event first
            base.OnBindingContextChanged();

            // Need a BindingContext and DataProperty defined
            if (BindingContext == null || string.IsNullOrWhiteSpace(DataPropertyName))
            {
                // Leaving here does not touch the grid, so any control built earlier stays in
                // place.
                return;
            }

            // Control creation and initial bindings can raise change events. While this is true
            // OnValueChanged ignores them, so no validation or ValueChanged happens during a
            // build.
            _inBindingContextChanged = true;

            // Get the type of our data
            var bindingContextType = BindingContext.GetType();
            PropertyInfo prop = null;

            // Determine our entries binding context and the term we are binding against
            if (DataPropertyName.IndexOf('.') > 0)
            {
                var target = BindingContext;
                var path = DataPropertyName.Split('.');
                var depth = 0;
                foreach (var item in path)
                {
                    depth++;
                    // Set before each lookup so that, when the walk ends, it is the object that
                    // owns the last property found.
                    EntryViewBindingContext = target;
                    // Each segment is looked up among the public instance properties of the current
                    // object's type, including those inherited from a base class.
                    prop = bindingContextType.GetProperty(item, BindingFlags.Instance | BindingFlags.Public);
                    // An unknown segment leaves prop null and nothing is built.
                    if (prop == null) break;
                    target = prop.GetValue(target, null);
                    // A null intermediate value stops the walk and clears prop, so no control is
                    // built. A null value on the last segment keeps prop.
                    if (target == null)
                    {
                        // For "Address.City" with Address null, depth 1 < 2 clears prop. With City
                        // null, depth 2 equals 2, so City is kept and bound on the Address object.
                        if (depth < path.Length) prop = null;
                        break;
                    }
                    // The next segment is looked up on the runtime type of the value just read,
                    // not the property's declared type.
                    bindingContextType = target.GetType();
                }
            }
            else
            {
                EntryViewBindingContext = BindingContext;
                // Without a dot the BindingContext itself owns the property.
                prop = bindingContextType.GetProperty(DataPropertyName, BindingFlags.Instance | BindingFlags.Public);
            }
            if (prop == null) return;
            // From here on bindings use only this bare name against EntryViewBindingContext.
            EntryViewBindingPath = prop.Name;

            // Get the validation attributes
            _attrs = prop.GetCustomAttributes<ValidationAttribute>(true).ToList();

            // Check the display attribute for field name and prompt values
            var displayAttr = prop.GetCustomAttribute<DisplayAttribute>();
            // Stays null without a DisplayAttribute, and the controls then have no placeholder or
            // title.
            string prompt = null;
            if (displayAttr != null)
            {
                // Label text is only replaced when the attribute exists; otherwise it keeps
                // whatever it held before.
                Label.Text = displayAttr.GetName();
                prompt = displayAttr.GetPrompt();
            }

            // Create the appropriate control for the data type
            View inputControl = null;
            // Every DataTypeAttribute on the property is processed, and each case overwrites
            // inputControl, so with several attributes the last one processed decides the control.
            foreach (var attr in prop.GetCustomAttributes<DataTypeAttribute>(true))
            {
                switch (attr.DataType)
                {
                    // Text types share the Entry and differ only in the keyboard offered; the
                    // value stays bound as text.
                    case DataType.EmailAddress:
                        inputControl = CreateEntry(prompt, Keyboard.Email);
                        break;
                    case DataType.Password:
                        var password = CreateEntry(prompt);
                        password.IsPassword = true;
                        inputControl = password;
                        break;
                    case DataType.PhoneNumber:
                        inputControl = CreateEntry(prompt, Keyboard.Telephone);
                        break;
                    case DataType.Url:
                    case DataType.ImageUrl:
                        inputControl = CreateEntry(prompt, Keyboard.Url);
                        break;
                    // These types get a numeric keyboard, but the bound value is still the Entry's
                    // text.
                    case DataType.CreditCard:
                    case DataType.Currency:
                    case DataType.Duration:
                        inputControl = CreateEntry(prompt, Keyboard.Numeric);
                        break;
                    case DataType.Date:
                    case DataType.DateTime:
                        inputControl = CreateDatePicker(prompt);
                        break;
                    case DataType.Time:
                        // The time picker has no placeholder, so the prompt is not passed.
                        inputControl = CreateTimePicker();
                        break;
                    case DataType.MultilineText:
                        inputControl = CreateEditor();
                        break;
                    // Custom data types are matched by attribute class; a custom attribute of any
                    // other class leaves inputControl unchanged here.
                    case DataType.Custom:
                        switch (attr)
                        {
                            case EnumListAttribute enumAttr:
                                inputControl = CreatePickerForEnum(enumAttr, prompt);
                                break;
                            case PickerAttribute pickAttr:
                                inputControl = CreatePicker(prompt, pickAttr);
                                break;
                            case MultiSelectAttribute msa:
                                // Without an explicit ItemsSource, the property's value is the
                                // item list when it is an IList. Value points at that list so
                                // validation sees the whole selection.
                                if (ItemsSource == null)
                                {
                                    ItemsSource = prop.GetValue(EntryViewBindingContext) as IList;
                                }
                                Value = ItemsSource;
                                var stack = CreateMultiSelect(msa, prompt);
                                inputControl = stack;
                                break;
                            case AutoCompleteAttribute aca:
                                // Same item fallback as MultiSelect, but Value is left until a
                                // suggestion is chosen.
                                if (ItemsSource == null)
                                {
                                    ItemsSource = prop.GetValue(EntryViewBindingContext) as IList;
                                }
                                var autocomplete = CreateAutoComplete(prompt, aca);
                                inputControl = autocomplete;
                                break;
                            case CheckboxAttribute ca:
                                inputControl = CreateCheckbox(prompt, ca);
                                break;
                        }
                        break;

                    default:
                        inputControl = CreateEntry(prompt);
                        break;
                }
            }
            // Covers properties with no DataTypeAttribute and attributes that produced no control.
            if (inputControl == null)
            {
                inputControl = CreateEntry(prompt);
            }

            InputControl = inputControl;

            // Layout and wire up the event handlers
            if (View is Grid gridView)
            {
                // Clearing first makes a rebuild replace the old label and control rather than
                // stack on them.
                gridView.Children.Clear();
                gridView.Children.Add(Label, 0, 0);
                gridView.Children.Add(InputControl, 1, 0);
                // The hidden icon label is added only when the property has validation attributes;
                // Validate shows it on failure.
                if (_attrs.Count > 0)
                {
                    ValidationLabel = new FontAwesomeLabel() { IsVisible = false, Text = "\uf06a", StyleClass = new[] { "EntryCellValidationLabel" } };
                    gridView.Children.Add(ValidationLabel, 2, 0);
                }
            }

            // Re-enables OnValueChanged once the new control and its bindings are in place.
            _inBindingContextChanged = false;
        }

        #endregion

        #region Controls

        /// <summary>
        /// An explicit keyboard wins; otherwise IsPlainText picks between a flagless keyboard and
        /// the default. The Text property is bound two-way to the resolved owner, so typing writes
        /// straight to the model.
        /// </summary>
        protected virtual Entry CreateEntry(string placeholder = null, Keyboard keyboard = null)
        {
            var entry = new Entry()
            {
                Keyboard = keyboard ?? (IsPlainText ? Keyboard.Create(KeyboardFlags.None) : Keyboard.Default),
                BindingContext = EntryViewBindingContext,
                Placeholder = placeholder,
                ReturnType = KeyboardReturnType
            };
            // OnBindingContextChanged sets _attrs before creating any control, even to an empty
            // list, so the handlers are attached in that flow.
            if (_attrs != null)
            {
                entry.Completed += Entry_Completed;
                entry.Unfocused += Entry_Unfocused;
            }
            if (!string.IsNullOrWhiteSpace(EntryViewBindingPath))
            {
                // The Source is the resolved owner and the Path is the bare name, so a dotted
                // DataPropertyName works without a dotted binding path.
                entry.SetBinding(Entry.TextProperty, new Binding() { Source = entry.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            }
            return entry;
        }

        /// <summary>
        /// Works like CreateEntry, but Entry_Unfocused only reacts to Entry, so for an Editor only
        /// Completed updates Value.
        /// </summary>
        protected virtual Editor CreateEditor(Keyboard keyboard = null)
        {
            var editor = new Editor()
            {
                Keyboard = keyboard ?? Keyboard.Default,
                BindingContext = EntryViewBindingContext
            };
            if (_attrs != null)
            {
                editor.Completed += Entry_Completed;
                editor.Unfocused += Entry_Unfocused;
            }
            if (!string.IsNullOrWhiteSpace(EntryViewBindingPath))
            {
                editor.SetBinding(Editor.TextProperty, new Binding() { Source = editor.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            }
            return editor;
        }

        /// <summary>
        /// Items come from the cell's ItemsSource, and SelectedItem is bound two-way to the
        /// property. ItemTextField, when given, is the item member shown as each row's text.
        /// </summary>
        protected virtual Picker CreatePicker(string placeholder, PickerAttribute pickerAttr)
        {
            var picker = new Picker()
            {
                BindingContext = EntryViewBindingContext,
                ItemsSource = ItemsSource,
                Title = placeholder
            };
            // Without ItemTextField the picker shows each item's own string form.
            if (!string.IsNullOrWhiteSpace(pickerAttr?.ItemTextField))
            {
                picker.ItemDisplayBinding = new Binding(pickerAttr.ItemTextField);
            }

            if (_attrs != null)
            {
                // This handler converts the selection into Value and runs validation.
                picker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            }

            if (!string.IsNullOrWhiteSpace(EntryViewBindingPath))
            {
                picker.SetBinding(Picker.SelectedItemProperty, new Binding() { Source = picker.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            }
            return picker;
        }

        /// <summary>
        /// Lists the values of attr.EnumType through EnumToEnumItemConverter and shows each item's
        /// Text. NotSetText falls back to the prompt. SelectedItem is not bound, so Select keeps
        /// the picker in step with the property, and Picker_SelectedIndexChanged writes choices
        /// back.
        /// </summary>
        protected virtual Picker CreatePickerForEnum(EnumListAttribute attr, string placeholder)
        {
            var notSetText = attr.NotSetText;
            if (String.IsNullOrWhiteSpace(notSetText))
            {
                notSetText = placeholder;
            }
            var itemsSource = new EnumToEnumItemConverter(attr.EnumType, notSetText);
            // The cell's ItemsSource is replaced with the generated enum items.
            ItemsSource = itemsSource.Items;
            var picker = new Picker()
            {
                BindingContext = EntryViewBindingContext,
                ItemsSource = (IList)itemsSource.Items,
                ItemDisplayBinding = new Binding() { Path = "Text" }
            };

            // The picker shows the item that matches the bound property's value, now and whenever
            // the bound object reports the property changed (an item loaded after the page is
            // built). If there is no match, it shows the first item, which is used as the "not set"
            // entry.
            if (!string.IsNullOrWhiteSpace(DataPropertyName))
            {
                // The guard tests DataPropertyName, but the lookup uses the resolved bare name on
                // the owner object.
                var prop = picker.BindingContext.GetType().GetRuntimeProperty(EntryViewBindingPath);
                void Select()
                {
                    var val = prop?.GetValue(picker.BindingContext);
                    var item = itemsSource.Items.Find(val);
                    if (item != null)
                    {
                        picker.SelectedItem = item;
                    }
                    else
                    {
                        picker.SelectedItem = ((IList)itemsSource.Items)[0];
                    }
                }
                Select();
                if (picker.BindingContext is INotifyPropertyChanged bound)
                {
                    // Only changes to the bound property's name trigger a reselect; other property
                    // notifications are ignored.
                    bound.PropertyChanged += (s, e) => { if (e.PropertyName == prop?.Name) Select(); };
                }
            }
            // Attached whatever _attrs holds, because this handler is the only thing that writes
            // the chosen enum value back to the property.
            picker.SelectedIndexChanged += Picker_SelectedIndexChanged;

            return picker;
        }

        /// <summary>
        /// Lists ItemsSource with one checkbox per item. Each checkbox is bound two-way to the
        /// item's IsSelectedField and labelled from ItemTextField, so selection is stored on the
        /// items themselves.
        /// </summary>
        protected virtual StackLayout CreateMultiSelect(MultiSelectAttribute msa, string placeholder)
        {
            var theList = new StackLayoutView
            {
                BindingContext = EntryViewBindingContext,
                ItemsSource = ItemsSource,
                Spacing = 0,
                StyleClass = new[] { "MultiStack" },
                ItemTemplate = new DataTemplate(() =>
                {
                    var itemLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0 };
                    var check = new CheckBox() { StyleClass = new[] { "CheckBox" } };
                    check.SetBinding(CheckBox.IsCheckedProperty, msa.IsSelectedField, BindingMode.TwoWay);
                    // Value is not changed here. It is still the list assigned during the build,
                    // so validation runs on the whole list after each tick, without moving on.
                    check.CheckedChanged += (s, e) => OnValueChanged(s as CheckBox, false);
                    itemLayout.Children.Add(check);
                    var label = new Label() { StyleClass = new[] { "CheckText" } };
                    label.SetBinding(Label.TextProperty, msa.ItemTextField, BindingMode.Default);
                    itemLayout.Children.Add(label);
                    return itemLayout;
                })
            };
            // The list has no placeholder of its own, so the prompt becomes a wrapped label above
            // it.
            if (!string.IsNullOrWhiteSpace(placeholder))
            {
                var stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
                stk.Children.Add(new Label() { Text = placeholder, LineBreakMode = LineBreakMode.WordWrap, StyleClass = new[] { "EntryPlaceholder" } });
                stk.Children.Add(theList);
                return stk;
            }
            return theList;
        }

        /// <summary>
        /// The dialog title reuses the Label text, which the DisplayAttribute set before controls
        /// are created. SelectedDate is bound two-way to the property.
        /// </summary>
        protected virtual DateEntry CreateDatePicker(string placeholder)
        {
            var dateEntry = new DateEntry
            {
                BindingContext = EntryViewBindingContext,
                Placeholder = placeholder,
                DialogTitle = Label.Text
            };
            if (_attrs != null)
            {
                dateEntry.SelectedDateChanged += Date_DateSelected;
            }
            if (!string.IsNullOrWhiteSpace(EntryViewBindingPath))
            {
                dateEntry.SetBinding(DateEntry.SelectedDateProperty, new Binding() { Source = dateEntry.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            }
            return dateEntry;
        }

        /// <summary>
        /// Time is bound two-way. Changes are detected via PropertyChanged, which
        /// Time_PropertyChanged filters down to the Time property.
        /// </summary>
        protected virtual TimePicker CreateTimePicker()
        {
            var timePicker = new TimePicker
            {
                BindingContext = EntryViewBindingContext
            };
            if (_attrs != null)
            {
                timePicker.PropertyChanged += Time_PropertyChanged;
            }
            if (!string.IsNullOrWhiteSpace(EntryViewBindingPath))
            {
                timePicker.SetBinding(TimePicker.TimeProperty, new Binding() { Source = timePicker.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            }
            return timePicker;
        }
        /// <summary>
        /// Suggestions match anywhere in the text. Multi-select shows chosen items as tokens, and
        /// AllowPartialText chooses between suggest-append and append modes. Text is bound two-way,
        /// and both handlers are attached regardless of _attrs.
        /// </summary>
        protected virtual RadAutoCompleteView CreateAutoComplete(string placeholder, AutoCompleteAttribute aca)
        {
            var theList = new RadAutoCompleteView()
            {
                BindingContext = EntryViewBindingContext,
                CompletionMode = CompletionMode.Contains,
                DisplayMode = aca.AllowMultiSelect ? SuggestionsDisplayMode.Tokens : SuggestionsDisplayMode.Plain,
                SuggestMode = aca.AllowPartialText ? SuggestMode.SuggestAppend : SuggestMode.Append,
                Watermark = placeholder,
                TextSearchPath = aca.ItemTextField,
                ItemsSource = ItemsSource
            };
            if (!string.IsNullOrWhiteSpace(EntryViewBindingPath))
            {
                theList.SetBinding(RadAutoCompleteView.TextProperty, new Binding() { Source = theList.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            }
            theList.SuggestionItemSelected += AutoComplete_SuggestionItemSelected;
            theList.TextChanged += AutoComplete_TextChanged;
            return theList;
        }

        /// <summary>
        /// Moves the cell label's text next to the checkbox and blanks the cell Label so it appears
        /// once. The text must be read before it is cleared. IsChecked is bound two-way to the
        /// property.
        /// </summary>
        protected virtual StackLayout CreateCheckbox(string placeholder, CheckboxAttribute ca)
        {
            var itemLayout = new StackLayout() { Spacing = Config.DefaultSpacing, BindingContext = EntryViewBindingContext, Orientation = StackOrientation.Horizontal };
            var check = new CheckBox() { StyleClass = new[] { "CheckBox" }, BindingContext = EntryViewBindingContext };
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Source = check.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            check.CheckedChanged += Checkbox_IsCheckedChanged;
            InputControl = check;
            itemLayout.Children.Add(check);
            var label = new Label() { Text = Label.Text, StyleClass = new[] { "CheckText" } };
            itemLayout.Children.Add(label);
            Label.Text = String.Empty;
            return itemLayout;
        }

        #endregion

        #region Events

        /// <summary>
        /// Completed means the return key was pressed, so moveNext stays true and
        /// ReturnPressedCommand may run after a valid value.
        /// </summary>
        private void Entry_Completed(object sender, EventArgs e)
        {
            if (sender is Entry entry)
            {
                Value = entry.Text;
                OnValueChanged(entry);
            }
            else if (sender is Editor editor)
            {
                Value = editor.Text;
                OnValueChanged(editor);
            }
        }

        /// <summary>
        /// Losing focus validates and reports the text but never runs ReturnPressedCommand; Editor
        /// senders are ignored here.
        /// </summary>
        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            if (sender is Entry entry)
            {
                Value = entry.Text;
                OnValueChanged(entry, false);
            }
        }

        /// <summary>
        /// For enum items that expose OriginalValue, that value is written to the property by
        /// reflection, because the enum picker has no binding, and becomes Value. Other enum items
        /// report item.Value, and ordinary pickers report SelectedItem.
        /// </summary>
        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is Picker picker)
            {
                if ((picker.SelectedItem is IEnumItem item) && !string.IsNullOrWhiteSpace(DataPropertyName))
                {
                    // Looked up on the item's runtime type, so items without this property fall to
                    // item.Value.
                    var originalValue = item.GetType().GetProperty("OriginalValue");
                    if (originalValue != null)
                    {
                        var prop = picker.BindingContext.GetType().GetProperty(EntryViewBindingPath);
                        var val = originalValue.GetValue(item);
                        // Writing the property can raise PropertyChanged, which runs Select from
                        // CreatePickerForEnum and reselects the matching item.
                        prop?.SetValue(picker.BindingContext, val);
                        Value = val;
                    }
                    else
                    {
                        Value = item.Value;
                    }
                }
                else
                {
                    Value = picker.SelectedItem;
                }
                OnValueChanged(picker);
            }
        }

        /// <summary>
        /// The selected date becomes Value and, once valid, may move on through
        /// ReturnPressedCommand.
        /// </summary>
        private void Date_DateSelected(object sender, EventArgs e)
        {
            if (sender is DateEntry dateEntry)
            {
                Value = dateEntry.SelectedDate;
                OnValueChanged(dateEntry);
            }
        }

        /// <summary>
        /// TimePicker raises PropertyChanged for all of its properties; only Time changes count as
        /// a new value.
        /// </summary>
        private void Time_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TimePicker.Time))
            {
                if (sender is TimePicker time)
                {
                    Value = time.Time;
                    OnValueChanged(time);
                }
            }
        }

        /// <summary>
        /// ValueChanged fires only after Validate passes. ItemsNeeded lets a consumer supply
        /// autocomplete suggestions for the text typed so far.
        /// </summary>
        public event EventHandler<EntryValueChangedEventArgs> ValueChanged;
        public event EventHandler<EntryItemsNeededEventArgs> ItemsNeeded;

        /// <summary>
        /// The chosen data item, not the typed text, becomes Value, and focus does not move on.
        /// </summary>
        private void AutoComplete_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            Value = e.DataItem;
            OnValueChanged(sender as RadAutoCompleteView, false);
        }

        /// <summary>
        /// With a subscriber, the list is cleared and ItemsNeeded is raised synchronously with the
        /// new text. args.Items becomes the suggestions unless Cancel was set, in which case the
        /// list stays null. Without a subscriber, the original ItemsSource is kept.
        /// </summary>
        private void AutoComplete_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is RadAutoCompleteView autoComplete && ItemsNeeded != null)
            {
                autoComplete.ItemsSource = null;
                var args = new EntryItemsNeededEventArgs(e.NewTextValue);
                ItemsNeeded(sender, args);
                if (!args.Cancel)
                {
                    autoComplete.ItemsSource = args.Items;
                }
            }
        }

        private void Checkbox_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The new checked state becomes Value, validated without moving on.
            Value = e.Value;
            OnValueChanged(sender as CheckBox, false);
        }

        /// <summary>
        /// Does nothing during a build. Otherwise it validates Value, raises ValueChanged only on
        /// success, and runs ReturnPressedCommand only when moveNext is true. Unfocus, checkbox,
        /// checkbox list and autocomplete callers pass false.
        /// </summary>
        protected virtual void OnValueChanged(View originator, bool moveNext = true)
        {
            if (_inBindingContextChanged) return;
            if (!Validate())
            {
                return;
            }
            ValueChanged?.Invoke(this, new EntryValueChangedEventArgs(originator, Value));
            if (!moveNext) return;
            if (ReturnPressedCommand != null && ReturnPressedCommand.CanExecute(null))
            {
                ReturnPressedCommand.Execute(null);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks Value against the property's validation attributes, shows the icon on failure and
        /// returns the same result stored in IsValid. It needs a completed build, since both the
        /// context instance and _attrs come from it.
        /// </summary>
        public bool Validate()
        {
            if (ValidationLabel != null)
            {
                ValidationLabel.IsVisible = false;
            }
            IsValid = true;
            // ValidationContext requires a non-null instance. MemberName carries the bare property
            // name for attributes and messages that use it.
            var context = new ValidationContext(EntryViewBindingContext) { MemberName = EntryViewBindingPath };
            var results = new List<ValidationResult>();
            // Only the attributes read from the property are applied, so an empty list always
            // passes. For example, with [Required] and a null Value it fails, the icon shows,
            // IsValid becomes false and ValueChanged is not raised.
            if (!Validator.TryValidateValue(Value, context, results, _attrs.AsEnumerable()))
            {
                var list = new DistinctStringList() { AllowBlanks = false, CaseSensitive = false };
                foreach (var item in results)
                {
                    list.Add(item.ErrorMessage);
                }
                if (ValidationLabel != null)
                {
                    ValidationLabel.IsVisible = true;
                }
                IsValid = false;
            }

            return IsValid;
        }

        #endregion



        #region Private

        /// <summary>
        /// Validation attributes of the resolved property, inherited ones included; null until a
        /// property is first resolved.
        /// </summary>
        private List<ValidationAttribute> _attrs;
        /// <summary>
        /// True only between the start and end of a successful control build.
        /// </summary>
        private bool _inBindingContextChanged = false;

        #endregion


    }
}
