/*
 * Draws a horizontal rule as a filled rectangle of the line's thickness, placed at Top +
 * PaddingTop in the border colour.
 */
using Elravan.API.EBook;
using Elravan.Document;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaLix.Xamarin.Forms;

namespace Elravan.Mobile.Document
{
    public class Line : Elravan.Document.Drawing.Line
    {
		public Line(DocumentSetup setup, float thickness) : base(setup, thickness)
		{
		}

        public void Render(Renderer renderer)
        {
            renderer.Canvas.DrawRect(Left, Top + PaddingTop, Width, Thickness, renderer.GetPaint(BorderColor));
        }
    }
}
