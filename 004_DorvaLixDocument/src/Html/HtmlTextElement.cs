/*
 * Text nodes cut from the source between two tags, with a fixed set of named entities decoded.
 * Create turns tag positions into a substring range and returns null for empty spans, so callers
 * can add its result unconditionally through TryToAddText. HtmlBrElement reuses the text type to
 * stand for a line break.
 */
namespace DorvaLix.Document.Html
{
    using System;
    using System.Text;

    public class HtmlTextElement : HtmlElement
    {
        internal HtmlTextElement()
            : base()
        {
            Name = "text";
        }

        /// <summary>
        /// Content stays null when the document is empty or the range is empty or reversed.
        /// </summary>
        internal HtmlTextElement(string doc, int startIndex, int endIndex)
            : this()
        {
            if (!string.IsNullOrEmpty(doc) && (endIndex - startIndex) > 0) {
                StringBuilder builder = new StringBuilder(doc.Substring(startIndex, endIndex - startIndex));

                // Replacements run one after another over the whole buffer, so the order of these
                // lines decides the output. Only the entities listed here are decoded; numeric
                // references stay as written.
                builder.Replace("&nbsp;", " ");
                builder.Replace("&lt;", "<");
                builder.Replace("&gt;", ">");
                builder.Replace("&ndash;", "–");
                builder.Replace("&mdash;", "—");
                builder.Replace("&copy;", "©");
                builder.Replace("&reg;", "®");
                builder.Replace("&trade;", "™");
                builder.Replace("&bull;", "•");
                // &amp; is decoded after &lt; and &gt;, so "&amp;lt;" becomes "&lt;" and not "<".
                // Moving this line earlier would decode twice.
                builder.Replace("&amp;", "&");
                builder.Replace("&times;", "×");
                builder.Replace("&divide;", "÷");
                builder.Replace("&frac14;", "¼");
                builder.Replace("&frac12;", "½");
                builder.Replace("&frac34;", "¾");
                builder.Replace("&quot;", "\"");
                builder.Replace("&lsquo;", "‘");
                builder.Replace("&rsquo;", "’");
                builder.Replace("&ldquo;", "“");
                builder.Replace("&rdquo;", "”");
                builder.Replace("&laquo;", "«");
                builder.Replace("&raquo;", "»");
                builder.Replace("&deg;", "°");
                builder.Replace("&plusmn;", "±");
                builder.Replace("&aacute;", "á");
                builder.Replace("&eacute;", "é");
                builder.Replace("&iacute;", "í");
                builder.Replace("&oacute;", "ó");
                builder.Replace("&uacute;", "ú");
                builder.Replace("&yacute;", "ý");
                builder.Replace("&Aacute;", "Á");
                builder.Replace("&Eacute;", "É");
                builder.Replace("&Iacute;", "Í");
                builder.Replace("&Oacute;", "Ó");
                builder.Replace("&Uacute;", "Ú");
                builder.Replace("&Yacute;", "Ý");
                builder.Replace("&agrave;", "à");
                builder.Replace("&egrave;", "è");
                builder.Replace("&igrave;", "ì");
                builder.Replace("&ograve;", "ò");
                builder.Replace("&ugrave;", "ù");
                builder.Replace("&Agrave;", "À");
                builder.Replace("&Egrave;", "È");
                builder.Replace("&Igrave;", "Ì");
                builder.Replace("&Ograve;", "Ò");
                builder.Replace("&Ugrave;", "Ù");
                builder.Replace("&ntilde;", "ñ");
                builder.Replace("&Ntilde;", "Ñ");
                builder.Replace("&otilde;", "õ");
                builder.Replace("&Otilde;", "Õ");
                builder.Replace("&iquest;", "¿");

                Content = builder.ToString();
            }
        }

        /// <summary>
        /// In "&lt;p&gt;hi&lt;/p&gt;", if the p tag starts at 0 with length 3 and the closing tag
        /// starts at 5, the result is the substring from 3 of length 2, "hi". A null start tag
        /// means the start of the document, and a null end tag means its end.
        /// </summary>
        internal static HtmlTextElement Create(string doc, HtmlTag startTag, HtmlTag endTag)
        {
            int startIndex = 0;
            if (startTag != null) {
                startIndex = startTag.StartIndex + startTag.Length;
            }

            int endIndex = doc.Length;
            if (endTag != null) {
                endIndex = endTag.StartIndex;
            }

            var element = new HtmlTextElement(doc, startIndex, endIndex);

            // Null means there was nothing to add.
            return string.IsNullOrEmpty(element.Content) ? null : element;
        }
    }

    /// <summary>
    /// The name stays "text" and it is not a block, so a br acts as a newline in InnerText and
    /// InnerHtml.
    /// </summary>
    public class HtmlBrElement : HtmlTextElement
    {
        public HtmlBrElement()
        {
            Content = Environment.NewLine;
        }
    }
}
