/*
 * Generic node of the parsed tree. It holds a lowercased name, attributes, child nodes, a parent
 * link and optional text content. Create chooses the subclass for a tag, and AddNode attaches it
 * as a child. The query members either walk the tree, as Descendants and Ascendants do, or rebuild
 * text and markup from the direct children.
 */
namespace DorvaLix.Document.Html
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class HtmlElement
    {
        /// <summary>
        /// Filled lazily by Styles and kept afterwards. It stays null while there is no style
        /// attribute.
        /// </summary>
        private Dictionary<string, string> _styles;

        internal HtmlElement()
        {
            Nodes = new List<HtmlElement>();
            IsBlock = false;
        }

        internal HtmlElement(HtmlTag openTag)
            : this()
        {
            Name = openTag.Name.ToLowerInvariant();
            Attributes = openTag.Attributes;
        }

        public bool IsBlock { get; internal set; }

        public List<HtmlElement> Nodes { get; }

        public string Name { get; set; }

        public HtmlElement Parent { get; set; }

        /// <summary>
        /// Parses "color: red; margin:0" into color→red and margin→0. Each declaration is split at
        /// its first colon only, so values that contain colons survive. Pieces without a colon are
        /// skipped, and a repeated property name makes Add throw.
        /// </summary>
        public Dictionary<string, string> Styles
        {
            get
            {
                string style;
                if (_styles == null && Attributes != null && Attributes.TryGetValue("style", out style)) {
                    _styles = new Dictionary<string, string>();
                    foreach (var s in style.Split(';')) {
                        var keyValue = s.Split(new[] { ':' }, 2);
                        if (keyValue.Length >= 2) {
                            _styles.Add(keyValue[0].Trim(), keyValue[1].Trim());
                        }
                    }
                }

                return _styles;
            }
        }

        public string Content { get; set; }

        /// <summary>
        /// Looks only at direct children, not deeper descendants.
        /// </summary>
        public bool ContainsBlock => Nodes.FirstOrDefault(n => n.IsBlock) != null;

        public Dictionary<string, string> Attributes { get; }

        /// <summary>
        /// Combines this node's own Content with the Content of each direct child. It returns null
        /// once any child is not a text node; br counts as a text node.
        /// </summary>
        public string InnerText
        {
            get
            {
                var sb = new StringBuilder(Content);

                foreach (var node in Nodes) {
                    var text = node as HtmlTextElement;

                    if (text == null)
                        // can't return text if there are nested elements
                        return null;

                    sb.Append(node.Content);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Rebuilds inline markup from names alone and drops all attributes. It returns null when
        /// any direct child is a block.
        /// </summary>
        public string InnerHtml
        {
            get
            {
                // has block or linebreak; not simple text
                if (ContainsBlock)
                    return null;

                var sb = new StringBuilder();
                foreach (var node in Nodes) {
                    var text = node as HtmlTextElement;

                    if (text != null) {
                        sb.Append(text.Content);
                    }
                    else {
                        sb.Append("<" + node.Name + ">" + node.InnerHtml + "</" + node.Name + ">");
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Lazy preorder walk: each child comes before its own subtree.
        /// </summary>
        public IEnumerable<HtmlElement> Descendants()
        {
            foreach (var descendant in Nodes) {
                yield return descendant;

                foreach (var node in descendant.Descendants()) {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Nearest ancestor with the given name, ignoring case. This node itself is excluded.
        /// </summary>
        public HtmlElement Ascendant(string name)
        {
            return Ascendants().FirstOrDefault(a => a.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<HtmlElement> Ascendants()
        {
            var parent = Parent;
            while (parent != null) {
                yield return parent;
                parent = parent.Parent;
            }
        }

        /// <summary>
        /// Unlike Ascendant, this starts with the element itself and compares names with case.
        /// Names built from tags are lowercase.
        /// </summary>
        public HtmlElement FindParent(string tagName)
        {
            for (var element = this; element != null; element = element.Parent) {
                if (element.Name.Equals(tagName))
                    return element;
            }

            return null;
        }

        internal HtmlElement AddNode(HtmlTag tag)
        {
            // The caller sets Parent; this method only appends the node.
            HtmlElement element = Create(tag);
            Nodes.Add(element);
            return element;
        }

        internal void TryToAddText(HtmlTextElement text)
        {
            if (text != null)
                Nodes.Add(text);
        }

        public override string ToString()
        {
            return GetType().Name + " - " + Name + ": " + Content + " (" + (Attributes == null ? "" : Attributes.Count.ToString()) + " - " + (Styles == null ? "" : Styles.Count.ToString()) + ")";
        }

        /// <summary>
        /// Matches the raw tag name with case, so an uppercase "H1" falls through to a plain
        /// HtmlElement. For headings, "h3" gives Level 3.
        /// </summary>
        public static HtmlElement Create(HtmlTag tag)
        {
            HtmlElement element = null;

            switch (tag.Name ?? string.Empty) {
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    element = new HtmlHeadingElement(tag) { Level = int.Parse(tag.Name.Substring(1)) };
                    break;
                case "a":
                    element = new HtmlAnchorElement(tag);
                    break;
                case "p":
                case "div":
                case "pre":
                case "hr":
                case "blockquote":
                    element = new HtmlBlockElement(tag);
                    break;
                case "img":
                    element = new HtmlImageElement(tag);
                    break;
                case "video":
                    element = new HtmlVideoElement(tag);
                    break;
                case "ul":
                case "ol":
                    element = new HtmlListElement(tag);
                    break;
                case "li":
                    element = new HtmlListItemElement(tag);
                    break;
                case "br":
                    // The tag and its attributes are dropped.
                    element = new HtmlBrElement();
                    break;
                default:
                    element = new HtmlElement(tag);
                    break;
            }

            return element;
        }
    }
}
