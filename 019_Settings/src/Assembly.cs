#define DEBUG_OUT

using System;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Resources;
using System.IO;
using System.IO.Compression;
using LogicNP.CryptoLicensing;
using Microsoft.Win32;
using Fendavel.CommonUtils;
using Fendavel.OS;
namespace Settings
{
#if APPBASEDATA_TWIN // twin of AppBaseData.cs and InstallInfo.cs, which are built
    #region appl.bdf

    /// <summary>
    /// Holds the installation values as static fields, so every AppBaseData instance shares one
    /// copy and the file is read at most once after a successful open.
    /// </summary>
    internal static class AppBaseDataIni
    {
        private static class IniKeys
        {
            internal const string Title = "Title";

            internal const string Company = "Company";

            internal const string Version = "Version";

            internal const string Date = "Date";

            internal const string Time = "Time";

            internal const string SupportDir = "SupportDir";

            internal const string UnInstallLink = "UnInstallLink";

            internal const string CmdLine = "CmdLine";

            internal const string ProductCode = "ProductCode";

            internal const string RevisionCode = "RevisionCode";

            internal const string Language = "Language";

            internal const string EngineCache = "EngineCache";

            internal const string Silent = "Silent";

            internal const string Upgrade = "Upgrade";

        }



        private static class IniSections
        {
            internal const string Installation = "Installation";

        }



        /// <summary>
        /// File name of the installation data file that this class reads.
        /// </summary>
        internal const String FileName = "appl.bdf"; // <filename>

        internal static String Title;
        internal static String Company;
        internal static String Version;
        internal static String Date;
        internal static String Time;
        internal static String SupportDir;
        internal static String UnInstallLink;
        internal static String CmdLine;
        internal static String ProductCode;
        internal static String RevisionCode;
        internal static String Language;
        internal static String EngineCache;
        internal static String Silent;
        internal static String Upgrade;

        /// <summary>
        /// Set once the file has been opened, even when some keys could not be read; callers then
        /// see whatever values were read and no retry happens.
        /// </summary>
        internal static bool IsLoaded = false;

