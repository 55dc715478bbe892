using System;
using System.Collections.Generic;
using System.IO;

using Fendavel.OS;
using Xunit;

namespace Foundation.Tests
{
    /// <summary>
    /// Fendavel.OS.IniFileHandler as 017 (updates ini) and 019 (install ini) use it; under Mono the
    /// file is read and written directly.
    /// </summary>
    public class IniFileHandlerTests : IDisposable
    {
        private readonly string m_path = Path.Combine(Path.GetTempPath(), "h1_" + Guid.NewGuid().ToString("N") + ".ini");

        public void Dispose()
        {
            File.Delete(m_path);
        }

        [Fact]
        public void WrittenValuesReadBack_ReplaceInPlace_OtherSectionsKept()
        {
            File.WriteAllLines(m_path, new[] { "[Installation]", "Version=1.0", "", "[Other]", "Version=9" });

            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.WritePrivateProfileString("Installation", "InitialSignal", "TRUE", m_path));
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.WritePrivateProfileString("installation", "version", "2.0", m_path));
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.WritePrivateProfileString("New", "Key", "v", m_path));

            string value;
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileString("Installation", "InitialSignal", null, m_path, out value));
            Assert.Equal("TRUE", value);
            IniFileHandler.GetPrivateProfileString("Installation", "Version", null, m_path, out value);
            Assert.Equal("2.0", value);
            IniFileHandler.GetPrivateProfileString("Other", "Version", null, m_path, out value);
            Assert.Equal("9", value);
            IniFileHandler.GetPrivateProfileString("New", "Key", null, m_path, out value);
            Assert.Equal("v", value);
        }

        /// <summary>
        /// 019 InstallInfo: a null default makes a missing key an error, a marker default comes back
        /// with SUCCESS so the caller can tell an absent key from an empty one; a missing file
        /// behaves as a missing key.
        /// </summary>
        [Fact]
        public void MissingKey_NullDefaultIsError_MarkerDefaultIsReturned()
        {
            File.WriteAllLines(m_path, new[] { "[Installation]", "Empty=" });
            string value;

            Assert.Equal(SystemErrorCodes.ERROR_FILE_NOT_FOUND, IniFileHandler.GetPrivateProfileString("Installation", "Title", null, m_path, out value));
            Assert.Null(value);
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileString("Installation", "Title", "#absent#", m_path, out value));
            Assert.Equal("#absent#", value);
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileString("Installation", "Empty", "#absent#", m_path, out value));
            Assert.Equal("", value);
            Assert.Equal(SystemErrorCodes.ERROR_FILE_NOT_FOUND, IniFileHandler.GetPrivateProfileString("Installation", "Empty", null, m_path + ".none", out value));
        }

        /// <summary>
        /// 017 NMUpdatesIni: the update section's keys (any case, first entry counts), the next-load
        /// number, and a missing section leaving the dictionary null.
        /// </summary>
        [Fact]
        public void SectionAndNumber_ReadAsNMUpdatesIniUsesThem()
        {
            File.WriteAllLines(m_path, new[] { "[NMUpdate]", "; comment", "NM 1.0=Update 2.1.0", "nm 1.0=second", "[NetzManagerUpdate]", "next_load=42", "bad=x" });

            Dictionary<string, string> keys = null;
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileSection("NMUpdate", m_path, ref keys));
            Assert.Single(keys);
            Assert.Equal("Update 2.1.0", keys["NM 1.0"]);

            Dictionary<string, string> none = null;
            Assert.NotEqual(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileSection("Missing", m_path, ref none));
            Assert.Null(none);

            uint number = 7;
            Assert.Equal(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileInt("NetzManagerUpdate", "NEXT_LOAD", 0U, m_path, ref number));
            Assert.Equal(42U, number);
            Assert.NotEqual(SystemErrorCodes.SUCCESS, IniFileHandler.GetPrivateProfileInt("NetzManagerUpdate", "bad", 5U, m_path, ref number));
            Assert.Equal(5U, number);
        }
    }
}
