/*
 * Flags enum of form confirmation kinds that can be combined, e.g. Screen | User = 5.
 */
using System;
using System.ComponentModel;

using DorvaLix.Core;

namespace DorvaLix.CMS.API
{
	[Flags]
	public enum FormConfirmationTypes
	{
		[Description("Screen Message")]
		Screen = 1,

		[Description("Email to Website")]
		Email = 2,

		[Description("Email to User")]
		User = 4
	}

}