        /// <summary>
        /// Reads every installation key from one section of the file into the static fields. A null
        /// or empty path gives ERROR_INVALID_PARAMETER and a missing file gives
        /// ERROR_FILE_NOT_FOUND; in both cases IsLoaded stays false and the fields are left
        /// untouched.
        /// </summary>
        internal static SystemErrorCodes Load(string path)
        {
            SystemErrorCodes result = (SystemErrorCodes)0;

            if (string.IsNullOrEmpty(path))
            {
                result = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                DebugOut(StringTable.Get(1));
            }
            else
            {
                if (!File.Exists(path))
                {
                    result = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                    DebugOut(string.Format(StringTable.Get(70),path));
                }
                else
                {
                    // All keys are read from the same section. A key that fails to read does not
                    // stop the reads that follow it.
                    SystemErrorCodes code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(152),null,path,out CmdLine);
                    // Keeps the first non-zero code and ignores later ones, so the result names
                    // the earliest key that failed in this order, not the last.
                    result = result == (SystemErrorCodes)0 ? code : result;

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(167),null,path,out Company);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(182),null,path,out Date);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(191),null,path,out EngineCache);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(214),null,path,out Language);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(231),null,path,out ProductCode);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(254),null,path,out RevisionCode);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(279),null,path,out SupportDir);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(300),null,path,out Time);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(309),null,path,out Title);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(320),null,path,out UnInstallLink);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(347),null,path,out Version);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(362),null,path,out Silent);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(375),null,path,out Upgrade);
                    result = (result == (SystemErrorCodes)0 ? code : result);

                    // Reached even if some reads failed, which stops EnsureLoaded from trying the
                    // file again.
                    IsLoaded = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG_OUT is defined; the define
        /// at the top of this file keeps them in.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void DebugOut(string message)
        {
            OutputHelper.WriteLine(StringTable.Get(390)+message);
        }

    }
    #endregion

    #region appl.bdf

    /// <summary>
    /// Exposes the shared installation values through IAppBaseData. Each property getter loads the
    /// file on first use.
    /// </summary>
    internal sealed class AppBaseData : Interfaces.IAppBaseData
    {
        private readonly ITrace trace;

        private readonly Interfaces.IUtilities utilities;

        private string iniPath;

        internal AppBaseData(ITrace tracer,Interfaces.IUtilities utils)
        {
            utilities = utils;
            trace = tracer;
        }

         string Interfaces.IAppBaseData.Version
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Version;
            }
        }

         string Interfaces.IAppBaseData.Title
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Title;
            }
        }

         string Interfaces.IAppBaseData.Company
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Company;
            }
        }

         string Interfaces.IAppBaseData.Date
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Date;
            }
        }

         string Interfaces.IAppBaseData.Time
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Time;
            }
        }

         string Interfaces.IAppBaseData.SupportDir
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.SupportDir;
            }
        }

         string Interfaces.IAppBaseData.UnInstallLink
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.UnInstallLink;
            }
        }

         string Interfaces.IAppBaseData.CmdLine
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.CmdLine;
            }
        }

         string Interfaces.IAppBaseData.ProductCode
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.ProductCode;
            }
        }

         string Interfaces.IAppBaseData.RevisionCode
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.RevisionCode;
            }
        }

         string Interfaces.IAppBaseData.Language
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Language;
            }
        }

         string Interfaces.IAppBaseData.EngineCache
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.EngineCache;
            }
        }

         string Interfaces.IAppBaseData.Silent
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Silent;
            }
        }

         string Interfaces.IAppBaseData.Upgrade
        {
            get
            {
                this.EnsureLoaded();
                return AppBaseDataIni.Upgrade;
            }
        }

        /// <summary>
        /// Loads only while nothing has been loaded yet. A missing file leaves IsLoaded false, so
        /// the next property access tries again; the path is resolved once and then reused.
        /// </summary>
        private void EnsureLoaded()
        {
            if (!AppBaseDataIni.IsLoaded)
            {
                if(string.IsNullOrEmpty(iniPath))
                {
                    iniPath = utilities.GetFullProgrammExecutionPath(  StringTable.Get(423));
                }
                AppBaseDataIni.Load(iniPath);
            }
        }

         System.Version Interfaces.IAppBaseData.GetAssemblyVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;

            return version;
        }

         /// <summary>
         /// Builds the version text from the assembly's major and minor numbers only; build and
         /// revision are dropped.
         /// </summary>
         string Interfaces.IAppBaseData.GetAssemblyVersionString()
        {
            System.Version version = ((Interfaces.IAppBaseData)this).GetAssemblyVersion();

            return version.Major.ToString(StringTable.Get(440))+  StringTable.Get(443) + version.Minor.ToString(StringTable.Get(446));
        }

         /// <summary>
         /// Prefers the version read from the installation file and falls back to the assembly
         /// version when that value is null or empty.
         /// </summary>
         string Interfaces.IAppBaseData.GetInstallVersionString()
        {
            if (string.IsNullOrEmpty(((Interfaces.IAppBaseData)this).Version))
            {
                return ((Interfaces.IAppBaseData)this).GetAssemblyVersionString();
            }
            else
            {
                return ((Interfaces.IAppBaseData)this).Version;
            }
        }

         /// <summary>
         /// Turns the install version into a decimal built from its first two dot-separated parts,
         /// for example "3.12.7" keeps only 3 and 12. Any text that cannot be parsed yields 0.
         /// </summary>
         decimal Interfaces.IAppBaseData.GetInstallVersionDecimal()
        {
            decimal versionValue = 0.0m;
            string versionString = ((Interfaces.IAppBaseData)this).GetInstallVersionString();

            if (string.IsNullOrEmpty(versionString))
            {
                versionValue = 0.0m;
                return versionValue;
            }

            string[] versionArray = versionString.Split('.');

            switch (versionArray.Length)
            {
                // Split always returns at least one element, so this case is never reached for a
                // non-empty string.
                case 0:
                    versionValue = 0.0m;
                    break;
                // One or two parts are parsed as they stand, for example "3" or "3.12".
                case 1:
                case 2:
                    versionValue = this.ParseDecimal(versionString);
                    break;
                // Three or more parts: only the first two are put back together before parsing, so
                // "3.12.7" and "3.12.9" give the same value.
                default:
                    versionValue = this.ParseDecimal(string.Format(StringTable.Get(451), versionArray[0],versionArray[1]));
                    break;
            }

            return versionValue;
        }

        /// <summary>
        /// Parses with an invariant custom number format so that the result does not depend on the
        /// user's culture. Bad format and overflow both give 0 instead of throwing.
        /// </summary>
        private decimal ParseDecimal(string text)
        {
            decimal value = 0.0m;
            NumberFormatInfo formatInfo;

            try
            {
                formatInfo = new NumberFormatInfo();
                formatInfo.NumberDecimalSeparator = StringTable.Get(443);
                formatInfo.NumberGroupSeparator = StringTable.Get(466);
                value = Convert.ToDecimal(text, formatInfo);
            }
            catch (FormatException)
            {
                value = 0.0m;
            }
            catch (OverflowException)
            {
                value = 0.0m;
            }
            return value;
        }
    }

    #endregion
