/*
 * Saves an object graph to a full file path, reads it back as a requested type, and checks whether
 * the file exists.
 */
using System;

namespace Interfaces
{
    public interface IGenericPersistence
    {
        void Serialize(string fullFilename, Object graph);
        TResult DeSerialize<TResult>(string fullFilename);
        bool Exists(string fullFilename);
    }
}
