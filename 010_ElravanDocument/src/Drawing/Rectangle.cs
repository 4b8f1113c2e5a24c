/*
 * A column-wide drawing element with a black border of width 2 and no background, drawn through
 * the renderer's rectangle routine; Line builds on it.
 */
using System.Collections.Generic;

namespace Elravan.Document.Drawing
{
    public class Rectangle : IDrawingElement
    {
		private float _height;
		private Dictionary<string, object> _attrs;

		public Rectangle(DocumentSetup setup, float height)
        {
            this.BackgroundColor = Colors.None;
            this.BorderWidth = 2;
            this.BorderColor = Colors.Black;
            this.Renderer = setup;
            this.Width = setup.ColumnWidth;
            _height = height;
        }

        public float Width { get; set; }

        /// <summary>
        /// Reading adds both paddings to the stored value, so setting 10 with PaddingTop 3 and
        /// PaddingBottom 3 reads back 16.
        /// </summary>
        public float Height
        {
            get
            {
				return _height + this.PaddingTop + this.PaddingBottom;
            }
            set
            {
				_height = value;
            }
        }

		public DocumentSetup Renderer { get; }

        public virtual float Top { get; set; }

        public float Left { get; set; }

		public float PaddingTop { get; set; }

		public float PaddingBottom { get; set; }

		public string ClassName { get; set; }

        public Colors BorderColor { get; set; }

        public float BorderWidth { get; set; }

		public Colors BackgroundColor { get; set; }

		/// <summary>
		/// The dictionary is created on first read, so HasAttributes checks the field directly to
		/// avoid creating an empty one.
		/// </summary>
		public Dictionary<string, object> Attributes => _attrs ?? (_attrs = new Dictionary<string, object>());

		public bool HasAttributes => _attrs != null && _attrs.Count > 0;

		public virtual void Render(DocumentRenderer renderer)
        {
            renderer.DrawRectangle(this);
        }
    }
}
