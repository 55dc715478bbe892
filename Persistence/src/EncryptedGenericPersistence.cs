using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Interfaces;

namespace Persistence
{
	/// <summary>
	/// Keeps a [Serializable] object graph AES-encrypted in a file at a full path. The AES key is
	/// the SHA-256 hash of the caller's key; the file starts with the random IV. Reading with
	/// another key, or a missing or damaged file, throws.
	/// </summary>
	public sealed class EncryptedGenericPersistence : IEncryptedGenericPersistence
	{
		public void Serialize(string fullFilename, Object data, string cryptoKey)
		{
			Serialize(fullFilename, data, Encoding.UTF8.GetBytes(cryptoKey));
		}

		public TResult DeSerialize<TResult>(string fullFilename, string cryptoKey)
		{
			return DeSerialize<TResult>(fullFilename, Encoding.UTF8.GetBytes(cryptoKey));
		}

		public void Serialize(string fullFilename, Object data, byte[] cryptoKey)
		{
			using (Aes aes = CreateAes(cryptoKey))
			using (FileStream stream = new FileStream(fullFilename, FileMode.Create, FileAccess.Write))
			{
				stream.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					new BinaryFormatter().Serialize(crypto, data);
				}
			}
		}

		public TResult DeSerialize<TResult>(string fullFilename, byte[] cryptoKey)
		{
			using (Aes aes = CreateAes(cryptoKey))
			using (FileStream stream = new FileStream(fullFilename, FileMode.Open, FileAccess.Read))
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				if (stream.Read(iv, 0, iv.Length) != iv.Length)
				{
					throw new EndOfStreamException(fullFilename);
				}
				aes.IV = iv;
				using (CryptoStream crypto = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
				{
					return (TResult)new BinaryFormatter().Deserialize(crypto);
				}
			}
		}

		public bool Exists(string fullFileName)
		{
			return File.Exists(fullFileName);
		}

		private static Aes CreateAes(byte[] cryptoKey)
		{
			Aes aes = Aes.Create();
			using (SHA256 sha = SHA256.Create())
			{
				aes.Key = sha.ComputeHash(cryptoKey);
			}
			return aes;
		}
	}
}
