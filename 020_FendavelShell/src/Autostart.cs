using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.Text;

namespace Fendavel.Shell
{
    // ++++++++++++++++++++++++++++++++++++++++++++++++++
    // CLASS:   Autostart
    //
    // shell links (*.lnk) in the user's startup folder
    // methods returning int give 0 on success, else the HRESULT
    // ++++++++++++++++++++++++++++++++++++++++++++++++++
    public static class Autostart
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINNOACTIVE = 7;
        private const int MAX_PATH = 260;

        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
            void Resolve(IntPtr hwnd, uint fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        // +++++++++++++++++++++++++++++
        // a name without folder lies in the startup folder;
        // a missing destination is this program
        // +++++++++++++++++++++++++++++
        static string GetLinkPath(string linkPathName)
        {
            string path = linkPathName;
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), path);
            }
            if (!String.Equals(Path.GetExtension(path), ".lnk", StringComparison.OrdinalIgnoreCase))
            {
                path += ".lnk";
            }
            return path;
        }

        static string GetDestination(string linkDest)
        {
            if (!String.IsNullOrEmpty(linkDest))
            {
                return linkDest;
            }
            Assembly entry = Assembly.GetEntryAssembly();
            return (entry != null) ? entry.Location : String.Empty;
        }

        static string GetWorkingDir(string linkWorkingDir, string linkDest)
        {
            if (!String.IsNullOrEmpty(linkWorkingDir))
            {
                return linkWorkingDir;
            }
            return Path.GetDirectoryName(linkDest) ?? String.Empty;
        }

        public static bool LinkExists(string linkPathName)
        {
            return File.Exists(GetLinkPath(linkPathName));
        }

        // +++++++++++++++++++++++++++++
        // true if the link exists and points to the destination
        // with the arguments, working folder and description given
        // +++++++++++++++++++++++++++++
        public static bool IsValidLink(string linkPathName, string linkDest, string linkArgs, string linkWorkingDir, string description)
        {
            string path = GetLinkPath(linkPathName);
            if (!File.Exists(path))
            {
                return false;
            }
            string dest = GetDestination(linkDest);
            try
            {
                return LinkMatches(path, dest, linkArgs ?? String.Empty, GetWorkingDir(linkWorkingDir, dest), description ?? String.Empty);
            }
            catch (Exception)
            {
                // no shell link object (no Windows shell) or an unreadable link
                return false;
            }
        }

        // the shell link object is only touched in here, so a system
        // without it fails inside the callers' try blocks
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool LinkMatches(string path, string dest, string args, string workingDir, string description)
        {
            IShellLinkW link = (IShellLinkW)new ShellLink();
            ((IPersistFile)link).Load(path, 0);
            StringBuilder sb = new StringBuilder(MAX_PATH);
            link.GetPath(sb, sb.Capacity, IntPtr.Zero, 0);
            if (!String.Equals(sb.ToString(), dest, StringComparison.OrdinalIgnoreCase)) { return false; }
            sb = new StringBuilder(1024);
            link.GetArguments(sb, sb.Capacity);
            if (sb.ToString() != args) { return false; }
            sb = new StringBuilder(MAX_PATH);
            link.GetWorkingDirectory(sb, sb.Capacity);
            if (!String.Equals(sb.ToString(), workingDir, StringComparison.OrdinalIgnoreCase)) { return false; }
            sb = new StringBuilder(1024);
            link.GetDescription(sb, sb.Capacity);
            return sb.ToString() == description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SaveLink(string path, string dest, string args, string workingDir, string description, int showCmd)
        {
            IShellLinkW link = (IShellLinkW)new ShellLink();
            link.SetPath(dest);
            link.SetArguments(args);
            link.SetWorkingDirectory(workingDir);
            link.SetDescription(description);
            link.SetShowCmd(showCmd);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            ((IPersistFile)link).Save(path, true);
        }

        public static int CreateLink(string linkPathName, string linkDest, string linkArgs, string linkWorkingDir, string description, bool runMinimized)
        {
            string path = GetLinkPath(linkPathName);
            string dest = GetDestination(linkDest);
            try
            {
                SaveLink(path, dest, linkArgs ?? String.Empty, GetWorkingDir(linkWorkingDir, dest), description ?? String.Empty,
                         runMinimized ? SW_SHOWMINNOACTIVE : SW_SHOWNORMAL);
                return 0;
            }
            catch (Exception ex)
            {
                return (ex.HResult != 0) ? ex.HResult : -1;
            }
        }

        public static int DeleteLink(string linkPathName)
        {
            try
            {
                File.Delete(GetLinkPath(linkPathName));
                return 0;
            }
            catch (Exception ex)
            {
                return (ex.HResult != 0) ? ex.HResult : -1;
            }
        }
    }
}
