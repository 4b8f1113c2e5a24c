using System;
using System.ComponentModel.DataAnnotations;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// AutoCompleteAttribute marks a text property entered with suggestions from a list.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property )]
    public class AutoCompleteAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoCompleteAttribute"/> class.
        /// </summary>
        /// <param name="isRequired">Requires text to have been entered if true.</param>
        /// <param name="itemTextField">The name of the suggestion property searched and shown.</param>
        /// <param name="itemValueField">The name of the suggestion property that holds its value.</param>
        /// <param name="allowMultiSelect">Allows several suggestions to be chosen.</param>
        /// <param name="allowPartialText">Completes the text as it is typed.</param>
        public AutoCompleteAttribute( bool isRequired, string itemTextField, string itemValueField, bool allowMultiSelect, bool allowPartialText )
            : base( "AutoCompleteAttribute" )
        {
            IsRequired = isRequired;
            ItemTextField = itemTextField;
            ItemValueField = itemValueField;
            AllowMultiSelect = allowMultiSelect;
            AllowPartialText = allowPartialText;
        }

        /// <summary>
        /// Determines if text must be entered.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Gets the name of the suggestion property searched and shown.
        /// </summary>
        public string ItemTextField { get; }

        /// <summary>
        /// Gets the name of the suggestion property that holds its value.
        /// </summary>
        public string ItemValueField { get; }

        /// <summary>
        /// Gets whether several suggestions can be chosen.
        /// </summary>
        public bool AllowMultiSelect { get; }

        /// <summary>
        /// Gets whether the text is completed as it is typed.
        /// </summary>
        public bool AllowPartialText { get; }

        /// <summary>
        /// An optional entry accepts anything; a required one needs non-blank text.
        /// </summary>
        public override bool IsValid( object value )
        {
            return !IsRequired || !string.IsNullOrWhiteSpace( value?.ToString() );
        }
    }
}
