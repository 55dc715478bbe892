namespace Adaptors
{
    internal static class MIMEHeaders
    {
        internal const string MIMEhtml = "text/html";
    }
}
