using System;
using System.Runtime.Serialization;

using System.Collections.Generic;

namespace Fendavel.MInfraIS2.Info
{
    [Serializable]
    [DataContract]
    public class UPnPEmbeddedDeviceList
    {
        [DataMember(Order=1)]
        public UPnPEmbeddedDevice[] Devices{ get; set; }

        public UPnPEmbeddedDeviceList()
        {
            Devices = null;
        }

        /// <summary>
        /// Dumping Services must be forseen separatly
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the device count is printed; services inside the devices are not dumped.
            if (null != Devices)
                return ("#" + Devices.Length.ToString() + " ");
            else
                return ("#0 <null>");
        }

        /// <summary>
        /// Merges sources nonzero entries into the targets zero entries
        /// !! Destroys old targets entries
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool Merge(UPnPEmbeddedDeviceList source)
        {
            // True whenever the device set or any matched device changed, so the caller can
            // refresh the owner's timestamp.
            bool lastModifiedFresh = false;

            if (source != null) // Yes, if could be easier in the "|| source.Devices == null" way, but hey.
            {
                // A source without devices clears a populated target.
                if ((source.Devices == null) && (Devices != null))
                {
                    Devices = source.Devices;
                    lastModifiedFresh = true; // Well, was null before
                }
                else
                    if (source.Devices != null && Devices == null)
                    {
                        Devices = source.Devices;
                        lastModifiedFresh = true; // Was null
                    }
                    else
                        if (source.Devices != null || Devices != null)
                        {
                            // Array of arrays is just not prepared for merge operations around O(1)
                            List<UPnPEmbeddedDevice> copy = new List<UPnPEmbeddedDevice>();
                            int changesBitMask = 0;

                            // Target devices with no DBEqual match in source are not copied, so
                            // they are dropped from the result.
                            foreach (UPnPEmbeddedDevice target in Devices)
                            {
                                foreach (UPnPEmbeddedDevice sor in source.Devices)
                                    if (target.DBEqual(sor))
                                    {
                                        // Merge device contents, but ignore creation dates
                                        changesBitMask = target.Merge(sor);
                                        if (changesBitMask != 0)
                                            lastModifiedFresh = true;
                                        copy.Add(target);
                                        break;
                                    }
                            }
                            if (copy.Count != Devices.Length) lastModifiedFresh = true;
                            // Remaining new entries of source. 
                            // Must be Overwritten becuase set cannot be sorted in DB.                                
                            bool inCopyToo;
                            // Source devices that have no match among the old targets are appended
                            // as new entries.
                            foreach (UPnPEmbeddedDevice sor in source.Devices)
                            {
                                inCopyToo = false;
                                foreach (UPnPEmbeddedDevice targ in Devices)
                                    if (sor.DBEqual(targ))
                                    {
                                        inCopyToo = true;
                                        break;
                                    }
                                if (!inCopyToo)
                                {
                                    copy.Add(sor);
                                    lastModifiedFresh = true; // Client adds new entry n/(n+1)
                                }
                            }
                            // The resulting order is matched targets in their old order, followed
                            // by new source devices in source order.
                            Devices = copy.ToArray();
                        }
            }
            else
            {
                // A null source list clears the devices and counts as a change.
                if (Devices != null)
                {
                    Devices = null;
                    lastModifiedFresh = true; // Well, was null before					
                }
            }
            return (lastModifiedFresh);
        }
    }
}
