/*
 * Draws a filled and/or bordered shape with SkiaSharp behind whatever View is set as Content. The
 * shape can be a rounded rectangle, an oval, a circle or one of four triangles, and the canvas and
 * the content share the grid's one cell at row 0, column 0. Each shape property's change handler
 * calls Invalidate, which asks the canvas to repaint. Background_PaintSurface then rebuilds the
 * path from the current property values on every paint. The fill is drawn first and the border
 * over it. Changing Content only swaps the child view and does not repaint the shape.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
	/// <summary>
	/// The attribute lets a child written inside the tag in XAML be assigned to Content.
	/// </summary>
	[ContentProperty(nameof(Content))]
	public class ShapeView : Grid
	{
		/// <summary>
		/// Content changes go through SetContent, which moves child views instead of repainting,
		/// since the drawn shape does not depend on the content.
		/// </summary>
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(
			nameof(Content),
			typeof(View),
			typeof(ShapeView),
			defaultValue: null,
			propertyChanged: (b,o,n) => ((ShapeView)b).SetContent(o,n));

		public static readonly BindableProperty ShapeTypeProperty = BindableProperty.Create(
			nameof(ShapeType),
			typeof(ShapeViewTypes),
			typeof(ShapeView),
			defaultValue: ShapeViewTypes.Rectangle,
			propertyChanged: (b,o,n) => ((ShapeView)b).Invalidate());

		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
			nameof(CornerRadius),
			typeof(float),
			typeof(ShapeView),
			defaultValue: 0f,
			propertyChanged: (b,o,n) => ((ShapeView)b).Invalidate());

		public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(
			nameof(BorderThickness),
			typeof(Thickness),
			typeof(ShapeView),
			defaultValue: new Thickness(),
			propertyChanged: (b,o,n) => ((ShapeView)b).Invalidate());

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			nameof(BorderColor),
			typeof(Color),
			typeof(ShapeView),
			defaultValue: Color.Transparent,
			propertyChanged: (b,o,n) => ((ShapeView)b).Invalidate());

		public static readonly BindableProperty FillColorProperty = BindableProperty.Create(
			nameof(FillColor),
			typeof(Color),
			typeof(ShapeView),
			defaultValue: Color.Transparent,
			propertyChanged: (b,o,n) => ((ShapeView)b).Invalidate());

		protected readonly SKCanvasView _canvasView;

		public ShapeView ()
		{
			// A transparent background lets whatever lies behind show around the drawn shape and
			// through a transparent fill.
			BackgroundColor = Color.Transparent;

			_canvasView = new SKCanvasView
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			_canvasView.PaintSurface += Background_PaintSurface;

			// The canvas is added before any Content, so in the shared cell it is laid out
			// underneath the content view.
			Children.Add(_canvasView,0,0);
		}

		public View Content
		{
			get { return (View)GetValue (ContentProperty); }
			set { SetValue (ContentProperty, value); }
		}

		public ShapeViewTypes ShapeType
		{
			get { return (ShapeViewTypes)GetValue (ShapeTypeProperty); }
			set { SetValue (ShapeTypeProperty, value); }
		}

		public float CornerRadius
		{
			get { return (float)GetValue (CornerRadiusProperty); }
			set { SetValue (CornerRadiusProperty, value); }
		}

		public Thickness BorderThickness
		{
			get { return (Thickness)GetValue (BorderThicknessProperty); }
			set { SetValue (BorderThicknessProperty, value); }
		}

		public Color BorderColor
		{
			get { return (Color)GetValue (BorderColorProperty); }
			set { SetValue (BorderColorProperty, value); }
		}

		public Color FillColor
		{
			get { return (Color)GetValue (FillColorProperty); }
			set { SetValue (FillColorProperty, value); }
		}

		/// <summary>
		/// Receives the raw old and new property values, and values that are not a View (including
		/// null) are ignored. Setting Content to null therefore only removes the previous view;
		/// replacing view A with view B removes A and adds B at cell 0,0.
		/// </summary>
		protected virtual void SetContent (object oldValue, object newValue)
		{
			if (oldValue is View oldView)
			{
				Children.Remove(oldView);
			}

			if (newValue is View newView)
			{
				Children.Add(newView,0,0);
			}
		}

		/// <summary>
		/// This only schedules a repaint; the drawing happens in Background_PaintSurface when the
		/// surface is repainted.
		/// </summary>
		protected virtual void Invalidate ()
		{
			_canvasView.InvalidateSurface();
		}
		
		private void Background_PaintSurface (object sender, SKPaintSurfaceEventArgs e)
		{
			var canvas = e.Surface.Canvas;
			// Clearing first stops the previous shape from showing through when a property
			// changes, also when nothing is drawn now.
			canvas.Clear ();
			// NotSet draws nothing, and so does a shape with no border and a transparent fill,
			// leaving the canvas cleared.
			if (ShapeType == ShapeViewTypes.NotSet) return;
			if (BorderThickness.IsEmpty() && (FillColor == Color.Transparent)) return;

			// The rect is in surface pixels, so CornerRadius and BorderThickness act as pixel
			// values here.
			var rect = e.Info.Rect;

			// One paint serves both the fill and the border, and its Color and Style are
			// overwritten between the two draws, so the order of the blocks below matters.
			using (var paint = new SKPaint
			{
				Style = SKPaintStyle.Fill,
				IsAntialias = true
			})
			using (var path = new SKPath ())
			{
				switch (ShapeType)
				{
					case ShapeViewTypes.Rectangle:
						path.AddRoundRect (rect, CornerRadius, CornerRadius);
						break;
					case ShapeViewTypes.Oval:
						path.AddOval (rect);
						break;
					case ShapeViewTypes.Circle:
						// The radius is half the width whatever the height: a 100 by 60 rect gives
						// a circle of radius 50 centred at (50, 30).
						path.AddCircle(rect.MidX, rect.MidY, rect.Width / 2f);
						break;
					case ShapeViewTypes.TrianglePointUp:
						// The points run bottom-left, top-middle, bottom-right, and AddPoly closes
						// the path, which adds the third edge.
						path.AddPoly(new SKPoint[] { new SKPoint(rect.Left, rect.Bottom), new SKPoint(rect.MidX, rect.Top), new SKPoint(rect.Right, rect.Bottom) });
						if (CornerRadius > 0)
							paint.StrokeCap = SKStrokeCap.Round;
						break;
					case ShapeViewTypes.TrianglePointDown:
						path.AddPoly(new SKPoint[] { new SKPoint(rect.Left, rect.Top), new SKPoint(rect.MidX, rect.Bottom), new SKPoint(rect.Right, rect.Top) });
						if (CornerRadius > 0)
							paint.StrokeCap = SKStrokeCap.Round;
						break;
					case ShapeViewTypes.TrianglePointRight:
						path.AddPoly(new SKPoint[] {new SKPoint(rect.Left,rect.Top), new SKPoint(rect.Right,rect.MidY), new SKPoint(rect.Left, rect.Bottom) });
						if (CornerRadius > 0)
							paint.StrokeCap = SKStrokeCap.Round;
						break;
					case ShapeViewTypes.TrianglePointLeft:
						path.AddPoly(new SKPoint[] {new SKPoint(rect.Left,rect.MidY), new SKPoint(rect.Right,rect.Top), new SKPoint(rect.Right, rect.Bottom) });
						if (CornerRadius > 0)
							paint.StrokeCap = SKStrokeCap.Round;
						break;
				}

				// A transparent fill is skipped rather than drawn, so only the border outline
				// shows.
				if (FillColor != Color.Transparent)
				{
					paint.Color = FillColor.ToSKColor();
					e.Surface.Canvas.DrawPath(path,paint);
				}
				if (!BorderThickness.IsEmpty())
				{
					paint.Color = BorderColor.ToSKColor();
					if (BorderThickness.AreAllTheSame())
					{
						// An even border is a stroke of the Left width centred on the path's edge.
						// Along the surface bounds only the inner half of the stroke lands on the
						// canvas: a thickness of 4 leaves 2 pixels.
						paint.Style = SKPaintStyle.Stroke;
						paint.StrokeWidth = (float)BorderThickness.Left;
						e.Surface.Canvas.DrawPath(path,paint);
					}
					else
					{
						using (var clip = new SKPath())
						{
							// Uneven thickness: the border is the shape filled in BorderColor,
							// clipped to leave out the shape inset by each side. Example: a 100 by
							// 50 rect with Left 10 and Right 0 gives an inset rect from x 10 to 100.
							var r = new SKRect(rect.Left + (float)BorderThickness.Left,
								rect.Top + (float)BorderThickness.Top,
								rect.Right - (float)BorderThickness.Right,
								rect.Bottom - (float)BorderThickness.Bottom);
							// The inset shape follows the outer shape's type, so the band that
							// remains traces the same outline.
							switch (ShapeType)
							{
								case ShapeViewTypes.Rectangle:
									clip.AddRoundRect(r, CornerRadius, CornerRadius);
									break;
								case ShapeViewTypes.Oval:
									clip.AddOval(r);
									break;
								case ShapeViewTypes.Circle:
									clip.AddCircle(r.MidX, r.MidY, r.Width / 2);
									break;
								default:
									// Triangles: the shape's own path, scaled from rect onto r.
									float sx = r.Width / rect.Width, sy = r.Height / rect.Height;
									// With rect spanning x 0 to 100 and r spanning x 10 to 100, sx
									// is 0.9 and the x offset is 10, so x 0 maps to 10 and x 100
									// maps to 100. The result is written into clip, which leaves
									// path unchanged for the draw that follows.
									path.Transform(SKMatrix.CreateScaleTranslation(sx, sy, r.Left - rect.Left * sx, r.Top - rect.Top * sy), clip);
									break;
							}
							// Difference cuts the inset area out of the clip. Drawing the full
							// path with the Fill-style paint then colours only the band between
							// the outer and inset shapes.
							e.Surface.Canvas.ClipPath(clip, SKClipOperation.Difference);
							e.Surface.Canvas.DrawPath(path,paint);
						}
					}
				}
			}
		}
	}
}
