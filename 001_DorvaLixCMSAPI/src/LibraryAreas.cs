/*
 * Flags enum of library areas; Library | Items = 3 selects both.
 */
using System;

namespace DorvaLix.CMS.API
{
	[Flags]
	public enum LibraryAreas
	{
		Library = 1,
		Items = 2
	}
}
