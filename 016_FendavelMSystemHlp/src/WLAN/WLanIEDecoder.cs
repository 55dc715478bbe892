/*
 * Decodes the information elements (IEs) that follow a wireless BSS description in unmanaged
 * memory into WPA/RSN cipher and authentication settings, WPS attributes and channel data. The two
 * public entry points take the raw address of a WlanBssEntry or an NdisWlanBssidExHeader record,
 * find and bound its IE block, and pass it to DecodeIEInfos. DecodeIEInfos walks the chain of
 * ID/length elements and sends each known element to a decoder for its type. The decoders map
 * fixed layouts with Marshal.PtrToStructure and read variable parts at computed byte offsets,
 * mostly after checking them against the element size. WPS elements are further split into
 * big-endian TLV records, and the public GetTlv helpers convert single values. Results travel only
 * through out and ref parameters, and the static class keeps no state between calls.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// this class makes it easy to read out IE structures of Wlan BSS entries
    /// </summary>
    public static class WlanIEDecoder
    {
        #region Enumerations

        /// <summary>
        /// Bit layout of the 16-bit HT capabilities info field. Two-bit fields (SM power save, Rx
        /// STBC) get a mask member plus named values, so test one by masking and comparing, e.g.
        /// (caps &amp; SMPowerSaveFlags) == SMPowerSaveDynamic for bits 0b01.
        /// </summary>
        [Flags]
        private enum WLHtCapInfo : ushort
        {
            LDPCCodingCapability = 0x1,
            SupportedChannelWidth = 0x2,
            SMPowerSaveFlag1 = 0x4,
            SMPowerSaveFlag2 = 0x8,
            SMPowerSaveFlags = SMPowerSaveFlag1 | SMPowerSaveFlag2,
            /// <summary>
            /// A zero-valued member such as SMPowerSaveStatic cannot be detected with HasFlag or a
            /// plain AND test, since every value contains it; compare the masked bits for equality
            /// instead.
            /// </summary>
            SMPowerSaveStatic = 0,
            SMPowerSaveDynamic = SMPowerSaveFlag1,
            SMPowerSaveReserved = SMPowerSaveFlag2,
            SMPowerSaveDisabled = SMPowerSaveFlags,
            HTGreenfield = 0x10,
            ShortGi20MHz = 0x20,
            ShortGi40MHz = 0x40,
            TxSTBC = 0x80,
            RxSTBCFlag1 = 0x100,
            RxSTBCFlag2 = 0x200,
            RxSTBCFlags = RxSTBCFlag1 | RxSTBCFlag2,
            RXSTBCNoSupport = 0,
            RXSTBCSupport1 = RxSTBCFlag1,
            RXSTBCSupport2 = RxSTBCFlag2,
            RXSTBCSupport3 = RxSTBCFlags,
            HTDelayedBlockAck = 0x400,
            MaximumAMSDULength = 0x800,
            DSSSCCKMode40MHz = 0x1000,
            Reserved = 0x2000,
            FortyMHzIntolerant = 0x4000,
            LSIGTXOPProtectionSupport = 0x8000,
        }

        /// <summary>
        /// Bit layout of the first flag byte of the HT operation element: bits 0–1 hold the
        /// secondary channel offset, bit 2 the STA channel width and bit 3 RIFS mode, with the
        /// upper four bits reserved.
        /// </summary>
        [Flags]
        private enum WLHTOperationFlags1 : byte
        {
            SecChannelOffsetFlag1 = 0x01,
            SecChannelOffsetFlag2 = 0x02,
            SecChannelOffsetFlags = SecChannelOffsetFlag1 | SecChannelOffsetFlag2,
            SecChannelNotPresent = 0,
            SecChannelAbove = SecChannelOffsetFlag1,
            /// <summary>
            /// SecChannelBelow equals the whole two-bit mask, so the pattern 0b10 has no named
            /// member; DecodeHTOperation maps it to NotAvailable.
            /// </summary>
            SecChannelBelow = SecChannelOffsetFlags,
            STAChannelWidth = 0x4,
            RIFSMode = 0x8,
            Reserved1 = 0x10,
            Reserved2 = 0x20,
            Reserved3 = 0x40,
            Reserved4 = 0x80,
        }

        /// <summary>
        /// Element IDs found in the first byte of each IE header. DecodeIEInfos acts on DSParamset,
        /// HTCapabilities, HTOperation, RSN and WPAorWPS; any other ID, listed here or not, is
        /// stepped over using its length byte.
        /// </summary>
        private enum WL802Dot11IeId : byte
        {
            Ssid = 0,
            Supprates = 1,
            FHParamset = 2,
            DSParamset = 3,
            CFParamset = 4,
            Tim = 5,
            Ibss = 6,
            Country = 7,
            HopPatParams = 8,
            HopPatTable = 9,
            Request = 10,
            ChallengeTxt = 16,
            PowerCap = 33,
            Channels = 36,
            MeasureMReq = 38,
            MeasureMRep = 39,
            Quiet = 40,
            IBssDfs = 41,
            ErpInfo = 42,
            HTCapabilities = 45,
            RSN = 48,
            ExSuppRates = 50,
            PowerConstraint = 52,
            HTOperation = 61,
            SecondaryChannelOffset = 62,
            BssCoexistence20_40 = 72,
            IntolerantChannelReport20_40 = 73,
            OverlappingBssScanParameters = 74,
            ExtendedCapabilities = 127,
            /// <summary>
            /// ID 221 is shared, so DecodeIEInfos tells the WPA and WPS cases apart by the four
            /// bytes that follow the header.
            /// </summary>
            WPAorWPS = 221,
        }

        /// <summary>
        /// Masks for the capabilities field after the AKM list in WPA and RSN elements. GROUPFLAG
        /// picks bit 1, and the replay bits are bits 2–3, taken by shifting right by
        /// REPLAYBITSSHIFT and masking with REPLAYBITS. Example: byte 0x0E gives a GROUPFLAG result
        /// of 2 and replay bits 3.
        /// </summary>
        private enum WL802Dot11WpaConst : byte
        {
            GROUPFLAG = 0x2,
            REPLAYBITSSHIFT = 2,
            REPLAYBITS = 0x3,
        }

        /// <summary>
        /// Attribute types of the TLV records inside a WPS element, built from the big-endian first
        /// two bytes of each record header. TLVValueToWpsInfoData stores a few of them; records of
        /// every other type are read and then dropped.
        /// </summary>
        private enum WLWPSAttribTypeIds : ushort
        {
            APChannel = 0x1001,
            AssociationState = 0x1002,
            AuthenticationType = 0x1003,
            AuthenticationTypeFlags = 0x1004,
            Authenticator = 0x1005,
            // Reserved 0x1006
            // Reserved 0x1007
            ConfigMethods = 0x1008,
            ConfigurationError = 0x1009,
            ConfirmationURL4 = 0x100A,
            ConfirmationURL6 = 0x100B,
            ConnectionType = 0x100C,
            ConnectionTypeFlags = 0x100D,
            Credential = 0x100E,
            DeviceName = 0x1011,
            DevicePasswordID = 0x1012,
            EHash1 = 0x1014,
            EHash2 = 0x1015,
            ESNonce1 = 0x1016,
            ESNonce2 = 0x1017,
            EncryptedSettings = 0x1018,
            EncryptionType = 0x100F,
            EncryptionTypeFlags = 0x1010,
            // Reserved 0x1013
            EnrolleeNonce = 0x101A,
            FeatureID = 0x101B,
            Identity = 0x101C,
            IdentityProof = 0x101D,
            KeyWrapAuthenticator = 0x101E,
            KeyIdentifier = 0x101F,
            MACAddress = 0x1020,
            Manufacturer = 0x1021,
            MessageType = 0x1022,
            ModelName = 0x1023,
            ModelNumber = 0x1024,
            // Reserved 0x1019
            NetworkIndex = 0x1026,
            NetworkKey = 0x1027,
            NetworkKeyIndex = 0x1028,
            NewDeviceName = 0x1029,
            NewPassword = 0x102A,
            // Reserved 0x102B
            OOBDevicePassword = 0x102C,
            OSVersion = 0x102D,
            // Reserved 0x102E
            PowerLevel = 0x102F,
            PSKCurrent = 0x1030,
            PSKMax = 0x1031,
            PublicKey = 0x1032,
            RadioEnabled = 0x1033,
            Reboot = 0x1034,
            RegistrarCurrent = 0x1035,
            RegistrarEstablished = 0x1036,
            RegistrarList = 0x1037,
            RegistrarMax = 0x1038,
            RegistrarNonce = 0x1039,
            RequestType = 0x103A,
            ResponseType = 0x103B,
            RFBands = 0x103C,
            RHash1 = 0x103D,
            RHash2 = 0x103E,
            RSNonce1 = 0x103F,
            RSNonce2 = 0x1040,
            SelectedRegistrar = 0x1041,
            SerialNumber = 0x1042,
            WiFiProtectedSetupState = 0x1044,
            SSID = 0x1045,
            TotalNetworks = 0x1046,
            UUIDE = 0x1047,
            UUIDR = 0x1048,
            VendorExtension = 0x1049,
            Version = 0x104A,
            XDot509CertificateRequest = 0x104B,
            XDot509Certificate = 0x104C,
            EAPIdentity = 0x104D,
            MessageCounter = 0x104E,
            PublicKeyHash = 0x104F,
            RekeyKey = 0x1050,
            KeyLifetime = 0x1051,
            PermittedConfigMethods = 0x1052,
            SelectedRegistrarConfigMethods = 0x1053,
            PrimaryDeviceType = 0x1054,
            SecondaryDeviceTypeList = 0x1055,
            PortableDevice = 0x1056,
            APSetupLocked = 0x1057,
            ApplicationExtension = 0x1058,
            EAPType = 0x1059,
            // Reserved 0x105A
            // Reserved 0x105B
            // Reserved 0x105C
            // Reserved 0x105D
            // Reserved 0x105E
            // Reserved 0x105F
            InitializationVector = 0x1060,
            KeyProvidedAutomatically = 0x1061,
            WL802Dot1XEnabled = 0x1062,
            AppSessionKey = 0x1063,
            WEPTransmitKey = 0x1064,
            /// <summary>
            /// Not a real attribute type: GetNextTLVValue reports it when no record could be read.
            /// </summary>
            Unknown = 0xFFFF,
        }

        #endregion // Enumerations

        #region Structures used for binary mapping

        /// <summary>
        /// Fixed fields before the variable elements: an 8-byte timestamp, beacon interval and
        /// capabilities, 12 bytes under the default sequential layout. GetIEsFromBSSIDInfo steps
        /// over this size to reach the variable IEs.
        /// </summary>
        private struct Ndis802Dot11FixedIes
        {
            /// <summary>
            /// ByValArray with SizeConst 8 makes the marshaler treat the timestamp as 8 inline
            /// bytes rather than a reference.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Timestamp;
            public ushort BeaconInterval;
            public ushort Capabilities;
        };

        /// <summary>
        /// Two-byte header shared by all elements. Length counts only the bytes after these two, so
        /// an element takes Length + 2 bytes; its marshaled size of 2 serves as the header size
        /// throughout.
        /// </summary>
        private struct Ndis802Dot11VariableIeHeader
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
        };


        /// <summary>
        /// DS parameter set element mapped byte for byte with Pack = 1 into 3 bytes, Channel being
        /// the single payload byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct IeDSParamsetHeader
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
            public byte Channel;
        };

        /// <summary>
        /// Frequency-hopping parameter set element, 7 bytes with Pack = 1; DwellTime is marshaled
        /// in the platform's byte order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct IeFHParamsetHeader
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
            public ushort DwellTime;
            public byte HopSet;
            public byte HopPattern;
            public byte HopIndex;
        };


        /// <summary>
        /// HT capabilities element mapped with Pack = 1 into 28 bytes, 2 header bytes plus 26
        /// payload bytes; DecodeHTCapabilities maps it only when the element is at least that long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct IeHTCapabilitiesHeader
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
            /// <summary>
            /// Marshaled as a 16-bit value in the platform's byte order, so on little-endian
            /// machines the SupportedChannelWidth bit (0x2) comes from the first payload byte.
            /// </summary>
            public WLHtCapInfo Capabilities;
            public byte AMPDUParameters;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SupportedMCSSet;
            public ushort HTExtendedCap;
            public uint TransmitBeamformingCap;
            public byte ASELCap;
        }

        /// <summary>
        /// HT operation element mapped with Pack = 1 into 24 bytes, 2 header bytes plus 22 payload
        /// bytes; the decoder uses PrimaryChannel and Flags1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct IeHTOperationHeader
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
            public byte PrimaryChannel;
            public WLHTOperationFlags1 Flags1;
            public ushort Flags2;
            public ushort Flags3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] BasicMCSSet;
        }

        /// <summary>
        /// Start of a vendor element: ID, length and the four bytes after them, 6 bytes in all.
        /// DecodeIEInfos compares Oui with two fixed arrays to pick the WPA or the WPS decoder.
        /// </summary>
        private struct IeRsnWpaHeader
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Oui;
        };

        /// <summary>
        /// Start of an RSN element: ID, length and a 16-bit version. The ushort falls at offset 2
        /// without padding, so the struct is 4 bytes.
        /// </summary>
        private struct IeRsnWpa2Header
        {
            public WL802Dot11IeId ElementID;
            public byte Length;
            public ushort Version;
        };

        /// <summary>
        /// Four raw bytes read at a computed offset, used for each cipher and AKM selector
        /// comparison in DecodeIeRsn and DecodeIeWpa.
        /// </summary>
        private struct IeOui
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] oui;
        };

        /// <summary>
        /// Four-byte WPS TLV header. Type and length are big-endian, so they are kept as separate
        /// bytes and combined by the properties instead of being marshaled as ushorts in the
        /// platform's byte order.
        /// </summary>
        private struct IeWpsTlvHeader
        {
            private byte TypeHi;
            private byte TypeLo;
            private byte LengthHi;
            private byte LengthLo;

            public WLWPSAttribTypeIds Type
            {
                get
                {
                    // Example: type bytes 0x10 0x21 give (0x10 << 8) + 0x21 = 0x1021,
                    // Manufacturer. A value with no enum member is still cast and falls through to
                    // the switch's default.
                    return (WLWPSAttribTypeIds)(ushort)((TypeHi << 8) + TypeLo);
                }
            }
            public ushort Length
            {
                get
                {
                    // Example: length bytes 0x00 0x20 give 32. The maximum is 65535, and
                    // GetNextTLVValue checks it against the bytes left in the element.
                    return (ushort)((LengthHi << 8) + LengthLo);
                }
            }
        }

        #endregion // Structures used for binary mapping


        /// <summary>
        /// gets the pairwise encryption and security layer authentication from an bss entry
        /// </summary>
        /// <param name="bssAddress">the pointer to the bss entry in system memory</param>
        /// <param name="wpaEncryption">the encryption information taken from the bss entry</param>
        /// <param name="wpsData">the WPS (WiFi Protected Setup) data from the bss entry</param>
        /// <param name="chData">the channel parameters from the bss entry</param>
        /// <returns>if the given bss entry included security-related IE strutures, this returns true and the parameters are filled with information. otherwise, this returns false.</returns>
        public static bool GetIEsFromBssEntry(long bssAddress, out WL802Dot11WpaEncryption wpaEncryption, out WLWpsInfoData wpsData, out WlanBssidChannelData chData)
        {
            bool rv = false;

            // All three outputs stay null when the IE area is too small for one element. Otherwise
            // DecodeIEInfos replaces them, and chData then comes back as a new object.
            wpaEncryption = null;
            wpsData = null;
            chData = null;

            try
            {
                // Copies the record header from the raw address, so bssAddress must point at
                // readable memory holding a WlanBssEntry.
                WlanBssEntry bssEntry = (WlanBssEntry)Marshal.PtrToStructure(new System.IntPtr(bssAddress), typeof(WlanBssEntry));

                // The block must exceed one 2-byte element header; with ulIeSize of 2 or less
                // nothing is decoded and false is returned.
                if (bssEntry.ulIeSize > ((long)Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader))))
                {
                    // The IE block lies ulIeOffset bytes past the start of the record, and
                    // ulIeSize bounds every later read.
                    long pIeAddress = (bssAddress + bssEntry.ulIeOffset);
                    long remainingIeLen = bssEntry.ulIeSize;

                    rv = DecodeIEInfos(pIeAddress, remainingIeLen, out wpaEncryption, out wpsData, out chData);
                }
            }
            catch (AccessViolationException e)
            {
                throw e;
            }

            return rv;
        }

        /// <summary>
        /// gets the pairwise encryption and security layer authentication from an BSSID
        /// </summary>
        /// <param name="bssidAddress">the pointer to the bss entry in system memory</param>
        /// <param name="wpaEncryption">the encryption information taken from the bss entry</param>
        /// <param name="wpsData">the WPS (WiFi Protected Setup) data from the bss entry</param>
        /// <param name="chData">the channel parameters from the bss entry</param>
        /// <returns>
        /// if the given bss entry included security-related IE strutures, this returns true and the parameters are filled with information. otherwise, this returns false.
        /// </returns>
		public static bool GetIEsFromBSSIDInfo(long bssidAddress, out WL802Dot11WpaEncryption wpaEncryption, out WLWpsInfoData wpsData, out WlanBssidChannelData chData )
		{
			// Each early return below leaves all three outputs null, chData included, whereas
			// reaching DecodeIEInfos always yields a non-null chData.
			bool rv  = false;

 			wpaEncryption = null;
            wpsData = null;
            chData = null;

			try
			{
				// Length is the total size of the record and IELength the size of the IE area
				// after its header. Example: with IELength 60, the variable elements start 12
				// bytes into that area and 48 bytes remain for DecodeIEInfos.
				NdisWlanBssidExHeader ndisBssid = (NdisWlanBssidExHeader)Marshal.PtrToStructure(new System.IntPtr(bssidAddress), typeof(NdisWlanBssidExHeader));

				// if IELength is bigger than the Length value, something must go wrong
				if ((long)ndisBssid.IELength > (long)ndisBssid.Length)
					return rv;

				// if ulIeSize is too large (compared with the size of IBssInfoArray minus the NDIS_WLAN_BSSID_EX header): return
				long remainingBssidLen = (long)ndisBssid.Length - Marshal.SizeOf(ndisBssid);
				// IELength must fit in what follows the header; if the header took 120 bytes of a
				// 300-byte record, an IELength of 200 would be rejected.
				if ((long)ndisBssid.IELength > remainingBssidLen)
					return rv;

				// The IE area has to hold at least the 12 fixed bytes that come before the
				// variable elements.
				if ((long)ndisBssid.IELength < Marshal.SizeOf(typeof(Ndis802Dot11FixedIes)))
					return rv;

				// seek the pointer to the IE structure
				long pIeAddress = (bssidAddress + Marshal.SizeOf(ndisBssid));
                Marshal.PtrToStructure(new System.IntPtr(pIeAddress), typeof(Ndis802Dot11FixedIes));

				// move the pointer for the IE struct to the next reference block
				pIeAddress += Marshal.SizeOf(typeof(Ndis802Dot11FixedIes));

				// reduce the remaining bytes by the bytes already read
				long remainingIeLen = (long)ndisBssid.IELength - Marshal.SizeOf(typeof(Ndis802Dot11FixedIes));

				// decode the IEs
                rv = DecodeIEInfos(pIeAddress, remainingIeLen, out wpaEncryption, out wpsData, out chData);
			}
			catch(AccessViolationException e)
			{
                throw e;
			}

			return rv;
		}

        /// <summary>
        /// Walks the chain of elements from pAddress across remainingIeLen bytes and sends each one
        /// by ID to a decoder that fills the shared outputs. The result is the OR of the decoder
        /// results, so true means at least one element decoded. Whichever of RSN or WPA decodes
        /// first is kept; a later WPS element replaces earlier WPS data.
        /// </summary>
        private static bool DecodeIEInfos(long pAddress, long remainingIeLen, out WL802Dot11WpaEncryption wpaEncryption, out WLWpsInfoData wpsData, out WlanBssidChannelData chData)
        {
            bool rv = false;

            wpaEncryption = null;
            wpsData = null;
            // Created up front so the channel decoders can fill it by ref; it is returned non-null
            // even when no channel element occurs.
            chData = new WlanBssidChannelData();

            // A block of 2 bytes or less cannot hold a header plus payload, so nothing is read and
            // false is returned.
            if (remainingIeLen > Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader)))
            {
                // decode each IE block

                long pIeAddress = pAddress;

                Ndis802Dot11VariableIeHeader ieHeader = (Ndis802Dot11VariableIeHeader)Marshal.PtrToStructure(new System.IntPtr(pIeAddress), typeof(Ndis802Dot11VariableIeHeader));

                // Runs only while the current element, header plus Length, fits in the bytes left;
                // an element claiming more than that ends the walk. Example: with 10 bytes left,
                // an element of ID 3 and Length 1 needs 3 bytes and is decoded.
                while (remainingIeLen >= (((long)ieHeader.Length) + Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader))))
                {
                    long iePlusHeaderLen;
                    switch (ieHeader.ElementID)
                    {
                        case WL802Dot11IeId.DSParamset:
                            rv |= DecodeIeDSParamset(pIeAddress, ieHeader, ref chData);
                            break;
                        case WL802Dot11IeId.HTCapabilities:
                            rv |= DecodeHTCapabilities(pIeAddress, ieHeader, ref chData);
                            break;
                        case WL802Dot11IeId.HTOperation:
                            rv |= DecodeHTOperation(pIeAddress, ieHeader, ref chData);
                            break;
						// This branch and the WPA branch both test wpaEncryption for null, so the
						// first of the two elements in the chain wins.
						case WL802Dot11IeId.RSN:
                            // is the wpa encryption info not set yet? => get RSN (==WPA2) security layer information from the IE
                            if ( null == wpaEncryption )
                                rv |= DecodeIeRsn(pIeAddress, ieHeader, out wpaEncryption);
							break;
						case WL802Dot11IeId.WPAorWPS:
                            // The four bytes after a vendor element's header are compared with
                            // these arrays to select DecodeIeWpa or DecodeIeWps.
                            byte[] teleKomisOUI = {0x00, 0x50, 0xF2, 0x01};
                            byte[] microsoftOUI = {0x00, 0x50, 0xF2, 0x04};

							// read out full IE of the security layer authentication
                            int iIeSize = ieHeader.Length + Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader));
                            // The element must hold the 6-byte IeRsnWpaHeader before its four
                            // signature bytes can be compared; shorter ID-221 elements are
                            // skipped.
                            if (iIeSize >= Marshal.SizeOf(typeof(IeRsnWpaHeader)))
                            {
                                IeRsnWpaHeader wpaRsnIeHeader = (IeRsnWpaHeader)Marshal.PtrToStructure(new System.IntPtr(pIeAddress), typeof(IeRsnWpaHeader));

                                // WPA is decoded only while no encryption info exists. WPS is
                                // decoded for each matching element, and every decode replaces
                                // wpsData with a new object.
                                if (ArrayHelper.CompareByteArrays(wpaRsnIeHeader.Oui, teleKomisOUI) && wpaEncryption == null)
                                {
                                    rv |= DecodeIeWpa(pIeAddress, iIeSize, out wpaEncryption);
                                }
                                else if (ArrayHelper.CompareByteArrays(wpaRsnIeHeader.Oui, microsoftOUI))
                                {
                                    rv |= DecodeIeWps(pIeAddress, iIeSize, out wpsData);
                                }
                            }
							break;
                    }

                    // move to the next IE block
                    iePlusHeaderLen = Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader)) + ieHeader.Length;
                    pIeAddress += iePlusHeaderLen;
                    remainingIeLen -= iePlusHeaderLen;

                    // The next header is read only when more than 2 bytes remain, so with exactly
                    // 2 bytes or fewer left the walk stops.
                    if (remainingIeLen <= Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader)))
                        break; // no more IE left in this block: break

                    ieHeader = (Ndis802Dot11VariableIeHeader)Marshal.PtrToStructure(new System.IntPtr(pIeAddress), typeof(Ndis802Dot11VariableIeHeader));
                }
            }

            return rv;
        }

        /// <summary>
        /// Copies the channel byte of a DS parameter set element. The element must be at least 3
        /// bytes (Length 1 or more); otherwise chData is unchanged and false is returned.
        /// </summary>
        private static bool DecodeIeDSParamset(long pAddress, Ndis802Dot11VariableIeHeader ieHeader, ref WlanBssidChannelData chData)
        {
            bool rv = false;

            int iIeSize = ieHeader.Length + Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader));
            if (iIeSize >= Marshal.SizeOf(typeof(IeDSParamsetHeader)))
            {
                IeDSParamsetHeader dsParamHeader = (IeDSParamsetHeader)Marshal.PtrToStructure(new System.IntPtr(pAddress), typeof(IeDSParamsetHeader));

                chData.Channel = dsParamHeader.Channel;
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// Marks the BSS as 802.11n when an HT capabilities element of at least 28 bytes (Length 26
        /// or more) is present, and sets Supports40Mhz from the channel-width bit. Shorter elements
        /// leave chData untouched and return false.
        /// </summary>
        private static bool DecodeHTCapabilities(long pAddress, Ndis802Dot11VariableIeHeader ieHeader, ref WlanBssidChannelData chData)
        {
            bool rv = false;

            int iIeSize = ieHeader.Length + Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader));
            if (iIeSize >= Marshal.SizeOf(typeof(IeHTCapabilitiesHeader)))
            {
                IeHTCapabilitiesHeader htCapaHeader = (IeHTCapabilitiesHeader)Marshal.PtrToStructure(new System.IntPtr(pAddress), typeof(IeHTCapabilitiesHeader));

                chData.Is802Dot11N = true;
                // Example: capabilities 0x016E have bit 0x2 set, so Supports40Mhz is true, while
                // 0x016C gives false.
                chData.Supports40Mhz = (htCapaHeader.Capabilities & WLHtCapInfo.SupportedChannelWidth) != 0;
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// Reads the primary channel, the channel-width bit and the secondary channel offset from
        /// an HT operation element of at least 24 bytes (Length 22 or more); a shorter element
        /// changes nothing.
        /// </summary>
        private static bool DecodeHTOperation(long pAddress, Ndis802Dot11VariableIeHeader ieHeader, ref WlanBssidChannelData chData)
        {
            bool rv = false;

            int iIeSize = ieHeader.Length + Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader));
            if (iIeSize >= Marshal.SizeOf(typeof(IeHTOperationHeader)))
            {
                IeHTOperationHeader htOpHeader = (IeHTOperationHeader)Marshal.PtrToStructure(new System.IntPtr(pAddress), typeof(IeHTOperationHeader));

                chData.PrimaryChannel = htOpHeader.PrimaryChannel;
                // Example: Flags1 0x05 has bit 0x4 set, so Allows40Mhz is true, and its offset
                // bits 0b01 give Above below.
                chData.Allows40Mhz = (htOpHeader.Flags1 & WLHTOperationFlags1.STAChannelWidth) != 0;

                // In debug builds this assertion fails only for offset bits 0b10, the one pattern
                // with no named value.
                Debug.Assert((WLHTOperationFlags1.SecChannelNotPresent == (htOpHeader.Flags1 & WLHTOperationFlags1.SecChannelOffsetFlags)) ||
                             (WLHTOperationFlags1.SecChannelAbove == (htOpHeader.Flags1 & WLHTOperationFlags1.SecChannelOffsetFlags)) ||
                             (WLHTOperationFlags1.SecChannelBelow == (htOpHeader.Flags1 & WLHTOperationFlags1.SecChannelOffsetFlags)));

                // The flags are compared as bytes after masking with 0x3: 0b01 maps to Above, 0b11
                // to Below, and 0b00 or 0b10 to NotAvailable.
                if ((byte)WLHTOperationFlags1.SecChannelOffsetFlag1 == ((byte)htOpHeader.Flags1 & (byte)WLHTOperationFlags1.SecChannelOffsetFlags))   // "0b01"
                {
                    chData.SecondaryChannelOffs = WLSecChannelOffsets.Above;
                }
                else if ((byte)WLHTOperationFlags1.SecChannelOffsetFlags == ((byte)htOpHeader.Flags1 & (byte)WLHTOperationFlags1.SecChannelOffsetFlags)) // "0b11"
                {
                    chData.SecondaryChannelOffs = WLSecChannelOffsets.Below;
                }
                else
                {
                    chData.SecondaryChannelOffs = WLSecChannelOffsets.NotAvailable;
                }

                rv = true;
            }
            return rv;
        }


        /// <summary>
        /// Decodes an RSN element into a WL802Dot11WpaEncryption. Offsets count from the ID byte:
        /// version at 2, group cipher at 4, pairwise count at 8 and pairwise list from 10, then AKM
        /// count, AKM list and capabilities. Each optional part is read only if the element reaches
        /// it, so missing parts keep the defaults. Returns false and null unless the version is 1
        /// and Length is at least 6.
        /// </summary>
        private static bool DecodeIeRsn(long pAddress, Ndis802Dot11VariableIeHeader ieHeader, out WL802Dot11WpaEncryption wpaEncryption)
        {
            bool rv = false;

            wpaEncryption = null;

            int i = 0;
            int tsc = 0;
            int iIeSize;
            long dwOffset;

            // OUIs to compare the pairwise cipher suite against

            byte[] grcisu = {0x00, 0x0F, 0xAC, 0x00};
            // Selectors read from the element are compared with these arrays; a selector that
            // matches none keeps the default or is skipped without being counted.
            byte[] wep40 = {0x00, 0x0F, 0xAC, 0x01};
            byte[] tkip = {0x00, 0x0F, 0xAC, 0x02};
            byte[] ccmp = { 0x00, 0x0F, 0xAC, 0x04 };
            byte[] wep104 = {0x00, 0x0F, 0xAC, 0x05};

			iIeSize = ieHeader.Length + Marshal.SizeOf(typeof(Ndis802Dot11VariableIeHeader));

			// read out full IE of the security layer authentication
            if (iIeSize >= Marshal.SizeOf(typeof(IeRsnWpa2Header)))
            {
                // Maps ID, Length and the 16-bit version, the version being read in the platform's
                // byte order.
                IeRsnWpa2Header wpa2RsnIeHeader = (IeRsnWpa2Header)Marshal.PtrToStructure(new System.IntPtr(pAddress), typeof(IeRsnWpa2Header));

                // check for WPA2-RSN IE that has a length greater 6

                if ((wpa2RsnIeHeader.Length + 2) == iIeSize && wpa2RsnIeHeader.Length >= 6 && wpa2RsnIeHeader.ElementID == WlanIEDecoder.WL802Dot11IeId.RSN && wpa2RsnIeHeader.Version == 1)
                {
                    // version SHOULD be 1 and length SHOULD be anything greater than 6

                    wpaEncryption = new WL802Dot11WpaEncryption();
                    // Defaults for absent fields: TKIP group and pairwise cipher, one 802.1X AKM,
                    // group flag 0 and replay index 2. Example: a 6-byte payload holds only
                    // version and group cipher, so the pairwise and AKM defaults stay.
                    wpaEncryption.bIsWpa2RsnIe = true;
                    wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Tkip;							// Set TKIP is default
                    wpaEncryption.aeUnicastEncType[0] = WL802Dot11WpaCipsuiteSel.Tkip;
                    wpaEncryption.iUnicastEncTypeCount = 1;
                    wpaEncryption.aeAuthType[0] = WL802Dot11WpaAkm.Ieee802Dot1X;								// Set 802.1X authentication is default
                    wpaEncryption.iAuthTypeCount = 1;
                    wpaEncryption.iUnicastasgroup = 0;
                    wpaEncryption.iReplayIndex = 2;

                    // get the multicast encryption info: sample contains TKIP

                    dwOffset = 4;
                    if (iIeSize >= dwOffset + 4)
                    {
                        // Group cipher selector at bytes 4–7; a selector that matches none, grcisu
                        // included, leaves the TKIP default.
                        IeOui iIeOui = (IeOui)Marshal.PtrToStructure(new System.IntPtr(pAddress + dwOffset), typeof(IeOui));

                        // OUI is either "\x00\x0F\xAC\x00" or "\x00\x0F\xAC\x01" or "\x00\x0F\xAC\x02" or "\x00\x0F\xAC\x04"
                        if (ArrayHelper.CompareByteArrays(iIeOui.oui, wep40))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Wep40;
                        else if (ArrayHelper.CompareByteArrays(iIeOui.oui, tkip))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Tkip;
                        else if (ArrayHelper.CompareByteArrays(iIeOui.oui, ccmp))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Ccmp;
                        else if (ArrayHelper.CompareByteArrays(iIeOui.oui, wep104))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Wep104;
                    }

                    // get the pairwise encryption info: sample contains TKIP

                    dwOffset = 8;
                    if (iIeSize >= dwOffset + 2)
                    {
                        // Pairwise count at bytes 8–9 in the platform's byte order. Once this
                        // field exists, iUnicastEncTypeCount becomes the number of matched
                        // entries, which can be 0 and then replaces the default of 1.
                        short count = Marshal.ReadInt16(new System.IntPtr(pAddress + dwOffset));

                        tsc = 0;
                        // At most four entries are stored, because the loop stops when tsc reaches
                        // 4; a count of 0 or a negative count stores none and leaves i at 0.
                        for (i = 0; (i < count && tsc < 4); i++)
                        {
                            // Entry i sits at 10 + 4i; two entries occupy bytes 10–13 and 14–17.
                            // The loop ends early if an entry would run past the element.
                            dwOffset = 10 + (i * 4);
                            if (iIeSize < dwOffset + 4)
                                break;

                            IeOui iIeOui = (IeOui)Marshal.PtrToStructure(new System.IntPtr(pAddress + dwOffset), typeof(IeOui));

                            // OUI is either "\x00\x0F\xAC\x00" or "\x00\x0F\xAC\x02" or "\x00\x0F\xAC\x04"
                            if (ArrayHelper.CompareByteArrays(iIeOui.oui, grcisu))
                                wpaEncryption.aeUnicastEncType[tsc++] = WL802Dot11WpaCipsuiteSel.UseGrcisu;
                            else if (ArrayHelper.CompareByteArrays(iIeOui.oui, tkip))
                                wpaEncryption.aeUnicastEncType[tsc++] = WL802Dot11WpaCipsuiteSel.Tkip;
                            else if (ArrayHelper.CompareByteArrays(iIeOui.oui, ccmp))
                                wpaEncryption.aeUnicastEncType[tsc++] = WL802Dot11WpaCipsuiteSel.Ccmp;
                        }

                        wpaEncryption.iUnicastEncTypeCount = tsc;
                    }


                    // get the AKM authentication schemes: sample contains 802.1X
                    int iUnicastEncTypeCount = i;

                    // i is the number of pairwise entries stepped over, or 0 when the count was
                    // missing, so the AKM count sits at 10 + 4i; with one pairwise entry that is
                    // bytes 14–15.
                    dwOffset = 10 + (iUnicastEncTypeCount * 4);
                    if (iIeSize >= dwOffset + 2)
                    {
                        int count = Marshal.ReadInt16(new System.IntPtr(pAddress + dwOffset));
                        
                        tsc = 0;
                        for (i = 0; (i < count && tsc < 4); i++)
                        {
                            // AKM entry i follows the two-byte AKM count, at 12 + 4 × (pairwise
                            // entries + i); with one pairwise and one AKM entry that is bytes
                            // 16–19.
                            dwOffset = 12 + ((iUnicastEncTypeCount + i) * 4);
                            if (iIeSize < dwOffset + 4)
                                break;

                            // A selector equal to the wep40 array maps to Ieee802Dot1X and one
                            // equal to tkip maps to Psk, the cipher arrays being reused for this.
                            // Any other selector is skipped without being counted.
                            IeOui iIeOui = (IeOui)Marshal.PtrToStructure(new System.IntPtr(pAddress + dwOffset), typeof(IeOui));
                            
                            // OUI is either "\x00\x0F\xAC\x01" or "\x00\x0F\xAC\x02"
                            if (ArrayHelper.CompareByteArrays(iIeOui.oui, wep40))
                                wpaEncryption.aeAuthType[tsc++] = WL802Dot11WpaAkm.Ieee802Dot1X;
                            else if (ArrayHelper.CompareByteArrays(iIeOui.oui, tkip))
                                wpaEncryption.aeAuthType[tsc++] = WL802Dot11WpaAkm.Psk;
                        }

                        // Unlike the pairwise count, the AKM count replaces the default only when
                        // at least one entry matched, so an unmatched list keeps the single 802.1X
                        // default.
                        if (tsc > 0)
                        {
                            wpaEncryption.iAuthTypeCount = tsc;
                        }

                        // get the supported capabilities bitfield
                        int iAuthTypeCount = i;

                        // Capabilities follow the AKM list: one pairwise and one AKM entry put
                        // them at 12 + 8 = 20. The check requires both bytes of the field, but
                        // only the first is read.
                        dwOffset = 12 + ((iUnicastEncTypeCount + iAuthTypeCount) * 4);
                        if (iIeSize >= dwOffset + 2)
                        {
                            byte capabilities = Marshal.ReadByte(new System.IntPtr(pAddress + dwOffset));
                            wpaEncryption.iUnicastasgroup = (int)(capabilities & (byte)WlanIEDecoder.WL802Dot11WpaConst.GROUPFLAG);
                            // The replay index is 2 shifted left by the two replay bits, so bit
                            // values 0 to 3 give 2, 4, 8 or 16. Example: byte 0x0C gives (0x0C >>
                            // 2) & 3 = 3 and 2 << 3 = 16. GROUPFLAG keeps the raw bit, so
                            // iUnicastasgroup is 0 or 2.
                            wpaEncryption.iReplayIndex = 2 << ((capabilities >> (int)WlanIEDecoder.WL802Dot11WpaConst.REPLAYBITSSHIFT) & (byte)WlanIEDecoder.WL802Dot11WpaConst.REPLAYBITS);
                        }
                    }
                    // Reached once version and length passed, whether or not the optional parts
                    // were present.
                    rv = true;
                }
            }

            return rv;
        }

        /// <summary>
        /// Decodes a WPA vendor element with the RSN field order, shifted by the four bytes after
        /// the header: version at 6, group cipher at 8, pairwise count at 12 and list from 14, then
        /// AKM count, list and capabilities. iIeRsnStructLength is the full element size, header
        /// included. Returns false and null unless the version is 1; missing trailing parts keep
        /// the defaults.
        /// </summary>
        private static bool DecodeIeWpa(long pAddress, int iIeRsnStructLength, out WL802Dot11WpaEncryption wpaEncryption)
        {
            bool rv = false;

            wpaEncryption = null;

            int i = 0;
            int tsc = 0;
            long dwOffset;

            // OUIs to compare the pairwise cipher suite against

            byte[] grcisu = {0x00, 0x50, 0xF2, 0x00};
            // These arrays differ from the RSN arrays in their first three bytes, so a selector
            // from an RSN element never matches here.
            byte[] wep40 = {0x00, 0x50, 0xF2, 0x01};
            byte[] tkip = {0x00, 0x50, 0xF2, 0x02};
            byte[] ccmp = { 0x00, 0x50, 0xF2, 0x04 };
            byte[] wep104 = {0x00, 0x50, 0xF2, 0x05};

            // see if the IE struct has the "supplicant struct version" set to 1:

            dwOffset = 6;
            // The version is read as a signed 16-bit value in the platform's byte order and
            // widened; only 1 is accepted.
            if (iIeRsnStructLength >= dwOffset + 2)
            {
                UInt32 SuppVersion = (UInt32)Marshal.ReadInt16(new System.IntPtr(pAddress + dwOffset));

                if (1 == SuppVersion)
                {
                    // Same defaults as the RSN decoder; bIsWpa2RsnIe false marks the result as
                    // coming from this element.
                    wpaEncryption = new WL802Dot11WpaEncryption();
                    wpaEncryption.bIsWpa2RsnIe = false;
                    wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Tkip;							// Set TKIP is default
                    wpaEncryption.aeUnicastEncType[0] = WL802Dot11WpaCipsuiteSel.Tkip;
                    wpaEncryption.iUnicastEncTypeCount = 1;
                    wpaEncryption.aeAuthType[0] = WL802Dot11WpaAkm.Ieee802Dot1X;								// Set 802.1X authentication is default
                    wpaEncryption.iAuthTypeCount = 1;
                    wpaEncryption.iUnicastasgroup = 0;
                    wpaEncryption.iReplayIndex = 2;

                    // get the multicast encryption info: sample contains TKIP

                    dwOffset = 8;   // skip two bytes of "supplicant struct version"
                    // Group cipher at bytes 8–11, so the element needs at least 12 bytes for it.
                    if (iIeRsnStructLength >= dwOffset + 4)
                    {
                        IeOui iIeOui = (IeOui)Marshal.PtrToStructure(new System.IntPtr(pAddress + dwOffset), typeof(IeOui));

                        // OUI is either "\x00\x50\xF2\x00" or "\x00\x50\xF2\x01" or "\x00\x50\xF2\x02" or "\x00\x50\xF2\x04"
                        if (ArrayHelper.CompareByteArrays(iIeOui.oui, wep40))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Wep40;
                        else if (ArrayHelper.CompareByteArrays(iIeOui.oui, tkip))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Tkip;
                        else if (ArrayHelper.CompareByteArrays(iIeOui.oui, ccmp))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Ccmp;
                        else if (ArrayHelper.CompareByteArrays(iIeOui.oui, wep104))
                            wpaEncryption.eMulticastEncType = WL802Dot11WpaCipsuiteSel.Wep104;
                    }

                    // get the pairwise encryption info: sample contains TKIP

                    dwOffset = 12;   // skip four bytes of "group cipher suite OUI"
                    // Pairwise count at bytes 12–13. Once present it sets iUnicastEncTypeCount to
                    // the matched entries, which can be 0.
                    if (iIeRsnStructLength >= dwOffset + 2)
                    {
                        short count = Marshal.ReadInt16(new System.IntPtr(pAddress + dwOffset));

                        tsc = 0;
                        // At most four entries are stored; a count of 0 or a negative count skips
                        // the loop and leaves i at 0. Example: two entries take bytes 14–17 and
                        // 18–21.
                        for (i = 0; (i < count && tsc < 4); i++)
                        {
                            dwOffset = 14 + (i * 4);    // offset into the "pairwise cipher suite OUI[]" array
                            if (iIeRsnStructLength < dwOffset + 4)
                                break;

                            IeOui iIeOui = (IeOui)Marshal.PtrToStructure(new System.IntPtr(pAddress + dwOffset), typeof(IeOui));

                            // OUI is either "\x00\x50\xF2\x00" or "\x00\x50\xF2\x02" or "\x00\x50\xF2\x04"
                            if (ArrayHelper.CompareByteArrays(iIeOui.oui, grcisu))
                                wpaEncryption.aeUnicastEncType[tsc++] = WL802Dot11WpaCipsuiteSel.UseGrcisu;
                            else if (ArrayHelper.CompareByteArrays(iIeOui.oui, tkip))
                                wpaEncryption.aeUnicastEncType[tsc++] = WL802Dot11WpaCipsuiteSel.Tkip;
                            else if (ArrayHelper.CompareByteArrays(iIeOui.oui, ccmp))
                                wpaEncryption.aeUnicastEncType[tsc++] = WL802Dot11WpaCipsuiteSel.Ccmp;
                        }

                        wpaEncryption.iUnicastEncTypeCount = tsc;
                    }

                    // get the AKM authentication schemes: sample contains 802.1X
                    int iUnicastEncTypeCount = i;       // remember 'amount of unicast entries'

                    dwOffset = 14 + (iUnicastEncTypeCount * 4); // offset to 'amount of AKM schemes'
                    if (iIeRsnStructLength >= dwOffset + 2)
                    {
                        // With one pairwise entry, the AKM count is at bytes 18–19 and the first
                        // AKM entry at 20–23.
                        short count = Marshal.ReadInt16(new System.IntPtr(pAddress + dwOffset));

                        tsc = 0;
                        for (i = 0; (i < count && tsc < 4); i++)
                        {
                            dwOffset = 16 + ((iUnicastEncTypeCount + i) * 4); //  offset into the "AKM cipher suite OUI[]" array
                            if (iIeRsnStructLength < dwOffset + 4)
                                break;

                            IeOui iIeOui = (IeOui)Marshal.PtrToStructure(new System.IntPtr(pAddress + dwOffset), typeof(IeOui));

                            // OUI is either "\x00\x50\xF2\x01" or "\x00\x50\xF2\x02"
                            if (ArrayHelper.CompareByteArrays(iIeOui.oui, wep40))
                                wpaEncryption.aeAuthType[tsc++] = WL802Dot11WpaAkm.Ieee802Dot1X;
                            else if (ArrayHelper.CompareByteArrays(iIeOui.oui, tkip))
                                wpaEncryption.aeAuthType[tsc++] = WL802Dot11WpaAkm.Psk;
                        }

                        // As in the RSN decoder, the default single 802.1X entry is replaced only
                        // when at least one AKM selector matched.
                        if (tsc > 0)
                        {
                            wpaEncryption.iAuthTypeCount = tsc;
                        }

                        // get the supported capabilities bitfield
                        int iAuthTypeCount = i;             // remember 'amount of authentication entries'

                        // Example: one pairwise and two AKM entries give 16 + 12 = 28, so the
                        // capabilities need an element of at least 30 bytes.
                        dwOffset = 16 + ((iUnicastEncTypeCount + iAuthTypeCount) * 4);
                        if (iIeRsnStructLength >= dwOffset + 2)
                        {
                            byte capabilities = Marshal.ReadByte(new System.IntPtr(pAddress + dwOffset));
                            wpaEncryption.iUnicastasgroup = (int)(capabilities & (byte)WlanIEDecoder.WL802Dot11WpaConst.GROUPFLAG);
                            // Same replay computation as for RSN: 2 << bits, giving 2 to 16.
                            wpaEncryption.iReplayIndex = 2 << ((capabilities >> (int)WlanIEDecoder.WL802Dot11WpaConst.REPLAYBITSSHIFT) & (byte)WlanIEDecoder.WL802Dot11WpaConst.REPLAYBITS);
                        }
                    }

                    // True once the version was 1, whatever optional parts were present.
                    rv = true;
                }
            }
            return rv;
        }

        /// <summary>
        /// Splits a WPS element into TLV records and stores the known ones in wpsData.
        /// iIeWpsStructLength is the full element size; records start after the ID, the length and
        /// the four signature bytes. wpsData is always a new object, but the result is true only if
        /// at least one record was read.
        /// </summary>
        private static bool DecodeIeWps(long pAddress, int iIeWpsStructLength, out WLWpsInfoData wpsData)
        {
            bool rv = false;
            wpsData = new WLWpsInfoData();

            // try to locate the first TLV block immediately after the Microsoft OUI which is at offset pAddress+6

            long tlvAddress = pAddress + 6;

            // Loops while bytes remain past tlvAddress. The length passed on is the element size
            // minus the bytes already consumed, e.g. 40 − 6 = 34 for the first record.
            while (iIeWpsStructLength > (tlvAddress - pAddress))
            {
                WLWPSAttribTypeIds type;
                byte[] value;

                // A record whose header or value would cross the element end stops the loop;
                // records already stored stay in wpsData.
                if (!GetNextTLVValue(tlvAddress, (iIeWpsStructLength - (int)(tlvAddress - pAddress)), out type, out value))
                    break;

                rv = true;
                TLVValueToWpsInfoData(type, value, ref wpsData);

                // Advances past the 4-byte header and the value, so a zero-length record still
                // moves the position by 4.
                tlvAddress += value.Length + Marshal.SizeOf(typeof(IeWpsTlvHeader));
            }

            return rv;
        }

        /// <summary>
        /// Stores one attribute value in the matching wpsData field, converting one-byte types with
        /// GetTlvByte, two-byte types with GetTlvShort and text with GetTlvString. Returns false
        /// for a null value or a byte or short value of the wrong size, and the field then keeps
        /// its earlier value. Types without their own action are ignored and return true.
        /// </summary>
        private static bool TLVValueToWpsInfoData(WLWPSAttribTypeIds type, byte[] value, ref WLWpsInfoData wpsData)
        {
            bool rv = true;
            ushort us;
            byte b;

            if (null == value)
            {
                rv = false;
            }
            else
            {
                switch (type)
                {
                    case WLWPSAttribTypeIds.ConfigMethods:
                        rv = GetTlvShort(value, out us);
                        if (rv)
                            wpsData.ConfigMethods = (WLWpsConfigMethods)us;
                        break;
                    case WLWPSAttribTypeIds.DeviceName:
                        // The field itself is the out argument, so GetTlvString sets it to null
                        // first and then to the decoded text.
                        rv = GetTlvString(value, out wpsData.DeviceName);
                        break;
                    case WLWPSAttribTypeIds.DevicePasswordID:
                        rv = GetTlvShort(value, out us);
                        if (rv)
                            wpsData.DevicePwdId = (WLWpsPasswordIdOptions)us;
                        break;
                    case WLWPSAttribTypeIds.Manufacturer:
                        rv = GetTlvString(value, out wpsData.Manufacturer);
                        break;
                    case WLWPSAttribTypeIds.ModelName:
                        rv = GetTlvString(value, out wpsData.ModelName);
                        break;
                    case WLWPSAttribTypeIds.ModelNumber:
                        rv = GetTlvString(value, out wpsData.ModelNumber);
                        break;
                    case WLWPSAttribTypeIds.ResponseType:
                        rv = GetTlvByte(value, out b);
                        if (rv)
                            wpsData.ResponseType = (WLWpsResponseType)b;
                        break;
                    case WLWPSAttribTypeIds.RFBands:
                        rv = GetTlvByte(value, out b);
                        if (rv)
                            wpsData.RFBands = (WLWpsRFBands)b;
                        break;
                    case WLWPSAttribTypeIds.SelectedRegistrar:
                        rv = GetTlvByte(value, out b);
                        // Any non-zero byte counts as true.
                        if (rv)
                            wpsData.SelectedRegistrar = (b != 0);
                        break;
                    case WLWPSAttribTypeIds.SerialNumber:
                        rv = GetTlvString(value, out wpsData.SerialNumber);
                        break;
                    case WLWPSAttribTypeIds.WiFiProtectedSetupState:
                        rv = GetTlvByte(value, out b);
                        if (rv)
                            wpsData.WpsState = (WLWpsConfigState)b;
                        break;
                    // UUIDE and PrimaryDeviceType store the value array as read, with no length
                    // check.
                    case WLWPSAttribTypeIds.UUIDE:
                        wpsData.UUIDE = value;
                        break;
                    case WLWPSAttribTypeIds.Version:
                        rv = GetTlvByte(value, out b);
                        if (rv)
                            wpsData.WpsVersion = b;
                        break;
                    case WLWPSAttribTypeIds.SelectedRegistrarConfigMethods:
                        rv = GetTlvShort(value, out us);
                        if (rv)
                            wpsData.SelectedRegistrarConfigMethods = (WLWpsConfigMethods)us;
                        break;
                    case WLWPSAttribTypeIds.PrimaryDeviceType:
                        wpsData.PrimaryDeviceType = value;
                        break;
                    // the following seem to have no meaning for network configuration
                    case WLWPSAttribTypeIds.APChannel:
                    case WLWPSAttribTypeIds.AssociationState:
                    case WLWPSAttribTypeIds.AuthenticationType:
                    case WLWPSAttribTypeIds.AuthenticationTypeFlags:
                    case WLWPSAttribTypeIds.Authenticator:
                    case WLWPSAttribTypeIds.ConfigurationError:
                    case WLWPSAttribTypeIds.ConfirmationURL4:
                    case WLWPSAttribTypeIds.ConfirmationURL6:
                    case WLWPSAttribTypeIds.ConnectionType:
                    case WLWPSAttribTypeIds.ConnectionTypeFlags:
                    case WLWPSAttribTypeIds.Credential:
                    case WLWPSAttribTypeIds.EncryptionType:
                    case WLWPSAttribTypeIds.EncryptionTypeFlags:
                    case WLWPSAttribTypeIds.EHash1:
                    case WLWPSAttribTypeIds.EHash2:
                    case WLWPSAttribTypeIds.ESNonce1:
                    case WLWPSAttribTypeIds.ESNonce2:
                    case WLWPSAttribTypeIds.EncryptedSettings:
                    case WLWPSAttribTypeIds.EnrolleeNonce:
                    case WLWPSAttribTypeIds.FeatureID:
                    case WLWPSAttribTypeIds.Identity:
                    case WLWPSAttribTypeIds.IdentityProof:
                    case WLWPSAttribTypeIds.KeyWrapAuthenticator:
                    case WLWPSAttribTypeIds.KeyIdentifier:
                    case WLWPSAttribTypeIds.MACAddress:
                    case WLWPSAttribTypeIds.MessageType:
                    case WLWPSAttribTypeIds.NetworkIndex:
                    case WLWPSAttribTypeIds.NetworkKey:
                    case WLWPSAttribTypeIds.NetworkKeyIndex:
                    case WLWPSAttribTypeIds.NewDeviceName:
                    case WLWPSAttribTypeIds.NewPassword:
                    case WLWPSAttribTypeIds.OOBDevicePassword:
                    case WLWPSAttribTypeIds.OSVersion:
                    case WLWPSAttribTypeIds.PowerLevel:
                    case WLWPSAttribTypeIds.PSKCurrent:
                    case WLWPSAttribTypeIds.PSKMax:
                    case WLWPSAttribTypeIds.PublicKey:
                    case WLWPSAttribTypeIds.RadioEnabled:
                    case WLWPSAttribTypeIds.Reboot:
                    case WLWPSAttribTypeIds.RegistrarCurrent:
                    case WLWPSAttribTypeIds.RegistrarEstablished:
                    case WLWPSAttribTypeIds.RegistrarList:
                    case WLWPSAttribTypeIds.RegistrarMax:
                    case WLWPSAttribTypeIds.RegistrarNonce:
                    case WLWPSAttribTypeIds.RequestType:
                    case WLWPSAttribTypeIds.RHash1:
                    case WLWPSAttribTypeIds.RHash2:
                    case WLWPSAttribTypeIds.RSNonce1:
                    case WLWPSAttribTypeIds.RSNonce2:
                    case WLWPSAttribTypeIds.SSID:
                    case WLWPSAttribTypeIds.TotalNetworks:
                    case WLWPSAttribTypeIds.UUIDR:
                    case WLWPSAttribTypeIds.VendorExtension:
                    case WLWPSAttribTypeIds.XDot509CertificateRequest:
                    case WLWPSAttribTypeIds.XDot509Certificate:
                    case WLWPSAttribTypeIds.EAPIdentity:
                    case WLWPSAttribTypeIds.MessageCounter:
                    case WLWPSAttribTypeIds.PublicKeyHash:
                    case WLWPSAttribTypeIds.RekeyKey:
                    case WLWPSAttribTypeIds.KeyLifetime:
                    case WLWPSAttribTypeIds.PermittedConfigMethods:
                    case WLWPSAttribTypeIds.SecondaryDeviceTypeList:
                    case WLWPSAttribTypeIds.PortableDevice:
                    case WLWPSAttribTypeIds.APSetupLocked:
                    case WLWPSAttribTypeIds.ApplicationExtension:
                    case WLWPSAttribTypeIds.EAPType:
                    case WLWPSAttribTypeIds.InitializationVector:
                    case WLWPSAttribTypeIds.KeyProvidedAutomatically:
                    case WLWPSAttribTypeIds.WL802Dot1XEnabled:
                    case WLWPSAttribTypeIds.AppSessionKey:
                    case WLWPSAttribTypeIds.WEPTransmitKey:
                    case WLWPSAttribTypeIds.Unknown:
                        break;
                    default:
                        break;
                }
            }

            return rv;
        }

        /// <summary>
        /// Succeeds only for a value of exactly one byte and otherwise returns false with rv 0;
        /// value must not be null.
        /// </summary>
        public static bool GetTlvByte(byte[] value, out byte rv)
        {
            bool ret = true;
            rv = 0;

            if (1 != value.Length)
            {
                ret = false;
            }
            else
            {
                rv = value[0];
            }
            return ret;
        }

        /// <summary>
        /// Requires exactly two bytes and otherwise returns false with rv 0; value must not be
        /// null.
        /// </summary>
        public static bool GetTlvShort(byte[] value, out ushort rv)
        {
            bool ret = true;
            rv = 0;

            if (2 != value.Length)
            {
                ret = false;
            }
            else
            {
                // Big-endian: bytes {0x01, 0x02} give (1 << 8) + 2 = 258.
                rv = (ushort)((value[0]<<8) + value[1]);
            }
            return ret;
        }

        /// <summary>
        /// Decodes the bytes as ASCII; a null array gives false and a null string.
        /// </summary>
        public static bool GetTlvString(byte[] value, out string rv)
        {
            bool ret = true;
            rv = null;

            try
            {
                ASCIIEncoding a = new ASCIIEncoding();
                // Under the default replacement fallback, bytes above 0x7F become '?' instead of
                // throwing, and a zero byte becomes a '\0' character rather than ending the
                // string.
                rv = a.GetString(value);
            }
            catch(ArgumentNullException)
            {
                ret = false;
            }
            catch (DecoderFallbackException)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Reads one TLV record at pAddress when iRemainingIeLength covers its 4-byte header and
        /// its value, copying the value into a new array. Returns false with type Unknown and a
        /// null value when too few bytes remain; any exception during the read also gives false.
        /// </summary>
        private static bool GetNextTLVValue(long pAddress, int iRemainingIeLength, out WLWPSAttribTypeIds type, out byte[] value)
        {
            bool rv = false;
            value = null;
            type = WLWPSAttribTypeIds.Unknown;

            try
            {
                int iIeSize = Marshal.SizeOf(typeof(IeWpsTlvHeader));
                if (iRemainingIeLength >= iIeSize)
                {
                    IeWpsTlvHeader tlvWpsHeader = (IeWpsTlvHeader)Marshal.PtrToStructure(new System.IntPtr(pAddress), typeof(IeWpsTlvHeader));

                    // Example: with 10 bytes left and a header length of 8, the record needs 12
                    // bytes, so nothing is copied and the caller stops.
                    if (iRemainingIeLength >= iIeSize + (int)tlvWpsHeader.Length)
                    {
                        type = tlvWpsHeader.Type;
                        value = new byte[tlvWpsHeader.Length];

                        // The value begins right after the 4-byte header.
                        Marshal.Copy(new System.IntPtr(pAddress + iIeSize), value, 0, tlvWpsHeader.Length);

                        rv = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return rv;
        }

        /// <summary>
        /// Conditional on DEBUG_OUT: calls to this method, including their argument expressions,
        /// are left out unless that symbol is defined where the call is compiled.
        /// </summary>
        [Conditional("DEBUG_OUT")]
		private static void Debugout(string str)
		{
			OutputHelper.WriteLine("wl:  WlanIEDecoder: " + str);
		}
    }
}
