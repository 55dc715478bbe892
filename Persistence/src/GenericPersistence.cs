using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Interfaces;

namespace Persistence
{
	/// <summary>
	/// Keeps a [Serializable] object graph in a binary file at a full path. Reading a missing or
	/// damaged file throws; the callers catch that and use their defaults.
	/// </summary>
	public sealed class GenericPersistence : IGenericPersistence
	{
		public void Serialize(string fullFilename, Object graph)
		{
			using (FileStream stream = new FileStream(fullFilename, FileMode.Create, FileAccess.Write))
			{
				new BinaryFormatter().Serialize(stream, graph);
			}
		}

		public TResult DeSerialize<TResult>(string fullFilename)
		{
			using (FileStream stream = new FileStream(fullFilename, FileMode.Open, FileAccess.Read))
			{
				return (TResult)new BinaryFormatter().Deserialize(stream);
			}
		}

		public bool Exists(string fullFilename)
		{
			return File.Exists(fullFilename);
		}
	}
}
