/*
 * Provides a ScrollView whose scale limits, zoom, tap and swipe settings are bindable properties.
 * Gestures come in through the public FireTapped, FireSwiped and OnZoomChanged methods, which turn
 * them into events and, for tap and swipe, into command calls. Changes to the tap and swipe enable
 * flags and to the scale limits are announced through events of their own, so a listener can react
 * to them. The event argument classes at the end carry the tap position, the swipe direction, the
 * zoom factor with its offsets, and the scale limit that changed.
 */
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI {
    public class MultiTouchView : ScrollView {
        #region Scale/Zoom

        /// <summary>
        /// Lower scale limit, default 1, paired with MaximumScale (default 10).
        /// </summary>
        public static readonly BindableProperty MinimumScaleProperty =
            BindableProperty.Create<MultiTouchView, float>(p => p.MinimumScale, 1f);

        public float MinimumScale {
            get { return (float)GetValue(MinimumScaleProperty); }
            set {
                SetValue(MinimumScaleProperty, value);
                // Raised from the CLR setter on every assignment, even when the value is
                // unchanged. The args set only MinimumScale and leave MaximumScale null, so a
                // listener can tell which limit moved.
                AllowedScaleChanged?.Invoke(this, new AllowedScaleChangedEventArgs { MinimumScale = value });
            }
        }

        public static readonly BindableProperty MaximumScaleProperty = 
            BindableProperty.Create<MultiTouchView, float>(p => p.MaximumScale, 10f);

        public float MaximumScale {
            get { return (float)GetValue(MaximumScaleProperty); }
            set {
                SetValue(MaximumScaleProperty, value);
                // Mirrors MinimumScale: here the args set only MaximumScale and leave MinimumScale
                // null.
                AllowedScaleChanged?.Invoke(this, new AllowedScaleChangedEventArgs { MaximumScale = value });
            }
        }

        public event EventHandler<AllowedScaleChangedEventArgs> AllowedScaleChanged;

        public static readonly BindableProperty LinkScaleAndZoomProperty =
            BindableProperty.Create<MultiTouchView, bool>(p => p.LinkScaleAndZoom, true);

        public bool LinkScaleAndZoom {
            get { return (bool)GetValue(LinkScaleAndZoomProperty); }
            set { SetValue(LinkScaleAndZoomProperty, value); }
        }

        public static readonly BindableProperty IsScaleEnabledProperty =
            BindableProperty.Create<MultiTouchView, bool>(p => p.IsScaleEnabled, true);

        public bool IsScaleEnabled {
            get { return (bool)GetValue(IsScaleEnabledProperty); }
            set { SetValue(IsScaleEnabledProperty, value); }
        }

        /// <summary>
        /// Default 1; OnZoomChanged writes this before raising ZoomChanged.
        /// </summary>
        public static readonly BindableProperty ZoomProperty =
            BindableProperty.Create<MultiTouchView, float>(p => p.Zoom, 1f);

        public float Zoom {
            get { return (float)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        #endregion

        #region Tap

        /// <summary>
        /// The callback raises IsTapEnabledChanged with empty args, so listeners read IsTapEnabled
        /// themselves. Xamarin.Forms invokes it only when the stored value changes from its default
        /// of false or a previous value.
        /// </summary>
        public static readonly BindableProperty IsTapEnabledProperty =
            BindableProperty.Create<MultiTouchView, bool>(p => p.IsTapEnabled, false,
            propertyChanged: (s, o, n) => {
                ((MultiTouchView)s).IsTapEnabledChanged?.Invoke(s, EventArgs.Empty);
            });

        public bool IsTapEnabled {
            get { return (bool)GetValue(IsTapEnabledProperty); }
            set { SetValue(IsTapEnabledProperty, value); }
        }

        public event EventHandler IsTapEnabledChanged;

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create<MultiTouchView, Command>(p => p.TappedCommand, default(Command));

        public Command TappedCommand {
            get { return (Command)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        public static readonly BindableProperty TappedCommandParameterProperty =
            BindableProperty.Create<MultiTouchView, object>(p => p.TappedCommandParameter, default(object));

        public object TappedCommandParameter {
            get { return GetValue(TappedCommandParameterProperty); }
            set { SetValue(TappedCommandParameterProperty, value); }
        }

        public event EventHandler<TapWithLocationEventArgs> Tapped;

        /// <summary>
        /// Tapped handlers run first, then TappedCommand if one is set. The command parameter is
        /// TappedCommandParameter, or the event args when that is null. CanExecute is checked with
        /// the same parameter, and a false result skips Execute without any notice.
        /// </summary>
        public void FireTapped(TapWithLocationEventArgs args) {
            Tapped?.Invoke(this, args);
            if (TappedCommand != null) {
                var s = TappedCommandParameter ?? args;
                if (TappedCommand.CanExecute(s))
                    TappedCommand.Execute(s);
            }
        }

        #endregion

        #region Swipe

        /// <summary>
        /// Same pattern as IsTapEnabled: default false, and IsSwipeEnabledChanged is raised with
        /// empty args only on an actual change.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create<MultiTouchView, bool>(p => p.IsSwipeEnabled, false,
            propertyChanged: (s, o, n) => {
                ((MultiTouchView)s).IsSwipeEnabledChanged?.Invoke(s, EventArgs.Empty);
            });

        public bool IsSwipeEnabled {
            get { return (bool)GetValue(IsSwipeEnabledProperty); }
            set { SetValue(IsSwipeEnabledProperty, value); }
        }

        public event EventHandler IsSwipeEnabledChanged;

        public static readonly BindableProperty SwipedCommandProperty =
            BindableProperty.Create<MultiTouchView, Command>(p => p.SwipedCommand, default(Command));

        public Command SwipedCommand {
            get { return (Command)GetValue(SwipedCommandProperty); }
            set { SetValue(SwipedCommandProperty, value); }
        }

        public static readonly BindableProperty SwipedCommandParameterProperty =
            BindableProperty.Create<MultiTouchView, object>(p => p.SwipedCommandParameter, default(object));

        public object SwipedCommandParameter {
            get { return GetValue(SwipedCommandParameterProperty); }
            set { SetValue(SwipedCommandParameterProperty, value); }
        }

        public event EventHandler<SwipedEventArgs> Swiped;

        /// <summary>
        /// Works like FireTapped: Swiped handlers run first, then SwipedCommand runs with
        /// SwipedCommandParameter, or with the args when the parameter is null, provided CanExecute
        /// agrees.
        /// </summary>
        public void FireSwiped(SwipedEventArgs args) {
            Swiped?.Invoke(this, args);
            if (SwipedCommand != null) {
                var s = SwipedCommandParameter ?? args;
                if (SwipedCommand.CanExecute(s))
                    SwipedCommand.Execute(s);
            }
        }

        #endregion

        public event EventHandler<ZoomChangedEventArgs> ZoomChanged;

        /// <summary>
        /// Stores the new zoom in Zoom first, so ZoomChanged handlers and bindings that read Zoom
        /// already see the new value. The factor and offsets are passed on unchanged in the args.
        /// </summary>
        public void OnZoomChanged(float newZoom, float horizontalOffset, float verticalOffset) {
            Zoom = newZoom;
            ZoomChanged?.Invoke(this, new ZoomChangedEventArgs {
                ZoomFactor = newZoom,
                HorizontalOffset = horizontalOffset,
                VerticalOffset = verticalOffset
            });
        }
    }

    public class HandledEventArgs : EventArgs {
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Position is fixed at construction and cannot be changed by handlers.
    /// </summary>
    public class TapWithLocationEventArgs : HandledEventArgs {
        public TapWithLocationEventArgs(Point location) {
            Position = location;
        }

        public Point Position { get; }
    }

    public class SwipedEventArgs : HandledEventArgs {
        public SwipedEventArgs(SwipeDirections direction) {
            Direction = direction;
        }

        public SwipeDirections Direction { get; }
    }

    public class ZoomChangedEventArgs : EventArgs {
        public float ZoomFactor { get; set; }

        public float HorizontalOffset { get; set; }

        public float VerticalOffset { get; set; }
    }

    /// <summary>
    /// Nullable, so each instance reports only the limit that changed while the other stays null.
    /// The float setters widen into these double values.
    /// </summary>
    public class AllowedScaleChangedEventArgs : EventArgs {
        public double? MinimumScale { get; set; }

        public double? MaximumScale { get; set; }
    }
}
