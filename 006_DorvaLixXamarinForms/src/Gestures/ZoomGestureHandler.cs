using Xamarin.Forms;
using DorvaLix.Core;

namespace DorvaLix.Xamarin.Forms.Gestures;

	/// <summary>
	/// A helper class to handle zooming
	/// </summary>
	public class ZoomGestureHandler
	{
		/// <summary>
		/// Lets a pinch go 15% past the limits before springing back. With the defaults, the range
		/// is 0.85 to 11.5 while pinching.
		/// </summary>
		private static readonly double Overshoot = 0.15;

		private double _startScale = 0;

		public ZoomGestureHandler(View view)
		{
			View = view;

			// Cache the initial scale
			_startScale = View.Scale;

			// Defaults
			MinScale = 1;
			MaxScale = 10;
		}

		public double MinScale { get; set; }
		public double MaxScale { get; set; }
		public View View { get; set; }

		/// <summary>
		/// You can hook up events with forms by doing the following xaml
		///
		///		<Image.GestureRecognizers>
		///			<PinchGestureRecognizer
		///				PinchUpdated="OnPinchUpdated" />
		///		</Image.GestureRecognizers>
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		public void PinchUpdated(object sender, PinchGestureUpdatedEventArgs args)
		{
			switch (args.Status)
			{
				// Started overwrites the scale cached in the constructor, so each pinch begins
				// from the current scale.
				case GestureStatus.Started:
					// Store the current scale factor applied to the wrapped user interface element.
					_startScale = View.Scale;

					// Get the zoom origin.
					View.AnchorX = args.ScaleOrigin.X;
					View.AnchorY = args.ScaleOrigin.Y;

					break;

				case GestureStatus.Running:
					// Calculate the scale factor to be applied.
					var scale = View.Scale + (args.Scale - 1) * _startScale;

					View.Scale = scale.Clamped(MinScale * (1 - Overshoot), MaxScale * (1 + Overshoot));

					break;

				// On release, any overshoot is animated back to MinScale or MaxScale over 250 ms.
				case GestureStatus.Completed:
					// Don't let Scale exceed maximum and minimum values
					if (View.Scale > MaxScale)
					{
						View.ScaleTo(MaxScale, 250, Easing.SpringOut);
					}
					else if (View.Scale < MinScale)
					{
						View.ScaleTo(MinScale, 250, Easing.SpringOut);
					}

					break;
			}
		}
	}
