/*
 * Social networks, each paired with a Font Awesome class name and a single-character CodeValue.
 * Facebook is 0.
 */
using DorvaLix.Core;

namespace DorvaLix.CMS.API
{
	public enum SocialMediaTypes
	{
		[CodeValue("\uF39E"), CodeName("fa fa-facebook-f")]
		Facebook,
		[CodeValue("\uF099"), CodeName("fa fa-twitter")]
		Twitter,
		[CodeValue("\uF0E1"), CodeName("fa fa-linkedin")]
		LinkedIn,
		[CodeValue("\uF16D"), CodeName("fa fa-instagram")]
		Instagram
	}

}
