/*
 * Declares two marker attributes with no members: one allowed on fields and properties, the other
 * on classes and methods.
 */
using System;

namespace DorvaLix.CMS.API
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class UserSelectableAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public class RequiresAuthenticationAttribute : Attribute
	{
	}
}
