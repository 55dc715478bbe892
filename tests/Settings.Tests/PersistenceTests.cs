using System;
using System.Collections.Generic;
using System.IO;
using Interfaces;
using Persistence;
using Shared.Tests;
using Xunit;

namespace Settings.Tests
{
    /// <summary>
    /// The files the program keeps in its data folder: plain and encrypted round trips, and the
    /// errors its callers turn into their defaults.
    /// </summary>
    public sealed class PersistenceTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "PersistenceTests" + Guid.NewGuid().ToString("N"));
        private readonly IUtilities m_utils;

        public PersistenceTests()
        {
            Directory.CreateDirectory(m_dir);
            m_utils = new Fake<IUtilities>().On("GetFullProgrammDataPath", a => Path.Combine(m_dir, (string)a[0])).Object;
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void PlainDataComesBackFromTheDataFolder()
        {
            IPersistence persistence = new global::Persistence.Persistence(m_utils);
            Assert.False(persistence.Exists("HardDriveItemProvider XML"));
            Assert.Throws<FileNotFoundException>(() => persistence.DeSerialize<List<Guid>>("HardDriveItemProvider XML"));

            var pinned = new Dictionary<Guid, Type> { { Guid.NewGuid(), typeof(string) } };
            persistence.Serialize("HardDriveItemProvider XML", pinned);

            Assert.True(File.Exists(Path.Combine(m_dir, "HardDriveItemProvider XML")));
            Assert.Equal(pinned, persistence.DeSerialize<Dictionary<Guid, Type>>("HardDriveItemProvider XML"));
        }

        [Fact]
        public void EncryptedDataComesBackOnlyWithItsKey()
        {
            IEncryptedPersistence persistence = new EncryptedPersistence(m_utils);
            var values = new Dictionary<string, object> { { "EvalDays", 30 }, { "Key", "ABC-123" } };
            byte[] key = { 0, 0, 0, 0, 0, 0, 0, 0 };

            persistence.Serialize("lmsettings.bin", values, key);
            persistence.Serialize("text.bin", "secret", "pass");

            Assert.Equal(values, persistence.DeSerialize<Dictionary<string, object>>("lmsettings.bin", key));
            Assert.Equal("secret", persistence.DeSerialize<string>("text.bin", "pass"));
            Assert.DoesNotContain("ABC-123", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(m_dir, "lmsettings.bin"))));
            Assert.ThrowsAny<Exception>(() => persistence.DeSerialize<Dictionary<string, object>>("lmsettings.bin", new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 }));
            Assert.ThrowsAny<Exception>(() => persistence.DeSerialize<string>("text.bin", "Pass"));
        }
    }
}
