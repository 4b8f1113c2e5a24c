using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// PickerAttribute is a validator for entities that correspond with data selected from a default picker control.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Method )]
    public class PickerAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PickerAttribute"/> class.
        /// </summary>
        /// <param name="isRequired">Requires an object to have been selected from the picker if true.</param>
        /// <param name="itemTextField">The name of the property that stores the text field of a selected object.</param>
        /// <param name="itemValueField">The name of the property that stores the value field of a selected object. Required only if isRequired is true.</param>
        public PickerAttribute( bool isRequired, string itemTextField, string itemValueField = null )
            : base( "PickerAttribute" )
        {
            IsRequired = isRequired;
            ItemTextField = itemTextField;
            ItemValueField = itemValueField;
        }

        /// <summary>
        /// Determine if an item must be selected in the picker control. If item selection is required, ItemValueField cannot be null.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Gets the name of the property that stores the text field of a selected object. The text-field is typically
        /// the property bound to the picker control DisplayMemberPath property.
        /// </summary>
        public string ItemTextField { get; }

        /// <summary>
        /// Gets the name of the property that stores the value field of a selected object. The value-field is typically
        /// the property bound to the picker control SelectedValuePath property.
        /// </summary>
        public string ItemValueField { get; }

        /// <summary>
        /// Gets or sets a value that, when matched to the item value field of the selected item,
        /// will be considered as a failure to validate.
        /// </summary>
        public object InvalidValue { get; set; }

        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public override bool IsValid( object value )
        {
            // An optional picker accepts anything, including null, and skips the ItemValueField
            // check entirely.
            if ( !IsRequired )
            {
                return true;
            }

            // at this point, item selection is required, so if value is null, it can't be valid
            if ( value == null )
            {
                return false;
            }

            // if item selection is required, then ItemValueField must not be empty
            if ( string.IsNullOrWhiteSpace( ItemValueField ) )
            {
                // This is a configuration error, so it throws instead of failing validation, and
                // it surfaces only when a non-null value is first validated.
                throw new InvalidOperationException( "IsRequired requires that ItemValueField not be empty." );
            }

            // The property is looked up on the runtime type, so a derived item type may expose
            // ItemValueField even when the declared type does not. A missing property throws
            // rather than returning false.
            var valueProperty = value.GetType().GetRuntimeProperty( ItemValueField );
            if ( valueProperty == null )
            {
                throw new ArgumentException( $"{value} does not contain a property named {ItemValueField}. Value cannot be tested." );
            }

            var itemValue = valueProperty.GetValue( value );

            // A selected item whose value field is null counts as no selection.
            if ( itemValue == null )
            {
                return false;
            }

            // Equals is called on InvalidValue, so the types must match exactly. For example, a
            // boxed int 0 does not equal a boxed long 0, so a sentinel of 0 would not reject a
            // long value of 0.
            if ( InvalidValue != null && InvalidValue.Equals( itemValue ) )
            {
                return false;
            }

            return true;
        }
    }
}
