/*
 * Checks GZip compression of byte arrays and files, and AES encryption through CryptedContainer
 * and CryptedDictionary, by round trips on one repetitive UTF-8 buffer. It also checks the
 * failures expected on damaged input and on a wrong key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace ToolBox.Tests
{
    public class CompressionAndCryptoTests
    {
        /// <summary>
        /// Fifty repeats of one phrase make the data compressible, which the size check after
        /// compression relies on.
        /// </summary>
        static readonly byte[] Data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("ToolBox data ", 50)));

        [Fact]
        public void GZipCompressesAndDecompressesBytesAndFiles()
        {
            var compressed = CompressionNetUtils.CompressBytesGZip(Data);
            Assert.True(compressed.Length < Data.Length);
            Assert.Equal(Data, CompressionNetUtils.DeCompressBytesGZip(compressed));

            var input = Path.GetTempFileName();
            var packed = Path.GetTempFileName();
            var output = Path.GetTempFileName();
            File.WriteAllBytes(input, Data);
            // Output files already there and longer than the results must be replaced whole.
            File.WriteAllBytes(packed, new byte[Data.Length * 2]);
            File.WriteAllBytes(output, new byte[Data.Length * 2]);
            CompressionNetUtils.CompressFileGZip(input, packed);
            CompressionNetUtils.DeCompressFileGZip(packed, output);
            // The packed file must have the same length as the in-memory result, which shows that
            // the longer earlier content was truncated.
            Assert.Equal(compressed.Length, new FileInfo(packed).Length);
            Assert.Equal(Data, File.ReadAllBytes(output));
            foreach (var file in new[] { input, packed, output })
                File.Delete(file);
        }

        [Fact]
        public void CorruptGZipDataThrows()
        {
            var compressed = CompressionNetUtils.CompressBytesGZip(Data);
            // Flipping every bit of one byte inside the compressed stream damages it; any
            // exception type is accepted.
            compressed[12] ^= 0xff;
            Assert.NotNull(Record.Exception(() => CompressionNetUtils.DeCompressBytesGZip(compressed)));
            // Uncompressed input must also fail to decompress rather than pass through.
            Assert.NotNull(Record.Exception(() => CompressionNetUtils.DeCompressBytesGZip(Data)));
        }

        [Fact]
        public void AesEncryptsAndDecryptsWithKeyOrKeyFile()
        {
            var keyFile = Path.GetTempFileName();
            CryptedContainer.StoreNewKeyInFile(keyFile);
            var key = File.ReadAllBytes(keyFile);
            // The key file holds only the raw key, and 32 bytes is a 256-bit AES key.
            Assert.Equal(32, key.Length);

            var crypted = new CryptedContainer(key).Encrypt(Data);
            // Two encryptions of the same data with the same key must differ, so the output is not
            // deterministic.
            Assert.NotEqual(crypted, new CryptedContainer(key).Encrypt(Data));
            // A container built from the key file decrypts what a container built from the key
            // bytes encrypted.
            Assert.Equal(Data, new CryptedContainer(keyFile).Decrypt(crypted));
            File.Delete(keyFile);
        }

        [Fact]
        public void EncryptsADictionaryAndDecryptsItBack()
        {
            // CreateNewKey supplies the key directly, so no file is involved.
            var dictionary = new CryptedDictionary<string, int>(CryptedContainer.CreateNewKey());
            var crypted = dictionary.EncryptDict(new Dictionary<string, int> { { "one", 1 }, { "two", 2 } });
            Assert.Equal(new Dictionary<string, int> { { "one", 1 }, { "two", 2 } }, dictionary.DecryptDict(crypted));
        }

        [Fact]
        public void DecryptWithAWrongKeyThrows()
        {
            // Built with a fixed IV in the container's layout (IV, then ciphertext), so that the
            // wrong key's padding check fails the same way on every run.
            var key = Enumerable.Repeat((byte)1, 32).ToArray();
            byte[] crypted;
            using (var aes = new AesManaged { Key = key, IV = new byte[16] })
                crypted = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(Data, 0, Data.Length)).ToArray();

            // With the right key the hand-built bytes decrypt, which confirms that the container
            // takes the 16 leading bytes as its IV.
            Assert.Equal(Data, new CryptedContainer(key).Decrypt(crypted));
            var wrongKey = Enumerable.Repeat((byte)2, 32).ToArray();
            // The failure must surface as CryptographicException rather than as wrong bytes
            // returned.
            Assert.Throws<CryptographicException>(() => new CryptedContainer(wrongKey).Decrypt(crypted));
        }
    }
}
