/*
 * Saves and loads objects at a full file path under a crypto key given as text or bytes, and
 * checks whether the file exists.
 */
using Common;
using System;

namespace Interfaces
{
    public interface IEncryptedGenericPersistence
    {
        void Serialize(string fullFilename, Object data, string cryptoKey);
        TResult DeSerialize<TResult>(string fullFilename, string cryptoKey);

        void Serialize(string fullFilename, Object data, byte[] cryptoKey);
        TResult DeSerialize<TResult>(string fullFilename, byte[] cryptoKey);

        bool Exists(string fullFileName);
    }

}
