/*
 * Draws an SVG that is embedded as a manifest resource named by Source, scales it to fit the
 * canvas and can tint it with ForegroundColor. The SVG is loaded on the first paint with a
 * non-blank Source and kept in _svg for later paints.
 */
using System.Reflection;
using Svg.Skia;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SkiaSharp;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class SvgImage : SKCanvasView
	{
		public static BindableProperty SourceProperty = BindableProperty.Create (nameof (Source), typeof (string), typeof (SvgImage));
		public static BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(SvgImage), Color.Default);

		SKSvg _svg;

		public SvgImage ()
		{
			BackgroundColor = Color.Transparent;
			ForegroundColor = Color.Default;
		}

		public string Source
		{
			get => (string)GetValue (SourceProperty);
			set => SetValue (SourceProperty, value);
		}
		public Color ForegroundColor
		{
			get => (Color)GetValue(ForegroundColorProperty);
			set => SetValue(ForegroundColorProperty, value);
		}

		protected override void OnPaintSurface (SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);
			if (string.IsNullOrWhiteSpace(Source))
				return;

			if (_svg == null)
			{
				// Config.ApplicationAssembly is tried first, and the reflected GetCallingAssembly
				// call is the fallback when it is null.
				var assembly =
					Config.ApplicationAssembly ??
					typeof(Assembly).GetTypeInfo().GetDeclaredMethod("GetCallingAssembly")?.Invoke(null, null) as Assembly;
				if (assembly == null)
					return;

				_svg = new SKSvg();
				using (var stream = assembly.GetManifestResourceStream(Source))
				{
					if (stream == null)
					{
						// Resetting _svg makes a later paint try the load again.
						_svg = null;
						return;
					}
					_svg.Load(stream);
				}
			}

			e.Surface.Canvas.Clear(BackgroundColor.ToSKColor());

			// A uniform scale maps the picture's longer side onto the canvas's shorter side. For
			// example, a 24 by 12 picture on a 200 by 300 canvas gives a scale of 200/24, about
			// 8.33.
			var minScale = (float)System.Math.Min(e.Info.Width, e.Info.Height);
			var maxSide = (float)System.Math.Max(_svg.Picture.CullRect.Width, _svg.Picture.CullRect.Height);
			var scale = minScale / maxSide;
			var matrix = SKMatrix.MakeScale(scale, scale);

			using (var paint = new SKPaint { IsAntialias = true, FilterQuality = SKFilterQuality.High, IsDither = true })
			{
				if (ForegroundColor != Color.Default)
				{
					// SrcIn keeps the picture's alpha but replaces its colours with
					// ForegroundColor, so a multicoloured image is drawn as a single-colour shape.
					paint.ColorFilter = SKColorFilter.CreateBlendMode(ForegroundColor.ToSKColor(), SKBlendMode.SrcIn);
				}
				e.Surface.Canvas.DrawPicture(_svg.Picture, ref matrix, paint);
			}
		}
	}
}
