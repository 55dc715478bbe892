using System;
using Interfaces;

namespace Persistence
{
	/// <summary>
	/// EncryptedGenericPersistence for a file name in the program's data folder.
	/// </summary>
	public sealed class EncryptedPersistence : IEncryptedPersistence
	{
		private readonly IUtilities m_utils;
		private readonly IEncryptedGenericPersistence m_persistence = new EncryptedGenericPersistence();

		public EncryptedPersistence(IUtilities utils)
		{
			m_utils = utils;
		}

		public void Serialize(string filename, Object data, string cryptoKey)
		{
			m_persistence.Serialize(m_utils.GetFullProgrammDataPath(filename), data, cryptoKey);
		}

		public TResult DeSerialize<TResult>(string filename, string cryptoKey)
		{
			return m_persistence.DeSerialize<TResult>(m_utils.GetFullProgrammDataPath(filename), cryptoKey);
		}

		public void Serialize(string filename, Object data, byte[] cryptoKey)
		{
			m_persistence.Serialize(m_utils.GetFullProgrammDataPath(filename), data, cryptoKey);
		}

		public TResult DeSerialize<TResult>(string filename, byte[] cryptoKey)
		{
			return m_persistence.DeSerialize<TResult>(m_utils.GetFullProgrammDataPath(filename), cryptoKey);
		}

		public bool Exists(string FileName)
		{
			return m_persistence.Exists(m_utils.GetFullProgrammDataPath(FileName));
		}
	}
}
