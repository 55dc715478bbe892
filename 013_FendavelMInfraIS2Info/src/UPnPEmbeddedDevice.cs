/*
 * Describes one UPnP device: its type URI, names, manufacturer and model data, serial and product
 * codes, and icon, service and DLNA document lists. Merge brings in a newer description of the
 * same device. Scalar fields go through the CMIOB_BaseOb helpers, and each nested list goes
 * through a private wrapper that adopts, merges or leaves the stored list. DBEqual matches devices
 * by type URI, ignoring case, so that field is never overwritten by Merge.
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
	public class UPnPEmbeddedDevice : IDBHelper<UPnPEmbeddedDevice>
	{
        /// <summary>
        /// The match key that DBEqual uses; Merge does not change it.
        /// </summary>
        [DataMember(Order = 1)]
        public string DeviceTypeURI { get; set; }

        [DataMember(Order = 2)]
        public string FriendlyName { get; set; }

        [DataMember(Order = 3)]
        public bool IsRootDevice { get; set; }

        [DataMember(Order = 4)]
        public bool HasChildren { get; set; }

        [DataMember(Order = 5)]
        public string RootFriendlyName { get; set; }

        [DataMember(Order = 6)]
        public string ParentFriendlyName { get; set; }

        [DataMember(Order = 7)]
        public string ManufacturerName { get; set; }

        [DataMember(Order = 8)]
        public string ManufacturerURL { get; set; }

        [DataMember(Order = 9)]
        public string ModelName { get; set; }

        [DataMember(Order = 10)]
        public string ModelNumber { get; set; }

        [DataMember(Order = 11)]
        public string ModelURL { get; set; }

        [DataMember(Order = 12)]
        public string PresentationURL { get; set; }

        [DataMember(Order = 13)]
        public string SerialNumber { get; set; }

        [DataMember(Order = 14)]
        public string ProductCode { get; set; }

        [DataMember(Order = 15)]
        public string DeviceDescr { get; set; }

        [DataMember(Order = 16)]
        public UPnPIconList IconList { get; set; }

        [DataMember(Order = 17)]
        public UPnPServiceList Services { get; set; }

        /// <summary>
        /// It merges through DLNADeviceDocList.Merge, which keeps only documents whose DevClass
        /// appears in the update and appends new ones.
        /// </summary>
        [DataMember(Order = 18)]
        public DLNADeviceDocList DLNADeviceDocs { get; set; }

        [DataMember(Order = 19)]
        public string[] DLNACapabilities { get; set; }

        /// <summary>
        /// This is an alias for DeviceDescr with no DataMember attribute, so the value is
        /// serialized once, under DeviceDescr.
        /// </summary>
        public string ModelDescription { get{ return this.DeviceDescr; } set { this.DeviceDescr = value; } }
        
        public UPnPEmbeddedDevice()
		{ }

        /// <summary>
        /// The output spans three lines. Services and DLNA documents print their own summaries,
        /// while DLNA capabilities print only their count, for example "#3".
        /// </summary>
        public override string ToString()
		{
            StringBuilder s = new StringBuilder();
            s.Append("Type: " + this.DeviceTypeURI);
            s.Append(System.Environment.NewLine);
            s.Append(" Name: " + this.FriendlyName);
            s.Append(" Root: " + this.IsRootDevice.ToString());
            s.Append(" Children: " + this.HasChildren.ToString());
            s.Append(" RootName: " + this.RootFriendlyName);
            s.Append(" Parent: " + this.ParentFriendlyName);
            s.Append(" Manufacturer: " + this.ManufacturerName);
            s.Append(" ManufacturerURL: " + this.ManufacturerURL);
            s.Append(System.Environment.NewLine);
            s.Append(" Model: " + this.ModelName);
            s.Append(" ModelNumber: " + this.ModelNumber);
            s.Append(" ModelURL: " + this.ModelURL);
            s.Append(" PresentationURL: " + this.PresentationURL);
            s.Append(" SerialNumber: " + this.SerialNumber);
            s.Append(" Code: " + this.ProductCode);
            s.Append(" Descr: " + this.DeviceDescr);
            s.Append(" Services: " + (this.Services != null ? this.Services.ToString() : "<null>"));
            s.Append(" DLNADevDoc: " + (this.DLNADeviceDocs != null ? this.DLNADeviceDocs.ToString() : "<null>"));
            s.Append(" DLNACap: " + (this.DLNACapabilities != null ? "#" + this.DLNACapabilities.Length : "<null>"));
            return s.ToString();
		}

        /// <summary>
        /// Both URIs null counts as equal, exactly one null counts as unequal, and otherwise the
        /// URIs are compared ordinally, ignoring case; source must not be null.
        /// </summary>
        public bool DBEqual(UPnPEmbeddedDevice source)
        {
            if (this.DeviceTypeURI == null && source.DeviceTypeURI == null)
                return true;
            if (this.DeviceTypeURI != null && source.DeviceTypeURI == null)
                return false;
            if (this.DeviceTypeURI == null && source.DeviceTypeURI != null)
                return false;

            return this.DeviceTypeURI.Equals(source.DeviceTypeURI, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Merge den Inhalt eines existierenden Objektes mit einem aktuellen:
        /// </summary>
        /// <param name="source">this == target (oder besser 'base'); source == update
        /// </param>
        public int Merge(UPnPEmbeddedDevice source)
        {
            // The local mask collects changes from every field; DeviceTypeURI is skipped because
            // it is the match key.
            int changesBitMask = 0;

            this.FriendlyName = CMIOB_BaseOb.MergeStrings(this.FriendlyName, source.FriendlyName, ref changesBitMask);
            this.IsRootDevice = CMIOB_BaseOb.Merge4ToString<bool>(this.IsRootDevice, source.IsRootDevice, ref changesBitMask);
            this.HasChildren = CMIOB_BaseOb.Merge4ToString<bool>(this.HasChildren, source.HasChildren, ref changesBitMask);
            this.RootFriendlyName = CMIOB_BaseOb.MergeStrings(this.RootFriendlyName, source.RootFriendlyName, ref changesBitMask);
            this.ParentFriendlyName = CMIOB_BaseOb.MergeStrings(this.ParentFriendlyName, source.ParentFriendlyName, ref changesBitMask);
            this.ManufacturerName = CMIOB_BaseOb.MergeStrings(this.ManufacturerName, source.ManufacturerName, ref changesBitMask);
            this.ManufacturerURL = CMIOB_BaseOb.MergeStrings(this.ManufacturerURL, source.ManufacturerURL, ref changesBitMask);
            this.ModelName = CMIOB_BaseOb.MergeStrings(this.ModelName, source.ModelName, ref changesBitMask);
            this.ModelNumber = CMIOB_BaseOb.MergeStrings(this.ModelNumber, source.ModelNumber, ref changesBitMask);
            this.ModelURL = CMIOB_BaseOb.MergeStrings(this.ModelURL, source.ModelURL, ref changesBitMask);
            this.PresentationURL = CMIOB_BaseOb.MergeStrings(this.PresentationURL, source.PresentationURL, ref changesBitMask);
            this.SerialNumber = CMIOB_BaseOb.MergeStrings(this.SerialNumber, source.SerialNumber, ref changesBitMask);
            this.ProductCode = CMIOB_BaseOb.MergeStrings(this.ProductCode, source.ProductCode, ref changesBitMask);
            this.DeviceDescr = CMIOB_BaseOb.MergeStrings(this.DeviceDescr, source.DeviceDescr, ref changesBitMask);

            // Each list wrapper adds 1 to the mask when its list changes, so if both icons and
            // services change, the mask rises by 2 beyond what the scalar helpers set.
            this.IconList = MergeIconList(this.IconList, source.IconList, ref changesBitMask);
            this.Services = MergeServiceList(this.Services, source.Services, ref changesBitMask);
            this.DLNADeviceDocs = MergeDLNADevDocList(this.DLNADeviceDocs, source.DLNADeviceDocs, ref changesBitMask);
            this.DLNACapabilities = CMIOB_BaseOb.MergeStringArray(this.DLNACapabilities, source.DLNACapabilities, ref changesBitMask);

            return changesBitMask;
        }

        /// <summary>
        /// A null target adopts a non-null source instance and adds 1. Otherwise target.Merge runs
        /// even for a null source, which clears the target's inner array but keeps the list object.
        /// Merge returns true in that case, so 1 is added.
        /// </summary>
        private UPnPServiceList MergeServiceList(UPnPServiceList target, UPnPServiceList source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask += 1;
                }
            }
            else
                if (target.Merge(source))
                    ChangesBitMask += 1;

            return target;
        }

        /// <summary>
        /// Follows the same rules as MergeServiceList, with UPnPIconList.Merge deciding whether 1
        /// is added.
        /// </summary>
        private  UPnPIconList MergeIconList(UPnPIconList target, UPnPIconList source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask += 1;
                }
            }
            else
                if (target.Merge(source))
                    ChangesBitMask += 1;

            return target;
        }

        /// <summary>
        /// Follows the same rules as MergeServiceList, with DLNADeviceDocList.Merge deciding
        /// whether 1 is added.
        /// </summary>
        private DLNADeviceDocList MergeDLNADevDocList(DLNADeviceDocList target, DLNADeviceDocList source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask += 1;
                }
            }
            else
                if (target.Merge(source))
                    ChangesBitMask += 1;
            
            return target;
        }

    }
}
