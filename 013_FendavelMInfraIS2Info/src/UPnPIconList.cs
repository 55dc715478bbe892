/*
 * Holds an array of UPnP icons and merges an updated array into it, matching icons by URL through
 * UPnPIcon.DBEqual. Matching icons are merged in place, icons only in the source are appended, and
 * target icons without a source match drop out of the rebuilt array. ToString reports only the
 * count.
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
    public class UPnPIconList
    {
        [DataMember(Order = 1)]
        public UPnPIcon[] Icons { get; set; }


        public UPnPIconList()
        {
            this.Icons = null;
        }

        /// <summary>
        /// Prints only the icon count, for example "#4", and "#0 &lt;null&gt;" when the array is
        /// null.
        /// </summary>
        public override string ToString()
        {
            if(this.Icons != null)
            {
                StringBuilder b = new StringBuilder();
                b.Append("#" + this.Icons.Length.ToString());
                return b.ToString();
            }
            return "#0 <null>";
        }


        /// <summary>
        /// Returns true when the array was replaced or extended, or when a matched icon changed. A
        /// null source, or a source with a null array, clears a non-null target array.
        /// </summary>
        public bool Merge(UPnPIconList source)
        {
            bool isChanged = false;
            if (source != null)
            {
             if(source.Icons == null && this.Icons != null)
                {
                    this.Icons = source.Icons;
                    isChanged = true;
                }
                else if (source.Icons != null && this.Icons == null)
                {
                    // The target array is null, so the source array reference is taken as it is.
                    this.Icons = source.Icons;
                    isChanged = true;
                }
                else if(source.Icons != null || this.Icons != null)
                {
                    // Both arrays are non-null here, because the branches above cover the cases
                    // where only one is null.
                    List<UPnPIcon> newIcons = new List<UPnPIcon>();
                    int changeMask = 0;
                    // Each target icon is kept only if a source icon has the same URL, and only
                    // its first such match is merged.
                    foreach (UPnPIcon l in Icons)
                    {
                        foreach (UPnPIcon r in source.Icons)
                        {
                            if (l.DBEqual(r))
                            {
                                changeMask = l.Merge(r);
                                if (changeMask != 0) isChanged = true;
                                newIcons.Add(l);
                                break;
                            }
                        }
                    }

                    // Neue source-Einträge, gibt es im Target noch nicht;

                    foreach (UPnPIcon r in source.Icons)
                    {
                        // A source icon is appended only when no icon in the original array
                        // matches it; dropping an unmatched target icon does not set isChanged.
                        bool already_added = false;
                        foreach (UPnPIcon lok in Icons)
                        {
                            if (r.DBEqual(lok))
                            {
                                already_added = true;
                                break;
                            }
                        }
                        if (!already_added)
                        {
                            newIcons.Add(r);
                            isChanged = true;
                        }
                    }
                        // This assignment happens only after both loops have read the original
                        // Icons array.
                        Icons = newIcons.ToArray();
                    }
                }
                else
                    if(this.Icons != null)
                    {
                        // Reached only when source is null; a non-null array is cleared and
                        // reported as a change.
                        this.Icons = null;
                        isChanged = true;
                    }
                return isChanged;

        }

    }
}
