using LogicNP.CryptoLicensing;


using Microsoft.Win32;

namespace LicenseManager
{
    static class CommonParameter
    {
        internal const string LicensePath = "CocPit-NE_License.lic";
        internal const string
#if RELEASE
 EncryptionPublicKey = "AMAAMACtVzMRLWpEhE7rrjn7t2EyNBR2V78zplzVGY0ZQYHwq3eV/qEtXS0o6w/+9EByJOsDAAEAAQ==";
#elif DEBUG
EncryptionPublicKey = "AMAAMACtVzMRLWpEhE7rrjn7t2EyNBR2V78zplzVGY0ZQYHwq3eV/qEtXS0o6w/+9EByJOsDAAEAAQ==";
#else
EncryptionPublicKey = "AMAAMACtVzMRLWpEhE7rrjn7t2EyNBR2V78zplzVGY0ZQYHwq3eV/qEtXS0o6w/+9EByJOsDAAEAAQ==";
#endif

        internal const string
#if RELEASE
Signature = "FgIEAM3WcW6AM80BHgAvztdOe4BdkiyAwnaPQ8nlrwhpvkMeIGdPRuWngafOZ7+EDTfEkOdStE/ytjwLvfU=";
#elif DEBUG
Signature = "FgIEAM3WcW6AM80BHgAvztdOe4BdkiyAwnaPQ8nlrwhpvkMeIGdPRuWngafOZ7+EDTfEkOdStE/ytjwLvfU=";
#else
Signature = "FgIEAM3WcW6AM80BHgAvztdOe4BdkiyAwnaPQ8nlrwhpvkMeIGdPRuWngafOZ7+EDTfEkOdStE/ytjwLvfU=";
#endif
        internal const string

        Demo_AuthenticationServiceURL = "http://license.example/License/Service.asmx";
        internal const ServiceParamEncryptionMode
        None = ServiceParamEncryptionMode.None;

    #region LicenseManager.DLL Integration
        internal const string sActivationDetails = "SOFTWARE\\Classes\\CLSID\\{18243eb6-7cc4-4bc5-a996-d2338e5c8995}";
        internal const string sInprocServer32 = "InprocServer32";
        internal const string AssemblyPath = null;
        internal const string sInterface = "Interface";
    #endregion
    }
}
