/*
 * Holds one field of a form owned by a CmsForm: its caption, control type, limits, help texts,
 * choice values and the value entered, with every settable property except FieldTag stored through
 * SetProperty. Validate reads IsRequired, FieldType, MaxLength and Value and writes its result
 * into IsValid. IsValid therefore reflects the value only as of the last Validate call or the last
 * direct assignment. IsValid is left out of JSON, while the value and all the settings are
 * serialized with the field.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace DorvaLix.CMS.API.Data
{
    public class CmsFormField : CmsDataItemOwned<CmsForm>
    {
        #region Fields

        private string _caption;
        /// <summary>
        /// Starts as NotSet. A required field left at NotSet, or at any type not named in
        /// Validate's switch, passes validation whenever Value is not null.
        /// </summary>
        private EditorGroupControlTypes _fieldType = EditorGroupControlTypes.NotSet;
        private int? _maxLength;
        private byte? _decimalPlaces;
        private bool _isRequired;
        private int _displayOrder;
        private string _validationMessage;
        private string _helpText;
        private string _blankText;
        private string _otherText;
        private string[] _fieldValues;
        private object _value;
        /// <summary>
        /// Starts true, so a field that has never been validated counts as valid.
        /// </summary>
        private bool _isValid = true;

        #endregion Fields

        #region Constructors

        public CmsFormField(CmsForm owner = null)
            : base(owner)
        {
        }

        #endregion Constructors

        #region Properties

        public string Caption
        {
            get { return _caption; }
            set { SetProperty<string>(ref _caption, value, nameof(Caption)); }
        }

        public EditorGroupControlTypes FieldType
        {
            get { return _fieldType; }
            set { SetProperty<EditorGroupControlTypes>(ref _fieldType, value, nameof(FieldType)); }
        }

        public int? MaxLength
        {
            get { return _maxLength; }
            set { SetProperty<int?>(ref _maxLength, value, nameof(MaxLength)); }
        }

        public byte? DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { SetProperty<byte?>(ref _decimalPlaces, value, nameof(DecimalPlaces)); }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set { SetProperty<bool>(ref _isRequired, value, nameof(IsRequired)); }
        }

        public int DisplayOrder
        {
            get { return _displayOrder; }
            set { SetProperty<int>(ref _displayOrder, value, nameof(DisplayOrder)); }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set { SetProperty<string>(ref _validationMessage, value, nameof(ValidationMessage)); }
        }

        public string HelpText
        {
            get { return _helpText; }
            set { SetProperty<string>(ref _helpText, value, nameof(HelpText)); }
        }

        public string BlankText
        {
            get { return _blankText; }
            set { SetProperty<string>(ref _blankText, value, nameof(BlankText)); }
        }

        public string OtherText
        {
            get { return _otherText; }
            set { SetProperty<string>(ref _otherText, value, nameof(OtherText)); }
        }

        public string FieldTag { get; set; }

        public string[] FieldValues
        {
            get { return _fieldValues; }
            set { SetProperty<string[]>(ref _fieldValues, value, nameof(FieldValues)); }
        }

        public object Value
        {
            get { return _value; }
            set { SetProperty<object>(ref _value, value, nameof(Value)); }
        }

        [JsonIgnore()]
        public bool IsValid
        {
            get { return _isValid; }
            set { SetProperty<bool>(ref _isValid, value, nameof(IsValid)); }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Checks Value against the field type in two stages. The switch either decides directly by
        /// parsing Value.ToString(), or queues DataAnnotations attributes in addl. Those attributes
        /// run only if the switch left IsValid true. The method returns the same value it stores in
        /// IsValid.
        /// </summary>
        public bool Validate()
        {
            // Reset first so that a failure from an earlier call never carries over into this one.
            IsValid = true;

            // A field that is not required is valid with any value, including null or text that
            // would not parse.
            if (!IsRequired)
            {
                return true;
            }

            if (Value == null)
            {
                IsValid = false;
                return false;
            }

            var addl = new List<ValidationAttribute>();

            switch (FieldType)
            {
                // A required check box passes only when the value parses as true, so the text
                // "False" fails and so does "yes", which does not parse at all.
                case EditorGroupControlTypes.CheckBox:
                    IsValid = false;
                    bool sel;

                    if (bool.TryParse(Value.ToString(), out sel))
                    {
                        IsValid = sel;
                    }

                    break;

                case EditorGroupControlTypes.CheckBoxList:
                    // Any non-blank text passes; the entries are not compared with FieldValues.
                    if (string.IsNullOrWhiteSpace(Value.ToString()))
                    {
                        IsValid = false;
                    }

                    break;

                case EditorGroupControlTypes.DateTime:
                case EditorGroupControlTypes.Date:
                    // Parsed with the current thread culture, so whether a given date text passes
                    // depends on that culture's date formats.
                    if (!DateTime.TryParse(Value.ToString(), out DateTime tmpDt))
                    {
                        IsValid = false;
                    }

                    break;

                case EditorGroupControlTypes.DropDownList:
                case EditorGroupControlTypes.RadioButtonList:
                case EditorGroupControlTypes.TimeZone:
                    // With AllowEmptyStrings false, the attribute fails an empty or
                    // whitespace-only string. The chosen value is not checked against FieldValues.
                    addl.Add(new RequiredAttribute
                        {
                            AllowEmptyStrings = false
                        }
                    );
                    break;

                case EditorGroupControlTypes.Email:
                    addl.Add(new RequiredAttribute
                        {
                            AllowEmptyStrings = false
                        }
                    );
                    // Runs after the Required attribute in the loop below, so a blank address
                    // already fails on the first attribute.
                    addl.Add(new EmailAddressAttribute());
                    break;

                case EditorGroupControlTypes.Integer:
                    // Current-culture Int32 parse: "42" passes, while "42.0" and numbers outside
                    // the Int32 range fail.
                    if (!int.TryParse(Value.ToString(), out int tmpInt))
                    {
                        IsValid = false;
                    }

                    break;

                case EditorGroupControlTypes.Money:
                case EditorGroupControlTypes.Numeric:
                    // Dollar and percent signs are stripped first, then the rest is parsed with
                    // invariant rules and NumberStyles.Any. So "$1,234.50" becomes "1,234.50" and
                    // parses to 1234.5, and "15%" parses to 15.
                    if (!double.TryParse(Value.ToString().Replace("$", "").Replace("%", ""), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out double tmpNum))
                    {
                        IsValid = false;
                    }

                    break;

                case EditorGroupControlTypes.Password:
                case EditorGroupControlTypes.TextBox:
                case EditorGroupControlTypes.TextBoxMultiLine:
                    addl.Add(new RequiredAttribute
                        {
                            AllowEmptyStrings = false
                        }
                    );

                    // A MaxLength that is null, zero or negative adds no length limit. With
                    // MaxLength 10, an 11-character text fails the StringLength check.
                    if (MaxLength.GetValueOrDefault() > 0)
                    {
                        addl.Add(new StringLengthAttribute(MaxLength.Value));
                    }
                    break;
            }

            if (IsValid)
            {
                // Attributes run in the order they were added and stop at the first failure. Each
                // is given the raw Value object, not its string form.
                foreach (var itm in addl)
                {
                    if (!itm.IsValid(Value))
                    {
                        IsValid = false;
                        break;
                    }
                }
            }

            return IsValid;
        }

        #endregion Methods
    }
}
