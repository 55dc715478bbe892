/*
 * Reads and writes an XML settings file whose root element is Configuration. XMLConfigurationRW
 * holds the parsed document in memory, and Storage does the file work for it and for Protokoll.
 * The document is loaded on first access. A dotted section path becomes an XPath relative to the
 * root, optionally filtered by an ID or name attribute, and a value is the inner text of the first
 * match. Changes stay in memory until Save hands the document to Storage, which writes it whole
 * within a size cap or deletes the file when there is no root, after which Save rereads the file.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;
namespace Fendavel.MSystemHlp
{
    public class XMLConfigurationRW
    {
        /// <summary>
        /// Path used for every load and save. A null value throws inside Storage and is caught by
        /// the Document getter.
        /// </summary>
        private FileInfo _SettingsFile;
        /// <summary>
        /// Cached document. Null means not loaded yet, so the next read of Document goes to the
        /// file.
        /// </summary>
        private XmlDocument document;
        /// <summary>
        /// Only stores the path; no file access happens until Document is first read.
        /// </summary>
        public XMLConfigurationRW(FileInfo SettingsFile)
        {
            this._SettingsFile = SettingsFile; 
        }

        /// <summary>
        /// If Storage returns null (missing, unreadable or rootless file), creates a document with
        /// a UTF-8 declaration and an empty Configuration root, which exists only in memory until
        /// Save. On an exception, caches an XmlDocument without a root; a later Save of that
        /// document deletes the file.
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
                            document.AppendChild(document.CreateElement("Configuration"));
                            // The root is appended before this step because InsertBefore needs
                            // DocumentElement as its reference node.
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
                // Assigning null discards the cached copy. Any other document is used as it is,
                // whatever its root is called.
                this.document = value;
            }
        }

        /// <summary>
        /// Returns false when Storage throws. Write failures other than OutOfMemoryException arrive
        /// wrapped in ApplicationException by WriteConfiguration.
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
                // Reloads from disk so the in-memory document matches what was saved; if the
                // reload fails, the next access builds a fresh default document.
                document = Storage.GetConfiguration(this._SettingsFile);
                return true;
            }
            catch (ApplicationException e)
            {
                Debugout("Save; Exception :" + e.ToString());
                return false;
            }
            catch (OutOfMemoryException e)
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
                Debugout("GetValue; Exception:" + e.ToString());
                return "";
            }
        }

        public string GetValue(string section)
        {
            // A null id matches only elements that carry neither an ID nor a name attribute.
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
                // Dots become XPath step separators, so "A.B" means child B of child A of the
                // root.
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
                    // The id is written as an XPath string literal, so quotes in it are matched
                    // literally.
                    xp = String.Format("{0}[@ID={1} or @name={1}]", section, XPathLiteral(id.Trim()));
                }
                // SelectSingleNode returns the first match in document order, so later duplicates
                // are unreachable through this class.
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
        /// Setting InnerText replaces an element's children with one text node. With no match, only
        /// a section starting with "@" is created, as an attribute on the root. That check uses the
        /// section untrimmed and with its dots unchanged, and a missing element gives false.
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
            catch (ArgumentException e)
            {
                Debugout("SetValue; Exception :" + e.ToString());
                return false;
            }
            catch (XmlException e)
            {
                Debugout("SetValue; Exception :" + e.ToString());
                return false;
            }
            catch (OutOfMemoryException e)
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
            // Uses the element without an ID or name attribute, matching GetValue(section).
            return SetValue(section, null, value);
        }

        /// <summary>
        /// Quotes a value for use inside an XPath predicate. A string without an apostrophe is
        /// wrapped in single quotes, and one without a double quote is wrapped in double quotes.
        /// Otherwise it becomes a concat() call in which each apostrophe sits in double quotes
        /// between single-quoted pieces. Example: a'b"c gives concat('a',"'",'b"c').
        /// </summary>
        internal static string XPathLiteral(string s)
        {
            if (s.IndexOf('\'') < 0)
            {
                return "'" + s + "'";
            }
            if (s.IndexOf('"') < 0)
            {
                return "\"" + s + "\"";
            }
            return "concat('" + s.Replace("'", "',\"'\",'") + "')";
        }

        #region Debugging-Helperfunctions
        /// <summary>
        /// debug-out with class prefix (only if DEBUG_OUT ist defined!)
        /// </summary>
        /// <param name="str">message to write</param>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("XMLConfigurationRW: " + str);
        }
        #endregion
    }

    /// <summary>
    /// Static helpers for loading, writing and deleting a settings file by path. They hold no
    /// state, and XMLConfigurationRW and Protokoll both call them.
    /// </summary>
    class Storage
    {
        /// <summary>
        /// Returns the parsed file, or null when the file is missing, could not be read or parsed,
        /// or has no root element. As a side effect it creates the parent directory. Failures
        /// inside the try blocks are logged and not rethrown; a null SettingsFile throws before
        /// them.
        /// </summary>
        public static XmlDocument GetConfiguration(FileInfo SettingsFile)
        {
            XmlDocument document = new XmlDocument();
            // True when the directory already exists or was just created, so the file check runs
            // only then.
            bool flag = false;
            string str = Path.GetDirectoryName(SettingsFile.FullName);
            if (!Directory.Exists(str))
            {
                try
                {
                    Directory.CreateDirectory(str);
                    flag = true;
                }
                catch (PathTooLongException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (DirectoryNotFoundException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (IOException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (UnauthorizedAccessException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (ArgumentNullException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (ArgumentException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (NotSupportedException e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
                catch (Exception e)
                {
                    Debugout("GetConfiguration; CreateDirectory Exception :" + e.ToString());
                }
            }
            else
            {
                flag = true;
            }
            // True only when the directory is in place and the file exists. A directory created
            // just now always gives false, and the method returns null.
            bool flag2 = flag ? File.Exists(SettingsFile.FullName) : flag;
            if (flag2)
            {
                try
                {
                    // The file was just found to exist, so OpenOrCreate opens it here; the using
                    // block closes the stream after Load has read it.
                    using (FileStream stream = new FileStream(SettingsFile.FullName, FileMode.OpenOrCreate))
                    {
                        document.Load(XmlReader.Create(stream));
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
                catch (ArgumentNullException e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
                catch (ArgumentException e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
                catch (DirectoryNotFoundException e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
                catch (PathTooLongException e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
                catch (System.Security.SecurityException e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
                catch (XmlException e)
                {
                    // Parse errors, including a missing root element, end up logged and are not
                    // rethrown.
                    if (flag2 || (!e.Message.Equals("Das Stammelement ist nicht vorhanden.") && !e.Message.Equals("Root element is missing.")))
                    {
                        Debugout("GetConfiguration; Exception :" + e.ToString());
                    }
                }
                catch (Exception e)
                {
                    Debugout("GetConfiguration; Exception :" + e.ToString());
                }
            }
            // A rootless result becomes null, which tells both callers to build their own default
            // document.
            if (document == null || document.DocumentElement == null)
            {
                return null;
            }
            return document;
        }

        /// <summary>
        /// A null document is replaced by an empty one, and WriteDocument treats that as a request
        /// to delete the file. OutOfMemoryException is logged and swallowed. Anything else,
        /// including the ApplicationException from WriteDocument, is wrapped again with the caught
        /// exception's text and the path in its message.
        /// </summary>
        public static void WriteConfiguration(FileInfo SettingsFile, XmlDocument document)
        {
            try
            {
                if (document == null)
                {
                    document = new XmlDocument();
                }
                WriteDocument(SettingsFile, document);
            }
            catch (OutOfMemoryException e)
            {
                Debugout("WriteConfiguration; Exception :" + e.ToString());
            }
            catch (Exception e)
            {
                throw new ApplicationException(String.Format("Fehler beim Schreiben der Konfiguration '{0} in {1}'.", e, SettingsFile.FullName));
            }
        }

        /// <summary>
        /// A document without a root element deletes the file instead of writing it. Otherwise the
        /// XML is first serialized to memory, and only after the size check is the file opened with
        /// FileMode.Create, which truncates it.
        /// </summary>
        public static void WriteDocument(FileInfo SettingsFile, XmlDocument document)
        {
            try
            {
                if ((document == null) || (document.DocumentElement == null))
                {
                    if (File.Exists(SettingsFile.FullName))
                    {
                        File.Delete(SettingsFile.FullName);
                    }
                }
                else
                {
                    string path4Save = Path.GetDirectoryName(SettingsFile.FullName);
                    if (!Directory.Exists(path4Save))
                    {
                        // CreateDirectory also creates any missing parent directories of the path.
                        Directory.CreateDirectory(path4Save);
                    }
                    // Output is capped at 4 MB (4194304 bytes); a larger document is not written,
                    // so the existing file stays intact.
                    MemoryStream ms = new MemoryStream();
                    document.Save(ms);
                    // The limit is 4 × 1024 × 1024 bytes, measured on the serialized output
                    // exactly as it would be written.
                    if (ms.Length > 4194304L)
                    {
                        // Caught by the IOException handler below and rethrown as an
                        // ApplicationException through WriteFailed.
                        throw new IOException("Die Konfiguration ist größer als 4194304 Bytes.");
                    }
                    using (FileStream fs = new FileStream(SettingsFile.FullName, FileMode.Create))
                    {
                        ms.WriteTo(fs);
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Each specific handler logs and rethrows through WriteFailed. Derived types are
                // placed ahead of ArgumentException and IOException, as C# requires for them to be
                // reachable.
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (ArgumentNullException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (ArgumentException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (FileNotFoundException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (DirectoryNotFoundException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (PathTooLongException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (IOException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (NotSupportedException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (System.Security.SecurityException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (XmlException e)
            {
                Debugout("WriteDocument; Exception :" + e.ToString());
                throw WriteFailed(e, SettingsFile);
            }
            catch (Exception e)
            {
                // This last handler wraps the exception without logging it.
                throw new ApplicationException(String.Format("Dokument '{0}' in '{1}' konnte nicht geschrieben werden.", e, SettingsFile.FullName));
            }
        }

        /// <summary>
        /// The original exception appears only as text in the message, not as InnerException, so
        /// callers cannot catch it by its type.
        /// </summary>
        private static ApplicationException WriteFailed(Exception e, FileInfo SettingsFile)
        {
            return new ApplicationException(String.Format("Dokument '{0}' in '{1}' konnte nicht geschrieben werden.", e, SettingsFile.FullName));
        }

        #region Debugging-Helperfunctions
        /// <summary>
        /// debug-out with class prefix (only if DEBUG_OUT ist defined!)
        /// </summary>
        /// <param name="str">message to write</param>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            // Runs only when DEBUG_OUT is defined where it is called. Otherwise the errors this
            // class swallows are not reported anywhere.
            OutputHelper.WriteLine("XMLConfigurationRW: Storage: " + str);
        }
        #endregion
    }
}
