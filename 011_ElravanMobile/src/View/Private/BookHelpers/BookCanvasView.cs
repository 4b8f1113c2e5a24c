/*
 * Draws the current page of an EBookResultsModel, taken from the binding context, on a SkiaSharp
 * GL surface, and lets the user zoom and pan it by editing one shared transform matrix.
 * OnPaintSurface measures a base scale that makes the page fill the surface width, but only while
 * _scale is zero, so a page change or resize that zeroes it forces a new measurement. OnTouch
 * stores where the first finger lands, and pinch, double-tap and tap all use that anchor. Pinch
 * and pan rebuild _matrix from a snapshot taken when the gesture starts, and CheckBounds pulls the
 * page back so no gap shows at an edge. At base zoom, a mostly horizontal drag is taken as a swipe
 * that turns the page instead of panning.
 */
using System;
using DorvaLix.Xamarin.Forms.Effects;
using Elravan.API.Data.Tracking;
using Elravan.Document;
using Elravan.Document.Interaction;
using Elravan.Mobile.ViewModel.Private;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.View.Private.BookHelpers
{
    public class BookCanvasView : SKGLView
    {
        /// <summary>
        /// Its value is passed to the current page's Render call as the second argument.
        /// </summary>
        public static readonly BindableProperty IsThumbnailProperty = BindableProperty.Create("IsThumbnail", typeof(bool), typeof(BookCanvasView), false, BindingMode.OneWay);

        public bool IsThumbnail
        {
            get
            {
                return (bool)GetValue(IsThumbnailProperty);
            }
            set
            {
                SetValue(IsThumbnailProperty, value);
            }
        }

        private EBookResultsModel _model;

        /// <summary>
        /// Base scale from document page units to surface pixels, and the lowest zoom allowed; the
        /// upper limit is this times _max_scale_factor. Zero means not yet measured.
        /// </summary>
        float _scale;
        const float _max_scale_factor = 3.0f;
        /// <summary>
        /// Surface width in pixels; _pageHeight is this times PageHeightFactor, and _viewHeight is
        /// the surface height used for the bottom clamp.
        /// </summary>
        float _pageWidth;
        /// <summary>
        /// Render target width at the last measurement; a paint with a different width resets all
        /// zoom state.
        /// </summary>
        int _targetWidth;
        float _pageHeight;
        float _viewHeight;
        /// <summary>
        /// False when the last pinch update had to be clamped to the zoom limits.
        /// </summary>
        bool _scaleAccepted;
        int _pointerCount;
        /// <summary>
        /// Pan events are ignored until 250 ms after a pinch ends, so fingers lifting after a pinch
        /// do not drag the page.
        /// </summary>
        DateTimeOffset _pinchCompleteTime;
        bool _wasSwipeDetected;
        SwipeDirection _swipeDirection;

        /// <summary>
        /// _matrix is the live canvas transform. The two start matrices are snapshots taken when a
        /// gesture begins, so each update applies the gesture's total offset or scale to the
        /// snapshot instead of compounding per event.
        /// </summary>
        SKMatrix _matrix = SKMatrix.CreateIdentity();
        SKMatrix _startPanMatrix = SKMatrix.CreateIdentity();
        SKMatrix _startPinchMatrix = SKMatrix.CreateIdentity();
        SKPoint _startAnchor = SKPoint.Empty;
        float _totalPinchScale = 1.0f;

        IDataElement SelectedElement { get; set; }

        /// <summary>
        /// Takes the width of the nearest ancestor view that has a positive width, stopping at the
        /// first non-view parent, and falls back to the scaled screen width. The height comes from
        /// the width, so a parent 400 wide with a factor of 1.5 gives 400 by 600.
        /// </summary>
        public SKSize CanvasSize
        {
            get
            {
                double contentWidth = 0;
                Element thisElement = Parent;
                while (thisElement is Xamarin.Forms.View tParent)
                {
                    contentWidth = Math.Max(contentWidth, tParent.Width);
                    if (contentWidth > 0) break;
                    thisElement = thisElement.Parent;
                }
                if (contentWidth <= 0) contentWidth = Device.Info.ScaledScreenSize.Width;
                return new SKSize((float)contentWidth, (float)contentWidth * Elravan.Mobile.Document.Setup.PageHeightFactor);
            }
        }

        public BookCanvasView()
        {
            BackgroundColor = Color.White;
            EnableTouchEvents = true;

            // The double-tap recognizer is registered before the single-tap one.
            var doubleTapper = new TapGestureRecognizer() { NumberOfTapsRequired = 2 };
            doubleTapper.Tapped += DoubleTap_Tapped;
            GestureRecognizers.Add(doubleTapper);

            var tapper = new TapGestureRecognizer();
            tapper.Tapped += Tap_Tapped;
            GestureRecognizers.Add(tapper);

            var pincher = new PinchGestureRecognizer();
            pincher.PinchUpdated += Pinch_PinchUpdated;
            GestureRecognizers.Add(pincher);

            var panner = new PanGestureRecognizer();
            panner.PanUpdated += Pan_PanUpdated;
            GestureRecognizers.Add(panner);

            if (Device.RuntimePlatform == "UWP")
            {
                var scrollEffect = new MouseWheelEffect
                {
                    ScaleFactor = 0.01
                };

                Effects.Add(scrollEffect);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Reuses the page-change path, so every new size drops zoom and pan and repaints at
            // base scale.
            Model_PageChanged(this, EventArgs.Empty);
        }

        void Redraw()
        {
            // InvalidateSurface is always run on the main thread, either directly or by posting it
            // there.
            if (MainThread.IsMainThread) InvalidateSurface();
            else MainThread.BeginInvokeOnMainThread(InvalidateSurface);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _model = BindingContext as EBookResultsModel;
            if (_model != null)
            {
                // Zeroing the scale makes the next paint measure the page for the new model.
                _scale = 0f;
                _model.PageChanged += Model_PageChanged;
            }
        }

        void Model_PageChanged(object sender, EventArgs e)
        {
            // A fetched ad image draws the page again.
            if (_model?.Document?.Renderer is Mobile.Document.Renderer renderer)
            {
                // Removing the handler before adding it keeps a single subscription on the
                // renderer, however many times the page changes.
                renderer.AdImageArrived -= Renderer_AdImageArrived;
                renderer.AdImageArrived += Renderer_AdImageArrived;
            }
            ResetMeasurements();

            Redraw();
        }

        void Renderer_AdImageArrived(object sender, EventArgs e) => Redraw();

        private void ResetMeasurements()
        {
            _pinchCompleteTime = DateTimeOffset.MinValue;
            _wasSwipeDetected = false;

            // A zero scale is the signal for OnPaintSurface to measure again.
            _scale = 0f;
            _matrix = SKMatrix.CreateIdentity();
            _startPanMatrix = SKMatrix.CreateIdentity();
            _startPinchMatrix = SKMatrix.CreateIdentity();
            _startAnchor = SKPoint.Empty;
            _totalPinchScale = 1.0f;
            _pointerCount = 0;
        }

        protected override void OnPaintSurface(SKPaintGLSurfaceEventArgs e)
        {
            try
            {
                // The render target width differing from the stored target width means the surface
                // was resized, so all zoom and pan state is dropped.
                if (e.BackendRenderTarget.Width != _targetWidth)
                {
                    ResetMeasurements();
                }

                // Example: a 1080-pixel surface and a document page width of 540 give _scale 2, so
                // the matrix starts as a plain 2x scale with no translation.
                if (_model?.Document != null && Math.Abs(_scale) < float.Epsilon)
                {
                    _targetWidth = e.BackendRenderTarget.Width;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // On iOS, when the reported width is under 10, the view's Width and Height
                        // are multiplied by the reported width and height.
                        if (e.BackendRenderTarget.Width < 10)
                        {
                            _pageWidth = (float)Width * e.BackendRenderTarget.Width;
                            _viewHeight = (float)Height * e.BackendRenderTarget.Height;
                        }
                        else
                        {
                            _pageWidth = e.BackendRenderTarget.Width;
                            _viewHeight = e.BackendRenderTarget.Height;
                        }
                    }
                    else
                    {
                        _pageWidth = e.BackendRenderTarget.Width;
                        _viewHeight = e.BackendRenderTarget.Height;
                    }

                    _scale = _pageWidth / _model.Document.Setup.PageWidth;
                    _pageHeight = _pageWidth * Elravan.Mobile.Document.Setup.PageHeightFactor;

                    _matrix = SKMatrix.CreateScale(_scale, _scale);
                }

                // The matrix is set before Render, so the page is drawn with the current zoom and
                // pan.
                e.Surface.Canvas.SetMatrix(_matrix);

                e.Surface.Canvas.Flush();

                _model?.CurrentPage?.Render(e.Surface, IsThumbnail);
            }
            catch { }
        }

        protected override void OnTouch(SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    // The count never drops below one on a press or below zero on a release. Only
                    // the first finger down moves the anchor.
                    _pointerCount = _pointerCount + 1 < 1 ? 1 : _pointerCount + 1;

                    if (_pointerCount == 1)
                    {
                        _startAnchor = e.Location;
                    }
                    break;
                case SKTouchAction.Cancelled:
                case SKTouchAction.Released:
                    _pointerCount = _pointerCount - 1 < 0 ? 0 : _pointerCount - 1;
                    break;
            }

            base.OnTouch(e);
        }

        private void Pinch_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startPinchMatrix = _matrix;
                    _totalPinchScale = 1.0f;
                    break;
                case GestureStatus.Running:
                    // e.Scale is relative to the previous update, so the product is the total
                    // scale since Started. Concat applies that total about the anchor on top of
                    // the matrix captured at Started.
                    _totalPinchScale *= (float)e.Scale;

                    var pinchMatrix = SKMatrix.CreateScale(_totalPinchScale, _totalPinchScale, _startAnchor.X, _startAnchor.Y);
                    SKMatrix.Concat(ref _matrix, ref pinchMatrix, ref _startPinchMatrix);

                    _scaleAccepted = true;
                    // When a clamp is needed, only the scale is set; the translation is kept and
                    // CheckBounds then corrects it.
                    if (_matrix.ScaleX < _scale)
                    {
                        _matrix.ScaleX = _scale;
                        _matrix.ScaleY = _scale;
                        _scaleAccepted = false;
                    }
                    else if (_matrix.ScaleX > _scale * _max_scale_factor)
                    {
                        _matrix.ScaleX = _scale * _max_scale_factor;
                        _matrix.ScaleY = _scale * _max_scale_factor;
                        _scaleAccepted = false;
                    }
                    CheckBounds();

                    Redraw();
                    break;
                default:
                    // Completed or canceled. If the last update was clamped, the snapshot and
                    // accumulated scale are cleared.
                    if (_scaleAccepted)
                    {
                        Redraw();
                    }
                    else
                    {
                        _startPinchMatrix = SKMatrix.CreateIdentity();
                        _totalPinchScale = 1.0f;
                    }
                    _pinchCompleteTime = DateTimeOffset.Now;
                    _pointerCount = 0;
                    break;
            }
        }

        private void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (DateTimeOffset.Now.Subtract(_pinchCompleteTime).TotalMilliseconds < 250) return;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _startPanMatrix = _matrix;
                    break;
                case GestureStatus.Running:
                    // A swipe is recognised only at base zoom, when the horizontal drag reaches a
                    // sixth of the page width and the vertical drag stays under an eighth of the
                    // page height. With 1080 by 1600 this means at least 180 across and less than
                    // 200 down. Once a swipe is detected, panning stops for the rest of the
                    // gesture.
                    if (!_wasSwipeDetected && _matrix.ScaleX <= _scale && Math.Abs(e.TotalX) >= (_pageWidth / 6) && Math.Abs(e.TotalY) < (_pageHeight / 8))
                    {
                        _wasSwipeDetected = true;
                        // Dragging to the left (negative TotalX) is a Right swipe, which goes to
                        // the next page.
                        _swipeDirection = e.TotalX < 0 ? SwipeDirection.Right : SwipeDirection.Left;
                    }

                    if (!_wasSwipeDetected)
                    {
                        // Pan offsets are multiplied by the pixel density to turn view units into
                        // surface pixels.
                        var x = (float)e.TotalX * _pageWidth / (float)Width;
                        var y = (float)e.TotalY * _pageWidth / (float)Width;

                        var panMatrix = SKMatrix.CreateTranslation(x, y);
                        SKMatrix.Concat(ref _matrix, ref panMatrix, ref _startPanMatrix);

                        // The surface is redrawn only when no clamp was needed.
                        if (CheckBounds()) Redraw();
                    }
                    break;
                case GestureStatus.Completed:
                    _pointerCount = 0;

                    // Completed: a detected swipe runs the page command, and the resulting page
                    // change redraws the view.
                    _startPanMatrix = SKMatrix.CreateIdentity();

                    if (_wasSwipeDetected)
                    {
                        switch (_swipeDirection)
                        {
                            case SwipeDirection.Right:
                                _model.NextPageCommand.Execute(null);
                                break;
                            case SwipeDirection.Left:
                                _model.PreviousPageCommand.Execute(null);
                                break;
                        }
                        _wasSwipeDetected = false;
                    }
                    else
                    {
                        Redraw();
                    }
                    break;
                default:
                    _pointerCount = 0;
                    _startPanMatrix = SKMatrix.CreateIdentity();
                    _wasSwipeDetected = false;
                    Redraw();
                    break;
            }
        }

        /// <summary>
        /// Keeps the zoomed page covering the surface by clamping the translation, and returns
        /// false if anything was clamped. Example: _pageWidth 1000 at twice base zoom gives
        /// scaledWidth 2000. A TransX of -1200 leaves only 800 visible, so TransX becomes -1000 and
        /// the right edges line up. Vertically, the lower bound uses _viewHeight rather than
        /// _pageHeight.
        /// </summary>
        private bool CheckBounds()
        {
            var result = true;

            var scaleFactor = _matrix.ScaleX / _scale;
            var scaledWidth = _pageWidth * scaleFactor;
            var scaledHeight = _pageHeight * scaleFactor;

            if (_matrix.TransX >= 0 && _matrix.TransX + scaledWidth > _pageWidth)
            {
                _matrix.TransX = 0;
                result = false;
            }
            else if (_matrix.TransX < 0 && scaledWidth + _matrix.TransX < _pageWidth)
            {
                _matrix.TransX = _pageWidth - scaledWidth;
                result = false;
            }

            if (_matrix.TransY >= 0 && scaledHeight + _matrix.TransY > _pageHeight)
            {
                _matrix.TransY = 0;
                result = false;
            }
            else if (_matrix.TransY < 0 && scaledHeight + _matrix.TransY < _viewHeight)
            {
                _matrix.TransY = _viewHeight - scaledHeight;
                result = false;
            }

            return result;
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            _pointerCount = 0;

            var pg = _model?.CurrentPage;
            // Undoes the translation and scale to turn the surface anchor into page coordinates.
            // Example: anchor x 600, TransX -200 and ScaleX 4 give (600 + 200) / 4 = 200.
            var element = pg?.ElementFromPoint(new SKPoint((_startAnchor.X - _matrix.TransX) / _matrix.ScaleX, (_startAnchor.Y - _matrix.TransY) / _matrix.ScaleY));
            if (element == null) return;

            var tapLogEntry = Elravan.Couchbase.Database.Current.Log.LogSuccess(LogAreas.UserActivity, element.ToString(), LogSubAreas.Search_ItemTapped, pg.Owner.SearchLogEntryId, element.DataItemId);

            Device.BeginInvokeOnMainThread(async () =>
           {
               // The element is marked selected and redrawn before the action sheet is awaited, so
               // the highlight shows while it is open. An exception from DisplayActions is shown
               // in an alert.
               element.IsSelected = true;
               SelectedElement = element;
               ActionItem action = null;
               Redraw();
               try
               {
                   action = await ElementInteraction.DisplayActions(element, tapLogEntry, pg.Renderer.Document);
               }
               catch (Exception ex)
               {
                   await Application.Current.MainPage.DisplayAlert("Action Message", ex.Message, "OK");
               }
               element.IsSelected = false;
               // For external or internal actions the method returns here, before the redraw and
               // before SelectedElement is cleared.
               if (action?.ActionType == Elravan.Document.Interaction.ActionTypes.External || action?.ActionType == ActionTypes.Internal) return;
               Redraw();
               SelectedElement = null;
           });
        }

        private void DoubleTap_Tapped(object sender, EventArgs e)
        {
            _pointerCount = 0;

            // Toggles between three times and one times base zoom. With _scale 2 and anchor (100,
            // 50), the first double tap sets scale 6 and translation (-200, -100), which
            // CheckBounds then clamps.
            float scale = 3.0f * _scale;
            if (_matrix.ScaleX >= 3.0f * _scale) scale = 1.0f * _scale;

            _matrix.SetScaleTranslate(scale, scale, _startAnchor.X * -1 * _scale, _startAnchor.Y * -1 * _scale);
            CheckBounds();

            Redraw();
        }
    }
}
