/*
 * Draws a document rectangle on the Skia canvas: an optional filled background, then an optional
 * stroked border, using the renderer's paint for the background colour.
 */
using Elravan.API.EBook;
using Elravan.Document;
using Colors = Elravan.Document.Colors;
using Elravan.Document.Interaction;
using Xamarin.Forms.Xaml;
using SkiaSharp;

namespace Elravan.Mobile.Document
{
	public class Rectangle : Elravan.Document.Drawing.Rectangle
	{
		public Rectangle(DocumentSetup setup, float height) : base(setup, height)
		{
		}

        public void Render(Renderer renderer)
        {
            // Returns without drawing when there is no background and no visible border, meaning
            // either a zero width or no border colour.
            if (BackgroundColor == Colors.None)
            {
                if (BorderWidth == 0 || BorderColor == Colors.None)
                    return;
            }

            SKPaint paint = renderer.GetPaint(BackgroundColor);
            // Example: Top 10, Height 50, PaddingTop 5 and PaddingBottom 5 give a rect from y 15
            // to y 50.
            SKRect rect = new SKRect(Left, Top + PaddingTop, Left + Width, Top + Height - PaddingTop - PaddingBottom);

            if (BackgroundColor != Colors.None)
                renderer.Canvas.DrawRect(rect, paint);

            if (BorderWidth > 0)
            {
                // The paint comes from the renderer, so its stroke width, colour and style are
                // saved here and restored after the border is drawn.
                float strokeWidth = paint.StrokeWidth;
                SKColor color = paint.Color;
                SKPaintStyle style = paint.Style;
                paint.StrokeWidth = BorderWidth;
                paint.Color = SkiaHelpers.ColorFromColors(BorderColor);
                paint.Style = SKPaintStyle.Stroke;
                renderer.Canvas.DrawRect(rect, paint);
                paint.Style = style;
                paint.Color = color;
                paint.StrokeWidth = strokeWidth;
            }
        }
    }
}
