/*
 * A block of text whose height is measured rather than set. Whenever Text, Width or the font size
 * changes, the stored height is recomputed through the DocumentSetup's string measuring, and
 * Height adds top and bottom padding to it. Width starts at the setup's column width and Font at
 * the setup's font. TextBoxSpecificHeight overrides Width and Height so a caller can fix both
 * without remeasuring, and it renders through the renderer's specific-height routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elravan.Document.Drawing
{
	/// <summary>
	/// Represents a TextBox which will be rendered
	/// </summary>
	public class TextBox : IDrawingElement
    {
        protected IFont _font;
        protected string _text;
		protected float _width;
        protected float _height;
		private Dictionary<string, object> _attrs;

		/// <summary>
		/// Constructs a new instance of the TextBox class for the specified Text and DocumentSetup
		/// </summary>
		/// <param name="text">The text of the Textbox</param>
		/// <param name="setup">The DocumentSetup the Textbox is contained in</param>
		public TextBox(string text, DocumentSetup setup)
        {
			this.Setup = setup;
			_width = setup.ColumnWidth;
            _font = setup.Font;
            TextColor = Colors.Black;
			this.BreakLongWords = true;
			this.HorizontalAlignment = HorizontalAlignments.Left;
			this.VerticalAlignment = VerticalAlignments.Top;
			this.PaddingTop = 0;
			this.PaddingBottom = 0;
			this.UseStringWidthWhenRendering = null;

			// Text is assigned last so the first height measurement uses the width and font set
			// above.
			this.Text = text;
        }

		/// <summary>
		/// The DocumentSetup the Textbox is contained in
		/// </summary>
		public DocumentSetup Setup { get; }

		public virtual float Width
        {
            get { return _width; }
			set
			{
				_width = value;
				_height = this.ActualHeight;
			}
        }

		/// <summary>
		/// If false, the ActualWidth will be used when rendering this TextBox
		/// </summary>
		public bool? UseStringWidthWhenRendering { get; set; }


		public bool BreakLongWords { get; set; }

		/// <summary>
		/// This value is calcualted from the text of the TextBox
		/// </summary>
		public virtual float Height
        {
            get
			{
				return _height + this.PaddingTop + this.PaddingBottom;
			}
            set
            {
                // Height is always derived here; TextBoxSpecificHeight overrides this setter to
                // accept a fixed value.
                throw new NotSupportedException("Height of a TextBox cannot be set - it is calculated from the height of the text");
            }
        }

        public float Top { get; set; }

        public float Left { get; set; }

		public float PaddingTop { get; set; }

		public float PaddingBottom { get; set; }

		public string Text
        {
            get { return _text ?? string.Empty; }
            set
            {
                _text = value;
				_height = this.ActualHeight;
			}
        }

		public float StringWidth => Setup.CalculateStringWidth(this.Text, this.Font);

		public HorizontalAlignments HorizontalAlignment { get; set; }

		public VerticalAlignments VerticalAlignment { get; set; }

		public IFont Font
        {
            get { return _font; }
            set
            {
                // Only a change in size triggers remeasuring; swapping to another font of the same
                // size keeps the stored height.
                var oldSize = Font?.Size ?? 0d;
                _font = value;
				if (oldSize != Font?.Size)
				{
					_height = this.ActualHeight;
				}
			}
        }

		public Colors TextColor { get; set; }

		public virtual string ClassName { get; set; }

		public Dictionary<string, object> Attributes => _attrs ?? (_attrs = new Dictionary<string, object>());

		/// <summary>
		/// Returns default(T) when the name is absent or no attributes exist, without creating the
		/// dictionary; a stored value of another type fails the cast.
		/// </summary>
		public T GetAttribute<T>(string attrName)
		{
			if (_attrs != null && _attrs.ContainsKey(attrName))
				return (T)_attrs[attrName];

			return default(T);
		}

		/// <summary>
		/// A null dictionary gives a null count, which compares false, so this is false until
		/// something is stored.
		/// </summary>
		public bool HasAttributes => _attrs?.Count > 0;

		/// <summary>
		/// Gets the current calculated height
		/// </summary>
		public float ActualHeight => Setup.CalculateStringHeight(Text, Width, Font, this);

		public List<string> BreakText(float width, bool keepBlankLines = false, bool wrapEvenIfNoSpaces = false)
		{
			return Setup.BreakText(Text, width, Font, keepBlankLines, wrapEvenIfNoSpaces);
		}

		/// <summary>
		/// Shrinks the font one size unit at a time until the single-line string width fits Width,
		/// e.g. a string 120 wide in a box 100 wide tries sizes 9, 8 and so on from 10 until it
		/// fits. Text containing a space is left alone unless ignoreIfSpaces is false.
		/// </summary>
		public void AdjustFontSizeUntilTextFits (bool ignoreIfSpaces = true)
		{
			if (this.Text.Contains(" ") & ignoreIfSpaces)
				return;

			var width = this.StringWidth;
			while (width > this.Width) {
				this.Font = this.Setup.GetFontVariant(this.Font, this.Font.Size - 1);
				width = this.StringWidth;
			}
			// Remeasures once more so the height matches the final font even when no shrinking
			// happened.
			this._height = this.ActualHeight;
		}

		public bool HasHtml { get; set; }

		public virtual void Render(DocumentRenderer renderer)
        {
            renderer.DrawText(this);
        }

    }

	public class TextBoxSpecificHeight : TextBox
	{
		public TextBoxSpecificHeight(string text, DocumentSetup setup) : base(text, setup)
		{
		}

		public override float Width
		{
			get { return base.Width; }
			// Stores the width without remeasuring, so a height set on this box survives a width
			// change.
			set { _width = value; }
		}

		public override float Height
		{
			get { return base.Height; }
			// Stores the height directly; reading Height still adds the paddings.
			set { _height = value; }
		}

		public override void Render(DocumentRenderer renderer)
		{
			renderer.DrawTextSpecificHeight(this);
		}
	}
}
