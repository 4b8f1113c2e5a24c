// Stand-in for SkiaSharp.Views.Forms' SKCanvasView (the SkiaSharp.Views.Forms package, whose
// Xamarin.Forms renderers need a phone). Drawing is real: each InvalidateSurface creates a
// SkiaSharp raster surface of the view's size and hands it to PaintSurface.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
	/// <summary>What a platform draws the view through into a surface of its own.</summary>
	public interface ISKCanvasViewController
	{
		void OnPaintSurface(SKPaintSurfaceEventArgs e);
	}

	public class SKCanvasView : View, ISKCanvasViewController
	{
		public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

		/// <summary>The size in pixels of the last surface drawn.</summary>
		public SKSize CanvasSize { get; private set; }

		/// <summary>Draws the view now into a raster surface of its size; does nothing before it has a size.</summary>
		public void InvalidateSurface()
		{
			var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
			if (info.Width <= 0 || info.Height <= 0)
				return;
			using (var surface = SKSurface.Create(info))
			{
				CanvasSize = info.Size;
				OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
				surface.Canvas.Flush();
			}
		}

		protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			PaintSurface?.Invoke(this, e);
		}

		void ISKCanvasViewController.OnPaintSurface(SKPaintSurfaceEventArgs e) => OnPaintSurface(e);

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			InvalidateSurface();
		}
	}
}
