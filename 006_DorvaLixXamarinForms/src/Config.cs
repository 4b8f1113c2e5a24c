/*
 * Holds process-wide static settings: the application assembly, which is read from the running
 * Application unless set, a resource manager and culture that are stored together, a per-platform
 * default spacing, and a connectivity URI.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms
{
    public static class Config
    {
        static Assembly _appAssembly;
        public static Assembly ApplicationAssembly
        {
            get {
                // The assembly is cached only once Application.Current exists, so reads made
                // earlier return null and retry on the next read; a value given to the setter is
                // kept and never replaced by this lookup.
                if (_appAssembly == null && Application.Current != null)
                {
                    _appAssembly = Application.Current.GetType().GetTypeInfo().Assembly;
                }
                return _appAssembly;
            }
            set { _appAssembly = value; }
        }

        /// <summary>
        /// ResourceManager and Culture have private setters, so this is the only way to change
        /// them, and it always sets both.
        /// </summary>
        public static void SetResourceCulture(ResourceManager manager, CultureInfo culture)
        {
            ResourceManager = manager;
            Culture = culture;
        }

        public static ResourceManager ResourceManager { get; private set; }

        public static CultureInfo Culture { get; private set; }

        public static double DefaultSpacing
        {
            get
            {
                // Android gets 8 and every other platform gets 10.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return 8;
                    default:
                        return 10;
                }
            }
        }

        public static Uri ConnectivityUri { get; set; }
    }
}
