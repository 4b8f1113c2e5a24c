// Stand-in for Xamarin.Essentials' Launcher, Browser, Email and PhoneDialer: what the phone would
// open (a web page, a mail to write, a number to dial) is written to Launcher.Log.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        static readonly string[] Schemes = { "http", "https", "mailto", "tel", "sms", "geo", "market" };

        /// <summary>Where the launcher, browser, e-mail and dialer write what they would open.</summary>
        public static TextWriter Log { get; set; } = Console.Error;

        public static Task<bool> CanOpenAsync(Uri uri) =>
            Task.FromResult(uri.IsAbsoluteUri && Array.IndexOf(Schemes, uri.Scheme.ToLowerInvariant()) >= 0);

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Log?.WriteLine($"[open] {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Launcher.Log?.WriteLine($"[browser] {uri.AbsoluteUri}");
            return Task.FromResult(true);
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Launcher.Log?.WriteLine($"[email] to: {string.Join(", ", to ?? new string[0])}; subject: {subject}; body: {body}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Launcher.Log?.WriteLine($"[dial] {number}");
        }
    }
}
