// Stand-in for SkiaSharp.Views.Forms' SKGLView (the SkiaSharp.Views.Forms package, whose renderers
// need a phone's GL surface). Drawing is real, into a SkiaSharp raster surface of the view's size
// described by a GL render target of that size; touches a platform sends through
// ISKGLViewController reach OnTouch (and a platform's own surfaces reach OnPaintSurface) and Touch while EnableTouchEvents is set.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
	public interface ISKGLViewController
	{
		void OnPaintSurface(SKPaintGLSurfaceEventArgs e);
		void OnTouch(SKTouchEventArgs e);
	}

	public class SKGLView : View, ISKGLViewController
	{
		const uint GlRgba8 = 0x8058;

		public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

		public event EventHandler<SKTouchEventArgs> Touch;

		public bool EnableTouchEvents { get; set; }

		/// <summary>Draws the view now into a raster surface of its size; does nothing before it has a size.</summary>
		public void InvalidateSurface()
		{
			var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
			if (info.Width <= 0 || info.Height <= 0)
				return;
			using (var target = new GRBackendRenderTarget(info.Width, info.Height, 0, 8, new GRGlFramebufferInfo(0, GlRgba8)))
			using (var surface = SKSurface.Create(info))
			{
				OnPaintSurface(new SKPaintGLSurfaceEventArgs(surface, target));
				surface.Canvas.Flush();
			}
		}

		protected virtual void OnPaintSurface(SKPaintGLSurfaceEventArgs e)
		{
			PaintSurface?.Invoke(this, e);
		}

		protected virtual void OnTouch(SKTouchEventArgs e)
		{
			Touch?.Invoke(this, e);
		}

		void ISKGLViewController.OnPaintSurface(SKPaintGLSurfaceEventArgs e) => OnPaintSurface(e);

		void ISKGLViewController.OnTouch(SKTouchEventArgs e)
		{
			if (EnableTouchEvents)
				OnTouch(e);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			InvalidateSurface();
		}
	}

	public class SKPaintGLSurfaceEventArgs : EventArgs
	{
		public SKPaintGLSurfaceEventArgs(SKSurface surface, GRBackendRenderTarget renderTarget)
		{
			Surface = surface;
			BackendRenderTarget = renderTarget;
		}

		public SKSurface Surface { get; }
		public GRBackendRenderTarget BackendRenderTarget { get; }
	}

	public enum SKTouchAction { Pressed, Released, Cancelled }

	public class SKTouchEventArgs : EventArgs
	{
		public SKTouchEventArgs(SKTouchAction type, SKPoint location)
		{
			ActionType = type;
			Location = location;
		}

		public SKTouchAction ActionType { get; }
		public SKPoint Location { get; }
	}
}
