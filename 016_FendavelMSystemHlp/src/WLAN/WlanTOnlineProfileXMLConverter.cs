/*
 * Converts a WLAN profile to and from a small XML document rooted at Import, with Wireless,
 * Encrypt, Wep and Wpa sections. XMLToProfile reads the text with an XmlReader and keeps a
 * colon-joined path of the open elements. It passes each text value, with its path, to
 * XMLValueToProfile, which matches the path against the TAG_ constants and sets one profile field.
 * ProfileToXML writes the same element layout with an XmlWriter, using WriteFullElementString for
 * leaves and ProfileEncryptToXML for the mode name. Failures are reported by a false return and a
 * Debugout trace rather than by exceptions.
 */
#define DEBUG_OUT

using System;
using System.Linq;
using System.Xml;
using System.IO;

namespace Fendavel.MSystemHlp.WLAN
{
    static class WlanTOnlineProfileXMLConverter
    {
        /// <summary>
        /// Matched as a substring of the declaration's value, so any declaration containing
        /// version="1.0" passes, whatever encoding or standalone settings follow it.
        /// </summary>
        const string TAG_VERSION = "version=\"1.0\"";

        /// <summary>
        /// Each path starts with a colon because XMLToProfile puts one before every element name;
        /// text under any path not listed here is rejected.
        /// </summary>
        const string TAG_SSIDNAME = ":Import:Wireless:Ssid";
        const string TAG_SSIDHIDE = ":Import:Wireless:SsidHide";
        const string TAG_CHANNEL = ":Import:Wireless:Channel";

        const string TAG_ENCRYPTMODE = ":Import:Encrypt";
        const string TAG_WEPKEYLENGTH = ":Import:Wep:WepKeyLength";
        const string TAG_WEPKEYMODE = ":Import:Wep:WepKeyMode";
        const string TAG_KEYINDEX = ":Import:Wep:WepKeyIndex";
        const string TAG_WEPKEY1 = ":Import:Wep:WepKey1";
        const string TAG_WEPKEY2 = ":Import:Wep:WepKey2";
        const string TAG_WEPKEY3 = ":Import:Wep:WepKey3";
        const string TAG_WEPKEY4 = ":Import:Wep:WepKey4";
        const string TAG_WPAPSK2 = ":Import:Wpa:WpaPsk2";
        const string TAG_WPAPSK2MIX = ":Import:Wpa:WpaPsk2_mix";
        const string TAG_WPAPSK = ":Import:Wpa:WpaPsk";

        /// <summary>
        /// Mode names stored as the Encrypt element's text; reading compares them ignoring case,
        /// and writing emits them exactly as given here.
        /// </summary>
        const string TAG_ENCRYPT_NONE = "Aus";
        const string TAG_ENCRYPT_WEP = "WEP";
        const string TAG_ENCRYPT_WPA2PSK = "WPA2 mit Pre-shared key";
        const string TAG_ENCRYPT_WPAWPA2PSK = "WPA / WPA2 mit Pre-shared key";
        const string TAG_ENCRYPT_WPAPSK = "WPA mit Pre-shared key";

