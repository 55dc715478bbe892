/*
 * Holds a table of UTF-16 strings, decoded once from a resource whose name is the assembly name
 * written twice. Get reads one string at a given byte offset and interns it.
 */
using System.IO;
using System.Reflection;
using System.Text;

namespace LicenseManager
{
	internal sealed class StringTable
	{
		static StringTable()
		{
			Assembly executing = Assembly.GetExecutingAssembly();
			Stream stream = executing.GetManifestResourceStream(executing.GetName().Name + executing.GetName().Name);
			data = ResourceDecoder.Decode(stream);
		}

		public StringTable()
		{
		}

		/// <summary>
		/// The offset must point at a length prefix that counts bytes. A clear top bit gives a
		/// one-byte length, bits 10 a 14-bit length in two bytes, and bits 11 a 30-bit length in
		/// four. Example: 0x81 0x04 gives 260 bytes, that is 130 characters, starting two bytes on.
		/// </summary>
		internal static string Get(int offset)
		{
			int length;
			if ((data[offset] & 0x80) == 0)
			{
				length = data[offset];
				offset++;
			}
			else if ((data[offset] & 0x40) == 0)
			{
				length = (data[offset] & 0x7F) << 8;
				length |= data[offset + 1];
				offset += 2;
			}
			else
			{
				length = (data[offset] & 0x3F) << 24;
				length |= data[offset + 1] << 16;
				length |= data[offset + 2] << 8;
				length |= data[offset + 3];
				offset += 4;
			}
			if (length < 1)
			{
				return string.Empty;
			}
			return string.Intern(Encoding.Unicode.GetString(data, offset, length));
		}

		internal static readonly byte[] data;
	}
}
