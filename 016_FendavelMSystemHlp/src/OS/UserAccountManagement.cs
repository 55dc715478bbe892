using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Fendavel.MSystemHlp.OS
{
    public static class UserAccountManagement
    {
        private static class Netapi32Const
        {
            internal const UInt32 MAX_PREFERRED_LENGTH = 0xFFFFFFFF;
        }

        private static class Netapi32Interop
        {
            [DllImport("netapi32.dll", SetLastError = false, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            internal static extern SystemErrorCodes NetUserGetInfo([In, MarshalAs(UnmanagedType.LPWStr)] string servername,
                [In, MarshalAs(UnmanagedType.LPWStr)] string username, [In] NetUserInfoLevel level, out IntPtr bufptr);

            [DllImport("netapi32.dll", SetLastError = false, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            internal static extern SystemErrorCodes NetUserSetInfo([In, MarshalAs(UnmanagedType.LPWStr)] string servername, [In]  string username,
                [In] NetUserInfoLevel level, [In] IntPtr buf, out UInt32 parm_err);

            [DllImport("netapi32.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            internal static extern SystemErrorCodes NetApiBufferFree([In] IntPtr buffer);

            [DllImport("netapi32.dll", SetLastError = false, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            internal static extern SystemErrorCodes NetUserEnum([In, MarshalAs(UnmanagedType.LPWStr)] string servername, [In] NetUserInfoLevel level,
                [In] NetUserFilterOptions filter, out IntPtr bufptr, [In] UInt32 prefmaxlen, out UInt32 entriesread, out UInt32 totalentries,
                [In, Out] ref IntPtr resume_handle);
        }

        private enum NetUserInfoLevel : uint
        {
            USER_INFO_0 = 0,
            USER_INFO_1 = 1,
            USER_INFO_2 = 2,
            USER_INFO_3 = 3,
            USER_INFO_4 = 4,
            USER_INFO_10 = 10,
            USER_INFO_11 = 11,
            USER_INFO_20 = 20,
            USER_INFO_23 = 23,
            USER_INFO_1008 = 1008
        }

        [Flags]
        public enum NetUserFlags : uint
        {
            UF_SCRIPT  =                                0X0001,
            UF_ACCOUNTDISABLE  =                        0X0002,
            UF_HOMEDIR_REQUIRED  =                      0X0008,
            UF_PASSWD_NOTREQD  =                        0X0020,
            UF_PASSWD_CANT_CHANGE  =                    0X0040,
            UF_LOCKOUT  =                               0X0010,
            UF_DONT_EXPIRE_PASSWD  =                    0x10000,
            UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED  =       0x80,
            UF_NOT_DELEGATED  =                         0x100000,
            UF_MNS_LOGON_ACCOUNT  =                     0x20000,
            UF_SMARTCARD_REQUIRED  =                    0x40000,
            UF_USE_DES_KEY_ONLY  =                      0x200000,
            UF_DONT_REQUIRE_PREAUTH  =                  0x400000,
            UF_TRUSTED_FOR_DELEGATION  =                0x80000,
            UF_PASSWORD_EXPIRED  =                      0x800000,
            UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 0x1000000,
            UF_NO_AUTH_DATA_REQUIRED  =                 0x2000000,
            UF_NORMAL_ACCOUNT  =                        0x0200,
            UF_TEMP_DUPLICATE_ACCOUNT  =                0x0100,
            UF_WORKSTATION_TRUST_ACCOUNT  =             0x1000,
            UF_SERVER_TRUST_ACCOUNT  =                  0x2000,
            UF_INTERDOMAIN_TRUST_ACCOUNT  =             0x0800
        }

        public enum NetUserPriviligeLevels : uint
        {
            USER_PRIV_GUEST = 0,
            USER_PRIV_USER  = 1,
            USER_PRIV_ADMIN = 2
        }

        [Flags]
        private enum NetUserFilterOptions : uint
        {
            FILTER_NONE = 0,
            FILTER_TEMP_DUPLICATE_ACCOUNT = 0x0001,
            FILTER_NORMAL_ACCOUNT = 0x0002,
            FILTER_INTERDOMAIN_TRUST_ACCOUNT = 0x0008,
            FILTER_WORKSTATION_TRUST_ACCOUNT = 0x0010,
            FILTER_SERVER_TRUST_ACCOUNT = 0x0020
        }

        [StructLayout(LayoutKind.Sequential)]
        public class USER_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri1_name;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri1_password;

            public UInt32 usri1_password_age;

            public NetUserPriviligeLevels usri1_priv;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri1_home_dir;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri1_comment;

            public NetUserFlags usri1_flags;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri1_script_path;
        }
        [StructLayout(LayoutKind.Sequential)]
        public class USER_INFO_1008
        {
            public NetUserFlags useri1008_flags;
        }

        public static SystemErrorCodes NetUserGetInfo1(string ServerName, string UserName, out USER_INFO_1 UserInfo)
        {
            SystemErrorCodes retCode = SystemErrorCodes.SUCCESS;
            UserInfo = null;
            IntPtr pUserInfo = IntPtr.Zero;
            try
            {
                retCode = Netapi32Interop.NetUserGetInfo(ServerName, UserName, NetUserInfoLevel.USER_INFO_1, out pUserInfo);
                if (SystemErrorCodes.SUCCESS == retCode)
                {
                    if (IntPtr.Zero != pUserInfo)
                    {
                        UserInfo = (USER_INFO_1)Marshal.PtrToStructure(pUserInfo, typeof(USER_INFO_1));
                    }
                }
            }
            catch (DllNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NetUserGetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (EntryPointNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NetUserGetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (OutOfMemoryException ex)
            {
                retCode = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                Debugout("NetUserGetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (ArgumentException ex)
            {
                retCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                Debugout("NetUserGetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (System.Exception ex)
            {
                retCode = Win32Error.GetLastError();
                Debugout("NetUserGetInfo1; Exception :" + ex.Message.ToString());
            }
            finally
            {
                if (IntPtr.Zero != pUserInfo)
                {
                    SystemErrorCodes rcBuffer = Netapi32Interop.NetApiBufferFree(pUserInfo);
                    if (SystemErrorCodes.SUCCESS != rcBuffer)
                    {
                        Debugout("NetUserGetInfo1; Failed to release buffer with rc = :" + rcBuffer);
                    }
                    pUserInfo = IntPtr.Zero;
                }

            }
            return retCode;
        }


        public static SystemErrorCodes NetUserSetInfo1(string ServerName, string UserName, USER_INFO_1 userInfo)
        {
            SystemErrorCodes retCode = SystemErrorCodes.SUCCESS;
            IntPtr userInfoBuffer = IntPtr.Zero;

            try
            {
                userInfoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(USER_INFO_1)));
                Marshal.StructureToPtr(userInfo, userInfoBuffer, false);
                UInt32 parmErr = new UInt32();
                retCode = Netapi32Interop.NetUserSetInfo(ServerName, UserName, NetUserInfoLevel.USER_INFO_1, userInfoBuffer, out parmErr);
            }
            catch (DllNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NetUserSetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (EntryPointNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NetUserSetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (OutOfMemoryException ex)
            {
                retCode = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                Debugout("NetUserSetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (ArgumentException ex)
            {
                retCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                Debugout("NetUserSetInfo1; Exception :" + ex.Message.ToString());
            }
            catch (System.Exception ex)
            {
                retCode = Win32Error.GetLastError();
                Debugout("NetUserSetInfo1; Exception :" + ex.Message.ToString());
            }
            finally
            {
                if (IntPtr.Zero != userInfoBuffer)
                {
                    Marshal.FreeHGlobal(userInfoBuffer);
                    userInfoBuffer = IntPtr.Zero;
                }
            }
            return retCode;
        }

        public static SystemErrorCodes NetUserSetInfo1008(string ServerName, string UserName, USER_INFO_1008 userInfo)
        {
            SystemErrorCodes retCode = SystemErrorCodes.SUCCESS;
            IntPtr userInfoBuffer = IntPtr.Zero;

            try
            {
                userInfoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(USER_INFO_1008)));
                Marshal.StructureToPtr(userInfo, userInfoBuffer, false);
                UInt32 parmErr = new UInt32();
                retCode = Netapi32Interop.NetUserSetInfo(ServerName, UserName, NetUserInfoLevel.USER_INFO_1008, userInfoBuffer, out parmErr);
            }
            catch (DllNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NetUserSetInfo1008; Exception :" + ex.Message.ToString());
            }
            catch (EntryPointNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NetUserSetInfo1008; Exception :" + ex.Message.ToString());
            }
            catch (OutOfMemoryException ex)
            {
                retCode = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                Debugout("NetUserSetInfo1008; Exception :" + ex.Message.ToString());
            }
            catch (ArgumentException ex)
            {
                retCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                Debugout("NetUserSetInfo1008; Exception :" + ex.Message.ToString());
            }
            catch (System.Exception ex)
            {
                retCode = Win32Error.GetLastError();
                Debugout("NetUserSetInfo1; Exception :" + ex.Message.ToString());
            }
            finally
            {
                if (IntPtr.Zero != userInfoBuffer)
                {
                    Marshal.FreeHGlobal(userInfoBuffer);
                    userInfoBuffer = IntPtr.Zero;
                }
            }
            return retCode;
        }

        public static SystemErrorCodes NetUserEnum1(string ServerName, out USER_INFO_1[] users)
        {
            SystemErrorCodes retCode = SystemErrorCodes.SUCCESS;
            users = null;
            IntPtr bufPtr = IntPtr.Zero;

            try
            {
                UInt32 totalEntries = 0;
                UInt32 entriesRead = 0;

                IntPtr resumeHandle = IntPtr.Zero;
                retCode = Netapi32Interop.NetUserEnum(ServerName, NetUserInfoLevel.USER_INFO_1, NetUserFilterOptions.FILTER_NONE, out bufPtr, 0xFFFFFFFF, out entriesRead, out totalEntries, ref resumeHandle);

                if (SystemErrorCodes.SUCCESS == retCode)
                {
                    users = new USER_INFO_1[entriesRead];
                    long ptrOffset = bufPtr.ToInt64();

                    for (UInt32 index = 0; index < entriesRead; ++index)
                    {
                        users[index] = (USER_INFO_1)Marshal.PtrToStructure(new IntPtr(ptrOffset), typeof(USER_INFO_1));
                        ptrOffset += Marshal.SizeOf(typeof(USER_INFO_1));
                    }
                }
            }
            catch (DllNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NetUserEnum1; Exception :" + ex.Message.ToString());
            }
            catch (EntryPointNotFoundException ex)
            {
                retCode = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NetUserEnum1; Exception :" + ex.Message.ToString());
            }
            catch (OutOfMemoryException ex)
            {
                retCode = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                Debugout("NetUserEnum1; Exception :" + ex.Message.ToString());
            }
            catch (ArgumentException ex)
            {
                retCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                Debugout("NetUserEnum1; Exception :" + ex.Message.ToString());
            }
            catch (System.Exception ex)
            {
                retCode = Win32Error.GetLastError();
                Debugout("NetUserEnum1; Exception :" + ex.Message.ToString());
            }
            finally
            {
                if (IntPtr.Zero != bufPtr)
                {
                    SystemErrorCodes rcBuffer = Netapi32Interop.NetApiBufferFree(bufPtr);
                    if (SystemErrorCodes.SUCCESS != rcBuffer)
                    {
                        Debugout("NetUserEnum1; Failed to release buffer with rc = :" + rcBuffer);
                    }
                    bufPtr = IntPtr.Zero;
                }
            }
            return retCode;
        }

        public static SystemErrorCodes ActivateAccount(string AccountName, bool bActivate)
        {
            USER_INFO_1 userInfo;
            SystemErrorCodes retCode = NetUserGetInfo1(null, AccountName, out userInfo);

            if (SystemErrorCodes.SUCCESS == retCode)
            {
                // Does account needs to be activated ?
                if ((userInfo.usri1_flags & NetUserFlags.UF_ACCOUNTDISABLE) != 0 && bActivate)
                {
                    userInfo.usri1_flags &= ~NetUserFlags.UF_ACCOUNTDISABLE;
                    retCode = NetUserSetInfo1(null, AccountName, userInfo);
                }
                // Does account needs to be deactivated ?
                else if ((userInfo.usri1_flags & NetUserFlags.UF_ACCOUNTDISABLE) == 0 && bActivate == false)
                {
                    userInfo.usri1_flags |= NetUserFlags.UF_ACCOUNTDISABLE;
                    retCode = NetUserSetInfo1(null, AccountName, userInfo);
                }
            }
            return retCode;
        }

        public static SystemErrorCodes IsGuestAccountActiveAndHasLogonRights(out bool bActive)
        {
            SystemErrorCodes retCode = IsAccountActive("Gast", out bActive);
            if (SystemErrorCodes.NERR_UserNotFound == retCode)
            {
                retCode = IsAccountActive("Guest", out bActive);
                if (SystemErrorCodes.NERR_UserNotFound == retCode)
                {
                    Debugout("IsGuestAccountActive failed. The Guest account could not be found! This action only works with English and german OS!");
                }
                else if (SystemErrorCodes.SUCCESS != retCode)
                {
                    Debugout("IsGuestAccountActive failed. The returncode for IsAccountActive for Guest from NETAPI32 is " + retCode.ToString());
                }
            }
            else if (SystemErrorCodes.SUCCESS != retCode)
            {
                Debugout("IsGuestAccountActive failed. The returncode for IsAccountActive for Gast from NETAPI32 is " + retCode.ToString());
            }
            return retCode;
        }

        public static SystemErrorCodes IsAccountActive(string AccountName, out bool bActive)
        {
            bActive = false;
            USER_INFO_1 userInfo;
            SystemErrorCodes retCode = NetUserGetInfo1(null, AccountName, out userInfo);

            if (SystemErrorCodes.SUCCESS == retCode)
            {
                bActive = ((userInfo.usri1_flags & NetUserFlags.UF_ACCOUNTDISABLE) == 0);
            }
            return retCode;
        }

        public static SystemErrorCodes SetAccountPwd(string AccountName, string strPwd)
        {
            USER_INFO_1 userInfo;
            SystemErrorCodes retCode = NetUserGetInfo1(null, AccountName, out userInfo);

            if (SystemErrorCodes.SUCCESS == retCode)
            {
                if (string.IsNullOrEmpty(strPwd))
                {
                    userInfo.usri1_password = "";
                    userInfo.usri1_flags |= NetUserFlags.UF_PASSWD_NOTREQD;
                }
                else
                {
                    userInfo.usri1_password = strPwd;
                    userInfo.usri1_flags &= ~NetUserFlags.UF_PASSWD_NOTREQD;
                }
                retCode = NetUserSetInfo1(null, AccountName, userInfo);
            }
            return retCode;
        }

        public static SystemErrorCodes ActivateAccountAndEnableNetworkLogonRights(string AccountName)
        {
            SystemErrorCodes retCode = SystemErrorCodes.SUCCESS;

            retCode = ActivateAccount(AccountName, true);

            if (SystemErrorCodes.SUCCESS == retCode)
            {
                // Leer Passwort setzen
                retCode = SetAccountPwd(AccountName, null);

                if (SystemErrorCodes.SUCCESS == retCode)
                {
                    retCode = LocalSecurityAttributes.EnableAccountNetworkLogonRights(AccountName, true);
                }
            }
            return retCode;
        }

        public static SystemErrorCodes ActivateGuestAccountAndEnableNetworkLogonRights()
        {
            SystemErrorCodes retCode = ActivateAccountAndEnableNetworkLogonRights("Gast");

            if (SystemErrorCodes.NERR_UserNotFound == retCode)
            {
                retCode = ActivateAccountAndEnableNetworkLogonRights("Guest");
                if (SystemErrorCodes.NERR_UserNotFound == retCode)
                {
                    Debugout("ActivateGuestAccountAndEnableNetworkLogonRights failed. The Guest account could not be found! This action only works with English and german OS!");
                }
            }

            if (retCode != 0)
            {
                Debugout("ActivateGuestAccountAndEnableNetworkLogonRights failed. The returncode from NETAPI32 is " + retCode.ToString());
            }

            return retCode;
        }

#if DEBUG_OUT
        [Conditional("DEBUG_OUT")]
#endif
        static private void Debugout(string str)
        {
            OutputHelper.WriteLine("os:  UserAccountManagement: " + str);
        }

    }
}
