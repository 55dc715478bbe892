/*
 * Declares the native entry points of the Windows Remote Access Service: connection, phonebook,
 * credential, autodial and statistics calls in rasapi32.dll, plus two dialogs in rasdlg.dll.
 * CharSet.Auto makes the runtime bind the wide-character exports and marshal strings at the same
 * width as the CharSet.Auto structs they are used with, so the two must stay in step. Every
 * rasapi32 call reports a RasError code, while the dialog calls return a Win32 BOOL as int. The
 * enumeration and query calls pair their output array or buffer with a byte count passed by
 * reference. When the buffer is too small, the native side writes the size it needs into that
 * count.
 */
namespace Fendavel.MSystemHlp.Ras
{
    using System;
    using System.Runtime.InteropServices;

    internal static class RasApiInterop
    {
        /// <summary>
        /// hEvent is an event handle that the system signals when one of the events selected by
        /// dwFlags happens on hrasconn.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasConnectionNotification(
            [In] IntPtr hrasconn,
            [In] IntPtr hEvent,
            [In] RasNotification dwFlags
            );

        /// <summary>
        /// lprasentryname is an array whose first element must have dwSize set. lpcb carries its
        /// total byte size in and, when the buffer is too small, the required size out, while
        /// lpcEntries receives the number of entries written.
        /// </summary>
        [DllImport("RasApi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasEnumEntries(
            [In, MarshalAs(UnmanagedType.LPTStr)] string reserved,
            [In, MarshalAs(UnmanagedType.LPTStr)] string lpszPhonebook,
            [In, Out] RasEntryName[] lprasentryname,
            [In, Out] ref uint lpcb,
            out uint lpcEntries
            );

        /// <summary>
        /// Uses the same sizing pattern as RasEnumEntries. Each returned RasConn holds the hrasconn
        /// handle taken by the status, statistics and hang-up calls below.
        /// </summary>
        [DllImport("RasApi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasEnumConnections(
            [In, Out] RasConn[] lprasconn,
            [In, Out] ref uint lpcb,
            out uint lpcConnections
            );

        /// <summary>
        /// Fills RasDevInfo entries for the installed RAS-capable devices, using the same lpcb
        /// byte-count pattern.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasEnumDevices(
            [In, Out] RasDevInfo[] lpRasDevInfo,
            [In, Out] ref uint lpcb,
            out uint lpcDevices
            );

        /// <summary>
        /// lprasconnstatus must arrive with dwSize set. The call overwrites its state, error and
        /// device fields for the given connection.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetConnectStatus(
            [In] IntPtr hrasconn,
            [In, Out] ref RasConnStatus lprasconnstatus
            );

