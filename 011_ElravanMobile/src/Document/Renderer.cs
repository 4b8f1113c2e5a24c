/*
 * Draws document pages onto a SkiaSharp canvas for the mobile app. RenderPage stores the surface's
 * canvas, clears it and hands this renderer to the page, and every Draw override draws on that
 * stored canvas. Text and shapes are drawn only for the mobile Font, Line and Rectangle types. Ad
 * images come from the data item or the local database, with at most one background download per
 * missing image, which raises AdImageArrived once saved; filler images are picked from the
 * database by width, height and page number.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Elravan.Document;
using Colors = Elravan.Document.Colors;
using System.Threading.Tasks;
using Elravan.API.Data.Tracking;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;

namespace Elravan.Mobile.Document
{
	public class Renderer : Elravan.Document.DocumentRenderer
	{
		private SKPaint _adPaint;
		private SKPaint _adPaintSelected;
		/// <summary>
		/// Row ids of ads whose image download has started; HashSet.Add returns false for a
		/// repeated id, so each ad is downloaded at most once per renderer.
		/// </summary>
		private readonly HashSet<Guid> _downloadAttempted = new HashSet<Guid>();
		private readonly Dictionary<Colors, SKPaint> _paints = new Dictionary<Colors, SKPaint>();

		public Renderer(Elravan.Document.Document document) : base(document)
		{ }

		internal SKCanvas Canvas { get; set; }

		/// <summary>
		/// Raised on the main thread once a missing ad image has been fetched and saved, so the
		/// view draws the page again.
		/// </summary>
		public event EventHandler AdImageArrived;

		/// <summary>
		/// Returns the same SKPaint instance for a color on every call, so any change a caller
		/// makes to it carries over to later draws in that color.
		/// </summary>
		internal SKPaint GetPaint(Colors color)
		{
			if (_paints.ContainsKey(color))
			{
				return _paints[color];
			}

			var paint = new SKPaint
			{
				IsAntialias = true,
				Color = SkiaHelpers.ColorFromColors(color)
			};

			_paints.Add(color, paint);

			return paint;
		}

		private void SetCanvas(SKCanvas canvas)
		{
			Canvas = canvas;
			Canvas.Clear();
		}

		private SKPaint AdPaint => _adPaint ?? (_adPaint = new SKPaint
		{
			IsDither = true,
			FilterQuality = SKFilterQuality.Medium
		});

		/// <summary>
		/// The lighting filter multiplies each pixel by the Selected color and adds nothing,
		/// tinting the ad image to mark it as selected.
		/// </summary>
		private SKPaint AdPaintSelected => _adPaintSelected ?? (_adPaintSelected = new SKPaint
		{
			IsDither = true,
			FilterQuality = SKFilterQuality.Medium,
			ColorFilter = SKColorFilter.CreateLighting(SkiaHelpers.ColorFromColors(Colors.Selected), 0)
		});



		public void RenderPage(int pageIndex, SKSurface surface, bool isThumbnail = false)
		{
			SetCanvas(surface.Canvas);

			surface.Canvas.Clear(new SKColor(255, 255, 255));
			surface.Canvas.Flush();
			Document.Pages[pageIndex].Render(this);
			surface.Canvas.Flush();
		}

		public override void DrawLine(Elravan.Document.Drawing.Line line)
		{
			if (line is Elravan.Mobile.Document.Line licliLine)
			{ licliLine.Render(this); }
		}

		public override void DrawRectangle(Elravan.Document.Drawing.Rectangle rect)
		{
			if (rect is Elravan.Mobile.Document.Rectangle licliRect)
			{ licliRect.Render(this); }
		}

		public override void DrawText(Elravan.Document.Drawing.TextBox textBox)
		{
			if (!(textBox.Font is Elravan.Mobile.Document.Font licliFont))
			{ return; }

			var x = textBox.Left;
			// y is a text baseline: the box top plus padding plus the font's Offset.
			var y = textBox.Top + textBox.PaddingTop + licliFont.Offset;

			SKPaint paint;
			// Center and Right move x to the box middle or right edge and use the font paint
			// aligned to that point; left keeps x at the box's left edge.
			switch (textBox.HorizontalAlignment)
			{
				case HorizontalAlignments.Center:
					paint = licliFont.PaintMiddle;
					x += textBox.Width / 2.0f;
					break;

				case HorizontalAlignments.Right:
					paint = licliFont.PaintRight;
					x += textBox.Width;
					break;

				default:
					paint = licliFont.Paint;
					break;
			}

			switch (textBox.VerticalAlignment)
			{
				// Middle drops the Offset and centers the measured glyph bounds instead; the
				// bounds are relative to the baseline, so subtracting MidY puts the glyphs' middle
				// at half the box height.
				case VerticalAlignments.Middle:
				{
					// beginning is off a tad; I think it's the width of the "d" or similar
					y -= licliFont.Offset;

					var bounds = SKRect.Empty;
					paint.MeasureText(textBox.Text, ref bounds);
					y += textBox.Height / 2.0f - bounds.MidY;
				}
				break;

				// Bottom leaves y where top alignment would put it.
				case VerticalAlignments.Bottom:
					break;
			}

			// The font paint is shared, so a non-black color is set only for this draw and reset
			// to black afterwards.
			if (textBox.TextColor != Colors.Black)
			{
				paint.Color = SkiaHelpers.ColorFromColors(textBox.TextColor);
			}

			Canvas.DrawText(textBox.Text, x, y, paint);

			if (textBox.TextColor != Colors.Black)
			{
				paint.Color = SkiaHelpers.ColorFromColors(Colors.Black);
			}
		}

		public override void DrawTextSpecificHeight(Elravan.Document.Drawing.TextBoxSpecificHeight spec)
		{
			if (!(spec.Font is Elravan.Mobile.Document.Font licliFont))
			{ return; }

			List<string> lines = new List<string>();
			foreach (var startLine in Document.Setup.BreakText(spec.Text, spec.Width, spec.Font))
			{
				lines.Add(startLine);
			}

			var lineHeight = licliFont.DefaultHeight;
			var x = spec.Left;
			var y = spec.Top + spec.PaddingTop + licliFont.Offset;
			SKPaint paint;
			switch (spec.HorizontalAlignment)
			{
				case HorizontalAlignments.Center:
					paint = licliFont.PaintMiddle;
					x += spec.Width / 2.0f;
					break;

				case HorizontalAlignments.Right:
					paint = licliFont.PaintRight;
					x += spec.Width;
					break;

				default:
					paint = licliFont.Paint;
					break;
			}

			// Block height is capped at the box height. Example: line height 8, 3 lines and a box
			// 40 tall give 24; Middle adds 20 - 12 = 8 to y, and Bottom adds 16.
			var height = Math.Min(lineHeight * lines.Count, spec.Height);
			switch (spec.VerticalAlignment)
			{
				case VerticalAlignments.Middle:
					y += (spec.Height / 2.0f) - (height / 2.0f);
					break;

				case VerticalAlignments.Bottom:
					y += spec.Height - height;
					break;
			}

			if (spec.TextColor != Colors.Black)
			{
				paint.Color = SkiaHelpers.ColorFromColors(spec.TextColor);
			}

			foreach (var line in lines)
			{
				Canvas.DrawText(line, x, y, paint);
				y += lineHeight;

				// The loop ends once the next line would start below the bottom of the box, so
				// lines that do not fit are not drawn.
				if (y > spec.Top + spec.Height)
				{
					break;
				}
			}

			if (spec.TextColor != Colors.Black)
			{
				paint.Color = SkiaHelpers.ColorFromColors(Colors.Black);
			}
		}

		/// <summary>
		/// Returns true when something was drawn, and false when there is no data item id, no image
		/// yet, undecodable image data, or an exception, which is logged. Fillers go to DrawFiller.
		/// </summary>
		public override bool DrawAdContent(Elravan.Document.Advertisement advertisement)
		{
			try
			{
				// no ad to show
				if (advertisement.IsFiller)
				{
					return DrawFiller(advertisement);
				}
				else if (advertisement.DataItemId == null)
				{
					return false;
				}

				byte[] image;

				// A directory data item carries its own image; other ads are looked up by row id
				// in the local database.
				if (advertisement.DataItem is Elravan.API.Generic.Directory directoryInfo)
				{	
					image = directoryInfo.AdImage;
				}
				else
				{
					DirectoryAd localAd = Database.Current.EBookCB.Get<DirectoryAd>(new DirectoryAd { RowId = advertisement.DataItemId.Value }.Id);
					image = localAd?.Image;

					//If we didn't get an img from the local database, but the attempt to download the id is missing.. try to download the image
					if (image == null && localAd != null && _downloadAttempted.Add(localAd.RowId))
					{

						//Attempt to download the image from the webserver
						Task.Run(async () =>
						{
							// This runs on a background thread; the view is asked to redraw on the
							// main thread once the image is saved.
							var blob = await Database.Current.EBookCB.GetBlobFromServerAsync(localAd, nameof(DirectoryAd.Image));
							if (blob != null)
							{
								localAd.Image = blob.Content;
								Database.Current.EBookCB.Save(localAd);
								Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => AdImageArrived?.Invoke(this, EventArgs.Empty));
							}
						});

						// The download is not awaited, so this draw reports no image, and the page
						// is redrawn after AdImageArrived.
						return false;
					}
				}

				if (image == null)
				{
					return false;
				}

				using var bitmap = SKImage.FromEncodedData(image.AsSpan());
				if (bitmap == null)
				{
					return false;
				}

				var rect = new SKRect(advertisement.Left, advertisement.Top + advertisement.PaddingTop, advertisement.Left + advertisement.Width, advertisement.Top + advertisement.PaddingTop + advertisement.HeightNoPadding);
				// The tinted paint is used when either the ad or the card it belongs to is
				// selected.
				Canvas.DrawImage(bitmap, rect, advertisement.IsSelected || advertisement.Parent.IsSelected ? AdPaintSelected : AdPaint);
			}
			catch (Exception ex)
			{
				Database.Current.Log.LogFailure(LogAreas.AdLogic, advertisement.Parent.CardName, ex, LogSubAreas.Drawing, dataObjectRowId: advertisement.DataItemId);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Always returns true: when no image can be drawn, the advertisement renders its filler
		/// without an image, passing the exception message if one was thrown.
		/// </summary>
		private bool DrawFiller(Elravan.Document.Advertisement advertisement)
		{
			byte[] image;
			try
			{
				if (advertisement.DataItem is Elravan.Document.FakeDirectory dir)
				{
					if (dir.AdImage == null)
					{
						if (Document.Database is Elravan.Couchbase.DatabaseEBook db)
						{
							// Fillers are fetched for the ad's column count, cast to a width, and
							// for its height.
							var list = db.GetFillers((Elravan.API.Data.AdWidths)advertisement.Columns, advertisement.Height);
							// The page number spreads fillers across pages: with 3 fillers, an ad
							// on page 7 gets list[7 % 3], which is list[1].
							Elravan.API.Data.IFillerAd ad = list.Length == 0 ?
								null :
								list.Length == 1 ?
									list[0] :
									list[advertisement.PlacedOnPageNumber % list.Length];

							if (ad == null)
							{
								// no idea how we got here...
								advertisement.RenderFillerWithoutImage(this);
								return true;
							}

							// Storing the image on the FakeDirectory means later draws of this ad
							// skip the database lookup.
							dir.AdImage = ad.Image;
						}
						else
						{
							// no idea how we got here...
							advertisement.RenderFillerWithoutImage(this);
							return true;
						}
					}

					image = dir.AdImage;

					if (image != null)
					{
						using var bitmap = SKImage.FromEncodedData(image.AsSpan());
						if (bitmap != null)
						{
							var rect = new SKRect(advertisement.Left, advertisement.Top + advertisement.PaddingTop, advertisement.Left + advertisement.Width, advertisement.Top + advertisement.PaddingTop + advertisement.HeightNoPadding);
							Canvas.DrawImage(bitmap, rect, advertisement.IsSelected ? AdPaintSelected : AdPaint);
						}
						return true;
					}
				}

				// no idea how we got here...
				advertisement.RenderFillerWithoutImage(this);
			}
			catch (Exception ex)
			{
				// no idea how we got here...
				advertisement.RenderFillerWithoutImage(this, ex.Message);
			}
			return true;
		}

		public override void InitializeFillers()
		{ }
	}
}
