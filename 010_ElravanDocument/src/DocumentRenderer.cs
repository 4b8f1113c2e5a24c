/*
 * Base for drawing a laid-out document. Subclasses supply the primitive drawing calls and
 * filler-ad setup, while this class walks the pages. RenderDocument initializes fillers first,
 * then hands each page in range to that page's own Render, which receives this renderer.
 */
using Elravan.Document.Drawing;

namespace Elravan.Document
{
    public abstract class DocumentRenderer
    {
        public Document Document { get; }

        public abstract void DrawText(TextBox textbox);
        public abstract void DrawRectangle(Rectangle rect);
        public abstract void DrawLine(Line line);
        public abstract bool DrawAdContent(Advertisement advertisement);
        public abstract void InitializeFillers();

        public FillerAdList FillerAds { get; protected set; }


        public DocumentRenderer(Document document)
        {
            Document = document;
        }

        public virtual void RenderElement(IDataElement element)
        {
            element.Render(this);
        }

        public virtual void RenderDocument(int pageIndexStart = 0, int pageIndexEnd = int.MaxValue)
        {
            InitializeFillers();
            Document.OnLayoutProgress("Rendering Pages", 70, false);
            // With 90 pages the step is 3, so pages 0, 3 and 6 report progress 70, 71 and 72.
            // Fewer than 30 pages gives a step of 1.
            int progressCountStep = System.Math.Max(Document.Pages.Count / 30, 1);
            // The end is clamped to the page count, so the default int.MaxValue renders through
            // the last page.
            for (int i = pageIndexStart; i < pageIndexEnd && (i < Document.Pages.Count); i++)
            {
                if (Document.Cancellation.IsCancellationRequested)
                    break;

                RenderPage(Document.Pages[i]);

                if ((i % progressCountStep) == 0)
                    Document.OnLayoutProgress($"Rendering Pages {i + 1} of {Document.Pages.Count}", 70 + i / progressCountStep);
            }
        }

        public void RenderPage(int pageIndex)
        {
            RenderPage(Document.Pages[pageIndex]);
        }

        public virtual void RenderPage(Page page)
        {
            page.Render(this);
        }

        public virtual void  RenderColumn(Column column)
        {
            column.Render(this);
        }

        public virtual void DrawTextSpecificHeight(TextBoxSpecificHeight spec)
        {
            DrawText(spec);
        }
    }
}
