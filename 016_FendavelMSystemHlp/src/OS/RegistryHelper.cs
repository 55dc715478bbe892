using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Windows;
using Microsoft.Win32;

namespace Fendavel.MSystemHlp.OS
{
    /// <summary>
    /// Wraps Microsoft.Win32 registry calls so that every public method returns a RegistryError
    /// code instead of throwing; out values are set before any exception can escape.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>Analyze exception and return corresponding error.</summary>
        /// <returns>Returns corresponding error or success.</returns>
        /// <param name="e">Exception to analyze.</param>
        /// <param name="key">Optional RegistryKey to determine if sucessfull.</param>
        private static RegistryError AnalyzeError(Exception e, RegistryKey key)
        {
            if (null == e)
            {
                // No exception means success only when a key came back; a null key, such as a
                // subkey that does not exist, is reported as INVALID_REGKEY.
                return (null == key ? RegistryError.INVALID_REGKEY : RegistryError.SUCCESS);
            }
            // Exact type comparison, so subclasses of these two exceptions fall through to UNKNOWN
            // rather than INVALID_PERMISSIONS.
            if (typeof(SecurityException) == e.GetType() ||
                typeof(UnauthorizedAccessException) == e.GetType())
            {
                return RegistryError.INVALID_PERMISSIONS;
            }
            // Every other exception, including argument, disposal, IO and cast errors, collapses
            // into UNKNOWN, so callers cannot tell these causes apart.
            return RegistryError.UNKNOWN;
        }

