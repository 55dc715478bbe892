/*
 * Holds an array of UPnP services and merges an updated array into it, matching services by Id
 * through UPnPService.DBEqual. Matching services are merged in place, services found only in the
 * update are appended, and unmatched target services are left out of the rebuilt array. ToString
 * lists the count and each service's Id.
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
    public class UPnPServiceList
    {
        [DataMember(Order = 1)]
        public UPnPService[] Services { get; set; }


        public UPnPServiceList()
        {
            Services = null;
        }

        /// <summary>
        /// For example, two services print as "#2, id1, &lt;null&gt;" when the second slot is null.
        /// </summary>
        public override string ToString()
        {
            if(Services != null)
            {
                StringBuilder b = new StringBuilder();
                b.Append("#" + this.Services.Length.ToString());
                foreach(UPnPService s in Services)
                {
                    if (s != null)
                        b.Append(", " + s.Id);
                    else
                        b.Append(", <null>");
                }
                return b.ToString();
            }
            return "#0 <null>";
        }


        /// <summary>
        /// Returns true when the array was replaced or extended, or when a matched service changed.
        /// A null source, or a source whose array is null, clears a non-null target array, and a
        /// null target array takes the source array reference as it is.
        /// </summary>
        public bool Merge(UPnPServiceList source)
        {
            bool isChanged = false;

            if (source != null)
            {
                if(source.Services == null && this.Services != null)
                {
                    this.Services = source.Services;
                    isChanged = true;
                }
                else if (source.Services != null && this.Services == null)
                {
                    this.Services = source.Services;
                    isChanged = true;
                }
                else if(source.Services != null || this.Services != null)
                {
                    // Both arrays are non-null here, because the branches above handle the cases
                    // where only one of them is null.
                    List<UPnPService> newServices = new List<UPnPService>();
                    int changeMask = 0;
                    // For example, target {s1, s2} and source {s1', s3} becomes {s1 merged with
                    // s1', s3}. s2 drops out because nothing in the source matches it.
                    foreach (UPnPService l in this.Services)
                    {
                        foreach (UPnPService r in source.Services)
                        {
                            if (l.DBEqual(r))
                            {
                                changeMask = l.Merge(r);
                                if (changeMask != 0) isChanged = true;
                                newServices.Add(l);
                                break;
                            }
                        }
                    }

                    // Neue source-Einträge, gibt es im Target noch nicht;

                    foreach (UPnPService r in source.Services)
                    {
                            // A source service is appended when no service in the original array
                            // matches it; dropping an unmatched target service does not set
                            // isChanged.
                            bool already_added = false;
                            foreach (UPnPService lok in this.Services)
                            {
                                if (r.DBEqual(lok))
                                {
                                    already_added = true;
                                    break;
                                }
                            }
                            if (!already_added)
                            {
                                newServices.Add(r);
                                isChanged = true;
                            }
                    }
                    // This replaces the array only after both loops have read the original
                    // Services.
                    this.Services = newServices.ToArray();
                }
            }
            else
                if (this.Services != null)
            {
                // Reached only when source is null; a non-null array is cleared and reported as a
                // change.
                this.Services = null;
                isChanged = true;
            }
            return isChanged;

        }

    }
}
