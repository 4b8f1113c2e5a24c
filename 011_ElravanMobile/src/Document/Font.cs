/*
 * Supplies the SkiaSharp text fonts the document renderer draws with: a size, a colour and a
 * typeface picked for the running platform, exposed as three paints that differ only in text
 * alignment. Each paint is built on first access from the current Size, Color and TypeFace, and is
 * dropped whenever one of Size, Leading or Color changes, so the next access rebuilds it.
 * DefaultHeight and Offset are measured from the left-aligned paint on first read. FontSerif and
 * FontIcon let the base constructor run, then replace TypeFace before any paint exists.
 */
using System;
using Elravan.API.EBook;
using Elravan.Document;
using Elravan.Document.Drawing;
using Colors = Elravan.Document.Colors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using DorvaLix.Xamarin.Forms;

namespace Elravan.Mobile.Document
{
    public class Font : IFont
    {
        private double _size;
        private double _leading;

        private SKPaint _paint;
        private SKPaint _paintRight;
        private SKPaint _paintMiddle;
        /// <summary>
        /// -1 marks "not measured yet"; DefaultHeight fills it on first read.
        /// </summary>
        private float _defaultHeight = -1;

        #region Fields

        private Colors _color = Colors.Black;
        #endregion

        /// <summary>
        /// Leading and Color are set first and Size stays 0 until assigned. Bold and italic only
        /// choose the weight and slant passed to the platform's family lookup.
        /// </summary>
        public Font(bool bold = false, bool italic = false)
        {
            Leading = 0;
            Color = Colors.Black;

            var weight = SKFontStyleWeight.Normal;
            if (bold)
                weight = SKFontStyleWeight.Bold;

            var slant = SKFontStyleSlant.Upright;
            if (italic)
                slant = SKFontStyleSlant.Italic;

            switch (Device.RuntimePlatform)
            {
                
               case "iOS":
                    TypeFace = SKTypeface.FromFamilyName("Helvetica", weight, SKFontStyleWidth.Normal, slant);
                    break;
                case "Android":
                    TypeFace = SKTypeface.FromFamilyName("Roboto", weight, SKFontStyleWidth.Normal, slant);
                    // On Android a null lookup falls back to the generic sans-serif family, then
                    // to Skia's default typeface.
                    if (TypeFace == null)
                        TypeFace = SKTypeface.FromFamilyName("sans-serif", weight, SKFontStyleWidth.Normal, slant);
                    if (TypeFace == null)
                        TypeFace = SKTypeface.Default;
                    break;
                case "UWP":
                    TypeFace = SKTypeface.FromFamilyName("Calibri", weight, SKFontStyleWidth.Normal, slant);
                    break;
                default:
                    // A null family name lets Skia pick its default family with the requested
                    // weight and slant.
                    TypeFace = SKTypeface.FromFamilyName(null, weight, SKFontStyleWidth.Normal, slant);
                    break;
            }
        }

        /// <summary>
        /// The new font shares the base font's typeface instance, so bold and italic carry over
        /// with it. Paints are not copied; they are built lazily at the new size.
        /// </summary>
        public Font(Font baseFont, double size)
        {
            Leading = baseFont.Leading;
            Color = baseFont.Color;
            TypeFace = baseFont.TypeFace;
            Size = size;
        }

        /// <summary>
        /// Reads Color, TypeFace and Size at call time, which is why the setters discard cached
        /// paints rather than patching them.
        /// </summary>
        private SKPaint InitializePaint()
        {
            return new SKPaint()
            {
                StrokeWidth = 0,
                IsAntialias = true,
                Color = SkiaHelpers.ColorFromColors(Color),
                Typeface = TypeFace,
                TextSize = (float)Size,
                IsLinearText = true,
                TextAlign = SKTextAlign.Left
            };
        }

        public double Size
        {
            get { return _size; }
            set
            {
                // Assigning the same value keeps the cached paints.
                if (_size != value)
                {
                    _size = value;
                    ResetPaints();
                }
            }
        }

