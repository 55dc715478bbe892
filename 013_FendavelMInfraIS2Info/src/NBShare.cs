/*
 * Describes one NetBIOS share or printer by name, with capacity figures, local path, a seen flag
 * and detection time stamps. ToString gives a short label, while ToFullString joins every field
 * into one string. Merge folds a newer scan into the stored share, flags which detection time
 * stamps changed in Changes, and reports whether its own counter changed.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace Fendavel.MInfraIS2.Info
{
    [Serializable]
    [DataContract]
    public class NBShare
    {
        [DataMember(Order = 1)]
        public String Name { get; set; }
        [DataMember(Order = 2)]
        public String Comment { get; set; }
        [DataMember(Order = 3)]
        public Int64 FreeBytesAvailable { get; set; }
        [DataMember(Order = 4)]
        public Int64 TotalNumBytes { get; set; }
        [DataMember(Order = 5)]
        public Int64 TotalNumFreeBytes { get; set; }
        [DataMember(Order = 6)]
        public String ShareLocalPath { get; set; }
        [DataMember(Order = 7)]
        public bool IsSeen { get; set; }
        [DataMember(Order = 8)]
        public DateTime LastSeenDateTime { get; set; }

        [DataMember(Order = 9)]
        public DateTime LastChangeToDetected { get; set; }
        [DataMember(Order = 10)]
        public DateTime LastActiveChangeToNotDetected { get; set; }
        [DataMember(Order = 11)]
        public NBShareChangeFlags Changes { get; set; }

        /// <summary>
        /// The name is the only value set here; Merge never changes it.
        /// </summary>
        public NBShare(String name)
        {
            Name = name;
        }

        public NBShare()
        {
        }

        public override string ToString()
        {
            // Gives "name<comment>", just the name when there is no comment, or "<null>" when the
            // name is empty.
            if (!String.IsNullOrEmpty(Name))
            {
                if (!String.IsNullOrEmpty(Comment))
                    return Name + "<" + Comment + ">";
                else
                    return Name;
            }
            return "<null>";
        }

        /// <summary>
        /// Fields are joined with no separators except the commas between the three byte counts, so
        /// the result cannot be split back into fields.
        /// </summary>
        public String ToFullString()
        {
            StringBuilder output = new StringBuilder();

            if (!String.IsNullOrEmpty(Name))
                output.Append(Name);
            if (!String.IsNullOrEmpty(Comment))
                output.Append(Comment);
            output.AppendFormat("{0},{1},{2}", this.FreeBytesAvailable.ToString(), this.TotalNumBytes.ToString(), this.TotalNumFreeBytes.ToString());
            if (!String.IsNullOrEmpty(ShareLocalPath))
                output.Append(ShareLocalPath);
            output.Append(this.IsSeen.ToString());
            output.Append(this.LastSeenDateTime.ToString());

            return output.ToString();
        }

        /// <summary>
        /// Two counters are in play: Comment, ShareLocalPath and the three time stamps count into
        /// mergeCount, which decides the return value, while the byte counts and IsSeen add
        /// straight to the caller's ChangesBitMask. A change in free space alone therefore raises
        /// the caller's count but returns false.
        /// </summary>
        public bool Merge(NBShare source, ref int ChangesBitMask)
        {
            bool hasChanges = false;
            int mergeCount = 0;
            Comment = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.MergeStrings(Comment, source.Comment, ref mergeCount);
            FreeBytesAvailable = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(FreeBytesAvailable, source.FreeBytesAvailable, ref ChangesBitMask);
            TotalNumBytes = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(TotalNumBytes, source.TotalNumBytes, ref ChangesBitMask);
            TotalNumFreeBytes = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(TotalNumFreeBytes, source.TotalNumFreeBytes, ref ChangesBitMask);
            ShareLocalPath = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.MergeStrings(ShareLocalPath, source.ShareLocalPath, ref mergeCount);
            IsSeen = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(IsSeen, source.IsSeen, ref ChangesBitMask);
            LastSeenDateTime = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(LastSeenDateTime, source.LastSeenDateTime, ref mergeCount);

            // Changes is reset on every merge, so it holds only the flags from this merge. Each
            // comparison must run before its field is merged, because afterward the values may
            // already be equal.
            Changes = 0;
            if (this.LastChangeToDetected != source.LastChangeToDetected)
                this.Changes |= NBShareChangeFlags.LastChangeToDetected;
            LastChangeToDetected = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(LastChangeToDetected, source.LastChangeToDetected, ref mergeCount);

            if (this.LastActiveChangeToNotDetected != source.LastActiveChangeToNotDetected)
                this.Changes |= NBShareChangeFlags.LastActiveChangeToNotDetected;
            LastActiveChangeToNotDetected = Fendavel.MInfraIS2.Info.CMIOB_BaseOb.Merge4ToString(LastActiveChangeToNotDetected, source.LastActiveChangeToNotDetected, ref mergeCount);

            if (mergeCount > 0)
            {
                ChangesBitMask += mergeCount;
                hasChanges = true;
            }
            return hasChanges;
        }
    }
}
