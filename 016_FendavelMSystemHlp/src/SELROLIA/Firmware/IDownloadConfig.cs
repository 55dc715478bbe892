using Fendavel.MSystemHlp.Web;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    /// <summary>
    /// Settings for one firmware download; written from DownloadConfig, which implements it.
    /// </summary>
    public interface IDownloadConfig
    {
        string DestinationDirectory { get; }
        string DestinationFilename { get; }
        bool overwriteExistingFile { get; }
        InternetProxySettings ProxySettings { get; }
        bool DontUseProxy { get; }
    }
}
