/*
 * Flags enum of login providers, each a separate power of two so several can be combined, e.g.
 * Facebook | Google = 18. There is no 0 member, so a value of 0 matches no name.
 */
using System;
using System.ComponentModel;

using DorvaLix.Core;

namespace DorvaLix.CMS.API
{
	[Flags()]
	public enum AuthenticationProviders
	{
		/// <summary>
		/// Internal has an empty CodeName, while the external providers carry Font Awesome class
		/// names.
		/// </summary>
		[CodeName("")]
		Internal = 1,
		[CodeName("fa fa-facebook-square")]
		Facebook = 2,
		[CodeName("fa fa-twitter-square")]
		Twitter = 4,
		[CodeName("fa fa-windows"), Description("Windows Live")]
		Microsoft = 8,
		[CodeName("fa fa-google-plus-square"), Description("Google+")]
		Google = 16
	}
}
