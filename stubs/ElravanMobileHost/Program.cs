// Stand-in for the phone that hosts Elravan.Mobile (the Android project's MainActivity: Forms.Init,
// the app's folders and back-end addresses, LoadApplication): starts FormsPlatform, creates the App
// and starts it, then reads typed touches from standard input and prints the screen after each.
// Start: dotnet run --project stubs/ElravanMobileHost -- --data DIR --server http://127.0.0.1:5080
// [--offer FILE]: the picture the camera roll (Plugin.Media) hands to the app's next pick.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Elravan.Mobile;
using FormsPlatform;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElravanMobileHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "data", server = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                    data = args[i + 1];
                else if (args[i] == "--server")
                    server = args[i + 1];
                else if (args[i] == "--offer")
                    Plugin.Media.CrossMedia.Current.OfferedFile = Path.GetFullPath(args[i + 1]);
                else
                {
                    Console.Error.WriteLine("usage: ElravanMobileHost [--data DIR] [--server http://127.0.0.1:PORT] [--offer FILE] < touches");
                    return 2;
                }
            }
            Phone.Log = Launcher.Log = Console.Out;
            Phone.Error = e => Console.WriteLine("[error] " + e);
            Prepare(data, server);
            var app = new App();
            app.SendStart();

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Step();
            while (true)
            {
                string line = null;
                Phone.RunUntil(() => lines.TryTake(out line) || lines.IsCompleted, int.MaxValue);
                if (line == null)
                    return 0;
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                if (!Run(app, line))
                    Console.WriteLine("(nothing reacts to: " + line + ")");
                Step();
            }
        }

        /// <summary>What the platform does before it creates the App: Forms.Init, the app's folders
        /// and preferences under data, and the back-end addresses when a server is given.</summary>
        public static void Prepare(string data, string server)
        {
            data = Path.GetFullPath(data);
            Phone.Init();
            Preferences.FilePath = Path.Combine(data, "preferences.json");
            Settings.UserPath = Directory.CreateDirectory(Path.Combine(data, "User")).FullName;
            Settings.EBookPath = Directory.CreateDirectory(Path.Combine(data, "EBook")).FullName;
            if (server != null)
            {
                var uri = new Uri(server);
                Settings.ApiUrl = uri;
                Settings.DatabaseServerAddress = new UriBuilder(uri) { Scheme = uri.Scheme == "https" ? "wss" : "ws" }.Uri.ToString().TrimEnd('/');
            }
        }

        static void Step()
        {
            Phone.Settle(1000, 20000);
            Console.WriteLine(Screen.Text());
        }

        /// <summary>One typed touch; false when nothing on the screen reacts to it.</summary>
        static bool Run(App app, string line)
        {
            var command = line.Trim().Split(new[] { ' ' }, 2);
            var rest = command.Length > 1 ? command[1].Trim() : "";
            switch (command[0])
            {
                case "tap":
                    return Screen.Tap(rest);
                case "type":
                case "enter":
                    // The field is one word or "a quoted name"; enter then presses the keyboard's Return/Done in it.
                    int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
                    var done = command[0] == "enter";
                    if (end < 0)
                        return Screen.Type(rest.Trim('"'), "", done);
                    return Screen.Type(rest.Substring(0, end).Trim('"'), rest.Substring(end + 1).Trim(), done);
                case "back":
                    return Screen.Back();
                case "sleep":
                    app.SendSleep();
                    return true;
                case "resume":
                    app.SendResume();
                    return true;
                case "screen":
                    return true;
                case "png":
                    return SavePng(rest);
                case "touch":
                    var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    return xy.Length == 2 && float.TryParse(xy[0], out var x) && float.TryParse(xy[1], out var y) && Touch(x, y);
                default:
                    Console.WriteLine("commands: tap TEXT | type FIELD TEXT | enter FIELD TEXT | back | sleep | resume | screen | png FILE | touch X Y");
                    return true;
            }
        }

        /// <summary>Draws the first canvas view of the current page into a surface of its size, as its
        /// renderer does, and saves it as PNG.</summary>
        public static bool SavePng(string file)
        {
            var view = Descendants(Screen.CurrentPage).FirstOrDefault(e => e is SKCanvasView || e is SKGLView) as VisualElement;
            if (view == null || view.Width <= 0 || view.Height <= 0 || file.Length == 0)
                return false;
            var info = new SKImageInfo((int)Math.Ceiling(view.Width), (int)Math.Ceiling(view.Height));
            using (var surface = SKSurface.Create(info))
            {
                if (view is SKCanvasView canvas)
                    ((ISKCanvasViewController)canvas).OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                else
                    using (var target = new GRBackendRenderTarget(info.Width, info.Height, 0, 8, new GRGlFramebufferInfo(0, 0x8058)))
                        ((ISKGLViewController)view).OnPaintSurface(new SKPaintGLSurfaceEventArgs(surface, target));
                surface.Canvas.Flush();
                using (var image = surface.Snapshot())
                using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var stream = File.Create(file))
                    png.SaveTo(stream);
            }
            Console.WriteLine($"[png] {file} {info.Width}x{info.Height}");
            return true;
        }

        /// <summary>A finger on the first canvas view of the current page at X,Y (the PNG's pixels): pressed,
        /// released, then its single-tap gesture.</summary>
        public static bool Touch(float x, float y)
        {
            var view = Descendants(Screen.CurrentPage).FirstOrDefault(e => e is SKGLView || e is SKCanvasView) as View;
            var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired == 1);
            if (tap == null)
                return false;
            if (view is ISKGLViewController gl)
            {
                gl.OnTouch(new SKTouchEventArgs(SKTouchAction.Pressed, new SKPoint(x, y)));
                gl.OnTouch(new SKTouchEventArgs(SKTouchAction.Released, new SKPoint(x, y)));
            }
            tap.SendTapped(view);
            return true;
        }

        static System.Collections.Generic.IEnumerable<Element> Descendants(Element e) =>
            e == null ? Enumerable.Empty<Element>() : new[] { e }.Concat(e.LogicalChildren.SelectMany(Descendants));
    }
}
