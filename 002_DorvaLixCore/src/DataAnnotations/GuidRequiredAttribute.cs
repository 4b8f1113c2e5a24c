using System;
using System.ComponentModel.DataAnnotations;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// GuidRequiredAttribute is a validator for entities that have a Guid property that determines if the entity has a valid ID.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Method )]
    public class GuidRequiredAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidRequiredAttribute"/> class.
        /// </summary>
        /// <param name="isRequired">Requires the Guid to be a non-empty Guid if set to <c>true</c>.</param>
        public GuidRequiredAttribute( bool isRequired )
            : base( "GuidRequiredAttribute" )
        {
            IsRequired = isRequired;
        }

        /// <summary>
        /// Determines if a non-empty Guid is required.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public override bool IsValid( object value )
        {
            // When not required, any value passes, including null and non-Guid types.
            if ( !IsRequired )
            {
                return true;
            }

            Guid guid;

            // A string that fails to parse falls through and, not being a Guid, returns false. So
            // "abc" and "" are both invalid.
            if ( value is string stringValue && Guid.TryParse( stringValue, out guid ) )
            {
                return guid != Guid.Empty;
            }

            if ( value is Guid )
            {
                return (Guid)value != Guid.Empty;
            }

            // Null and any other type, such as a nullable Guid's underlying null or an int, are
            // rejected.
            return false;
        }
    }
}
