/*
 * Maps a RedirectWebUriType to the web address string to use for it.
 */
using Common;

namespace Interfaces
{
    public interface IRedirectWebUri
    {
        string GetUri(RedirectWebUriType typ);
    }
}
