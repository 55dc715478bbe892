using System;
using System.IO;

namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// Dial-up (RAS) helpers.
    /// </summary>
    public static class RasHelper
    {
        /// <summary>
        /// Path of the current user's RAS phonebook (rasphone.pbk in the roaming application data).
        /// </summary>
        public static string RasGetUserPhonebook()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                @"Microsoft\Network\Connections\Pbk\rasphone.pbk");
        }
    }
}
