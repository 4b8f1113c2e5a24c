using System;
using System.ComponentModel.DataAnnotations;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// EnumListAttribute marks a property whose value is picked from the members of an enum.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property )]
    public class EnumListAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumListAttribute"/> class.
        /// </summary>
        /// <param name="enumType">The enum whose members are listed.</param>
        /// <param name="isRequired">Requires a member of the enum to have been chosen if true.</param>
        /// <param name="notSetText">The text of the empty (not set) entry.</param>
        public EnumListAttribute( Type enumType, bool isRequired = false, string notSetText = null )
            : base( "EnumListAttribute" )
        {
            EnumType = enumType;
            IsRequired = isRequired;
            NotSetText = notSetText;
        }

        /// <summary>
        /// Gets the enum whose members are listed.
        /// </summary>
        public Type EnumType { get; }

        /// <summary>
        /// Determines if a member must be chosen.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Gets the text of the empty (not set) entry.
        /// </summary>
        public string NotSetText { get; }

        /// <summary>
        /// An optional list accepts anything; a required one needs a defined member of EnumType.
        /// </summary>
        public override bool IsValid( object value )
        {
            return !IsRequired || ( value != null && Enum.IsDefined( EnumType, value ) );
        }
    }
}
