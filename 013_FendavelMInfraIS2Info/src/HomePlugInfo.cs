/*
 * Holds the HomePlug data read for one device (model, version, network identity and per-peer PHY
 * rates) as serializable data contracts, and merges a freshly read copy into a stored one.
 * HomePlugInfo.Merge drives the flow. It merges its own scalar fields through the shared
 * CMIOB_BaseOb helpers and hands each nested object to a null-aware helper, which adopts the
 * source, clears to null, or calls the nested type's own merge. One integer counter is passed by
 * ref through every merge step, so the caller gets the total number of changes across all levels.
 * HomePlugInfo also exposes product class, model and firmware strings through IFirmwareDescriptor.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;


using Fendavel.MSystemHlp.SELROLIA.Firmware;


namespace Fendavel.MInfraIS2.Info
{
    [Serializable]
    [DataContract]
    public class HomePlugInfo: IFirmwareDescriptor
    {
        [DataMember(Order = 1)]
        public string description { get; set; }
        [DataMember(Order = 2)]
        public HomePlugModel HomePlugModel { get; set; }
        [DataMember(Order = 3)]
        public PlcVersion PlcVersion { get; set; }
        [DataMember(Order = 4)]
        public PlcInfo PlcInfo { get; set; }
        [DataMember(Order = 5)]
        public PlcPhyRateList PlcPhyRates { get; set; }
        /// <summary>
        /// Merges source into this object in place and returns true when any change was counted.
        /// ChangesBitMask is a counter that gets added to, not a set of bit flags. Example: if the
        /// nested PlcInfo merge counts 2 changes and nothing else differs, ChangesBitMask grows by
        /// 2 and true is returned. source must not be null, since its fields are read directly.
        /// </summary>
        public bool Merge(HomePlugInfo source, ref int ChangesBitMask)
        {
            bool ret = false;
            // A local counter, so the return value reflects only this call even when the caller's
            // ChangesBitMask already holds earlier counts.
            int changes = 0;

            description = CMIOB_BaseOb.MergeStrings(this.description, source.description, ref changes);
            this.HomePlugModel = CMIOB_BaseOb.Merge4ToString<HomePlugModel>(this.HomePlugModel, source.HomePlugModel, ref changes);
            // The nested objects go through the private helpers below because either side may be
            // null. Each helper returns the object to keep, which may be the source instance
            // itself or null.
            this.PlcVersion = MergePlcVersion(this.PlcVersion, source.PlcVersion, ref changes);
            this.PlcInfo = MergePlcInfo(this.PlcInfo, source.PlcInfo, ref changes);
            PlcPhyRates = MergePhyRateList(PlcPhyRates, source.PlcPhyRates, ref changes);

            //Set Return Values
            if (changes > 0)
            {
                ChangesBitMask += changes;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Null-aware merge of a PlcVersion. A null target adopts a non-null source by reference
        /// and counts one change. A non-null target with a null source becomes null and counts one
        /// change. Two non-null values merge field by field and add that merge's own count. Two
        /// nulls leave the counter untouched.
        /// </summary>
        private PlcVersion MergePlcVersion(PlcVersion target, PlcVersion source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else
            {
                // A missing source clears the stored version rather than keeping the old one.
                if (source == null)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    // The target keeps its identity here; merge_PlcVersion adds its field changes
                    // directly to ChangesBitMask.
                    target.merge_PlcVersion(source, ref ChangesBitMask);
                }
            }

            return target;
        }
        /// <summary>
        /// Same three-way rule as MergePlcVersion, applied to PlcInfo: adopt, clear, or merge
        /// fields into the existing instance.
        /// </summary>
        private PlcInfo MergePlcInfo(PlcInfo target, PlcInfo source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else
            {
                if (source == null)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    target.merge_PlcInfo(source, ref ChangesBitMask);
                }
            }

            return target;
        }
        /// <summary>
        /// Same null handling as the other helpers, but PlcPhyRateList.Merge only reports whether
        /// anything changed. A merged list therefore adds at most one to the counter, however many
        /// rates changed.
        /// </summary>
        private PlcPhyRateList MergePhyRateList(PlcPhyRateList target, PlcPhyRateList source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else
            {
                if (source == null)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    if (target.Merge(source)) ChangesBitMask++;
                }
            }

            return target;
        }


        /// <summary>
        /// Fixed product class for every instance of this type.
        /// </summary>
        string IFirmwareDescriptor.ProductClass
        {
            get
            {
                return "HOMEPLUG";
            }
        }

        /// <summary>
        /// The model name comes from PlcInfo.mfg, or is "unknown" when PlcInfo is absent. A present
        /// PlcInfo with a null mfg yields null.
        /// </summary>
        string IFirmwareDescriptor.ModelName
        {
            get
            {
                if (PlcInfo == null)
                    return "unknown";
                else
                    return PlcInfo.mfg;
            }
        }

        /// <summary>
        /// Returns the firmware string from PlcVersion, or "unknown" when no version has been read.
        /// </summary>
        string IFirmwareDescriptor.FirmwareVersion
        {
            get
            {
                if (this.PlcVersion == null)
                    return "unknown";
                else
                    return this.PlcVersion.firmware;
            }
        }
 
        /// <summary>
        /// Returns true only when the passed user string equals one fixed literal exactly, using
        /// ordinal, case-sensitive comparison. Null or empty input gives false.
        /// </summary>
        public static bool IsBrirenixSpeedportDuo100(string pLCInfo_usr)
        {
            bool dtaghomeplugduo = false;
            if (!String.IsNullOrEmpty(pLCInfo_usr) && (pLCInfo_usr.Equals("LEA Speedport Powerline 100 Duo")))
            {
                dtaghomeplugduo = true;
            }
            return dtaghomeplugduo;
        }

    }

    /// <summary>
    /// Hardware and firmware version plus status of the adapter, with the time they were read.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PlcVersion
    {
        [DataMember(Order = 1)]
        public string hardware { get; set; }
        [DataMember(Order = 2)]
        public string firmware { get; set; }		//firmware version
        [DataMember(Order = 3)]
        public PlcStatus status { get; set; }		//status
        [DataMember(Order = 4)]
        public DateTime LastRead { get; set; }

        /// <summary>
        /// Formats as "hardware: firmware&lt;status&gt;". For example, hardware "A" and firmware
        /// "1.2" give "A: 1.2&lt;", then the status text, then "&gt;". A null hardware or firmware
        /// string appends nothing.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(this.hardware);
            sb.Append(": ");
            sb.Append(this.firmware);
            sb.Append("<");
            sb.Append(this.status.ToString());
            sb.Append(">");
            return sb.ToString();
        }
        /// <summary>
        /// Merges each field of source into this instance through the shared helpers, counting into
        /// a local total. When the total is positive it is added to ChangesBitMask and true is
        /// returned. source must not be null.
        /// </summary>
        public bool merge_PlcVersion(PlcVersion source, ref int ChangesBitMask)
        {
            bool ret = false;
            int changes = 0;

            hardware = CMIOB_BaseOb.MergeStrings(this.hardware, source.hardware, ref changes);
            firmware = CMIOB_BaseOb.MergeStrings(this.firmware, source.firmware, ref changes);
            status = CMIOB_BaseOb.Merge4ToString<PlcStatus>(this.status, source.status, ref changes);
            // LastRead is merged like the other fields, so the read time takes part in change
            // counting.
            LastRead = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastRead, source.LastRead, ref changes);

            //Set Return Values
            if (changes > 0)
            {
                ChangesBitMask += changes;
                ret = true;
            }

            return ret;
        }
    }
    /// <summary>
    /// Network identity strings read from the adapter, plus the read time.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PlcInfo
    {
        [DataMember(Order = 1)]
        public string pib_version { get; set; }   //Netzwerk Informationsblock Version
        [DataMember(Order = 2)]
        public string dak { get; set; }     // Device AVLN
        [DataMember(Order = 3)]
        public string mfg { get; set; } //Manufacturer
        [DataMember(Order = 4)]
        public string usr { get; set; } // User string
        [DataMember(Order = 5)]
        public string nmk { get; set; } // Network admin AVLN NMK
        [DataMember(Order = 6)]
        public string net { get; set; } // Logic network id
        [DataMember(Order = 7)]
        public string nid { get; set; } // Network identification NID (Logic network id extension) now it is 54bit
        [DataMember(Order = 8)]
        public string cco { get; set; } // Core AVLN CCO
        [DataMember(Order = 9)]
        public string mdu { get; set; } // Device AVLN is MDU
        [DataMember(Order = 10)]
        public DateTime LastRead { get; set; }

        /// <summary>
        /// Field-by-field merge with the same counting as merge_PlcVersion; all nine strings and
        /// LastRead feed one local counter.
        /// </summary>
        public bool merge_PlcInfo(PlcInfo source, ref int ChangesBitMask)
        {
            bool ret = false;
            int changes = 0;

            pib_version = CMIOB_BaseOb.MergeStrings(this.pib_version, source.pib_version, ref changes);
            dak = CMIOB_BaseOb.MergeStrings(this.dak, source.dak, ref changes);
            mfg = CMIOB_BaseOb.MergeStrings(this.mfg, source.mfg, ref changes);
            usr = CMIOB_BaseOb.MergeStrings(this.usr, source.usr, ref changes);
            nmk = CMIOB_BaseOb.MergeStrings(this.nmk, source.nmk, ref changes);
            net = CMIOB_BaseOb.MergeStrings(this.net, source.net, ref changes);
            nid = CMIOB_BaseOb.MergeStrings(this.nid, source.nid, ref changes);
            cco = CMIOB_BaseOb.MergeStrings(this.cco, source.cco, ref changes);
            mdu = CMIOB_BaseOb.MergeStrings(this.mdu, source.mdu, ref changes);
            LastRead = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastRead, source.LastRead, ref changes);

            //Set Return Values
            if (changes > 0)
            {
                ChangesBitMask += changes;
                ret = true;
            }

            return ret;
        }
    }
    
    /// <summary>
    /// Array of per-peer PHY rates plus the time the list was read.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PlcPhyRateList
    {
        [DataMember(Order = 1)]
        public PlcPhyRate[] PlcPhyRates { get; set; }
        [DataMember(Order = 2)]
        public DateTime LastRead { get; set; }

        public PlcPhyRateList()
        {
            {
                PlcPhyRates = null;
            }
        }

        /// <summary>
        /// Shows only the entry count, e.g. "#3 " for three rates, or "#0 &lt;null&gt;" when no
        /// array is set.
        /// </summary>
        public override string ToString()
        {
            if (this.PlcPhyRates != null)
            {
                return "#" + this.PlcPhyRates.Length.ToString() + " ";
            }
            else
            {
                return "#0 <null>";
            }
        }


        /// <summary>
        /// Merges source into this list and returns true if anything changed. A null source clears
        /// the array. A null source array replaces a non-null own array, and a non-null source
        /// array fills a null own one, both by reference. When both are non-null, entries are
        /// matched with DBEqual: matched own entries are merged and kept, unmatched own entries are
        /// dropped, and unmatched source entries are appended. Two null arrays change nothing, and
        /// LastRead is merged only in the both-non-null case.
        /// </summary>
        public bool Merge(PlcPhyRateList source)
        {
            bool ret = false;

            if (source != null)
            {
                //ob jeder Eintrag im source in der eigenen Liste vorhanden ist oder nicht.
                {
                    if ((source.PlcPhyRates == null) && (this.PlcPhyRates != null))
                    {
                        PlcPhyRates = source.PlcPhyRates;
                        ret = true;
                    }
                    else if ((source.PlcPhyRates != null) && (this.PlcPhyRates == null))
                    {
                        PlcPhyRates = source.PlcPhyRates;
                        ret = true;
                    }
                    else if ((source.PlcPhyRates != null) || (this.PlcPhyRates != null))
                    {
                        // Built from scratch, so the result holds matched own entries first, in
                        // their own order, followed by new source entries.
                        List<PlcPhyRate> newPhyRates = new List<PlcPhyRate>();
                        int changes = 0;

                        //Alle Datensätze erhalten
                        foreach (PlcPhyRate data1 in this.PlcPhyRates)
                        {
                            foreach (PlcPhyRate data2 in source.PlcPhyRates)
                            {
                                // Only the first matching source entry is used for each own entry.
                                // Two own entries with the same MAC can both match one source
                                // entry and both be kept.
                                if (data1.DBEqual(data2))//PlcMac stimmt mit neuen Daten überein
                                {
                                    changes = data1.Merge(data2);
                                    if (changes != 0) ret = true;
                                    newPhyRates.Add(data1);
                                    break; //found the match
                                }
                            }
                        }
                        // A shorter result means some own entries had no partner in source and
                        // were dropped, which counts as a change. Example: own MACs A,B and source
                        // A,C leave only A after this loop; 1 != 2, so ret is true, and the next
                        // loop appends C.
                        if (newPhyRates.Count != this.PlcPhyRates.Length) ret = true;
                        //now look for the records in source that have not been traversed yet
                        foreach (PlcPhyRate data2 in source.PlcPhyRates)
                        {
                            bool found = false;
                            // Searches the original own array, which stays unchanged until the
                            // assignment below.
                            foreach (PlcPhyRate data1 in this.PlcPhyRates)
                            {
                                if (data1.DBEqual(data2))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                newPhyRates.Add(data2);
                                ret = true;
                            }
                        }
                        // Replaces the array reference. Entries kept from this list are the same
                        // objects, updated in place.
                        this.PlcPhyRates = newPhyRates.ToArray();

                        //Timestamp
                        int changes2 = 0;
                        // changes2 is only a scratch counter: a timestamp change affects the
                        // return value but is not added anywhere.
                        LastRead = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastRead, source.LastRead, ref changes2);
                        if (changes2 > 0) ret = true;
                    }
                }
            }
            else
            {
                // With no source at all, a non-null array is dropped.
                if (this.PlcPhyRates != null)
                {
                    PlcPhyRates = null;
                    ret = true;
                }
            }

            return ret;
        }

    }
    /// <summary>
    /// One peer's transmit and receive PHY rate, keyed by its MAC string.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PlcPhyRate: IDBHelper<PlcPhyRate>
    {
        [DataMember(Order = 1)]
        public string PlcMac { set; get; }
        [DataMember(Order = 2)]
        public int tx { set; get; }
        [DataMember(Order = 3)]
        public int rx { set; get; }

        /// <summary>
        /// Identity test used by PlcPhyRateList.Merge. MACs are compared ordinally ignoring case,
        /// so "aa-bb" and "AA-BB" match. Two null MACs match each other, and null never matches
        /// non-null. source must not be null.
        /// </summary>
        public bool DBEqual(PlcPhyRate source)
        {
            if (this.PlcMac == null && source.PlcMac == null)//if both not set probably not corresponding PlcInfo data but other data was stored.
            {
                return true;
            }
            if (this.PlcMac != null && source.PlcMac == null)
            {
                return false;
            }
            if (this.PlcMac == null && source.PlcMac != null)
            {
                return false;
            }
            return this.PlcMac.Equals(source.PlcMac, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Merges tx and rx into this entry and returns how many changes the helpers counted.
        /// </summary>
        public int Merge(PlcPhyRate source)
        {
            int changes = 0;

            tx = CMIOB_BaseOb.Merge4ToString<int>(this.tx, source.tx, ref changes);
            rx = CMIOB_BaseOb.Merge4ToString<int>(this.rx, source.rx, ref changes);

            return changes;
        }
        /// <summary>
        /// True only when both rates are zero.
        /// </summary>
        public bool IsZero()
        {
            return ((this.tx == 0) && (0 == this.rx));
        }
        /// <summary>
        /// Formats as "MAC: (tx,rx)", e.g. "AA: (100,80)".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: ({1},{2})", this.PlcMac, tx.ToString(), rx.ToString());
        }

    }
}
