/*
 * Reads image facts without a full decode and checks image file names. GetJpegHeaderInfo walks the
 * JPEG segment chain in a byte array for pixel size and density, LoadBitmapFromResource builds a
 * WPF pack URI into an assembly's embedded resources, and the extension check matches a file's
 * extension against those of the installed GDI+ decoders. The extension set is built lazily on
 * first use and kept in a static field shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Drawing.Imaging;

namespace ToolBox
{
    public static class ImageTools
    {
        /// <summary>
        /// Gets info from the Jpeg Header
        /// </summary>
        public static bool GetJpegHeaderInfo(byte[] data, out int width, out int height, out int dpiX, out int dpiY)
        {
            // Outputs start at zero, so a failure at any point leaves them zero and the result
            // false.
            width = 0;
            height = 0;
            dpiX = 0;
            dpiY = 0;

            try
            {
                using (var ms = new MemoryStream(data))
                {
                    var br = new BinaryReader(ms);

                    // jpeg magic number
                    UInt16 jpegmagic = ByteUtils.ReadLittleEndianUInt16(br);
                    // Only data beginning with the start-of-image marker is walked; anything else
                    // falls straight to the final check and gives false.
                    if (jpegmagic == 0xffd8)
                    {
                        // Each segment starts with a 0xff byte; the first other byte ends the
                        // walk.
                        while (br.ReadByte() == 0xff)
                        {
                            byte marker = br.ReadByte();
                            // The length field counts itself, so the next segment starts at this
                            // position plus that length: a length of 16 read at position 4 puts
                            // the next marker at 20.
                            long nextpos = ms.Position;
                            ushort plength = ByteUtils.ReadLittleEndianUInt16(br);

                            switch (marker)
                            {
                                case 0xc0:  // SOF
                                    br.ReadByte();
                                    height = ByteUtils.ReadLittleEndianInt16(br);
                                    width = ByteUtils.ReadLittleEndianInt16(br);
                                    // Size is read before density only when APP0 came first;
                                    // otherwise the walk goes on looking for APP0.
                                    if (dpiX > 0)
                                        return true;
                                    break;
                                case 0xe0:  // APP0
                                    byte[] jfif = br.ReadBytes(5);
                                    if (ByteUtils.EqualsData(jfif, new byte[] { 0x4a, 0x46, 0x49, 0x46, 0 }))
                                    {
                                        ByteUtils.ReadLittleEndianUInt16(br);   // version
                                        byte densityu = br.ReadByte();
                                        dpiX = ByteUtils.ReadLittleEndianUInt16(br);
                                        dpiY = ByteUtils.ReadLittleEndianUInt16(br);
                                        // Unknown unit codes fall through to the dots-per-inch
                                        // case and keep their values.
                                        switch (densityu)
                                        {
                                            case 0: // no units
                                                dpiX = 0;
                                                dpiY = 0;
                                                break;
                                            default:
                                            case 1: // dots per inch
                                                break;
                                            case 2: // dots per cm
                                                // Per-centimetre densities become per-inch: 118
                                                // times 2.54 is 299.72, rounded to 300.
                                                dpiX = Convert.ToInt32(Math.Round((dpiX * 2.54)));
                                                dpiY = Convert.ToInt32(Math.Round((dpiY * 2.54)));
                                                break;
                                        }
                                    }
                                    break;
                            }
                            ms.Position = nextpos + plength;
                        }
                    }
                    // True only when both size and a dpi density were found; a unitless density
                    // was zeroed above and so fails here.
                    return width != 0 && height != 0 && dpiX != 0 && dpiY != 0;
                }
            }
            catch (Exception)
            {
                // Truncated data throws on a read past the end and lands here.
                return false;
            }
        }

        /// <summary>
        /// Loads an image from a resource
        /// </summary>
        public static BitmapImage LoadBitmapFromResource(string pathInApplication, Assembly assembly = null)
        {
            if (assembly == null)
            {
                // The default is the assembly whose code called this method.
                assembly = System.Reflection.Assembly.GetCallingAssembly();
            }

            // Strips one leading slash, since the pack prefix already ends in one; an empty path
            // throws at this index.
            if (pathInApplication[0] == '/')
            {
                pathInApplication = pathInApplication.Substring(1);
            }

            Uri uri = new Uri("pack://application:,,,/" + assembly.GetName().Name
                        + ";component/" + pathInApplication, UriKind.Absolute);

            return new BitmapImage(uri);
        }

        static HashSet<string> validImgExtensions;
        public static bool HasFileValidImageExtension(string filename)
        {
            if (filename == null)
            {
                return false;
            }

            // Filled once on first use and then reused by every call.
            if (validImgExtensions == null)
            {
                validImgExtensions = new HashSet<string>(ValidImageFileExtensions());
            }

            string loweredFileExtension = Path.GetExtension(filename).ToLowerInvariant();

            // Path.GetExtension keeps the dot, matching entries such as ".jpg". This is LINQ's
            // comparer overload, which scans the set instead of hashing.
            return validImgExtensions.Contains(loweredFileExtension, StringComparer.InvariantCultureIgnoreCase);
        }

        public static string[] ValidImageFileExtensions()
        {
            // Each decoder lists its patterns as "*.jpg;*.jpeg"; joining and splitting flattens
            // them to one entry per extension, kept with its leading dot (".jpg").
            var extensions = String.Join(";", ImageCodecInfo.GetImageDecoders().Select(enc => enc.FilenameExtension.ToLowerInvariant()))
                 .Split(';');
            // Removing the asterisks turns "*.jpg" into ".jpg".
            return extensions.Select(extension => extension.Replace("*", "")).ToArray();
        }
    }
}
