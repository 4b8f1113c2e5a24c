/*
 * Vertical placement of text within a TextBox's height.
 */
namespace Elravan.Document
{
	public enum VerticalAlignments
	{
		Top,
		Middle,
		Bottom
	}
}
