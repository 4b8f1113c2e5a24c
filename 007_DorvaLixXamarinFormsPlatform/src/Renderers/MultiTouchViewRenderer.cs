/*
 * Adds pinch-zoom and tap reporting to a Forms scroll view on Android. Each touch event goes to
 * the base scroll view, then to a scale detector and a gesture detector. Scale callbacks route to
 * DoZoom, which updates the MultiTouchView's Zoom, and DispatchDraw scales the canvas by that
 * Zoom. During a pinch, only in-range zoom values are applied, followed by a redraw. When the
 * pinch ends, the zoom is clamped, optionally copied to Scale, laid out again and reported.
 * Confirmed single taps are reported in scroll-adjusted, density-independent coordinates.
 */
using Android.Graphics;
using Android.Views;
using DorvaLix.Xamarin.Forms.UI;
using Xamarin.Forms.Internals;

namespace DorvaLix.Xamarin.Forms.Platform.Renderers
{
    [Preserve(AllMembers = true)]
    public class MultiTouchViewRenderer : global::Xamarin.Forms.Platform.Android.ScrollViewRenderer,
                                          ScaleGestureDetector.IOnScaleGestureListener,
                                          GestureDetector.IOnGestureListener,
                                          GestureDetector.IOnDoubleTapListener
    {
        bool disposed;
        readonly ScaleGestureDetector _scaleDetector;
        readonly GestureDetector _gestureDetector;
        readonly PointF _currentFocus = new PointF();
        readonly Matrix _scaleMatrix = new Matrix();

        public MultiTouchViewRenderer(Android.Content.Context context)
            : base(context)
        {
            this._scaleMatrix.SetScale(1f, 1f);
            this._scaleDetector = new ScaleGestureDetector(context, this);
            this._gestureDetector = new GestureDetector(context, this);
            // Registering the double-tap listener is what makes the detector call
            // OnSingleTapConfirmed.
            this._gestureDetector.SetOnDoubleTapListener(this);
        }

        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.VisualElementChangedEventArgs e)
        {
            if (e.NewElement != null)
            {
                // DoZoom, DispatchDraw and OnSingleTapConfirmed read View without a null check, so
                // they expect the element to be a MultiTouchView.
                MultiTouchView view = this.Element as MultiTouchView;
                if (view != null)
                    this.View = view;
            }

            base.OnElementChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
                return;

            // Set on the first call so a repeated Dispose returns before reaching base.Dispose
            // again.
            this.disposed = true;
            base.Dispose(disposing);
        }

        private MultiTouchView View { get; set; }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            bool result = base.DispatchTouchEvent(ev);
            // The non-short-circuit | lets both detectors see every event, even when an earlier
            // step already reported it handled.
            result = this._scaleDetector.OnTouchEvent(ev) | result;
            result = this._gestureDetector.OnTouchEvent(ev) | result;
            return result;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
        }

        private void DoZoom(bool isRunning)
        {
            // ScaleFactor is the change since the previous scale event, so zoom compounds: Zoom
            // 1.0 with factor 1.2 gives 1.2, then a factor of 1.1 gives 1.32.
            float newZoom = this.View.Zoom * this._scaleDetector.ScaleFactor;

            if (!isRunning)
            {
                // At pinch end the value is clamped: with MinimumScale 1 and MaximumScale 3, 3.5
                // becomes 3.
                if (newZoom < this.View.MinimumScale)
                    newZoom = this.View.MinimumScale;
                else if (newZoom > this.View.MaximumScale)
                    newZoom = this.View.MaximumScale;

                this.View.Zoom = newZoom;
                if (this.View.LinkScaleAndZoom)
                    this.View.Scale = newZoom;

                this.RequestLayout();

                this.View.OnZoomChanged(newZoom, this.ScrollX, this.ScrollY);
            }
            else
            {
                // Mid-pinch, an out-of-range value is dropped rather than clamped, so Zoom keeps
                // its last in-range value until the pinch ends.
                if (newZoom >= this.View.MinimumScale && newZoom <= this.View.MaximumScale)
                {
                    this._scaleMatrix.SetScale(newZoom, newZoom, this._scaleDetector.FocusX, this._scaleDetector.FocusY);
                    if (this._scaleDetector.IsInProgress)
                        this._currentFocus.Set(this._scaleDetector.FocusX, this._scaleDetector.FocusY);

                    this.View.Zoom = newZoom;
                    // Invalidate triggers a redraw through DispatchDraw at the new Zoom, without a
                    // layout pass.
                    this.Invalidate();
                }
            }
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // Save and Restore keep the zoom scale from affecting anything drawn after the
            // children.
            canvas.Save();

            canvas.Scale(this.View.Zoom, this.View.Zoom);

            base.DispatchDraw(canvas);

            canvas.Restore();
        }

        #region ScaleGestureDetector.IOnScaleGestureListener implementation

        public bool OnScale(ScaleGestureDetector detector)
        {
            this.DoZoom(true);
            return true;
        }

        /// <summary>
        /// Returning true keeps the detector sending OnScale and OnScaleEnd for this gesture.
        /// </summary>
        public bool OnScaleBegin(ScaleGestureDetector detector)
        {
            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector detector)
        {
            this.DoZoom(false);
        }
        #endregion

        #region GestureDetector.IOnGestureListener implementation
        /// <summary>
        /// These gesture callbacks do nothing and return false, so only confirmed taps add to
        /// DispatchTouchEvent's result from this detector.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return false;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
            ;
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
            ;
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }
        #endregion

        #region GestureDetector.IOnDoubleTapListener implementation
        public bool OnDoubleTap(MotionEvent e)
        {
            return false;
        }

        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return false;
        }

        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            if (this.View.IsTapEnabled)
            {
                float density = Android.App.Application.Context.Resources.DisplayMetrics.Density;

                // Touch coordinates are in view pixels: adding the scroll offset gives the content
                // position, and dividing by density gives Forms units. For example, x 300 with
                // ScrollX 150 at density 3 becomes 150.
                global::Xamarin.Forms.Point point = new global::Xamarin.Forms.Point(((e.GetX() + this.ScrollX) / density), (e.GetY() + this.ScrollY) / density);
                this.View.FireTapped(new TapWithLocationEventArgs(point));
                return true;
            }
            return false;
        }
        #endregion
    }
}
