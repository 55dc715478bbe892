#define DEBUG_OUT

using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace Fendavel.Shell
{
    // ++++++++++++++++++++++++++++++++++++++++++++++++++
    // CLASS:   Browser      
    // 
    // helper class to find and start the
    // default web browser
    // ++++++++++++++++++++++++++++++++++++++++++++++++++
    public static class Browser
    {
        #region types
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // ENUM:  BrowserType
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public enum BrowserType
        {
            Unknown = 0,
            InternetExplorer = 1,
            Firefox = 2,
            NetscapeNavigator = 3,
            Opera = 4,
            THome = 5,
            Safari = 6,
            Chrome = 7,
            Maxthon = 8,
            NoDefaultBrowser = UInt16.MaxValue,
        }

        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // ENUM:  FindExecReturn
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public enum FindExecReturn
        {
            // these are my own defines, but I use to use the same ones
            // as FindExecutable to tell the caller what happened
            ERROR_UNKNOWN               = 1,    // (unknown)
            ERROR_FILE_NOT_FOUND        = 2,    // ERROR_FILE_NOT_FOUND
            ERROR_PATH_NOT_FOUND        = 3,    // ERROR_PATH_NOT_FOUND
            ERROR_OUT_OF_MEMORY         = 8,    // ERROR_NOT_ENOUGH_MEMORY
            ERROR_FILE_NO_ASSOCIATION   = 31,   // ERROR_BAD_FORMAT
            ERROR_FILE_SUCCESS          = 32    // (SE_ERR_FNF - SE_ERR_SHARE) 
        }
        #endregion

        #region FindExecutable
        // +++++++++++++++++++++++++++++
        // call FindExecutable
        // 
        // ++++++++++++++++
        [DllImport("shell32.dll",
                    CharSet = CharSet.Auto,
                    CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern FindExecReturn FindExecutable
        (
            [In] [MarshalAs(UnmanagedType.LPTStr)] string lpFile,
            [In] [MarshalAs(UnmanagedType.LPTStr)] string lpDirectory,
            StringBuilder lpResult
        );
        #endregion

        #region helpers
        static BrowserType ParseDefaultBrowserExecutable(string strBrowserPath)
        {
            BrowserType e = BrowserType.Unknown;

            // determine which one it is case insensitive
            strBrowserPath = strBrowserPath.ToLower();
            if (strBrowserPath.Contains(BrowserConstants.TAG_IEXPLORER))
            {
                e = BrowserType.InternetExplorer;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_FIREFOX))
            {
                e = BrowserType.Firefox;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_NETSCAPE))
            {
                e = BrowserType.NetscapeNavigator;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_OPERA))
            {
                e = BrowserType.Opera;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_THOME))
            {
                e = BrowserType.THome;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_SAFARI))
            {
                e = BrowserType.Safari;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_CHROME))
            {
                e = BrowserType.Chrome;
            }
            else if (strBrowserPath.Contains(BrowserConstants.TAG_MAXTHON))
            {
                e = BrowserType.Maxthon;
            }

            return e;
        }
        #endregion

        #region public
        public static BrowserType GetDefaultBrowser()
        {
            BrowserType           eBrowser     = BrowserType.Unknown;
            string                browserPath  = null;
            FindExecReturn        ret          = GetDefaultBrowserExecutable(out browserPath);

            // browserPath is set only on the success path, so the null test guards against
            // FindExecutable returning 32.
            if ((FindExecReturn.ERROR_FILE_SUCCESS == ret) && (null != browserPath))
            {
                eBrowser = ParseDefaultBrowserExecutable(browserPath);
            }
            else if (ret == FindExecReturn.ERROR_FILE_NO_ASSOCIATION)
            {
                // a little hack such that we can tell the caller that there was 
                // no default browser set found
                eBrowser = BrowserType.NoDefaultBrowser;
            }

            return eBrowser;
        }

        public static FindExecReturn GetDefaultBrowserExecutable(out string browserExec)
        {
            // a blank string
            browserExec                 = null;
            FindExecReturn  eReturnValue = FindExecReturn.ERROR_FILE_SUCCESS;            

            try
            {
                // The buffer holds MAX_PATH (0x104 = 260) characters, the size FindExecutable
                // expects for lpResult.
                StringBuilder   sbPathBuffer      = new StringBuilder(BrowserConstants.MAX_PATH);
                // FindExecutable needs an existing file with a .htm extension to look up the
                // association, so an empty one is created in the temp folder if it is missing.
                string          strHtmFile        = Path.Combine(Path.GetTempPath(), BrowserConstants.HTM_FILE);
                if (!File.Exists(strHtmFile))
                {
                    File.WriteAllText(strHtmFile, String.Empty);
                }
                string          strSearchPath     = Path.GetFileName(strHtmFile);
                string          strStartIn        = Path.GetDirectoryName(strHtmFile);

                // call the shell
                eReturnValue  = FindExecutable(
                                                strSearchPath,
                                                strStartIn,
                                                sbPathBuffer
                                               );

                //
                // if the return value is smaller than 32, 
                // an error has occured
                //
                if ((int)eReturnValue <= 32)
                {
                    Debugout(String.Format("GetDefaultBrowserExecutable failed with rc = {0}", eReturnValue));
                    goto Exit;
                }

                // Any success value above 32 is normalized to ERROR_FILE_SUCCESS, which callers
                // compare against.
                eReturnValue = FindExecReturn.ERROR_FILE_SUCCESS;
                browserExec = sbPathBuffer.ToString();
            }
            catch (OutOfMemoryException ex)   // thrown by StringBuilder
            {
                Debugout(String.Format("GetDefaultBrowserExecutable; Exception :{0}", ex.ToString()));
                eReturnValue = FindExecReturn.ERROR_OUT_OF_MEMORY;
            }
            catch (Exception ex)
            {
                Debugout(String.Format("GetDefaultBrowserExecutable; Exception :{0}", ex.ToString()));
                eReturnValue = FindExecReturn.ERROR_UNKNOWN;
            }
        
        Exit:
            return eReturnValue;
        }

        public static FileVersionInfo GetDefaultBrowserFileVersion()
        {
            FileVersionInfo     fileVersionInfo     = null;
            string browserExec  = null;
            FindExecReturn ret  = GetDefaultBrowserExecutable(out browserExec);

            if ((FindExecReturn.ERROR_FILE_SUCCESS == ret) && (null != browserExec))
            {
                fileVersionInfo = FileVersionInfo.GetVersionInfo(browserExec);
            }

            return fileVersionInfo;
        }

        public static bool StartDefaultBrowser(string strURI, bool bUseNewInstance)
        {
            bool                bResult     = true;
            string              browserExec  = null;
            FindExecReturn      ret         = GetDefaultBrowserExecutable(out browserExec);

            // I. the default browser exists
            if ((FindExecReturn.ERROR_FILE_SUCCESS == ret) && (null != browserExec))
            {
                BrowserType eDefaultBrowser = ParseDefaultBrowserExecutable(browserExec);

                if (BrowserType.Unknown == eDefaultBrowser)
                {
                    try
                    {
                        // start a non-default browser e.g. Internet tools
                        Process.Start(strURI);
                    }
                    catch (Exception ex)
                    {
                        Debugout(String.Format("Exception while trying to launch default browser {0}: {1}, therefore launching internet explorer.",
                                                browserExec, ex.ToString()));

                        // fallback
                        bResult = StartInternetExplorer(strURI, bUseNewInstance);
                    }
                }
                else
                {
                    // start the expected default browser
                    // and try to load the proposed path
                    // with a command line argument in order
                    // to force it to open a new instance if required

                    // 3. prepare the commandline for the new process
                    // -new
                    string strArgs = BrowserCmdLineArgs.GetArgs(eDefaultBrowser, bUseNewInstance, strURI);

                    try
                    {
                        // start the application
                        Process.Start(browserExec, strArgs);
                    }
                    catch (Exception ex)
                    {
                        Debugout(String.Format("Exception while trying to launch default browser {0}: {1}, therefore launching internet explorer.",
                                                browserExec, ex.ToString()));

                        // fallback
                        bResult = StartInternetExplorer(strURI, bUseNewInstance);
                    }
                }
            }
            else
            {
                // fallback
                bResult = StartInternetExplorer(strURI, bUseNewInstance);
            }

            return bResult;
        }

        public static bool StartInternetExplorer(string strURI, bool bUseNewInstance)
        {
            bool    bResult     = true;
            string  strArgs     = BrowserCmdLineArgs.GetArgs(BrowserType.InternetExplorer, bUseNewInstance, strURI);

            try
            {
                // The name is resolved through the search path and App Paths, because no folder is
                // given.
                Process.Start(BrowserConstants.IEXPLORER_PATH, strArgs);
            }
            catch (Exception ex)
            {
                Debugout(String.Format("Exception while trying to launch internet explorer: {0}.",
                                        ex.ToString()));

                bResult = false;
            }

            return bResult;
        }
        #endregion

        #region test
        [Conditional("DEBUG_OUT")]
        static void Debugout(string str)
        {
            Fendavel.OS.OutputHelper.WriteLine("shell:  Browser: " + str);
        }
        #endregion

        #region internal class :BrowserConstants
        static class BrowserConstants
        {
            internal const int MAX_PATH = 0x104;
            internal const string HTM_FILE = @"empty.htm"; // created in the temp folder if missing

            // IE
            internal const string IEXPLORER_PATH = @"iexplore.exe";
            internal const string TAG_IEXPLORER = @"iexplore.exe";
            
            // FF
            internal const string TAG_FIREFOX = @"firefox.exe";

            // NN
            internal const string TAG_NETSCAPE = @"netscape.exe";

            // Opera
            internal const string TAG_OPERA = @"opera.exe";

            // T*Online
            internal const string TAG_THOME = @"browser.exe";

            // Safari
            internal const string TAG_SAFARI = @"safari.exe";

            // Chrome
            internal const string TAG_CHROME = @"chrome.exe";

            // Maxthon
            internal const string TAG_MAXTHON = @"maxthon.exe";
        }
        #endregion

        #region internal class :BrowserCmdLineArgs
        static class BrowserCmdLineArgs
        {
            ///
            /// Array of command line options
            static string[,] m_Args;            
                                              // Usage: [X]Browser [options] [URL]
                                              //
                                              //    -height <value>   Set height of the window.
                                              //
                                              //    -width <value>    Set width of the window.
                                              //
                                              //    -private          Open URL in private browsing mode.
                                              //                      Requires Firefox 3.5 or higher.
                                              //    -new-tab <URL>    Open the URL in new tab of most recently
                                              //                      used Firefox window and raise the window.
                                              //
                                              //    [<URL>]           Open the URL in an new firefox window.
                                              //    -new-window [<URL>]
                                              //                      Open an new firefox window and raise the window.
                                              //
                                              //    -P [<Profile Name>]
                                              //                      Start with <Profile Name> as the user profile.
                                              //                      If there is no profile called <Profile Name>,
                                              //                      then a profile wizard will be displayed to
                                              //                      create a new profile with that name.
                                              //                      If <Profile Name> is not included in the 
                                              //                      command, the profile manager is displayed.
                                              //
#pragma warning disable 169
            static BrowserCmdLineArgs()
            {
                // better hard-coded and non-hard-coded (number of browsers) :
                int nCount = Enum.GetValues(typeof(BrowserType)).GetLength(0);
                
                m_Args = new string[nCount, 2];

                // 0 - Unknown                (don't care)
                m_Args[(int)BrowserType.Unknown, 0]                     = @"<URI>";
                m_Args[(int)BrowserType.Unknown, 1]                     = @"-new <URI>";

                // 1 - InternetExplorer
                // IE 6, IE7 always opens a new instance (with a non-system-service)
                m_Args[(int)BrowserType.InternetExplorer, 0]            = @"<URI>";
                m_Args[(int)BrowserType.InternetExplorer, 1]            = @"-new <URI>"; 

                // 2 - Firefox
                m_Args[(int)BrowserType.Firefox, 0]                     = @"<URI>";
                m_Args[(int)BrowserType.Firefox, 1]                     = @"-new-window <URI>";

                // 3 - NetscapeNavigator
                m_Args[(int)BrowserType.NetscapeNavigator, 0]           = @"<URI>";
                // These browsers get no new-instance flag, so both columns are the same.
                m_Args[(int)BrowserType.NetscapeNavigator, 1]           = @"<URI>";

                // 4 - Opera
                m_Args[(int)BrowserType.Opera, 0]                       = @"<URI>";
                m_Args[(int)BrowserType.Opera, 1]                       = @"<URI>";

                // 5 - THome
                m_Args[(int)BrowserType.THome, 0]                       = @"<URI>";
                m_Args[(int)BrowserType.THome, 1]                       = @"<URI>";

                // 6 - Safari
		        m_Args[(int)BrowserType.Safari, 0]                      = @"<URI>";
		        m_Args[(int)BrowserType.Safari, 1]                      = @"<URI>";

                // 7 - Chrome
		        m_Args[(int)BrowserType.Chrome, 0]                      = @"<URI>";
		        m_Args[(int)BrowserType.Chrome, 1]                      = @"-new-window <URI>";
                
                // 8 - Maxthon
		        m_Args[(int)BrowserType.Maxthon, 0]                     = @"<URI>";
		        m_Args[(int)BrowserType.Maxthon, 1]                     = @"<URI>";
            }
#pragma warning restore 169

            internal static string GetArgs(BrowserType browser, bool bUseNewInstance, string strURI)
            {
                // retrieve the string from the table from its field position
                string strArgs = m_Args[(int)browser, bUseNewInstance ? 1 : 0];

                // replace <URI> with the quoted string passed
                strArgs = strArgs.Replace(@"<URI>", "\"" + strURI + "\"");

                return strArgs;
            }
        }
        #endregion
    }
}
