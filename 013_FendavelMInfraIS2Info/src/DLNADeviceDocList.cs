/*
 * Holds an array of DLNA device documents and merges an updated array into it, matching entries by
 * DevClass through DLNADeviceDoc.DBEqual. Matched entries are updated in place, entries found only
 * in the source are appended, and target entries with no source partner are left out of the
 * rebuilt array. ToString prints the count followed by each entry.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Fendavel.MInfraIS2.Info
{
    [System.Serializable()]
    [DataContract()]
    public class DLNADeviceDocList
    {
        [DataMember(Order = 1)]
        public DLNADeviceDoc[] DeviceDocs { get; set; }

        public DLNADeviceDocList()
        {
            DeviceDocs = null;
        }

        public override string ToString()
        {
            if(DeviceDocs != null)
            {
                StringBuilder b = new StringBuilder();
                // For example, two documents print as "#2, DMS<null> v1.5, <null>" when the second
                // slot is null.
                b.Append("#" + this.DeviceDocs.Length.ToString());
                foreach(DLNADeviceDoc doc in DeviceDocs)
                {
                    if (doc != null)
                        b.Append(", " + doc.ToString());
                    else
                        b.Append(", <null>");
                }
                return b.ToString();
            }
            return "#0 <null>";
        }


        /// <summary>
        /// Returns true when the array was replaced or extended, or when a matched entry changed. A
        /// null source, or a source whose array is null, clears a non-null target array. A target
        /// with a null array takes the source array reference as it is.
        /// </summary>
        public bool Merge(DLNADeviceDocList source)
        {
            bool isChanged = false;
            if (source != null)
            {
                if(source.DeviceDocs == null && this.DeviceDocs != null)
                {
                    this.DeviceDocs = source.DeviceDocs;
                    isChanged = true;
                }
                else if (source.DeviceDocs != null && this.DeviceDocs == null)
                {
                    this.DeviceDocs = source.DeviceDocs;
                    isChanged = true;
                }
                else if(source.DeviceDocs != null || this.DeviceDocs != null)
                {
                    // By this point both arrays are non-null, because the branches above handle
                    // the cases where only one of them is null.
                    List<DLNADeviceDoc> newDeviceDocs = new List<DLNADeviceDoc>();
                    int changeMask = 0;
                    // Each target entry is kept only if some source entry matches it, and only its
                    // first match is merged. For example, target {A, B} and source {A', C} gives
                    // {A merged with A', C}.
                    foreach (DLNADeviceDoc l in this.DeviceDocs)
                    {
                        foreach (DLNADeviceDoc r in source.DeviceDocs)
                        {
                            if (l.DBEqual(r))
                            {
                                changeMask = l.Merge(r);
                                if (changeMask != 0) isChanged = true;
                                newDeviceDocs.Add(l);
                                break;
                            }
                        }
                    }

                    // Neue source-Einträge, gibt es im Target noch nicht;

                    foreach (DLNADeviceDoc r in source.DeviceDocs)
                    {
                        // A source entry is appended when no entry in the original target matches
                        // it. Dropping an unmatched target entry does not by itself set isChanged.
                        bool already_added = false;
                        foreach (DLNADeviceDoc lok in this.DeviceDocs)
                        {
                            if (r.DBEqual(lok))
                            {
                                already_added = true;
                                break;
                            }
                        }
                        if (!already_added)
                        {
                            newDeviceDocs.Add(r);
                            isChanged = true;
                        }
                    }
                    // The rebuilt array replaces the old one only after both loops have read the
                    // original target.
                    this.DeviceDocs = newDeviceDocs.ToArray();
                }
            }
            else
                if(this.DeviceDocs != null)
                {
                    // Here source is null, so a non-null array is cleared and reported as a
                    // change.
                    this.DeviceDocs = null;
                    isChanged = true;
                }
            return isChanged;
        }
    }
}
