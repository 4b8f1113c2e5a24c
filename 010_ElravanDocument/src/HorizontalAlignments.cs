/*
 * Horizontal placement of text within a TextBox's width.
 */
namespace Elravan.Document
{
	public enum HorizontalAlignments
	{
		Left,
		Center,
		Right,
		Justified
	}
}
