/*
 * Keeps the Android activity handed to Init and returns the app's own files directory, internal or
 * external.
 */
using Android.Content;
using Android.App;

using Xamarin.Forms;
using DorvaLix.Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorvaLix.Xamarin.Forms.Platform
{
#pragma warning disable 109

    /// <summary>
    /// Platform specific.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PlatformSpecific : IPlatformSpecific
    {
        /// <summary>
        /// Stays null until Init is called.
        /// </summary>
        internal static new Android.App.Activity MainActivity { get; private set; }

        public static void Init(Android.App.Activity activity)
        {
            MainActivity = activity;
        }

        public string GetPathName(bool isPrivate = false)
        {
            // True selects internal storage; the default false picks the external files root,
            // since a null type means no subfolder.
            return isPrivate ? Android.App.Application.Context.FilesDir.AbsolutePath : Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }
    }
}
