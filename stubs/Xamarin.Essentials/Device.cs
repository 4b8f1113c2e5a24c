// Stand-in for Xamarin.Essentials' AppInfo, DeviceInfo, DeviceDisplay and Connectivity: the app
// as its assembly tells it, the phone FormsPlatform plays (Device.Info), and a network that is up.
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        // The running Application's assembly is the app's; before one exists, the program's.
        static Assembly App => Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        static Version Version => App?.GetName().Version ?? new Version(1, 0, 0, 0);

        public static string Name => App?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? App?.GetName().Name;

        public static string PackageName => App?.GetName().Name;

        public static string VersionString => $"{Version.Major}.{Version.Minor}.{Math.Max(Version.Build, 0)}";

        public static string BuildString => Math.Max(Version.Revision, 0).ToString();
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string _idiom;

        DeviceIdiom(string idiom) => _idiom = idiom;

        /// <summary>
        /// Only Phone is defined here; Xamarin.Essentials also has Tablet, Desktop, TV, Watch and
        /// Unknown.
        /// </summary>
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public bool Equals(DeviceIdiom other) => _idiom == other._idiom;

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => _idiom?.GetHashCode() ?? 0;

        public override string ToString() => _idiom ?? string.Empty;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// This is fixed in the stub, while Xamarin.Essentials reports the device's own model and
        /// manufacturer.
        /// </summary>
        public static string Model => "FormsPlatform";

        public static string Manufacturer => "FormsPlatform";

        public static string Name => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        /// <summary>
        /// This is always Phone here, while Xamarin.Essentials reports the idiom of the running
        /// device.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) => DisplayInfo = displayInfo;

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Only stored here; in Xamarin.Essentials, setting it keeps the screen from turning off.
        /// </summary>
        public static bool KeepScreenOn { get; set; }

        /// <summary>The screen in pixels, from the platform's Device.Info.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var info = Device.Info;
                var size = info?.PixelScreenSize ?? new Size(1080, 1920);
                return new DisplayInfo(size.Width, size.Height, info?.ScalingFactor ?? 1,
                    size.Width > size.Height ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
            }
        }

        // The screen of the stand-in phone does not turn, so this is never raised.
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// This is always Internet here, while Xamarin.Essentials reports the device's current
        /// access.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        // The stand-in's network stays up, so this is never raised.
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