        /// <summary>
        /// Returns true only when the reader reaches the end with every text value accepted; any
        /// failure jumps to done and returns false. Fields set before the failure stay set in
        /// wlanTOProfile. Elements with no text, such as &lt;WepKey1&gt;&lt;/WepKey1&gt;, never
        /// reach XMLValueToProfile, so their fields keep their prior values. A document without an
        /// XML declaration is accepted.
        /// </summary>
        public static bool XMLToProfile(string strTOProfileXML, ref WlanTOnlineProfile wlanTOProfile)
        {
            bool returnValue = false;
            try
            {
                string fullElementPath = "";
                using (StringReader sr = new StringReader(strTOProfileXML))
                {
                    XmlReader r = XmlReader.Create(sr);
                    while (r.Read())
                    {
                        // The path grows by ":Name" on each start tag, e.g. "<Import><Wep>" gives
                        // ":Import:Wep". Empty elements raise no end tag, so a self-closing
                        // element is not added to the path.
                        if (r.NodeType == XmlNodeType.Element && !r.IsEmptyElement)
                            fullElementPath = fullElementPath + ":" + r.Name;
                        else if (r.NodeType == XmlNodeType.EndElement)
                        {
                            // For example ":Import:Wep" splits into "", "Import" and "Wep". The
                            // last part must match the closing name, and joining the rest gives
                            // ":Import"; at the root's end tag the path becomes empty again.
                            string[] elements = fullElementPath.Split(':');
                            if (elements[elements.Length - 1] != r.Name)
                            {
                                Debugout("XMLToProfile; Unexpected end element tag = " + r.Name);
                                goto done;
                            }
                            fullElementPath = String.Join(":", elements, 0, elements.Length - 1);
                        }

                        // Attributes are never visited, so the Mode attribute that ProfileToXML
                        // writes on Encrypt is ignored; only the element text sets the encryption.
                        if (r.NodeType == XmlNodeType.XmlDeclaration)
                        { 
                            if (r.HasValue)
                            {
                                if (!r.Value.Contains(TAG_VERSION))
                                {
                                    Debugout("XMLToProfile; Unexpected xml version = " + r.Value);
                                    goto done;
                                }
                            }
                            else 
                            {
                                Debugout("XMLToProfile; Unexpected missing xml version information!");
                                goto done;
                            }
                        }
                        else if (r.NodeType == XmlNodeType.Text)
                        {
                            // Whitespace between elements arrives as a Whitespace node, not Text,
                            // so indentation never reaches the path lookup.
                            if (XMLValueToProfile(fullElementPath, r.Value, ref wlanTOProfile) == false)
                            {
                                Debugout("XMLToProfile; Conversion error occured while processing " + fullElementPath + "=" + r.Value);
                                goto done;
                            }
                        }
                    }
                }
            }
            catch (XmlException ex)
            {
                Debugout("XMLToProfile; Unexpected exception " + ex.ToString());
                goto done;
            }
            catch (InvalidOperationException ex)
            {
                Debugout("XMLToProfile; Unexpected exception " + ex.ToString());
                goto done;
            }

            // Reached only when the loop ends without a goto, that is, when the whole document was
            // read.
            returnValue = true;
        done:
            return returnValue;
        }

