/*
 * Load depths, numbered 0 to 2 in order; ItemOnly is the default.
 */
namespace DorvaLix.CMS.API
{
	public enum LibraryItemLoadModes
	{
		ItemOnly,
		ImmediateChildren,
		AllChildren
	}
}
