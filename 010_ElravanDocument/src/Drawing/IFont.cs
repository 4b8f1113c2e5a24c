/*
 * Describes text styling as a size, a leading and a color.
 */
namespace Elravan.Document.Drawing
{
	public interface IFont
	{
		double Size { get; set; }
		double Leading { get; set; }
		Colors Color { get; set; }
	}
}
