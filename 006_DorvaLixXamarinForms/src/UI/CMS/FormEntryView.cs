/*
 * Builds a vertical form row for one CMS form field: a caption label with a colored asterisk when
 * required, an input control chosen by the field type, an optional help label, and, for required
 * fields, a validation label. The field becomes the layout's BindingContext, and most inputs bind
 * two-way to its Value property. Each input's change handler then calls Validate on the field, so
 * IsValid and the validation label follow the user's edits. Checkbox lists keep their selections
 * in Value as one string joined with '~'. The constructor reads that string to set the initial
 * toggles, and Switch_Toggled rewrites it.
 */
using d = DorvaLix.Core;
using DorvaLix.CMS.API;
using DorvaLix.CMS.API.Data;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI.CMS
{
	public class FormEntryView : StackLayout
	{
		public FormEntryView(CmsFormField field, Color requiredIndicatorColor = default(Color))
		{
			Spacing = 0;
			BindingContext = field;
			StyleClass = new[] { "FieldLayout" };
			VerticalOptions = new LayoutOptions(LayoutAlignment.Start, true);

			// BatchBegin defers layout while children are added, and the finally block commits
			// even if building a control throws, so the layout does not stay in batch mode.
			BatchBegin();

			try
			{
				var fieldLabel = new Label
				{
					FormattedText = new FormattedString(),
					StyleClass = new[] { "FieldCaption" }
				};

				// The caption and the asterisk are separate spans, so only the asterisk takes
				// requiredIndicatorColor.
				fieldLabel.FormattedText.Spans.Add(new Span() { Text = field.Caption });
				if (field.IsRequired)
				{
					fieldLabel.FormattedText.Spans.Add(new Span() { Text = "*", ForegroundColor = requiredIndicatorColor });
				}

				Children.Add(fieldLabel);

				switch (field.FieldType)
				{
					case EditorGroupControlTypes.CheckBox:
					case EditorGroupControlTypes.CheckBoxList:
						// Two columns: an auto-width column for each switch, with its caption
						// label taking the remaining width.
						var checkCheckList = new Grid
						{
							ColumnSpacing = 3,
							RowSpacing = 3
						};

						checkCheckList.BatchBegin();

						checkCheckList.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
						checkCheckList.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

						if (field.FieldType == EditorGroupControlTypes.CheckBox)
						{
							// A single checkbox gets no ClassId, which is how Switch_Toggled knows
							// to store a bool rather than a delimited list.
							var check = new Switch() { BindingContext = field };
							check.Toggled += Switch_Toggled;

							checkCheckList.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
							checkCheckList.Children.Add(check, 0, 0);
							checkCheckList.Children.Add(new Label() { Text = field.Caption, VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false) }, 1, 0);
						}
						else
						{
							if (field.FieldValues != null)
							{
								foreach (var value in field.FieldValues)
								{
									checkCheckList.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
									// ClassId carries the option text so the toggle handler knows
									// which value to add or remove. For example, a stored Value of
									// "Red~Blue" turns the "Blue" switch on, because the match is
									// exact and case-sensitive.
									var check = new Switch() { BindingContext = field, ClassId = value };
									var stored = field.Value as string;
									if (stored != null)
									{
										check.IsToggled = Array.IndexOf(stored.Split('~'), value) >= 0;
									}
									check.Toggled += Switch_Toggled;

									// The row index is Count - 1, which is the row added just
									// above this option.
									checkCheckList.Children.Add(check, 0, checkCheckList.RowDefinitions.Count - 1);
									checkCheckList.Children.Add(new Label() { Text = value, VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false) }, 1, checkCheckList.RowDefinitions.Count - 1);

								}
							}
						}

						Children.Add(checkCheckList);

						checkCheckList.BatchCommit();
						break;
					case EditorGroupControlTypes.Date:
						var date = new global::Xamarin.Forms.DatePicker() { BindingContext = field };
						date.SetBinding(DatePicker.DateProperty, "Value", BindingMode.TwoWay);
						date.DateSelected += Date_DateSelected;

						Children.Add(date);
						break;
					case EditorGroupControlTypes.DateTime:
						var dateTimeStack = new StackLayout() { Orientation = StackOrientation.Horizontal };
						var dateTime = new global::Xamarin.Forms.DatePicker() { BindingContext = field };
						var dateTimeTime = new global::Xamarin.Forms.TimePicker() { BindingContext = field };
						// Only a DateTime value seeds the pickers; any other value leaves them at
						// their defaults until the user picks.
						if (field.Value is DateTime)
						{
							var current = (DateTime)field.Value;
							dateTime.Date = current.Date;
							dateTimeTime.Time = current.TimeOfDay;
						}
						// Adds the time picker's TimeSpan to the date picker's midnight date,
						// stores the result in Value and revalidates. Both pickers call this, so a
						// change to either one rewrites the full value.
						void StoreDateTime()
						{
							field.Value = dateTime.Date + dateTimeTime.Time;
							field.Validate();
						}
						dateTime.DateSelected += (s, e) => StoreDateTime();
						// Time changes are caught through PropertyChanged, filtered to the Time
						// property name.
						dateTimeTime.PropertyChanged += (s, e) =>
						{
							if (e.PropertyName == global::Xamarin.Forms.TimePicker.TimeProperty.PropertyName)
								StoreDateTime();
						};

						dateTimeStack.Children.Add(dateTime);
						dateTimeStack.Children.Add(dateTimeTime);

						Children.Add(dateTimeStack);
						break;
					case EditorGroupControlTypes.DropDownList:
						var drop = new global::Xamarin.Forms.Picker { BindingContext = field };
						// SelectedItem is bound to Value, so the chosen option string itself
						// becomes the field value.
						drop.SetBinding(global::Xamarin.Forms.Picker.SelectedItemProperty, new Binding("Value", BindingMode.TwoWay));
						drop.SelectedIndexChanged += Picker_SelectedIndexChanged;

						if (field.FieldValues != null)
						{
							foreach (var value in field.FieldValues)
							{
								// Blank or whitespace options are added as a single space, so
								// choosing one stores " " in Value.
								drop.Items.Add(String.IsNullOrWhiteSpace(value) ? " " : value);
							}
						}

						Children.Add(drop);
						break;
					case EditorGroupControlTypes.Email:
						var mailEntry = new global::Xamarin.Forms.Entry { Keyboard = Keyboard.Email, Placeholder = field.BlankText, BindingContext = field };
						mailEntry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
						mailEntry.TextChanged += Entry_TextChanged;

						Children.Add(mailEntry);
						break;
					// Headings and static text show only the restyled caption label, with no input
					// control.
					case EditorGroupControlTypes.GroupHeading:
						fieldLabel.StyleClass = new[] { "FieldGroup" };
						break;
					case EditorGroupControlTypes.Integer:
						// No BindingContext is set here; once the stepper is added, it inherits
						// the field from this layout. The same applies to the numeric entry below.
						var stepper = new global::Xamarin.Forms.Stepper { Increment = 1 };
						stepper.SetBinding(Stepper.ValueProperty, "Value", BindingMode.TwoWay);
						stepper.ValueChanged += Stepper_ValueChanged;

						Children.Add(stepper);
						break;
					case EditorGroupControlTypes.Money:
					case EditorGroupControlTypes.PhoneNumber:
						var number = new global::Xamarin.Forms.Entry { Keyboard = Keyboard.Numeric, Placeholder = field.BlankText };
						number.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
						number.TextChanged += Entry_TextChanged;

						Children.Add(number);
						break;
					case EditorGroupControlTypes.TextBoxMultiLine:
						var entry = new global::Xamarin.Forms.Editor { StyleClass = new[] { "FieldEditor" }, BindingContext = field };
						entry.SetBinding(global::Xamarin.Forms.Editor.TextProperty, "Value", BindingMode.TwoWay);
						entry.TextChanged += Entry_TextChanged;

						Children.Add(entry);
						break;
					case EditorGroupControlTypes.Static:
						fieldLabel.StyleClass = new[] { "FieldStatic" };
						break;
					default:
						var stringEntry = new global::Xamarin.Forms.Entry { Placeholder = field.BlankText, BindingContext = field };
						stringEntry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
						stringEntry.TextChanged += Entry_TextChanged;

						Children.Add(stringEntry);

						break;
				}

				// The fieldLabel variable is reused; the caption label was already added, so
				// reassigning the variable leaves it in place.
				if (!String.IsNullOrWhiteSpace(field.HelpText))
				{
					fieldLabel = new Label();
					fieldLabel.Text = field.HelpText;
					fieldLabel.StyleClass = new[] { "FieldHelp" };
					Children.Add(fieldLabel);
				}

				if (field.IsRequired)
				{
					fieldLabel = new Label();
					fieldLabel.IsVisible = false;
					fieldLabel.StyleClass = new[] { "FieldValidation" };
					fieldLabel.Text = field.ValidationMessage;
					// The label starts hidden, and NotBoolConverter shows it while IsValid is
					// false. Its text is read once, here.
					fieldLabel.SetBinding(IsVisibleProperty, "IsValid", BindingMode.Default, converter: new DorvaLix.Xamarin.Forms.Converters.NotBoolConverter());

					Children.Add(fieldLabel);
				}
			}
			finally
			{
				BatchCommit();
			}
		}

		public CmsFormField Field
		{
			get
			{
				// Returns null if BindingContext is later replaced with something that is not a
				// CmsFormField.
				return BindingContext as CmsFormField;
			}
		}

		private void Date_DateSelected(object sender, global::Xamarin.Forms.DateChangedEventArgs e)
		{
			Field.Validate();
		}

		/// <summary>
		/// This handler is virtual; an override that does not call the base method skips validation
		/// for every text-based input.
		/// </summary>
		protected virtual void Entry_TextChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
		{
			Field.Validate();
		}

		private void Picker_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Field.Validate();
		}

		private void Stepper_ValueChanged(object sender, global::Xamarin.Forms.ValueChangedEventArgs e)
		{
			Field.Validate();
		}

		private void Switch_Toggled(object sender, global::Xamarin.Forms.ToggledEventArgs e)
		{
			var sw = sender as Switch;
			if (sw == null)
			{
				return;
			}

			// A switch with an empty ClassId is the single checkbox, so its toggle state is stored
			// directly as a bool.
			if (String.IsNullOrWhiteSpace(sw.ClassId)) // Checkbox not list
			{
				Field.Value = e.Value;
			}
			else // Checkbox List
			{
				// Rebuilds the list from the stored string. For example, "Red~Blue" with Green
				// toggled on becomes Red, Blue, Green, and toggling Blue off gives Red. New
				// selections are appended in toggle order, not option order, and Remove drops only
				// the first matching entry.
				var values = new List<string>();

				var strValue = Field.Value as string;
				if (strValue != null)
				{
					values.AddRange(strValue.Split('~'));
				}

				if (e.Value)
				{
					values.Add(sw.ClassId);
				}
				else
				{
					values.Remove(sw.ClassId);
				}

				// The updated list is written back as one string, with '~' as the delimiter.
				Field.Value = d.List.ToStringDelimited(values, '~');
			}

			// Validation runs after Value has been updated, in both the single checkbox and the
			// list case.
			Field.Validate();
		}
	}
}
