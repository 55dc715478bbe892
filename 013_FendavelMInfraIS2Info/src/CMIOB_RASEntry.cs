/*
 * Holds one dial-up (RAS) phonebook entry as a data-contract record that the database identifies
 * by the Guid property, while ID is a separate new Guid created for each instance. Both
 * constructors run InitBase to set the base type tag, description, NotInit visibility and a
 * cleared signal flag; the Guid-taking constructor then sets only the lookup key. DBEqual matches
 * records by Guid alone. Merge folds an incoming record in field by field through base-class
 * helpers that build up a shared change bitmask, then finishes with a base merge step that
 * receives the same bitmask.
 */
using System;
using System.Runtime.Serialization;

using Fendavel.MSystemHlp.Ras;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// dwCallbackDelay.;Phone.;ModemHandle.;HIwnd_NTCS_ConnectProgressDlg.; StandaloneExe.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CMIOB_RASEntry : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_RASEntry>
    {
        #region DbTable
        /// <summary>
        /// This is the record key used by DBEqual, and it is distinct from the per-instance ID. The
        /// parameterless constructor does not assign it.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid Guid { get; set; } // Makes record unique in DB
        [DataMember(Order = 2)]
        public string EntryName { get; set; }
        [DataMember(Order = 3)]
        public bool bAllUsers { get; set; }
        [DataMember(Order = 4)]
        public string PhonebookPath { get; set; }
        [DataMember(Order = 5)]
        public RasEntryOptions dwfOptions { get; set; }
        [DataMember(Order = 6)]
        public uint dwCountryID { get; set; }
        [DataMember(Order = 7)]
        public uint dwCountryCode { get; set; }
        [DataMember(Order = 8)]
        public string szAreaCode { get; set; }
        [DataMember(Order = 9)]
        public string szLocalPhoneNumber { get; set; }
        [DataMember(Order = 10)]
        public uint dwFrameSize { get; set; }
        [DataMember(Order = 11)]
        public RasEntryProtocolOptions dwfNetProtocols { get; set; }
        [DataMember(Order = 12)]
        public RasEntryFramingOptions dwFramingProtocol { get; set; }
        [DataMember(Order = 13)]
        public string szDeviceType { get; set; }
        [DataMember(Order = 14)]
        public string szDeviceName { get; set; }
        [DataMember(Order = 15)]
        public RasEntryTypes dwType { get; set; }
        [DataMember(Order = 16)]
        public uint dwTcpWindowSize { get; set; }
        [DataMember(Order = 17)]
        public string User { get; set; }
        [DataMember(Order = 18)]
        public RasCustomDialOptions CustomDial { get; set; }
        // Only supported in RasDialExtensions
        [DataMember(Order = 19)]
        public RasModemType ModemType { get; set; }
        #endregion
        #region Construction

        /// <summary>
        /// For lookup only.
        /// </summary>
        /// <param name="guid"></param>
        public CMIOB_RASEntry(Guid guid)
        {
            // InitBase gives the instance its own new ID first. The lookup key Guid is then set
            // from the argument, so the two values are independent.
            InitBase();
            Guid = guid;
        }
        public CMIOB_RASEntry()
        {
            InitBase();
        }
        private void InitBase()
        {
            ID = Guid.NewGuid();
            Typ = CMIOBObjectType.RASEntry;
            Description = "CMIOB_RASEntry";
            Visibility = Visibility.NotInit;
            isSignaled = false;
        }
        #endregion
        #region Basic Ops
        /// <summary>
        /// human-readable minimal.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // When EntryName is null, the Guid key is printed instead of the name, followed by the
            // custom-dial flags.
            if (EntryName != null)
                return (EntryName + " " + CustomDial.ToString());
            else
                return (Guid.ToString() + " " + CustomDial.ToString());
        }
        /// <summary>
        /// Extended human-readable. 
        /// </summary>
        public override string ToExtString()
        {
            // String.Format renders a null EntryName as empty text, so the output then starts with
            // " [".
            return (String.Format("{0} [{1}, {2} {3}]",
                EntryName,
                dwType.ToString(),
                ModemType.ToString(),
                CustomDial.ToString()
                ));
        }
        public bool DBEqual(CMIOB_RASEntry source)
        {
            // Only the Guid keys are compared, and CompareTo returns 0 exactly when they are
            // equal. Names, phone numbers and device data play no part in matching.
            return (0 == Guid.CompareTo(source.Guid));
        }
        /// <summary>
        /// Merges source into this objekt. Different values will keep this objekt,
        /// if not empty or invalid.
        /// </summary>
        /// <param name="source"></param>
        /// <returns>Bit-mask of changes.</returns>
        public int Merge(CMIOB_RASEntry source)
        {
            // Each helper below receives the current value, the incoming value and this running
            // mask by reference. The value returned is whatever the helpers and the final base
            // step leave in the mask.
            int changesBitMask = 0;

            // Changed entires have to get an up-to-date lastmod timestamp
            EntryName = MergeStrings(EntryName, source.EntryName, ref changesBitMask);
            // Non-string fields (bool, uint and the RAS enums) go through the generic
            // Merge4ToString, and strings go through MergeStrings. Guid and ID are not merged, so
            // the record keeps its identity.
            bAllUsers = Merge4ToString<bool>(bAllUsers, source.bAllUsers, ref changesBitMask);
            PhonebookPath = MergeStrings(PhonebookPath, source.PhonebookPath, ref changesBitMask);
            dwfOptions = Merge4ToString<RasEntryOptions>(dwfOptions, source.dwfOptions, ref changesBitMask);
            dwCountryID = Merge4ToString<uint>(dwCountryID, source.dwCountryID, ref changesBitMask);
            dwCountryCode = Merge4ToString<uint>(dwCountryCode, source.dwCountryCode, ref changesBitMask);
            szAreaCode = MergeStrings(szAreaCode, source.szAreaCode, ref changesBitMask);
            szLocalPhoneNumber = MergeStrings(szLocalPhoneNumber, source.szLocalPhoneNumber, ref changesBitMask);
            dwFrameSize = Merge4ToString<uint>(dwFrameSize, source.dwFrameSize, ref changesBitMask);
            dwfNetProtocols = Merge4ToString<RasEntryProtocolOptions>(dwfNetProtocols, source.dwfNetProtocols, ref changesBitMask);
            dwFramingProtocol = Merge4ToString<RasEntryFramingOptions>(dwFramingProtocol, source.dwFramingProtocol, ref changesBitMask);
            szDeviceType = MergeStrings(szDeviceType, source.szDeviceType, ref changesBitMask);
            szDeviceName = MergeStrings(szDeviceName, source.szDeviceName, ref changesBitMask);
            dwType = Merge4ToString<RasEntryTypes>(dwType, source.dwType, ref changesBitMask);
            dwTcpWindowSize = Merge4ToString<uint>(dwTcpWindowSize, source.dwTcpWindowSize, ref changesBitMask);
            User = MergeStrings(User, source.User, ref changesBitMask);
            CustomDial = Merge4ToString<RasCustomDialOptions>(CustomDial, source.CustomDial, ref changesBitMask); 
            ModemType = Merge4ToString<RasModemType>(ModemType, source.ModemType, ref changesBitMask);

            // This runs after every field merge, so it receives the mask with all field results
            // already applied, together with the source's base-class state.
            MergeWithoutLastModifiedTrigger(source, ref changesBitMask);

            return (changesBitMask);
        }
        #endregion
        #region BIT MASK WROTE OVERHEAD
        /// <summary>
        /// No initialisation is added beyond what the base class does.
        /// </summary>
        public override void DBInit()
        {
            base.DBInit();
        }
        #region ShowMergeReason
        /// <summary>
        /// Because of the Conditional attribute, calls to these three empty methods are removed
        /// from builds that do not define SHOWMERGEREASON.
        /// </summary>
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
        }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void ShowMergeReason(int changesBitMask, string strName)
        {
        }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
        }
        #endregion
        #endregion  
    }
}