#endif
}

namespace Settings
{
    #region AppInitState.bdf

    /// <summary>
    /// Holds the first-start flag as shared static state, kept in a file under the program data
    /// path.
    /// </summary>
    internal static class AppInitStateIni
    {
        private static class IniKeys
        {
            internal const string InitialSignal = "InitialSignal";

        }


        private static class IniSections
        {
            internal const string Installation = "Installation";

        }


        internal const string FileName = "Install\\AppInitState.bdf"; // <filename>

        internal static String InitialSignal;

        internal static bool IsLoaded = false;
        internal static SystemErrorCodes Load(string path)
        {
            SystemErrorCodes result = (SystemErrorCodes)0;

            if (string.IsNullOrEmpty(path))
            {
                result = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                DebugOut(StringTable.Get(1));
            }
            else
            {
                if (!File.Exists(path))
                {
                    result = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                    DebugOut(string.Format(StringTable.Get(70),path));
                }
                else
                {
                    // Reads the single flag key. IsLoaded is set only when the file exists.
                    SystemErrorCodes code = IniFileHandler.GetPrivateProfileString(StringTable.Get(127),StringTable.Get(469),null,path,out InitialSignal);
                    result = (result == (SystemErrorCodes)0 ? code : result);
                    IsLoaded = true;
                }      
            }

            return result;
        }

        /// <summary>
        /// Writes a fixed value over the flag key in the file. It does not update the InitialSignal
        /// field in memory, so IsInitialSignalSet keeps its earlier answer until the data is loaded
        /// again.
        /// </summary>
        internal static SystemErrorCodes ResetInitialSignal(string path)
        {
            SystemErrorCodes result = (SystemErrorCodes)0;

            if (string.IsNullOrEmpty(path))
            {
                result = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                DebugOut(StringTable.Get(1));
            }
            else
            {
                if (!File.Exists(path))
                {
                    result = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                    DebugOut(string.Format(StringTable.Get(70),path));
                }
                else
                {
                    SystemErrorCodes code = IniFileHandler.WritePrivateProfileString(StringTable.Get(127),StringTable.Get(469),StringTable.Get(496),path);
                    result = (result == (SystemErrorCodes)0 ? code : result);
                    // Marks the data as loaded so that a later Load call on this class does not
                    // read the file again.
                    IsLoaded = true;
                }      
            }

            return result;
        }

        [Conditional("DEBUG_OUT")]
        private static void DebugOut(string message)
        {
            OutputHelper.WriteLine(StringTable.Get(507)+message);
        }
    }
    #endregion

}
namespace Settings
{
    #region Utilities.cs

    /// <summary>
    /// Unpacks an embedded resource. The first byte is a flag set: bit 0 means the data is
    /// DES-encrypted and bit 1 means it is deflate-compressed. Decryption runs before
    /// decompression.
    /// </summary>
    internal sealed class ResourceDecoder
    {
        internal static byte[] Decode(Stream stream)
        {
            byte flag = (byte)stream.ReadByte();
            // Needs a seekable stream, because the buffer size comes from the stream length minus
            // the flag byte. A null stream throws here.
            byte[] numArray = new byte[stream.Length - 1L];
            int num = stream.Read(numArray,0,numArray.Length);
            if ((flag & 1) != 0)
            {
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                byte[] buffer = new byte[8];
                // Encrypted layout: bytes 0 to 7 are the IV, bytes 8 to 15 are the key, and the
                // cipher text starts at offset 16, which is 0x10.
                System.Buffer.BlockCopy(numArray,0,buffer,0,8);
                provider.IV = buffer;
                byte[] dst = new byte[8];
                System.Buffer.BlockCopy(numArray,8,dst,0,8);
                bool flag2 = true;
                foreach (byte num2 in dst)
                {
                    if (num2 != 0)
                    {
                        flag2 = false;
                        break;
                    }
                }
                // When the key field holds only zeros, the key is taken from this assembly's
                // public key token instead. The assembly must be strong-named for that to work.
                if (flag2)
                {
                    dst = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                }
                provider.Key = dst;
                numArray = provider.CreateDecryptor().TransformFinalBlock(numArray,0x10,numArray.Length - 0x10);
            }
            if ((flag & 2) != 0)
            {
                try
                {
                    MemoryStream baseStream = new MemoryStream(numArray);
                    DeflateStream stream2 = new DeflateStream(baseStream,CompressionMode.Decompress);
                    // Starts with twice the compressed size. The buffer grows if more space is
                    // needed.
                    MemoryStream stream3 = new MemoryStream(((int)baseStream.Length) * 2);
                    int count = 0x3e8;
                    byte[] buffer2 = new byte[count];
                    while (true)
                    {
                        int num4 = stream2.Read(buffer2,0,count);
                        if (num4 > 0)
                        {
                            stream3.Write(buffer2,0,num4);
                        }
                        // A short read is treated as the end of the data. Chunks are 1000 bytes
                        // each (0x3e8).
                        if (num4 < count)
                        {
                            break;
                        }
                    }
                    numArray = stream3.ToArray();
                    return numArray;
                }
                catch (Exception)
                {
                }
            }
            return numArray;
        }

