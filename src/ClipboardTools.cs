/*
 * Turns an image from a file dropped onto a WPF element, or from the clipboard, into JPEG bytes
 * held in a MemoryStream. CheckPictureDragOver is meant to run on DragOver and lets a drop through
 * only when the first dropped file loads as a Bitmap whose format has a matching system decoder,
 * using GetMimeType for that test. GetPictureFromDrop then re-encodes that same first file when it
 * is dropped. Both writers leave the stream positioned at the end of the written bytes, so callers
 * must rewind before reading.
 */
using System;
using System.IO;
using System.Windows;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Controls;

namespace ToolBox
{
    public static class ClipboardTools
    {
        /// <summary>
        /// Matches the image's RawFormat GUID against the installed decoders and returns the first
        /// match's MIME type, for example image/png for a PNG loaded from disk; a format with no
        /// decoder, such as a bitmap built in memory, gives "image/unknown".
        /// </summary>
        public static string GetMimeType(System.Drawing.Image i)
        {
            var id = i.RawFormat.Guid;
            var codecs = ImageCodecInfo.GetImageDecoders();
            foreach (var codec in codecs.Where(codec => codec.FormatID == id))
            {
                return codec.MimeType;
            }
            return "image/unknown";
        }

        public static MemoryStream GetPictureFromDrop(object sender, System.Windows.DragEventArgs e)
        {
            MemoryStream res = null;
            // Only the first file of a multi-file drop is used, and a drop that carries no file
            // list returns null rather than an empty stream; errors from loading the Bitmap are
            // not caught here.
            var filenames = e.Data.GetData(System.Windows.DataFormats.FileDrop, true) as string[];
            if (filenames != null && filenames.FirstOrDefault() != null)
            {
                var filename = filenames.FirstOrDefault();
                res = new MemoryStream();
                using (var img = new Bitmap(filename))
                {
                    img.Save(res, ImageFormat.Jpeg);
                }
            }
            return res;
        }

        public static void CheckPictureDragOver(object sender, System.Windows.DragEventArgs e)
        {
            var filenames = e.Data.GetData(System.Windows.DataFormats.FileDrop, true) as string[];
            var accepted = DragDropEffects.None;
            // Requiring sender to equal e.Source limits the check to drags over the element the
            // handler is attached to, not over its children; any other case, or a drag without
            // files, stays at None.
            if (sender == e.Source && filenames != null)
            {
                var filename = filenames.FirstOrDefault();
                if (filename != null && ImageTools.HasFileValidImageExtension(filename))
                {
                    try
                    {
                        // Each DragOver event opens and decodes the file, so acceptance follows
                        // the file's content and not only its extension.
                        using (var img = new Bitmap(filename))
                        {
                            var format = GetMimeType(img);
                            if (string.Compare(format, "image/unknown", StringComparison.CurrentCultureIgnoreCase) != 0)
                                accepted = DragDropEffects.All;
                        }
                    }
                    catch (Exception)
                    {
                        // A file that does not load as a bitmap could not be dropped either.
                        accepted = DragDropEffects.None;
                    }
                }
            }
            e.Effects = accepted;
            // Handled is set only on rejection, so an accepted drag keeps routing to further
            // handlers.
            if (accepted == DragDropEffects.None)
                e.Handled = true;
        }

        public static bool ClipboardContainsImage()
        {
            return Clipboard.ContainsImage();
        }

        public static MemoryStream PictureFromClipboard()
        {
            // Unlike GetPictureFromDrop, an empty clipboard yields an empty stream, not null.
            var res = new MemoryStream();
            if (ClipboardContainsImage())
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(Clipboard.GetImage()));

                encoder.Save(res);
            }
            return res;
        }
    }
}
