using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Interfaces;

namespace Shared.Tests
{
    /// <summary>
    /// Stands for the settings-folder persistence: one binary file per name.
    /// </summary>
    internal sealed class FolderPersistence : IPersistence
    {
        private readonly string m_folder;
        public FolderPersistence(string folder) { m_folder = folder; }
        public void Serialize(string filename, object graph)
        {
            using (var fs = File.Create(Path.Combine(m_folder, filename))) { new BinaryFormatter().Serialize(fs, graph); }
        }
        public TResult DeSerialize<TResult>(string filename)
        {
            using (var fs = File.OpenRead(Path.Combine(m_folder, filename))) { return (TResult)new BinaryFormatter().Deserialize(fs); }
        }
        public bool Exists(string filename) { return File.Exists(Path.Combine(m_folder, filename)); }
    }
}
