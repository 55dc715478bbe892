/*
 * Holds serializable records of shared folders, mapped network drives and per-user media-center
 * quotas, and reconciles a stored copy with a freshly collected one. Each record type has an
 * identity test (DBEqual) that pairs the old and new entry and a Merge that copies differing
 * fields into the existing object, counts them and raises a changed flag. The two list wrappers
 * drive this per item: merge_Mapped_Drive_Lists pairs drives by DeviceID, merges matches in place,
 * drops drives missing from the source and appends new ones. merge_ConnectionData_List does the
 * same for plain name arrays. A null array in these wrappers means no data, and the merge methods
 * return true when anything changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Management;
using System.IO;

using System.Net.Mail;
using System.Net.Mime;
using System.ServiceModel;


using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// Share record carried through the data contract; the DataMember Order values fix the member
    /// order of the serialized form, so renumbering or reordering them changes the contract seen by
    /// the other side.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Local_Share : MInfraIS2.Info.IDBHelper<Local_Share>
        //------------------------------------------------------------------    
        {
            [DataMember(Order = 1)]
            public string Name { get; set; }
            [DataMember(Order = 2)]
            public string Path { get; set; }
            [DataMember(Order = 3)]
            public AccessControlEntryPermissions Access { get; set; }
            [DataMember(Order = 4)]
            public string MaximumAllowed { get; set; }
            [DataMember(Order = 5)]
            public bool AllowMaximum { get; set; }
            [DataMember(Order = 6)]
            public string Description { get; set; }
            [DataMember(Order = 7)]
            public DateTime InstallDate { get; set; }
            [DataMember(Order = 8)]
            public string Status { get; set; }
            [DataMember(Order = 9)]
            public ShareType Type { get; set; }
            [DataMember(Order = 10)]
            public bool Path_accessible { get; set; }
            /// <summary>
            /// Space and size are held twice: as display strings defaulting to "0 B" and as byte
            /// counts in iFreeSpace and iSize; Merge compares and copies both forms separately.
            /// </summary>
            [DataMember(Order = 11)]
            public string FreeSpace { get; set; }
            [DataMember(Order = 12)]
            public string Size { get; set; }
            [DataMember(Order = 13)]
            public string CurrentConnectedUser { get; set; }
            /// <summary>
            /// Set to true by Merge when any field changed; nothing in this class clears it again.
            /// </summary>
            [DataMember(Order = 14)]
            public bool Local_Share_changed { get; set; }

            [DataMember(Order = 15)]
            public UInt64 iFreeSpace { get; set; }
            [DataMember(Order = 16)]
            public UInt64 iSize { get; set; }
            /// <summary>
            /// Both connection lists start as empty wrappers whose inner array is null; Merge below
            /// neither compares nor copies them.
            /// </summary>
            [DataMember(Order = 17)]
            public ConnectionData_List ConCompList { get; set; }
            [DataMember(Order = 18)]
            public ConnectionData_List ConUserList { get; set; }

            /// <summary>
            /// String fields start as empty strings rather than null because Merge calls Equals on
            /// this object's strings and ToString calls ToString on most of them.
            /// </summary>
            public Local_Share()
            {
                MaximumAllowed = string.Empty;
                Description = string.Empty;
                Name = string.Empty;
                Path = string.Empty;
                Status = string.Empty;
                FreeSpace = "0 B";
                Size = "0 B";
                CurrentConnectedUser = "0";
                ConCompList = new ConnectionData_List();
                ConUserList = new ConnectionData_List();
            }           // init

            /// <summary>
            /// Only MaximumAllowed is null-checked; Name, Path, Description, Status, FreeSpace,
            /// Size and CurrentConnectedUser must be non-null or this throws. The access value goes
            /// on its own first line and the rest follow on one line.
            /// </summary>
            public override string ToString()
            {
                StringBuilder Ret = new StringBuilder();

                Ret.Append("Ac: " + Access.ToString());
                Ret.Append(Environment.NewLine);
                Ret.Append(" Name: " + Name.ToString());
                Ret.Append(" Path: " + Path.ToString());
                Ret.Append(" : " + Description.ToString());
                Ret.Append(" instDt: " + InstallDate.ToString());
                Ret.Append(" St: " + Status.ToString());
                Ret.Append(" Tp: " + Type.ToString());
                Ret.Append(" acc: " + Path_accessible.ToString());
                Ret.Append(" free: " + FreeSpace.ToString());
                Ret.Append(" size: " + Size.ToString());
                Ret.Append(" curUser: " + CurrentConnectedUser.ToString());
                Ret.Append(" cng: " + Local_Share_changed.ToString());
                Ret.Append(" alwmax: " + AllowMaximum.ToString());
                if (MaximumAllowed != null) 
                    Ret.Append(" max: " + MaximumAllowed.ToString());
                return Ret.ToString();
            }           // ToString       

                        // implemtation interface IDBMerge, IEquatable
            public bool DBEqual(Local_Share source)
            {
                // Share identity is the Name alone, compared case-sensitively and ordinally; two
                // null names count as equal, and source itself must not be null.
                if (Name == null && source.Name == null)
                    return true;
                if (Name != null && source.Name == null)
                    return false;
                if (Name == null && source.Name != null)
                    return false;
                return Name.Equals(source.Name);
            }           // Equals

            /// <summary>
            /// Copies each field of locShare that differs into this and counts one change per
            /// field. Example: if only FreeSpace and iFreeSpace differ, the result is 2 and
            /// Local_Share_changed becomes true. Fields compared with Equals need a non-null value
            /// on this side.
            /// </summary>
            public int Merge(Local_Share locShare)
            {
                int Changes = 0;
                if (this.Access != locShare.Access)
                { this.Access = locShare.Access; Changes++; }
                if (this.AllowMaximum != locShare.AllowMaximum)
                { this.AllowMaximum = locShare.AllowMaximum; Changes++; }
                if (!this.CurrentConnectedUser.Equals(locShare.CurrentConnectedUser))
                { this.CurrentConnectedUser = locShare.CurrentConnectedUser; Changes++; }
                if (!this.Description.Equals(locShare.Description))
                { this.Description = locShare.Description; Changes++; }
                if (!this.FreeSpace.Equals(locShare.FreeSpace))
                { this.FreeSpace = locShare.FreeSpace; Changes++; }
                if (!this.InstallDate.Equals(locShare.InstallDate))
                { this.InstallDate = locShare.InstallDate; Changes++; }
                // MaximumAllowed and Size use the string != operator, which compares by value and
                // accepts null on either side, unlike the Equals calls around them.
                if (this.MaximumAllowed != locShare.MaximumAllowed)
                { this.MaximumAllowed = locShare.MaximumAllowed; Changes++; }
                if (!this.Name.Equals(locShare.Name))
                { this.Name = locShare.Name; Changes++; }
                if (!this.Path.Equals(locShare.Path))
                { this.Path = locShare.Path; Changes++; }
                if (this.Path_accessible != locShare.Path_accessible)
                { this.Path_accessible = locShare.Path_accessible; Changes++; }
                if (this.Size != locShare.Size)
                { this.Size = locShare.Size; Changes++; }
                if (!this.Status.Equals(locShare.Status))
                { this.Status = locShare.Status; Changes++; }
                if (this.Type != locShare.Type)
                { this.Type = locShare.Type; Changes++; }

                if (this.iSize != locShare.iSize)
                { this.iSize = locShare.iSize; Changes++; }
                if (this.iFreeSpace != locShare.iFreeSpace)
                { this.iFreeSpace = locShare.iFreeSpace; Changes++; }

                // The flag is only ever raised here, so one changed merge keeps it true through
                // later merges that find no difference.
                if (Changes != 0)
                    this.Local_Share_changed = true;

                return Changes;
            }           // Merge



        }           // Local_Share

    // --------------------------------------------------
    [Serializable]
    [DataContract]
    public class ConnectionData_List
    {
        /// <summary>
        /// A null array stands for no connection data; ToString reports it as "#0 &lt;null&gt;",
        /// otherwise as "#" plus the element count.
        /// </summary>
        [DataMember(Order=1)]
        public string[] ConDataList { get; set; }

        public ConnectionData_List ()
        {
            ConDataList = null;
        }

        public override string ToString()
        {
            if (ConDataList != null)
                return "#" + ConDataList.Length.ToString() + " ";
            else 
                return "#0 <null>";
        }           // ToString

                    // returns true if changes are detected 
         //
        public bool merge_ConnectionData_List(ConnectionData_List source)
        {
            // Acts only when this list and source are both non-null; in every other case it
            // returns false and leaves this list as it was.
            bool Ret = false;                     // unchanged

            if (this.ConDataList != null && source != null)     // both are filled
                if (source.ConDataList == null)
                    {                       // if the source are empty take source
                       // A source whose array is null clears this list, which counts as a change.
                       this.ConDataList = source.ConDataList;
                       Ret = true;
                    }           // init test
                else
                    if (this.ConDataList == null)
                    {
                       this.ConDataList = source.ConDataList;
                       Ret = true;
                    }           // init test
            else
                    {                       // both are filled with user (User mappings)
                       // First pass keeps each name of this list that also occurs in source, in
                       // this list's order; every compared pair that does not match sets Ret.
                       List<string> MergedUsrList = new List<string>();
                        // delete all unused names from this
                       foreach (string s in this.ConDataList)
                       {
                            foreach(string ss in source.ConDataList)
                            {
                             if (s.Equals (ss))   // name found
                                { MergedUsrList.Add(s); }
                             else
                                { Ret = true; }
                            }           // seek in source
                       }           // loop this
                            // add new source names
                       Boolean Found;
                       // Second pass appends each source name not yet in the merged list. Example:
                       // this [a, b] and source [b, c] give [b] after the first pass and [b, c]
                       // after this one.
                       foreach (string ss in source.ConDataList)
                       {
                            Found = false;
                            foreach(string s in MergedUsrList)
                            {
                             Found = false;
                             if (ss.Equals(s))   // name found
                                { Found = true; break; }
                            }           // seek in merged list
                                // add it to list
                            if (!Found)
                               {    MergedUsrList.Add(ss); Ret = true;  }
                        } 
                            // copy to normlist
                       this.ConDataList = MergedUsrList.ToArray();  
                        }

            return Ret;
        }           // merge_ConnectionData_List



    }           // ConnectionData_List

    // --------------------------------------------------
    [Serializable]
    [DataContract]
    public class Local_Mapped_Drive_List
    {
        /// <summary>
        /// A null array stands for no mapped drives; merge_Mapped_Drive_Lists treats null on either
        /// side as its own case.
        /// </summary>
        [DataMember(Order = 1)]
        public Local_Mapped_Drive[] LocalDrives { get; set; }

        public Local_Mapped_Drive_List()
        {
            LocalDrives = null;
        }

        public override  string  ToString()
        {
            if (LocalDrives != null)
                return "#" + LocalDrives.Length.ToString() + " ";
            else 
                return "#0 <null>";
        }       // ToString

                // returns true if changes are detected
        public bool merge_Mapped_Drive_Lists(Local_Mapped_Drive_List source)
        {
            // Ret is the overall result; DriveChanged records whether any matched drive reported
            // changes from its own Merge.
            bool Ret = false;           // unchanged
            bool DriveChanged = false;   // unchanged

            // Both sides present: either clear this list or reconcile the two arrays drive by
            // drive; the else branch below handles a null source or a null array here.
            if (this.LocalDrives != null && source != null)       // both are filled
            {
                    // init rest
                if (source.LocalDrives == null)
                {
                    // A source whose array is null clears this list, which counts as a change.
                    this.LocalDrives = source.LocalDrives;
                    Ret = true;
                }           // end init
                else
                {
                        // both filled can be merge
                    List<string> MergeDrive = new List<string>();
                    Int32 Changes = 0;
                        // find equals
                    foreach (Local_Mapped_Drive source_item in LocalDrives)
                    {
                      bool Found = false;
                      foreach (Local_Mapped_Drive mrg_item in source.LocalDrives)
                      {
                        // Drives are paired by DBEqual, i.e. DeviceID; the drive in this list is
                        // updated in place from the source drive, so the existing object survives
                        // the merge.
                        if (source_item.DBEqual(mrg_item))  // merge it ?
                           {
                            Changes = source_item.Merge(mrg_item);
                            if (Changes != 0)
                                DriveChanged = true;
                            Found = true;
                            break;
                         }
                      }           // seek in source

                      if (!Found) 
                          MergeDrive.Add(source_item.DeviceID);
                    }           // loop in this 

                    // Ret starts from the per-drive changes; dropping or adding drives below sets
                    // it as well.
                    Ret = DriveChanged;
                        {
                            // new sources from merge 
                      List<Local_Mapped_Drive> new_merged_list = new List<Local_Mapped_Drive>();
                      // Keeps every drive of this list whose DeviceID is not on the drop list;
                      // each dropped drive marks the list as changed.
                      foreach (Local_Mapped_Drive src_item in this.LocalDrives)
                      {
                       bool del_item = false;
                       foreach (string del_item_devid in MergeDrive)
                       {
                        if (src_item.DeviceID.Equals(del_item_devid))
                        {
                            del_item = true;
                            Ret = true;         // it,s mutated
                        }           // remove drive found
                       }
                       if (!del_item)
                            new_merged_list.Add(src_item);
                      }           // old items

                      bool add_item;
                      // Appends source drives whose DeviceID is not in this.LocalDrives, which
                      // still holds the old array at this point; the source objects are added by
                      // reference.
                      foreach (Local_Mapped_Drive src_item in source.LocalDrives)
                       {
                        add_item = false;
                        foreach (Local_Mapped_Drive src_new_item in this.LocalDrives)
                        {
                            if (src_item.DeviceID.Equals(src_new_item.DeviceID))
                            {
                                 add_item = true;
                                break;              // found
                            }
                        }
                        if (!add_item)
                        {
                                   new_merged_list.Add(src_item);
                                   Ret = true;
                        }               // if 
                       }           // end source seek
                     // Example: this [X:, Y:] and source [Y:, Z:] give Y: merged in place, X:
                     // dropped and Z: appended, so the result is [Y:, Z:] and the method returns
                     // true.
                     this.LocalDrives = new_merged_list.ToArray();
                   }           // Loop MergeDrives
                }           // init end
            }               // both are filled
            else                        // one are empty one not
            {     
                // A null source clears a filled list; a null list here adopts the source array
                // itself, so both wrappers then share one array.
                if (source == null)       // source is empty
                {
                    if (this.LocalDrives != null)
                        {this.LocalDrives = null;  Ret = true; }
                }
                else if (this.LocalDrives == null && source.LocalDrives != null)        // the destination is empty
                    { this.LocalDrives = source.LocalDrives; Ret = true; }
            }           // end empty
     
            return Ret;
        }           // merge_Mapped_Drive_Lists

    }           // Local_Mapped_Drive_List

    // --------------------------------------------------
    [Serializable]
    [DataContract]
        public class Local_Mapped_Drive : MInfraIS2.Info.IDBHelper<Local_Mapped_Drive>
        {
            /// <summary>
            /// Drive identity is DeviceID, used by DBEqual and by the list merge.
            /// </summary>
            [DataMember(Order = 1)]
            public string DeviceID { get; set; }
            [DataMember(Order = 2)]
            public string Providername { get; set; }
            [DataMember(Order = 3)]
            public LogicalDiskInfo_DiskType DriveType { get; set; }
            [DataMember(Order = 4)]
            public string Description { get; set; }
            [DataMember(Order = 5)]
            public string FileSystem { get; set; }
            [DataMember(Order = 6)]
            public string VolumeSerialNumber { get; set; }
            [DataMember(Order = 7)]
            public string Name { get; set; }
            [DataMember(Order = 8)]
            public string Size { get; set; }
            [DataMember(Order = 9)]
            public string FreeSpace { get; set; }
            [DataMember(Order = 10)]
            public UInt64 FreeSpaceBytes { get; set; }
            [DataMember(Order = 11)]
            public UInt64 SizeBytes { get; set; }
            [DataMember(Order = 12)]
            public bool Mapped_Drives_changed { get; set; }
            [DataMember(Order = 13)]
            public string VolumeName { get; set; }

        /// <summary>
        /// DriveType defaults to Network_Drive; Name is left null and ToString does not print it.
        /// </summary>
        public Local_Mapped_Drive()
            {
                DeviceID = string.Empty;
                Description = string.Empty;
                DriveType = LogicalDiskInfo_DiskType.Network_Drive;
                Providername = string.Empty;
                FileSystem = string.Empty;
                VolumeSerialNumber = string.Empty;
                Size = "0 B";
                FreeSpace = "0 B";
                FreeSpaceBytes = 0;
                SizeBytes = 0;
                Mapped_Drives_changed = false;
            VolumeName = string.Empty;
        }           // init

            /// <summary>
            /// Builds a one-line summary after the DeviceID line; null string fields simply print
            /// as empty through concatenation.
            /// </summary>
            public override string ToString()
            {
                StringBuilder Ret = new StringBuilder();

                Ret.Append("DeviceID: " + DeviceID);
                Ret.Append(Environment.NewLine);
                Ret.Append(" sDescription: " + Description);
                Ret.Append(" Size: " + Size);
                Ret.Append(" FreeSpace: " + FreeSpace);
                Ret.Append(" DriveType: " + DriveType.ToString());
                Ret.Append(" Providername: " + Providername);
                Ret.Append(" VolumeName: " + VolumeName);
                Ret.Append(" VolumeSerialNumber: " + VolumeSerialNumber);
                return Ret.ToString();
            }           // ToString

                        // implemtation interface IDBMerge, IEquatable
            public bool DBEqual(Local_Mapped_Drive source)
            {
                // Same null rules as the share identity: two null DeviceIDs are equal and the
                // comparison is case-sensitive; source must not be null.
                if (DeviceID == null && source.DeviceID == null)
                    return true;
                if (DeviceID != null && source.DeviceID == null)
                    return false;
                if (DeviceID == null && source.DeviceID != null)
                    return false;
                return DeviceID.Equals(source.DeviceID);
            }           // Equals

                        // merge to object -> member copy 
            public Int32 Merge(Local_Mapped_Drive locLMapped_Drive)
            {
                // Copies each differing field from locLMapped_Drive and counts them; Size,
                // FreeSpace, Providername and VolumeSerialNumber are compared with Equals and must
                // be non-null on this side. Example: a drive whose free space fell changes
                // FreeSpace and FreeSpaceBytes, so the result is 2 and Mapped_Drives_changed
                // becomes true.
                Int32 Changes = 0;
                if (this.DeviceID != locLMapped_Drive.DeviceID)
                   { this.DeviceID = locLMapped_Drive.DeviceID; Changes++; }
                if (this.Description != locLMapped_Drive.Description)
                   { this.Description = locLMapped_Drive.Description; Changes++; }
                if (!this.Size.Equals( locLMapped_Drive.Size) )
                   { this.Size = locLMapped_Drive.Size; Changes++; }
                if (!this.DriveType.Equals(locLMapped_Drive.DriveType))
                   { this.DriveType = locLMapped_Drive.DriveType; Changes++; }
                if (!this.FreeSpace.Equals( locLMapped_Drive.FreeSpace) )
                    { this.FreeSpace = locLMapped_Drive.FreeSpace; Changes++; }
                if (!this.Providername.Equals(locLMapped_Drive.Providername))
                    { this.Providername = locLMapped_Drive.Providername; Changes++; }
                if (this.VolumeName != locLMapped_Drive.VolumeName)
                    { this.VolumeName = locLMapped_Drive.VolumeName; Changes++; }
                if (!this.VolumeSerialNumber.Equals ( locLMapped_Drive.VolumeSerialNumber) )
                    { this.VolumeSerialNumber = locLMapped_Drive.VolumeSerialNumber; Changes++; }
                if (!this.VolumeSerialNumber.Equals(locLMapped_Drive.VolumeSerialNumber))
                    { this.VolumeSerialNumber = locLMapped_Drive.VolumeSerialNumber; Changes++; }
                if (this.SizeBytes != locLMapped_Drive.SizeBytes)
                    { this.SizeBytes = locLMapped_Drive.SizeBytes; Changes++; }
                if (this.FreeSpaceBytes != locLMapped_Drive.FreeSpaceBytes)
                    { this.FreeSpaceBytes = locLMapped_Drive.FreeSpaceBytes; Changes++; }

                // As with shares, the changed flag is only raised here and never cleared by this
                // class.
                if (Changes != 0)
                    Mapped_Drives_changed = true;

                return Changes;
            }           // Merge

        }           // Local_Mapped_Drive



    //-----------------------------------------------------

        // it's a box for the medienspot quota overview
    [Serializable]
    [DataContract]
    public class CMIOB_MedienCenter : CMIOB_BaseOb, MInfraIS2.Info.IDBHelper<CMIOB_MedienCenter>
    {
        /// <summary>
        /// Quota record for one user, built on CMIOB_BaseOb; DBEqual and Merge pair and update
        /// entries by userName.
        /// </summary>
        [DataMember(Order = 1)]
        public string userName { get; set; }            // user name without domain
        [DataMember(Order = 2)]
        public UInt64 quotaAvailable { get; set; }      // space available to user
        [DataMember(Order = 3)]
        public UInt64 quotaUsed { get; set; }           // space used for the user
        [DataMember(Order = 4)]
        public string displayName { get; set; }
        [DataMember(Order = 5)]
        public bool isValid { get; set; }

        /// <summary>
        /// Sets the base identity fields first, then marks the record invalid until a merge or
        /// caller sets isValid.
        /// </summary>
        public CMIOB_MedienCenter(string username)
        {
            InitBase();

            isValid = false;
            userName = username;
        }       // init

        /// <summary>
        /// Leaves userName null; calling DBEqual on such an instance throws.
        /// </summary>
        public CMIOB_MedienCenter()
        {
            InitBase();
            isValid = false;
        }       // init

        /// <summary>
        /// Copies the quota fields from rhs, but InitBase gives the copy its own new ID instead of
        /// rhs's.
        /// </summary>
        public CMIOB_MedienCenter(CMIOB_MedienCenter rhs)
        {
            InitBase();

            userName = rhs.userName;
            quotaAvailable = rhs.quotaAvailable;
            quotaUsed = rhs.quotaUsed;
            displayName = rhs.displayName;
            isValid = rhs.isValid;
        }           // end init

        /// <summary>
        /// Each instance gets a fresh Guid as ID, and the type, description and signal state are
        /// fixed for every media-center record.
        /// </summary>
        private void InitBase()
        {
            ID = Guid.NewGuid();
            Typ = CMIOBObjectType.MedienCenter;
            Description = "CMIOB_MedienCenter";
            isSignaled = false;
        }       // init base

        public override string ToString()
        {
            if (userName != null)
                return userName;
            else
                return "";
        }           // ToString

        public override string ToExtString()
        {            
            // Formats the record as the user name followed by the display name in square brackets.
            return $"{userName} [{displayName}]";
        }           // ToString

                    // implemtation interface IDBMerge
        public Boolean DBEqual(CMIOB_MedienCenter source)
        {
            // Case-sensitive match on userName; this record's userName must be non-null.
            return userName.Equals(source.userName);
        }           // Equals

                    // merge to object -> member copy 
                    // the source is the equal object to the host (this)
        public Int32 Merge(CMIOB_MedienCenter source)
        {
            // One counter is passed by ref through each field helper and then to Merge(source, ref
            // Changes), so the returned number is the total gathered across all of them.
            Int32 Changes = 0;
            displayName = MergeStrings(displayName, source.displayName, ref Changes);
            quotaAvailable = Merge4ToString(quotaAvailable, source.quotaAvailable, ref Changes);
            quotaUsed = Merge4ToString(quotaUsed, source.quotaUsed, ref Changes);
            isValid = Merge4ToString(isValid, source.isValid, ref Changes);
            Merge(source, ref Changes);
            return Changes;
        }           // Merge

                    // ------------------------------------------
        public override void DBInit()
        {
            // Adds nothing of its own and only runs the base initialisation.
            base.DBInit();
        }           // DBInit            

                    // conditional compilation methods 
                    // DEBUG also defines trace --> [Conditional("DEBUG"), Conditional("TRACE")] 
        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
            Debug.Flush();
            Debug.WriteLine("----------------------------------- ");
        }           // init

        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReason(Int32 changesBitMask, String strName)
        {
            { Debug.Write(" merge src[" + "  ]  [" + strName + (" # " + changesBitMask.ToString()) + "]"); }
        }           // Show

        [Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
            Debug.Flush();
        }           // Save

    }           // CMIOB_MedienCenter


}           // namespace
