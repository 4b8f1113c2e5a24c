/*
 * Declares a routed shadow effect resolved by id. Its properties start at their type defaults, so
 * Opacity is 0 until it is set.
 */
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Effects
{
	public class ShadowEffect : RoutingEffect
    {
		public ShadowEffect()
			: base("RALVIFEN.ShadowEffect")
        {
		}

        public float Radius { set; get; }

        public Color Color { set; get; }

        public float OffsetX { set; get; }

        public float OffsetY { set; get; }

        public float Opacity { set; get; }
    }
}
