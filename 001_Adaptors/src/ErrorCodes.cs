using System;
using System.Globalization;
using System.Net;

namespace Adaptors
{
    /// <summary>
    /// The browser engine's network error numbers and the page shown for a failed load.
    /// </summary>
    internal static class ErrorCodes
    {
        internal enum ErrorCode
        {
            ERR_FAILED = -2,
            ERR_ABORTED = -3,
            ERR_TIMED_OUT = -7,
            ERR_CONNECTION_CLOSED = -100,
            ERR_CONNECTION_RESET = -101,
            ERR_CONNECTION_REFUSED = -102,
            ERR_NAME_NOT_RESOLVED = -105,
            ERR_INTERNET_DISCONNECTED = -106,
            ERR_ADDRESS_UNREACHABLE = -109,
            ERR_INVALID_URL = -300,
            ERR_UNKNOWN_URL_SCHEME = -302
        }

        /// <summary>
        /// Throws ArgumentException for a code not listed above or a locale that is no culture name.
        /// </summary>
        internal static string Render(ErrorCode code, string url, string locale)
        {
            if (Enum.IsDefined(typeof(ErrorCode), code) == false)
            {
                throw new ArgumentException(String.Format("Unknown error code {0}", (int)code), "code");
            }
            CultureInfo culture = CultureInfo.GetCultureInfo(locale);
            return String.Format("<html lang=\"{0}\"><head><title>{1}</title></head><body><h1>{1} ({2})</h1><p>{3}</p></body></html>",
                culture.Name, code, (int)code, WebUtility.HtmlEncode(url));
        }
    }
}
