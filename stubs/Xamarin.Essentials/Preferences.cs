// Stand-in for Xamarin.Essentials.Preferences (Android's shared preferences): the values are
// kept in a JSON file, FilePath, which the host points at its data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string, bool and int values are supported here, while Xamarin.Essentials also has long,
    /// double, float and DateTime values, a sharedName argument, and ContainsKey, Remove and Clear.
    /// </summary>
    public static class Preferences
    {
        static readonly object Gate = new object();
        static string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Xamarin.Essentials", "preferences.json");
        static Dictionary<string, string> _values;

        /// <summary>The JSON file the preferences live in; setting it reads them from there on next use.</summary>
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                lock (Gate)
                {
                    _filePath = value;
                    _values = null;
                }
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, s => s);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(_filePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_filePath))
                        : new Dictionary<string, string>();
                return _values;
            }
        }

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (Gate)
                return Values.TryGetValue(key, out var value) && value != null ? parse(value) : defaultValue;
        }

        // A null string removes the key, as on Android.
        static void Write(string key, string value)
        {
            lock (Gate)
            {
                if (value == null)
                    Values.Remove(key);
                else
                    Values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
                File.WriteAllText(_filePath, JsonSerializer.Serialize(Values));
            }
        }
    }
}
