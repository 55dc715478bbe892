/*
 * Stores one WLAN profile as a data-contract record keyed by an MD5 hex digest of the profile name
 * and device ID, which the two-argument constructor computes once. ComputeMD5Hash builds that key
 * and DBEqual compares keys case-insensitively. Merge folds an incoming profile into this one
 * field by field through base helpers that build up a change bitmask, then calls a base Merge
 * overload with the same mask. DBInit runs the base initialisation and then zeroes Rssi, and both
 * constructors end in InitBase for the type tag, a fresh ID, visibility and the signal flag.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using System.Security.Cryptography;
using Fendavel.MSystemHlp.WLAN;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// AccessFlags.;IsHotspot.;HotspotAuth.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CMIOB_WLanProfile : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_WLanProfile>
    {
        #region DbTable
        /// <summary>
        /// makes record entry unique in DB
        /// </summary>
        [DataMember(Order = 1)]
        public string DevIDNameMD5Hash_Key { get; set; }
        /// <summary>
        /// Name is an input to the key hash, but changing Name or DeviceID later does not recompute
        /// DevIDNameMD5Hash_Key.
        /// </summary>
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string DeviceID { get; set; }
        [DataMember(Order = 4)]
        public string DeviceName { get; set; }
        // Not for DB
        [DataMember(Order = 5)]
        public Guid DeviceGUID { get; set; }
        [DataMember(Order = 6)]
        public string SSID { get; set; }
        [DataMember(Order = 7)]
        public Dot11BssType ConnectionType { get; set; }
        [DataMember(Order = 8)]
        public WLanProfileConnectionMode ConnectionMode { get; set; }
        [DataMember(Order = 9)]
        public Dot11AuthAlgorithm Authentication { get; set; }
        [DataMember(Order = 10)]
        public Dot11CipherAlgorithm Encryption { get; set; }
        [DataMember(Order = 11)]
        public WLanKeyType SharedKeyType { get; set; }
        [DataMember(Order = 12)]
        public bool SharedKeyProtected { get; set; }
        [DataMember(Order = 13)]
        public int KeyIndex { get; set; }
        [DataMember(Order = 14)]
        public WlanProfileFlags ProfileFlags { get; set; }
        [DataMember(Order = 15)]
        public WlanAccessFlags AccessFlags { get; set; }
        // Not for DB
        [DataMember(Order = 16)]
        public bool NonBroadcast { get; set; }
        // Not for DB
        [DataMember(Order = 17)]
        public int ProfilePosition { get; set; }
        //  Not for DB
        [DataMember(Order = 18)]
        public int Rssi { get; set; }
        // Not for DB
        [DataMember(Order = 19)]
        public bool Availability { get; set; }
        // Not for DB
        [DataMember(Order = 20)]
        public WlanMatchType MatchingBssid { get; set; }
        [DataMember(Order = 21)]
        public bool IsHotspot { get; set; }
        [DataMember(Order = 22)]
        public WlanHotspotAuthentication HotspotAuth { get; set; }
        [DataMember(Order = 23)]
        public string[] HotspotCountryList { get; set; }
        #endregion
        #region Construction
        public CMIOB_WLanProfile(string profileName, string deviceID)
        {
            // The key is computed from the raw arguments at construction time. The parameterless
            // constructor leaves the key unset.
            DevIDNameMD5Hash_Key = ComputeMD5Hash(profileName, deviceID);
            Name = profileName;
            DeviceID = deviceID;
            InitBase();
        }
        public CMIOB_WLanProfile()
        {
            InitBase();
        }
        private void InitBase()
        {
            ID = Guid.NewGuid();
            Typ = CMIOBObjectType.WLANProfile;
            Description = "CMIOB_WLanProfile";
            Visibility = Visibility.NotInit;
            isSignaled = false;
        }
        #endregion
        #region Basic Ops

        /// <summary>
        /// Make record unique in DB
        /// </summary>
        /// <param name="profileName"></param>
        /// <param name="deviceID"></param>
        /// <returns>Hex string</returns>
        public static string ComputeMD5Hash(string profileName, string deviceID)
        {
            StringBuilder sBuilder = new StringBuilder();

            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            string toBeHashed = profileName + "::" + deviceID;
            // For example, profileName "Home" and deviceID "dev1" hash the UTF-8 bytes of
            // "Home::dev1". The 16-byte digest then becomes a hex string.
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(toBeHashed));
            ((IDisposable)md5Hasher).Dispose();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // The "x2" format pads each byte to two lowercase hex digits, so 0x0A becomes "0a"
                // and the 16 digest bytes always give 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        private static bool VerifyMd5Hash(string profileName, string deviceID, string hash)
        {
            // Hash the input.
            string hashOfInput = ComputeMD5Hash(profileName, deviceID);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            return (0 == comparer.Compare(hashOfInput, hash));
        }
        /// <summary>
        /// Human-readable
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Placeholders replace a null Name or DeviceID. For example, a profile with no device
            // ID prints "Home[<no deviceID>]".
            return ((Name != null ? Name : "<no name>") + "[" + (DeviceID != null ? DeviceID : "<no deviceID>") + "]");
        }
        /// <summary>
        /// Extended human-readable
        /// </summary>
        public override string ToExtString()
        {
            // A null Name, DeviceID or SSID appears as empty text, while ConnectionType and
            // ConnectionMode print their enum names.
            return (String.Format("{0} [{1}, {2}, {3}, {4}]",
                Name,
                DeviceID,
                SSID,
                ConnectionType.ToString(),
                ConnectionMode.ToString()
                ));
        }
        public bool DBEqual(CMIOB_WLanProfile source)
        {
            // Case is ignored, so a key stored in upper-case hex still matches the lower-case
            // digest that ComputeMD5Hash produces. This instance's key must be set before the
            // call.
            return DevIDNameMD5Hash_Key.Equals(source.DevIDNameMD5Hash_Key, StringComparison.OrdinalIgnoreCase);
        }
        public int Merge(CMIOB_WLanProfile source)
        {
            // Every field passes through a merge helper with the running mask, including those
            // marked not for DB such as Rssi and Availability. The key itself is not merged, so
            // the record keeps its identity.
            int changesBitMask = 0;

            // Changed entires have to get an up-to-date lastmod timestamp
            Name = MergeStrings(Name, source.Name, ref changesBitMask);
            DeviceID = MergeStrings(DeviceID, source.DeviceID, ref changesBitMask);
            DeviceName = MergeStrings(DeviceName, source.DeviceName, ref changesBitMask);
            DeviceGUID = Merge4ToString<Guid>(DeviceGUID, source.DeviceGUID, ref changesBitMask);
            SSID = MergeStrings(SSID, source.SSID, ref changesBitMask);
            ConnectionType = Merge4ToString<Dot11BssType>(ConnectionType, source.ConnectionType, ref changesBitMask);
            ConnectionMode = Merge4ToString<WLanProfileConnectionMode>(ConnectionMode, source.ConnectionMode, ref changesBitMask);
            Authentication = Merge4ToString<Dot11AuthAlgorithm>(Authentication, source.Authentication, ref changesBitMask);
            Encryption = Merge4ToString<Dot11CipherAlgorithm>(Encryption, source.Encryption, ref changesBitMask);
            SharedKeyType = Merge4ToString<WLanKeyType>(SharedKeyType, source.SharedKeyType, ref changesBitMask);
            SharedKeyProtected = Merge4ToString<bool>(SharedKeyProtected, source.SharedKeyProtected, ref changesBitMask);
            KeyIndex = Merge4ToString<int>(KeyIndex, source.KeyIndex, ref changesBitMask);
            ProfileFlags = Merge4ToString<WlanProfileFlags>(ProfileFlags, source.ProfileFlags, ref changesBitMask);
            AccessFlags = Merge4ToString<WlanAccessFlags>(AccessFlags, source.AccessFlags, ref changesBitMask);
            NonBroadcast = Merge4ToString<bool>(NonBroadcast, source.NonBroadcast, ref changesBitMask);
            ProfilePosition = Merge4ToString<int>(ProfilePosition, source.ProfilePosition, ref changesBitMask);
            Rssi = Merge4ToString<int>(Rssi, source.Rssi, ref changesBitMask);
            Availability = Merge4ToString<bool>(Availability, source.Availability, ref changesBitMask);
            MatchingBssid = Merge4ToString<WlanMatchType>(MatchingBssid, source.MatchingBssid, ref changesBitMask);
            IsHotspot = Merge4ToString<bool>(IsHotspot, source.IsHotspot, ref changesBitMask);
            HotspotAuth = Merge4ToString<WlanHotspotAuthentication>(HotspotAuth, source.HotspotAuth, ref changesBitMask);
            // The country list is a string array, so it uses its own array helper rather than the
            // scalar or string helpers.
            HotspotCountryList = MergeStringArray(HotspotCountryList, source.HotspotCountryList, ref changesBitMask);
            // This base overload takes the mask by reference and runs after every field merge, so
            // it sees the combined result of all the calls above.
            Merge(source, ref changesBitMask);

            return (changesBitMask);
        }
        #endregion
        #region BIT MASK WROTE OVERHEAD
        /// <summary>
        /// The base initialisation runs first and Rssi is set to 0 afterwards, so any Rssi value
        /// present before DBInit is discarded.
        /// </summary>
        public override void DBInit()
        {
            base.DBInit();
            Rssi = 0;
        }
        #region ShowMergeReason
        /// <summary>
        /// Because of the Conditional attribute, calls to these three empty methods are removed
        /// from builds that do not define SHOWMERGEREASON.
        /// </summary>
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
        }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void ShowMergeReason(int changesBitMask, string strName)
        {
        }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
        }
        #endregion
        #endregion
    }
}
