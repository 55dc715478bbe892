namespace Adaptors
{
    /// <summary>
    /// Header names and values the request handler sets.
    /// </summary>
    internal static class IdConstants
    {
        internal const string ConnectionHeader = "Connection";
        internal const string KeepAlive = "keep-alive";
        internal const string UserAgentHeader = "User-Agent";
        internal const string HtmlName = "html";
    }
}
