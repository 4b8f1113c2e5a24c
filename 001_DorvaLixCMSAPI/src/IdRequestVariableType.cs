/*
 * Kinds of id a request may carry; None is 0.
 */
using System;

namespace DorvaLix.CMS.API
{
	public enum IdRequestVariableType
	{
		None,
		UniqueID,
		Guid,
		Key
	}
}
