using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace Utilities.Internal
{
	internal sealed class ResourceDecoder
	{
		public ResourceDecoder()
		{
		}
		/// <summary>
		/// The first byte holds flags and the rest is the payload. Flag 1 means the payload starts
		/// with an 8-byte IV and an 8-byte key, followed by DES ciphertext. Flag 2 means raw
		/// deflate data. When both are set, decryption comes first.
		/// </summary>
		internal static byte[] Decode(Stream stream)
		{
			byte flags = (byte)stream.ReadByte();
			byte[] data = new byte[stream.Length - 1L];
			int read = stream.Read(data, 0, data.Length);
			if ((flags & 1) != 0)
			{
				DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
				byte[] iv = new byte[8];
				System.Buffer.BlockCopy(data, 0, iv, 0, 8);
				desProvider.IV = iv;
				byte[] key = new byte[8];
				System.Buffer.BlockCopy(data, 8, key, 0, 8);
				bool keyIsEmpty = true;
				int index = 0;
				while (index < key.Length)
				{
					byte value = key[index];
					if (value != 0)
					{
						keyIsEmpty = false;
						break;
					}
					index++;
				}
				if (keyIsEmpty)
				{
					key = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
				}
				desProvider.Key = key;
				data = desProvider.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
			}
			if ((flags & 2) != 0)
			{
				try
				{
					MemoryStream input = new MemoryStream(data);
					DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress);
					MemoryStream output = new MemoryStream((int)input.Length * 2);
					int bufferSize = 1000;
					byte[] buffer = new byte[bufferSize];
					// Stops on the first read that does not fill the whole buffer.
					do
					{
						read = inflater.Read(buffer, 0, bufferSize);
						if (read > 0)
						{
							output.Write(buffer, 0, read);
						}
					}
					while (read >= bufferSize);
					// If inflation throws, the bytes from before this step are returned unchanged.
					data = output.ToArray();
				}
				catch (Exception)
				{
				}
			}
			return data;
		}
	}
}
