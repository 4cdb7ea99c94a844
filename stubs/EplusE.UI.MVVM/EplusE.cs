// Stand-in for the EplusE base library (namespace EplusE): app name and version, the app-settings
// provider, string conversions and the error log file, with the members that EEHx calls.
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace EplusE
{
    public static class AppHelper
    {
        private static bool _IsShuttingDown;

        public static string GetAppName()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
        }

        /// <summary>
        /// The prefix and the first pFieldCount parts of the version, e.g. "V1.0" for ("V", 2).
        /// </summary>
        public static string GetAppVersionString(string pPrefix, int pFieldCount)
        {
            return pPrefix + (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(pFieldCount);
        }

        public static void SetIsShuttingDown()
        {
            _IsShuttingDown = true;
        }

        public static bool IsShuttingDown()
        {
            return _IsShuttingDown;
        }
    }

    /// <summary>
    /// Reads the appSettings section of the program's configuration file.
    /// </summary>
    public class AppSettingsFromConfigurationManager
    {
        public string GetValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }

    public static class AppSettings
    {
        private static AppSettingsFromConfigurationManager _Provider;

        /// <summary>
        /// Asked once, on the first read, for the provider of the values.
        /// </summary>
        public static event Func<AppSettingsFromConfigurationManager> ProviderNeeded;

        public static string GetValue(string key, string defaultValue)
        {
            if (_Provider == null && ProviderNeeded != null) _Provider = ProviderNeeded();
            string value = _Provider == null ? null : _Provider.GetValue(key);
            return value ?? defaultValue;
        }
    }

    public static class StringHelper
    {
        public static int ToInt32(this string s, int fallback)
        {
            int value;
            return int.TryParse(s, out value) ? value : fallback;
        }

        public static int ToInt(this string s)
        {
            return ToInt32(s, 0);
        }
    }

    public static class FileLogger
    {
        /// <summary>
        /// Appends the exception with a time stamp to "&lt;app name&gt;.log" in the temp folder.
        /// </summary>
        public static void Log(Exception ex)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), AppHelper.GetAppName() + ".log"),
                DateTime.Now.ToString("s") + " " + ex + Environment.NewLine);
        }
    }
}
