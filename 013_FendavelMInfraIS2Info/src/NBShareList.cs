/*
 * Stores the shares found on a host as a plain name array, a richer NBShare array and a hash of
 * the latter, and merges a new scan into a stored one. The static MergeNBShareList chooses between
 * adopting, clearing and merging. The private Merge matches shares by name, keeps existing
 * objects, appends new ones, and rebuilds the name array and hash. The hash and CompareTo both
 * derive from SharesExToStringFull, so they agree on what counts as the same content. The
 * constructor, DBInit and Merge hold SyncRoot while writing the properties.
 */
using System; 
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text; 


namespace Fendavel.MInfraIS2.Info
{
    [Serializable]
    [DataContract]
    public class NBShareList : IComparable
    {
        #region Properties
        [DataMember(Order = 1)]
        public string[] Shares { get; set; }
        [DataMember(Order = 2)]
        public string SharesHash { get; set; }     //summary: this is the hash of the content of the shares recorded
        [DataMember(Order = 3)]
        public NBShare[] SharesEx { get; set; } 

        #endregion

        #region Constructor
        /// <summary>
        /// Taking the lock here also creates the SyncRoot object on first use.
        /// </summary>
        public NBShareList()
        {
            lock (SyncRoot)
            {
                this.Shares = null;
                SharesEx = null;
            }
        }
        #endregion

        #region Me

        #region IComparable Member


        /// <summary>
        /// Shows the count and the short form of the plain name array. Example: names "Public" and
        /// "Documents_Scans" give "#2 Public,Documents_..".
        /// </summary>
        public override string ToString()
        {
            if (this.Shares != null)
            {
                return "#" + this.Shares.Length.ToString() + " " + SharesToStringShort(this.Shares);
            }
            else
            {
                return "#0 <null>";
            }
        }
        /// <summary>
        /// Joins share names with commas. A null share or empty name is written as "&lt;NULL&gt;",
        /// and names over 10 characters are cut to their first 10 plus "..". A null array yields an
        /// empty string.
        /// </summary>
        public string SharesToStringShort(NBShare[] SharesEx)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string s = String.Empty;

            if (SharesEx != null)
            {
                for (int i = 0; i < SharesEx.Length; i++)
                {
                    if ((SharesEx[i] == null) || (String.IsNullOrEmpty(SharesEx[i].Name)))
                    {
                        sb.Append("<NULL>");
                    }
                    else if (SharesEx[i].Name.Length > 10)  //just to shorten the string
                    {
                        sb.Append(SharesEx[i].Name.Substring(0, 10));
                        sb.Append("..");
                    }
                    else
                    {
                        sb.Append(SharesEx[i].Name);
                    }
                    if (i < SharesEx.Length - 1)
                    {
                        sb.Append(",");
                    }
                }
                s = sb.ToString();
            }
            return s;
        }
        /// <summary>
        /// Same format as the NBShare overload, applied to plain name strings.
        /// </summary>
        public string SharesToStringShort(string[] Shares)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string s =  String.Empty;

