using System;
using Interfaces;

namespace Persistence
{
	/// <summary>
	/// GenericPersistence for a file name in the program's data folder.
	/// </summary>
	public sealed class Persistence : IPersistence
	{
		private readonly IUtilities m_utils;
		private readonly IGenericPersistence m_persistence = new GenericPersistence();

		public Persistence(IUtilities utils)
		{
			m_utils = utils;
		}

		public void Serialize(string filename, Object graph)
		{
			m_persistence.Serialize(m_utils.GetFullProgrammDataPath(filename), graph);
		}

		public TResult DeSerialize<TResult>(string filename)
		{
			return m_persistence.DeSerialize<TResult>(m_utils.GetFullProgrammDataPath(filename));
		}

		public bool Exists(string FileName)
		{
			return m_persistence.Exists(m_utils.GetFullProgrammDataPath(FileName));
		}
	}
}
