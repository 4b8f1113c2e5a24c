/*
 * Contract for an element laid out by position, size and vertical padding, with an optional class
 * name and attribute dictionary, and drawn by passing it a DocumentRenderer.
 */
using System.Collections.Generic;

namespace Elravan.Document.Drawing
{
    public interface IDrawingElement
    {
        float Width { get; set; }
        float Height { get; set; }

        float Top { get; set; }
        float Left { get; set; }

        float PaddingTop { get; set; }
        float PaddingBottom { get; set; }

        string ClassName { get; set; }
        Dictionary<string, object> Attributes { get; }
        bool HasAttributes { get; }

        void Render(DocumentRenderer renderer);
    }
}
