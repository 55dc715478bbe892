/*
 * Keeps a serializable base record's identity, description, timestamps, signal state and UserInfo
 * in step with a second copy. Merge and MergeWithoutLastModifiedTrigger walk the fields one by
 * one. Each field goes through a static helper that returns either the current value or the
 * source's value, and adds one to the caller's ChangesBitMask counter when it takes the source's.
 * After all fields, a nonzero counter marks the object dirty and copies the source's
 * timeStamp_bis. Two setters have side effects: writing LastModifiedDateTime clears
 * DeletionPending, and flipping isSignaled stamps the time of that flip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fendavel.MSystemHlp;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// The DataMember Order values fix the serialized sequence of this class's members;
    /// DataContractSerializer writes them ahead of any derived class's members.
    /// </summary>
    [DataContract]
    [Serializable]
    public class CMIOB_BaseOb
    {

        [DataMember(Order = 1)]
        public Guid ID { get; set; }

        [DataMember(Order = 2)]
        public CMIOBObjectType Typ { get; set; }

        [DataMember(Order = 3)]
        public string Description { get; set; } //Used by all objects to display in lists, treeviews etc.

        /// <summary>
        /// The backing field is serialized rather than the property, so deserialization restores
        /// the value without running the setter and leaves DeletionPending as stored.
        /// </summary>
        [DataMember(Order = 4)]
        private DateTime _LastModifiedDateTime = DateTime.MinValue;

        public DateTime LastModifiedDateTime
        {
            get
            {
                return this._LastModifiedDateTime;
            }
            // Any write, even of the same value, clears DeletionPending; both merge methods assign
            // this property on every call, so any merge clears the flag.
            set
            {
                if (this.DeletionPending)
                {
                    this.DeletionPending = false;
                }
                this._LastModifiedDateTime = value;
            }
        }

        [DataMember(Order = 5)]
        public DateTime FirstSeenDateTime { get; set; }

        [DataMember(Order = 6)]
        public UserInfo UserInfo { get; set; }

        [DataMember(Order = 7)]
        public long DBVersion { get; set; }

        [DataMember(Order = 8)]
        public long ContOfSignals { get; set; }

        [DataMember(Order = 9)]
        public DateTime timeStamp_bis;


        [DataMember(Order = 10)]
        public bool isDirty = false;

        [DataMember(Order = 11)]
        public bool isDatabaseEntry = false; // Set to true, if the object is found in the database.


        /// <summary>
        /// Serialized directly, so loading a copy restores the flag without stamping
        /// LastSignaledDateTime or LastNotSignaledDateTime.
        /// </summary>
        [DataMember(Order = 12)]
        private bool _isSignaled = false;


        public bool isSignaled
        {
            get
            {
                return this._isSignaled;
            }
            // Only a real change stamps a time: false to true records LastSignaledDateTime, true
            // to false records LastNotSignaledDateTime, both with local DateTime.Now; writing the
            // current value does nothing.
            set
            {
                if ((this._isSignaled != value))
                {
                    if (this._isSignaled)
                    {
                        this.LastNotSignaledDateTime = DateTime.Now;
                        this._isSignaled = value;
                    }
                    else
                    {
                        this.LastSignaledDateTime = DateTime.Now;
                        this._isSignaled = value;
                    }
                }
            }
        }

        [DataMember(Order = 13)]
        public bool DeletionPending { get; set; }

        [DataMember(Order = 14)]
        public DateTime LastSignaledDateTime { get; set; }

        [DataMember(Order = 15)]
        public DateTime LastNotSignaledDateTime { get; set; }

        [DataMember(Order = 16)]
        public DateTime CurrentFirstSeenDateTime { get; set; }

        public override string ToString()
        {
            if (Description == null || Description.Length == 0)
                return Typ.ToString() + " <no description>";
            else
                return Typ.ToString() + " " + Description.ToString();
        }

        public virtual string ToExtString()
        {
            return ToString();
        }

        // overwrite target with source if there are changes
        protected void Merge(CMIOB_BaseOb source, ref int ChangesBitMask)
        {

            // The counter is passed by reference through every helper, so each changed field adds
            // one and the caller sees the total; a caller that passes in a nonzero value gets
            // isDirty set even when nothing here differs.
            LastModifiedDateTime = Merge4ToString<DateTime>(LastModifiedDateTime, source.LastModifiedDateTime, ref ChangesBitMask);
            FirstSeenDateTime = Merge4ToString<DateTime>(FirstSeenDateTime, source.FirstSeenDateTime, ref ChangesBitMask);

            // When this side has no UserInfo, the source's instance itself is taken, so both
            // objects then share it; when only the source has none, this side is cleared; when
            // both exist, values are merged into the existing instance.
            if (UserInfo == null)
            {
                if (UserInfo != source.UserInfo)
                {
                    UserInfo = source.UserInfo;
                    ChangesBitMask++;
                }
            }
            else
            {
                if (source.UserInfo == null)
                {
                    UserInfo = source.UserInfo;
                    ChangesBitMask++;
                }
                else
                {
                    UserInfo.Merge(source.UserInfo, ref ChangesBitMask);
                }
            }

            DBVersion = Merge4ToString<long>(DBVersion, source.DBVersion, ref ChangesBitMask);
            ContOfSignals = Merge4ToString<long>(ContOfSignals, source.ContOfSignals, ref ChangesBitMask);

            // Assigned through the property, so a change taken from the source stamps a local
            // signal time; LastSignaledDateTime and LastNotSignaledDateTime themselves are not
            // taken from the source.
            isSignaled = Merge4ToString<bool>(isSignaled, source.isSignaled, ref ChangesBitMask);
            CurrentFirstSeenDateTime = Merge4ToString<DateTime>(CurrentFirstSeenDateTime, source.CurrentFirstSeenDateTime, ref ChangesBitMask);

            // When nothing differs, timeStamp_bis keeps its own value and isDirty is left as it
            // was.
            if (ChangesBitMask != 0)
            {
                isDirty = true;
                timeStamp_bis = source.timeStamp_bis;
            }

        }

        /// <summary>
        /// LastModifiedDateTime still takes the source's value, but its change goes into the local
        /// lm_ChangesBitMask, which is then dropped. A difference only in LastModifiedDateTime
        /// therefore neither raises the caller's count nor sets isDirty, though the setter still
        /// clears DeletionPending.
        /// </summary>
        protected void MergeWithoutLastModifiedTrigger
            (CMIOB_BaseOb source, ref int ChangesBitMask)
        {

            int lm_ChangesBitMask = 0;

            LastModifiedDateTime = Merge4ToString<DateTime>(LastModifiedDateTime, source.LastModifiedDateTime, ref lm_ChangesBitMask);

            FirstSeenDateTime = Merge4ToString<DateTime>(FirstSeenDateTime, source.FirstSeenDateTime, ref ChangesBitMask);

            if (UserInfo == null)
            {
                if (UserInfo != source.UserInfo)
                {
                    UserInfo = source.UserInfo;
                    ChangesBitMask++;
                }
            }
            else
            {
                if (source.UserInfo == null)
                {
                    UserInfo = source.UserInfo;
                    ChangesBitMask++;
                }
                else
                {
                    // As in Merge, the values are merged field by field into the existing instance
                    // and the reference is kept.
                    UserInfo.Merge(source.UserInfo, ref ChangesBitMask);
                }
            }

            DBVersion = Merge4ToString<long>(DBVersion, source.DBVersion, ref ChangesBitMask);
            ContOfSignals = Merge4ToString<long>(ContOfSignals, source.ContOfSignals, ref ChangesBitMask);

            isSignaled = Merge4ToString<bool>(isSignaled, source.isSignaled, ref ChangesBitMask);
            CurrentFirstSeenDateTime = Merge4ToString<DateTime>(CurrentFirstSeenDateTime, source.CurrentFirstSeenDateTime, ref ChangesBitMask);

            if (ChangesBitMask != 0)
            {
                isDirty = true;
                timeStamp_bis = source.timeStamp_bis;
            }

        }

        /// <summary>
        /// Resets signal bookkeeping and marks the object as a database entry; ID, Typ,
        /// Description, the modification and first-seen times, DBVersion and UserInfo are left as
        /// they are.
        /// </summary>
        public virtual void DBInit()
        {
            DeletionPending = false;
            ContOfSignals = 0;
            isDatabaseEntry = true;
            // Writes the backing field so the reset bypasses the isSignaled setter and stamps no
            // signal time.
            this._isSignaled = false;
            LastSignaledDateTime = DateTime.MinValue;
            LastNotSignaledDateTime = DateTime.MinValue;
            CurrentFirstSeenDateTime = DateTime.MinValue;
        }

        /// <summary>
        /// Returns the value the caller must assign back. Null and non-null count as different, and
        /// two non-null strings are compared with string.Equals, which is ordinal and
        /// case-sensitive, so "abc" against "ABC" adds one.
        /// </summary>
        internal static string MergeStrings(string target, string source, ref int ChangesBitMask)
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
                else if (source.Equals(target) == false)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }

            return target;
        }

        /// <summary>
        /// Compares the values' text forms under the given rule, so with an ignore-case rule, texts
        /// that differ only in letter case count as equal and the target is kept.
        /// </summary>
        internal static S Merge4ToString<S>(S target, S source, ref int ChangesBitMask, StringComparison StringComparison)
           where S : struct
        {
            if (source.ToString().Equals(target.ToString(), StringComparison) == false)
            {
                target = source;
                ChangesBitMask++;
            }

            return target;
        }


        /// <summary>
        /// Values differ only when their ToString texts differ. For DateTime the default text stops
        /// at whole seconds, so 10:00:00.100 against 10:00:00.900 gives the same text; the target
        /// keeps its value and nothing is counted.
        /// </summary>
        internal static S Merge4ToString<S>(S target, S source, ref int ChangesBitMask)
            where S : struct
        {
            if (source.ToString() != target.ToString())
            {
                target = source;
                ChangesBitMask++;
            }

            return target;
        }

        /// <summary>
        /// With only a class constraint, != on T compares references, so a distinct source instance
        /// with equal content still replaces the target and counts as a change.
        /// </summary>
        internal static T MergeValue<T>(T target, T source, ref int ChangesBitMask)
            where T : class
        {
            if (source != target)
            {
                target = source;
                ChangesBitMask++;
            }

            return target;
        }

        /// <summary>
        /// Null against non-null, or a length difference, replaces the target outright; on
        /// replacement the target becomes the source array itself, not a copy.
        /// </summary>
        internal static string[] MergeStringArray(string[] target, string[] source, ref int ChangesBitMask)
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
                else if (source.Length != target.Length)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    IEnumerator t = target.GetEnumerator();
                    IEnumerator s = source.GetEnumerator();
                    if ((t != null) && (s != null))
                    {
                        bool isIdentical = true;
                        // Pairs where either element is null are skipped, so {null, "b"} against
                        // {"a", "b"} counts as identical and the target is kept; the first unequal
                        // non-null pair ends the loop.
                        while (s.MoveNext() && t.MoveNext())
                        {
                            string v = (string)s.Current;
                            string w = (string)t.Current;

                            if ((v != null) && (w != null))
                            {
                                if (v.Equals(w) == false)
                                {
                                    isIdentical = false;
                                    break;
                                }
                            }
                        }

                        if (isIdentical == false)
                        {
                            target = source;
                            ChangesBitMask++;
                        }
                    }
                }
            }

            return target;
        }
        /// <summary>
        /// Same null and length rules as MergeStringArray; with equal lengths every element is
        /// compared by value, and the first difference replaces the whole array.
        /// </summary>
        internal static int[] MergeIntArray(int[] target, int[] source, ref int ChangesBitMask)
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
                else if (source.Length != target.Length)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    IEnumerator t = target.GetEnumerator();
                    IEnumerator s = source.GetEnumerator();
                    if ((t != null) && (s != null))
                    {
                        bool isIdentical = true;
                        while (s.MoveNext() && t.MoveNext())
                        {
                            int v = (int)s.Current;
                            int w = (int)t.Current;

                            if (v.Equals(w) == false)
                            {
                                isIdentical = false;
                                break;
                            }
                        }

                        if (isIdentical == false)
                        {
                            target = source;
                            ChangesBitMask++;
                        }
                    }
                }
            }

            return target;
        }

        /// <summary>
        /// Elements are compared with CompareTo, so items that order as equal count as unchanged;
        /// as in MergeStringArray, pairs with a null on either side are skipped.
        /// </summary>
        internal static T[] MergeValueArray<T>(T[] target, T[] source, ref int ChangesBitMask)
            where T : class , IComparable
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
                else if (source.Length != target.Length)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    IEnumerator t = target.GetEnumerator();
                    IEnumerator s = source.GetEnumerator();
                    if ((t != null) && (s != null))
                    {
                        bool isIdentical = true;
                        while (s.MoveNext() && t.MoveNext())
                        {
                            T v = (T)s.Current;
                            T w = (T)t.Current;

                            if ((v != null) && (w != null))
                            {
                                if (v.CompareTo(w) != 0)
                                {
                                    isIdentical = false;
                                    break;
                                }
                            }
                        }

                        if (isIdentical == false)
                        {
                            target = source;
                            ChangesBitMask++;
                        }
                    }
                }
            }

            return target;
        }


        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed at compile time
        /// unless ADMIN_DATES is defined.
        /// </summary>
        [Conditional("ADMIN_DATES")]
        void Debugout(string str)
        {
            MSystemHlp.OutputHelper.WriteLine(Typ.ToString() + ": " + ID + " " + str);
        }

    }

    /// <summary>
    /// Its Merge uses the same static helpers and the owner's counter, so changes here raise the
    /// owning object's count.
    /// </summary>
    [DataContract]
    [Serializable]
    public class UserInfo
    {
        [DataMember(Order = 1)]
        public bool SuppressGarbageAutoDeletion { get; set; }

        [DataMember(Order = 2)]
        public int IconIndex { get; set; }

        [DataMember(Order = 3)]
        public string Description { get; set; }

        /// <summary>
        /// Gives e.g. "Main, Ico:3, keep:True", or "&lt;null&gt;, Ico:0, keep:False" when
        /// Description is null or empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            if (Description == null || Description.Length == 0)
                s.Append("<null>");
            else
                s.Append(Description);

            s.Append(", Ico:");
            s.Append(IconIndex.ToString());
            s.Append(", keep:");
            s.Append(SuppressGarbageAutoDeletion.ToString());
            return s.ToString();
        }

        /// <summary>
        /// The source must not be null; CMIOB_BaseOb checks for that before calling. Each field is
        /// assigned back from its helper, so the three values end up matching the source's by text
        /// comparison.
        /// </summary>
        public void Merge(UserInfo source, ref int ChangesBitMask)
        {
            SuppressGarbageAutoDeletion = CMIOB_BaseOb.Merge4ToString<bool>(SuppressGarbageAutoDeletion, source.SuppressGarbageAutoDeletion, ref ChangesBitMask);
            IconIndex = CMIOB_BaseOb.Merge4ToString<int>(IconIndex, source.IconIndex, ref ChangesBitMask);
            Description = CMIOB_BaseOb.MergeStrings(Description, source.Description, ref ChangesBitMask);

            if (Equals(source))
            {
                ChangesBitMask++;
            }
        }

    }

}
