/*
 * Declares a routed effect, resolved to its platform handler by effect id, that carries a scale
 * factor of 0.01 and a scroll factor of 1 for mouse-wheel input.
 */
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Effects
{
    public class MouseWheelEffect : RoutingEffect
    {
        public MouseWheelEffect()
           : base("RALVIFEN.MouseWheelEffect")
        {
            // Initialize to default values.
            ScaleFactor = 0.01;
            ScrollFactor = 1;
        }

        public double ScaleFactor { set; get; }
        public double ScrollFactor { set; get; }
    }
}
