using System;
using System.ComponentModel.DataAnnotations;

namespace DorvaLix.Core.DataAnnotations
{
    /// <summary>
    /// CheckboxAttribute marks a bool property shown as a check box with its display name.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property )]
    public class CheckboxAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckboxAttribute"/> class.
        /// </summary>
        public CheckboxAttribute()
            : base( "CheckboxAttribute" )
        {
        }
    }
}
