/*
 * Library load modes, numbered 0 to 2 in order; Full is the default.
 */
namespace DorvaLix.CMS.API
{
	public enum LibraryLoadModes
	{
		Full,
		RootOnly,
		NoItems
	}
}