        public ResourceDecoder()
        { }
    }

    #endregion

}
namespace Settings
{
    #region MainModel.cs

    /// <summary>
    /// Loads the first-start state as soon as it is constructed. The state lives in shared static
    /// fields, so every instance sees the same flag.
    /// </summary>
    internal sealed class AppInitStateModel
    {
        private Fendavel.CommonUtils.ITrace trace;

        private Interfaces.IUtilities utilities;

        private string statePath;

        public AppInitStateModel(Fendavel.CommonUtils.ITrace tracer,Interfaces.IUtilities utils)
        {
            utilities = utils;
            trace = tracer;
            this.Load();
        }

        public bool IsInitialSignalSet()
        {
            if(string.IsNullOrEmpty(InitialSignalValue))
            {
                return false;
            }

            // Case-insensitive match against one fixed value. Any other text, or a missing value,
            // counts as not set.
            if(0!=string.Compare(InitialSignalValue,StringTable.Get(536),true))
            {
                return false;
            }

            return true;
        }

        private string InitialSignalValue
        {
            get
            {
                return AppInitStateIni.InitialSignal;
            }
        }

        public bool ResetInitialSignal()
        {
            bool result = false;
            SystemErrorCodes ret = AppInitStateIni.ResetInitialSignal(statePath);
            // A missing state file counts as success, because there is no flag left to reset.
            if (SystemErrorCodes.ERROR_FILE_NOT_FOUND == ret  || SystemErrorCodes.ERROR_SUCCESS == ret)
            {
                result = true;
            }
            DebugOut(string.Format(StringTable.Get(545),result.ToString()));

            return result;

        }

        /// <summary>
        /// Resolves the state file path under the program data folder only on the first load. The
        /// Load result is not checked, so a missing file just leaves the flag unset.
        /// </summary>
        private  void Load()
        {
            if (!AppInitStateIni.IsLoaded)
            {
                if(string.IsNullOrEmpty(statePath))
                {
                    statePath = utilities.GetFullProgrammDataPath( StringTable.Get(600));
                }
                SystemErrorCodes ret = AppInitStateIni.Load(statePath);
            }
        }

        [Conditional("DEBUG_OUT")]
        private static void DebugOut(string message)
        {
            OutputHelper.WriteLine(StringTable.Get(507)+message);
        }
    }

    #endregion

}
namespace Settings
{
    #region BizObj.cs

    /// <summary>
    /// On first use, loads an assembly from the manifest resource whose name equals this assembly's
    /// name, after decoding it.
    /// </summary>
    internal sealed class ResourceAssemblyResolver
    {
        private static readonly Assembly resourceAssembly;

