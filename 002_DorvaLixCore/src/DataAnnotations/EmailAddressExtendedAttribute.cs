using System;
using System.ComponentModel.DataAnnotations;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// EmailAddressExtendedAttribute validates an e-mail address that may be left empty unless it
    /// is required.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property )]
    public class EmailAddressExtendedAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmailAddressExtendedAttribute"/> class.
        /// </summary>
        /// <param name="isRequired">Requires an address to have been entered if true.</param>
        public EmailAddressExtendedAttribute( bool isRequired )
            : base( DataType.EmailAddress )
        {
            IsRequired = isRequired;
        }

        /// <summary>
        /// Determines if an address must be entered.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Blank text passes only when not required; anything else must be an e-mail address.
        /// </summary>
        public override bool IsValid( object value )
        {
            if ( string.IsNullOrWhiteSpace( value as string ) )
            {
                return !IsRequired;
            }

            return new EmailAddressAttribute().IsValid( value );
        }
    }
}
