/*
 * Element kind that always counts as a block once it is constructed.
 */
namespace DorvaLix.Document.Html
{
    public class HtmlBlockElement : HtmlElement
    {
        internal HtmlBlockElement(HtmlTag tag)
            : base(tag)
        {
            IsBlock = true;
        }
    }
}
