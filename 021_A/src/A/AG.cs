using System.IO;

namespace A
{
    /// <summary>
    /// Reads a resource stream to its end, for AssemblyLoader.
    /// </summary>
    internal static class AG
    {
        internal static byte[] A(Stream stream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
