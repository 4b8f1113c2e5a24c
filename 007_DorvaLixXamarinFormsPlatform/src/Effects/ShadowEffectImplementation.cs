/*
 * Applies each ShadowEffect attached to the Forms element to the native Android view when the
 * effect attaches. A text view gets a text shadow layer, and any other view gets an elevation. Any
 * exception is caught and written to the console. Detaching does nothing.
 */
using System;
using Android.Animation;
using AndroidX.Core.View;
using DorvaLix.Xamarin.Forms.Effects;
using DorvaLix.Xamarin.Forms.Platform.Helpers;
using Xamarin.Forms.Platform.Android;

namespace DorvaLix.Xamarin.Forms.Platform.Effects
{
    public class ShadowEffectImplementation : PlatformEffect
    {
        protected override void OnAttached()
        {

            try
            {
                foreach (global::Xamarin.Forms.Effect effect in Element.Effects)
                {
                    ShadowEffect shadownEffect = effect as ShadowEffect;
                    if (shadownEffect is ShadowEffect)
                    {
                        var effectColor = shadownEffect.Color.ToAndroid();
                        // An empty StateListAnimator replaces the view's existing one, so state
                        // changes such as a press no longer animate elevation over the value set
                        // below.
                        Control.StateListAnimator = new StateListAnimator();

                        var label = Control as Android.Widget.TextView;
                        if (label != null)
                        {
                            label.SetShadowLayer(shadownEffect.Radius, shadownEffect.OffsetX, shadownEffect.OffsetY, effectColor);
                        }
                        else
                        {
                            // Elevation comes from OffsetX in dp, converted to pixels; Radius,
                            // OffsetY and color are not used on this path.
                            ViewCompat.SetElevation(Control, shadownEffect.OffsetX.DPtoPixels());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console
                      .WriteLine("Cannot set property on attached control. Error: " + ex.Message);
            }
           
        }

        protected override void OnDetached()
        {
			;
        }
    }
}
