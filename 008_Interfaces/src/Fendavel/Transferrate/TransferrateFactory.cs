using System;

namespace Fendavel.Transferrate
{
    public interface IConnectionIdentifier
    {
        /// <summary>
        /// A connection is identified by a RAS entry name, an adapter Guid or a combined key,
        /// depending on its kind.
        /// </summary>
        string GetRASEntryName();
        Guid GetAdapterGuid();
        string GetConnectionKey();
    }

    public enum WideAreaNetworkType
    {
        Undefined,
        HOTSPOT,
        DSL,
        ISDN_Analog,
        Mobile,
        Ethernet,
        GPRS_EGPRS,
        HSxPA,
        WLAN,
        W_CDMA,
    };

    public enum LocalAreaNetworkType
    {
        Undefined,
        LAN,
        WLAN,
        HOMEPLUG,
        SIT,
    }

    /// <summary>
    /// Verallgemeinerte Schnittstelle eine durchzuführenden Messung pro Interface
    /// im Rahmen eine Auswertung, 
    /// </summary>
    public interface IGetBandwidthStatistics : IDisposable
    {
        /// <summary>
        /// Cumulative counters: a rate comes from the difference of two readings divided by the
        /// time between them, for example 5000 bytes in 2 s gives 2500 B/s.
        /// </summary>
        long GetReceivedBytes();

        long GetSentBytes();
    }

    /// <summary>
    /// Schnittstellenbeschreibung einer gerade aktiven Netwerkanbindung
    /// Eine bereits verfügbare - bzw. bekannte - Verbindung sollte diese
    /// Schnittstelle nicht nutzen. Hier in der Form ein technsich vorhanden
    /// Netzwerkinterface. Eine RAS-Verbindung gilt ein ein Netzwerkinterface,
    /// da dies ja auch aktiv gewindelt wird.
    /// So lange ein Netzwerkinterface jedoch nicht aktiv in Betrieb ist, also
    /// mittels einer der folgenden Gruppen hier identifizierbar ist:
    /// 1) technisch vorhanden,
    /// 2) eine IP zugewiesen bekommen hat
    /// kann es nicht als Netzwerkinterface erkannt und genutzt werden 
    /// </summary>
    public interface IConnection : IDisposable
    {
        IGetBandwidthStatistics GetNetworkInterfaceStatistics();

        WideAreaNetworkType GetWideAreaConnectionType();

        LocalAreaNetworkType GetLocalAreaConnectionType();

        string GetConnectionKey();

        string GetWANIPAdress();

        string GetName();

        DateTime GetStartTime();

        /// <summary>
        /// Merges two connections by identity alone, regardless of their start time.
        /// </summary>
        bool MergeWithoutConsideringTime(IConnection con);

        /// <summary>
        /// Compares identity only, and does not merge the two connections.
        /// </summary>
        bool IsSameConnection(IConnection con);
    }
}
