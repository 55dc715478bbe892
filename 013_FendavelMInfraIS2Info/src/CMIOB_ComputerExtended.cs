/*
 * Holds extended details about one computer and merges a newer copy into a stored one. The details
 * are share names, firewall text, user, machine name, workgroup or domain, and local share and
 * mapped-drive lists. Each object is a data contract keyed by its Guid. Merge folds every field
 * into one integer change mask, using the CMIOB_BaseOb helpers, the two private list mergers and
 * the base-class overload, so a result of zero means nothing differed. Local_Share_List owns the
 * share array and reconciles it entry by entry: matching shares are merged in place, target shares
 * missing from the update are dropped, and shares new in the update are appended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Net.NetworkInformation;


using Fendavel.MSystemHlp.OS;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// DBEqual matches objects by Guid, while InitBase gives every new instance a fresh ID, so two
    /// instances built for the same computer have different IDs yet still count as equal for
    /// merging.
    /// </summary>
    [System.Serializable()]
    [DataContract()]
    public class CMIOB_ComputerExtended : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_ComputerExtended>
    {
        #region Member

        /// <summary>
        /// The key that DBEqual compares; it is only set by the Guid constructor or through this
        /// setter.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid Guid { get; set; }

        [DataMember(Order = 2)]
        public string[] Wind32_ShareList { get; set; }

        [DataMember(Order = 3)]
        public string Firewall { get; set; }

        [DataMember(Order = 4)]
        public string User { get; set; }

        [DataMember(Order = 5)]
        public string MachineName { get; set; }

        [DataMember(Order = 6)]
        public string WorkGroupOrDomain { get; set; }

        /// <summary>
        /// Both constructors create an empty list object here, so a new instance has a non-null
        /// list whose LocalShares array is still null.
        /// </summary>
        [DataMember(Order = 7)]
        public Local_Share_List LocShareList { get; set; }

        [DataMember(Order = 8)]
        public Local_Mapped_Drive_List LocDriveList { get; set; }

        #endregion


        #region base-funktionen (init, etc...)

        /// <summary>
        /// The lists are created and InitBase runs before Guid is assigned; InitBase never touches
        /// Guid, so the caller's value survives.
        /// </summary>
        public CMIOB_ComputerExtended(Guid Guid):base()
        {
            this.LocShareList = new Local_Share_List();
            this.LocDriveList = new Local_Mapped_Drive_List();
            this.InitBase();
            this.Guid = Guid;
        }

        public CMIOB_ComputerExtended()
            : base()
        {
            this.LocShareList = new Local_Share_List();
            this.LocDriveList = new Local_Mapped_Drive_List();
            this.InitBase();
        }


        /// <summary>
        /// Called by both constructors: it generates a new ID on every call, sets the type tag and
        /// description, and starts the object as NotInit and not signaled.
        /// </summary>
        private void InitBase()
        {
            this.ID = Guid.NewGuid();
            this.Typ = CMIOBObjectType.ComputerExtended;
            this.Description = "CMIOB_ComputerExtended";
            base.Visibility = MInfraIS2.Info.Visibility.NotInit;
            this.isSignaled = false;
        }


        /// <summary>
        /// CompareTo returns 0 only for identical Guids; a null source throws when its Guid is
        /// read.
        /// </summary>
        public bool DBEqual(CMIOB_ComputerExtended source)
        {
            return (0 == this.Guid.CompareTo(source.Guid));

        }




        #endregion

        

        #region IDBHelper


        /// <summary>
        /// Merge den Inhalt eines existierenden Objektes mit einem aktuellen:
        /// </summary>
        /// <param name="source">this == target (oder besser 'base'); source == update
        /// Summe alle Änderung
        /// 0x00000000          =>  Keine Daten verändert, es ist nichts zu tun
        /// 0x00000001          =>  Es wurden 'base'-Daten geändert; diese sind unabhängig von Online/Offline
        /// 0x10000000          =>  Es wurden 'independ' Daten geändert; diese sind unabhängig von Online/Offline
        /// 0x01000000          =>  Selection hat zugeschlagen;  
        /// 0x00100000          =>  Es wurden Disk-Caching Einstellung geändert
        /// 0x00010000          =>  NUR VisibilityState geändert
        /// 
        /// 0xF0 wird vom IPS nach Online übernommen: Spezielle Updates von 'independ' Daten aber auch NUR-Visibility
        /// AND-Maske: 0xFF00FF00
        /// </param>
        public int Merge(CMIOB_ComputerExtended source)
        {
            // Every merge helper below receives this mask by reference and may add bits, so later
            // steps never clear what earlier ones set.
            int changesBitMask = 0;

            // Base-Änderungen
            this.Wind32_ShareList = CMIOB_BaseOb.MergeStringArray(this.Wind32_ShareList, source.Wind32_ShareList, ref changesBitMask);

            this.Firewall = CMIOB_BaseOb.MergeStrings(this.Firewall, source.Firewall, ref changesBitMask);
            this.User = CMIOB_BaseOb.MergeStrings(this.User, source.User, ref changesBitMask);
            this.MachineName = CMIOB_BaseOb.MergeStrings(this.MachineName, source.MachineName, ref changesBitMask);
            this.WorkGroupOrDomain = CMIOB_BaseOb.MergeStrings(this.WorkGroupOrDomain, source.WorkGroupOrDomain, ref changesBitMask);

            // Each list merger sets bit 0x1, which the summary above counts as base data changed.
            this.LocShareList = MergeLocalShareList(this.LocShareList, source.LocShareList, ref changesBitMask);
            
            this.LocDriveList = MergeMappedDriveList(this.LocDriveList, source.LocDriveList, ref changesBitMask);

            // The base class overload merges visibility data into the same
            // mask.
            this.Merge(source, ref changesBitMask);

            // For example, if only Firewall and the share list differ, the result combines
            // whatever MergeStrings set for Firewall with the 0x1 from the share list.
            return changesBitMask;
        }


        public override void DBInit()
        {
            base.DBInit();
        }

        /// <summary>
        /// Handles four cases. With a null target and a non-null source, the target takes the
        /// source instance itself and sets bit 1. When both exist, merge_Share_Lists updates the
        /// target in place and sets bit 1 only if it reports a change. With a null source, the
        /// target becomes null and bit 1 is set. When both are null, nothing happens.
        /// </summary>
        private  Local_Share_List MergeLocalShareList(Local_Share_List target, Local_Share_List source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask |= 1;
                }
            }
            else if (source != null)
            {
                if (target.merge_Share_Lists(source))
                    ChangesBitMask |= 1;
            }
            else
            { // source == null
                target = null;
                ChangesBitMask |= 1;
            }
            return target;
        }

        /// <summary>
        /// Follows the same four cases as MergeLocalShareList, but delegates the both-present case
        /// to merge_Mapped_Drive_Lists.
        /// </summary>
        private Local_Mapped_Drive_List MergeMappedDriveList(Local_Mapped_Drive_List target, Local_Mapped_Drive_List source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask |= 1;
                }
            }
            else if (source != null)
            {
                if (target.merge_Mapped_Drive_Lists(source))
                    ChangesBitMask |= 1;
            }
            else
            { // source == null
                target = null;
                ChangesBitMask |= 1;
            }
            return target;
        }

        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
        }

        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReason(int changesBitMask, string strName)
        {
        }

        [Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
        }




        #endregion
        /// <summary>
        /// Produces "User [MachineName]"; a null field renders as empty text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} [{1}]", this.User, this.MachineName);
        }

        public override string ToExtString()
        {
            // Firewall text is cut to its first 12 characters. For example, "Windows Defender
            // Firewall" becomes "Windows Defe", and a null value prints "no firewall".
            return string.Format("{0} [{1}] <{2}> '{3}'", this.User, this.MachineName, this.WorkGroupOrDomain,
                this.Firewall != null ? (this.Firewall.Length > 12 ? this.Firewall.Substring(0, 12) :  this.Firewall.ToString()) : "no firewall");
        }
    }



    /// <summary>
    /// Wraps the share array so that a null array and a missing list can be told apart during a
    /// merge.
    /// </summary>
    [System.Serializable()]
    [DataContract()]
    public class Local_Share_List
    {
        [DataMember(Order = 1)]
        public Local_Share[] LocalShares { get; set; }

        public Local_Share_List()
        {
            LocalShares = null;
        }

        public override string ToString()
        {
            if(LocalShares != null)
                return  "#" + LocalShares.Length.ToString() + " ";

            return "#0 <null>";
        }

        /// <summary>
        /// Merges the source into this list in place and returns true if the array contents or any
        /// matched entry changed. Worked example: target {A, B} and source {B, C}. A has no match,
        /// so it goes on removeList. B is merged field by field. C is new, so it is appended. The
        /// result is {B, C} and the method returns true.
        /// </summary>
        public bool merge_Share_Lists(Local_Share_List source)
        {
            bool isChanged = false;
            bool isChangedEntry = false;

            if (this.LocalShares != null && source != null)
            {
                // A source list with a null array wipes out the target array.
                if (source.LocalShares == null)
                {
                    this.LocalShares = source.LocalShares;
                    isChanged = true;
                }
                else
                {
                    // Collects the names of target shares that have no DBEqual partner in the
                    // source; they are filtered out in the next pass.
                    System.Collections.Generic.List<string> removeList = new System.Collections.Generic.List<string>();
                    int changeMask = 0;
                    foreach (Local_Share l in this.LocalShares)
                    {
                        bool isJustEqual = false;
                        foreach (Local_Share r in source.LocalShares)
                        {
                            // Only the first source entry that matches is merged into the target
                            // entry l, which keeps its own object.
                            if (l.DBEqual(r))
                            {
                                changeMask = l.Merge(r);
                                if (changeMask != 0) isChangedEntry = true;
                                bool x = l.Local_Share_changed;
                                isJustEqual = true;
                                break;
                            }
                        }
                        if (!isJustEqual)
                            removeList.Add(l.Name);
                    }
                    // So far, only changes inside matched entries count; removals and additions
                    // set isChanged in the two passes below.
                    isChanged = isChangedEntry;
                    // Neue source LocalShares, gibt es im Target noch nicht;
                    System.Collections.Generic.List<Local_Share> listOfLocalShares = new System.Collections.Generic.List<Local_Share>();
                    bool isInList;
                    bool isNeedToSourceAdd;

                    // Rebuilds the array from the target shares whose Name is not on removeList,
                    // and any share it leaves out marks the list as changed.
                    foreach (Local_Share lo in this.LocalShares)
                    {
                        isInList = false;
                        foreach (string rem in removeList)
                        {
                            if (lo.Name.Equals(rem))
                            {
                                isInList = true;
                                isChanged = true;
                            }
                        }
                        if (!isInList)
                            listOfLocalShares.Add(lo);
                    }

                    // A source share is appended only when no share in the original target array
                    // has the same Name, so matched shares are never added twice.
                    foreach (Local_Share r in source.LocalShares)
                    {
                        isNeedToSourceAdd = true;
                        foreach (Local_Share lok in this.LocalShares)
                        {
                            if (r.Name.Equals(lok.Name))
                            {
                                isNeedToSourceAdd = false;
                                break;
                            }
                        }
                        if (isNeedToSourceAdd)
                        {
                            listOfLocalShares.Add(r);
                            isChanged = true;
                        }
                    }
                    // The new array replaces the old one only after both passes have read the
                    // original this.LocalShares.
                    this.LocalShares = listOfLocalShares.ToArray();
                }
            }
            else if (source == null)
            {
                if (this.LocalShares != null)
                {
                    this.LocalShares = null;
                    isChanged = true;
                }
            }
            else if (this.LocalShares == null && source.LocalShares != null)
            {
                this.LocalShares = source.LocalShares;
                isChanged = true;
            }

            return isChanged;
        }
    }
}
