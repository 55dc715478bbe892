/*
 * Handler that accepts every firmware descriptor and matches one fixed handler class name. It
 * passes version strings through unchanged. It compares dotted versions part by part as numbers.
 */
using System;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    internal partial class SpeedportUpdateHandler : IUpdateHandler
    {
        /// <summary>
        /// The factory uses this name to pick this handler. It also matches model entries by it.
        /// </summary>
        private const string _handlerClass = "SPEEDPORT_HANDLER_DUMMY";
        public static string GetHandlerClass
        {
            get { return _handlerClass; }
        }

        public bool IsSupportedFirmware(IFirmwareDescriptor desc)
        {
            // Every descriptor is accepted, so only the handler class decides the match.
            return true;
        }

        public bool IsSupportedHandlerClass(string handlerClass)
        {
            return _handlerClass == handlerClass;
        }

        #region IUpdateHandler interface

        public string HandlerClass
        {
            get { return _handlerClass; }
        }

        /// <summary>
        /// for 'normal' firmwares we do not need special conversions
        /// </summary>
        /// <param name="firmwareString">firmware string to be converted</param>
        /// <returns>parsed string as return from device</returns>
        public string ParseFirmwareVersion(string firmwareString)
        {
            return firmwareString;
        }

        public int Compare(IFirmwareDescriptor firmware1, IFirmwareDescriptor firmware2)
        {
            long a = 0;
            long b = 0;
            // Leading zeros of the whole string are removed before splitting, so "01.2" becomes
            // ["1","2"]. Parts that do not parse as numbers count as 0.
            String[] aList = firmware1.FirmwareVersion.TrimStart('0').Split('.');
            String[] bList = firmware2.FirmwareVersion.TrimStart('0').Split('.');

            // Ends up as the smaller part count. For "1.2.3" against "1.2" it is 2, so at index 2
            // the method returns 1.
            int maxLength = aList.Length;

            if (aList.Length > bList.Length)
            {
                maxLength = bList.Length;
            }
            for (int i = 0; i < aList.Length; i++)
            {
                try
                {
                    if (!long.TryParse(aList[i], out a))
                    {
                        a = 0;
                    }
                    if (i >= maxLength) // dann ist a grösser!
                    {
                        return 1; // dann ist Firmware 1 die Neuere
                    }
                    if (!long.TryParse(bList[i], out b))
                    {
                        b = 0;
                    }
                }
                catch (Exception)
                {
                }

                // The first differing part decides: "1.10" against "1.9" gives 10 > 9, so the
                // result is 1. When firmware1 is older, the result is 0.
                if (a < b) return 0;
                if (a > b) return 1;
            }
            // Equal versions, and a firmware1 with fewer parts and no difference, also give 0.
            return 0;
        }

        #endregion IUpdateHandler interface
    }
}
