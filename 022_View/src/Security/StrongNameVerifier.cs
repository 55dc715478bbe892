/*
 * Verify checks at runtime that the executing assembly carries an expected public key token and
 * passes the strong-name signature check in mscoree.dll. If either check fails, it throws an
 * Exception whose message contains the assembly name. Any exception raised during the checks is
 * swallowed and counts as a failure.
 */
#region Using Directives
using System;
using System.Reflection;
using System.Runtime.InteropServices;

#endregion

namespace View.Security
{
    internal sealed class StrongNameVerifier
    {
        /// <summary>
        /// This is a P/Invoke into mscoree.dll. The bools are marshalled as single bytes, and
        /// wasVerified is passed by reference so the native call can set it.
        /// </summary>
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StrongNameSignatureVerificationEx(string filePath, [MarshalAs(UnmanagedType.U1)] bool forceVerification, [MarshalAs(UnmanagedType.U1)] ref bool wasVerified);

        public StrongNameVerifier()
        {
        }

        internal static void Verify()
        {
            bool valid = false;
            try
            {
                // If this yields null or an empty string, the token comparison is skipped and only
                // the signature check decides the result.
                string fileName = global::A.YZ.A(5553);
                if (fileName != null && fileName.Length > 0)
                {
                    byte[] array = Convert.FromBase64String(fileName);
                    if (array != null)
                    {
                        byte[] array2 = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                        // Compares the decoded bytes one by one against the assembly's token. A
                        // mismatch throws, and the catch below turns that into a failed check.
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != array2[i])
                            {
                                throw new Exception();
                            }
                        }
                    }
                }
                bool value = false;
                // Passing true forces verification of this assembly's file on disk.
                bool result = StrongNameSignatureVerificationEx(Assembly.GetExecutingAssembly().Location, true, ref value);
                // The check passes only when the call returns true and also sets wasVerified.
                valid = value && result;
            }
            catch
            {
            }
            if (valid)
            {
                return;
            }
            // Reached only on failure. The message is built from the assembly's simple name
            // between two fixed strings.
            string assemblyName = global::A.YZ.A(5578) + Assembly.GetExecutingAssembly().GetName().Name + global::A.YZ.A(5661);
            throw new Exception(assemblyName);
        }
    }
}
