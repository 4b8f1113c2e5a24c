/*
 * Specialised element types chosen by HtmlElement.Create: headings, anchors, images, videos, lists
 * and list items. The list types work out numbering from the tree: an item's position comes from
 * its parent list's items, and its depth from the list elements above that parent.
 */
namespace DorvaLix.Document.Html
{
    using System.Linq;
    using System.Collections.Generic;
    using DorvaLix.Core;

    public class HtmlHeadingElement : HtmlBlockElement
    {
        internal HtmlHeadingElement(HtmlTag tag)
            : base(tag)
        {
        }

        public int Level { get; set; }
    }

    public class HtmlAnchorElement : HtmlElement
    {
        internal HtmlAnchorElement(HtmlTag tag)
            : base(tag)
        {
        }

        public string HRef
        {
            get
            {
                string href;
                // Returns null when the anchor has no href attribute.
                return !Attributes.TryGetValue("href", out href) ? null : href;
            }
        }
    }

    public class HtmlImageElement : HtmlBlockElement
    {
        internal HtmlImageElement(HtmlTag tag)
            : base(tag)
        {
        }

        public string Src
        {
            get
            {
                string src;
                return !Attributes.TryGetValue("src", out src) ? null : src;
            }
        }
    }

    public class HtmlVideoElement : HtmlBlockElement
    {
        internal HtmlVideoElement(HtmlTag tag)
            : base(tag)
        {
        }

        public string Src
        {
            get
            {
                string src;
                return !Attributes.TryGetValue("src", out src) ? null : src;
            }
        }
    }

    public class HtmlListElement : HtmlBlockElement
    {
        internal HtmlListElement(HtmlTag tag)
            : base(tag)
        {
            // Compares the raw tag name with case. Create only builds lists for exactly "ul" or
            // "ol".
            if (tag.Name.Equals("ol")) {
                Ordered = true;
            }
        }

        public bool Ordered { get; }

        /// <summary>
        /// Only direct children that are list items. Other nodes, such as text between items, are
        /// skipped.
        /// </summary>
        public IEnumerable<HtmlListItemElement> Items => Nodes.OfType<HtmlListItemElement>();
    }

    public class HtmlListItemElement : HtmlBlockElement
    {
        public HtmlListItemElement(HtmlTag tag)
            : base(tag)
        {
        }

        /// <summary>
        /// One-based position among the parent list's items, for example 3 for the third li. It is
        /// 0 when the parent is not a list.
        /// </summary>
        public int Number
        {
            get
            {
                var number = 0;
                var parent = Parent as HtmlListElement;
                if (parent != null)
                    foreach (var element in parent.Items) {
                        number++;
                        if (element == this)
                            break;
                    }

                return number;
            }
        }

        /// <summary>
        /// At level 0 the third item gives "3.", at level 1 it gives "c.", and at level 2 it gives
        /// "iii.". Deeper levels, or no list parent, give an empty string.
        /// </summary>
        public string NumberAsString
        {
            get
            {
                var parent = Parent as HtmlListElement;
                if (parent != null) {
                    var level = Level;
                    // Any parent list not named "ul" is numbered.
                    bool unOrd = parent.Name.Equals("ul");
                    switch (level) {
                        case 0:
                            return unOrd ? "●" : Number + ".";
                        case 1:
                            return unOrd ? "○" : (char)('a' + (Number - 1)) + ".";
                        case 2:
                            return unOrd ? "▪" : Number.ToRomanNumeral().ToLower() + ".";
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Counts the list elements above the parent list. An li in a ul that sits inside an li of
        /// an ol has level 1.
        /// </summary>
        public int Level
        {
            get
            {
                var level = 0;
                var parent = Parent as HtmlListElement;
                if (parent != null) {
                    for (var element = parent.Parent; element != null; element = element.Parent) {
                        if (element is HtmlListElement)
                            level++;
                    }
                }

                return level;
            }
        }
    }
}
