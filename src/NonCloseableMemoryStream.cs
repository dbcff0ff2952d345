using System.IO;

namespace ToolBox
{
    // This stream is here to workaround the bloody problem that a MigDb driver dose close an opened stream which is a pain when you
    // need a MemoryStream... The MemoryStream still needs Dispose() to be called at the end, but Close() will not dispose it...
    public class NonCloseableMemoryStream : MemoryStream
    {
        /// <summary>
        /// Close does nothing, so the buffer survives code that closes the stream; Dispose still
        /// releases it.
        /// </summary>
        public NonCloseableMemoryStream()
        {
        }

        public NonCloseableMemoryStream(byte[] buffer)
            : base(buffer)
        {
        }

        public NonCloseableMemoryStream(Stream stream)
        {
            ByteUtils.CopyStream(stream, this, false);
            // Rewound so readers start at the copied data.
            Position = 0;
        }

        public NonCloseableMemoryStream(string filename)
        {
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                ByteUtils.CopyStream(fs, this, false);
                Position = 0;
            }
        }

        public override void Close()
        {
            // don't do anything...
        }

        public void SaveToFile(string filename)
        {
            long back = Position;

            Position = 0;

            using (var fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                ByteUtils.CopyStream(this, fs, false);
            }

            // The caller's position is restored after saving.
            Position = back;
        }

    }
}
