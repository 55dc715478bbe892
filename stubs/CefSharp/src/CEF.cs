// Stand-in for the browser engine library CefSharp (assembly CefSharp): the process-wide engine
// state (initialisation, settings, registered scheme handlers). It starts no native engine.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public enum LogSeverity
    {
        Verbose,
        Info,
        Warning,
        Error,
        ErrorReport,
        Disable
    }

    public sealed class Settings
    {
        public bool AutoDetectProxySettings { get; set; }
        public string LocalesDirPath { get; set; }
        public string Locale { get; set; }
        public string ProductVersion { get; set; }
        public string CachePath { get; set; }
        public string LogFile { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public string UserAgent { get; set; }
    }

    public static class CEF
    {
        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, ISchemeHandlerFactory> s_schemes = new Dictionary<string, ISchemeHandlerFactory>();
        private static Settings s_settings;
        private static string s_cookiePath;

        public static bool IsInitialized
        {
            get { lock (s_lock) { return s_settings != null; } }
        }

        public static string ChromiumVersion
        {
            get { return typeof(CEF).Assembly.GetName().Version.ToString(); }
        }

        public static string CefVersion
        {
            get { return typeof(CEF).Assembly.GetName().Version.ToString(); }
        }

        public static string CefSharpVersion
        {
            get { return typeof(CEF).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Once per process; a second call returns false.
        /// </summary>
        public static bool Initialize(Settings settings)
        {
            lock (s_lock)
            {
                if (s_settings != null || settings == null) { return false; }
                s_settings = settings;
                return true;
            }
        }

        public static bool RegisterScheme(string schemeName, ISchemeHandlerFactory factory)
        {
            lock (s_lock)
            {
                if (s_settings == null) { return false; }
                s_schemes[schemeName.ToLowerInvariant()] = factory;
                return true;
            }
        }

        public static bool SetCookiePath(string path)
        {
            lock (s_lock)
            {
                if (s_settings == null) { return false; }
                s_cookiePath = path;
                return true;
            }
        }

        public static void Shutdown()
        {
            lock (s_lock)
            {
                s_schemes.Clear();
                s_settings = null;
                s_cookiePath = null;
            }
        }

        internal static Settings CurrentSettings
        {
            get { lock (s_lock) { return s_settings; } }
        }

        internal static ISchemeHandlerFactory GetSchemeHandlerFactory(string scheme)
        {
            lock (s_lock)
            {
                ISchemeHandlerFactory factory;
                s_schemes.TryGetValue(scheme.ToLowerInvariant(), out factory);
                return factory;
            }
        }
    }
}
