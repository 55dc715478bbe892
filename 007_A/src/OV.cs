using System.IO;

namespace A
{
    /// <summary>
    /// Reads the embedded assembly's resource stream for EmbeddedResourceResolver.
    /// </summary>
    internal static class OV
    {
        /// <summary>
        /// Returns the stream's whole content.
        /// </summary>
        public static byte[] A(Stream stream)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
