namespace Adaptors
{
    internal static class BrowserSettings
    {
        /// <summary>
        /// The locale CefInitialize starts with.
        /// </summary>
        internal const string LocaleDefault = "en-GB";
    }
}
