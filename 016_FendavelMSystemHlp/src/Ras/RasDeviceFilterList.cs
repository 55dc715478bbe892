using Fendavel.MSystemHlp.ConfigClasses.Config;
using Fendavel.MSystemHlp.ConfigClasses.Diagnostic;
using Fendavel.MSystemHlp.Ras;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// A list of device names, which shoud be filtered.
    /// </summary>
    public static class RasDeviceFilterList
    {
        /// <summary>
        /// Relative path, so it resolves against the process current directory rather than the
        /// executable's folder.
        /// </summary>
        static string m_xmlPath;
        /// <summary>
        /// These stay null until the static constructor loads the file; the public getters return
        /// an empty array in that case.
        /// </summary>
        static string[] m_suppressedModemISDNDevices;
        static string[] m_suppressedModemISDNDevicesNotGermany;
        static string[] m_suppressedADSLDevices;
        static string[] m_allowedADSLDevices;
        static string[] m_suppressedGPRSDeviceNames;
        /// <summary>
        /// Gets a list of suppressed modem/isdn device names.
        /// </summary>
        /// <value>The suppressed modem/ISDN devices.</value>
        public static string[] SuppressedModemISDNDevices
        {
            get
            {
                if (m_suppressedModemISDNDevices == null)
                {
                    return new string[0];
                }
                else
                {
                    return m_suppressedModemISDNDevices;
                }
            }
        }
        /// <summary>
        /// Gets a list of suppressed modem/isdn device names outside germany.
        /// </summary>
        public static string[] SuppressedModemISDNDevicesNotGermany
        {
            get
            {
                if (m_suppressedModemISDNDevicesNotGermany == null)
                {
                    return new string[0];
                }
                else
                {
                    return m_suppressedModemISDNDevicesNotGermany;
                }
            }
        }

        /// <summary>
        /// Gets a list of suppressed adsl device names.
        /// </summary>
        /// <value>The suppressed ADSL devices.</value>
        public static string[] SuppressedADSLDevices
        {
            get
            {
                if (m_suppressedADSLDevices == null)
                {
                    return new string[0];
                }
                else
                {
                    return m_suppressedADSLDevices;
                }
            }
        }
        /// <summary>
        /// Gets a list of allowed adsl device names.
        /// </summary>
        /// <value>The allowed ADSL devices.</value>
        public static string[] AllowedADSLDevices
        {
            get
            {
                if (m_allowedADSLDevices == null)
                {
                    return new string[0];
                }
                else
                {
                    return m_allowedADSLDevices;
                }
            }
        }
        /// <summary>
        /// Gets a list of suppressed gprs device names.
        /// </summary>
        /// <value>The suppressed GPRS device names.</value>
        public static string[] SuppressedGPRSDeviceNames
        {
            get
            {
                if (m_suppressedGPRSDeviceNames == null)
                {
                    return new string[0];
                }
                else
                {
                    return m_suppressedGPRSDeviceNames;
                }
            }
        }

        /// <summary>
        /// Initializes the <see cref="RasDeviceFilterList"/> class.
        /// </summary>
        static RasDeviceFilterList()
        {
            // Runs once on first use of the class; a failed load is only logged, and the lists it
            // did not fill stay empty so nothing is suppressed.
            m_xmlPath = "RasDeviceSettings.xml";
            if (!RasDeviceFilterList.LoadDeviceList(new FileInfo(m_xmlPath)))
            {
                OutputHelper.WriteLine("RasDeviceFilterList: Failed to load xml document!");
            }
        }

        /// <summary>
        /// Loads the device list xml file.
        /// </summary>
        /// <returns></returns>
        private static bool LoadDeviceList(FileInfo SettingsFile)
        {
            bool result = true;

            // Any exception thrown while reading the file escapes the static constructor and
            // leaves the class unusable for the rest of the process.
            ConfigurationReader reader = new ConfigurationReader(SettingsFile);
            System.Xml.XmlNodeList list;
            System.Xml.XmlDocument doc = reader.Document;


            list = doc.SelectNodes("/Configuration/SuppressedModemISDNDeviceNames/Item");
            // The && keeps result false once one query fails, but every later list is still read.
            result = result && (list != null);
            m_suppressedModemISDNDevices = RasDeviceFilterList.NodeListToStringarray(list);

            list = doc.SelectNodes("/Configuration/SuppressedModemISDNDeviceNamesNotGermany/Item");
            result = result && (list != null);
            m_suppressedModemISDNDevicesNotGermany = RasDeviceFilterList.NodeListToStringarray(list);

            list = doc.SelectNodes("/Configuration/SuppressedADSLDeviceNames/Item");
            result = result && (list != null);
            m_suppressedADSLDevices = RasDeviceFilterList.NodeListToStringarray(list);

            list = doc.SelectNodes("/Configuration/AllowedADSLDeviceNames/Item");
            result = result && (list != null);
            m_allowedADSLDevices = RasDeviceFilterList.NodeListToStringarray(list);

            list = doc.SelectNodes("/Configuration/SuppressedGPRSDeviceNames/Item");
            result = result && (list != null);
            m_suppressedGPRSDeviceNames = RasDeviceFilterList.NodeListToStringarray(list);

            return result;
        }

        /// <summary>
        /// Converts XML node list to a string array.
        /// </summary>
        /// <param name="nodes">The list containing a set of item nodes.</param>
        /// <returns></returns>
        private static string[] NodeListToStringarray(System.Xml.XmlNodeList nodes) 
        {
            string[] nodeArray;
            int i = 0;
            if (nodes != null)
            {
                nodeArray = new string[nodes.Count];
                foreach (System.Xml.XmlNode node in nodes)
                {
                    // InnerText is kept exactly as written, with no trimming, so stray whitespace
                    // in the XML stops a prefix from matching.
                    nodeArray[i++] = node.InnerText;
                }
            }
            else
            {
                nodeArray = new string[0];
            }

            return nodeArray;
        }

        /// <summary>
        /// Filters the device name if it is not allowed.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns>False if filtered.</returns>
        public static bool FilterDeviceName(string deviceName)
        {
            bool result = false;

            result = FilterModemISDNDeviceName(deviceName);

            if(result)
            {
                result = FilterModemISDNDeviceNameNotGer(deviceName);
            }
            if (result)
            {
                result = FilterADSLDeviceName(deviceName);
            }

            if (!result)
            {
                result = IsAllowedADSLDeviceName(deviceName);
            }

            return result;
        }

        public static bool FilterModemISDNDeviceName(string deviceName)
        {
            // True when the name does not start with any suppressed entry.
            return (!FindInStringarray(m_suppressedModemISDNDevices, deviceName));
        }
        public static bool FilterModemISDNDeviceNameNotGer(string deviceName)
        {
            return (!FindInStringarray(m_suppressedModemISDNDevicesNotGermany, deviceName));
        }
        public static bool FilterADSLDeviceName(string deviceName)
        {
            return (!FindInStringarray(m_suppressedADSLDevices, deviceName));
        }
        public static bool FilterGPRSDeviceName(string deviceName)
        {
            return (!FindInStringarray(m_suppressedGPRSDeviceNames, deviceName));
        }
        /// <summary>
        /// Determines whether the specified device name is allowed adsl device name.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns>
        /// 	<c>true</c> if [is allowed ADSL device name] [the specified device name]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAllowedADSLDeviceName(string deviceName)
        {
            return FindInStringarray(m_allowedADSLDevices, deviceName);
        }

        /// <summary>
        /// Finds the string in string array.
        /// </summary>
        /// <param name="strArr">The string array.</param>
        /// <param name="str">The string.</param>
        /// <returns>true if found, false if not.</returns>
        private static bool FindInStringarray(string[] strArr, string str)
        {
            bool result;

            result = false;
            // A null or empty name, or an empty list, never matches, so the Filter methods keep
            // such names.
            if (((str != null) && (!("" == str))) && ((strArr != null) && (strArr.Length != 0)))
            {
                foreach(string t in strArr)
                {
                    // Prefix match, case-sensitive: entry "ABC" matches "ABC Modem" but not "abc
                    // Modem". An empty entry matches every name.
                    if (((t != null) && (t.Length <= str.Length)) && t.Equals(str.Substring(0, t.Length), StringComparison.Ordinal))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

    }


}