            if (Shares != null)
            {
                for (int i = 0; i < Shares.Length; i++)
                {
                    if ((Shares[i] == null) || (Shares[i].Length == 0) )
                    {
                        sb.Append("<NULL>");
                    }
                    else if (Shares[i].Length > 10)  //just to shorten the string
                    {
                        sb.Append(Shares[i].Substring(0, 10));
                        sb.Append("..");
                    }
                    else
                    {
                        sb.Append(Shares[i]);
                    }
                    if (i < Shares.Length -1)
                    {
                        sb.Append(",");
                    }
                }
                s = sb.ToString();
            }
            return s;
        }
        /// <summary>
        /// Concatenates each share's full string with no separator, using "&lt;NULL&gt;" for null
        /// entries. This string feeds both the hash and CompareTo, so changing its format changes
        /// stored hashes and ordering.
        /// </summary>
        public static string SharesExToStringFull(NBShare[] SharesEx)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string s = String.Empty;

            if (SharesEx != null)
            {
                for (int i = 0; i < SharesEx.Length; i++)
                {
                    if (SharesEx[i] == null)
                    {
                        sb.Append("<NULL>");
                    }
                    else
                    {
                        sb.Append(SharesEx[i].ToFullString());
                    }
                }
                s = sb.ToString();
            }
            return s;
        }
        #endregion
        #region IComparable Member

        /// <summary>
        /// Returns 1 for anything that is not an NBShareList. Otherwise it compares the full share
        /// strings with String.CompareTo, which is culture-sensitive.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            NBShareList upnp = obj as NBShareList;
            if (upnp == null)
                return 1;
            return SharesExToStringFull(this.SharesEx).CompareTo(SharesExToStringFull(upnp.SharesEx));
        }


        #endregion
        #region Public

        /// <summary>
        /// Drops both share arrays when no hash is stored, so a list loaded without a hash starts
        /// empty.
        /// </summary>
        public void DBInit()
        {
            lock (SyncRoot)
            {
                if (string.IsNullOrEmpty(this.SharesHash))
                {
                    Shares = null;
                    SharesEx = null;
                }
            }
        }

        /// <summary>
        /// Returns the list to keep. A null target adopts the source instance, marks each seen
        /// share as changed at its last-seen time and recomputes the hash. A null source with a
        /// non-null target returns null. Otherwise the target merges in place. Each path adds at
        /// most one to ChangesBitMask, and two nulls add nothing.
        /// </summary>
        public static NBShareList MergeNBShareList(NBShareList target, NBShareList source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    if (target.SharesEx != null)
                    {
                        foreach (NBShare ip in target.SharesEx)
                        {
                            if (ip.IsSeen)
                            {
                                ip.LastChangeToDetected = ip.LastSeenDateTime;
                                ip.Changes = NBShareChangeFlags.LastChangeToDetected;
                            }
                        }
                        target.Shares = source.Shares;
                        target.SharesHash = GenerateShareHash(target.SharesEx);
                    }
                    // Counted even when the adopted source has no SharesEx.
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
        /// Printer lists use the same type and exactly the same merge rules as shares.
        /// </summary>
        public static NBShareList MergeNBPrinter(NBShareList target, NBShareList source, ref int ChangesBitMask)
        {
            return NBShareList.MergeNBShareList(target, source, ref ChangesBitMask);
        }

        /// <summary>
        /// The hash is CMIOB_IPMac.ComputeMD5Hash applied to the SharesExToStringFull output.
        /// </summary>
        public static string GenerateShareHash(NBShare[] nbSharesEx)
        {
            string hash;

            string inputString = SharesExToStringFull(nbSharesEx);

            hash= CMIOB_IPMac.ComputeMD5Hash(inputString);

            return hash;
        }

        #endregion
        #endregion

        #region IDBHelper<NBShareList> Member

        private object _SyncRoot;
        /// <summary>
        /// Created on first access and reused for every lock on this list.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                if (_SyncRoot == null)
                {
                    _SyncRoot = new object();
                }
                return _SyncRoot;
            }
        }
        #endregion

        /// <summary>
        /// The caller must pass a non-null source; only this list's lock is held, not the source's.
        /// The cases mirror PlcPhyRateList.Merge, but shares are matched by Name and Shares and
        /// SharesHash are maintained as well.
        /// </summary>
        private bool Merge(NBShareList source)
        { 
 
            bool ret = false;
            lock (SyncRoot)
            {
                // When the source has no detailed shares, all three fields are taken from it,
                // including its stored hash, which is not recomputed here.
                if ((source.SharesEx == null) && (SharesEx != null))
                {
                    SharesEx = source.SharesEx;
                    Shares = source.Shares;
                    SharesHash = source.SharesHash;
                    ret = true;
                }
                else if ((source.SharesEx != null) && (SharesEx == null))
                {
                    SharesEx = source.SharesEx;
                    // Newly adopted shares that were seen get their last-seen time recorded as the
                    // change-detection time.
                    foreach (NBShare ip in SharesEx)
                    {
                        if (ip.IsSeen)
                        {
                            ip.LastChangeToDetected = ip.LastSeenDateTime;
                            ip.Changes = NBShareChangeFlags.LastChangeToDetected;
                        }
                    }
                    Shares = source.Shares;
                    SharesHash = NBShareList.GenerateShareHash(SharesEx);
                    ret = true;
                }
                else if ((source.SharesEx != null) || (SharesEx != null))
                {
                    List<NBShare> newAdr = new List<NBShare>();
                    List<string> newShares = new List<string>();
                    int changes = 0;
                    // Own shares whose name matches a source share (ordinal ==) are merged into
                    // the existing object and kept. Own shares absent from source are left out of
                    // the result.
                    foreach (NBShare data1 in SharesEx)
                    {
                        foreach (NBShare data2 in source.SharesEx)
                        {
                            if (data1.Name == data2.Name)
                            {
                                bool modified = data1.Merge(data2, ref changes);
                                if (modified)
                                {
                                    ret = true;
                                }
                                newAdr.Add(data1);
                                newShares.Add(data1.Name);
                                break;//found the match
                            }
                        }
                    }
                    //now look for the records in source that have not been traversed yet
                    foreach (NBShare data2 in source.SharesEx)
                    {
                        bool found = false;
                        foreach (NBShare data1 in SharesEx)
                        {
                            if (data1.Name == data2.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (data2.IsSeen)
                            {
                                data2.LastChangeToDetected = data2.LastSeenDateTime;
                                data2.Changes = NBShareChangeFlags.LastChangeToDetected;
                            }
                            newAdr.Add(data2);
                            newShares.Add(data2.Name);
                            ret = true;
                        }
                    }

                    // Shares is rebuilt from the same names in the same order as SharesEx, so the
                    // two arrays stay aligned. The hash is always recomputed in this branch.
                    SharesEx = newAdr.ToArray();
                    Shares = newShares.ToArray();
                    SharesHash = NBShareList.GenerateShareHash(SharesEx);
                }
            }

            return ret;
        }
    }
}
