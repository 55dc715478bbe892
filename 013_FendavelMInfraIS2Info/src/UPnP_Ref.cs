/*
 * Refers to one UPnP device by its UDN and records its detected type, friendly name, visibility
 * and the adapter and gateway it was last seen through. DBEqual identifies two references by UDN,
 * and Merge copies in the remaining fields while counting changes.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace Fendavel.MInfraIS2.Info
{
    [Serializable()]
    [DataContract]
    public class UPnP_Ref
    {
        [DataMember(Order = 1)]
        public string UPnP_UDNRef { get; set; }
        [DataMember(Order = 2)]
        public UPnPDetectType Device { get; set; }
        [DataMember(Order = 3)]
        public string FriendlyName { get; set; }
        [DataMember(Order = 4)]
        public Visibility VisibilityOnUPnP { get; set; }
        [DataMember(Order = 5)]
        public DateTime LastSeenDateTime { get; set; }
        [DataMember(Order = 6)]
        public string GatewayMacAddressLastSeen_Ref { get; set; }
        [DataMember(Order = 7)]
        public string MacAddressAdapterLastSeen_Ref { get; set; }
        [DataMember(Order = 8)]
        public string IPAdapterLastSeen_Ref { get; set; }
        [DataMember(Order = 9)]
        public string SubnetAdapterLastSeen_Ref { get; set; }

        /// <summary>
        /// Sets only the UDN; the other fields keep their defaults until merged.
        /// </summary>
        public UPnP_Ref(string UPnP_UDN)
        {
            this.UPnP_UDNRef = UPnP_UDN;
        }
        public UPnP_Ref() { }


        /// <summary>
        /// Formats as "Device : FriendlyName &lt;UDN&gt; ", with a trailing space.
        /// </summary>
        public override string ToString()
        {   
            return String.Format ("{0} : {1} <{2}> ", this.Device.ToString(), this.FriendlyName, this.UPnP_UDNRef); 
        }


 
        /// <summary>
        /// UDNs are compared ordinally ignoring case. A null source never matches, two null UDNs
        /// match each other, and a null UDN never matches a non-null one.
        /// </summary>
        public bool DBEqual(UPnP_Ref source)
        {
            if(source==null)
            {
                return false;
            }
            if (this.UPnP_UDNRef == null && source.UPnP_UDNRef == null)
            {
                return true;
            }
            if (this.UPnP_UDNRef != null && source.UPnP_UDNRef == null)
            {
                return false;
            }
            if (this.UPnP_UDNRef == null && source.UPnP_UDNRef != null)
            {
                return false;
            }
            return this.UPnP_UDNRef.Equals(source.UPnP_UDNRef, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Merges every field except the UDN and returns the number of changes the helpers counted;
        /// a null source changes nothing and returns 0. No UDN check happens here, so the caller
        /// decides whether two references belong together.
        /// </summary>
        public int Merge(UPnP_Ref source)
        {   
            int changes = 0;

            if (source == null)
            {
                return 0;
            }

            Device = CMIOB_BaseOb.Merge4ToString<UPnPDetectType>(Device, source.Device, ref changes);
            FriendlyName = CMIOB_BaseOb.MergeStrings(FriendlyName, source.FriendlyName, ref changes);
            LastSeenDateTime = CMIOB_BaseOb.Merge4ToString<DateTime>(LastSeenDateTime, source.LastSeenDateTime, ref changes);
            VisibilityOnUPnP = CMIOB_BaseOb.Merge4ToString<Visibility>(VisibilityOnUPnP, source.VisibilityOnUPnP, ref changes);
            GatewayMacAddressLastSeen_Ref = CMIOB_BaseOb.MergeStrings(GatewayMacAddressLastSeen_Ref, source.GatewayMacAddressLastSeen_Ref, ref changes);
            MacAddressAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(MacAddressAdapterLastSeen_Ref, source.MacAddressAdapterLastSeen_Ref, ref changes);
            IPAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(IPAdapterLastSeen_Ref, source.IPAdapterLastSeen_Ref, ref changes);
            SubnetAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(SubnetAdapterLastSeen_Ref, source.SubnetAdapterLastSeen_Ref , ref changes);
              
            return changes;
        }
    }// class upnp_Ref
}
