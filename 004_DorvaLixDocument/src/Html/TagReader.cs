namespace DorvaLix.Document.Html
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Reads the tags of an HTML string one at a time, keeping the one before so the text between
    /// them can be taken. Void elements (br, img, hr, ...) come back self-closing.
    /// </summary>
    public class TagReader
    {
        private static readonly Regex TagPattern = new Regex(@"<(/?)([A-Za-z][A-Za-z0-9]*)((?:[^>""']|""[^""]*""|'[^']*')*?)(/?)>", RegexOptions.Singleline);
        private static readonly Regex AttributePattern = new Regex(@"([A-Za-z_:][-A-Za-z0-9_:.]*)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?", RegexOptions.Singleline);
        private static readonly string[] VoidElements = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "source", "wbr" };

        private int _position;

        private TagReader(string document)
        {
            Document = document;
        }

        public static bool Any(string document) => TagPattern.IsMatch(document);

        public static TagReader Create(string document) => new TagReader(document);

        public string[] BlockElementOverrides { get; set; }

        public string Document { get; }

        public HtmlTag PreviousTag { get; private set; }

        public HtmlTag CurrentTag { get; private set; }

        /// <summary>
        /// Moves to the next tag; false at the end of the document, with CurrentTag left on the
        /// last tag.
        /// </summary>
        public bool Read()
        {
            var match = TagPattern.Match(Document, _position);
            if (!match.Success) {
                return false;
            }

            var tag = new HtmlTag
            {
                Name = match.Groups[2].Value,
                StartIndex = match.Index,
                Length = match.Length,
            };

            if (match.Groups[1].Length > 0) {
                tag.TagCloseType = TagCloseType.Close;
            }
            else {
                tag.TagCloseType = match.Groups[4].Length > 0 || VoidElements.Contains(tag.Name.ToLowerInvariant()) ? TagCloseType.AutoClose : TagCloseType.Open;

                foreach (Match attribute in AttributePattern.Matches(match.Groups[3].Value)) {
                    var value = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value;
                    tag.Attributes[attribute.Groups[1].Value.ToLowerInvariant()] = value;
                }
            }

            _position = match.Index + match.Length;
            PreviousTag = CurrentTag;
            CurrentTag = tag;
            return true;
        }
    }
}
