/*
 * Supplies every ResourceStrings.Get string from a table that is decoded once through
 * ResourceLoader and read by byte offset.
 */
using Interfaces;
using System.Text;

using Fendavel.OS;
namespace Settings
{
    internal sealed class ResourceStrings
    {
        internal static readonly byte[] data;

        static ResourceStrings()
        {
            if (data == null)
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // The resource name is the assembly name written twice, so an assembly named Foo
                // looks for FooFoo. If this initializer throws, every later Get throws
                // TypeInitializationException.
                var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + assembly.GetName().Name);
                data = ResourceLoader.Read(stream);
            }
        }

        public ResourceStrings()
        { }

        /// <summary>
        /// The prefix gives a byte length. High bit clear means one byte (0 to 127), bits 10 mean a
        /// 14-bit length over two bytes and bits 11 a 30-bit length over four, big-endian. For
        /// example, 0x81 0x04 gives 260 bytes, which is 130 UTF-16 characters starting at offset +
        /// 2.
        /// </summary>
        internal static string Get(int offset)
        {
            int length = 0x0;

            if ((data[offset] & 0x80) == 0)
            {
                length = data[offset];

                offset++;
            }
            else
            {
                if ((data[offset] & 0x40) == 0)
                {
                    length = ((data[offset] & (0xff & ~0x80)) << 8);
                    length |= data[offset + 1];

                    offset += 2;
                }
                else
                {
                    length = ((data[offset] & (0xff & ~0xc0)) << 24);
                    length |= (data[offset + 1] << 16);
                    length |= (data[offset + 2] << 8);
                    length |= data[offset + 3];

                    offset += 4;
                }
            }

            if (length < 1)
            {
                return string.Empty;
            }

            var text = Encoding.Unicode.GetString(data, offset, length);

            // Interning makes equal strings share one instance.
            return string.Intern(text);
        }
    }
}
