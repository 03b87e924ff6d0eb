using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace SharedUtilities
{
    public static class ImageHelper
    {
        // The journal saves every image as JPEG, under whichever name the caller uses.
        public enum EncoderType
        {
            jpg,
            Jpeg = jpg,
            JPGEncoder = jpg,
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Writes nothing when there is no image (the clipboard held none).
        /// </summary>
        public static void SaveScreenImage(string fileName, BitmapSource image, EncoderType encoderType)
        {
            if (image == null)
                return;
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Saves the screen area of width x height device pixels from startPoint on.
        /// </summary>
        public static void CaptureSaveScreenImage(string fileName, System.Windows.Point startPoint, int width, int height, EncoderType encoderType)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen((int)startPoint.X, (int)startPoint.Y, 0, 0, bitmap.Size);
                }
                bitmap.Save(fileName, ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// Copies what the window shows on screen into bitmapImage, and into fileName too unless it
        /// is null.
        /// </summary>
        public static void CaptureWindow(IntPtr hWnd, string fileName, ImageFormat format, ref BitmapImage bitmapImage)
        {
            RECT rect;
            if (!GetWindowRect(hWnd, out rect) || rect.Right <= rect.Left || rect.Bottom <= rect.Top)
            {
                return;
            }
            using (Bitmap bitmap = new Bitmap(rect.Right - rect.Left, rect.Bottom - rect.Top))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(rect.Left, rect.Top, 0, 0, bitmap.Size);
                }
                if (fileName != null)
                {
                    bitmap.Save(fileName, format);
                }
                MemoryStream stream = new MemoryStream();
                bitmap.Save(stream, format);
                stream.Position = 0;
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
            }
        }

        /// <summary>
        /// Loads the image whole, so the file stays free to be written again; a decodeWidth above
        /// 0 decodes it at that width.
        /// </summary>
        public static BitmapImage CreateBitmapImage(string path, UriKind uriKind, int decodeWidth)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmapImage.UriSource = new Uri(path, uriKind);
            if (decodeWidth > 0)
            {
                bitmapImage.DecodePixelWidth = decodeWidth;
            }
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }
}
