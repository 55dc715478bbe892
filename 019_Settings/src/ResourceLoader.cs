/*
 * Decodes an embedded resource stream laid out as one flag byte followed by a payload. Bit 0
 * requests DES decryption and bit 1 Deflate decompression, applied in that order.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace Settings
{
	internal sealed class ResourceLoader
	{

		public ResourceLoader()
		{
		}

		internal static byte[] Read(Stream stream)
		{
			Byte flags = (Byte)stream.ReadByte();
			Byte[] buffer = new byte[stream.Length - 1];
			int bytesRead = stream.Read(buffer, 0, buffer.Length);

			if ((flags & 1) > 0)
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				// An encrypted payload starts with an 8-byte IV and an 8-byte key, and decryption
				// covers everything from byte 16 on.
				byte[] iv = new byte[8];
				Buffer.BlockCopy(buffer, 0, iv, 0, 8);
				des.IV = iv;

				byte[] key = new byte[8];
				Buffer.BlockCopy(buffer, 8, key, 0, 8);

				// The stored key is kept if any of its bytes is zero. Otherwise it is replaced by
				// the assembly's eight-byte public key token.
				bool useAssemblyKey = true;

				foreach (byte keyByte in key)
				{
					if (keyByte == 0)
					{
						useAssemblyKey = false;
						break;
					}
				}

				if (useAssemblyKey)
				{
					key = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
				}

				des.Key = key;

				ICryptoTransform decryptor = des.CreateDecryptor();
				buffer = decryptor.TransformFinalBlock(buffer, 16, buffer.Length - 16);
			}

			if ((flags & 2) > 0)
			{
				// buffer is only reassigned after the loop ends, so an exception during inflation
				// returns the bytes as they were before decompression.
				try
				{
					MemoryStream compressed = new MemoryStream(buffer);
					DeflateStream inflater = new DeflateStream(compressed, CompressionMode.Decompress);
					MemoryStream output = new MemoryStream((int)compressed.Length * 2);
					int chunkSize = 1000;
					Byte[] chunk = new Byte[chunkSize];

					// Stops after the first read shorter than 1000 bytes, so 2500 output bytes are
					// read as 1000, 1000 and 500.
					while (true)
					{
						int count = inflater.Read(chunk, 0, chunkSize);

						if (count > 0)
						{
							output.Write(chunk, 0, count);
						}

						if (count < chunkSize)
						{
							break;
						}
					}

					buffer = output.ToArray();
				}
				catch (Exception) { }
			}

			return buffer;
		}
	}
}
