/*
 * Toolbar sets, numbered 0 to 3 in order; Minimal is the default.
 */
namespace DorvaLix.CMS.API
{
	public enum Toolsets
	{
		Minimal,
		Standard,
		Full,
		Custom
	}
}
