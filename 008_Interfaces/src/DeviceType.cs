using System;

namespace Interfaces
{
    /// <summary>
    /// Each device type takes one bit, so a set of detected types can be reported as a single
    /// ulong.
    /// </summary>
    [Flags]
    [Serializable]
    public enum NWDeviceType : ulong
    {
        Unknown = 1L << 0,   // Unknown
        ComputerExtended = 1L << 1,   // Computer 2010 oder 7
        Computer = 1L << 2,   // Computer XP oder Vista
        TR064Router = 1L << 3,   // Alle Router, die TR064 unterstüzen
        IGDRouter = 1L << 4,   // Alle Router, die IGD unterstützen
        SPW100Bridge = 1L << 5,   // 100Mbit Bridge von Speedport mit dem proprietären Unicast-Protokoll 
        PowerLAN = 1L << 6,   // httpBridge Gerät
        SPW100Bridge_RouterAdapter = 1L << 7,   // 100Mbit Bridge mit Router zur LAN-Kopplung
        SPW100Bridge_MediaReceiverAdapter = 1L << 8,   // 100Mbit Bridge mit MediaReceiver zur LAN-Kopplung
        HomePlugModel_LEAPowerline = 1L << 9,   // HomePlug LEA Type
        HomePlugModel_Devolo = 1L << 10,  // HomePlug Devolo Type
        HomePlugModel_MSI = 1L << 11,  // HomePlug MSI Type
        HomePlugModel_Netgear = 1L << 12,  // HomePlug Netgear Type
        SPW102Bridge_Basisstation = 1L << 13,
        SPW102Bridge_WLANAdapter = 1L << 14,
        SPW102Bridge = 1L << 15   // Speedport W 102
    }

    [Flags]
    [Serializable]
    public enum NWDRouterType : ulong
    {
        /// <summary>
        /// Bits 0 to 34 are used here, and NWDRouterType_high goes on from bit 36, so the two sets
        /// can be combined into one ulong without overlap.
        /// </summary>
        UNKNOWN = 1L << 0,
        SP500_V = 1L << 1,
        SPW500_V = 1L << 2,
        SPW501_V = 1L << 3,
        SPW700_V = 1L << 4,
        SPW701_V = 1L << 5,
        SPW900_V = 1L << 6,
        SPW901_V = 1L << 7,
        TR64_500_V = 1L << 8,
        TR64_W500_V = 1L << 9,
        TR64_W501_V = 1L << 10,
        TR64_W700_V = 1L << 11,
        TR64_W701_V = 1L << 12,
        TR64_W900_V = 1L << 13,
        TR64_W901_V = 1L << 14,
        TR64_W502_VTA = 1L << 15,
        TR64_W502_VTB = 1L << 16,
        TR64_W502_VTC = 1L << 17,
        TR64_W720_V = 1L << 18,
        TR64_AVM_7170 = 1L << 19,
        TR64_W920_V = 1L << 20,
        TR64_W721_V = 1L << 21,
        TR64_W303_VTA = 1L << 22,
        TR64_W303_VTB = 1L << 23,
        TR64_W503_VTA = 1L << 24,
        TR64_W503_VTB = 1L << 25,
        TR64_W722_V = 1L << 26,
        TR64_W503_VTC = 1L << 27,
        TR64_W722_VTA = 1L << 28,
        TR64_W722_VTB = 1L << 29,
        /// <summary>
        /// From bit 31 on a 64-bit shift is needed, which the 1L operand provides.
        /// </summary>
        TR64_W504_VTA = 1L << 30,
        TR64_W504_VTB = 1L << 31,
        TR64_W723_VTA = 1L << 32,
        TR64_W723_VTB = 1L << 33,
        TR64_W921_VTA = 1L << 34,
    }

    [Flags]
    [Serializable]
    public enum NWDRouterType_high : ulong
    {
        /// <summary>
        /// Bit 35 is skipped, so its position stays unused in the combined value.
        /// </summary>
        SPW502_VTA = 1L << 36,
        SPW502_VTB = 1L << 37,
        SPW502_VTC = 1L << 38,
        SPW720_V = 1L << 39,
        UnknownIGD = 1L << 40, // aktuell brauchen wir es nicht weiter zu unterscheiden, da die IPAdresse ausreichend für die Funktion ist, die in NM solcher Art abgebildet IGD Geräte zur Verfügung stellt.
        fritzBox_any = 1L << 41, // aktuell brauchen wir es nicht weiter zu unterscheiden, da die IPAdresse ausreichend für die Funktion ist, die in NM solcher Art abgebildet IGD Geräte zur Verfügung stellt.

        fritzBox_FonWLAN7270 = 1L << 42,
        fritzBox_FonWLAN7170 = 1L << 43,
        fritzBox_WLAN3270 = 1L << 44,
        fritzBox_WLAN3170 = 1L << 45,
        fritzBox_FonWLAN7390 = 1L << 46
    }

    /// <summary>
    /// comes from NM NWIGDRouterType - for statistics only
    /// </summary>
    public enum NWIGDRouterType
    {
        Unknown,
        fritzBox_any,
        fritzBox_FonWLAN7270,
        fritzBox_FonWLAN7170,
        fritzBox_WLAN3270,
        fritzBox_WLAN3170,
        fritzBox_FonWLAN7390,
    }
}
