/*
 * Checks JPEG header parsing on small hand-built byte arrays, the image file name checks, and MIME
 * type detection for System.Drawing images.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace ToolBox.Tests
{
    public class ImageToolsTests
    {
        /// <summary>
        /// SOI, a JFIF APP0 with the given density, then SOF0 of 400 x 300 and EOI, byte by byte.
        /// </summary>
        static byte[] Jpeg(byte units, int densityX, int densityY)
        {
            // Each density is written as two bytes, high byte first.
            return new byte[]
            {
                0xff, 0xd8,
                0xff, 0xe0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, units,
                (byte)(densityX >> 8), (byte)densityX, (byte)(densityY >> 8), (byte)densityY, 0, 0,
                0xff, 0xc0, 0, 17, 8, 0x01, 0x2c, 0x01, 0x90, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1,
                0xff, 0xd9,
            };
        }

        [Fact]
        public void ReadsSizeAndDensityFromTheJpegHeader()
        {
            int width, height, dpiX, dpiY;
            // Density unit 1 passes the densities straight through as DPI.
            Assert.True(ImageTools.GetJpegHeaderInfo(Jpeg(1, 72, 300), out width, out height, out dpiX, out dpiY));
            Assert.Equal(new[] { 400, 300, 72, 300 }, new[] { width, height, dpiX, dpiY });
        }

        [Fact]
        public void JpegDensityUnitsAndDamagedHeaders()
        {
            int width, height, dpiX, dpiY;
            Assert.True(ImageTools.GetJpegHeaderInfo(Jpeg(2, 28, 40), out width, out height, out dpiX, out dpiY));
            // Unit 2 values are converted and rounded: 28 × 2.54 = 71.12 gives 71, and 40 × 2.54 =
            // 101.6 gives 102, so the result is not truncated.
            Assert.Equal(new[] { 71, 102 }, new[] { dpiX, dpiY });
            // Unit 0 carries no DPI, so the call returns false, yet the width is still filled from
            // the frame header.
            Assert.False(ImageTools.GetJpegHeaderInfo(Jpeg(0, 72, 72), out width, out height, out dpiX, out dpiY));
            Assert.Equal(400, width);
            // Cutting the data inside the frame header makes the parse fail instead of reading
            // past the end.
            Assert.False(ImageTools.GetJpegHeaderInfo(Jpeg(1, 72, 72).Take(27).ToArray(), out width, out height, out dpiX, out dpiY));
            // Data without the JPEG start marker is rejected.
            Assert.False(ImageTools.GetJpegHeaderInfo(new byte[] { 0x89, 0x50, 0x4e, 0x47 }, out width, out height, out dpiX, out dpiY));
        }

        [Fact]
        public void TellsImageFileNames()
        {
            Assert.Contains(".png", ImageTools.ValidImageFileExtensions());
            // The extension check ignores case, and a null name gives false.
            Assert.True(ImageTools.HasFileValidImageExtension("a.JPG"));
            Assert.True(ImageTools.HasFileValidImageExtension("b.png"));
            Assert.False(ImageTools.HasFileValidImageExtension("c.txt"));
            Assert.False(ImageTools.HasFileValidImageExtension(null));
        }

        [Fact]
        public void MimeTypeOfADrawingImage()
        {
            using (var bitmap = new Bitmap(2, 2))
            {
                // A bitmap made in memory has no known raw format, so the result falls back to
                // image/unknown; after a PNG round trip, the loaded image reports image/png.
                Assert.Equal("image/unknown", ClipboardTools.GetMimeType(bitmap));
                var png = new MemoryStream();
                bitmap.Save(png, ImageFormat.Png);
                using (var loaded = Image.FromStream(png))
                    Assert.Equal("image/png", ClipboardTools.GetMimeType(loaded));
            }
        }
    }
}
