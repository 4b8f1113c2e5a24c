/*
 * Edit states, numbered 0 to 2 in the listed order; ReadOnly is the default.
 */
namespace DorvaLix.CMS.API
{
	public enum EditModes
	{
		ReadOnly,
		Editable,
		Editing
	}

}
