/*
 * Grid that paints a two-color linear gradient behind any content. An SKCanvasView and a
 * ContentPresenter share cell 0,0, and the canvas is added first so it sits underneath. Changing
 * GradientType, StartColor or EndColor invalidates the canvas, and the next paint rebuilds the
 * gradient line from the current surface size and direction. Content reads and writes the
 * presenter's Content.
 */
using SkiaSharp;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
    using SkiaSharp.Views.Forms;

    public class GradientBackgroundView : Grid
	{
		public static readonly BindableProperty GradientTypeProperty = BindableProperty.Create( "GradientType", typeof( GradientTypes ), typeof( GradientBackgroundView ), GradientTypes.Diagonal, propertyChanged: OnGradientPropertyChanged );
		public static readonly BindableProperty StartColorProperty   = BindableProperty.Create( "StartColor",   typeof( Color ),          typeof( GradientBackgroundView ), Color.White, propertyChanged: OnGradientPropertyChanged );
		public static readonly BindableProperty EndColorProperty     = BindableProperty.Create( "EndColor",     typeof( Color ),          typeof( GradientBackgroundView ), Color.Black, propertyChanged: OnGradientPropertyChanged );

		/// <summary>
		/// Runs for every way these properties get set, including bindings and styles; _bk can be
		/// null only before the constructor creates it.
		/// </summary>
		private static void OnGradientPropertyChanged( BindableObject bindable, object oldValue, object newValue )
		{
			( (GradientBackgroundView) bindable )._bk?.InvalidateSurface();
		}

		private readonly SKCanvasView     _bk;
		private readonly ContentPresenter _content;

		public GradientBackgroundView()
		{
			// These equal the property defaults, so each setter's comparison finds no change and
			// does not touch _bk, which is still null at this point.
			GradientType = GradientTypes.Diagonal;
			StartColor   = Color.White;
			EndColor     = Color.Black;

			// Fill without expansion stretches the canvas over the whole cell, so the gradient
			// covers the full area behind the content.
			_bk = new SKCanvasView
			{
				HorizontalOptions = new LayoutOptions( LayoutAlignment.Fill, false ),
				VerticalOptions   = new LayoutOptions( LayoutAlignment.Fill, false )
			};

			_bk.PaintSurface += Background_PaintSurface;
			Children.Add( _bk, 0, 0 );

			_content = new ContentPresenter
			{
				HorizontalOptions = new LayoutOptions( LayoutAlignment.Fill, false ),
				VerticalOptions   = new LayoutOptions( LayoutAlignment.Fill, false )
			};

			// Added after the canvas in the same cell, so the content draws on top of the
			// gradient.
			Children.Add( _content, 0, 0 );
		}

		public View Content
		{
			get { return _content.Content; }
			set { _content.Content = value; }
		}

		public GradientTypes GradientType
		{
			get { return (GradientTypes) GetValue( GradientTypeProperty ); }
			// Repaints on change; SetValue on GradientTypeProperty from a binding or style also
			// invalidates through the property-changed callback.
			set
			{
				var oldValue = GradientType;
				SetValue( GradientTypeProperty, value );

				if( oldValue != value )
				{
					_bk.InvalidateSurface();
				}
			}
		}

		public Color StartColor
		{
			get { return (Color) GetValue( StartColorProperty ); }
			set
			{
				Color oldValue = StartColor;
				SetValue( StartColorProperty, value );

				if( !value.Equals( oldValue ) )
				{
					_bk.InvalidateSurface();
				}
			}
		}

		public Color EndColor
		{
			get { return (Color) GetValue( EndColorProperty ); }
			set
			{
				Color oldValue = EndColor;
				SetValue( EndColorProperty, value );

				if( !value.Equals( oldValue ) )
				{
					_bk.InvalidateSurface();
				}
			}
		}

		/// <summary>
		/// Works in pixel units from e.Info, not layout units, and draws the gradient over the
		/// whole canvas.
		/// </summary>
		private void Background_PaintSurface( object sender, SKPaintSurfaceEventArgs e )
		{
			SKPoint a;
			SKPoint b;
			bool    reverse;

			// Each pair of cases shares one gradient line, and the reverse member keeps the line
			// but swaps the colors. E.g. on a 200x100 surface TopToBottom runs from (100,0) to
			// (100,100), and BottomToTop uses the same points with EndColor first.
			switch( GradientType )
			{
				case GradientTypes.Diagonal:
				case GradientTypes.DiagonalReverse:
					a = new SKPoint( 0, 0 );
					b = new SKPoint( e.Info.Width, e.Info.Height );

					reverse = GradientType == GradientTypes.DiagonalReverse;
					break;

				case GradientTypes.TopToBottom:
				case GradientTypes.BottomToTop:
					a = new SKPoint( e.Info.Width / 2f, 0 );
					b = new SKPoint( e.Info.Width / 2f, e.Info.Height );

					reverse = GradientType == GradientTypes.BottomToTop;
					break;

				case GradientTypes.LeftToRight:
				case GradientTypes.RightToLeft:
					a = new SKPoint( 0,             e.Info.Height / 2f );
					b = new SKPoint( e.Info.Width, e.Info.Height / 2f );

					reverse = GradientType == GradientTypes.RightToLeft;
					break;

				// Any GradientTypes value not listed above throws during painting.
				default:
					throw new System.NotImplementedException( $"{GradientType} has not been implemented." );
			}

			var colors = new[]
			{
				reverse ? EndColor.ToSKColor() : StartColor.ToSKColor(), 
				reverse ? StartColor.ToSKColor() : EndColor.ToSKColor()
			};

			// Null color positions spread the two colors evenly from a to b, and Clamp holds the
			// end colors past those two points.
			using( var paint = new SKPaint() )
			using( var shader = SKShader.CreateLinearGradient( a, b, colors, null, SKShaderTileMode.Clamp ) )
			{
				paint.Shader = shader;

				// DrawPaint applies the paint to the entire canvas rather than to a shape.
				e.Surface.Canvas.DrawPaint( paint );
			}
		}
	}
}
