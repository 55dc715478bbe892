/*
 * Wraps the Windows network connection manager and network configuration COM objects in calls that
 * report results as SystemErrorCodes instead of throwing. Two lookups walk the connection list one
 * item at a time: one returns a single live connection, the other returns copies of every
 * connection's properties. Two pairs of calls hand COM objects to the caller and take them back.
 * FindNetConnection pairs with ReleaseConnection, and GetINetCfg, which also holds the
 * configuration write lock, pairs with ReleaseINetCfg. The DEBUG_OUT define keeps the Debugout
 * trace calls compiled in.
 */
#define DEBUG_OUT

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NetCfgCOMInterfaces;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.SystemNetwork
{
    internal static class NetCfgHelper
    {
        #region COM helpers

        /// <summary>
        /// With this attribute the compiler drops every Debugout call unless DEBUG_OUT is defined
        /// where the call is compiled, so the define at the top decides whether tracing exists.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_OUT")]
        static void Debugout(String str) { OutputHelper.WriteLine("SN: NetCfgHelper: " + str); }
        /// <summary>
        /// Walks the connection list and returns the connection whose NETCON_PROPERTIES guidId
        /// equals guid. On SUCCESS the caller owns netConn and must hand it back through
        /// ReleaseConnection. On any other code netConn is null. A guid that matches no connection
        /// gives ERROR_FILE_NOT_FOUND.
        /// </summary>
        internal static SystemErrorCodes FindNetConnection(Guid guid, out INetConnection netConn)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;

            netConn = null;

            INetConnectionManager connectionManager = null;
            IEnumNetConnection enumNetConnection = null;
            INetConnection pConn = null;

            try
            {
                connectionManager = new CConnectionManager() as INetConnectionManager;

                HRESULT hr = connectionManager.EnumConnections(NETCONMGR_ENUM_FLAGS.NCME_DEFAULT, out enumNetConnection);

                if (!Win32Error.Succeeded(hr))
                {
                    rc = Win32Error.FromHResult(hr);
                    Debugout(String.Format("FindNetConnection: error EnumConnections failed with rc = {0}", rc));
                    // Leaving the try through goto still runs the finally block, so the enumerator
                    // and manager are released before exit is reached.
                    goto exit;
                }

                uint count = 0;

                while (true)
                {
                    // Fetches one connection per call. A success code other than S_OK means
                    // nothing was returned and the list is exhausted.
                    hr = enumNetConnection.Next(1, out pConn, out count);
                    if (!Win32Error.Succeeded(hr))
                    {
                        rc = Win32Error.FromHResult(hr);
                        Debugout(String.Format("FindNetConnection: error INetConnection.Next failed with rc = {0}", rc));
                        goto exit;
                    }
                    else if (hr != HRESULT.S_OK)
                    {
                        // Reaching the end of the list without a match is reported as not found
                        // rather than success.
                        rc = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                        Debugout(String.Format("FindNetConnection: error no connection found for guid {0}", guid.ToString()));
                        goto exit;
                    }

                    IntPtr strPGUID = IntPtr.Zero;

                    // The properties come back as a pointer to a native NETCON_PROPERTIES block in
                    // COM task memory, which this method must free.
                    hr = pConn.GetProperties(out strPGUID);

                    if (!Win32Error.Succeeded(hr))
                    {
                        // A connection whose properties cannot be read is logged and skipped, and
                        // the search goes on with rc unchanged.
                        SystemErrorCodes rcLocal = Win32Error.FromHResult(hr);
                        Debugout(String.Format("FindNetConnection: error INetConnection.GetProperties failed with rc = {0}", rcLocal));
                    }
                    else
                    {
                        // The order matters. PtrToStructure first copies the fields into a managed
                        // value, then DestroyStructure frees what the native fields own, and
                        // FreeCoTaskMem frees the block itself. Freeing before copying would read
                        // freed memory.
                        NETCON_PROPERTIES pList = (NETCON_PROPERTIES)Marshal.PtrToStructure(strPGUID, typeof(NETCON_PROPERTIES));
                        Marshal.DestroyStructure(strPGUID, typeof(NETCON_PROPERTIES));
                        Marshal.FreeCoTaskMem(strPGUID);

                        if (pList.guidId.CompareTo(guid) == 0)
                        {
                            // The match leaves unreleased: break skips the release below, so this
                            // reference now belongs to the caller.
                            netConn = pConn;
                            break;
                        }
                    }

                    // Connections that don't match, and those whose properties failed, are
                    // released before the next Next call reuses pConn.
                    if (pConn != null)
                    {
                        Marshal.ReleaseComObject(pConn);
                        pConn = null;
                    }

                }

            }

            catch (COMException comEx)
            {
                Debugout("FindNetConnection; Exception :" + comEx.Message.ToString());
                // A COMException carries the failing HRESULT in ErrorCode, which is cast back and
                // mapped to a system error code.
                rc = Win32Error.FromHResult((HRESULT)comEx.ErrorCode);
            }

            catch (Exception ex)
            {
                Debugout("FindNetConnection; Exception :" + ex.Message.ToString());
                // Other exceptions report the thread's last Win32 error code rather than a code
                // taken from the exception.
                rc = Win32Error.GetLastError();
            }

            finally
            {
                // netConn is released here only on failure, so a successful caller keeps the live
                // reference.
                if ((netConn != null) && (rc != SystemErrorCodes.SUCCESS))
                {
                    Marshal.ReleaseComObject(netConn);
                    netConn = null;
                }
                if (enumNetConnection != null)
                {
                    Marshal.ReleaseComObject(enumNetConnection);
                    enumNetConnection = null;
                }
                if (connectionManager != null)
                {
                    Marshal.ReleaseComObject(connectionManager);
                    connectionManager = null;
                }
            }

        // Every path, including a goto from inside the try, arrives here after the finally block
        // has run.
        exit:
            return rc;
        }

        /// <summary>
        /// Copies the NETCON_PROPERTIES of every connection into connProperties, which is always a
        /// non-null array. On failure it holds the entries gathered before the error. Connections
        /// whose GetProperties fails are left out without changing rc. For example, three
        /// connections where the second fails give a two-entry array and SUCCESS.
        /// </summary>
        internal static SystemErrorCodes EnumNetConnections(out NETCON_PROPERTIES[] connProperties)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;

            connProperties = null;
            List<NETCON_PROPERTIES> props = new List<NETCON_PROPERTIES>();
            INetConnectionManager connectionManager = null;
            IEnumNetConnection enumNetConnection = null;
            INetConnection pConn = null;

            try
            {
                connectionManager = new CConnectionManager() as INetConnectionManager;

                HRESULT hr = connectionManager.EnumConnections(NETCONMGR_ENUM_FLAGS.NCME_DEFAULT, out enumNetConnection);

                if (!Win32Error.Succeeded(hr))
                {
                    rc = Win32Error.FromHResult(hr);
                    Debugout(String.Format("EnumNetConnections: error EnumConnections failed with rc = {0}", rc));
                    goto exit;
                }

                uint count = 0;

                while (true)
                {
                    hr = enumNetConnection.Next(1, out pConn, out count);
                    if (!Win32Error.Succeeded(hr))
                    {
                        rc = Win32Error.FromHResult(hr);
                        Debugout(String.Format("EnumNetConnections: error INetConnection.Next failed with rc = {0}", rc));
                        goto exit;
                    }

                    else if (hr != HRESULT.S_OK)
                    {
                        // Running off the end of the list is the normal way out, and rc is still
                        // SUCCESS.
                        goto exit;  //no more available connections
                    }


                    IntPtr strPGUID = IntPtr.Zero;

                    hr = pConn.GetProperties(out strPGUID);

                    if (!Win32Error.Succeeded(hr))
                    {
                        SystemErrorCodes rcLocal = Win32Error.FromHResult(hr);
                        Debugout(String.Format("EnumNetConnections: error INetConnection.GetProperties failed with rc = {0}", rcLocal));
                    }
                    else
                    {
                        // Uses the same copy-then-free order as FindNetConnection, so only the
                        // managed copy outlives the native block.
                        NETCON_PROPERTIES pList = (NETCON_PROPERTIES)Marshal.PtrToStructure(strPGUID, typeof(NETCON_PROPERTIES));
                        Marshal.DestroyStructure(strPGUID, typeof(NETCON_PROPERTIES));
                        Marshal.FreeCoTaskMem(strPGUID);

                        props.Add(pList);
                    }

                    // Each connection is released as soon as its properties are copied, so no COM
                    // object leaves this method.
                    if (pConn != null)
                    {
                        Marshal.ReleaseComObject(pConn);
                        pConn = null;
                    }
                }
            }
            
            catch (COMException comEx)
            {
                Debugout("EnumNetConnections; Exception :" + comEx.Message.ToString());
                rc = Win32Error.FromHResult((HRESULT)comEx.ErrorCode);
            }

            catch (Exception ex)
            {
                Debugout("EnumNetConnections; Exception :" + ex.Message.ToString());
                rc = Win32Error.GetLastError();
            }

            finally
            {
                // Releases a connection still held when an error ended the loop before the release
                // above.
                if ((pConn != null) && (rc != SystemErrorCodes.SUCCESS))
                {
                    Marshal.ReleaseComObject(pConn);
                    pConn = null;
                }
                if (enumNetConnection != null)
                {
                    Marshal.ReleaseComObject(enumNetConnection);
                    enumNetConnection = null;
                }
                if (connectionManager != null)
                {
                    Marshal.ReleaseComObject(connectionManager);
                    connectionManager = null;
                }
            }

        // The catch paths fall through to this label after the finally block too, so the array is
        // built on every path.
        exit:

            connProperties = props.ToArray();
            return rc;
        }

        /// <summary>
        /// Gives back a connection obtained from FindNetConnection. A null argument is accepted and
        /// returns SUCCESS. Setting the parameter to null affects only this method's copy, so the
        /// caller must drop its own reference.
        /// </summary>
        internal static SystemErrorCodes ReleaseConnection(INetConnection netConn)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;

            try
            {
                if (netConn!= null)
                {
                    Marshal.ReleaseComObject(netConn);
                    netConn = null;
                }
            }
            catch (Exception ex)
            {
                Debugout("ReleaseConnection; Exception :" + ex.Message.ToString());
                rc = Win32Error.GetLastError();
            }
            
            return rc;
        }

        /// <summary>
        /// Creates a network configuration object, takes its write lock for up to nLockTimeout in
        /// the name of strAppName, and initializes it. On SUCCESS the caller holds both the lock
        /// and an initialized netCfg, and must return them through ReleaseINetCfg. On failure
        /// netCfg is null.
        /// </summary>
        internal static SystemErrorCodes GetINetCfg(uint nLockTimeout, string strAppName, out INetCfg netCfg, out string strLockedBy)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            netCfg = null;
            strLockedBy = null;
            INetCfgLock pLock = null;
            try
            {
                netCfg = new CNetCfg() as INetCfg;

                // Casting the COM object asks the same object for INetCfgLock. If that interface
                // is not supported the cast throws InvalidCastException, which the general handler
                // catches.
                pLock = (INetCfgLock)netCfg;

                if (pLock == null)
                {
                    rc = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    Debugout("GetINetCfg: error cannot obtain INetCfgLock interface");
                    goto exit;
                }

                HRESULT hr;
                IntPtr pszLocked = IntPtr.Zero;
                hr = pLock.AcquireWriteLock(nLockTimeout, strAppName, out pszLocked);

                // A non-null pszLocked names the current holder of the lock. It is tested before
                // hr so that the caller gets ERROR_OPEN_FILES together with strLockedBy. The
                // native string is freed only after it has been copied.
                if (IntPtr.Zero != pszLocked)
                {
                    rc = SystemErrorCodes.ERROR_OPEN_FILES;
                    strLockedBy = Marshal.PtrToStringUni(pszLocked);
                    Marshal.FreeCoTaskMem(pszLocked);
                    Debugout(String.Format("GetINetCfg: error config is locked by {0}", strLockedBy));
                    goto exit;
                }
                if (!Win32Error.Succeeded(hr))
                {
                    rc = Win32Error.FromHResult(hr);
                    Debugout(String.Format("GetINetCfg: error INetCfgLock.AcquireWriteLock failed with rc = {0}", rc));
                    goto exit;
                }

                // Initialize runs only once the write lock is held. IntPtr.Zero passes no reserved
                // argument.
                hr = netCfg.Initialize(IntPtr.Zero);
                if (!Win32Error.Succeeded(hr))
                {
                    rc = Win32Error.FromHResult(hr);
                    Debugout(String.Format("GetINetCfg: error INetCfg.Initialize failed with rc = {0}", rc));
                }
            }
            catch (COMException comEx)
            {
                Debugout("GetINetCfg; Exception :" + comEx.Message.ToString());
                rc = Win32Error.FromHResult((HRESULT)comEx.ErrorCode);
            }
            catch (Exception ex)
            {
                Debugout("GetINetCfg; Exception :" + ex.Message.ToString());
                rc = Win32Error.GetLastError();
            }

            // Unlike a finally block, this label is reached by the gotos and by the catch paths
            // alike. Cleanup is gated on rc, so a successful return keeps the lock and the object.
            exit:
                
                if (rc != SystemErrorCodes.SUCCESS)
                {
                    if (pLock != null)
                    {
                        // The write lock is released before the object that carries it is released
                        // below.
                        pLock.ReleaseWriteLock();
                    }
                    
                    if (netCfg != null)
                    {
                        Marshal.ReleaseComObject(netCfg);
                        netCfg = null;
                    }
                }

            return rc;
        }

        /// <summary>
        /// Undoes GetINetCfg by calling Uninitialize, then ReleaseWriteLock, and finally releasing
        /// the COM object. The finally block releases netCfg on every path, so the caller's
        /// reference is unusable afterwards even when an error code comes back. If Uninitialize
        /// fails, its code is returned without any attempt to release the lock.
        /// </summary>
        internal static SystemErrorCodes ReleaseINetCfg(INetCfg netCfg)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            INetCfgLock pLock = null;

            try
            {
                // Uninitialize comes before releasing the write lock, the reverse of the
                // acquire-then-Initialize order in GetINetCfg.
                HRESULT hr = netCfg.Uninitialize();

                if (!Win32Error.Succeeded(hr))
                {
                    rc = Win32Error.FromHResult(hr);
                    Debugout(String.Format("ReleaseINetCfg: error INetCfg.Uninitialize() failed with rc = {0}", rc));
                    goto exit;
                }

                // pLock and netCfg are the same COM object seen through two interfaces, so the
                // finally block calls ReleaseComObject on that one object only once.
                pLock = (INetCfgLock)netCfg;

                if (pLock == null)
                {
                    rc = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    Debugout("GetINetCfg: error cannot obtain INetCfgLock interface");
                    goto exit;
                }

                hr = pLock.ReleaseWriteLock();

                if (!Win32Error.Succeeded(hr))
                {
                    rc = Win32Error.FromHResult(hr);
                    Debugout(String.Format("ReleaseINetCfg: error INetCfg.ReleaseWriteLock() failed with rc = {0}", rc));
                    goto exit;
                }

            }
            catch (COMException comEx)
            {
                Debugout("ReleaseINetCfg; Exception :" + comEx.Message.ToString());
                rc = Win32Error.FromHResult((HRESULT)comEx.ErrorCode);
            }
            catch (Exception ex)
            {
                Debugout("ReleaseINetCfg; Exception :" + ex.Message.ToString());
                rc = Win32Error.GetLastError();
            }

            finally
            {
                if ((pLock != null) && !Object.ReferenceEquals(pLock, netCfg))
                {
                    Marshal.ReleaseComObject(pLock);
                }
                pLock = null;

                if (netCfg != null)
                {
                    Marshal.ReleaseComObject(netCfg);
                    netCfg = null;
                }
            }

            // Reached only after the finally block has released the object.
            exit:
            return rc;
        }

        #endregion
    }
}
