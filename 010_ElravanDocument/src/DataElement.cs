/*
 * Base layout element wrapping one data object. It carries position, padding, flags, the buddy
 * chain and where it was placed, and owns drawing elements whose total height plus padding is the
 * element's Height. Subclasses build content with AddText, AddParagraph, AddLine and AddHtml. On
 * the first call, Render turns element-relative drawing positions into page positions and records
 * that in HasBeenRenderedOnce. It draws a highlight box first for selected or important elements.
 * Boolean state is kept as bits in Flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvaLix.Document.Html;
using Elravan.API.Data;
using Elravan.Document.Drawing;
using Elravan.Document.Interaction;

namespace Elravan.Document
{
	public class DataElement<T>
		: IDataElement
		where T : IDataObject
	{
		#region .: Fields :.

		/// <summary>
		/// Current paddings, never negative.
		/// </summary>
		private float _paddingTop;
		private float _paddingBottom;
		/// <summary>
		/// First padding values ever assigned; null until set.
		/// </summary>
		private float? _paddingTopOrig;
		private float? _paddingBottomOrig;
		protected T _dataItem;
		protected DrawingElementList _drawingElements;

		/// <summary>
		/// Created on first use by Attributes; HasAttributes checks without creating it.
		/// </summary>
		private Dictionary<string, string> _attributes;
		#endregion

		#region .: Init :.

		/// <summary>
		/// Width defaults to one column, and elements start visible and inline. DataItemId is null
		/// when no data item is given.
		/// </summary>
		public DataElement(Document document, T dataItem)
		{
			this.RenderInParagraphs = false;
			this.DataItemId = (dataItem == null ? null : (Guid?)dataItem.RowId);
			_dataItem = dataItem;
			this.Width = document.Setup.ColumnWidth;
			this.Visible = true;
			this.IsInline = true;
		}
		#endregion

		#region .: Properties :.

		public virtual string PageHeaderText { get; protected set; } = string.Empty;

		public bool HasAttributes
		{
			get { return (_attributes != null); }
		}

		public T DataItem
		{
			get { return _dataItem; }
		}

		public bool HasDrawingElements
		{
			get { return (_drawingElements != null); }
		}

		public DrawingElementList DrawingElements
		{
			// Created on first access; HasDrawingElements tests without allocating.
			get { return (_drawingElements == null ? _drawingElements = new DrawingElementList() : _drawingElements); }
		}

		public float Top { get; set; }

		public float Left { get; set; }

		public float Width { get; set; }

		public virtual float Height
		{
			// An invisible element takes no height even when it has padding.
			get
			{
				if(!this.Visible)
					return 0;

				return this.PaddingTop + this.DrawingElements.Height + this.PaddingBottom;
			}
		}

		public virtual float HeightNoPadding
		{
			get { return this.Height - this.PaddingTop - this.PaddingBottom; }
		}

		/// <summary>
		/// Adds the height of every element in the buddy chain to this one's.
		/// </summary>
		public virtual float HeightWithBuddy
		{
			get
			{
				float height = this.Height;
				for(IDataElement buddy = this.Buddy; buddy != null; buddy = buddy.Buddy)
					height += buddy.Height;

				return height;
			}
		}

		public float PaddingTop
		{
			get
			{
				return _paddingTop;
			}
			// Negative values clamp to 0, and the first value ever set is kept as the original:
			// setting 3 then 5 leaves PaddingTop 5 and PaddingTopOriginal 3.
			set
			{
				_paddingTop = Math.Max(value, 0);

				if(!_paddingTopOrig.HasValue)
					_paddingTopOrig = _paddingTop;
			}
		}

		public float PaddingTopOriginal
		{
			// Returns 0 when the padding was never set.
			get { return _paddingTopOrig ?? 0; }
		}

		public float PaddingBottom
		{
			get
			{
				return _paddingBottom;
			}
			set
			{
				_paddingBottom = Math.Max(value, 0);

				if(!_paddingBottomOrig.HasValue)
					_paddingBottomOrig = _paddingBottom;
			}
		}

		public float PaddingBottomOriginal
		{
			get { return _paddingBottomOrig ?? 0; }
		}

		public bool Visible
		{
			get { return (this.Flags & DataElementFlags.IsVisible) == DataElementFlags.IsVisible; }
			set
			{
				if(value)
					this.Flags |= DataElementFlags.IsVisible;
				else
					this.Flags &= ~DataElementFlags.IsVisible;
			}
		}

		public virtual float TotalHeight
		{
			get { return this.Height; }
		}

		/// <summary>
		/// A Page, Column or Document, or null while unplaced.
		/// </summary>
		public virtual object PlacedOn { get; set; }

		public int PlacedOnPageNumber
		{
			// Unplaced elements report Int32.MaxValue so they sort after every page, and elements
			// placed on the document report 0. Any other owner type throws.
			get
			{
				switch(this.PlacedOn)
				{
					case null: return Int32.MaxValue;
					case Page page: return page.PageNumber;
					case Column column: return column.Owner.PageNumber;
					case Document _: return 0;
					default: throw new NotSupportedException($"{nameof(this.PlacedOn)} must be a {nameof(Page)} or {nameof(Column)} not a {this.PlacedOn.GetType().FullName}.");
				}
			}
		}

		public DataElementFlags Flags { get; set; }

		public virtual string PageHeaderSort
		{
			get { return string.Empty; }
		}

		public virtual string PageHeaderLabel
		{
			get { return string.Empty; }
		}

		public virtual City CityOwner
		{
			get { return null; }
		}

		public virtual IState StateOwner
		{
			// Null when there is no city owner or its city data is missing.
			get { return this.CityOwner?.TheCity?.State; }
		}

		public bool IsInline
		{
			get { return (this.Flags & DataElementFlags.IsInline) == DataElementFlags.IsInline; }
			protected set
			{
				if(value)
					this.Flags |= DataElementFlags.IsInline;
				else
					this.Flags &= ~DataElementFlags.IsInline;
			}
		}

		public bool IsTransparent
		{
			get { return (this.Flags & DataElementFlags.IsTransparent) == DataElementFlags.IsTransparent; }
			protected set
			{
				if(value)
					this.Flags |= DataElementFlags.IsTransparent;
				else
					this.Flags &= ~DataElementFlags.IsTransparent;
			}
		}

		/// <summary>
		/// Elements that travel together: Column.Fill places the whole chain or none of it.
		/// </summary>
		public virtual IDataElement Buddy { get; set; }

		public bool RenderInParagraphs
		{
			get { return (this.Flags & DataElementFlags.RenderInParagraphs) == DataElementFlags.RenderInParagraphs; }
			protected set
			{
				if(value)
					this.Flags |= DataElementFlags.RenderInParagraphs;
				else
					this.Flags &= ~DataElementFlags.RenderInParagraphs;
			}
		}

		public Guid? DataItemId { get; protected set; }

		public bool IsSelected
		{
			get { return (this.Flags & DataElementFlags.IsSelected) == DataElementFlags.IsSelected; }
			set
			{
				if(value)
					this.Flags |= DataElementFlags.IsSelected;
				else
					this.Flags &= ~DataElementFlags.IsSelected;
			}
		}

		public bool IsImportant
		{
			get { return (this.Flags & DataElementFlags.IsImportant) == DataElementFlags.IsImportant; }
			set
			{
				if(value)
					this.Flags |= DataElementFlags.IsImportant;
				else
					this.Flags &= ~DataElementFlags.IsImportant;
			}
		}

		public bool HasBeenRenderedOnce
		{
			get { return (this.Flags & DataElementFlags.HasBeenRenderedOnce) == DataElementFlags.HasBeenRenderedOnce; }
			set
			{
				if(value)
					this.Flags |= DataElementFlags.HasBeenRenderedOnce;
				else
					this.Flags &= ~DataElementFlags.HasBeenRenderedOnce;
			}
		}

		public Dictionary<string, string> Attributes
		{
			get { return (_attributes ?? (_attributes = new Dictionary<string, string>())); }
		}
		#endregion

		#region .: Methods :.

		public static bool operator >(DataElement<T> a, DataElement<T> b)
		{
			// Orders elements by PageHeaderSort using culture-sensitive string comparison.
			return string.Compare(a.PageHeaderSort, b.PageHeaderSort) > 0;
		}

		public static bool operator <(DataElement<T> a, DataElement<T> b)
		{
			return string.Compare(a.PageHeaderSort, b.PageHeaderSort) < 0;
		}

		/// <summary>
		/// Fits when either the full height or the height without padding is at most the given
		/// height.
		/// </summary>
		public virtual bool DoesFit(float height, List<IDataElement> buffer)
		{
			if(this.Height <= height)
				return true;

			if(this.HeightNoPadding <= height)
				return true;

			return false;
		}

		protected List<TextBox> AddParagraph(Document document, string text, float width, IFont font, HorizontalAlignments horizontalAlignment = HorizontalAlignments.Left, VerticalAlignments verticalAlignment = VerticalAlignments.Top, bool wrapEvenIfNoSpaces = false)
		{
			// Blank text yields an empty list. A throwaway text box in the given font measures the
			// line breaks, and each line is then added as its own text box.
			List<TextBox> list = new List<TextBox>();
			if(string.IsNullOrWhiteSpace(text))
				return list;

			TextBox t = document.ElementFactory.CreateTextBox(text);
			t.Font = font;

			foreach(string s in t.BreakText(width, false, wrapEvenIfNoSpaces))
				list.Add(this.AddText(document, s, font, horizontalAlignment, verticalAlignment));

			return list;
		}

		protected TextBox AddText(Document document, string text, IFont font = null, HorizontalAlignments horizontalAlignment = HorizontalAlignments.Left, VerticalAlignments verticalAlignment = VerticalAlignments.Top)
		{
			// Blank text adds nothing and returns null. The \0 string is not whitespace, so it
			// passes this check and reaches the case below.
			if(String.IsNullOrWhiteSpace(text)) return null;

			// adding a \0 adds an empty row that has height
			if(text.Equals("\0"))
			{
				font = document.Setup.FontMicro;
				text = " ";
			}

			TextBox result = document.ElementFactory.CreateTextBox(text);
			result.HorizontalAlignment = horizontalAlignment;
			result.VerticalAlignment = verticalAlignment;

			if(font != null)
				result.Font = font;

			this.DrawingElements.Add(result);

			return result;
		}

		protected Line AddLine(Document document, float thickness = 2f)
		{
			Line element = document.ElementFactory.CreateLine(thickness);
			this.DrawingElements.Add(element);

			return element;
		}

		public virtual void AddHtml(Document document, string html, IFont font = null)
		{
			if(font == null)
				font = document.Setup.Font;

			// Spans are dropped, and em and strong become i and b, before parsing.
			var sb = new StringBuilder(html);
			sb.Replace("</span>", "");
			sb.Replace("<span>", "");
			sb.Replace("</em>", "</i>");
			sb.Replace("<em>", "<i>");
			sb.Replace("</strong>", "</b>");
			sb.Replace("<strong>", "<b>");

			var doc = HtmlDocument.Load(sb.ToString());

			// Only top-level block nodes are walked; top-level inline nodes add nothing.
			foreach(HtmlBlockElement block in doc.Nodes.OfType<HtmlBlockElement>())
				this.ParseHtmlBlock(document, block, font);
		}

		protected virtual void ParseHtmlBlock(Document document, HtmlBlockElement block, IFont font, float listIndent = 0f)
		{
			string innerHtml = block.InnerHtml;
			// A block with non-blank inner HTML becomes one text box, and its children are not
			// walked. A blank block is descended into instead, with HtmlListIndent added when it
			// is a list.
			if (!String.IsNullOrWhiteSpace(innerHtml))
			{
				var textBox = String.IsNullOrWhiteSpace(block.InnerText)
					? document.ElementFactory.CreateTextBox(innerHtml, true)
					: document.ElementFactory.CreateTextBox(innerHtml);
				// When the markup has no visible text, the box is flagged as HTML and sized to its
				// measured ActualHeight.
				if(String.IsNullOrWhiteSpace(block.InnerText))
				{
					textBox.HasHtml = true;
					textBox.Height = textBox.ActualHeight;
				}

				// The indent shifts the box right and narrows it by the same amount.
				textBox.Left = listIndent;
				textBox.Width -= listIndent;

				this.DrawingElements.Add(textBox);

				// A paragraph inside a list item gets its item number box at the same top,
				// HtmlListIndent to the left of the text.
				if (block.Name.Equals("p") && block.Parent is HtmlListItemElement item)
				{
					var number = document.ElementFactory.CreateTextBox(item.NumberAsString);	// e.g "1." or "c."
					this.DrawingElements.Add(number);
					number.Top = textBox.Top;
					number.Left = textBox.Left - document.Setup.HtmlListIndent;
				}

				return;
			}

			if(block is HtmlListElement) listIndent += document.Setup.HtmlListIndent;
			foreach(HtmlBlockElement child in block.Nodes.OfType<HtmlBlockElement>())
				this.ParseHtmlBlock(document, child, font, listIndent);
		}

		public virtual void Render(DocumentRenderer renderer)
		{
			// Nothing is drawn for an element without drawing elements or an invisible one.
			if(_drawingElements == null || !this.Visible)
				return;

			if(!this.IsTransparent)
			{
				if(this.IsSelected || this.IsImportant)
				{
					float offset = 0;
					// The box runs from Top to the bottom of the content. Once rendered, the drawing
					// elements hold page positions, so HeightNoPadding then counts from the page top.
					float height = this.HasBeenRenderedOnce ? this.HeightNoPadding - this.Top : this.HeightNoPadding + this.PaddingTop;
					// With offset 0, the highlight box matches the element's left, top and width
					// exactly.
					Rectangle rectSelected = renderer.Document.ElementFactory.CreateRectangle(height + offset * 2);
					rectSelected.Left = this.Left - offset;
					rectSelected.Top = this.Top - offset;
					rectSelected.Width = this.Width + offset * 2;
					rectSelected.BorderWidth = 0;
					rectSelected.BackgroundColor = (this.IsSelected ? Colors.Selected : Colors.Important);

					renderer.DrawRectangle(rectSelected);
				}
			}

			// Read before the loop; the flag is set only after every drawing element has been
			// drawn.
			bool hasBeenRendered = this.HasBeenRenderedOnce;

			foreach(IDrawingElement de in this.DrawingElements)
			{
				if(!hasBeenRendered)
				{
					// On the first render, each drawing element moves from element-relative to
					// page position, below the top padding.
					de.Top += this.Top + this.PaddingTop;
					de.Left += this.Left;

					// if the element is wider than this element inherits the overage
					// typically boxes and other drawing elements
					var left = de.Left - this.Left;
					// Example: element Left 200 and Width 180; a drawing element at relative left
					// 10 with width 190 ends up at 210, clipped to width 170.
					if(de.Width + left > this.Width)
						de.Width = this.Width - left;
				}

				de.Render(renderer);
			}

			this.HasBeenRenderedOnce = true;
		}

		public virtual async Task<ActionItemList> GetActionsAsync(Document document)
		{
			// The base returns null after completing asynchronously; overrides supply actions.
			await Task.CompletedTask.ConfigureAwait(false);

			return (null);
		}
		#endregion
	}
}
