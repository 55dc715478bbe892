/*
 * Records a device's firmware update state, its current and offered version, and when this was
 * last read, for embedding in an IPMac node. Merge folds a newer copy in field by field through
 * the shared CMIOB_BaseOb helpers. DBInit resets the fields after a load.
 */
using System;
using System.Runtime.Serialization;

namespace Fendavel.MInfraIS2.Info
{
    [Serializable]
    [DataContract]
    public class IPMacUpdateInfo
    {
        [DataMember(Order = 1)]
        public FWUpdateState FWUpdateState { get; set; }
        [DataMember(Order = 2)]
        public String FWUpdateDeviceActVersion { get; set; }
        [DataMember(Order = 3)]
        public String FWUpdateDeviceNewVersion { get; set; }
        [DataMember(Order = 4)]
        public DateTime LastRead { get; set; }

        public override string ToString()
        {
            return FWUpdateState.ToString() + " : " + FWUpdateDeviceActVersion + " -> " + FWUpdateDeviceNewVersion;
        }

        /// <summary>
        /// Counts into a local counter first and adds it to the caller's counter only when
        /// non-zero; the bool result is true exactly when at least one merge helper counted a
        /// change.
        /// </summary>
        public bool Merge(IPMacUpdateInfo source, ref int ChangesBitMask)
        {
            bool hasChanges = false;
            int mergeCount = 0;
            FWUpdateState = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(this.FWUpdateState, source.FWUpdateState, ref mergeCount);
            FWUpdateDeviceActVersion = CMIOB_BaseOb.MergeStrings(FWUpdateDeviceActVersion, source.FWUpdateDeviceActVersion, ref mergeCount);
            FWUpdateDeviceNewVersion = CMIOB_BaseOb.MergeStrings(FWUpdateDeviceNewVersion, source.FWUpdateDeviceNewVersion, ref mergeCount);
            LastRead = CMIOB_BaseOb.Merge4ToString(LastRead, source.LastRead, ref mergeCount);
            if (mergeCount > 0)
            {
                ChangesBitMask += mergeCount;
                hasChanges = true;
            }
            return hasChanges;
        }

        /// <summary>
        /// Overwrites all four fields with empty defaults regardless of stored values;
        /// CMIOB_IPMac.DBInit calls it on every load.
        /// </summary>
        public void DBInit()
        {
            FWUpdateState = Info.FWUpdateState.None;
            FWUpdateDeviceActVersion = String.Empty;
            FWUpdateDeviceNewVersion = String.Empty;
            LastRead = DateTime.MinValue;
        }

    }
}
