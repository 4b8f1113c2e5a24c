/*
 * Makes a view respond to taps with a short shrink-and-restore animation, then runs a bound
 * command and raises Tapped. OnAttachedTo adds a tap recognizer and copies the view's
 * BindingContext into the behavior so bindings on its properties resolve against the view's data;
 * OnDetachingFrom removes both hooks. Command and CommandParameter double as attached properties:
 * setting them on a view finds that view's first TapBehavior, or adds one, and forwards the value
 * to it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Behaviors
{
    public class TapBehavior : Behavior<View>
    {
        private TapGestureRecognizer _tap;
        private View _attachedView;

        #region Bindable Properties

        /// <summary>
        /// Scale the view shrinks to during the tap animation; 0.8 means 80% of its size.
        /// </summary>
        public static readonly BindableProperty ScaleAmountProperty =
            BindableProperty.Create(
                nameof(ScaleAmount), 
                typeof(double), 
                typeof(TapBehavior),
                0.8);

        public double ScaleAmount
        {
            get { return (double)GetValue(ScaleAmountProperty); }
            set { SetValue(ScaleAmountProperty, value); }
        }

        /// <summary>
        /// Also an attached property: set on a view, it gives the view a TapBehavior running the
        /// command.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(
                nameof(Command),
                typeof(ICommand),
                typeof(TapBehavior),
                null,
                propertyChanged: (b, o, n) => { if (b is View view) ForView(view).Command = (ICommand)n; });

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);
        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(
                nameof(CommandParameter), 
                typeof(object), 
                typeof(TapBehavior),
                null,
                propertyChanged: (b, o, n) => { if (b is View view) ForView(view).CommandParameter = n; });

        public static object GetCommandParameter(BindableObject view) => view.GetValue(CommandParameterProperty);
        public static void SetCommandParameter(BindableObject view, object value) => view.SetValue(CommandParameterProperty, value);

        /// <summary>
        /// The TapBehavior a view carries for the attached Command and CommandParameter, added on
        /// first use.
        /// </summary>
        private static TapBehavior ForView(View view)
        {
            // Returns the first TapBehavior found, so repeated attached sets on one view reuse a
            // single behavior instead of stacking new ones.
            foreach (var behavior in view.Behaviors)
            {
                if (behavior is TapBehavior tap)
                    return tap;
            }
            var added = new TapBehavior();
            view.Behaviors.Add(added);
            return added;
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Changes reach a recognizer that is already attached; before attaching, the value is read
        /// when OnAttachedTo creates the recognizer.
        /// </summary>
        public static readonly BindableProperty NumberOfTapsRequiredProperty =
            BindableProperty.Create(
                nameof(NumberOfTapsRequired), 
                typeof(int), 
                typeof(TapBehavior),
                1,
                propertyChanged: (b, o, n) => { if (((TapBehavior)b)._tap != null) ((TapBehavior)b)._tap.NumberOfTapsRequired = (int)n; });

        public int NumberOfTapsRequired
        {
            get { return (int)GetValue(NumberOfTapsRequiredProperty); }
            set { SetValue(NumberOfTapsRequiredProperty, value); }
        }

        public static readonly BindableProperty DelayProperty =
            BindableProperty.Create(
                nameof(Delay), 
                typeof(int), 
                typeof(TapBehavior),
                100);

        /// <summary>
        /// Milliseconds the view stays shrunk between the two 50 ms scale animations.
        /// </summary>
        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after the animation and any command, on every tap that passed the first
        /// CanExecute check.
        /// </summary>
        public event EventHandler Tapped;

        protected override void OnAttachedTo(View bindable)
        {
            _attachedView = bindable;

            _tap = new TapGestureRecognizer { NumberOfTapsRequired = NumberOfTapsRequired };
            _tap.Tapped += Tap_Tapped;
            _attachedView.GestureRecognizers.Add(_tap);

            _attachedView.BindingContextChanged += AttachedView_BindingContextChanged;

            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            base.OnDetachingFrom(bindable);

            if (_attachedView.GestureRecognizers.Contains(_tap))
            {
                _attachedView.GestureRecognizers.Remove(_tap);
            }

            _tap.Tapped -= Tap_Tapped;
            _tap = null;

            _attachedView.BindingContextChanged -= AttachedView_BindingContextChanged;
            _attachedView = null;
        }

        private void AttachedView_BindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _attachedView.BindingContext;
        }

        private async void Tap_Tapped(object sender, EventArgs e)
        {
            // With no Command the comparison is null == false, which is false, so the animation
            // still runs; only a command reporting that it cannot execute stops the tap here.
            if (Command?.CanExecute(CommandParameter) == false)
                return;

            // Each await finishes before the next starts: shrink for 50 ms, hold for Delay (100 ms
            // by default), grow back for 50 ms, so with the defaults the command runs about 200 ms
            // after the tap.
            await _attachedView.ScaleTo(ScaleAmount, 50, Easing.Linear);
            await Task.Delay(Delay);
            await _attachedView.ScaleTo(1, 50, Easing.Linear);

            // Complete the tap action before raising the event, otherwise 
            // the command CanExecute will step on the animation code.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);

            // CanExecute is asked again just above because it may have changed during the
            // animation; this event fires whether or not the command ran, with the recognizer as
            // sender.
            Tapped?.Invoke(sender, e);
        }


        #endregion
    }
}
