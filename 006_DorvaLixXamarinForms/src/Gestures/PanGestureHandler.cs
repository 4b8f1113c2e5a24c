using Xamarin.Forms;
using DorvaLix.Core;

namespace DorvaLix.Xamarin.Forms.Gestures;

	/// <summary>
	/// A class to handle panning and process those updates
	/// </summary>
	public class PanGestureHandler
	{
		/// <summary>
		/// The view whose anchor point is moved by the pan
		/// </summary>
		private readonly View _view = null;

		/// <summary>
		/// The x value of the view when the pan started
		/// </summary>
		private double _startX = 0;

		/// <summary>
		/// The y value of the view when the pan started
		/// </summary>
		private double _startY = 0;

		public PanGestureHandler(View view)
		{
			_view = view;
		}

		public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			// Handle the pan
			switch (e.StatusType)
			{
				// Stores the anchor as a pixel offset from the far edge, so running deltas can be
				// added to it.
				case GestureStatus.Started:

					_startX = (1 - _view.AnchorX) * _view.Width;
					_startY = (1 - _view.AnchorY) * _view.Height;

				break;
				case GestureStatus.Running:

					// For example, with Width 200 and AnchorX 0.5, the start is 100; a TotalX of
					// 50 gives 1 - 150/200 = 0.25. Anchors stay within 0..1.
					var p = 1 - (_startX + e.TotalX) / _view.Width;
					var nx = 1 - (_startY + e.TotalY) / _view.Height;

					// Move the view to the calculated position
					_view.AnchorX = p.Clamped(0, 1);
					_view.AnchorY = nx.Clamped(0, 1);
					break;
			}
		}
	}
