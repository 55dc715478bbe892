/*
 * Describes one DLNA device document entry: its class, a capability string and a major/minor
 * version. It merges a newer copy into itself. DevClass serves as the match key, so Merge updates
 * only the other three fields and reports any change as a nonzero mask.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Fendavel.MInfraIS2.Info
{
	[System.Serializable()]
	[DataContract()]
	public class DLNADeviceDoc : IDBHelper<DLNADeviceDoc>
	{
	    [DataMember(Order = 1)]
        public string DevClass { get; set; }

        [DataMember(Order = 2)]
        public string DevCapability { get; set; }

        [DataMember(Order = 3)]
        public int MajorVersion { get; set; }

        [DataMember(Order = 4)]
        public int MinorVersion { get; set; }

        public DLNADeviceDoc()
        { }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            // There is no separator between DevClass and capability: class "DMS" with a null
            // capability and version 1.5 prints "DMS<null> v1.5".
            s.Append(DevClass);
            s.Append((DevCapability != null ? DevCapability : "<null>"));
            s.Append(" v" + this.MajorVersion + "." + this.MinorVersion);
            return s.ToString();
        }

        /// <summary>
        /// Two null classes count as equal, exactly one null counts as unequal, and otherwise the
        /// class names are compared ordinally, ignoring case; source must not be null.
        /// </summary>
        public bool DBEqual(DLNADeviceDoc source)
        {
            if (this.DevClass == null && source.DevClass == null)
                return true;
            if (this.DevClass != null && source.DevClass == null)
                return false;
            if (this.DevClass == null && source.DevClass != null)
                return false;

            return this.DevClass.Equals(source.DevClass, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Merge den Inhalt eines existierenden Objektes mit einem aktuellen:
        /// </summary>
        /// <param name="source">this == target (oder besser 'base'); source == update
        /// </param>
        public int Merge(DLNADeviceDoc source)
        {
            // DevClass is left out because DBEqual already matched on it; each remaining field can
            // add bits to the local mask.
            int changesBitMask = 0;
            this.DevCapability = CMIOB_BaseOb.MergeStrings(this.DevCapability, source.DevCapability, ref changesBitMask);
            this.MajorVersion = CMIOB_BaseOb.Merge4ToString<int>(this.MajorVersion, source.MajorVersion, ref changesBitMask);
            this.MinorVersion = CMIOB_BaseOb.Merge4ToString<int>(this.MinorVersion, source.MinorVersion, ref changesBitMask);
            return changesBitMask;
        }
    }
}
