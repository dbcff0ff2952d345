using System.IO;

namespace ToolBox
{
    /// <summary>
    /// Byte helpers for the JPEG header reader and NonCloseableMemoryStream.
    /// </summary>
    public static class ByteUtils
    {
        /// <summary>
        /// Reads two bytes high byte first, the order JPEG stores its numbers in, so that a
        /// little-endian machine gets the right value: FF D8 gives 0xffd8.
        /// </summary>
        public static ushort ReadLittleEndianUInt16(BinaryReader reader)
        {
            int high = reader.ReadByte();
            int low = reader.ReadByte();
            return (ushort)((high << 8) | low);
        }

        public static short ReadLittleEndianInt16(BinaryReader reader)
        {
            return (short)ReadLittleEndianUInt16(reader);
        }

        public static bool EqualsData(byte[] data1, byte[] data2)
        {
            if (data1.Length != data2.Length)
                return false;
            for (int i = 0; i < data1.Length; i++)
            {
                if (data1[i] != data2[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Copies from the source's current position to its end; closeSource closes the source
        /// afterwards, the destination always stays open.
        /// </summary>
        public static void CopyStream(Stream source, Stream destination, bool closeSource)
        {
            source.CopyTo(destination);
            if (closeSource)
                source.Close();
        }
    }
}
