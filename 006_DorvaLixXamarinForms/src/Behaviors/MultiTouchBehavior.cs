/*
 * Lets a user pinch-zoom and drag the view it is attached to, by adding a pan and a pinch
 * recognizer to that view and writing its Scale, TranslationX and TranslationY. The two handlers
 * share _xOffset and _yOffset: each gesture's Completed step saves the view's translation there,
 * and the next pan or pinch builds on it. The view's size is cached at attach and refreshed on
 * SizeChanged for the pinch math. OnDetachingFrom undoes every hook that OnAttachedTo made.
 */
using System;
using Xamarin.Forms;
using DorvaLix.Core;

namespace DorvaLix.Xamarin.Forms.Behaviors
{
    public class MultiTouchBehavior : Behavior<View>
    {
        private PinchGestureRecognizer _pinch;
        private PanGestureRecognizer _pan;
        private View _attachedView;

        /// <summary>
        /// Translation saved when the last pan or pinch completed; a pan adds its running totals to
        /// it and a pinch measures from it.
        /// </summary>
        private double _xOffset;
        private double _yOffset;
        private double _viewWidth;
        private double _viewHeight;
        /// <summary>
        /// _currentScale carries over from one pinch to the next and is not re-read from the view;
        /// _startScale is the view's Scale when the current pinch began.
        /// </summary>
        private double _currentScale = 1.0;
        private double _startScale = 1.0;

        public MultiTouchBehavior()
        {
        }


        #region Bindable Properties

        public static readonly BindableProperty IsScaleEnabledProperty =
            BindableProperty.Create(
                nameof(IsScaleEnabled), 
                typeof(bool), 
                typeof(MultiTouchBehavior), 
                true);

        /// <summary>
        /// Gets or sets a value indicatating whether pinch to scale functionality is enabled.
        /// </summary>
        /// <value><c>true</c> if is scale enabled; otherwise, <c>false</c>.</value>
        public bool IsScaleEnabled
        {
            get { return (bool)GetValue(IsScaleEnabledProperty); }
            set { SetValue(IsScaleEnabledProperty, value); }
        }

        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(
                nameof(IsSwipeEnabled),
                typeof(bool),
                typeof(MultiTouchBehavior),
                false);

        /// <summary>
        /// Gets or sets a value indicatating whether pan to swipe functionality is enabled.
        /// </summary>
        /// <value><c>true</c> if is swipe enabled; otherwise, <c>false</c>.</value>
        public bool IsSwipeEnabled
        {
            get { return (bool)GetValue(IsSwipeEnabledProperty); }
            set { SetValue(IsSwipeEnabledProperty, value); }
        }
        #endregion

        #region Events

        protected override void OnAttachedTo(View bindable)
        {
            _pinch = new PinchGestureRecognizer();
            _pan = new PanGestureRecognizer();

            _attachedView = bindable;
            // Size read here may come before layout; the SizeChanged handler keeps these in step
            // for the pinch calculations.
            _viewWidth = _attachedView.Width;
            _viewHeight = _attachedView.Height;
            _attachedView.SizeChanged += AttachedView_SizeChanged;

            _pan.PanUpdated += Pan_PanUpdated;
            _pinch.PinchUpdated += Pinch_PinchUpdated;

            _attachedView.GestureRecognizers.Add(_pan);
            _attachedView.GestureRecognizers.Add(_pinch);

            base.OnAttachedTo(bindable);
        }

        private void AttachedView_SizeChanged(object sender, EventArgs e)
        {
            _viewWidth = _attachedView.Width;
            _viewHeight = _attachedView.Height;
        }

        protected override void OnDetachingFrom(View bindable)
        {
            base.OnDetachingFrom(bindable);

            _attachedView.GestureRecognizers.Remove(_pinch);
            _attachedView.GestureRecognizers.Remove(_pan);
            _attachedView.SizeChanged -= AttachedView_SizeChanged;

            _pinch.PinchUpdated -= Pinch_PinchUpdated;
            _pinch = null;

            _pan.PanUpdated -= Pan_PanUpdated;
            _pan = null;

            _attachedView = null;
        }

