/*
 * Exposes image creation, loading, drawing and pixel access to Lua scripts, keeping each image as
 * a GraphicsElement in the inherited Handles collection and addressing it by its integer handle.
 * Load and save calls build a path from the script's path parts through the platform folder or,
 * when none are given, from a file dialog whose filter is built from the installed image encoders.
 * Drawing calls look up an element and draw through its Graphics, which stays bound to that
 * element's Bitmap. ImageReadBytes and ImageWriteBytes lock the bitmap in a pixel format the
 * caller picks and copy packed pixel rows between it and a Lua table, skipping row padding. Only
 * ImageSave checks that its path lies inside the user data folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Utils;
using DalbeDex.Luas;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Utils;

namespace DalbeDex.Modules
{
    [PlatformModule(21)]
    
    public class GraphicsModule : PlatformModule
    {
        public GraphicsModule(Platform platform)
            :base(platform)
        {
        }

        public GraphicsModule() : this(null)
        {
        }

        /// <summary>
        /// Scripts pass these values as the pixelFormat argument of ImageReadBytes and
        /// ImageWriteBytes, which cast them back to System.Drawing.Imaging.PixelFormat.
        /// </summary>
        [PlatformConst(140)]
        public static readonly int PIXEL_FORMAT_16_RGB_555 = 135173; //Format16bppRgb555
        [PlatformConst(147)]
        public static readonly int PIXEL_FORMAT_16_RGB_565 = 135174; //Format16bppRgb565
        [PlatformConst(154)]
        public static readonly int PIXEL_FORMAT_24_RGB = 137224; //Format24bppRgb
        [PlatformConst(161)]
        public static readonly int PIXEL_FORMAT_32_RGB = 139273; //Format32bppRgb
        [PlatformConst(168)]
        public static readonly int PIXEL_FORMAT_16_ARGB_1555 = 397319; //Format16bppArgb1555
        [PlatformConst(175)]
        public static readonly int PIXEL_FORMAT_32_ARGB = 2498570; //Format32bppArgb
        
        /// <summary>
        /// Owns one Bitmap and a Graphics that draws onto it; Dispose releases the Graphics before
        /// the Bitmap it was created from.
        /// </summary>
        private class GraphicsElement : LuaElement
        {
            private Bitmap _bitmap;
            private Graphics _graphics;

            public GraphicsElement(Bitmap bitmap)
            {
                // Graphics.FromImage throws for indexed formats, so an indexed image is redrawn
                // into a new 32bpp ARGB bitmap, and the element owns that copy instead of the
                // original, which is disposed here.
                if ((bitmap.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0)
                {
                    var converted = new Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    using (var g = Graphics.FromImage(converted))
                        g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                    bitmap.Dispose();
                    bitmap = converted;
                }
                _bitmap = bitmap;
                _graphics = Graphics.FromImage(bitmap);
            }
            /// <summary>
            /// GDI+ keeps the source file locked for as long as a bitmap opened by file name lives,
            /// so the file stays locked until the element is disposed.
            /// </summary>
            public GraphicsElement(string fileName) : this(new Bitmap(fileName))
            {
            }
            public GraphicsElement(int widht, int height) : this(new Bitmap(widht, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
            }
            public override void Dispose()
            {
                if (_graphics != null)
                {
                    _graphics.Dispose();
                    _graphics = null;
                }
                if (_bitmap != null)
                {
                    _bitmap.Dispose();
                    _bitmap = null;
                }
            }

            public Bitmap Bitmap
            {
                get { return _bitmap; }
            }
            public Graphics Graphics
            {
                get { return _graphics; }
            }
        }
        
        /// <summary>
        /// Returns the chosen file name, or null when the dialog is cancelled or closed; ShowDialog
        /// returns a nullable bool, so comparing with true covers both false and null.
        /// </summary>
        private static string OpenImageDialog<T>()
            where T : FileDialog, new()
        {
            var dlg = new T();

            string filter = "";
            string codecs = "";
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                // Assumes every codec name starts with an eight-character prefix, e.g. "Built-in
                // BMP Codec" becomes "BMP Files", giving the entry "BMP Files
                // (*.bmp;*.dib;*.rle)|*.bmp;*.dib;*.rle".
                string codecName = codec.CodecName.Substring(8).Replace("Codec", "Files").Trim();
                if (codecs != "")
                    codecs += "|";
                codecs += codecName + " (" + codec.FilenameExtension.ToLower() + ")|" + codec.FilenameExtension.ToLower();
                if (filter != "")
                    filter += ";";
                filter += codec.FilenameExtension.ToLower();
            }
            codecs += "|All Files|*.*";
            // The combined "Images" entry comes first, so the dialog opens showing every supported
            // extension at once.
            dlg.Filter = "Images|" + filter + "|" + codecs;
            if (dlg.ShowDialog() != true)
                return null;

            return dlg.FileName;
        }

        /// <summary>
        /// Uses the WPF color converter, so named colors and "#RRGGBB" or "#AARRGGBB" strings are
        /// accepted, with alpha kept; a string the converter can't parse raises its exception.
        /// </summary>
        private static Color ParseColor(string color)
        {
            var mediaColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
            return Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
        }

        /// <summary>
        /// The new bitmap is 32bpp ARGB and starts fully transparent.
        /// </summary>
        [PlatformFunction(201)]
        public int ImageCreate(int windh, int height)
        {
            var element = new GraphicsElement(windh, height);
            Handles.Add(element);
            return element.Handle;
        }
        [PlatformFunction(214)]
        public int? ImageLoad(params object[] paths)
        {
            // Every path part must be a string, since Cast<string> throws on any other type.
            var filePath = paths.IsNullOrEmpty()
                ? OpenImageDialog<OpenFileDialog>()
                : Platform.Context.Folder.GetPath(paths.Cast<string>().ToArray());
            if (filePath.IsNullOrEmpty())
                return null;

            var element = new GraphicsElement(filePath);
            Handles.Add(element);
            return element.Handle;
        }
        /// <summary>
        /// Splits an animated image into one new element per time frame and returns a 1-based table
        /// of their handles, e.g. a three-frame GIF gives {[1]=h1, [2]=h2, [3]=h3}; a cancelled
        /// dialog returns null.
        /// </summary>
        [PlatformFunction(234)]
        public LuaTableWrapper ImageLoadFrames(params object[] paths)
        {
            var filePath = paths.IsNullOrEmpty()
                ? OpenImageDialog<OpenFileDialog>()
                : Platform.Context.Folder.GetPath(paths.Cast<string>().ToArray());
            if (filePath.IsNullOrEmpty())
                return null;

            LuaTableWrapper table = new LuaTableWrapper();
            if (table != null)
            {
                var bitmap = new Bitmap(filePath);
                var count = bitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Time);
                for (int i = 0; i < count; i++)
                {
                    var element = new GraphicsElement(bitmap.Width, bitmap.Height);

                    // Selecting the frame changes what the next DrawImage reads from the shared
                    // source bitmap, so it must come before the draw.
                    bitmap.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Time, i);
                    element.Graphics.DrawImage(bitmap, 0, 0);
                    Handles.Add(element);
                    table[i + 1] = element.Handle;
                }
            }
            return table;
        }
        [PlatformFunction(265)]
        public void ImageDestroy(int handle)
        {
            Handles.Remove<GraphicsElement>(handle);
        }
        [PlatformFunction(276)]
        public bool ImageSave(int handle, params object[] paths)
        {
            var filePath = paths.IsNullOrEmpty()
                ? OpenImageDialog<SaveFileDialog>()
                : Platform.Context.Folder.GetPath(paths.Cast<string>().ToArray());

            if (filePath.IsNullOrEmpty())
                return false;

            // The handle is looked up before the folder check, so only a path outside the user
            // data folder raises the exception below; false is returned only when no path was
            // chosen.
            var element = Handles.Get<GraphicsElement>(handle);

            if (ValidateAccess(filePath) == false)
                throw new Exception("Wrong file name '" + filePath + "'. Use USER_DATA folder to save images.");

            element.Bitmap.Save(filePath);
            return true;
        }
        [PlatformFunction(304)]
        public LuaTableWrapper ImageGetSettings(int handle)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            LuaTableWrapper table = new LuaTableWrapper();
            if (table != null)
            {
                // Values are in pixels.
                table["width"] =  element.Bitmap.Width;
                table["height"] =  element.Bitmap.Height;
            }

            return table;
        }


        [PlatformFunction(326)]
        public void DrawLine(int handle, string color, int x1, int y1, int x2, int y2)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            var pen = new Pen(ParseColor(color));
            element.Graphics.DrawLine(pen, x1, y1, x2, y2);
        }
        [PlatformFunction(341)]
        public void DrawPixel(int handle, string color, int x, int y)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            var brush = new SolidBrush(ParseColor(color));
            // Graphics has no single-pixel call, so a 1x1 filled rectangle stands in for it.
            element.Graphics.FillRectangle(brush, x, y, 1, 1);
        }
        [PlatformFunction(358)]
        public void DrawRect(int handle, string color, int x, int y, int width, int height)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            var pen = new Pen(ParseColor(color));
            var brush = new SolidBrush(pen.Color);

            var rect = new Rectangle(x, y, width, height);

            // GDI+ draws an outline one pixel wider and taller than it fills, so with x = 0 and
            // width = 10 the fill covers columns 0 to 9 and the outline also covers column 10.
            element.Graphics.DrawRectangle(pen, rect);
            element.Graphics.FillRectangle(brush, rect);
        }
        [PlatformFunction(378)]
        public void DrawElipse(int handle, string color, int x, int y, int width, int height)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            var pen = new Pen(ParseColor(color));
            var brush = new SolidBrush(pen.Color);


            var rect = new Rectangle(x, y, width, height);

            // As with DrawRect, the outline reaches one pixel past the filled area on the right
            // and bottom.
            element.Graphics.DrawEllipse(pen, rect);
            element.Graphics.FillEllipse(brush, rect);
        }
        [PlatformFunction(402)]
        public void DrawImage(int handle, int source, int hx, int hy, int hwidth, int hheight, int sx, int sy, int swidth, int sheight)
        {
            var element = Handles.Get<GraphicsElement>(handle);
            var imgElement = Handles.Get<GraphicsElement>(source);

            // The source rectangle is scaled to fit the destination rectangle, so a 16x16 source
            // area drawn into a 32x32 target is doubled in size.
            element.Graphics.DrawImage(imgElement.Bitmap,
                new Rectangle(hx, hy, hwidth, hheight),
                new Rectangle(sx, sy, swidth, sheight),
                GraphicsUnit.Pixel);
        }
        [PlatformFunction(416)]
        public LuaTableWrapper ImageReadBytes(int handle, int pixelFormat)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            System.Drawing.Imaging.BitmapData bitmapData = null;
            try
            {
                Rectangle rec = new Rectangle(0, 0, element.Bitmap.Width, element.Bitmap.Height);
                // LockBits converts the pixels to the requested format, so scripts can read in a
                // format other than the bitmap's own.
                bitmapData = element.Bitmap.LockBits(rec,
                                                     System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                                     (System.Drawing.Imaging.PixelFormat) pixelFormat);
                var size = bitmapData.Stride * element.Bitmap.Height;

                Byte[] buffer = new Byte[size];
                System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, buffer, 0, size);

                var table = new LuaTableWrapper();
                if (table != null)
                {
                    var bytesPerPixel = Image.GetPixelFormatSize((System.Drawing.Imaging.PixelFormat) pixelFormat) / 8;
                    // Each locked row is padded to the stride; span is the count of padding bytes
                    // at the end of a row.
                    var span = bitmapData.Stride - (element.Bitmap.Width*bytesPerPixel);

                    var pixelShift = 0;
                    for (var i = 0; i < buffer.Length; i++)
                    {
                        var p = i % bitmapData.Stride;
                        // Keeps only the pixel bytes of each row. For example, a 3-pixel-wide
                        // 24bpp image has a 9-byte row, stride 12 and span 3, so p from 0 to 8 is
                        // kept and 9 to 11 is skipped, and the table holds 9 bytes per row from
                        // index 1.
                        if ((bitmapData.Stride - p) > span)
                        {
                            table[++pixelShift] = buffer[i];
                        }
                    }
                }
                return table;
            }
            finally
            {
                if (bitmapData != null)
                    element.Bitmap.UnlockBits(bitmapData);
            }
        }
        /// <summary>
        /// Expects rows packed without padding, as ImageReadBytes returns them. With the format
        /// converted on lock, UnlockBits writes the converted pixels back into the bitmap.
        /// </summary>
        [PlatformFunction(450)]
        public void ImageWriteBytes(int handle, int pixelFormat, LuaTableWrapper buffer)
        {
            var element = Handles.Get<GraphicsElement>(handle);

            var b = buffer.ToByteArray();

            System.Drawing.Imaging.BitmapData bitmapData = null;
            try
            {
                var rec = new Rectangle(0, 0, element.Bitmap.Width, element.Bitmap.Height);
                bitmapData = element.Bitmap.LockBits(rec, System.Drawing.Imaging.ImageLockMode.ReadWrite,
                    (System.Drawing.Imaging.PixelFormat) pixelFormat);

                var bytesPerPixel = Image.GetPixelFormatSize((System.Drawing.Imaging.PixelFormat) pixelFormat) / 8;
                var imageBufferLength = bitmapData.Stride;
                var imageHeight = element.Bitmap.Height;

                var rowLength = element.Bitmap.Width * bytesPerPixel;

                // A short buffer fills only the leading rows. For example, with 9-byte rows and 20
                // bytes, rows 0 and 1 get 9 bytes, row 2 gets 2, and the rest of the image is left
                // as it was; bytes beyond width times height are ignored.
                for (var y = 0; y < imageHeight && y * rowLength < b.Length; y++)
                {
                    var count = Math.Min(rowLength, b.Length - y * rowLength);
                    // The source offset steps by the packed row length and the destination by the
                    // stride, so padding bytes in the bitmap are never written.
                    Marshal.Copy(b, y * rowLength, IntPtr.Add(bitmapData.Scan0, y * imageBufferLength), count);
                }
            }
            finally
            {
                if (bitmapData != null)
                    element.Bitmap.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// Carries no PlatformFunction attribute, unlike the calls above, and hands the element's
        /// bitmap to ImageContext to get a WPF image source.
        /// </summary>
        public System.Windows.Media.ImageSource CreateSource(int handle)
        {
            var element = Handles.Get<GraphicsElement>(handle);
            return ImageContext.CreateImageSource(element.Bitmap);
        }

        private bool ValidateAccess(string path)
        {
            // GetFullPath resolves ".." segments, so a path that climbs out of the folder no
            // longer starts with the root and is refused.
            var fullPath = System.IO.Path.GetFullPath(path);
            // The trailing separator keeps a sibling folder that shares the name's prefix, such as
            // "UserData2" next to "UserData", from matching; the comparison ignores case.
            var root = System.IO.Path.GetFullPath(Platform.Context.Folder.UserData.GetPath()) + System.IO.Path.DirectorySeparatorChar;
            if (!fullPath.ToLower().StartsWith(root.ToLower()))
                return false;
            return true;
        }
    }
}
