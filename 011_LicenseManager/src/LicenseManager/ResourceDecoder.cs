/*
 * Turns a packed resource stream into raw bytes. The first byte holds flags: bit 1 marks DES
 * encryption and bit 2 marks Deflate compression. When both are set, decryption runs before
 * decompression, so a flag byte of 3 decrypts and then inflates.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.IO.Compression;

namespace LicenseManager
{
	internal sealed class ResourceDecoder
	{
		internal static byte[] Decode(Stream stream)
		{
			byte flags = (byte)stream.ReadByte();
			byte[] data = new byte[stream.Length - 1L];
			stream.Read(data, 0, data.Length);
			// After the flag byte come an 8-byte IV, an 8-byte key, and the ciphertext from offset
			// 16. If every byte of the key field is zero, the assembly's public key token is used
			// as the key.
			if ((flags & 1) != 0)
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] iv = new byte[8];
				Buffer.BlockCopy(data, 0, iv, 0, 8);
				des.IV = iv;
				byte[] key = new byte[8];
				Buffer.BlockCopy(data, 8, key, 0, 8);
				bool keyIsEmpty = true;
				foreach (byte keyByte in key)
				{
					if (keyByte != 0)
					{
						keyIsEmpty = false;
						break;
					}
				}
				if (keyIsEmpty)
				{
					key = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
				}
				des.Key = key;
				data = des.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
			}
			if ((flags & 2) != 0)
			{
				// If inflating fails, the failure is swallowed and the bytes from before
				// decompression are returned.
				try
				{
					MemoryStream compressed = new MemoryStream(data);
					DeflateStream inflater = new DeflateStream(compressed, CompressionMode.Decompress);
					MemoryStream output = new MemoryStream((int)compressed.Length * 2);
					// Reading stops at the first chunk shorter than 1000 bytes.
					int chunkSize = 1000;
					byte[] buffer = new byte[chunkSize];
					int read;
					do
					{
						read = inflater.Read(buffer, 0, chunkSize);
						if (read > 0)
						{
							output.Write(buffer, 0, read);
						}
					}
					while (read >= chunkSize);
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
