/*
 * Holds the settings for a firmware download: target directory and file name, whether to overwrite
 * an existing file, proxy settings, and a flag to skip the proxy. The public constructor takes
 * every value. The private parameterless constructor fills in defaults. After construction only
 * DestinationDirectory can be changed from outside. The other values have protected setters, so
 * only subclasses can change them.
 */
using Fendavel.CommonUtils;
using Fendavel.MSystemHlp.Web;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class DownloadConfig : IDownloadConfig
    {
        public DownloadConfig(string destinationDirectory, string destinationFilename, bool overwriteExisting, InternetProxySettings proxy, bool dontUseProxy)
        {
            // Throws if the directory or file name is null or empty. The proxy arguments are not
            // checked, so a null proxy is accepted.
            ParameterTester.TestStringArgumentsOnNullOrEmpty(destinationDirectory, destinationFilename);
            _destinationDirectory = destinationDirectory;
            _destinationFilename = destinationFilename;
            _overwriteExistingFile = overwriteExisting;
            _proxySettings = proxy;
            _dontUseProxy = dontUseProxy;
        }

        /// <summary>
        /// Defaults are the current directory, "firmware.image", overwrite enabled, no proxy
        /// settings, and proxy use allowed.
        /// </summary>
        private DownloadConfig()
        {
            _destinationDirectory = @".\";
            _destinationFilename = "firmware.image";
            _overwriteExistingFile = true;
            _proxySettings = null;
            _dontUseProxy = false;
        }

        /// <summary>
        /// The public setter lets callers redirect the download after construction. No null or
        /// empty check is made here.
        /// </summary>
        public virtual string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set { _destinationDirectory = value; }
        }

        public virtual string DestinationFilename
        {
            get { return _destinationFilename; }
            protected set { _destinationFilename = value; }
        }

        public virtual bool overwriteExistingFile
        {
            get { return _overwriteExistingFile; }
            protected set { _overwriteExistingFile = value; }
        }

        public virtual InternetProxySettings ProxySettings
        {
            get { return _proxySettings; }
            protected set { _proxySettings = value; }
        }

        public virtual bool DontUseProxy
        {
            get { return _dontUseProxy; }
            protected set { _dontUseProxy = value; }
        }

        #region Instance Variables

        private string _destinationDirectory;
        private string _destinationFilename;
        private bool _overwriteExistingFile;
        private InternetProxySettings _proxySettings;
        private bool _dontUseProxy;

        #endregion Instance Variables
    }
}
