/*
 * Static helpers that compare IPAddress values by their raw bytes and test whether an address lies
 * in a range, a subnet or an address list. CompareTo orders two addresses of one family byte by
 * byte. IsInRange and IsInSubNet build on CompareTo, and IsInSubNet first derives the first and
 * last host address from a base and mask. The array overload of CompareTo, together with Find,
 * treats address arrays as sets and reports with flags which side holds addresses the other lacks.
 * In the single-address methods, mixing address families throws ArgumentOutOfRangeException.
 */
using System;
using System.Net;

namespace Fendavel.MSystemHlp.Network
{
    public class IPAddressCompare
    {
        public static int CompareTo(IPAddress value, IPAddress val2)
        {
            int result = 0;

            if (val2.AddressFamily == value.AddressFamily)
            {
                byte[] value2Array = value.GetAddressBytes();
                byte[] value1Array = val2.GetAddressBytes();
                for (int i = 0; i < value2Array.Length; i++)
                {
                    if (value2Array[i] < value1Array[i])
                    {
                        result = -1;
                        break;
                    }
                    if (value2Array[i] > value1Array[i])
                    {
                        result = 1;
                        break;
                    }
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("value", "Cannot compare two addresses no in the same Address Family.");
            }

            return result;
        }


        public static bool IsInRange(IPAddress value, IPAddress rangeStartAddress, IPAddress rangeEndAddress)
        {
            bool result = false;

            if (rangeStartAddress.AddressFamily != rangeEndAddress.AddressFamily)
            {
                throw new ArgumentOutOfRangeException("rangeStartAddress", string.Format("The Start Range type {0} and End Range type {1} are not compatible ip address families.", rangeStartAddress.AddressFamily.ToString(),rangeEndAddress.AddressFamily.ToString())); 
            }
            if (rangeStartAddress.AddressFamily == value.AddressFamily)
            {
                result = ((CompareTo(value, rangeStartAddress) >= 0) && (CompareTo(value, rangeEndAddress) <= 0));
            }
            else
            {
                throw new ArgumentOutOfRangeException("rangeStartAddress", string.Format("The range type {0} and current value type {1} are not compatible ip address families", rangeStartAddress.AddressFamily.ToString(),value.AddressFamily.ToString()));
            }
            return result;
        }


        /// <summary>
        /// Covers only host addresses, leaving out the network address (all host bits zero) and the
        /// broadcast address (all host bits one).
        /// </summary>
        public static bool IsInSubNet(IPAddress value, IPAddress subNetBase, IPAddress subNetMask)
        {
            bool result = false;

            if (value.AddressFamily != subNetBase.AddressFamily)
            {
                throw new ArgumentOutOfRangeException("subNetBase", string.Format("The value type {0} and subnet base type {1} are not compatible ip address families.", value.AddressFamily.ToString(),subNetBase.AddressFamily.ToString())); 

            }
            if (subNetBase.AddressFamily != subNetMask.AddressFamily)
            {
                throw new ArgumentOutOfRangeException("subNetMask", string.Format("The subnet base type {0} and subnet Mask type {1} are not compatible ip address families.",subNetBase.AddressFamily.ToString(), subNetMask.AddressFamily.ToString())); 
            }

            // get the subnet range
            byte[] baseBytes = subNetBase.GetAddressBytes();
            byte[] maskBytes = subNetMask.GetAddressBytes();

            // get the begining of the subnet
            // subnet base begin is  Subnet base AND subnetmask
            for (int i = 0; i < baseBytes.Length; i++)
            {
                baseBytes[i] = (byte)(baseBytes[i] & maskBytes[i]);
            }
            baseBytes[baseBytes.Length - 1] |= 1; // network id reserved
            IPAddress rangeStartAddress = new IPAddress(baseBytes);

            // add one less than the max ip address.
            for (int i = 0; i < baseBytes.Length; i++)
            {
                baseBytes[i] = (byte)(baseBytes[i] | ~maskBytes[i]);
            }
            baseBytes[baseBytes.Length - 1] -= 1; // broadcast id reserved

            IPAddress rangeEndAddress = new IPAddress(baseBytes);

            if (rangeStartAddress.AddressFamily == value.AddressFamily)
            {
                result = ((CompareTo(value, rangeStartAddress) >= 0) && (CompareTo(value, rangeEndAddress) <= 0));
            }
            else
            {
                throw new ArgumentOutOfRangeException("rangeStartAddress", string.Format("The range type {0} and current value type {1} are not compatible ip address families", rangeStartAddress.AddressFamily.ToString(),value.AddressFamily.ToString()));
            }
            return result;
        }



        /// <summary>
        /// Set-style comparison that ignores order and duplicates. src {A, B} with targ {B, C} sets
        /// SrcAddressAdded (A is missing from targ) and TargAddressAdded (C is missing from src),
        /// while {A, B} against {B, A} stays Identical. Each loop stops at its first miss, since
        /// one miss is enough to set its flag.
        /// </summary>
        public static IPAddressCompareResult CompareTo(IPAddress[] src, IPAddress[] targ)
        {
            IPAddressCompareResult rv = IPAddressCompareResult.Identical;

            // check for added ip's in targ array
            if (src != null)
            {
                // A null array skips its own loop, and Find finds no non-null address in a null
                // list, so src null with targ {A} gives TargAddressAdded only.
                foreach (IPAddress sip in src)
                {
                    if (!IPAddressCompare.Find(sip, targ))
                    {
                        rv |= IPAddressCompareResult.SrcAddressAdded;
                        break;
                    }
                }
            }
            // check for added ip's in src array
            if (targ != null)
            {
                foreach (IPAddress tip in targ)
                {
                    if (!IPAddressCompare.Find(tip, src))
                    {
                        rv |= IPAddressCompareResult.TargAddressAdded;
                        break;
                    }
                }
            }

            return rv;
        }

        /// <summary>
        /// Object.Equals returns true for two nulls and otherwise uses IPAddress.Equals, which
        /// compares address values rather than references.
        /// </summary>
        public static bool Find(IPAddress addr, IPAddress[] list)
        {
            bool rv = false;
            // consider null a member of any /  all addr arrays
            if (addr == null)
            { 
                rv = true;
            }

            if (list != null)
            {
                foreach (IPAddress ipa in list)
                {
                    if (Object.Equals(addr, ipa))
                    {
                        rv = true;
                        break;
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Returns null for a null input, and otherwise one IPAddress.ToString string per address
        /// in the same order; a null element makes the call throw NullReferenceException.
        /// </summary>
        public static string[] ConvertIPAddressArray2StringArray(IPAddress[] IPAddressArray)
        {
            string[] retval = null;

            if (IPAddressArray != null)
            {
                int numIP = IPAddressArray.GetLength(0);
                retval = new string[numIP];
                for (int index = 0; index < numIP; index++)
                {
                    retval[index] = IPAddressArray[index].ToString();
                }
            }
            return retval;
        }


        //
        // output helper
        //
        [System.Diagnostics.Conditional("DEBUGOUT")]
        private static void Debugout(string str)
        {
            // Calls to this helper are compiled only where the DEBUGOUT symbol is defined.
            OutputHelper.WriteLine("ipa: " + str);
        }

    }

} // namespace
