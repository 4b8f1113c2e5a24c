/*
 * Maps the document's color values to SkiaSharp colors, and any value not listed comes out
 * transparent. The Selected and Important colors are parsed from hex strings on first use and then
 * kept in static fields.
 */
using Elravan.Document;
using SkiaSharp;

namespace Elravan.Mobile.Document
{
	public static class SkiaHelpers
	{
#pragma warning disable IDE1006 // Naming Styles
		/// <summary>
		/// Caches for the two parsed colors; an Empty value means the color has not been parsed
		/// yet.
		/// </summary>
		static SKColor _selectedColor = SKColors.Empty;
		static SKColor _importantColor = SKColor.Empty;
#pragma warning restore IDE1006 // Naming Styles

		/// would be great to find out how to use a system or resource color
		public static SKColor ColorFromColors(Colors color) => color switch
		{
			Colors.Black => SKColors.Black,
			Colors.Red => SKColors.Red,
			Colors.Gray => SKColors.Gray,
			Colors.LightGray => SKColors.LightGray,
			Colors.White => SKColors.White,
			Colors.Selected => _selectedColor != SKColors.Empty ? _selectedColor : _selectedColor = SKColor.Parse("C77B3E"),
			Colors.Important => _importantColor != SKColors.Empty ? _importantColor : _importantColor = SKColor.Parse("CCCCCC"),
			_ => SKColors.Transparent,
		};
	}
}
