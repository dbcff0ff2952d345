/*
 * Encrypts a whole dictionary by serializing it with Serialization.ToBinXml and encrypting those
 * bytes under the container's key; DecryptDict undoes the two steps in reverse order, so it needs
 * the same key and the same key and value types.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ToolBox
{
    public class CryptedDictionary<TKey, TValue>:CryptedContainer
    {
        public CryptedDictionary(byte[] key)
            : base(key)
        {
       }
        public CryptedDictionary(string keyFilename):base(keyFilename)
        {
        }

        public byte[] EncryptDict(Dictionary<TKey, TValue> dictionary) {
            var ba = Serialization.ToBinXml(dictionary);
            return Encrypt(ba);
        }
        public Dictionary<TKey, TValue> DecryptDict(byte[] data ) {
            data = Decrypt(data);
            return Serialization.FromBinXml<Dictionary<TKey, TValue>>(data);
        }
    }
}
