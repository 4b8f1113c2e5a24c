using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Triggers
{
    /// <summary>
    /// Scales in the control it's used with and scales it out as soon as the action gets invoked.
    /// </summary>
    public class ScaleInOutTrigger : TriggerAction<View>
    {
        public ScaleInOutTrigger()
        {
            // Shrinks to 80% of full size unless set otherwise.
            ScaleAmount = 0.8;
        }

        public double ScaleAmount{ get; set; }

        protected override void Invoke(View sender)
        {
            // Runs on the main thread. It scales down over 50 ms, holds for 100 ms and scales back
            // over 50 ms, about 200 ms in all. Invoke returns before the animation ends.
            Device.BeginInvokeOnMainThread(async () => {         
                await sender.ScaleTo(ScaleAmount, 50, Easing.Linear);
                await System.Threading.Tasks.Task.Delay(100);
                await sender.ScaleTo(1, 50, Easing.Linear);
            });

        }
    }
}
