/*
 * A Rectangle whose height is its thickness, drawn through the renderer's line routine instead of
 * as a rectangle.
 */
namespace Elravan.Document.Drawing
{
    public class Line : Rectangle
    {
        public Line(DocumentSetup setup, float thickness) : base(setup, thickness)
        {
            Thickness = thickness;
        }

        public float Thickness { get; }

        public override void Render(DocumentRenderer renderer)
        {
            renderer.DrawLine(this);
        }
    }
}
