/*
 * Describes a device's PIN rules: format, mode, type and allowed length range. The class is marked
 * serializable, and CompareTo reports only whether two instances match.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Fendavel.MSystemHlp.Mbn
{
    [Serializable]
    public class PinData : IComparable
    {
        public MbnPinFormat PinFormat { get; set; }
        public uint PinLengthMax { get; set; }
        public uint PinLengthMin { get; set; }
        public MbnPinMode PinMode { get; set; }
        public MbnPinType pinType { get; set; }

        /// <summary>
        /// Returns 0 only when format, mode, type and both length limits all match; any difference
        /// gives 1, never -1, and null also gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            // A non-PinData argument throws InvalidCastException here.
            PinData aPinData = (PinData)obj;

            if (aPinData.PinFormat != this.PinFormat)
                return 1;

            if (aPinData.PinMode != this.PinMode)
                return 1;

            if (aPinData.pinType != this.pinType)
                return 1;

            if (aPinData.PinLengthMax != this.PinLengthMax)
                return 1;

            if (aPinData.PinLengthMin != this.PinLengthMin)
                return 1;
            return 0;
        }

        public override string ToString()
        {
            return string.Format("F,L[{0}][{1}] M,T[{2}][{3}]", PinFormat, PinLengthMin, PinMode, pinType);
        }
    }
}
