/*
 * Encrypts and decrypts byte arrays with AES under a key given directly or read from a file, and
 * can create and store new random keys.
 */
using System.Linq;
using System.IO;
using System.Security.Cryptography;

namespace ToolBox
{
    public class CryptedContainer
    {
        protected byte[] key;
        /// <summary>
        /// The key must be 16, 24 or 32 bytes long, otherwise setting it on the AES object throws
        /// at the first Encrypt or Decrypt.
        /// </summary>
        public CryptedContainer(byte[] key)
        {
            this.key = key;
        }
        public CryptedContainer(string keyFilename)
            : this(File.ReadAllBytes(keyFilename))
        {
        }

        public byte[] Encrypt(byte[] data)
        {
            var alg = new AesManaged();
            alg.Key = key;

            // A fresh random IV is used per call with the default CBC mode and PKCS7 padding, so
            // encrypting the same data twice gives different output.
            var transform = alg.CreateEncryptor();
            var dataCrypted = transform.TransformFinalBlock(data, 0, data.Length);

            var ms = new MemoryStream();
            // Output is the IV followed by the ciphertext: 10 bytes of data pad to one 16-byte
            // block, giving 16 + 16 = 32 bytes; exactly 16 bytes gain a full padding block, giving
            // 48.
            ms.Write(alg.IV, 0, alg.IV.Length);
            ms.Write(dataCrypted, 0, dataCrypted.Length);
            ms.Flush();

            return ms.ToArray();
        }

        public byte[] Decrypt(byte[] dataCrypted)
        {
            var alg = new AesManaged();
            alg.Key = key;
            // Takes the IV from the first 16 bytes that Encrypt wrote ahead of the ciphertext, and
            // decrypts only the bytes after them.
            alg.IV = dataCrypted.Take(alg.IV.Length).ToArray();

            var transform = alg.CreateDecryptor();
            return transform.TransformFinalBlock(dataCrypted, alg.IV.Length, dataCrypted.Length - alg.IV.Length);
        }

        //optimal Länge des keys siehe MSDN
        public static byte[] CreateNewKey() {
            var alg = new AesManaged();
            // With AES's default key size of 256 bits this returns a 32-byte key.
            alg.GenerateKey();
            return alg.Key;
        }

        //Erstellt einen neuen key und speichert ihn in einer datei
        public static void StoreNewKeyInFile(string filename) {
            File.WriteAllBytes(filename, CreateNewKey());
        }
    }
}
