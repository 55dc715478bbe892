/*
 * Declares the managed views of the Windows Mobile Broadband COM interfaces, together with the
 * standard connection-point interface used to subscribe to their events. Callers get IMbnInterface
 * objects from IMbnInterfaceManager and reach connections, providers and profiles through them.
 * Operations such as Connect, ScanNetwork or GetPinState return a request ID at once. The outcome
 * arrives later on a sink object registered through IConnectionPoint.Advise, and its callbacks
 * carry the same request ID and an HRESULT status. None of these interfaces uses PreserveSig, so a
 * failing HRESULT from a call surfaces as an exception, and a method's return value comes from its
 * native trailing out parameter.
 */
namespace MbnApi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Standard OLE connection point: Advise hands the event sink to the native side and yields a
    /// cookie. The caller must keep that cookie and pass it to Unadvise later, or the sink stays
    /// registered and referenced.
    /// </summary>
    [ComImport, Guid("B196B286-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IConnectionPoint
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetConnectionInterface(out Guid pIID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetConnectionPointContainer([MarshalAs(UnmanagedType.IUnknown)] out object ppCPC);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Advise([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSink, out uint pdwCookie);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Unadvise([In] uint dwCookie);
    }

    /// <summary>
    /// Native vtable slots are matched purely by declaration order under InterfaceIsIUnknown. The
    /// two getters take slots too, so they must stay ahead of Connect.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DCBBBAB6-200D-4BBB-AAEE-338E368AF6FA")]
    public interface IMbnConnection
    {
        /// <summary>
        /// DispId plays no part in vtable calls on this IUnknown-based interface; the property's
        /// declaration position decides which native slot the getter reaches.
        /// </summary>
        [DispId(0x140f)]
        string ConnectionID { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x1501)]
        string InterfaceID { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Returns only a request ID. The connection result is reported later through
        /// IMbnConnectionEvents.OnConnectComplete with that same ID, so callers pair the two by its
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Connect([In] MBN_CONNECTION_MODE connectionMode, [In, MarshalAs(UnmanagedType.LPWStr)] string strProfile, out uint requestID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect(out uint requestID);
        /// <summary>
        /// The marshaler converts the BSTR profile name to a managed string and frees the native
        /// copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetConnectionState(out MBN_ACTIVATION_STATE ConnectionState, [MarshalAs(UnmanagedType.BStr)] out string ProfileName);
    }

    [ComImport, Guid("DCBBBAB6-200B-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionContext
    {
        /// <summary>
        /// The VT_RECORD safe array is unpacked into MBN_CONTEXT structs, so that struct's layout
        /// must match the native record field for field.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_CONTEXT[] GetProvisionedContexts();
    }

    [ComImport, Guid("DCBBBAB6-200E-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionEvents
    {
        /// <summary>
        /// status arrives as a raw HRESULT int rather than as an exception: a negative value means
        /// the operation failed, and zero or a positive value means it succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnConnectComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDisconnectComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection, [In] uint reqeustID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnConnectStateChange([In, MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnVoiceCallStateChange([In, MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection);
    }

    [ComImport, Guid("DCBBBAB6-201E-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnConnectionArrival([In, MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnConnectionRemoval([In, MarshalAs(UnmanagedType.Interface)] IMbnConnection oldConnection);
    }

    [ComImport, Guid("DCBBBAB6-2010-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionProfile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetProfileXmlData();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DCBBBAB6-200F-4BBB-AAEE-338E368AF6FA")]
    public interface IMbnConnectionProfileManager
    {
        /// <summary>
        /// Each element of the VT_UNKNOWN safe array is an interface pointer cast to
        /// IMbnConnectionProfile; the profile's XML is read separately through GetProfileXmlData.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)]
        IMbnConnectionProfile[] GetConnectionProfiles([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnConnectionProfile GetConnectionProfile([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface, [MarshalAs(UnmanagedType.LPWStr), In] string ProfileName);
    }

    /// <summary>
    /// Vtable order matters here too: every native method up to GetConnection is declared in its
    /// place, so the ones called land on their own slot.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2001-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnInterface
    {
        [DispId(0x140e)]
        string InterfaceID { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        MBN_INTERFACE_CAPS GetInterfaceCapability();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnSubscriberInformation GetSubscriberInformation();
        [MethodImpl(MethodImplOptions.InternalCall)]
        MBN_READY_STATE GetReadyState();
        /// <summary>
        /// VariantBool is needed because the native method returns a 16-bit VARIANT_BOOL (-1 for
        /// true, 0 for false). Default 4-byte BOOL marshaling would read the wrong size.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool InEmergencyMode();
        [MethodImpl(MethodImplOptions.InternalCall)]
        MBN_PROVIDER GetHomeProvider();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_PROVIDER[] GetPreferredProviders();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPreferredProviders([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)] MBN_PROVIDER[] preferredProviders, out uint requestID);
        /// <summary>
        /// The provider array is the native retval, while age is filled as an extra out value.
        /// ScanNetwork below only starts a scan and reports back by request ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_PROVIDER[] GetVisibleProviders(out uint age);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ScanNetwork(out uint requestID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnConnection GetConnection();
    }

    [ComImport, Guid("DCBBBAB6-201B-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnInterfaceManager
    {
        /// <summary>
        /// Looks up one interface by its ID string as a null-terminated UTF-16 string;
        /// GetInterfaces instead enumerates them, casting each array element to IMbnInterface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnInterface GetInterface([MarshalAs(UnmanagedType.LPWStr), In] string InterfaceID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IMbnInterface[] GetInterfaces();
    }

    [ComImport, Guid("DCBBBAB6-2008-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnPinEvents
    {
        /// <summary>
        /// pinInfo is passed by reference to the native struct, so MBN_PIN_INFO must match the
        /// native layout. requestID and status follow the same pattern as the connection events.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnEnableComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnPin pin, [In] ref MBN_PIN_INFO pinInfo, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDisableComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnPin pin, [In] ref MBN_PIN_INFO pinInfo, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnEnterComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnPin pin, [In] ref MBN_PIN_INFO pinInfo, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnChangeComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnPin pin, [In] ref MBN_PIN_INFO pinInfo, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnUnblockComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnPin pin, [In] ref MBN_PIN_INFO pinInfo, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
    }

    [ComImport, Guid("DCBBBAB6-2005-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnPinManager
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)]
        IMbnPin[] GetPinList();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnPin GetPin([In] MBN_PIN_TYPE pinType);
        /// <summary>
        /// Only starts the query; the answer comes back through
        /// IMbnPinManagerEvents.OnGetPinStateComplete carrying this request ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPinState(out uint requestID);
    }

    [ComImport, Guid("DCBBBAB6-2006-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnPinManagerEvents
    {
        /// <summary>
        /// Passes the manager itself, so a handler can call GetPinList on it directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPinListAvailable([In, MarshalAs(UnmanagedType.Interface)] IMbnPinManager pinManager);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnGetPinStateComplete([MarshalAs(UnmanagedType.Interface), In] IMbnPinManager pinManager, [In] MBN_PIN_INFO pinInfo, [In] uint requestID, [MarshalAs(UnmanagedType.Error), In] int status);
    }
}
