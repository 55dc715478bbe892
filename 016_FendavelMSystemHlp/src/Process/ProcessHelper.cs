/*
 * Finds the running processes whose executable name matches a file on disk. GetProcessesByPath
 * takes the file name without extension from the given path and from its short and long path
 * forms. It lowercases these names into a set, then scans every running process and keeps those
 * whose lowercase ProcessName is in the set. The method returns null instead of an empty array
 * when nothing matches. Its diagnostic messages go through Debugout, which is compiled in only
 * when DEBUG_OUT is defined.
 */
using System;
using Fendavel.MSystemHlp.Container;
using Fendavel.OS;
using FileHelper = Fendavel.OS.FileIOHelper;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Fendavel.MSystemHlp.Process
{
    using Process = System.Diagnostics.Process;

    public static class ProcessHelper 
    {
        /// <summary>
        /// Returns null when the file does not exist, when no process matches, or when an
        /// ArgumentException is raised; any other exception reaches the caller. Matching is by name
        /// only, so a process started from another directory under the same file name is also
        /// returned.
        /// </summary>
        public static Process[] GetProcessesByPath(string fullPath)
        {
            Process[] processes = null;
            try
            {
                if (!File.Exists(fullPath))
                {
                    Debugout("GetProcessesByPath: path does not exist");
                    return processes;
                }

                // Lowercase entries make the later comparison ignore case, and the set collapses
                // repeats from the three path forms; for example a long name myapplication and a
                // short name myappl~1 give two entries, while identical forms give one.
                HashSet<string> names = new HashSet<string>();
                string name = Path.GetFileNameWithoutExtension(fullPath);
                if (name != null)
                {
                    names.Add(name.ToLower());
                }
                else
                {
                    Debugout("GetProcessesByPath: unexpected error, GetFileNameWithoutExtension returned null");
                }
#region shortname
                string shortpath;
                // Adding the short-path name lets a process that reports its 8.3 name still match;
                // a failed lookup is only logged and the names already collected are still used.
                SystemErrorCodes rc = FileHelper.GetShortPathName(fullPath, out shortpath);
                if(rc == SystemErrorCodes.ERROR_SUCCESS &&
                    shortpath != null)
                {
                    name = Path.GetFileNameWithoutExtension(shortpath);
                    if (name != null)
                    {
                        names.Add(name.ToLower());
                    }
                    else
                    {
                        Debugout("GetProcessesByPath: unexpected error, GetFileNameWithoutExtension " +
                                    "for short path returned null");
                    }
                }
                else
                {
                    Debugout(String.Format(
                                "GetProcessesByPath: GetShortPathName failed with rc = {0}", rc));
                }
#endregion shortname
#region longname
                string longpath;
                // As with the short form, a failure here only skips this name and does not stop
                // the search.
                rc = FileHelper.GetLongPathName(fullPath, out longpath);
                if (rc == SystemErrorCodes.ERROR_SUCCESS &&
                    longpath != null)
                {
                    name = Path.GetFileNameWithoutExtension(longpath);
                    if (name != null)
                    {
                        names.Add(name.ToLower());
                    }
                    else
                    {
                        Debugout("GetProcessesByPath: unexpected error, GetFileNameWithoutExtension " +
                                    "for long path returned null");
                    }
                }
                else
                {
                    Debugout(String.Format(
                                "GetProcessesByPath: GetLongPathName failed with rc = {0}", rc));
                }
#endregion longname
                List<Process> foundProcesses = new List<Process>();
                // ProcessName carries no extension, which is why every name in the set was taken
                // without one.
                Process[] processs = Process.GetProcesses();
                if (processs != null)
                {
                    foreach (var process in processs)
                    {
                        if (names.Contains(process.ProcessName.ToLower()))
                        {
                            foundProcesses.Add(process);
                        }
                    }
                }
                // An empty result stays null here rather than becoming a zero-length array.
                if (foundProcesses.Count > 0)
                {
                    processes = foundProcesses.ToArray();
                }
            }
            catch (ArgumentException e)
            {
                // Only ArgumentException is caught, and it also produces a null result.
                Debugout("GetProcessesByPath; Exception :" + e.Message.ToString());
            }
            return processes;
        }

        /// <summary>
        /// Calls to this method, including the string building in their arguments, are removed by
        /// the compiler unless DEBUG_OUT is defined.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("os: ProcessHelper: " + str);
        }
    }

}
