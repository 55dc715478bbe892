/*
 * Opens or locates folders in Windows Explorer, either by starting explorer.exe with a quoted path
 * or through a shell COM object created from a class id. Each Explore method builds its own shell
 * object with CreateShellClass and returns a SystemErrorCodes value. That value is SUCCESS,
 * ERROR_INVALID_FUNCTION when no object could be made, ERROR_FILE_NOT_FOUND when NameSpace
 * resolves nothing, or a code mapped from a caught exception. Only the class id is shared between
 * calls.
 */
using System;
using System.Text;
using System.Diagnostics;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Process 
{
    public class ExplorerHelper
    {
        /// <summary>
        /// Class id that CreateShellClass turns into a COM type with Type.GetTypeFromCLSID.
        /// </summary>
        internal static Guid CLSID_ShellClass = new Guid("13709620-c279-11ce-a49e-444553540000");

        /// <summary>
        /// Returns null on any failure instead of throwing, so every caller must test for null.
        /// </summary>
        private static Shell32.IShellDispatch4 CreateShellClass()
        {
            Shell32.IShellDispatch4 ret = null;

            try
            {
                object obj = Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_ShellClass));
                if (obj == null)
                {
                    Debugout("CreateIShellDispatch4: failed to create an instance of Shel32.ShellClass");
                }
                else
                {
                    // A failed cast throws InvalidCastException, which the general catch below
                    // turns into a null result.
                    ret = (Shell32.IShellDispatch4)obj;
                }
            }
            catch (System.Runtime.InteropServices.COMException c)
            {
                Debugout("CreateIShellDispatch4; Exception :" + c.Message.ToString());
            }
            catch (Exception e)
            {
                Debugout("CreateIShellDispatch4; Exception :" + e.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// A null or empty path does nothing, and errors from starting the process are not caught
        /// here.
        /// </summary>
        public static void OpenShareInExplorer(string completePathToShare)
        {
            if (string.IsNullOrEmpty(completePathToShare) == true)
                return;

            StringBuilder sb = new StringBuilder();
            string quote = "\"";
            // Wrapping the path in quotes keeps one with spaces as a single argument, so C:\My
            // Share becomes "C:\My Share".
            sb.AppendFormat("{0}{1}{0}", quote, completePathToShare);
            Debugout("ExplorerHelper:OpenShareInExplorer trying to open location:" + sb.ToString());
            // The using block only releases the Process handle at once; it neither waits for
            // Explorer nor closes it.
            using (System.Diagnostics.Process explorerProcess = System.Diagnostics.Process.Start("explorer.exe", sb.ToString()))
            {
            }
        }

        /// <summary>
        /// Checks that the shell can resolve the folder, without opening any window.
        /// </summary>
        public static SystemErrorCodes ExploreFindFolder(string strFolder)
        {
            SystemErrorCodes ret = SystemErrorCodes.SUCCESS;
            try
            {
                Shell32.IShellDispatch4 pSD4;
                pSD4 = ExplorerHelper.CreateShellClass();
                if (pSD4 == null)
                {
                    ret = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    return ret;
                }

                //just find
                Shell32.Folder folder;

                // NameSpace gives null for a path it cannot resolve, which is reported as
                // ERROR_FILE_NOT_FOUND.
                folder = pSD4.NameSpace(strFolder);
                if (folder == null)
                {
                    ret = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                    return ret;
                }
            }
            catch (System.Runtime.InteropServices.COMException c)
            {
                Debugout("ExploreFindFolder; Exception :" + c.Message.ToString());
                // COM failures carry an HRESULT in ErrorCode, which is mapped to a Win32 code.
                ret = Win32Error.FromHResult((HRESULT)c.ErrorCode);
            }
            catch (Exception e)
            {
                Debugout("ExploreFindFolder; Exception :" + e.Message.ToString());
                // Other exceptions have no HRESULT, so the thread's last Win32 error is reported
                // instead.
                ret = Win32Error.GetLastError();
            }
            return ret;
        }

        /// <summary>
        /// Opens the folder without checking it first, so a bad path surfaces only if Explore
        /// throws.
        /// </summary>
        public static SystemErrorCodes ExploreOpenFolder(string strFolder)
        {
            SystemErrorCodes ret = SystemErrorCodes.SUCCESS;
            try
            {
                Shell32.IShellDispatch4 pSD4;
                pSD4 = ExplorerHelper.CreateShellClass();
                if (pSD4 == null)
                {
                    ret = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    return ret;
                }

                //open
                pSD4.Explore(strFolder);
            }
            catch (System.Runtime.InteropServices.COMException c)
            {
                Debugout("ExploreOpenFolder; Exception :" + c.Message.ToString());
                ret = Win32Error.FromHResult((HRESULT)c.ErrorCode);
            }
            catch (Exception e)
            {
                Debugout("ExploreOpenFolder; Exception :" + e.Message.ToString());
                ret = Win32Error.GetLastError();
            }
            return ret;
        }

        /// <summary>
        /// Runs the NameSpace check before Explore, so a missing folder returns
        /// ERROR_FILE_NOT_FOUND before any window opens.
        /// </summary>
        public static SystemErrorCodes ExploreFolder(string strFolder)
        {
            SystemErrorCodes ret = SystemErrorCodes.SUCCESS;
            try
            {
                Shell32.IShellDispatch4 pSD4;
                pSD4 = ExplorerHelper.CreateShellClass();
                if (pSD4 == null)
                {
                    ret = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    return ret;
                }

                //just find
                Shell32.Folder folder;

                folder = pSD4.NameSpace(strFolder);
                if (folder == null)
                {
                    ret = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                    return ret;
                }

                //open
                pSD4.Explore(strFolder);
            }
            catch (System.Runtime.InteropServices.COMException c)
            {
                Debugout("ExploreFolder; Exception :" + c.Message.ToString());
                ret = Win32Error.FromHResult((HRESULT)c.ErrorCode);
            }
            catch (Exception e)
            {
                Debugout("ExploreFolder; Exception :" + e.Message.ToString());
                ret = Win32Error.GetLastError();
            }
            return ret;
        }
        /// <summary>
        /// Compiled out unless DEBUG_OUT is defined, like the logger in AirplaneMode.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("ExplorerHelper: " + str);
        }
    }


}
