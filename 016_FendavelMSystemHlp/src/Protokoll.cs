/*
 * Keeps one settings XML document in memory. It loads the document lazily through Storage, and if
 * nothing usable can be loaded it creates a document whose root element has a name chosen by the
 * caller. GetElement turns a dotted section path into an XPath relative to the root element,
 * optionally filtered by an ID or name attribute. GetValue and SetValue read and replace the inner
 * text of the first node it finds. Changes stay in memory until Save writes the document through
 * Storage and reads the file back. Exceptions in these members are caught and turned into an empty
 * string, null, false or an empty document.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;
namespace Fendavel.MSystemHlp
{
    public class Protokoll
    {
        private FileInfo _SettingsFile;
        /// <summary>
        /// Root name used only when a new document is built. A file that loads with a different
        /// root keeps its own root.
        /// </summary>
        private string _DocumentElement;
        /// <summary>
        /// Cached document. Null means it has not been loaded yet or was reset, and the next read
        /// of Document loads it again.
        /// </summary>
        private XmlDocument document;
        public Protokoll(FileInfo SettingsFile, string DocumentElement)
        {
            this._SettingsFile = SettingsFile;
            this._DocumentElement = DocumentElement;
        }

        /// <summary>
        /// On the first read, loads the file through Storage. If that gives null (no file,
        /// unreadable file or no root), builds a document with only a UTF-8 declaration and an
        /// empty root named _DocumentElement. An exception instead caches an XmlDocument with no
        /// root, so later lookups give null or an empty string.
        /// </summary>
        public XmlDocument Document
        {
            get
            {
                try
                {
                    if (document == null)
                    {
                        document = Storage.GetConfiguration(this._SettingsFile);
                        if (document == null)
                        {
                            document = new XmlDocument();
                            XmlDeclaration dclrn = document.CreateXmlDeclaration("1.0", Encoding.UTF8.BodyName, null);
                            document.AppendChild(document.CreateElement(this._DocumentElement));
                            // InsertBefore needs an existing reference node, so the root is
                            // appended first and the declaration is placed ahead of it.
                            document.InsertBefore(dclrn, document.DocumentElement);
                        }
                    }
                    return document;
                }
                catch (InvalidOperationException e)
                {
                    Debugout("Document; Exception :" + e.ToString());
                    return document = new XmlDocument();
                }
                catch (ArgumentException e)
                {
                    Debugout("Document; Exception :" + e.ToString());
                    return document = new XmlDocument();
                }
                catch (OutOfMemoryException e)
                {
                    Debugout("Document; Exception :" + e.ToString());
                    return document = new XmlDocument();
                }
                catch (Exception e)
                {
                    Debugout("Document; Exception :" + e.ToString());
                    return document = new XmlDocument();
                }
            }
            set
            {
                // Assigning null makes the next read load from the file again.
                this.document = value;
            }
        }

        /// <summary>
        /// Failures from Storage reach this method wrapped in ApplicationException and give false.
        /// If the document has no root, Storage deletes the file, the reload gives null, and the
        /// next read builds a new default document.
        /// </summary>
        public bool Save()
        {
            if (Document == null)
            {
                return false;
            }
            try
            {
                Storage.WriteConfiguration(this._SettingsFile, this.Document);
                // Reloads after writing so the in-memory copy matches what was saved.
                document = Storage.GetConfiguration(this._SettingsFile);
                return true;
            }
            catch (OutOfMemoryException e)
            {
                Debugout("Save; Exception :" + e.ToString());
                return false;
            }
            catch (ApplicationException e)
            {
                Debugout("Save; Exception :" + e.ToString());
                return false;
            }
            catch (Exception e)
            {
                Debugout("Save; Exception :" + e.ToString());
                return false;
            }
        }

        public string GetValue(string section, string id)
        {
            XmlNode node = this.GetElement(section, id);
            if (node == null)
            {
                return "";
            }
            try
            {
                return node.InnerText != null ? node.InnerText : "";
            }
            catch (OutOfMemoryException e)
            {
                Debugout("GetValue; Exception :" + e.ToString());
                return "";
            }
            catch (Exception e)
            {
                Debugout("GetValue; Exception :" + e.ToString());
                return "";
            }
        }

        public string GetValue(string section)
        {
            // An empty id matches only elements that have neither an ID nor a name attribute.
            return this.GetValue(section, null);
        }

        public XmlNode GetElement(string section, string id)
        {
            if (Document == null || Document.DocumentElement == null)
            {
                return null;
            }
            try
            {
                // Dots become XPath step separators, so an element whose name itself contains a
                // dot cannot be addressed.
                section = section.Replace('.', '/').Trim();
                if (section.StartsWith("@"))
                {
                    return Document.DocumentElement.GetAttributeNode(section.Substring(1));
                }
                string xp = null;
                if (string.IsNullOrEmpty(id))
                {
                    xp = String.Format("{0}[not(@ID) and not(@name)]", section);
                }
                else if (id == "*")
                {
                    xp = String.Format("{0}", section);
                }
                else
                {
                    // The id is written as an XPath string literal, so it may contain quotes.
                    xp = String.Format("{0}[@ID={1} or @name={1}]", section, XMLConfigurationRW.XPathLiteral(id.Trim()));
                }
                // Only the first match in document order is returned, so any later duplicates are
                // never read or written.
                return Document.DocumentElement.SelectSingleNode(xp);
            }
            catch (ArgumentNullException e)
            {
                Debugout("GetElement; Exception :" + e.ToString());
                return null;
            }
            catch (ArgumentException e)
            {
                Debugout("GetElement; Exception :" + e.ToString());
                return null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                Debugout("GetElement; Exception :" + e.ToString());
                return null;
            }
            catch (OutOfMemoryException e)
            {
                Debugout("GetElement; Exception :" + e.ToString());
                return null;
            }
            catch (Exception e)
            {
                Debugout("GetElement; Exception :" + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Setting InnerText replaces any child elements of the found node with text. When nothing
        /// matches, only an attribute section is created, on the root. Missing elements are never
        /// created and give false. The fallback tests the section as passed, untrimmed and with its
        /// dots unchanged.
        /// </summary>
        public bool SetValue(string section, string id, string value)
        {
            XmlNode node = this.GetElement(section, id);
            try
            {
                if (node == null)
                {
                    if (Document != null && section.StartsWith("@"))
                    {
                        lock (Document)
                        {
                            Document.DocumentElement.SetAttribute(section.Substring(1), value);
                        }
                        return true;
                    }
                    return false;
                }
                lock (node)
                {
                    node.InnerText = value;
                    return true;
                }
            }
            catch (ArgumentNullException e)
            {
                Debugout("SetValue; Exception :" + e.ToString());
                return false;
            }
            catch (XmlException e)
            {
                Debugout("SetValue; Exception :" + e.ToString());
                return false;
            }
            catch (ArgumentException e)
            {
                Debugout("SetValue; Exception :" + e.ToString());
                return false;
            }
            catch (Exception e)
            {
                Debugout("SetValue; Exception :" + e.ToString());
                return false;
            }
        }

        public bool SetValue(string section, string value)
        {
            // Targets the element that has neither an ID nor a name attribute, the same rule
            // GetValue(section) uses.
            return SetValue(section, null, value);
        }

        #region Debugging-Helperfunctions
        /// <summary>
        /// debug-out with class prefix (only if DEBUG_OUT ist defined!)
        /// </summary>
        /// <param name="str">message to write</param>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            // Calls to this method are dropped unless DEBUG_OUT is defined where they are made.
            // Without it, every exception caught in this class leaves no trace.
            OutputHelper.WriteLine("XMLConfigurationRW: Protokoll: " + str);
        }
        #endregion
    }
    
}
