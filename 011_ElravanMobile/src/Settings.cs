/*
 * Holds app-wide settings as static properties. Most of them read and write device preferences
 * through Xamarin.Essentials under the property's own name, so they persist between runs. The
 * idiom checks, the paths and the server address live only in memory. Each preference getter reads
 * the stored value afresh and falls back to a default when none is stored. SetCulture fixes the
 * culture used for resource strings.
 */
using System;
using System.Globalization;
using Elravan.API.EBook;
using Elravan.Couchbase;

namespace Elravan.Mobile
{
    public static class Settings
    {
        // A setting, so a host can point the app at another back end; the default is the app's own.
        public static Uri ApiUrl
        {
            // A new Uri is built on every read, so a stored string that is not a valid absolute
            // URI makes the getter throw.
            get { return new Uri(Xamarin.Essentials.Preferences.Get(nameof(ApiUrl), "https://api.listings.example")); }
            set { Xamarin.Essentials.Preferences.Set(nameof(ApiUrl), value?.OriginalString); }
        }

        public static string DatabaseServerAddress = "wss://api.listings.example:4984";

        public static bool IsPhone
        {
            get { return Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone; }
        }

        public static bool IsPC
        {
            // Desktop and TV idioms both count as PC.
            get { return Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Desktop || Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.TV; }
        }

        public static bool IsTablet
        {
            get { return Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet; }
        }

        static double _defaultPadding;
        public static double DefaultPadding
        {
            get
            {
                // Zero marks the value as not yet computed; the first read caches 4 on Android and
                // 5 elsewhere.
                if (_defaultPadding == 0)
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                        _defaultPadding = 4;
                    else
                        _defaultPadding = 5;
                }
                return _defaultPadding;
            }
        }

        public static bool VolumeNeedsDownload
        {
            get { return Xamarin.Essentials.Preferences.Get(nameof(VolumeNeedsDownload), true); }
            set { Xamarin.Essentials.Preferences.Set(nameof(VolumeNeedsDownload), value); }
        }

        public static Guid UserId
        {
            // An empty GUID is the default when no user is stored.
            get { return Guid.Parse(Xamarin.Essentials.Preferences.Get(nameof(UserId), Guid.Empty.ToString())); }
            set { Xamarin.Essentials.Preferences.Set(nameof(UserId), value.ToString()); }
        }

        public static char VolumeInUse
        {
            // Stored as the character's int code; with nothing stored, the default is the first
            // character of Database.CurrentVolume.
            get { return (char)Xamarin.Essentials.Preferences.Get(nameof(VolumeInUse), (int)Database.CurrentVolume[0]); }
            set { Xamarin.Essentials.Preferences.Set(nameof(VolumeInUse), (int)value); }
        }

        public static string LanguageCode
        {
            get { return Xamarin.Essentials.Preferences.Get(nameof(LanguageCode), "en-us"); }
            set { Xamarin.Essentials.Preferences.Set(nameof(LanguageCode), value); }
        }

        public static void SetCulture()
        {
            // Sets the culture on the generated resources, then hands the same ResourceManager and
            // culture to the DorvaLix helper.
            Elravan.Mobile.Properties.Resources.Culture = new CultureInfo("en-us");
            DorvaLix.Xamarin.Forms.Config.SetResourceCulture(Elravan.Mobile.Properties.Resources.ResourceManager, Elravan.Mobile.Properties.Resources.Culture);
        }


        public static string UserPath { get; set; }
        public static string EBookPath { get; set; }

        public static int RotatingAdIndex
        {
            get { return Xamarin.Essentials.Preferences.Get(nameof(RotatingAdIndex), -1); }
            set { Xamarin.Essentials.Preferences.Set(nameof(RotatingAdIndex), value); }
        }

        public static BookFormats BookFormat
        {
            // The enum is stored as its int value.
            get { return (BookFormats)Xamarin.Essentials.Preferences.Get(nameof(BookFormat), 10); }
            set { Xamarin.Essentials.Preferences.Set(nameof(BookFormat), (int)value); }
        }

    }
}
