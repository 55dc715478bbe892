/*
 * Describes one UPnP service by its id, service type identifier, SCPD URL, control URL and event
 * subscription URL. Id is the match key for DBEqual, and Merge updates the other four strings from
 * a newer copy, returning a nonzero mask when any of them differ.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Runtime.Serialization;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MInfraIS2.Info
{
    [System.Serializable()]
    [DataContract()]
    public class UPnPService : IDBHelper<UPnPService>
	{
	    /// <summary>
	    /// The match key that DBEqual uses; Merge does not change it.
	    /// </summary>
	    [DataMember(Order = 1)]
        public string Id { get; set; }

        [DataMember(Order = 2)]
        public string ServiceTypeIdentifier { get; set; }

        [DataMember(Order = 3)]
        public string SCPDURL { get; set; }

        [DataMember(Order = 4)]
        public string ControlURL { get; set; }

        [DataMember(Order = 5)]
        public string EventSubURL { get; set; }

        public UPnPService()
        { }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("Id: " + this.Id);
            s.Append(" TypeId: " + this.ServiceTypeIdentifier);
            s.Append(" SCPDURL: " + this.SCPDURL);
            s.Append(" ControlURL: " + this.ControlURL);
            s.Append(" EventSubURL: " + this.EventSubURL);
            return s.ToString();
        }

        /// <summary>
        /// Both ids null counts as equal, exactly one null counts as unequal, and otherwise the ids
        /// are compared ordinally, ignoring case; source must not be null.
        /// </summary>
        public bool DBEqual(UPnPService source)
        {
            if (this.Id == null && source.Id == null)
                return true;
            if (this.Id != null && source.Id == null)
                return false;
            if (this.Id == null && source.Id != null)
                return false;

            return this.Id.Equals(source.Id, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Merge den Inhalt eines existierenden Objektes mit einem aktuellen:
        /// </summary>
        /// <param name="source">this == target (oder besser 'base'); source == update
        /// </param>
        public int Merge(UPnPService source)
        {
            // Only the four URL and type strings are merged; Id stays as it is, because it is the
            // key that paired these two objects.
            int changesBitMask = 0;

            this.ServiceTypeIdentifier = CMIOB_BaseOb.MergeStrings(this.ServiceTypeIdentifier, source.ServiceTypeIdentifier, ref changesBitMask);
            this.SCPDURL = CMIOB_BaseOb.MergeStrings(this.SCPDURL, source.SCPDURL, ref changesBitMask);
            this.ControlURL = CMIOB_BaseOb.MergeStrings(this.ControlURL, source.ControlURL, ref changesBitMask);
            this.EventSubURL = CMIOB_BaseOb.MergeStrings(this.EventSubURL, source.EventSubURL, ref changesBitMask);
            return changesBitMask;
        }


    }
}
