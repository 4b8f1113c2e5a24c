/*
 * One tag read from the source: its name, close kind and attributes. StartIndex plus Length is the
 * index just past the tag, where the next text starts.
 */
namespace DorvaLix.Document.Html
{
    using System.Collections.Generic;

    public class HtmlTag
    {
        public HtmlTag()
        {
            Attributes = new Dictionary<string, string>();
        }

        public string Name { get; set; }

        public TagCloseType TagCloseType { get; set; }

        public int StartIndex { get; set; }

        public int Length { get; set; }

        public Dictionary<string, string> Attributes { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}", GetType().Name, Name, TagCloseType);
        }
    }
}
