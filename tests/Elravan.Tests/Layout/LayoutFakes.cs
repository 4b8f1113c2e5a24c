/*
 * Test doubles for the document layout code. Fake turns any interface into a property bag,
 * TestSetup gives fixed page geometry and a predictable text measure, and TestRenderer records
 * what drawing would do. TestSetup hands the one TestFont to every font request, so layout depends
 * only on character counts: 5 points per character and 12 points per wrapped line. TestRenderer
 * collects drawn text and rectangles in call order and ignores lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Elravan.API.EBook;
using Elravan.Document;
using Elravan.Document.Drawing;

namespace Elravan.Tests.Layout
{
    // Any interface as a property bag; other calls go to the handler, else return an empty result.
    public class Fake : DispatchProxy
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private Func<string, object[], object> _handler;

        /// <summary>
        /// DispatchProxy.Create builds the proxy, which is itself a Fake, so the cast below reaches
        /// its fields. Each public property of the values object seeds the bag under its name. For
        /// example, values new { Size = 3 } makes the getter for Size return 3. A null values
        /// object seeds nothing.
        /// </summary>
        public static T Of<T>(object values = null, Func<string, object[], object> handler = null)
        {
            var fake = Create<T, Fake>();
            var self = (Fake)(object)fake;
            self._handler = handler;
            foreach (var p in values?.GetType().GetProperties() ?? new PropertyInfo[0])
                self._values[p.Name] = p.GetValue(values);
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var name = method.Name;
            // Setters store by property name, so a later get returns the value even if it was not
            // seeded.
            if (name.StartsWith("set_")) { _values[name.Substring(4)] = args[0]; return null; }
            // Only stored names are answered here. Other getters fall through to the handler like
            // any other method.
            if (name.StartsWith("get_") && _values.TryGetValue(name.Substring(4), out var v)) return v;
            var result = _handler?.Invoke(name, args);
            var type = method.ReturnType;
            // A Task<T> return is wrapped with Task.FromResult. A null result becomes T's default
            // for value types, so Task<int> yields 0, and stays null for reference types.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GetGenericArguments()[0];
                result ??= inner.IsValueType ? Activator.CreateInstance(inner) : null;
                return typeof(Task).GetMethod("FromResult").MakeGenericMethod(inner).Invoke(null, new[] { result });
            }
            // A plain Task return is always a completed task, and the handler's result is dropped.
            if (type == typeof(Task)) return Task.CompletedTask;
            // Other returns use the handler's result. Without one, value types get their default,
            // such as 0 or false, and reference types and void get null.
            return result ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
        }
    }

    public class TestFont : IFont
    {
        public double Size { get; set; } = 10;
        public double Leading { get; set; } = 12;
        public Colors Color { get; set; }
    }

    // A letter-size page, 3 columns; text is measured as 5 points a character and 12 a line.
    public class TestSetup : DocumentSetup
    {
        private readonly IFont _font = new TestFont();
        public TestSetup() : base(BookFormats.Print) { }
        /// <summary>
        /// The width of 612 less the two 36-point side margins leaves 540 points for the columns
        /// and their gaps.
        /// </summary>
        public override float TopMargin => 36;
        public override float BottomMargin => 36;
        public override float ContinuationGap => 6;
        public override float LeftMargin => 36;
        public override float RightMargin => 36;
        public override float PageHeaderHeight => 24;
        public override float ColumnGap => 12;
        public override float PageWidth => 612;
        public override float PageHeight => 792;
        public override float MinFillerAdHeight => 10000;
        public override float ListingIndent => 6;
        public override float MinInlineAdHeight => 1;
        public override float AdFitFudgeFactor => 2;
        public override float HtmlListIndent => 6;
        public override float NumberGap => 4;
        public override float HighlightPadding => 2;
        public override IFont SectionFont => _font;
        public override IFont Font => _font;
        public override IFont FontItalic => _font;
        public override IFont FontBold => _font;
        public override IFont Font65 => _font;
        public override IFont FontBold65 => _font;
        public override IFont FontBold76 => _font;
        public override IFont FontItalic76 => _font;
        public override IFont FontMicro => _font;
        public override IFont StateNameFont => _font;
        public override IFont StateNameFontSmall => _font;
        public override IFont FontContinuation => _font;
        public override IFont FontBookEdition => _font;
        public override IFont FontPageHeader => _font;
        public override IFont FontFiller => _font;
        public override IFont FontIcon => _font;
        public override IFont GetFontVariant(IFont fontBase, double size) => _font;
        /// <summary>
        /// Width is 5 points per character of the string as given, including spaces, and a null
        /// string measures 0.
        /// </summary>
        public override float CalculateStringWidth(string text, IFont font) => (text ?? "").Length * 5f;
        /// <summary>
        /// Height is the wrapped line count times 12. For example, "aa bbb" at width 20 wraps as
        /// "aa" (10) and "bbb", because "aa bbb" is 30; that gives 2 lines and 24 points.
        /// </summary>
        public override float CalculateStringHeight(string text, float width, IFont font, TextBox textBox = null) =>
            BreakText(text, width, font).Count * 12f;

        /// <summary>
        /// Greedy word wrap: a word joins the last line if the joined text fits the width, and
        /// otherwise starts a new line. For example, "ab cd efgh" at width 40 gives "ab cd" (25)
        /// and "efgh", since "ab cd efgh" is 50. Runs of spaces collapse, a word wider than the
        /// width stays whole on its own line, null or blank text gives no lines, and the two flags
        /// are ignored.
        /// </summary>
        public override List<string> BreakText(string text, float width, IFont font, bool keepBlankLines = false, bool wrapEvenIfNoSpaces = false)
        {
            var lines = new List<string>();
            foreach (var word in (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (lines.Count > 0 && CalculateStringWidth(lines[^1] + " " + word, font) <= width)
                    lines[^1] += " " + word;
                else
                    lines.Add(word);
            }
            return lines;
        }
    }

    public class TestRenderer : DocumentRenderer
    {
        public TestRenderer(Elravan.Document.Document document) : base(document) { }
        public List<string> Texts { get; } = new List<string>();
        public List<Rectangle> Rectangles { get; } = new List<Rectangle>();
        public override void DrawText(TextBox textbox) => Texts.Add(textbox.Text);
        public override void DrawRectangle(Rectangle rect) => Rectangles.Add(rect);
        public override void DrawLine(Line line) { }
        /// <summary>
        /// Every ad reports as drawn without drawing anything, and fillers are never set up.
        /// </summary>
        public override bool DrawAdContent(Advertisement advertisement) => true;
        public override void InitializeFillers() { }
    }
}