        public double Leading
        {
            get { return _leading; }
            set
            {
                if (_leading != value)
                {
                    _leading = value;
                    // Leading is not part of any paint, but changing it still discards them.
                    ResetPaints();
                }
            }
        }

        public Colors Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    ResetPaints();
                }
            }
        }

        /// <summary>
        /// Changing TypeFace does not reset the paints, so it is set only in constructors, before
        /// any paint has been built.
        /// </summary>
        public SKTypeface TypeFace { get; protected set;  }

        public float DefaultHeight
        {
            get
            {
                // FontMetrics.Top is negative above the baseline, so Abs gives a positive height.
                // Offset is the ascent minus the descent. For example, Ascent -9 and Descent 2
                // give Offset 7.
                if (_defaultHeight == -1)
                {
                    _defaultHeight = Math.Abs(Paint.FontMetrics.Top);
                    Offset = Math.Abs(Paint.FontMetrics.Ascent) - Math.Abs(Paint.FontMetrics.Descent);
                }
                return _defaultHeight;
            }
        }

        /// <summary>
        /// Filled only as a side effect of reading DefaultHeight; before that it stays 0.
        /// </summary>
        public float Offset { get; protected set;  }

        public SKPaint Paint
        {
            get
            {
                if (_paint == null)
                    _paint = InitializePaint();
                return _paint;
            }
        }

        /// <summary>
        /// A separate right-aligned paint, so callers never flip the alignment of the shared left
        /// paint.
        /// </summary>
        public SKPaint PaintRight
        {
            get
            {
                if (_paintRight == null)
                {
                    _paintRight = InitializePaint();
                    _paintRight.TextAlign = SKTextAlign.Right;
                }
                return _paintRight;
            }
        }

        public SKPaint PaintMiddle
        {
            get
            {
                if (_paintMiddle == null)
                {
                    _paintMiddle = InitializePaint();
                    _paintMiddle.TextAlign = SKTextAlign.Center;
                }
                return _paintMiddle;
            }
        }

        /// <summary>
        /// Nulls all three paints so each is rebuilt with current values on its next access.
        /// </summary>
        private void ResetPaints()
        {
            _paint = null;
            _paintMiddle = null;
            _paintRight = null;
        }
    }


    /// <summary>
    /// The base constructor first assigns the platform sans face. This constructor recomputes
    /// weight and slant and overwrites TypeFace with a serif family.
    /// </summary>
    public class FontSerif : Font
    {

        public FontSerif(bool bold = false, bool italic = false)
            : base(bold, italic)
        {
            var weight = SKFontStyleWeight.Normal;
            if (bold)
                weight = SKFontStyleWeight.Bold;

            var slant = SKFontStyleSlant.Upright;
            if (italic)
                slant = SKFontStyleSlant.Italic;

            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    TypeFace = SKTypeface.FromFamilyName("Baskerville", weight, SKFontStyleWidth.Normal, slant);
                    break;
                case "Android":
                    TypeFace = SKTypeface.FromFamilyName("Noto", weight, SKFontStyleWidth.Normal, slant);
                    break;
                case "UWP":
                    TypeFace = SKTypeface.FromFamilyName("Cambria", weight, SKFontStyleWidth.Normal, slant);
                    break;
                default:
                    TypeFace = SKTypeface.FromFamilyName(null, weight, SKFontStyleWidth.Normal, slant);
                    break;
            }

        }
    }

    public class FontIcon : Font
    {

        /// <summary>
        /// Keeps the base size and colour defaults but replaces the typeface with one loaded from
        /// the stream that PlatformSpecific returns for the given name.
        /// </summary>
        public FontIcon() : base()
        {
            TypeFace = SKTypeface.FromStream(DorvaLix.Xamarin.Forms.PlatformSpecific.FontAwesomeAsStream("FontAwesome Solid"));
        }
    }
}