        static ResourceAssemblyResolver()
        {
            if (resourceAssembly == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string assemblyName = assembly.GetName().Name;
                string[] resources = assembly.GetManifestResourceNames();
                string loaded;
                Stream stream;
                byte[] asmBytes;
                for (int i=0; i<resources.Length; i++)
                {
                    loaded = resources[i];
                    if (assemblyName == loaded)
                    {
                        stream = assembly.GetManifestResourceStream(assemblyName);
                        asmBytes = ResourceDecoder.Decode(stream);
                        // If no resource matches, resourceAssembly stays null and resource lookups
                        // fall through to other resolvers.
                        resourceAssembly = Assembly.Load(asmBytes);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Must be called before a resource lookup that is meant to reach the embedded assembly.
        /// Each call adds another handler.
        /// </summary>
        internal static void Register()
        {
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
        }

        /// <summary>
        /// Returns the embedded assembly only when it contains a resource with exactly the
        /// requested name; returning null lets other handlers try.
        /// </summary>
        private static Assembly OnResourceResolve(object sender,ResolveEventArgs args)
        {
            if (resourceAssembly != null)
            {
                string[] array = resourceAssembly.GetManifestResourceNames();
                string name;
                for (int i=0; i<array.Length; i++)
                {
                    name = array[i];
                    if (name == args.Name)
                    {
                        return resourceAssembly;
                    }
                }
                return null;
            }
            return resourceAssembly;
        }
    }

    #endregion
}
namespace Settings
{
#region Resources.cs

    /// <summary>
    /// The strings live in one decoded byte block. Each entry is a length prefix followed by UTF-16
    /// bytes, and callers pass the byte offset where an entry starts.
    /// </summary>
    internal sealed class StringTable
    {
        internal static readonly byte[] data;

        static StringTable()
        {
            if (data == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(executingAssembly.GetName().Name + executingAssembly.GetName().Name);
                data = ResourceDecoder.Decode(manifestResourceStream);
            }
        }

        internal static string Get(int offset)
        {
            int num2;
            // If bit 7 is clear, the length takes one byte: 0x05 gives 5 bytes.
            if ((data[offset] & 0x80) == 0)
            {
                num2 = data[offset];
                offset++;
            }
            else if ((data[offset] & 0x40) == 0)
            {
                // If bit 7 is set and bit 6 is clear, the length takes two bytes with bit 7 masked
                // off: 0x81 0x02 gives 0x0102, which is 258 bytes.
                num2 = (data[offset] & -129) << 8;
                num2 |= data[offset + 1];
                offset += 2;
            }
            else
            {
                // If bits 7 and 6 are both set, the length takes four bytes with those two bits
                // masked off the first byte.
                num2 = (data[offset] & -193) << 24;
                num2 |= data[offset + 1] << 16;
                num2 |= data[offset + 2] << 8;
                num2 |= data[offset + 3];
                offset += 4;
            }
            if (num2 < 1)
            {
                return string.Empty;
            }
            // The length counts bytes, not characters: 10 bytes decode to 5 UTF-16 characters.
            // Interning gives every later call for the same entry one shared string instance.
            string str = Encoding.Unicode.GetString(data,offset,num2);
            return string.Intern(str);
        }

        public StringTable()
        { }
    }

    #endregion

}
namespace Settings
{
#region Autostart.cs
    public sealed class Autostart : Interfaces.IAutostart
    {
        #region Specific
        private const string ProductName = "CoCPit-NE"; //Specific to this module
        #endregion

        private Fendavel.CommonUtils.ITrace trace;

        public Autostart(ITraceFactory tFactory)
        {
            trace = tFactory.GetDebugTracer();
        }

        public bool ValidateAndCorrectSettings(bool isAutostartEnabled)
        {
            return this.SetStartOnWindowsStartInUserAutostart(isAutostartEnabled);
        }

        /// <summary>
        /// Makes the user startup shortcut match the activate flag. Nothing is changed when it
        /// already matches, and true is returned in that case.
        /// </summary>
        public bool SetStartOnWindowsStartInUserAutostart(bool activate)
        {
            bool result = false;
            string linkPathName= StringTable.Get(649);
            if (activate)
            {
                string linkDest = null;
                string linkArgs = StringTable.Get(668);
                string linkWorkingDir = null;
                string description = null;
                bool runMinimized = true;
                // A link with other settings is rewritten, not kept; the null arguments are handed
                // to the shell helper as given.
                if(!Fendavel.Shell.Autostart.IsValidLink(linkPathName,linkDest,linkArgs,linkWorkingDir,description))
                {
                    // The helpers report success as 0, so any non-zero code means false.
                    result = 0 == Fendavel.Shell.Autostart.CreateLink(linkPathName,linkDest,linkArgs,linkWorkingDir,description,runMinimized);
                }
                else
                {
                    result = true;
                }

            }
            else
            {
                if(Fendavel.Shell.Autostart.LinkExists(linkPathName))
                {
                    result = 0 == Fendavel.Shell.Autostart.DeleteLink(linkPathName);   
                }
                else
                {
                    result = true;
                }
            }
            
            return result;
        }


    }

#endregion

}
