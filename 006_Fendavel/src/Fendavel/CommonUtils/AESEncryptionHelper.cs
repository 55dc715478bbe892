using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fendavel.CommonUtils
{
	/// <summary>
	/// AES encryption of short texts with the helper's own key and IV. Text encrypted with another
	/// key does not decrypt here and throws a CryptographicException.
	/// </summary>
	public static class AESEncryptionHelper
	{
		private static readonly byte[] m_key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Fendavel.CommonUtils.AESEncryptionHelper"));
		private static readonly byte[] m_iv = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("Fendavel.CommonUtils.AESEncryptionHelper"));

		public static byte[] EncryptStringToBytearray(string plainText)
		{
			using (Aes aes = Aes.Create())
			using (ICryptoTransform encryptor = aes.CreateEncryptor(m_key, m_iv))
			{
				byte[] plain = Encoding.UTF8.GetBytes(plainText);
				return encryptor.TransformFinalBlock(plain, 0, plain.Length);
			}
		}

		public static string DecryptStringFromBytearray(byte[] cipherText)
		{
			using (Aes aes = Aes.Create())
			using (ICryptoTransform decryptor = aes.CreateDecryptor(m_key, m_iv))
			{
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length));
			}
		}

		/// <summary>
		/// The cipher text is given as hex digits, two per byte.
		/// </summary>
		public static string DecryptStringFromHexString(string hexCipherText)
		{
			byte[] cipher = new byte[hexCipherText.Length / 2];
			for (int i = 0; i < cipher.Length; i++)
			{
				cipher[i] = Convert.ToByte(hexCipherText.Substring(i * 2, 2), 16);
			}
			return DecryptStringFromBytearray(cipher);
		}
	}
}