        /// <summary>
        /// Sets one field per call from a path and its text. Returns false for an unknown path, an
        /// unknown encryption name, a WepKeyMode above 1, or a number that fails to parse or
        /// overflows; the caller then stops reading.
        /// </summary>
        static bool XMLValueToProfile(string strFullNodePath, string strValue, ref WlanTOnlineProfile wlanTOProfile)
        {
            bool returnValue = true;
            try
            {
                switch (strFullNodePath)
                {
                    case TAG_SSIDNAME:
                        wlanTOProfile.SSID = strValue;
                        break;
                    case TAG_SSIDHIDE:
                        // Convert.ToBoolean accepts "true" or "false" in any case, which matches
                        // the lowercase text ProfileToXML writes; other text throws
                        // FormatException.
                        wlanTOProfile.SSIDHide = Convert.ToBoolean(strValue);
                        break;
                    case TAG_CHANNEL:
                        wlanTOProfile.Channel = Convert.ToInt32(strValue);
                        break;
                    case TAG_ENCRYPTMODE:
                        if (strValue.Equals(TAG_ENCRYPT_NONE, StringComparison.OrdinalIgnoreCase))
                            wlanTOProfile.Encryption = WLanTOnlineEncryption.None;
                        else if (strValue.Equals(TAG_ENCRYPT_WEP, StringComparison.OrdinalIgnoreCase))
                            wlanTOProfile.Encryption = WLanTOnlineEncryption.Wep;
                        else if (strValue.Equals(TAG_ENCRYPT_WPA2PSK, StringComparison.OrdinalIgnoreCase))
                            wlanTOProfile.Encryption = WLanTOnlineEncryption.Wpa2Psk;
                        else if (strValue.Equals(TAG_ENCRYPT_WPAWPA2PSK, StringComparison.OrdinalIgnoreCase))
                            wlanTOProfile.Encryption = WLanTOnlineEncryption.WpaWpa2Psk;
                        else if (strValue.Equals(TAG_ENCRYPT_WPAPSK, StringComparison.OrdinalIgnoreCase))
                            wlanTOProfile.Encryption = WLanTOnlineEncryption.WpaPsk;
                        else
                        {
                            // An unknown name still resets Encryption to None before the call
                            // reports failure.
                            wlanTOProfile.Encryption = WLanTOnlineEncryption.None;
                            Debugout("XMLValueToProfile; Unexpected encryption " + strValue);
                            returnValue = false;
                        }
                        break;
                    case TAG_WEPKEYLENGTH:
                        wlanTOProfile.WepKeyLength = Convert.ToInt32(strValue);
                        break;
                    case TAG_WEPKEYMODE:
                        // Negative text such as "-1" throws OverflowException for uint, so only 0
                        // and 1 reach the cast; 2 or more returns false and leaves WepKeyMode
                        // unchanged.
                        uint kmode = Convert.ToUInt32(strValue);
                        if (kmode <= 1)
                            wlanTOProfile.WepKeyMode = (WlanTOnlineWepKeyMode)kmode;
                        else
                            returnValue = false;
                        break;
                    case TAG_KEYINDEX:
                        // The XML counts keys from 1 and the profile counts from 0, so text "1"
                        // gives KeyIndex 0; ProfileToXML adds the 1 back.
                        wlanTOProfile.KeyIndex = Convert.ToInt32(strValue) - 1;
                        break;
                    case TAG_WEPKEY1:
                        // Slots 0 to 3 of WepKeyMaterial are written, so the array must already
                        // hold at least four entries; an indexing error here is not caught by
                        // either method.
                        wlanTOProfile.WepKeyMaterial[0] = strValue;
                        break;
                    case TAG_WEPKEY2:
                        wlanTOProfile.WepKeyMaterial[1] = strValue;
                        break;
                    case TAG_WEPKEY3:
                        wlanTOProfile.WepKeyMaterial[2] = strValue;
                        break;
                    case TAG_WEPKEY4:
                        wlanTOProfile.WepKeyMaterial[3] = strValue;
                        break;
                    case TAG_WPAPSK2:
                        wlanTOProfile.Wpa2PskKeyMaterial = strValue;
                        break;
                    case TAG_WPAPSK2MIX:
                        wlanTOProfile.WpaMixPskKeyMaterial = strValue;
                        break;
                    case TAG_WPAPSK:
                        wlanTOProfile.WpaPskKeyMaterial = strValue;
                        break;
                    default:
                        Debugout(String.Format("Unexpected xml element {0} = {1}", strFullNodePath, strValue));
                        returnValue = false;
                        break;
                }
            }
            catch (FormatException ex)
            {
                Debugout("XMLValueToProfile; Unexpected exception " + ex.ToString());
                returnValue = false;
            }
            catch (OverflowException ex)
            {
                Debugout("XMLValueToProfile; Unexpected exception " + ex.ToString());
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// WriteFullEndElement always emits a separate end tag, so an empty value gives
        /// &lt;Name&gt;&lt;/Name&gt; rather than &lt;Name /&gt;. XMLToProfile reads such an element
        /// without producing a text value.
        /// </summary>
        static public void WriteFullElementString(XmlWriter xw, string localName, string value)
        {
            xw.WriteStartElement(localName);
            xw.WriteString(value);
            xw.WriteFullEndElement();
        }

        /// <summary>
        /// Returns false when the writer raises XmlException or InvalidOperationException, or when
        /// the encryption has no name. strProfileXML is still assigned afterwards with whatever was
        /// flushed, prefixed by the declaration.
        /// </summary>
        public static bool ProfileToXML(WlanTOnlineProfile wlanProfile, out string strProfileXML)
        {
            bool returnValue = true;
            strProfileXML = "";
            using (StringWriter sw = new StringWriter())
            {
                XmlWriter xw = null;
                try
                {
                    string strValue;
                    // The writer's own declaration is suppressed and a fixed one is prepended at
                    // the end. The output therefore declares only version 1.0, which is what
                    // XMLToProfile checks, rather than the StringWriter's UTF-16 encoding.
                    xw = XmlWriter.Create(sw, new XmlWriterSettings() { OmitXmlDeclaration = true });

                    xw.WriteStartDocument();

                    xw.WriteStartElement("Import");
                    xw.WriteStartElement("Wireless");
                    WriteFullElementString(xw, "Ssid", wlanProfile.SSID);
                    WriteFullElementString(xw, "SsidHide", wlanProfile.SSIDHide.ToString().ToLower());
                    WriteFullElementString(xw, "Channel", wlanProfile.Channel.ToString());
                    xw.WriteFullEndElement();
                    xw.WriteStartElement("Encrypt"); 
                    // Holds the enum's numeric value, cast through uint to int; it is only
                    // written, since XMLToProfile takes the mode from the text that follows.
                    xw.WriteAttributeString("Mode", ((int)(uint)wlanProfile.Encryption).ToString());
                    // The &= keeps an earlier false. For an unknown mode ProfileEncryptToXML still
                    // supplies the None name, so writing continues and the element stays complete.
                    returnValue &= ProfileEncryptToXML(wlanProfile.Encryption, out strValue);
                    xw.WriteString(strValue);
                    xw.WriteFullEndElement();
                    xw.WriteStartElement("Wep");
                    WriteFullElementString(xw, "WepKeyLength", wlanProfile.WepKeyLength.ToString());
                    // WepKeyMode is written as the constant 1, whatever the profile holds.
                    WriteFullElementString(xw, "WepKeyMode", 1.ToString());
                    WriteFullElementString(xw, "WepKeyIndex", (wlanProfile.KeyIndex + 1).ToString());
                    //Write all WEP Keys!
                    for (int k = 0; k < 4; k++)
                    {
                        string strKeyElement = "WepKey" + (k + 1).ToString();
                        string strWepKey = "";
                        // A null or short WepKeyMaterialHex yields empty elements for the missing
                        // keys, so the output always carries WepKey1 to WepKey4.
                        if (null != wlanProfile.WepKeyMaterialHex && k < wlanProfile.WepKeyMaterialHex.Length)
                            strWepKey = wlanProfile.WepKeyMaterialHex[k];
                        WriteFullElementString(xw, strKeyElement, strWepKey);
                    }
                    xw.WriteFullEndElement();
                    xw.WriteStartElement("Wpa");
                    WriteFullElementString(xw, "WpaPsk2", wlanProfile.Wpa2PskKeyMaterial);
                    WriteFullElementString(xw, "WpaPsk2_mix", wlanProfile.WpaMixPskKeyMaterial);
                    WriteFullElementString(xw, "WpaPsk", wlanProfile.WpaPskKeyMaterial);
                    xw.WriteFullEndElement();
                    xw.WriteFullEndElement();
                    xw.WriteEndDocument();
                }
                catch (XmlException ex)
                {
                    Debugout("ProfileToXML; Unexpected exception " + ex.ToString());
                    returnValue = false;
                }
                catch (InvalidOperationException ex)
                {
                    Debugout("ProfileToXML; Unexpected exception " + ex.ToString());
                    returnValue = false;
                }
                finally
                {
                    if (null != xw)
                        xw.Flush();
                }
                strProfileXML = "<?xml version=\"1.0\"?>" + sw.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Maps the mode to its name; an unlisted value keeps the None name in strEncrypt and
        /// returns false.
        /// </summary>
        static bool ProfileEncryptToXML(WLanTOnlineEncryption Encrypt, out string strEncrypt)
        {
            bool returnValue = true;
            strEncrypt = TAG_ENCRYPT_NONE;
            switch (Encrypt)
            {
                case WLanTOnlineEncryption.None:
                    strEncrypt = TAG_ENCRYPT_NONE;
                    break;
                case WLanTOnlineEncryption.Wep:
                    strEncrypt = TAG_ENCRYPT_WEP;
                    break;
                case WLanTOnlineEncryption.Wpa2Psk:
                    strEncrypt = TAG_ENCRYPT_WPA2PSK;
                    break;
                case WLanTOnlineEncryption.WpaPsk:
                    strEncrypt = TAG_ENCRYPT_WPAPSK;
                    break;
                case WLanTOnlineEncryption.WpaWpa2Psk:
                    strEncrypt = TAG_ENCRYPT_WPAWPA2PSK;
                    break;
                default:
                    Debugout("ProfileConnModeToXML; Unexpected value " + Encrypt);
                    returnValue = false;
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Calls compile only where DEBUG_OUT is defined at the call site; the #define at the top
        /// of this file keeps every call in this class.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_OUT")]
        static void Debugout(string str)
        {
            OutputHelper.WriteLine("wl: WlanTOnlineProfileXMLCoverter: " + str);
        }
    }
}
