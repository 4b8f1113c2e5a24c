/*
 * Builds an element tree from a markup string. Load strips line breaks and comments, then AddNodes
 * pulls tags from a TagReader one at a time. Between consecutive tags it adds the text that lies
 * between them, and it recurses under each opening tag. A shared stack of open tag names lets a
 * closing tag unwind every nested call until it reaches the level that opened it.
 */
namespace DorvaLix.Document.Html
{
    using System;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class HtmlDocument : HtmlElement
    {
        public HtmlDocument()
            : base()
        {
            Name = "doc";
        }

        /// <summary>
        /// Searches depth-first in document order and returns null when no element is named "body".
        /// </summary>
        public HtmlElement Body => Descendants().FirstOrDefault(d => d.Name == "body");

        /// <summary>
        /// Runs Load on the thread pool and passes no block overrides.
        /// </summary>
        public static async Task<HtmlDocument> LoadAsync(string document)
        {
            return await Task.Run(() =>
            {
                return Load(document);
            });
        }

        public static HtmlDocument Load(string document, string[] blockElementOverrides = null)
        {
            var doc = new HtmlDocument();

            if (!string.IsNullOrWhiteSpace(document)) {
                // When TagReader.Any finds no tags, the whole input becomes a single text node and
                // is not cleaned.
                if (TagReader.Any(document)) {
                    // Tag positions are measured against the cleaned string, so the reader must be
                    // created from the cleaned string rather than the input.
                    document = Clean(document);
                    var reader = TagReader.Create(document);
                    reader.BlockElementOverrides = blockElementOverrides;

                    AddNodes(reader, doc, new Stack<string>());
                }
                else {
                    doc.TryToAddText(new HtmlTextElement() { Content = document });
                }
            }

            return doc;
        }

        /// <summary>
        /// Returns the name of a closing tag that belongs to this level or an outer one, or null
        /// when the reader runs out. In that case only the innermost level still open gets the
        /// trailing text.
        /// </summary>
        private static string AddNodes(TagReader reader, HtmlElement parent, Stack<string> openTagStack)
        {
            while (reader.Read()) {
                // This is the text between the end of the previous tag and the start of the
                // current one. It is null when that span is empty.
                var contentTag = HtmlTextElement.Create(reader.Document, reader.PreviousTag, reader.CurrentTag);
                parent.TryToAddText(contentTag);
                // A closing tag matches any open name, ignoring case, and the match hands control
                // back up. Closing tags with no match fall through and are added as nodes.
                if (reader.CurrentTag.TagCloseType == TagCloseType.Close && openTagStack.Any(t => t.Equals(reader.CurrentTag.Name, StringComparison.CurrentCultureIgnoreCase))) {
                    return reader.CurrentTag.Name;
                }

                var node = parent.AddNode(reader.CurrentTag);
                node.Parent = parent;

                // Names listed in the overrides, compared ignoring case, are treated as blocks
                // whatever type Create chose.
                if (reader.BlockElementOverrides != null)
                    foreach (var block in reader.BlockElementOverrides)
                        if (node.Name.Equals(block, StringComparison.OrdinalIgnoreCase)) {
                            node.IsBlock = true;
                            break;
                        }

                // content node found, continue parsing after found node
                if (reader.CurrentTag.TagCloseType == TagCloseType.Open) {
                    openTagStack.Push(reader.CurrentTag.Name);
                    var tag = AddNodes(reader, node, openTagStack);
                    // For example, in "<p>a<b>c</p>", the call for b gets "p", pops "b", and
                    // passes "p" upward. The call for p then pops "p", which matches, so parsing
                    // resumes there.
                    if (!string.Equals(tag, openTagStack.Pop(), StringComparison.CurrentCultureIgnoreCase)) {
                        // when we pop out, we need to verify that we have called the correct version of ourselves...
                        return tag;
                    }
                }
            }

            // This is the text after the last tag up to the end of the document.
            parent.TryToAddText(HtmlTextElement.Create(reader.Document, reader.CurrentTag, null));
            return null;
        }

        /// <summary>
        /// Line breaks are removed together with the whitespace that follows them, and only then
        /// are comments removed. This lets a comment that spanned several lines match the comment
        /// pattern.
        /// </summary>
        private static string Clean(string doc)
        {
            // clean text returns
            doc = Regex.Replace(doc, @"\r\n\s+|\n\s+|\r\n|\n|\r", string.Empty, RegexOptions.Singleline);
            // remove comment blocks <!-- ... -->
            doc = Regex.Replace(doc, "<!--.*?-->", string.Empty);
            return doc;
        }
    }
}