        /// <summary>
        /// Fills a RasStats block for a live connection, read and written in place through ref.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetConnectionStatistics(
            [In] IntPtr hrasconn,
            [In, Out] ref RasStats lpStatistics
            );

        /// <summary>
        /// The buffer is typed as RasPppIp, so this declaration can only read projection results
        /// that share that layout. lpcb gives its byte size.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetProjectionInfo(
            [In] IntPtr hrasconn,
            [In] RasProjection rasprojection,
            [In, Out] ref RasPppIp lpprojection,
            [In, Out] ref uint lpcb
            );

        /// <summary>
        /// Entry data goes through a raw IntPtr buffer because it is variable-length.
        /// lpdwEntryInfoSize is passed by reference so the needed size can come back when the
        /// buffer is too small.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasGetEntryProperties(
            [In] string lpszPhonebook,
            [In] string lpszEntry,
            [In, Out] IntPtr lpRasEntry,
            [In, Out] ref UInt32 lpdwEntryInfoSize,
            [Out] IntPtr lpbDeviceInfo,
        [In, Out] UInt32 lpdwDeviceInfoSize
    );

        /// <summary>
        /// Writes an entry from an unmanaged buffer whose byte sizes are given by value.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasSetEntryProperties(
            [In] string lpszPhonebook,
            [In] string lpszEntry,
            [In] IntPtr lpRasEntry,
            [In] UInt32 dwEntryInfoSize,
            [In] IntPtr lpbDeviceInfo,
            [In] UInt32 dwDeviceInfoSize
        );

        /// <summary>
        /// A null phonebook path selects the default phonebook, as in the other phonebook calls
        /// here.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasDeleteEntry(
            [In] string lpszPhonebook,
            [In] string lpszEntry
        );

        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasRenameEntry(
            [In] string lpszPhonebook,
            [In] string lpszOldEntry,
            [In] string lpszNewEntry
        );

        /// <summary>
        /// Reports through its RasError whether the name is valid and not already used in the
        /// phonebook.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasValidateEntryName(
            [In] string lpszPhonebook,
            [In] string lpszEntry
        );

        /// <summary>
        /// Starts a connection. The delegate is marshaled as a native function pointer whose
        /// expected signature is chosen by dwNotifierType. It must stay referenced from managed
        /// code for as long as notifications can arrive, because the runtime does not keep it alive
        /// for native callers. lphRasConn receives the handle that RasHangUp takes.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasDial(
            [In]ref RasDialExtensions lpRasDialExtensions,
            [In] string lpszPhonebook,
            [In]ref RasDialParams lpRasDialParams,
            [In] RasDialNotifierOptions dwNotifierType,
            [In] System.Delegate lpvNotifier,
            [In]ref IntPtr lphRasConn
            );

        /// <summary>
        /// This overload takes the extensions as IntPtr, so IntPtr.Zero can be passed when no
        /// RasDialExtensions are needed.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasDial(
            [In]IntPtr lpRasDialExtensions,
            [In] string lpszPhonebook,
            [In]ref RasDialParams lpRasDialParams,
            [In] RasDialNotifierOptions dwNotifierType,
            [In] System.Delegate lpvNotifier,
            [In]ref IntPtr lphRasConn
            );

        /// <summary>
        /// Ends the connection for a handle obtained from RasDial or RasEnumConnections.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasHangUp(
            [In] IntPtr hrasconn
            );

        /// <summary>
        /// fRemovePassword is a Win32 BOOL: nonzero removes the stored password instead of saving
        /// the one in lprasdialparams.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasSetEntryDialParams(
            [In] string lpszPhonebook,
            [In]ref RasDialParams lprasdialparams,
            [In] int fRemovePassword
            );

        /// <summary>
        /// lprasdialparams names the entry on input and is filled on return. lpfPassword comes back
        /// nonzero when a saved password was returned.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasGetEntryDialParams(
            [In] string lpszPhonebook,
            [In, Out]ref RasDialParams lprasdialparams,
            [In, Out] ref int lpfPassword
            );

        /// <summary>
        /// fClearCredentials is a Win32 BOOL: nonzero deletes the stored credentials for the entry,
        /// and zero saves them from lpCredentials.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasSetCredentials(
            [In] string lpszPhonebook,
            [In] string lpszEntry,
            [In]ref RasCredentials lpCredentials,
            [In] int fClearCredentials
            );

        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        internal static extern RasError RasGetCredentials(
            [In] string lpszPhonebook,
            [In] string lpszEntry,
            [In, Out]ref RasCredentials lpCredentials
            );

        /// <summary>
        /// Output goes to a raw buffer because the country name text follows the fixed part.
        /// lpdwSize gives its byte size and receives the needed size back.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetCountryInfo(
            [In, Out] IntPtr lpRasCtryInfo,
            [In, Out]ref UInt32 lpdwSize
            );

        /// <summary>
        /// Reads the autodial entries stored for one address into an array, with the byte count
        /// going in and the item count coming out.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetAutodialAddress(
            [In, MarshalAs(UnmanagedType.LPTStr)] string lpszAddress,
            [In] IntPtr lpdwReserved,
            [In, Out] RasAutoDialEntry[] lpAutoDialEntries,
            [In, Out]ref UInt32 lpdwcbAutoDialEntries,
            out UInt32 lpdwcAutoDialEntries
            );

        /// <summary>
        /// Fills a raw buffer with pointers to the address strings followed by the strings
        /// themselves, so it is read through IntPtr rather than a string array.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasEnumAutodialAddresses(
            [In, Out] IntPtr lppAddresses,
            [In, Out]ref UInt32 lpdwcbAddresses,
            out UInt32 lpdwcAddresses
            );

        /// <summary>
        /// fEnabled is a Win32 BOOL for the given dialing location, and RasGetAutodialEnable reads
        /// the same flag back.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasSetAutodialEnable(
            [In] UInt32 dwDialingLocation,
            [In] int fEnabled
            );

        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetAutodialEnable(
            [In] UInt32 dwDialingLocation,
            out int lpfEnabled
            );

        /// <summary>
        /// dwcbAutoDialEntries and dwcAutoDialEntries give the byte size and item count of
        /// lpAutoDialEntries.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasSetAutodialAddress(
            [In, MarshalAs(UnmanagedType.LPTStr)] string lpszAddress,
            [In] IntPtr dwReserved,
            [In, Out] RasAutoDialEntry[] lpAutoDialEntries,
            [In] UInt32 dwcbAutoDialEntries,
            [In] UInt32 dwcAutoDialEntries
            );

        /// <summary>
        /// The value is a UInt32 passed by reference, so dwcbValue matches its 4 bytes for the
        /// RasAutoDialParameter keys.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasSetAutodialParam(
            [In] RasAutoDialParameter dwKey,
            [In, Out]ref UInt32 lpvValue,
            [In] UInt32 dwcbValue
            );

        /// <summary>
        /// lpdwcbValue carries the byte size of lpvValue, 4 for a UInt32, in, and the size written,
        /// out.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern RasError RasGetAutodialParam(
            [In] RasAutoDialParameter dwKey,
            out UInt32 lpvValue,
            [In, Out]ref UInt32 lpdwcbValue
            );

        /// <summary>
        /// Returns a Win32 BOOL as int rather than a RasError. The RasDialDlg struct carries the
        /// dialog options.
        /// </summary>
        [DllImport("rasdlg.dll", CharSet = CharSet.Auto)]
        internal static extern int RasDialDlg(
            [In] string lpszPhonebook,
            [In] string lpszEntry,
            [In] string lpszPhoneNumber,
            [In]ref RasDialDlg lpInfo
            );

        /// <summary>
        /// Opens the entry dialog for a phonebook entry and, like RasDialDlg, returns a BOOL as
        /// int.
        /// </summary>
        [DllImport("rasdlg.dll", CharSet = CharSet.Auto)]
        internal static extern int RasEntryDlg(
            [In] string lpszPhonebook,
            [In] string lpszEntry,
            [In]ref RasEntryDlg lpInfo
        );
    }
}
