// Stand-in for Visual Studio App Center's SDK core (AppCenter, AppCenterLog): no App Center
// service here, so starting and logging are written to AppCenterLog.Writer.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            AppCenterLog.Info("AppCenter", "Started with " + string.Join(", ", services.Select(s => s.Name)));
        }
    }

    public static class AppCenterLog
    {
        /// <summary>Where the log lines go.</summary>
        public static TextWriter Writer { get; set; } = Console.Error;

        public static void Info(string tag, string message, Exception exception = null) => Write("INFO", tag, message, exception);

        public static void Error(string tag, string message, Exception exception = null) => Write("ERROR", tag, message, exception);

        static void Write(string level, string tag, string message, Exception exception) =>
            Writer?.WriteLine($"[appcenter {level}] {tag}: {message}{(exception == null ? "" : " " + exception.Message)}");
    }
}
