using System;
using System.Net;
using System.Text;

namespace Fendavel.MSystemHlp.Web
{
    #region Nested type: InternetProxySettings

    public class InternetProxySettings
    {
        public string AutoconfigUrl;
        public AutoProxyFlags AutoDiscoveryFlags;
        public uint AutoconfigReloadDelayMins;
        public DateTime AutoconfigLastDetectTime;
        public string AutoconfigLastDetectUrl;
        public string ProxyServerHttpIpAddress;
        public string AutoconfigSecondaryUrl;

        public ProxyTypeFlags Flags;
        public bool UseSameServerForAllProtocols;

        public string ProxyServer;
        public string ProxyServerHttp;
        public string ProxyServerHttps;
        public string ProxyServerFtp;
        public string ProxyServerSocks;
        public string[] ProxyBypass;
        public bool UseLocalBypass;

        public Error LastError;

        public override string ToString()
        {
            var str = new StringBuilder();
            string bypassstr = "";
            if (ProxyBypass != null)
            {
                foreach (string s in ProxyBypass)
                {
                    bypassstr += s + ";";
                }
            }
            else
            {
                bypassstr = "null";
            }

            string flags = Flags.ToString();
            flags = flags.Replace("PROXY_TYPE_", "-");

            str.AppendFormat("Flags: {0} ", flags);

            if (UseSameServerForAllProtocols)
            {
                str.AppendFormat("ProxyForAll: {0} ", (ProxyServer));
            }
            else
            {
                str.AppendFormat(
                    "ProxyFtp: {0} " + "-Http: {1} " + "-Https: {2} " + "-Socks: {3} ", ProxyServerFtp,
                    ProxyServerHttp,
                    ProxyServerHttps, ProxyServerSocks);
            }
            return str.ToString();
        }

        // returns null if no proxy is configured
        public WebProxy GenerateWebProxy4(Uri Target)
        {
            WebProxy res = null;

            // Without the PROXY_TYPE_PROXY flag the method returns null, even if server strings
            // are filled in.
            if ((Flags & ProxyTypeFlags.PROXY_TYPE_PROXY) == ProxyTypeFlags.PROXY_TYPE_PROXY)
            {
                if (UseSameServerForAllProtocols)
                {
                    try
                    {
                        res = new WebProxy(ProxyServer, UseLocalBypass, ProxyBypass);
                    }
                    catch (ArgumentException)
                    {
                        LastError = Error.BYPASSLISTREMOVED;
                        ProxyBypass = null;
                        res = new WebProxy(ProxyServer, UseLocalBypass);
                    }
                }
                else if (Uri.UriSchemeHttps == Target.Scheme)
                {
                    try
                    {
                        res = new WebProxy(ProxyServerHttps, UseLocalBypass, ProxyBypass);
                    }
                    catch (ArgumentException)
                    {
                        LastError = Error.BYPASSLISTREMOVED;
                        ProxyBypass = null;
                        res = new WebProxy(ProxyServerHttps, UseLocalBypass);
                    }
                }
                else
                {
                    try
                    {
                        res = new WebProxy(ProxyServerHttp, UseLocalBypass, ProxyBypass);
                    }
                    catch (ArgumentException)
                    {
                        LastError = Error.BYPASSLISTREMOVED;
                        ProxyBypass = null;
                        res = new WebProxy(ProxyServerHttp, UseLocalBypass);
                    }
                }
            }

            return res;
        }

        public enum Error
        {
            NONE = 0,   // -> all members valid
            BYPASSLISTREMOVED = 1,  // -> bypass list removed -> ProxyBypass=null
        }
    }

    #endregion
}
