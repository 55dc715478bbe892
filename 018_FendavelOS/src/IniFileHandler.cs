using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Fendavel.OS
{
    /// <summary>
    /// Reads and writes ini files through the kernel32 profile functions. Off Windows, where these
    /// are not at hand, the file itself is read and written by the same rules.
    /// </summary>
    public static class IniFileHandler
    {
        const int BufferSize = 32767;

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern uint NativeGetPrivateProfileString(string section, string key, string defaultValue, StringBuilder buffer, uint size, string fileName);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern uint NativeGetPrivateProfileSection(string section, [Out] char[] buffer, uint size, string fileName);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool NativeWritePrivateProfileString(string section, string key, string value, string fileName);

        [DllImport("kernel32.dll")]
        static extern void SetLastError(uint errorCode);

        static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// Reads one value. A missing key or file gives the default, reported as
        /// ERROR_FILE_NOT_FOUND when the default is null and as SUCCESS otherwise.
        /// </summary>
        public static SystemErrorCodes GetPrivateProfileString(string section, string key, string defaultValue, string fileName, out string value)
        {
            bool found;
            if (IsWindows)
            {
                StringBuilder buffer = new StringBuilder(BufferSize);
                SetLastError(0);
                NativeGetPrivateProfileString(section, key, null, buffer, (uint)buffer.Capacity, fileName);
                int error = Marshal.GetLastWin32Error();
                if (error != 0 && error != (int)SystemErrorCodes.ERROR_FILE_NOT_FOUND)
                {
                    value = defaultValue;
                    return (SystemErrorCodes)error;
                }
                found = (error == 0);
                value = buffer.ToString();
            }
            else
            {
                Dictionary<string, string> keys = ReadSection(section, fileName);
                value = null;
                found = (keys != null && key != null && keys.TryGetValue(key, out value));
            }
            if (!found)
            {
                value = defaultValue;
                return defaultValue == null ? SystemErrorCodes.ERROR_FILE_NOT_FOUND : SystemErrorCodes.SUCCESS;
            }
            return SystemErrorCodes.SUCCESS;
        }

        /// <summary>
        /// Reads one unsigned number; a missing or unreadable entry leaves the default.
        /// </summary>
        public static SystemErrorCodes GetPrivateProfileInt(string section, string key, uint defaultValue, string fileName, ref uint value)
        {
            string text;
            uint number;
            value = defaultValue;
            SystemErrorCodes rc = GetPrivateProfileString(section, key, null, fileName, out text);
            if (rc != SystemErrorCodes.SUCCESS)
            {
                return rc;
            }
            if (!uint.TryParse(text.Trim(), out number))
            {
                return SystemErrorCodes.ERROR_INVALID_DATA;
            }
            value = number;
            return SystemErrorCodes.SUCCESS;
        }

        /// <summary>
        /// Reads all key=value entries of a section; keys compare without case, the first entry of
        /// a key counts.
        /// </summary>
        public static SystemErrorCodes GetPrivateProfileSection(string section, string fileName, ref Dictionary<string, string> keys)
        {
            Dictionary<string, string> read;
            if (IsWindows)
            {
                char[] buffer = new char[BufferSize];
                SetLastError(0);
                uint length = NativeGetPrivateProfileSection(section, buffer, (uint)buffer.Length, fileName);
                int error = Marshal.GetLastWin32Error();
                if (length == 0 && error != 0)
                {
                    return (SystemErrorCodes)error;
                }
                read = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string entry in new string(buffer, 0, (int)length).Split('\0'))
                {
                    AddEntry(read, entry);
                }
            }
            else
            {
                read = ReadSection(section, fileName);
                if (read == null)
                {
                    return SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                }
            }
            keys = read;
            return SystemErrorCodes.SUCCESS;
        }

        /// <summary>
        /// Writes one value, adding the key and the section where they are missing.
        /// </summary>
        public static SystemErrorCodes WritePrivateProfileString(string section, string key, string value, string fileName)
        {
            if (IsWindows)
            {
                SetLastError(0);
                if (NativeWritePrivateProfileString(section, key, value, fileName))
                {
                    return SystemErrorCodes.SUCCESS;
                }
                return (SystemErrorCodes)Marshal.GetLastWin32Error();
            }
            try
            {
                List<string> lines = File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName, Encoding.Default)) : new List<string>();
                int sectionLine = -1;
                int insertAt = lines.Count;
                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i].Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        if (sectionLine >= 0)
                        {
                            break;
                        }
                        if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                        {
                            sectionLine = i;
                            insertAt = i + 1;
                        }
                        continue;
                    }
                    if (sectionLine < 0 || line.Length == 0)
                    {
                        continue;
                    }
                    insertAt = i + 1;
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        insertAt = -1;
                        break;
                    }
                }
                if (sectionLine < 0)
                {
                    lines.Add("[" + section + "]");
                    insertAt = lines.Count;
                }
                if (insertAt >= 0)
                {
                    lines.Insert(insertAt, key + "=" + value);
                }
                File.WriteAllLines(fileName, lines.ToArray(), Encoding.Default);
                return SystemErrorCodes.SUCCESS;
            }
            catch (UnauthorizedAccessException)
            {
                return SystemErrorCodes.ERROR_ACCESS_DENIED;
            }
            catch (DirectoryNotFoundException)
            {
                return SystemErrorCodes.ERROR_PATH_NOT_FOUND;
            }
            catch (IOException)
            {
                return SystemErrorCodes.ERROR_GEN_FAILURE;
            }
        }

        /// <summary>
        /// The entries of the first section of that name, or null when file or section is missing.
        /// </summary>
        static Dictionary<string, string> ReadSection(string section, string fileName)
        {
            if (section == null || string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            Dictionary<string, string> keys = null;
            foreach (string raw in File.ReadAllLines(fileName, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (keys != null)
                    {
                        break;
                    }
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    {
                        keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }
                }
                else if (keys != null && !line.StartsWith(";"))
                {
                    AddEntry(keys, line);
                }
            }
            return keys;
        }

        static void AddEntry(Dictionary<string, string> keys, string entry)
        {
            int eq = entry.IndexOf('=');
            if (eq <= 0)
            {
                return;
            }
            string key = entry.Substring(0, eq).Trim();
            if (!keys.ContainsKey(key))
            {
                keys.Add(key, entry.Substring(eq + 1).Trim());
            }
        }
    }
}
