using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Fendavel.MSystemHlp.OS
{
    /// <summary>
    /// Account rights of the local security policy (advapi32 LSA functions); written from its one
    /// caller, UserAccountManagement.
    /// </summary>
    public static class LocalSecurityAttributes
    {
        private const uint POLICY_CREATE_ACCOUNT = 0x10;
        private const uint POLICY_LOOKUP_NAMES = 0x800;
        private const uint STATUS_OBJECT_NAME_NOT_FOUND = 0xC0000034;

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [DllImport("advapi32.dll")]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, uint countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaRemoveAccountRights(IntPtr policyHandle, byte[] accountSid, [MarshalAs(UnmanagedType.U1)] bool allRights, LSA_UNICODE_STRING[] userRights, uint countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        /// <summary>
        /// Grants (bEnable) or revokes the account's right to log on over the network; granting also
        /// lifts a "deny network logon" right (set for the guest account by default).
        /// </summary>
        public static SystemErrorCodes EnableAccountNetworkLogonRights(string AccountName, bool bEnable)
        {
            byte[] sid;
            try
            {
                SecurityIdentifier id = (SecurityIdentifier)new NTAccount(AccountName).Translate(typeof(SecurityIdentifier));
                sid = new byte[id.BinaryLength];
                id.GetBinaryForm(sid, 0);
            }
            catch (IdentityNotMappedException)
            {
                return SystemErrorCodes.NERR_UserNotFound;
            }

            LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES();
            IntPtr policy;
            uint status = LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policy);
            if (status != 0)
            {
                return (SystemErrorCodes)LsaNtStatusToWinError(status);
            }
            try
            {
                if (!bEnable)
                {
                    status = LsaRemoveAccountRights(policy, sid, false, Rights("SeNetworkLogonRight"), 1);
                    return status == STATUS_OBJECT_NAME_NOT_FOUND ? SystemErrorCodes.SUCCESS : (SystemErrorCodes)LsaNtStatusToWinError(status);
                }
                status = LsaRemoveAccountRights(policy, sid, false, Rights("SeDenyNetworkLogonRight"), 1);
                if (status != 0 && status != STATUS_OBJECT_NAME_NOT_FOUND)
                {
                    return (SystemErrorCodes)LsaNtStatusToWinError(status);
                }
                return (SystemErrorCodes)LsaNtStatusToWinError(LsaAddAccountRights(policy, sid, Rights("SeNetworkLogonRight"), 1));
            }
            finally
            {
                LsaClose(policy);
            }
        }

        private static LSA_UNICODE_STRING[] Rights(string right)
        {
            LSA_UNICODE_STRING entry = new LSA_UNICODE_STRING();
            entry.Buffer = right;
            entry.Length = (ushort)(right.Length * sizeof(char));
            entry.MaximumLength = (ushort)(entry.Length + sizeof(char));
            return new LSA_UNICODE_STRING[] { entry };
        }
    }
}
