using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.IO.Compression;
using System.IO;

namespace ToolBox
{
    /// <summary>
    /// Klasse zum Komprimieren und Dekomprimieren von Objekten die in NET serialisierbar sind
    /// </summary>
    public class CompressionNetUtils
    {
        /// <summary>
        /// Komprimiert eine Datei
        /// </summary>
        /// <param name="inputPath">Der Name der input-Datei</param>
        /// <param name="outputPath">Der Name der output-Datei</param>
        public static void CompressFileGZip(string inputPath, string outputPath)
        {
            using (var originalFileStream = File.OpenRead(inputPath))
            {
                using (var compressedFileStream = File.Create(outputPath))
                {
                    // The GZipStream must be disposed before the outer streams so that its last
                    // compressed block and the GZip trailer are written to the file.
                    using (var compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                    {
                        originalFileStream.CopyTo(compressionStream);
                    }
                }
            }
        }

        /// <summary>
        /// Komprimiert einen ByteStrom
        /// </summary>
        /// <param name="data">Der ByteStrom der serialisierten Daten</param>
        /// <returns>Der ByteStrom der komprimierten Daten</returns>
        public static byte[] CompressBytesGZip(byte[] data)
        {
            using (var originalDataStream = new MemoryStream(data))
            {
                using (var compressedDataStream = new MemoryStream())
                {
                    // Disposing the GZipStream here flushes the last block and the trailer into
                    // the memory stream.
                    using (var compressionStream = new GZipStream(compressedDataStream, CompressionMode.Compress))
                    {
                        originalDataStream.CopyTo(compressionStream);
                    }
                    // ToArray is read after the GZipStream is closed; MemoryStream.ToArray still
                    // works on a closed stream, while reading earlier would miss the trailer.
                    return compressedDataStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Entkomprimiert eine Datei
        /// </summary>
        /// <param name="inputPath">Der Name der komprimierten input-Datei</param>
        /// <param name="outputPath">Der Name der dekomprimierten output-Datei</param>
        public static void DeCompressFileGZip(string inputPath, string outputPath)
        {
            using (var compressedFileStream = File.OpenRead(inputPath))
            {
                using (var decompressedFileStream = File.Create(outputPath))
                {
                    // The input must be a complete GZip stream; corrupt or truncated data throws
                    // InvalidDataException while copying.
                    using (var decompressionStream = new GZipStream(compressedFileStream, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(decompressedFileStream);
                    }
                }
            }
        }

        /// <summary>
        /// Entkomprimiert einen ByteStrom
        /// </summary>
        /// <param name="data">Der ByteStrom der komprimierten Daten</param>
        /// <returns>Der ByteStrom der dekomprimierten Daten</returns>
        public static byte[] DeCompressBytesGZip(byte[] data)
        {
            using (var compressedDataStream = new MemoryStream(data))
            {
                using (var decompressedDataStream = new MemoryStream())
                {
                    // Same rule as for files: the data must be a complete GZip stream or the copy
                    // throws InvalidDataException.
                    using (var decompressionStream = new GZipStream(compressedDataStream, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(decompressedDataStream);
                    }
                    // The result holds everything decompressed so far; the GZipStream has already
                    // been closed at this point.
                    return decompressedDataStream.ToArray();
                }
            }
        }
    }
}
