/*
 * The same encrypted save, load and exists contract, with parameters named filename rather than
 * full filename.
 */
using System;

namespace Interfaces
{
    public interface IEncryptedPersistence
    {
        void Serialize(string filename, Object data, string cryptoKey);
        TResult DeSerialize<TResult>(string filename, string cryptoKey);

        void Serialize(string filename, Object data, byte[] cryptoKey);
        TResult DeSerialize<TResult>(string filename, byte[] cryptoKey);

        bool Exists(string FileName);
    }
}
