using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// MultiSelectAttribute marks a list property whose items are checked on and off.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property )]
    public class MultiSelectAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSelectAttribute"/> class.
        /// </summary>
        /// <param name="isRequired">Requires at least one item to be selected if true.</param>
        /// <param name="itemTextField">The name of the item property shown as its text.</param>
        /// <param name="isSelectedField">The name of the item's bool property bound to its check box.</param>
        public MultiSelectAttribute( bool isRequired, string itemTextField, string isSelectedField )
            : base( "MultiSelectAttribute" )
        {
            IsRequired = isRequired;
            ItemTextField = itemTextField;
            IsSelectedField = isSelectedField;
        }

        /// <summary>
        /// Determines if at least one item must be selected.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Gets the name of the item property shown as its text.
        /// </summary>
        public string ItemTextField { get; }

        /// <summary>
        /// Gets the name of the item's bool property bound to its check box.
        /// </summary>
        public string IsSelectedField { get; }

        /// <summary>
        /// The value is the list itself; a required list needs an item whose IsSelectedField is true.
        /// </summary>
        public override bool IsValid( object value )
        {
            if ( !IsRequired )
            {
                return true;
            }

            if ( value is IEnumerable items )
            {
                foreach ( var item in items )
                {
                    if ( item?.GetType().GetRuntimeProperty( IsSelectedField )?.GetValue( item ) is true )
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
