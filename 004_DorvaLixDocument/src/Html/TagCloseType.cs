/*
 * How a tag ends. Only Open makes HtmlDocument parse children under it.
 */
namespace DorvaLix.Document.Html
{
    public enum TagCloseType
    {
        Open,
        Close,
        AutoClose
    }
}
