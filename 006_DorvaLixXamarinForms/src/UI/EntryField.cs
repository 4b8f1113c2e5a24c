/*
 * Builds a form field for one property of a bound object: a label, an input control and a
 * validation label stacked top to bottom. When BindingContext or DataPropertyName changes,
 * OnBindingContextChanged finds the property by reflection, following dotted paths. It takes the
 * label text and prompt from the DisplayAttribute and keeps the validation attributes. It then
 * picks an input control from the DataTypeAttribute values through the overridable factory
 * methods. Each factory binds its control two-way to the resolved member and hooks change events
 * whose handlers copy the control's value into Value and call OnValueChanged. OnValueChanged
 * validates, raises ValueChanged and may move focus or run ReturnPressedCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;

using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Xamarin.Forms.Converters;


namespace DorvaLix.Xamarin.Forms.UI
{
    //"standard data input control for a single property using a forms layout"
    public class EntryField : StackLayout
    {
        /// <summary>
        /// Only the label and the validation label are created here, so the input control built
        /// later can be inserted between them at index 1.
        /// </summary>
        public EntryField()
        {
            StyleClass = new[] { "EntryField" };

            // IsLabelVisible still holds its default of false at this point; later changes reach
            // the label through IsLabelVisibleChanged.
            _label = new Label() { LineBreakMode = LineBreakMode.WordWrap, IsVisible = IsLabelVisible, StyleClass = new[] { "EntryLabel" } };
            Children.Add(_label);

            _vld = new Label() { IsVisible = false, StyleClass = new[] { "ValidationFailed" }, LineBreakMode = LineBreakMode.WordWrap };
            Children.Add(_vld);
        }



        #region Properties - General

        /// <summary>
        /// Kept in fields so the factories and Validate can reach them: _label gets its text from
        /// the DisplayAttribute and _vld shows the joined validation messages.
        /// </summary>
        readonly Label _label;
        readonly Label _vld;
        /// <summary>
        /// Null until a property is resolved, then a list that may be empty.
        /// OnBindingContextChanged sets it before calling any factory, so the factories' _attrs !=
        /// null checks pass on that path and their validation events get hooked.
        /// </summary>
        IEnumerable<ValidationAttribute> _attrs;
        // The list last taken from the bound property, so a new context replaces it.
        IList _contextItems;


        /// <summary>
        /// This is the label contained in the control (if any). Label text is initially from the DisplayAttribute of the bound member.
        /// </summary>
        /// <value>The label.</value>
        public Label Label { get { return _label; } }

        /// <summary>
        /// Replaced on every rebuild. CreateCheckbox sets it to the inner CheckBox, but
        /// OnBindingContextChanged then overwrites it with the returned wrapper layout, as it does
        /// with the wrapper from CreateMultiSelect.
        /// </summary>
        public View InputControl { get; protected set; }

        /// <summary>
        /// Gets the validation label.
        /// This is the label contained in the control used to display validation status and messages
        /// </summary>
        /// <value>The validation label.</value>
        public Label ValidationLabel { get { return _vld; } }


        /// <summary>
        /// Gets or sets the value of the entry control
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; protected set; }


        /// <summary>
        /// Gets or sets the current binding context of the input control
        /// </summary>
        /// <value>The current binding context.</value>
        protected object EntryViewBindingContext { get; set; }

        /// <summary>
        /// Gets or sets the path to the bound member.
        /// </summary>
        /// <value>The name of the property.</value>
        protected string EntryViewBindingPath { get; set; }

        /// <summary>
        /// Gets or sets the bound properties validation attributes.
        /// </summary>
        /// <value>The validation attributes.</value>
        IEnumerable<ValidationAttribute> ValidationAttributes => _attrs;

        #endregion Properties - General


#region DataPropertyName
        /// <summary>
        /// A change reruns OnBindingContextChanged, so the field gets built whichever of the name
        /// and the context is set last; the empty default builds nothing.
        /// </summary>
        public static readonly BindableProperty DataPropertyNameProperty =
            BindableProperty.Create(
                nameof(DataPropertyName),
                typeof(string),
                typeof(EntryField),
                "",
                BindingMode.OneWay,
                propertyChanged: (s, o, n) => ((EntryField)s).OnBindingContextChanged());
        public string DataPropertyName
        {
            get { return (string)GetValue(DataPropertyNameProperty); }
            set { SetValue(DataPropertyNameProperty, value); }
        }
#endregion DataPropertyName


#region ItemsSource
        /// <summary>
        /// Shared list for the picker, multi-select and autocomplete controls. It is read once when
        /// a control is created, and CreatePickerForEnum overwrites it with the enum items.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(IList),
                typeof(EntryField),
                null,
                BindingMode.OneWay);
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
#endregion ItemsSource

#region IsValid

        /// <summary>
        /// Written only by Validate; it stays false until the first validation that runs with the
        /// field enabled and visible.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(
                nameof(IsValid),
                typeof(bool),
                typeof(EntryField),
                false,
                BindingMode.OneWay);
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }
#endregion IsValid


#region IsLabelVisible
        public static readonly BindableProperty IsLabelVisibleProperty =
            BindableProperty.Create(
                nameof(IsLabelVisible),
                typeof(bool),
                typeof(EntryField),
                false,
                BindingMode.OneWay,
                propertyChanged: (s, o, n) => IsLabelVisibleChanged(s, n));

        public bool IsLabelVisible
        {
            get { return (bool)GetValue(IsLabelVisibleProperty); }
            set { SetValue(IsLabelVisibleProperty, value); }
        }

        /// <summary>
        /// Ignores senders that are not an EntryField and values that are not bool. Setting true
        /// later shows _label again, even after CreateCheckbox has hidden it.
        /// </summary>
        static void IsLabelVisibleChanged(object sender, object newValue)
        {
            var s = sender as EntryField;
            if ( s != null && newValue is bool )
            {
                var v = (bool)newValue;
                if ( s.Label != null ) s.Label.IsVisible = v;
            }
        }
#endregion IsLabelVisible


#region EntryViewCreation


#region Return Press Command
        /// <summary>
        /// When set, OnValueChanged runs this command after a valid value instead of moving focus
        /// to NextView.
        /// </summary>
        public static readonly BindableProperty ReturnPressedCommandProperty =
            BindableProperty.Create(
                nameof(ReturnPressedCommand),
                typeof(Command),
                typeof(EntryField),
                null,
                BindingMode.OneWay);
        public Command ReturnPressedCommand
        {
            get { return (Command)GetValue(ReturnPressedCommandProperty); }
            set { SetValue(ReturnPressedCommandProperty, value); }
        }
#endregion ReturnPressedProperty


#region Keyboard ReturnType
        /// <summary>
        /// Only CreateEntry reads it, when the control is created, so a later change affects only
        /// entries built afterwards.
        /// </summary>
        public static readonly BindableProperty KeyboardReturnTypeProperty =
            BindableProperty.Create(
                nameof(KeyboardReturnType),
                typeof(ReturnType),
                typeof(EntryField),
                ReturnType.Default,
                BindingMode.OneWay);

        public ReturnType KeyboardReturnType
        {
            get { return (ReturnType)GetValue(KeyboardReturnTypeProperty); }
            set { SetValue(KeyboardReturnTypeProperty, value); }
        }
#endregion Keyboard ReturnType


        /// <summary>
        /// Only used when CreateEntry receives no explicit keyboard. It then picks a keyboard with
        /// no flags instead of Keyboard.Default.
        /// </summary>
        public static readonly BindableProperty IsPlainTextProperty =
            BindableProperty.Create(
                nameof(IsPlainText),
                typeof(bool),
                typeof(EntryField),
                false,
                BindingMode.OneWay);

        public bool IsPlainText
        {
            get { return (bool)GetValue(IsPlainTextProperty); }
            set { SetValue(IsPlainTextProperty, value); }
        }


        /// <summary>
        /// OnValueChanged reads it only when ReturnPressedCommand is null.
        /// </summary>
        public static readonly BindableProperty NextViewProperty =
            BindableProperty.Create(
                nameof(NextView),
                typeof(View),
                typeof(EntryField),
                null,
                BindingMode.OneWay);
        /// <summary>
        /// Gets or sets the View which should receive focus when this entry view's ReturnPressedCommand executes
        /// </summary>
        /// <value>The next view.</value>
        public View NextView
        {
            get { return (View)GetValue(NextViewProperty); }
            set { SetValue(NextViewProperty, value); }
        }

        /// <summary>
        /// Creates the input view once BindingContext and DataPropertyName have been set
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The base call runs even when the method returns early below.
            base.OnBindingContextChanged();
            // Both values are needed. This method runs for changes to either one, so the field is
            // built once the second arrives and rebuilt on each later change.
            if ( BindingContext == null || string.IsNullOrWhiteSpace(DataPropertyName) ) return;

            Type bindingContextType = BindingContext.GetType();
            PropertyInfo prop = null;
            // Only a dot after the first character takes the walk. A name with no dot (-1) or a
            // leading dot (0) goes to the single-name lookup.
            if ( DataPropertyName.IndexOf('.') > 0 )
            {
                //dereference
                object thisObj = BindingContext;
                // Example "Customer.Address.City" with all values present: each pass first records
                // the current owner, so the loop ends with EntryViewBindingContext holding the
                // Address object and prop pointing at City.
                string[] pName = DataPropertyName.Split('.');
                for ( int i = 0 ; i < pName.Length ; i++ )
                {
                    string s = pName[i];
                    EntryViewBindingContext = thisObj;

                    // A segment declared on the runtime type itself wins; else an inherited one is
                    // taken, as the single-name branch below does.
                    prop = bindingContextType.GetProperty(s, ( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly ))
                        ?? bindingContextType.GetProperty(s, ( BindingFlags.Public | BindingFlags.Instance ));
                    // An unknown segment leaves prop null, and the method then returns at the prop
                    // == null check.
                    if ( prop == null ) break;
                    // This value is the owner for the next segment. On the last segment it is the
                    // member's own value, and a null there still keeps prop.
                    thisObj = prop.GetValue(thisObj);
                    // A null intermediate value ends the walk with the last member unresolved, so
                    // the field gets no input control rather than one bound to that segment.
                    if ( thisObj == null )
                    {
                        // Only a null before the last segment clears prop; a null final value is a
                        // normal empty field.
                        if ( i < pName.Length - 1 ) prop = null;
                        break;
                    }
                    // The next lookup uses the runtime type of the value, not the declared
                    // property type, so members of derived types resolve too.
                    bindingContextType = thisObj.GetType();
                }
            }
            else
            {
                EntryViewBindingContext = BindingContext;
                // Inherited public instance properties are included, matching the fallback lookup
                // in the dotted walk.
                prop = bindingContextType.GetProperty(DataPropertyName, ( BindingFlags.Public | BindingFlags.Instance ));
            }

            // With no resolved member, the existing children stay as they are and no input control
            // is built or replaced.
            if ( prop == null ) return;
            // Only the last member name is kept. Bindings use EntryViewBindingContext, the owning
            // object, as their source, so the dotted path becomes a one-segment path.
            EntryViewBindingPath = prop.Name;
            // Inherited attributes are included. ToList gives one fixed list that Validate passes
            // to the validator on every run.
            _attrs = prop.GetCustomAttributes<ValidationAttribute>(true).ToList();


            // Without a DisplayAttribute the label keeps its previous text and the prompt stays
            // null.
            var dsa = prop.GetCustomAttribute<DisplayAttribute>();
            string prompt = null;
            if ( dsa != null )
            {
                _label.Text = dsa.GetName();
                prompt = dsa.GetPrompt();
            }

            View inputControl = null;
            // Every DataTypeAttribute is handled in turn and each one that matches replaces the
            // earlier control. A Custom attribute of an unrecognised subclass assigns nothing and
            // keeps whatever was built before.
            foreach ( var dta in prop.GetCustomAttributes<DataTypeAttribute>(true) )
            {
                switch ( dta.DataType )
                {
                case DataType.EmailAddress:
                    inputControl = CreateEntry(prompt, Keyboard.Email);
                    break;

                case DataType.Password:
                    // Passing a null keyboard lets CreateEntry choose between the plain-text and
                    // default keyboards.
                    Entry e = CreateEntry(prompt, null);
                    e.IsPassword = true;
                    inputControl = e;
                    break;

                case DataType.PhoneNumber:
                    inputControl = CreateEntry(prompt, Keyboard.Telephone);
                    break;

                case DataType.ImageUrl:
                case DataType.Url:
                    inputControl = CreateEntry(prompt, Keyboard.Url);
                    break;

                // These three types only get a numeric keyboard; the bound member still receives
                // the Entry's text.
                case DataType.Duration:
                case DataType.Currency:
                case DataType.CreditCard:
                    inputControl = CreateEntry(prompt, Keyboard.Numeric);
                    break;


                // Date and DateTime both use the DateEntry control, which binds SelectedDate.
                case DataType.Date:
                case DataType.DateTime:
                    inputControl = CreateDatePicker(prompt);
                    break;

                // No prompt is passed, because the time picker has no placeholder.
                case DataType.Time:
                    inputControl = CreateTimePicker();
                    break;

                case DataType.MultilineText:
                    inputControl = CreateEditor();
                    break;

                // The type tests run in this order, so an attribute that matches more than one
                // subclass gets the first matching control.
                case DataType.Custom:
                    //EnumListAttribute extends DataTypeAttribute
                    //first check if this is an EnumListAttribute
                    if ( dta is EnumListAttribute ela )
                    {
                        inputControl = CreatePickerForEnum(ela, prompt);
                    }
                    //check if this is a PickerAttribute
                    else if ( dta is PickerAttribute pa )
                    {
                        inputControl = CreatePicker(prompt, pa);
                    }
                    else if ( dta is MultiSelectAttribute msa )
                    {
                        // An ItemsSource set explicitly on the field takes precedence. Otherwise
                        // the bound property's own value is used as the list, taken again from
                        // each new context, and it must implement IList or it becomes null.
                        if ( ItemsSource == null || ItemsSource == _contextItems ) ItemsSource = _contextItems = prop.GetValue(EntryViewBindingContext) as IList;
                        // The field's value is the list itself. Ticking items later revalidates
                        // this same list, because the check box handler does not change Value.
                        Value = ItemsSource;
                        inputControl = CreateMultiSelect(msa, prompt);
                    }
                    else if ( dta is AutoCompleteAttribute aca )
                    {
                        // The same rule as for multi-select supplies the suggestion list. Value is
                        // not set here and is filled when a suggestion is selected.
                        if ( ItemsSource == null || ItemsSource == _contextItems ) ItemsSource = _contextItems = prop.GetValue(EntryViewBindingContext) as IList;
                        inputControl = CreateAutoComplete(prompt, aca);
                    }
                    else if ( dta is CheckboxAttribute ca )
                    {
                        inputControl = CreateCheckbox(prompt, ca);
                    }
                    break;

                default:
                    inputControl = CreateEntry(prompt);
                    break;
                }
            }
            // Reached when there is no DataTypeAttribute at all or only an unrecognised Custom
            // one; the property then gets a plain text entry.
            if ( inputControl == null ) inputControl = CreateEntry(prompt);

            InputControl = inputControl;
            // Three children means an input from an earlier build already sits at index 1, so it
            // is replaced. On the first build there are two children (label, validation label),
            // and inserting at 1 gives label, input, validation label.
            if ( Children.Count == 3 )
            {
                Children[1] = InputControl;
            }
            else
            {
                Children.Insert(1, InputControl);
            }
        }
#endregion EntryViewCreation



#region Factories


        /// <summary>
        /// Creates the Entry View
        /// </summary>
        /// <returns>The entry.</returns>
        protected virtual Entry CreateEntry(string placeholder = null, Keyboard keyboard = null)
        {
            // Keyboard choice: the explicit argument first, then the no-flags keyboard when
            // IsPlainText is true, then the default keyboard. The explicit BindingContext and
            // binding Source tie the control to the owning object, not to the layout's own
            // context.
            var entry = new Entry() {
                Keyboard = keyboard ?? ( IsPlainText ? Keyboard.Create(KeyboardFlags.None) : Keyboard.Default ),
                BindingContext = EntryViewBindingContext,
                Placeholder = placeholder,
                ReturnType = KeyboardReturnType
            };
            // Completed moves on to the next view after a valid value; Unfocused only records and
            // validates.
            if ( _attrs != null )
            {
                entry.Completed += Entry_Completed;
                entry.Unfocused += Entry_Unfocused;
            }
            // Two-way, so edits update the bound member directly; Value is only refreshed by the
            // event handlers.
            if ( !string.IsNullOrWhiteSpace(EntryViewBindingPath) )
                entry.SetBinding(Entry.TextProperty, new Binding() { Source = entry.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            return entry;
        }

        /// <summary>
        /// Creates the Editor View
        /// </summary>
        /// <returns>The editor.</returns>
        protected virtual Editor CreateEditor(Keyboard keyboard = null)
        {
            // Entry_Unfocused acts only on Entry senders, so for an Editor only Completed updates
            // Value and triggers validation.
            var entry = new Editor() {
                Keyboard = keyboard ?? Keyboard.Default,
                BindingContext = EntryViewBindingContext,
            };
            if ( _attrs != null )
            {
                entry.Completed += Entry_Completed;
                entry.Unfocused += Entry_Unfocused;
            }
            if ( !string.IsNullOrWhiteSpace(EntryViewBindingPath) )
                entry.SetBinding(Editor.TextProperty, new Binding() { Source = entry.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            return entry;
        }

        /// <summary>
        /// Creates the picker.
        /// </summary>
        /// <returns>The picker.</returns>
        protected virtual Picker CreatePicker(string placeholder, PickerAttribute pickerAttr)
        {
            // Items are taken from ItemsSource as it is now; Title shows the prompt.
            var picker = new Picker() { BindingContext = EntryViewBindingContext, ItemsSource = ItemsSource, Title = placeholder };
            // Names the member of each item that the picker displays; without it the picker's
            // default item text is used.
            if ( !string.IsNullOrWhiteSpace(pickerAttr?.ItemTextField) )
            {
                picker.ItemDisplayBinding = new Binding(pickerAttr.ItemTextField);
            }
            if ( _attrs != null ) picker.SelectedIndexChanged += Picker_SelectedIndexChanged;

            // SelectedItem is bound two-way, so the member holds the selected item object itself.
            if ( !string.IsNullOrWhiteSpace(EntryViewBindingPath) )
                picker.SetBinding(Picker.SelectedItemProperty, new Binding() { Source = picker.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });

            return picker;
        }


        /// <summary>
        /// Creates the picker for an enum.
        /// </summary>
        /// <returns>The picker.</returns>
        protected virtual Picker CreatePickerForEnum(EnumListAttribute attr, string placeholder)
        {
            // The attribute's NotSetText wins; the DisplayAttribute prompt is only used when it is
            // blank.
            string pickerPlaceholder = attr.NotSetText;
            if ( string.IsNullOrWhiteSpace(pickerPlaceholder) ) pickerPlaceholder = placeholder;

            //enums need an item list made from the enum type
            var converter = new EnumToEnumItemConverter(attr.EnumType, pickerPlaceholder);
            // ItemsSource is replaced so it describes the list this picker shows.
            ItemsSource = converter.Items;
            // Items are displayed by their Text member. There is no SelectedItem binding, so
            // Picker_SelectedIndexChanged writes the choice back to the member by reflection.
            var picker = new Picker() { BindingContext = EntryViewBindingContext, ItemsSource = converter.Items, ItemDisplayBinding = new Binding() { Path = "Text" } };
            // Preselects the item that Find returns for the member's current value, and falls back
            // to the first item when Find returns null.
            if ( !string.IsNullOrWhiteSpace(DataPropertyName) )
            {
                var p = picker.BindingContext.GetType().GetRuntimeProperty(EntryViewBindingPath);
                var v = p?.GetValue(picker.BindingContext);
                var i = converter.Items.Find(v);
                if ( i != null ) picker.SelectedItem = i;
                else picker.SelectedItem = ((IList)converter.Items)[0];
            }
            // Hooked whether or not validation attributes exist, because this handler is also what
            // writes the selection back.
            picker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            return picker;
        }

        /// <summary>
        /// Creates the MultiSelect view.
        /// </summary>
        /// <returns>The layout.</returns>
        protected virtual StackLayout CreateMultiSelect(MultiSelectAttribute msa, string placeholder)
        {
            // Every row comes from the template below: a check box bound two-way to the item
            // member named by IsSelectedField and a label bound to ItemTextField, both resolved
            // against the row's binding context.
            var lv = new StackLayoutView() { BindingContext = EntryViewBindingContext, ItemsSource = ItemsSource, Spacing = 0, StyleClass = new[] { "MultiStack" } };
            lv.ItemTemplate = new DataTemplate(() =>
            {
                var stack = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0 };

                var checkBox = new CheckBox() { StyleClass = new[] { "CheckBox" } };
                checkBox.SetBinding(CheckBox.IsCheckedProperty, msa.IsSelectedField, BindingMode.TwoWay);
                // moveNext is false so ticking a box never moves focus; it only revalidates and
                // raises ValueChanged.
                checkBox.CheckedChanged += (s, e) => OnValueChanged(s as CheckBox, false);
                stack.Children.Add(checkBox);

                var label = new Label() { StyleClass = new[] { "CheckText" } };
                label.SetBinding(Label.TextProperty, msa.ItemTextField);
                stack.Children.Add(label);

                return stack;
            });



            // With a prompt, the list is wrapped under a prompt label, and that wrapper becomes
            // InputControl.
            if ( !string.IsNullOrWhiteSpace(placeholder) )
            {
                var wrap = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };

                wrap.Children.Add(new Label() { Text = placeholder, LineBreakMode = LineBreakMode.WordWrap, StyleClass = new[] { "EntryPlaceholder" } });
                wrap.Children.Add(lv);

                return wrap;
            }

            return lv;
        }




        /// <summary>
        /// Creates the date picker.
        /// </summary>
        /// <returns>The date entry.</returns>
        protected virtual DateEntry CreateDatePicker(string placeholder)
        {
            // DialogTitle uses _label.Text, which OnBindingContextChanged fills from the
            // DisplayAttribute before it calls any factory.
            var de = new DateEntry() { BindingContext = EntryViewBindingContext, Placeholder = placeholder, DialogTitle = _label.Text };
            if ( _attrs != null ) de.SelectedDateChanged += Date_DateSelected;

            if ( !string.IsNullOrWhiteSpace(EntryViewBindingPath) )
                de.SetBinding(DateEntry.SelectedDateProperty, new Binding() { Source = de.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });

            return de;
        }

        /// <summary>
        /// Creates the time picker.
        /// </summary>
        /// <returns>The time picker.</returns>
        protected virtual TimePicker CreateTimePicker()
        {
            // PropertyChanged fires for every property change; Time_PropertyChanged keeps only
            // changes to Time.
            var picker = new TimePicker() { BindingContext = EntryViewBindingContext };
            if ( _attrs != null ) picker.PropertyChanged += Time_PropertyChanged;

            if ( !string.IsNullOrWhiteSpace(EntryViewBindingPath) )
                picker.SetBinding(TimePicker.TimeProperty, new Binding() { Source = picker.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });

            return picker;
        }


        /// <summary>
        /// Creates the AutoComplete control.
        /// </summary>
        /// <returns>The AutoComplete control.</returns>
        protected virtual RadAutoCompleteView CreateAutoComplete(string placeholder, AutoCompleteAttribute aca)
        {
            // Suggestions match anywhere in the text; multi-select shows tokens; partial text
            // switches the suggest mode from Append to SuggestAppend. TextSearchPath is the item
            // member matched against the typed text.
            var entry = new RadAutoCompleteView() {
                BindingContext = EntryViewBindingContext,
                CompletionMode = CompletionMode.Contains,
                DisplayMode = aca.AllowMultiSelect ? SuggestionsDisplayMode.Tokens : SuggestionsDisplayMode.Plain,
                SuggestMode = aca.AllowPartialText ? SuggestMode.SuggestAppend : SuggestMode.Append,
                Watermark = placeholder,
                TextSearchPath = aca.ItemTextField,
                ItemsSource = ItemsSource
            };
            // The member receives the typed text, while Value receives the selected data item.
            if ( !string.IsNullOrWhiteSpace(EntryViewBindingPath) )
                entry.SetBinding(RadAutoCompleteView.TextProperty, new Binding() { Source = entry.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });

            // Both events are hooked regardless of validation attributes, because TextChanged also
            // feeds the ItemsNeeded lookup.
            entry.SuggestionItemSelected += AutoComplete_SuggestionItemSelected;
            entry.TextChanged += AutoComplete_TextChanged;

            return entry;
        }

        /// <summary>
        /// Creates the basic Checkbox control.
        /// </summary>
        /// <returns>The layout holding the checkbox and its text.</returns>
        protected virtual StackLayout CreateCheckbox(string placeholder, CheckboxAttribute ca)
        {
            // The check box sits beside its own copy of the label text, and the main label is
            // hidden so the text is not shown twice.
            var wrap = new StackLayout() { Spacing = Config.DefaultSpacing, Orientation = StackOrientation.Horizontal, BindingContext = EntryViewBindingContext };

            var checkBox = new CheckBox() { StyleClass = new[] { "CheckBox" }, BindingContext = EntryViewBindingContext };
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Source = checkBox.BindingContext, Path = EntryViewBindingPath, Mode = BindingMode.TwoWay });
            checkBox.CheckedChanged += Checkbox_IsCheckedChanged;
            InputControl = checkBox;
            wrap.Children.Add(checkBox);

            var label = new Label() { Text = _label.Text, StyleClass = new[] { "CheckText" } };
            wrap.Children.Add(label);
            _label.IsVisible = false;

            return wrap;
        }
#endregion Factories


    #region View Implements

        /// <summary>
        /// Sends focus to the input control once one is built, and otherwise to the layout itself.
        /// </summary>
        public void Focus()
        {
            if ( InputControl != null )
                InputControl.Focus();
            else base.Focus();
        }

        /// <summary>
        /// Because this hides rather than overrides the base member, the change reaches the input
        /// control and label only when it is set through an EntryField reference.
        /// </summary>
        public new bool IsEnabled {
            get { return base.IsEnabled; }
            set
            {
                base.IsEnabled = value;
                // The validation label is not changed here.
                if ( InputControl != null ) InputControl.IsEnabled = IsEnabled;
                if ( Label != null ) Label.IsEnabled = IsEnabled;
            }
        }

    #endregion View Implements

    #region ISingleDataEntry Implements

        /// <summary>
        /// Validates the entry control. Review the IsValid property and the Results collection
        /// </summary>
        /// <returns>True, if no errors were found</returns>
        public bool Validate()
        {
            // A disabled or hidden field counts as valid. IsValid and the validation label are
            // left as they were.
            if ( !IsEnabled || !IsVisible )
            {
                return true;
            }

            // Earlier messages are cleared first, so a now-valid value leaves the validation label
            // empty and hidden.
            if ( ValidationLabel != null )
            {
                ValidationLabel.Text = string.Empty;
                ValidationLabel.IsVisible = false;
            }
            IsValid = true;

            // The context names the owning object and the final member name, matching the two-way
            // bindings.
            var vc = new ValidationContext(EntryViewBindingContext) { MemberName = EntryViewBindingPath };
            var vr = new List<ValidationResult>();
            // Only the stored attributes are run, against Value (the last value a handler
            // recorded), not against the member's live value.
            if ( !System.ComponentModel.DataAnnotations.Validator.TryValidateValue(Value, vc, vr, ValidationAttributes) )
            {
                if ( ValidationLabel != null )
                {
                    // Messages are gathered into this list and then joined with '\n', one message
                    // per line of the validation label.
                    var sl = new DistinctStringList() {
                        AllowBlanks = false,
                        CaseSensitive = false,
                    };
                    foreach ( var ev in vr ) sl.Add(ev.ErrorMessage);

                    ValidationLabel.Text = List.ToStringDelimited(sl, '\n');
                    ValidationLabel.IsVisible = true;
                }
                IsValid = false;
            }

            return IsValid;
        }

    #endregion ISingleDataEntry Implements




        /// <summary>
        /// Completed passes moveNext as true, so pressing return moves to the next view or runs the
        /// command, but only after a valid value.
        /// </summary>
        void Entry_Completed(object sender, EventArgs e)
        {
            if ( sender is Entry s )
            {
                Value = s.Text;
                OnValueChanged(s);
            }
            else if ( sender is Editor f )
            {
                Value = f.Text;
                OnValueChanged(f);
            }
        }

        /// <summary>
        /// Leaving the field records and validates without moving focus, so losing focus never
        /// sends focus somewhere else.
        /// </summary>
        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            if ( sender is Entry s )
            {
                Value = s.Text;
                OnValueChanged(s, false);
            }
        }


        /// <summary>
        /// An IEnumItem with an OriginalValue property has that value written to the member and
        /// stored as Value. One without it only sets Value from ie.Value. An IEnumItem with a blank
        /// DataPropertyName leaves Value unchanged. Any other item becomes Value.
        /// </summary>
        void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( sender is Picker picker )
            {
                var ie = picker.SelectedItem as IEnumItem;
                if ( ie != null && !string.IsNullOrWhiteSpace(DataPropertyName) )
                {
                    var ovp = ie.GetType().GetProperty("OriginalValue");
                    if ( ovp != null )
                    {
                        // Needed because the enum picker has no SelectedItem binding to update the
                        // member.
                        var vp = picker.BindingContext.GetType().GetProperty(EntryViewBindingPath);
                        var v = ovp.GetValue(ie);
                        vp?.SetValue(picker.BindingContext, v);
                        Value = v;
                    }
                    else Value = ie.Value;
                }
                // A plain item (no IEnumItem) is itself the value the field validates.
                else if ( ie == null ) Value = picker.SelectedItem;

                // Selection counts as a completed entry, so focus moves on after a valid choice.
                OnValueChanged(picker);
            }
        }



        /// <summary>
        /// Stores the picked date and moves on like a completed entry.
        /// </summary>
        void Date_DateSelected(object sender, EventArgs e)
        {
            if ( sender is DateEntry de )
            {
                Value = de.SelectedDate;
                OnValueChanged(de);
            }
        }

        /// <summary>
        /// Reacts only to the Time property, so other property changes on the picker do not trigger
        /// validation.
        /// </summary>
        void Time_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == nameof(TimePicker.Time) )
            {
                if ( sender is TimePicker tm )
                {
                    Value = tm.Time;
                    OnValueChanged(tm);
                }
            }
        }


        /// <summary>
        /// Value becomes the chosen data item rather than the text; focus stays on this control.
        /// </summary>
        void AutoComplete_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            Value = e.DataItem;
            OnValueChanged(sender as RadAutoCompleteView, false);
        }

        /// <summary>
        /// Runs only when ItemsNeeded has handlers. The list is cleared, the handler gets the new
        /// text (for example "ab") and fills Items or sets Cancel. After Cancel the list stays
        /// null. Typing itself does not validate or change Value.
        /// </summary>
        void AutoComplete_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ( sender is RadAutoCompleteView control && ItemsNeeded != null )
            {
                control.ItemsSource = null;
                var u = new EntryItemsNeededEventArgs(e.NewTextValue);
                ItemsNeeded(sender, u);
                if ( !u.Cancel ) control.ItemsSource = u.Items;
            }
        }



        /// <summary>
        /// Value is the new checked state.
        /// </summary>
        void Checkbox_IsCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            Value = e.Value;
            OnValueChanged(sender as CheckBox, false);
        }


        /// <summary>
        /// The steps run in order: validate, raise ValueChanged, then move on. An invalid value
        /// stops before the event, so listeners only ever see values that passed validation.
        /// </summary>
        protected virtual void OnValueChanged(View originator, bool moveNext = true)
        {
            if ( !Validate() ) return;

            ValueChanged?.Invoke(this, new EntryValueChangedEventArgs(originator, Value));

            //Don't move to the next view if something prevented this
            if ( !moveNext ) return;

            // CanExecute(null) is checked so a disabled command is skipped; when a command is set,
            // NextView is not used.
            if ( ReturnPressedCommand != null )
            {
                if ( ReturnPressedCommand.CanExecute(null) ) ReturnPressedCommand.Execute(null);
            }
            else
            {
                // An EntryField as NextView gets focus on its input control, or on itself when
                // none is built yet.
                if ( NextView is EntryField e )
                {
                    if ( e.InputControl != null ) e.InputControl.Focus();
                    else e.Focus();
                }
                else NextView?.Focus();
            }
        }



        /// <summary>
        /// Raised by OnValueChanged after validation succeeds, carrying the originating control and
        /// Value.
        /// </summary>
        public event EventHandler<EntryValueChangedEventArgs> ValueChanged;
        /// <summary>
        /// Raised as autocomplete text changes; the handler supplies matching items or cancels.
        /// </summary>
        public event EventHandler<EntryItemsNeededEventArgs> ItemsNeeded;
    }
}
