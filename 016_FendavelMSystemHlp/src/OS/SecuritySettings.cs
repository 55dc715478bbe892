/*
 * Reports Windows security state in two ways: a COM firewall manager is created from a class ID
 * and walked through its local policy and current profile to read whether the firewall is on, and
 * a native Wscapi.dll call returns the health of one or more security providers. Each public
 * method catches every exception, logs it through Debugout and returns false. Defining DEBUG_OUT
 * here keeps the Debugout calls compiled in. Nothing is shared between calls, and each firewall
 * query creates its own manager.
 */
#define DEBUG_OUT

using System;
using System.Diagnostics;

namespace Fendavel.MSystemHlp.OS
{
    #region SecuritySettings Class
    public static class SecuritySettings
    {
        private const string CLSID_FIREWALL_MANAGER = "{304CE942-6E39-40D8-943A-B913C40C9CD4}";

        #region WscGetSecurityProviderHealth native method

        /// <summary>
        /// S_OK is 0 and S_FALSE is 1 by declaration order. A native result outside these two is
        /// kept as its raw number, and only S_OK counts as success.
        /// </summary>
        private enum SuccessCode
        {
            S_OK,
            S_FALSE
        }

        /// <summary>
        /// Each member is a single bit, so members can be OR-ed together. For example, FIREWALL |
        /// ANTIVIRUS = 0x01 | 0x04 = 0x05. ALL, 0x7F, is the OR of all seven bits.
        /// </summary>
        [Flags]
        public enum WSC_SECURITY_PROVIDER : uint
        {
            WSC_SECURITY_PROVIDER_NONE = 0x00000000,
            WSC_SECURITY_PROVIDER_FIREWALL = 0x00000001,
            WSC_SECURITY_PROVIDER_AUTOUPDATE_SETTINGS = 0x00000002,
            WSC_SECURITY_PROVIDER_ANTIVIRUS = 0x00000004,
            WSC_SECURITY_PROVIDER_ANTISPYWARE = 0x00000008,
            WSC_SECURITY_PROVIDER_INTERNET_SETTINGS = 0x00000010,
            WSC_SECURITY_PROVIDER_USER_ACCOUNT_CONTROL = 0x00000020,
            WSC_SECURITY_PROVIDER_SERVICE = 0x00000040,
            WSC_SECURITY_PROVIDER_ALL = 0x0000007F
        }

        /// <summary>
        /// The native out value is read straight into this enum, so declaration order (0 to 3)
        /// decides which integer maps to which state.
        /// </summary>
        public enum WSC_SECURITY_PROVIDER_HEALTH
        {
            WSC_SECURITY_PROVIDER_HEALTH_GOOD,
            WSC_SECURITY_PROVIDER_HEALTH_NOTMONITORED,
            WSC_SECURITY_PROVIDER_HEALTH_POOR,
            WSC_SECURITY_PROVIDER_HEALTH_SNOOZE
        }
        #endregion
        #region Native & Managed Methods
        /// <summary>
        /// The HRESULT comes back as a 4-byte integer read as SuccessCode. The DLL is resolved on
        /// the first call, so a missing DLL or entry point is thrown at the call site.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Wscapi.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "WscGetSecurityProviderHealth")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
        private static extern SuccessCode WscGetSecurityProviderHealth(
                                                [System.Runtime.InteropServices.In] WSC_SECURITY_PROVIDER Providers,
                                                out WSC_SECURITY_PROVIDER_HEALTH pHealth);

        // Returns the INetFwMgr object instance.
        private static NetFwTypeLib.INetFwMgr GetFirewallManager()
        {
            NetFwTypeLib.INetFwMgr retValue = null;

            try
            {
                // Creates the COM object from the class ID and casts it to INetFwMgr. Any failure
                // is logged and leaves null, which the caller checks.
                retValue = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid(CLSID_FIREWALL_MANAGER)));
            }
            catch (Exception e)
            {
                Debugout("GetFirewallManager; Exception :" + e.Message.ToString());
            }

            return retValue;
        }
        /// <summary>
        /// Gets whether Windows Firewall (ICF) is ON or OFF.
        /// INetFwProfile represents a profile that can be active on the host. The profile contains 
        /// collections (of applications, ports, IP addresses), the default
        /// action to take for each type of incoming traffic, and various properties defining the behavior
        /// of the Windows Firewall.
        /// </summary>
        public static bool IsWindowsFirewallEnabled()
        {
            bool fRetVal = false;

            try
            {
                NetFwTypeLib.INetFwMgr firewall = GetFirewallManager();
                // Each link of the manager, policy and profile chain is null-checked, and a
                // missing link returns false early.
                if (null == firewall)
                {
                    Debugout("IsFirewallEnabled; Error while retrieving INetFwMgr interface");
                    return fRetVal;
                }

                NetFwTypeLib.INetFwPolicy policy = firewall.LocalPolicy;
                if (null == policy)
                {
                    Debugout("IsFirewallEnabled; Error while retrieving INetFwPolicy interface");
                    return fRetVal;
                }

                NetFwTypeLib.INetFwProfile profile = policy.CurrentProfile;
                if (null == profile)
                {
                    Debugout("IsFirewallEnabled; Error while retrieving INetFwProfile interface");
                    return fRetVal;
                }

                // This is the only place the result can become true.
                fRetVal = profile.FirewallEnabled;
            }
            catch (Exception e)
            {
                Debugout("IsFirewallEnabled; Unexpected Exception :" + e.Message.ToString());
            }
            return fRetVal;
        }

        /// <summary>
        /// Gets the health of the requested provider.
        /// </summary>
        /// <param name="Providers">One or more values from the flag enum WSC_SECURITY_PROVIDER.</param>
        /// <param name="pHealth">[out] A value from the enum WSC_SECURITY_PROVIDER_HEALTH.</param>
        /// <returns>Returns true if the health could be retrieved.</returns>
        public static bool GetSecurityProviderHealth(WSC_SECURITY_PROVIDER Providers, out WSC_SECURITY_PROVIDER_HEALTH pHealth)
        {
            bool fRetVal = false;
            // pHealth is preset to POOR, so callers see a pessimistic value if the native call
            // throws before writing it.
            pHealth = WSC_SECURITY_PROVIDER_HEALTH.WSC_SECURITY_PROVIDER_HEALTH_POOR;

            try
            {
                SuccessCode hResult = WscGetSecurityProviderHealth(Providers, out pHealth);
                // S_FALSE or any other code gives false, even though pHealth may already hold a
                // value from the native call.
                fRetVal = (hResult == SuccessCode.S_OK);
            }
            catch (DllNotFoundException e)
            {
                Debugout("WscGetSecurityProviderHealth; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                Debugout("WscGetSecurityProviderHealth; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                Debugout("WscGetSecurityProviderHealth; Exception :" + e.Message.ToString());
            }
            return fRetVal;
        }

        #endregion
        #region Debugout
        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG_OUT is defined, as it is
        /// at the top of this file.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("os:  SecuritySettings: " + str);
        }
        #endregion
    }
    #endregion
}
