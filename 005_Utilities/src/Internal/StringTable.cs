using System.IO;
using System.Reflection;
using System.Text;

namespace Utilities.Internal
{
	internal sealed class StringTable
	{
		internal static readonly byte[] data;

		static StringTable()
		{
			if (StringTable.data == null)
			{
				System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
				Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(executingAssembly.GetName().Name + executingAssembly.GetName().Name);
				StringTable.data = ResourceDecoder.Decode(manifestResourceStream);
			}
		}
		public StringTable()
		{
		}
		/// <summary>
		/// offset points to a length prefix. If the top bit is clear, one byte holds 0–127. If the
		/// top bits are 10, two bytes hold a 14-bit length. If they are 11, four bytes hold a
		/// 30-bit length. The length counts bytes of UTF-16 text, so a prefix of 6 gives three
		/// characters.
		/// </summary>
		internal static string Get(int offset)
		{
			int length = 0;
			if ((StringTable.data[offset] & 128) == 0)
			{
				length = (int)StringTable.data[offset];
				offset++;
			}
			else if ((StringTable.data[offset] & 64) == 0)
			{
				length = (StringTable.data[offset] & 127) << 8;
				length |= (int)StringTable.data[offset + 1];
				offset += 2;
			}
			else
			{
				length = (StringTable.data[offset] & 63) << 24;
				length |= (int)StringTable.data[offset + 1] << 16;
				length |= (int)StringTable.data[offset + 2] << 8;
				length |= (int)StringTable.data[offset + 3];
				offset += 4;
			}
			if (length < 1)
			{
				return string.Empty;
			}
			string text = System.Text.Encoding.Unicode.GetString(StringTable.data, offset, length);
			return string.Intern(text);
		}
	}
}