        private void Pinch_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (!IsScaleEnabled)
                return;

            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startScale = _attachedView.Scale;
                    // Anchoring at the top-left corner makes scaling grow right and down, so the
                    // Running step has to translate the view to keep the pinch point in place.
                    _attachedView.AnchorX = 0;
                    _attachedView.AnchorY = 0;
                    break;

                // e.Scale is the change since the previous update, so each update adds its
                // fraction weighted by the start scale: start 1 and e.Scale 1.1 add 0.1; Math.Max
                // then keeps the total no smaller than 1.
                case GestureStatus.Running:
                    // Calculate the new _scale.
                    _currentScale += (e.Scale - 1) * _startScale;
                    _currentScale = Math.Max(1, _currentScale);

                    // Normalize the origin.
                    // Get the translation required to center the view on the pinch gesture centre, accounting for the current translation.
                    double renderedX = _attachedView.X + _xOffset;
                    // deltaX is the view's rendered left edge as a fraction of its width, and
                    // deltaWidth divides out the start scale, turning ScaleOrigin (a 0 to 1
                    // fraction of the view) into a point on the unscaled view; with X 0, no
                    // offset, width 200 and start scale 1, originX is just ScaleOrigin.X.
                    double deltaX = renderedX / _viewWidth;
                    double deltaWidth = _viewWidth / (_attachedView.Width * _startScale);
                    double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                    // Get the translation required to center the view on the pinch gesture centre, accounting for the current translation.
                    double renderedY = _attachedView.Y + _yOffset;
                    double deltaY = renderedY / _viewHeight;
                    double deltaHeight = _viewHeight / (_attachedView.Height * _startScale);
                    double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                    // Update X and Y based on the pinch gesture centre
                    // Calculate the new translation, clamping it so the view always stays on screen.
                    double targetX = _xOffset - (originX * _attachedView.Width) * (_currentScale - _startScale);
                    // Moving by origin × size × scale growth keeps the pinch point fixed: origin
                    // 0.5, width 200 and scale going from 1 to 1.5 give targetX = 0 − 100 × 0.5 =
                    // −50.
                    double targetY = _yOffset - (originY * _attachedView.Height) * (_currentScale - _startScale);

                    // The bounds passed to Clamped are 0 and −width × (scale − 1): at width 200
                    // and scale 1.5 that is 0 to −100, so the −50 above passes unchanged.
                    _attachedView.TranslationX = targetX.Clamped((0), (-_attachedView.Width * (_currentScale - 1)));
                    _attachedView.TranslationY = targetY.Clamped((0), (-_attachedView.Height * (_currentScale - 1)));

                    // Scale comes from the running total, not from e.Scale.
                    _attachedView.Scale = _currentScale;
                    break;

                case GestureStatus.Completed:
                    // Saved so the next pan or pinch starts from where this pinch left the view.
                    _xOffset = _attachedView.TranslationX;
                    _yOffset = _attachedView.TranslationY;
                    break;
            }
        }

        /// <summary>
        /// Pan runs whatever IsScaleEnabled is set to and applies no bounds to the translation.
        /// </summary>
        private void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // TotalX and TotalY count from the start of this pan, so they are added to the
                    // saved offset rather than to the current translation; Canceled or any other
                    // status leaves the offsets untouched.
                    _attachedView.TranslationX = _xOffset + e.TotalX;
                    _attachedView.TranslationY = _yOffset + e.TotalY;
                    break;

                case GestureStatus.Completed:
                    _xOffset = _attachedView.TranslationX;
                    _yOffset = _attachedView.TranslationY;
                    break;
            }
        }       

        #endregion
    }
}
