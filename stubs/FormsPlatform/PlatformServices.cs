// Stand-in for Xamarin.Forms.Platform.Android's platform services (AndroidPlatformServices,
// AndroidDeviceInfo, AndroidTicker, ResourcesProvider): the parts Xamarin.Forms asks of the
// platform, answered off a phone with Android's values and approximate text measuring.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !Phone.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub; on Android the requested theme follows the system's
        /// night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.BeginInvokeOnMainThread(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.StartTimer(interval, callback);

        /// <summary>
        /// This ticker fires from a 16 ms timer on the main-thread loop, whereas Android's ticker
        /// is driven by a repeating ValueAnimator.
        /// </summary>
        public Ticker CreateTicker() => new LoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Android's sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        /// <summary>
        /// Only writes the link to the log, when a log is set; Android starts an activity to open
        /// the link.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.Log?.WriteLine($"[open] {uri}");

        public void QuitApplication() => Phone.Quit();

        // Text measured at about half an em a character and 1.2 em a line, wrapped to the width given.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Android measures the native view that the renderer made, but here the size comes
            // from the text alone, so widths, wrapping and heights only approximate a phone's, and
            // any other view gets a fixed 40 by 40.
            string text = null;
            double fontSize = 14, minHeight = 0, padding = 0;
            switch (view)
            {
                case Label l:
                    text = l.Text ?? l.FormattedText?.ToString();
                    fontSize = l.FontSize;
                    break;
                case Button b:
                    text = b.Text;
                    fontSize = b.FontSize;
                    minHeight = 48;
                    padding = 16;
                    break;
                case Entry e:
                    text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text;
                    fontSize = e.FontSize;
                    minHeight = 48;
                    break;
                case Editor ed:
                    text = ed.Text;
                    fontSize = ed.FontSize;
                    minHeight = 48;
                    break;
                case SearchBar s:
                    text = s.Text;
                    minHeight = 48;
                    break;
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    text = "00/00/0000";
                    minHeight = 48;
                    break;
                default:
                    return new SizeRequest(new Size(40, 40));
            }
            if (fontSize <= 0)
                fontSize = 14;
            double charWidth = fontSize * 0.55, lineHeight = fontSize * 1.2;
            var lines = (text ?? string.Empty).Split('\n');
            double longest = lines.Max(s => s.Length) * charWidth + padding;
            double width = double.IsInfinity(widthConstraint) ? longest : Math.Min(longest, widthConstraint);
            double rows = width > padding
                ? lines.Sum(s => Math.Max(1, Math.Ceiling((s.Length * charWidth) / (width - padding))))
                : lines.Length;
            var size = new Size(width, Math.Max(minHeight, rows * lineHeight + padding));
            return new SizeRequest(size, new Size(Math.Min(width, 40), size.Height));
        }

        /// <summary>Drives animations from the main-thread loop at 60 frames a second.</summary>
        class LoopTicker : Ticker
        {
            int _generation;

            protected override void EnableTimer()
            {
                int generation = ++_generation;
                Phone.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (generation != _generation)
                        return false;
                    SendSignals();
                    return generation == _generation;
                });
            }

            protected override void DisableTimer() => _generation++;
        }

        /// <summary>The application's isolated storage as a folder under the local app-data folder.</summary>
        class FolderStorage : IIsolatedStorageFile
        {
            static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "FormsPlatform.IsolatedStorage");

            static string Full(string path) => Path.Combine(Root, path.TrimStart('/', '\\'));

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }

    /// <summary>
    /// CurrentOrientation is never set here, so it keeps DeviceInfo's initial value; Android's
    /// device info updates it as the phone turns.
    /// </summary>
    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidth * Phone.Density, Phone.ScreenHeight * Phone.Density);

        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);

        public override double ScalingFactor => Phone.Density;
    }

    /// <summary>The device styles (Device.Styles keys) Android's resources provider gives.</summary>
    class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub uses fixed font sizes and a single gray, while Android builds these styles
        /// from the theme's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size, Color color)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                if (color != Color.Default)
                    style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = color });
                resources[key] = style;
            }
            Add(Device.Styles.TitleStyleKey, 24, Color.Default);
            Add(Device.Styles.SubtitleStyleKey, 16, Color.Default);
            Add(Device.Styles.BodyStyleKey, 16, Color.Default);
            Add(Device.Styles.CaptionStyleKey, 12, Color.Default);
            Add(Device.Styles.ListItemTextStyleKey, 16, Color.Default);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14, Color.Gray);
            return resources;
        }
    }
}