        /// <summary>
        /// Open subkey in HKEY_LOCAL_MACHINE with the specified permissions.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">"QWER\\ASDF\\YTREWQ".</param>
        /// <param name="perm">ReadSubTree, ReadWriteSubTree.</param>
        /// <param name="key">Out: Subkey, null on error.</param>
        public static RegistryError OpenSubKeyHKLM(string strKey, RegistryKeyPermissionCheck perm, out RegistryKey key)
        {
            // Cleared first so the caller sees null on every error path, since the out parameter
            // must be assigned before any return.
            key = null;
            try
            {
                // A missing subkey returns null here without throwing, which AnalyzeError turns
                // into INVALID_REGKEY.
                key = Registry.LocalMachine.OpenSubKey(strKey, perm);
                return AnalyzeError(null, key);
            }
            catch (SecurityException e)
            {
                // The specific catch blocks all map the same way as the final catch; only
                // SecurityException yields INVALID_PERMISSIONS here, everything else is UNKNOWN.
                return AnalyzeError(e, null);
            }
            catch (ArgumentNullException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Open subkey in HKEY_CURRENT_USER with the specified permissions.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">"QWER\\ASDF\\YTREWQ".</param>
        /// <param name="perm">ReadSubTree, ReadWriteSubTree.</param>
        /// <param name="key">Out: Subkey, null on error.</param>
        public static RegistryError OpenSubKeyHKCU(string strKey, RegistryKeyPermissionCheck perm, out RegistryKey key)
        {
            key = null;
            try
            {
                // Same rules as the HKLM variant, applied under HKEY_CURRENT_USER.
                key = Registry.CurrentUser.OpenSubKey(strKey, perm);
                return AnalyzeError(null, key);
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentNullException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Create (or open if exist) subkey in HKEY_LOCAL_MACHINE.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="name">"QWER\\ASDF\\YTREWQ".</param>
        /// <param name="perm">ReadSubTree, ReadWriteSubTree.</param>
        /// <param name="key">Out: Subkey, null on error.</param>
        public static RegistryError CreateSubKeyHKLM(string name, RegistryKeyPermissionCheck perm, out RegistryKey key)
        {
            key = null;
            try
            {
                // Opens the subkey if it already exists, otherwise creates it along with any
                // missing parents in the path.
                key = Registry.LocalMachine.CreateSubKey(name, perm);
                return AnalyzeError(null, key);
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentNullException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                // Key is still null at this point, so this behaves like the other catches unless
                // an exception occurs after assignment.
                return AnalyzeError(e, key);
            }
        }

        /// <summary>
        /// Create (or open if exist) subkey in HKEY_CURRENT_USER.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="name">"QWER\\ASDF\\YTREWQ".</param>
        /// <param name="perm">ReadSubTree, ReadWriteSubTree.</param>
        /// <param name="key">Out: Subkey, null on error.</param>
        public static RegistryError CreateSubKeyHKCU(string name, RegistryKeyPermissionCheck perm, out RegistryKey key)
        {
            key = null;
            try
            {
                // Same create-or-open rules as the HKLM variant, applied under HKEY_CURRENT_USER.
                key = Registry.CurrentUser.CreateSubKey(name, perm);
                return AnalyzeError(null, key);
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentNullException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, key);
            }
        }

        /// <summary>
        /// Sets value for an open subkey.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="key">RegistryKey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="value">Value of ubkey to set.</param>
        /// <param name="kind">Kind of ubkey to set.</param>
        public static RegistryError SetValue(RegistryKey key, string name, object value, RegistryValueKind kind)
        {
            // The key must be open with write access; a null key throws NullReferenceException,
            // which the final catch reports as UNKNOWN.
            try
            {
                // A value whose type does not fit kind throws ArgumentException and is reported as
                // UNKNOWN.
                key.SetValue(name, value, kind);
                return RegistryError.SUCCESS;
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentNullException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Gets value for an open subkey.
        /// 
        /// Exception is catched, value is reset to null and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="key">RegistryKey.</param>
        /// <param name="name">Name of ubkey to get.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValue(RegistryKey key, string name, object defaultValue, out object value)
        {
            // Unlike the typed overloads, this one leaves null rather than defaultValue in value
            // on failure.
            value = null;
            try
            {
                // defaultValue is returned only when name is absent; it does not indicate an
                // error.
                value = key.GetValue(name, defaultValue);
                return RegistryError.SUCCESS;
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Gets value for an open subkey.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="key">RegistryKey.</param>
        /// <param name="name">Name of ubkey to get.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValue(RegistryKey key, string name, string defaultValue, out string value)
        {
            // Preset so that every failure path leaves the caller's default in value.
            value = defaultValue;
            try
            {
                // A non-string value, for example a DWORD, fails this cast and is reported as
                // UNKNOWN with value left at defaultValue.
                value = (string)key.GetValue(name, defaultValue);
                return RegistryError.SUCCESS;
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (InvalidCastException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Gets value for an open subkey.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="key">RegistryKey.</param>
        /// <param name="name">Name of ubkey to get.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValue(RegistryKey key, string name, bool defaultValue, out bool value)
        {
            value = defaultValue;
            try
            {
                // The default is stored as 1 or 0 so a missing value survives the int cast. Only
                // exactly 1 reads as true, so a stored 2 reads as false, and a non-DWORD value
                // fails the cast.
                value = (1 == (int)key.GetValue(name, defaultValue ? 1 : 0));
                return RegistryError.SUCCESS;
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (InvalidCastException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Gets value for an open subkey.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="key">RegistryKey.</param>
        /// <param name="name">Name of ubkey to get.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValue(RegistryKey key, string name, uint defaultValue, out uint value)
        {
            value = defaultValue;
            try
            {
                // A DWORD comes back as int, so its bits are taken as uint; other types go through
                // Convert, and an out-of-range value there is reported as UNKNOWN.
                object raw = key.GetValue(name, defaultValue);
                value = (raw is int) ? unchecked((uint)(int)raw) : System.Convert.ToUInt32(raw);
                return RegistryError.SUCCESS;
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (InvalidCastException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Delete entry in opne subkey.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="key">RegistryKey.</param>
        /// <param name="name">Name of entry to delete.</param>
        public static RegistryError DeleteValue(RegistryKey key, string name)
        {
            try
            {
                // A missing value throws ArgumentException here, so deleting an absent entry
                // reports UNKNOWN rather than SUCCESS.
                key.DeleteValue(name);
                return RegistryError.SUCCESS;
            }
            catch (SecurityException e)
            {
                return AnalyzeError(e, null);
            }
            catch (UnauthorizedAccessException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ArgumentException e)
            {
                return AnalyzeError(e, null);
            }
            catch (ObjectDisposedException e)
            {
                return AnalyzeError(e, null);
            }
            catch (IOException e)
            {
                return AnalyzeError(e, null);
            }
            catch (OutOfMemoryException e)
            {
                return AnalyzeError(e, null);
            }
            catch (Exception e)
            {
                return AnalyzeError(e, null);
            }
        }

        /// <summary>
        /// Sets value for a subkey in HKLM.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="value">Value of ubkey to set.</param>
        /// <param name="kind">Kind of ubkey to set.</param>
        public static RegistryError SetValueHKLM(string strKey, string name, object value, RegistryValueKind kind)
        {
            // The key opened here is disposed once the value has been set.
            RegistryKey key;
            // ReadWriteSubTree is required because SetValue on a read-only key throws
            // UnauthorizedAccessException.
            RegistryError re = OpenSubKeyHKLM(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            // Reports the same codes as SetValue, after any error from the open step.
            using (key)
            {
                return SetValue(key, name, value, kind);
            }
        }

        /// <summary>
        /// Sets value for a subkey in HKEY_CURRENT_USER.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="value">Value of ubkey to set.</param>
        /// <param name="kind">Kind of ubkey to set.</param>
        public static RegistryError SetValueHKCU(string strKey, string name, object value, RegistryValueKind kind)
        {
            RegistryKey key;
            RegistryError re = OpenSubKeyHKCU(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return SetValue(key, name, value, kind);
            }
        }

        /// <summary>
        /// Gets specified value of a subkey in HKEY_LOCAL_MACHINE.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKLM(string strKey, string name, object defaultValue, out object value)
        {
            // Preset so that an open failure, including a missing subkey, still leaves the
            // caller's default in value.
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKLM(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            // On a later read failure the object overload of GetValue resets value to null, not to
            // defaultValue.
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified value of a subkey in HKEY_LOCAL_MACHINE.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKLM(string strKey, string name, string defaultValue, out string value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKLM(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            // On any failure value ends up as defaultValue, both on the open path and inside
            // GetValue.
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified boolean value of a subkey in HKEY_LOCAL_MACHINE.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKLM(string strKey, string name, bool defaultValue, out bool value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKLM(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified value of a subkey in HKEY_LOCAL_MACHINE.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKLM(string strKey, string name, uint defaultValue, out uint value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKLM(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified value of a subkey in HKEY_CURRENT_USER.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKCU(string strKey, string name, object defaultValue, out object value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKCU(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified value of a subkey in HKEY_CURRENT_USER.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKCU(string strKey, string name, string defaultValue, out string value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKCU(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified boolean value of a subkey in HKEY_CURRENT_USER.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKCU(string strKey, string name, bool defaultValue, out bool value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKCU(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }

        /// <summary>
        /// Gets specified value of a subkey in HKEY_CURRENT_USER.
        /// 
        /// Exception is catched and value is reset to given defaultValue and corresponding error is returned.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey.</param>
        /// <param name="name">Name of ubkey to set.</param>
        /// <param name="defaultValue">Default value for name.</param>
        /// <param name="value">Out: Value of ubkey to set.</param>
        public static RegistryError GetValueHKCU(string strKey, string name, uint defaultValue, out uint value)
        {
            value = defaultValue;
            RegistryKey key;
            RegistryError re = OpenSubKeyHKCU(strKey, RegistryKeyPermissionCheck.ReadSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return GetValue(key, name, defaultValue, out value);
            }
        }
        /// <summary>
        /// Delete entry in subkey.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey to delete.</param>
        /// <param name="name">Name of entry to delete.</param>
        public static RegistryError DeleteValueHKLM(string strKey, string name)
        {
            RegistryKey key;
            // Write access is needed to delete; a missing subkey returns INVALID_REGKEY before
            // deletion is attempted.
            RegistryError re = OpenSubKeyHKLM(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return DeleteValue(key, name);
            }
        }

        /// <summary>
        /// Delete entry in subkey.
        /// </summary>
        /// <returns>Returns one of RegistryError values.</returns>
        /// <param name="strKey">Name of ubkey to delete.</param>
        /// <param name="name">Name of entry to delete.</param>
        public static RegistryError DeleteValueHKCU(string strKey, string name)
        {
            RegistryKey key;
            // Same rules as DeleteValueHKLM, applied under HKEY_CURRENT_USER.
            RegistryError re = OpenSubKeyHKCU(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree, out key);
            if (RegistryError.SUCCESS != re)
            {
                return re;
            }
            using (key)
            {
                return DeleteValue(key, name);
            }
        }

        #region Debugout
        /// <summary>
        /// Calls compile away unless DEBUG_OUT is defined in this file; RegistryHelper.cs does not
        /// define it.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("os:  RegistryHelper: " + str);
        }
        #endregion
    }
}
