/*
 * Managed mirrors of Windows Connect Now types: an attribute-type index enum, value enums for
 * single attributes, two structs, and COM interface IIDs as string constants. No member runs
 * logic, so correctness rests on numbers and layout matching the native side: implicit enum
 * numbering, field order and packing are what a change can break. Flag enums combine by bitwise
 * OR; the others hold one code each.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Fendavel.MSystemHlp.WLAN.WindowsConnectNow
{
    /// <summary>
    /// Members carry no explicit values, so each is its position from 0: AP_CHANNEL is 0,
    /// ASSOCIATION_STATE 1, CURRENT_SSID 90. Inserting, removing or reordering a member renumbers
    /// everything after it.
    /// </summary>
    public enum WCN_ATTRIBUTE_TYPE : uint
    {
        WCN_TYPE_AP_CHANNEL,
        WCN_TYPE_ASSOCIATION_STATE,
        WCN_TYPE_AUTHENTICATION_TYPE,
        WCN_TYPE_AUTHENTICATION_TYPE_FLAGS,
        WCN_TYPE_AUTHENTICATOR,
        WCN_TYPE_CONFIG_METHODS,
        WCN_TYPE_CONFIGURATION_ERROR,
        WCN_TYPE_CONFIRMATION_URL4,
        WCN_TYPE_CONFIRMATION_URL6,
        WCN_TYPE_CONNECTION_TYPE,
        WCN_TYPE_CONNECTION_TYPE_FLAGS,
        WCN_TYPE_CREDENTIAL,
        WCN_TYPE_DEVICE_NAME,
        WCN_TYPE_DEVICE_PASSWORD_ID,
        WCN_TYPE_E_HASH1,
        WCN_TYPE_E_HASH2,
        WCN_TYPE_E_SNONCE1,
        WCN_TYPE_E_SNONCE2,
        WCN_TYPE_ENCRYPTED_SETTINGS,
        WCN_TYPE_ENCRYPTION_TYPE,
        WCN_TYPE_ENCRYPTION_TYPE_FLAGS,
        WCN_TYPE_ENROLLEE_NONCE,
        WCN_TYPE_FEATURE_ID,
        WCN_TYPE_IDENTITY,
        WCN_TYPE_IDENTITY_PROOF,
        WCN_TYPE_KEY_WRAP_AUTHENTICATOR,
        WCN_TYPE_KEY_IDENTIFIER,
        WCN_TYPE_MAC_ADDRESS,
        WCN_TYPE_MANUFACTURER,
        WCN_TYPE_MESSAGE_TYPE,
        WCN_TYPE_MODEL_NAME,
        WCN_TYPE_MODEL_NUMBER,
        WCN_TYPE_NETWORK_INDEX,
        WCN_TYPE_NETWORK_KEY,
        WCN_TYPE_NETWORK_KEY_INDEX,
        WCN_TYPE_NEW_DEVICE_NAME,
        WCN_TYPE_NEW_PASSWORD,
        WCN_TYPE_OOB_DEVICE_PASSWORD,
        WCN_TYPE_OS_VERSION,
        WCN_TYPE_POWER_LEVEL,
        WCN_TYPE_PSK_CURRENT,
        WCN_TYPE_PSK_MAX,
        WCN_TYPE_PUBLIC_KEY,
        WCN_TYPE_RADIO_ENABLED,
        WCN_TYPE_REBOOT,
        WCN_TYPE_REGISTRAR_CURRENT,
        WCN_TYPE_REGISTRAR_ESTABLISHED,
        WCN_TYPE_REGISTRAR_LIST,
        WCN_TYPE_REGISTRAR_MAX,
        WCN_TYPE_REGISTRAR_NONCE,
        WCN_TYPE_REQUEST_TYPE,
        WCN_TYPE_RESPONSE_TYPE,
        WCN_TYPE_RF_BANDS,
        WCN_TYPE_R_HASH1,
        WCN_TYPE_R_HASH2,
        WCN_TYPE_R_SNONCE1,
        WCN_TYPE_R_SNONCE2,
        WCN_TYPE_SELECTED_REGISTRAR,
        WCN_TYPE_SERIAL_NUMBER,
        WCN_TYPE_WI_FI_PROTECTED_SETUP_STATE,
        WCN_TYPE_SSID,
        WCN_TYPE_TOTAL_NETWORKS,
        WCN_TYPE_UUID_E,
        WCN_TYPE_UUID_R,
        WCN_TYPE_VENDOR_EXTENSION,
        WCN_TYPE_VERSION,
        WCN_TYPE_X_509_CERTIFICATE_REQUEST,
        WCN_TYPE_X_509_CERTIFICATE,
        WCN_TYPE_EAP_IDENTITY,
        WCN_TYPE_MESSAGE_COUNTER,
        WCN_TYPE_PUBLIC_KEY_HASH,
        WCN_TYPE_REKEY_KEY,
        WCN_TYPE_KEY_LIFETIME,
        WCN_TYPE_PERMITTED_CONFIG_METHODS,
        WCN_TYPE_SELECTED_REGISTRAR_CONFIG_METHODS,
        WCN_TYPE_PRIMARY_DEVICE_TYPE,
        WCN_TYPE_SECONDARY_DEVICE_TYPE_LIST,
        WCN_TYPE_PORTABLE_DEVICE,
        WCN_TYPE_AP_SETUP_LOCKED,
        WCN_TYPE_APPLICATION_EXTENSION,
        WCN_TYPE_EAP_TYPE,
        WCN_TYPE_INITIALIZATION_VECTOR,
        WCN_TYPE_KEY_PROVIDED_AUTOMATICALLY,
        WCN_TYPE_802_1X_ENABLED,
        WCN_TYPE_APPSESSIONKEY,
        WCN_TYPE_WEPTRANSMITKEY,
        WCN_TYPE_UUID,
        WCN_TYPE_PRIMARY_DEVICE_TYPE_CATEGORY,
        WCN_TYPE_PRIMARY_DEVICE_TYPE_SUBCATEGORY_OUI,
        WCN_TYPE_PRIMARY_DEVICE_TYPE_SUBCATEGORY,
        WCN_TYPE_CURRENT_SSID,
        /// <summary>
        /// Not an attribute: it takes the next value, 91, which equals the number of attribute
        /// members above, so it works as their count.
        /// </summary>
        WCN_NUM_ATTRIBUTE_TYPES
    }

    /// <summary>
    /// Single bits meant for bitwise OR; DISCOVERY_VE | ENCRYPTED_VE is 0x5, and a test is (flags
    /// &amp; ENCRYPTED_VE) != 0.
    /// </summary>
    [Flags]
    public enum WCN_FLAGS : uint
    {
        DISCOVERY_VE = 0x00000001,
        AUTHENTICATED_VE = 0x00000002,
        ENCRYPTED_VE = 0x00000004
    }

    public enum WCN_PASSWORD_TYPE : uint
    {
        WCN_PASSWORD_TYPE_PUSH_BUTTON,
        WCN_PASSWORD_TYPE_PIN
    }

    /// <summary>
    /// No base type is given, so this is a 4-byte int; SUCCESS is 0, GENERIC 1 and TIMEOUT 2.
    /// </summary>
    public enum WCN_SESSION_STATUS
    {
        WCN_SESSION_STATUS_SUCCESS,
        WCN_SESSION_STATUS_FAILURE_GENERIC,
        WCN_SESSION_STATUS_FAILURE_TIMEOUT
    }

    /// <summary>
    /// Plain codes 0 to 4, not bits; NOT_ASSOCIATED is also the zero default.
    /// </summary>
    public enum WCN_VALUE_TYPE_ASSOCIATION_STATE
        : uint
    {
        WCN_VALUE_AS_NOT_ASSOCIATED
        = 0x00000000,
        WCN_VALUE_AS_CONNECTION_SUCCESS
        = 0x00000001,
        WCN_VALUE_AS_CONFIGURATION_FAILURE
        = 0x00000002,
        WCN_VALUE_AS_ASSOCIATION_FAILURE
        = 0x00000003,
        WCN_VALUE_AS_IP_FAILURE
        = 0x00000004,
    }

    /// <summary>
    /// Each value is one bit, so several types can be reported together: WPAPSK | WPA2PSK gives
    /// 0x22; zero has no name.
    /// </summary>
    [Flags]
    public enum WCN_VALUE_TYPE_AUTHENTICATION_TYPE : uint
    {
        WCN_VALUE_AT_OPEN = 0x00000001,
        WCN_VALUE_AT_WPAPSK = 0x00000002,
        WCN_VALUE_AT_SHARED = 0x00000004,
        WCN_VALUE_AT_WPA = 0x00000008,
        WCN_VALUE_AT_WPA2 = 0x00000010,
        WCN_VALUE_AT_WPA2PSK = 0x00000020
    }

    /// <summary>
    /// Codes run without gaps from 0x00 to 0x12, nineteen in all; NO_ERROR is 0 and so also the
    /// default.
    /// </summary>
    public enum WCN_VALUE_TYPE_CONFIGURATION_ERROR
        : uint
    {
        WCN_VALUE_CE_NO_ERROR
        = 0x00000000,
        WCN_VALUE_CE_OOB_INTERFACE_READ_ERROR
        = 0x00000001,
        WCN_VALUE_CE_DECRYPTION_CRC_FAILURE
        = 0x00000002,
        WCN_VALUE_CE_2_4_CHANNEL_NOT_SUPPORTED
        = 0x00000003,
        WCN_VALUE_CE_5_0_CHANNEL_NOT_SUPPORTED
        = 0x00000004,
        WCN_VALUE_CE_SIGNAL_TOO_WEAK
        = 0x00000005,
        WCN_VALUE_CE_NETWORK_AUTHENTICATION_FAILURE
        = 0x00000006,
        WCN_VALUE_CE_NETWORK_ASSOCIATION_FAILURE
        = 0x00000007,
        WCN_VALUE_CE_NO_DHCP_RESPONSE
        = 0x00000008,
        WCN_VALUE_CE_FAILED_DHCP_CONFIG
        = 0x00000009,
        WCN_VALUE_CE_IP_ADDRESS_CONFLICT
        = 0x0000000a,
        WCN_VALUE_CE_COULD_NOT_CONNECT_TO_REGISTRAR
        = 0x0000000b,
        WCN_VALUE_CE_MULTIPLE_PBC_SESSIONS_DETECTED
        = 0x0000000c,
        WCN_VALUE_CE_ROGUE_ACTIVITY_SUSPECTED
        = 0x0000000d,
        WCN_VALUE_CE_DEVICE_BUSY
        = 0x0000000e,
        WCN_VALUE_CE_SETUP_LOCKED
        = 0x0000000f,
        WCN_VALUE_CE_MESSAGE_TIMEOUT
        = 0x00000010,
        WCN_VALUE_CE_REGISTRATION_SESSION_TIMEOUT
        = 0x00000011,
        WCN_VALUE_CE_DEVICE_PASSWORD_AUTH_FAILURE
        = 0x00000012,
    }

    /// <summary>
    /// Nine single-bit methods; push button plus keypad is 0x0080 | 0x0100 = 0x0180.
    /// </summary>
    [Flags]
    public enum WCN_VALUE_TYPE_CONFIG_METHODS : uint
    {
        WCN_VALUE_CM_USBA = 0x0001,
        WCN_VALUE_CM_ETHERNET = 0x0002,
        WCN_VALUE_CM_LABEL = 0x0004,
        WCN_VALUE_CM_DISPLAY = 0x0008,
        WCN_VALUE_CM_EXTERNAL_NFC = 0x0010,
        WCN_VALUE_CM_INTEGRATED_NFC = 0x0020,
        WCN_VALUE_CM_NFC_INTERFACE = 0x0040,
        WCN_VALUE_CM_PUSHBUTTON = 0x0080,
        WCN_VALUE_CM_KEYPAD = 0x0100
    }

    /// <summary>
    /// Not a flag set: ESS is 1, IBSS 2, and 0 has no named member.
    /// </summary>
    public enum WCN_VALUE_TYPE_CONNECTION_TYPE : uint
    {
        WCN_VALUE_CT_ESS = 0x00000001,
        WCN_VALUE_CT_IBSS = 0x00000002,
    }

    public enum WCN_VALUE_TYPE_DEVICE_PASSWORD_ID :
        uint
    {
        WCN_VALUE_DP_DEFAULT
        = 0x0000,
        WCN_VALUE_DP_USER_SPECIFIED
        = 0x0001,
        WCN_VALUE_DP_MACHINE_SPECIFIED
        = 0x0002,
        WCN_VALUE_DP_REKEY
        = 0x0003,
        WCN_VALUE_DP_PUSHBUTTON
        = 0x0004,
        WCN_VALUE_DP_REGISTRAR_SPECIFIED
        = 0x0005,
    }

    /// <summary>
    /// Backed by ushort, so a field of this type takes 2 bytes, which fixes the offsets in
    /// WCN_VALUE_TYPE_PRIMARY_DEVICE_TYPE.
    /// </summary>
    public enum WCN_VALUE_TYPE_DEVICE_TYPE_CATEGORY
        : ushort
    {
        WCN_VALUE_DT_CATEGORY_COMPUTER
        = 0x0001,
        WCN_VALUE_DT_CATEGORY_INPUT_DEVICE
        = 0x0002,
        WCN_VALUE_DT_CATEGORY_PRINTER
        = 0x0003,
        WCN_VALUE_DT_CATEGORY_CAMERA
        = 0x0004,
        WCN_VALUE_DT_CATEGORY_STORAGE
        = 0x0005,
        WCN_VALUE_DT_CATEGORY_NETWORK_INFRASTRUCTURE
        = 0x0006,
        WCN_VALUE_DT_CATEGORY_DISPLAY
        = 0x0007,
        WCN_VALUE_DT_CATEGORY_MULTIMEDIA_DEVICE
        = 0x0008,
        WCN_VALUE_DT_CATEGORY_GAMING_DEVICE
        = 0x0009,
        WCN_VALUE_DT_CATEGORY_TELEPHONE
        = 0x000a,
    }

    /// <summary>
    /// Backed by uint, 4 bytes, with one named value; other numbers still fit the field.
    /// </summary>
    public enum WCN_VALUE_TYPE_DEVICE_TYPE_SUBCATEGORY_OUI :
        uint
    {
        WCN_VALUE_DT_SUBTYPE_WIFI_OUI
        = 0x0050F204,
    }

    /// <summary>
    /// Codes 0x01 to 0x0f with none at 0; M1 to M8 span 0x04 to 0x0c, with M2D at 0x06 between M2
    /// and M3.
    /// </summary>
    public enum WCN_VALUE_TYPE_MESSAGE_TYPE
        : uint
    {
        WCN_VALUE_MT_BEACON
        = 0x01,
        WCN_VALUE_MT_PROBE_REQUEST
        = 0x02,
        WCN_VALUE_MT_PROBE_RESPONSE
        = 0x03,
        WCN_VALUE_MT_M1
        = 0x04,
        WCN_VALUE_MT_M2
        = 0x05,
        WCN_VALUE_MT_M2D
        = 0x06,
        WCN_VALUE_MT_M3
        = 0x07,
        WCN_VALUE_MT_M4
        = 0x08,
        WCN_VALUE_MT_M5
        = 0x09,
        WCN_VALUE_MT_M6
        = 0x0a,
        WCN_VALUE_MT_M7
        = 0x0b,
        WCN_VALUE_MT_M8
        = 0x0c,
        WCN_VALUE_MT_ACK
        = 0x0d,
        WCN_VALUE_MT_NACK
        = 0x0e,
        WCN_VALUE_MT_DONE
        = 0x0f,
    }

    /// <summary>
    /// Pack = 1 removes padding: Category (2 bytes) sits at offset 0, SubCategoryOUI (4 bytes) at
    /// offset 2, SubCategory at offset 6. Default packing would align the uint to offset 4 and
    /// shift every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WCN_VALUE_TYPE_PRIMARY_DEVICE_TYPE
    {
        /// <summary>
        /// Fields without an access modifier are private, so code outside this struct cannot assign
        /// them directly.
        /// </summary>
        WCN_VALUE_TYPE_DEVICE_TYPE_CATEGORY Category;
        WCN_VALUE_TYPE_DEVICE_TYPE_SUBCATEGORY_OUI SubCategoryOUI;
        private WCN_VALUE_TYPE_DEVICE_TYPE_SUBCATEGORY SubCategory;
    };

    /// <summary>
    /// Codes 0 to 3; at 3 this enum names MANAGER_REGISTRAR while the response enum names AP, so
    /// casting one to the other by number changes meaning there.
    /// </summary>
    public enum WCN_VALUE_TYPE_REQUEST_TYPE
        : uint
    {
        WCN_VALUE_ReqT_ENROLLEE_INFO
        = 0x00,
        WCN_VALUE_ReqT_ENROLLEE_OPEN_1X
        = 0x01,
        WCN_VALUE_ReqT_REGISTRAR
        = 0x02,
        WCN_VALUE_ReqT_MANAGER_REGISTRAR
        = 0x03,
    }

    public enum WCN_VALUE_TYPE_RESPONSE_TYPE : uint
    {
        WCN_VALUE_RspT_ENROLLEE_INFO
        = 0x00,
        WCN_VALUE_RspT_ENROLLEE_OPEN_1X
        = 0x01,
        WCN_VALUE_RspT_REGISTRAR
        = 0x02,
        WCN_VALUE_RspT_AP
        = 0x03,
    }

    public enum WCN_VALUE_TYPE_RF_BANDS
        : uint
    {
        WCN_VALUE_RB_24GHZ = 0x01,
        WCN_VALUE_RB_50GHZ = 0x02
    }

    /// <summary>
    /// 0 is RESERVED00, so a zero default is not NOT_CONFIGURED, which is 1.
    /// </summary>
    public enum WCN_VALUE_TYPE_WI_FI_PROTECTED_SETUP_STATE :
        uint
    {
        WCN_VALUE_SS_RESERVED00
        = 0x00,
        WCN_VALUE_SS_NOT_CONFIGURED
        = 0x01,
        WCN_VALUE_SS_CONFIGURED
        = 0x02
    }

    /// <summary>
    /// Four 4-byte private fields in a struct's default sequential layout, 16 bytes: VendorId at 0,
    /// SubType 4, Index 8, Flags 12.
    /// </summary>
    public struct WCN_VENDOR_EXTENSION_SPEC
    {
        uint VendorId;
        uint SubType;
        uint Index;          // In/Out
        WCN_FLAGS Flags;            // In/out
    }

    /// <summary>
    /// const strings, so they can be attribute arguments such as a Guid attribute; the two IIDs
    /// differ only in the eighth hex digit, C versus F.
    /// </summary>
    public static class WindowsConnectNowIIDGuid
    {
        public const string IID_IWCNDevice = "C100BE9C-D33A-4a4b-BF23-BBEF4663D017";
        public const string IID_IWCNConnectNotify = "C100BE9F-D33A-4a4b-BF23-BBEF4663D017";
    }
}
