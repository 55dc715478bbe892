/*
 * Adds a four-state visibility to the base record, with a timestamp for each of the twelve ordered
 * changes between those states. Setting the Visibility property stores the previous state in
 * _LastVisibility and stamps the matching old-to-new field with local DateTime.Now.
 * GetLastChangeDateTime reads back the latest time any change led into a given state. The merge
 * methods first merge visibility and the twelve timestamps, then call the base merge with the same
 * counter, so visibility changes also mark the object dirty.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// The DataMember orders restart at 1 because DataContractSerializer writes the base class's
    /// members first and numbers each class's members apart.
    /// </summary>
    [DataContract]
    [Serializable]
    public class CMIOB_VisibilityBaseOb : CMIOB_BaseOb
    {

        // used to diagnose whether an object is seen, or not
        [DataMember(Order = 1)]
        public Visibility _Visibility;

        /// <summary>
        /// Each DateTime below holds the last local time of one ordered change, named old state
        /// then new state; each is MinValue until that change happens after DBInit.
        /// </summary>
        [DataMember(Order = 2)]
        public DateTime LastVisibilityNotInit2ErrorDateTime { get; set; }

        [DataMember(Order = 3)]
        public DateTime LastVisibilityNotInit2DetectedDateTime { get; set; }

        [DataMember(Order = 4)]
        public DateTime LastVisibilityNotInit2NotDetectedDateTime { get; set; }

        /////////////////////////////////////////////

        [DataMember(Order = 5)]
        public DateTime LastVisibilityError2NotInitDateTime { get; set; }

        [DataMember(Order = 6)]
        public DateTime LastVisibilityError2DetectedDateTime { get; set; }

        [DataMember(Order = 7)]
        public DateTime LastVisibilityError2NotDetectedDateTime { get; set; }

        /////////////////////////////////////////////

        [DataMember(Order = 8)]
        public DateTime LastVisibilityDetected2NotInitDateTime { get; set; }

        [DataMember(Order = 9)]
        public DateTime LastVisibilityDetected2ErrorDateTime { get; set; }

        [DataMember(Order = 10)]
        public DateTime LastVisibilityDetected2NotDetectedDateTime { get; set; }


        /////////////////////////////////////////////

        [DataMember(Order = 11)]
        public DateTime LastVisibilityNotDetected2NotInitDateTime { get; set; }

        [DataMember(Order = 12)]
        public DateTime LastVisibilityNotDetected2ErrorDateTime { get; set; }

        [DataMember(Order = 13)]
        public DateTime LastVisibilityNotDetected2DetectedDateTime { get; set; }

        /// <summary>
        /// Like _Visibility, this is a public field set by the Visibility setter; writing either
        /// field directly skips the transition stamps. It is not taken from the source in the
        /// merges.
        /// </summary>
        [DataMember(Order = 14)]
        public Visibility _LastVisibility;


        /// <summary>
        /// Virtual, and DoMerge assigns through this property, so an override in a derived class
        /// also governs how merged changes are recorded.
        /// </summary>
        public virtual Visibility Visibility
        {
            get
            {
                return this._Visibility;
            }
            // Equal values return without touching anything. For a real change, the old state goes
            // to _LastVisibility, and only the field for that exact pair is stamped; e.g. Detected
            // to NotDetected sets LastVisibilityDetected2NotDetectedDateTime and leaves the other
            // eleven alone.
            set
            {
                if (this._Visibility.Equals(value) == false)
                {
                    this._LastVisibility = this._Visibility;

                    // A state outside the four named cases, old or new, stamps nothing, but still
                    // updates _LastVisibility and _Visibility.
                    switch (this._Visibility)
                    {
                        case Visibility.NotInit:
                            switch (value)
                            {
                                case Visibility.NotInit:
                                    break;
                                case Visibility.Error:
                                    this.LastVisibilityNotInit2ErrorDateTime = DateTime.Now;
                                    break;
                                case Visibility.Detected:
                                    this.LastVisibilityNotInit2DetectedDateTime = DateTime.Now;
                                    break;
                                case Visibility.NotDetected:
                                    this.LastVisibilityNotInit2NotDetectedDateTime = DateTime.Now;
                                    break;
                            }
                            break;
                        case Visibility.Error:
                            switch (value)
                            {
                                case Visibility.NotInit:
                                    this.LastVisibilityError2NotInitDateTime = DateTime.Now;
                                    break;
                                case Visibility.Detected:
                                    this.LastVisibilityError2DetectedDateTime = DateTime.Now;
                                    break;
                                case Visibility.NotDetected:
                                    this.LastVisibilityError2NotDetectedDateTime = DateTime.Now;
                                    break;
                            }
                            break;
                        case Visibility.Detected:
                            switch (value)
                            {
                                case Visibility.NotInit:
                                    this.LastVisibilityDetected2NotInitDateTime = DateTime.Now;
                                    break;
                                case Visibility.Error:
                                    this.LastVisibilityDetected2ErrorDateTime = DateTime.Now;
                                    break;
                                case Visibility.NotDetected:
                                    this.LastVisibilityDetected2NotDetectedDateTime = DateTime.Now;
                                    break;
                            }
                            break;
                        case Visibility.NotDetected:
                            switch (value)
                            {
                                case Visibility.NotInit:
                                    this.LastVisibilityNotDetected2NotInitDateTime = DateTime.Now;
                                    break;
                                case Visibility.Error:
                                    this.LastVisibilityNotDetected2ErrorDateTime = DateTime.Now;
                                    break;
                                case Visibility.Detected:
                                    this.LastVisibilityNotDetected2DetectedDateTime = DateTime.Now;
                                    break;
                                case Visibility.NotDetected:
                                    break;
                            }
                            break;
                    }
                    this._Visibility = value;
                }
            }
        }

        /// <summary>
        /// Returns the latest of the three times recorded for changes into lastVis, found with two
        /// comparisons. E.g. for NotInit with Error2NotInit 10:00, Detected2NotInit 09:00 and
        /// NotDetected2NotInit 11:00, the first test picks 10:00 and the second replaces it with
        /// 11:00. With none recorded, all three are MinValue and that is returned; a value outside
        /// the four states also returns MinValue.
        /// </summary>
        public DateTime GetLastChangeDateTime(Visibility lastVis)
        {
            DateTime res = System.DateTime.MinValue;

            switch (lastVis)
            {
                case Visibility.NotInit:
                    if (this.LastVisibilityError2NotInitDateTime.CompareTo(this.LastVisibilityDetected2NotInitDateTime) > 0)
                    {
                        res = this.LastVisibilityError2NotInitDateTime;
                    }
                    else
                    {
                        res = this.LastVisibilityDetected2NotInitDateTime;
                    }
                    if (this.LastVisibilityNotDetected2NotInitDateTime.CompareTo(res) > 0)
                    {
                        res = this.LastVisibilityNotDetected2NotInitDateTime;
                    }
                    break;
                case Visibility.Error:
                    if (this.LastVisibilityNotInit2ErrorDateTime.CompareTo(this.LastVisibilityDetected2ErrorDateTime) > 0)
                    {
                        res = this.LastVisibilityNotInit2ErrorDateTime;
                    }
                    else
                    {
                        res = this.LastVisibilityDetected2ErrorDateTime;
                    }
                    if (this.LastVisibilityNotDetected2ErrorDateTime.CompareTo(res) > 0)
                    {
                        res = this.LastVisibilityNotDetected2ErrorDateTime;
                    }
                    break;
                case Visibility.Detected:
                    if (this.LastVisibilityNotInit2DetectedDateTime.CompareTo(this.LastVisibilityError2DetectedDateTime) > 0)
                    {
                        res = this.LastVisibilityNotInit2DetectedDateTime;
                    }
                    else
                    {
                        res = this.LastVisibilityError2DetectedDateTime;
                    }
                    if (this.LastVisibilityNotDetected2DetectedDateTime.CompareTo(res) > 0)
                    {
                        res = this.LastVisibilityNotDetected2DetectedDateTime;
                    }
                    break;
                case Visibility.NotDetected:
                    if (this.LastVisibilityNotInit2NotDetectedDateTime.CompareTo(this.LastVisibilityError2NotDetectedDateTime) > 0)
                    {
                        res = this.LastVisibilityNotInit2NotDetectedDateTime;
                    }
                    else
                    {
                        res = this.LastVisibilityError2NotDetectedDateTime;
                    }
                    if (this.LastVisibilityDetected2NotDetectedDateTime.CompareTo(res) > 0)
                    {
                        res = this.LastVisibilityDetected2NotDetectedDateTime;
                    }
                    break;
            }
            return res;
        }


        /// <summary>
        /// Visibility goes through the property, so a differing source state stamps the local pair
        /// field with DateTime.Now; the timestamps merged right after overwrite that stamp whenever
        /// the source's text differs. E.g. local Detected, source NotDetected with
        /// Detected2NotDetected at 08:00: the setter stamps now, say 12:00, then the timestamp
        /// merge puts back 08:00, and the counter rises by two.
        /// </summary>
        private void DoMerge(CMIOB_VisibilityBaseOb source, ref int ChangesBitMask)
        {
            this.Visibility = Merge4ToString<Visibility>(this.Visibility, source.Visibility, ref ChangesBitMask);

            LastVisibilityNotInit2ErrorDateTime = Merge4ToString<DateTime>(LastVisibilityNotInit2ErrorDateTime, source.LastVisibilityNotInit2ErrorDateTime, ref ChangesBitMask);
            LastVisibilityNotInit2DetectedDateTime = Merge4ToString<DateTime>(LastVisibilityNotInit2DetectedDateTime, source.LastVisibilityNotInit2DetectedDateTime, ref ChangesBitMask);
            LastVisibilityNotInit2NotDetectedDateTime = Merge4ToString<DateTime>(LastVisibilityNotInit2NotDetectedDateTime, source.LastVisibilityNotInit2NotDetectedDateTime, ref ChangesBitMask);

            LastVisibilityError2NotInitDateTime = Merge4ToString<DateTime>(LastVisibilityError2NotInitDateTime, source.LastVisibilityError2NotInitDateTime, ref ChangesBitMask);
            LastVisibilityError2DetectedDateTime = Merge4ToString<DateTime>(LastVisibilityError2DetectedDateTime, source.LastVisibilityError2DetectedDateTime, ref ChangesBitMask);
            LastVisibilityError2NotDetectedDateTime = Merge4ToString<DateTime>(LastVisibilityError2NotDetectedDateTime, source.LastVisibilityError2NotDetectedDateTime, ref ChangesBitMask);

            LastVisibilityDetected2NotInitDateTime = Merge4ToString<DateTime>(LastVisibilityDetected2NotInitDateTime, source.LastVisibilityDetected2NotInitDateTime, ref ChangesBitMask);
            LastVisibilityDetected2ErrorDateTime = Merge4ToString<DateTime>(LastVisibilityDetected2ErrorDateTime, source.LastVisibilityDetected2ErrorDateTime, ref ChangesBitMask);
            LastVisibilityDetected2NotDetectedDateTime = Merge4ToString<DateTime>(LastVisibilityDetected2NotDetectedDateTime, source.LastVisibilityDetected2NotDetectedDateTime, ref ChangesBitMask);

            LastVisibilityNotDetected2NotInitDateTime = Merge4ToString<DateTime>(LastVisibilityNotDetected2NotInitDateTime, source.LastVisibilityNotDetected2NotInitDateTime, ref ChangesBitMask);
            LastVisibilityNotDetected2ErrorDateTime = Merge4ToString<DateTime>(LastVisibilityNotDetected2ErrorDateTime, source.LastVisibilityNotDetected2ErrorDateTime, ref ChangesBitMask);
            LastVisibilityNotDetected2DetectedDateTime = Merge4ToString<DateTime>(LastVisibilityNotDetected2DetectedDateTime, source.LastVisibilityNotDetected2DetectedDateTime, ref ChangesBitMask);
        }

        // overwrite target with source if there are changes
        protected void Merge(CMIOB_VisibilityBaseOb source, ref int ChangesBitMask)
        {
            // Runs before the base merge, so the counter already holds visibility changes when the
            // base checks it to set isDirty and copy timeStamp_bis.
            DoMerge(source, ref ChangesBitMask);
            base.Merge(source, ref ChangesBitMask);
        }

        protected void MergeWithoutLastModifiedTrigger
            (CMIOB_VisibilityBaseOb source, ref int ChangesBitMask)
        {
            // Visibility and its timestamps still count here; only the base's LastModifiedDateTime
            // difference is kept out of the count.
            DoMerge(source, ref ChangesBitMask);
            base.MergeWithoutLastModifiedTrigger(source, ref ChangesBitMask);
        }

        /// <summary>
        /// The base reset runs first; then all visibility state is written straight to its fields,
        /// so the setter stamps no transition and both current and last state read NotInit.
        /// </summary>
        public override void DBInit()
        {
            base.DBInit();
            _Visibility = Visibility.NotInit;
            LastVisibilityNotInit2ErrorDateTime = DateTime.MinValue;
            LastVisibilityNotInit2DetectedDateTime = DateTime.MinValue;
            LastVisibilityNotInit2NotDetectedDateTime = DateTime.MinValue;
            LastVisibilityError2NotInitDateTime = DateTime.MinValue;
            LastVisibilityError2DetectedDateTime = DateTime.MinValue;
            LastVisibilityError2NotDetectedDateTime = DateTime.MinValue;
            LastVisibilityDetected2NotInitDateTime = DateTime.MinValue;
            LastVisibilityDetected2ErrorDateTime = DateTime.MinValue;
            LastVisibilityDetected2NotDetectedDateTime = DateTime.MinValue;
            LastVisibilityNotDetected2NotInitDateTime = DateTime.MinValue;
            LastVisibilityNotDetected2ErrorDateTime = DateTime.MinValue;
            LastVisibilityNotDetected2DetectedDateTime = DateTime.MinValue;
            _LastVisibility = Visibility.NotInit;
        }


        /// <summary>
        /// The base class's Debugout is private and cannot be called from here; calls to this one
        /// are dropped unless ADMIN_DATES is defined.
        /// </summary>
        [Conditional("ADMIN_DATES")]
        void Debugout(string str)
        {
            MSystemHlp.OutputHelper.WriteLine(Typ.ToString() + ": " + ID + " " + str);
        }
    }
}
