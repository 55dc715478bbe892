/*
 * Saves an object graph under a filename, reads it back as a requested type, and checks whether
 * the file exists.
 */
using System;

namespace Interfaces
{
    public interface IPersistence
    {
        void Serialize(string filename, Object graph);
        TResult DeSerialize<TResult>(string filename);
        bool Exists(string FileName);
    }
}
