/*
 * Gives access to the platform's IPlatformSpecific implementation, which is looked up once through
 * DependencyService. It also maps the runtime platform name to a PlatformCodes value and opens the
 * embedded font files by font family name. The font name constants serve both as FontFamily values
 * and as keys to FontAwesomeAsStream.
 */
using DorvaLix.Core;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms
{
    public static class PlatformSpecific
    {
        // Thread-safe lazy singleton  instance
        private static readonly Lazy<IPlatformSpecific> _platform = new Lazy<IPlatformSpecific>(() => DependencyService.Get<IPlatformSpecific>(), LazyThreadSafetyMode.PublicationOnly);
        /// <summary>
        /// The Lazy uses PublicationOnly, so concurrent first reads may each call
        /// DependencyService.Get, but only one result is stored and returned from then on.
        /// </summary>
        public static IPlatformSpecific Current
        {
            get { return _platform.Value; }
        }

        public static PlatformCodes PlatformCode
        {
            get
            {
                // Any platform not listed here, such as a newer Forms target, maps to NotSet.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android: return PlatformCodes.Android;
                    case Device.iOS: return PlatformCodes.iOS;
                    case Device.macOS: return PlatformCodes.Mac;
                    case Device.UWP: return PlatformCodes.UWP;
                    default: return PlatformCodes.NotSet;
                }
            }
        }

        //For backwards compatability.
        [Obsolete("Use FontAwesome...FontName properties instead")]
        public static string FontAwesomeFontName { get { return FontAwesomeSolidFontName; } }

        /// <summary>
        /// These strings are the cases matched in FontAwesomeAsStream and are also used as
        /// FontFamily values, so changing one affects both uses.
        /// </summary>
        public const string FontAwesomeRegularFontName = "FontAwesome Regular";
        public const string FontAwesomeSolidFontName = "FontAwesome Solid";
        public const string FontAwesomeBrandsFontName = "FontAwesome Brands";

        /// <summary>
        /// Any name other than the regular or brands constant, including null or an unknown name,
        /// falls back to the solid font file.
        /// </summary>
        public static Stream FontAwesomeAsStream(string fontName)
        {
            string fileName = "fa-solid-900.ttf";
            switch (fontName)
            {
                case FontAwesomeRegularFontName:
                    fileName = "fa-regular-400.ttf";
                    break;
                case FontAwesomeBrandsFontName:
                    fileName = "fa-brands-400.ttf";
                    break;
            }
            // The resource is read from the assembly holding this code, not from the app assembly;
            // GetManifestResourceStream returns null when no resource has that name.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("DorvaLix.Xamarin.Forms.Resources." + fileName);
        }
    }
}
