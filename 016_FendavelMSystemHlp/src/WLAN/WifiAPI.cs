/*
 * Interop declarations: a WLAN security-attribute struct whose bool fields marshal as 4-byte
 * BOOLs, and a WEP key-mode enum.
 */
using System.Text;
using System.Runtime.InteropServices;


namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// WlanSecurityAttributes
    /// </summary>
    public struct WlanSecurityAttributes
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool securityEnabled;

        [MarshalAs(UnmanagedType.Bool)]
        public bool oneXEnabled;

        public Dot11AuthAlgorithm dot11AuthAlgorithm;

        public Dot11CipherAlgorithm dot11CipherAlgorithm;
    }

    public enum WlanTOnlineWepKeyMode : uint
    {
        /// <summary>
        /// Min and Max alias Ascii and Hex, bounding the valid range 0..1.
        /// </summary>
        Min = 0,
        Ascii = 0,
        Hex = 1,
        Max = 1
    }
}
