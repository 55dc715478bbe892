using System;
using System.Runtime.Serialization;


namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// Limited to RootDevices (US override with DeviceIdentifiers() -> rootDevice)
    /// All URLs are base
    /// </summary>
    [Serializable]
    [DataContract]
    public class CMIOB_UPnPDevice : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_UPnPDevice>
    {
        #region DbTable
        [DataMember(Order = 1)]
        public string UDN{ get; set; } // Makes record unique in DB
        [DataMember(Order=2)]
        public string IPAddress{ get; set; }
        [DataMember(Order=3)]
        public string DocumentURL{ get; set; }
        [DataMember(Order=4)]
        public UPnPEmbeddedDeviceList EmbeddedDevices{ get; set; }
        #endregion
        #region Construction

		public CMIOB_UPnPDevice (string udn){
            // The list exists before InitBase, so a new device never holds a null EmbeddedDevices
            // unless one is assigned later.
            EmbeddedDevices = new UPnPEmbeddedDeviceList();
            InitBase ();
			UDN = udn;
		}
		public CMIOB_UPnPDevice(){
            EmbeddedDevices = new UPnPEmbeddedDeviceList();
            InitBase();
		}
		private void InitBase(){
			ID = Guid.NewGuid ();
			Typ = CMIOBObjectType.UPnPDevice;
			Description = "CMIOB_UPnPDevice";
			// Visibility starts as NotInit for every new instance.
			Visibility = Visibility.NotInit; // Set this flag once and never touch it agin (we are far to lazy for compares [byte]1)
			isSignaled = false;
		}
		#endregion
		#region Basic Ops
		/// <summary>
		/// human-readable minimal.
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			return (UDN);
		}
		/// <summary>
		/// Extended human-readable. 
		/// </summary>
		public override string ToExtString ()
		{
            return (String.Format("{0} [{1}, {2}]", UDN, IPAddress, DocumentURL));
        }
		public bool DBEqual (CMIOB_UPnPDevice source)
		{
            // Identity is the UDN, compared with the culture-sensitive string CompareTo. Throws if
            // this UDN is null.
            return (0 == UDN.CompareTo(source.UDN));
		}
		/// <summary>
		/// Merges source into this objekt. Different values will keep this objekt,
		/// if not empty or invalid.
		/// </summary>
		/// <param name="source"></param>
		public int Merge(CMIOB_UPnPDevice source){
			int changesBitMask = 0;

			// Changed entires have to get an up-to-date lastmod timestamp
            IPAddress = MergeStrings(IPAddress, source.IPAddress, ref changesBitMask);
            DocumentURL = MergeStrings(DocumentURL, source.DocumentURL, ref changesBitMask);
            // The embedded list merge only adds to the mask, which keeps it nonzero whenever the
            // list changed.
            EmbeddedDevices = MergeEmbeddedDeviceList(EmbeddedDevices, source.EmbeddedDevices, ref changesBitMask);
            MergeWithoutLastModifiedTrigger(source, ref changesBitMask);
			
			return(changesBitMask);
		}
        private UPnPEmbeddedDeviceList MergeEmbeddedDeviceList(UPnPEmbeddedDeviceList target, UPnPEmbeddedDeviceList source, ref int ChangesBitMask)
        {
            // A missing target adopts the source list by reference. Both null leaves the mask
            // unchanged.
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask +=1;
                }
            }
            else
                if (target.Merge(source))
                    ChangesBitMask +=1;
            return (target);
        }
		#endregion
		#region BIT MASK WROTE OVERHEAD
		public override void DBInit ()
		{
			base.DBInit ();
		}
		#region ShowMergeReason
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
        }
		[System.Diagnostics.Conditional("SHOWMERGEREASON")]
		private void ShowMergeReason(int changesBitMask, string strName){
		}
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
        }
		#endregion
		#endregion
	}
}
