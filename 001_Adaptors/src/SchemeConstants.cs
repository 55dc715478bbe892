namespace Adaptors
{
    /// <summary>
    /// The schemes the scheme handler tells apart. CefInitialize registers it for http and https;
    /// http requests are reported to the first browser's signal, which hands http and https on.
    /// </summary>
    internal static class SchemeConstants
    {
        internal const string CustomScheme = "http";
        internal const string OptDataScheme = "data";
    }
}
