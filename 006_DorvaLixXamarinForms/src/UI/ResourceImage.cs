/*
 * Shows an image loaded from an embedded resource. Setting ResourceName triggers SetImage, which
 * loads that resource from Config.ApplicationAssembly, or clears the image when the name is blank.
 */
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI {
    public class ResourceImage : Image {
        /// <summary>
        /// The default empty name does not fire propertyChanged, so a new instance keeps any Source
        /// it was given until ResourceName is assigned.
        /// </summary>
        public static readonly BindableProperty ResourceNameProperty =
            BindableProperty.Create<ResourceImage, string>(
                b => b.ResourceName, "", propertyChanged: (b, o, n) => {
                    ((ResourceImage)b).SetImage();
                });

        public string ResourceName {
            get { return (string)GetValue(ResourceNameProperty); }
            set {
                SetValue(ResourceNameProperty, value);
            }
        }

        protected virtual void SetImage() {
            var value = ResourceName;
            // Whitespace-only names count as blank, so Source becomes null and no lookup is made.
            if (String.IsNullOrWhiteSpace(value)) {
                Source = null;
                return;
            }
            Source = ImageSource.FromResource(value, Config.ApplicationAssembly);
        }
    }
}
