/*
 * Internal holder for a connection profile's settings, kept entirely as strings, including
 * flag-like values such as IsDefault and AutoConnectOnInternet, so nothing here parses or checks
 * them.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Fendavel.MSystemHlp.Mbn
{
    internal class ProfileData
    {
        public string Name;
        public string IsDefault;
        public string ProfileCreationType;
        public string SubscriberID;
        public string SimIccID;
        public string HomeProviderName;
        public string AutoConnectOnInternet;
        public string ConnectionMode;
        public string AccessString;
        public string UserName;
        public string Compression;
        public string AuthProtocol;
    }
}
