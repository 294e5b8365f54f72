/*
 * Resizes images onto a canvas of a given size, keeping the source aspect ratio and filling the
 * uncovered area with a background colour, and encodes images to byte arrays. The screen variant
 * reads the primary screen bounds and hands them to ResampleImageToFitToNewSize, which uses
 * FitTargetInSource to work out the scaled size before drawing it centered.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FenreTix.Classes.Drawing
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class MITEBEX_HelperDrawing
    {
        public static System.Drawing.Image ResampleImageToFitToScreenSize(System.Drawing.Image sourceImg, System.Drawing.Color backColor)
        {
            if (sourceImg == null)
                return null;

            Size screenSize = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            return ResampleImageToFitToNewSize(sourceImg, backColor, screenSize);
        }

        public static Bitmap ResampleImageToFitToNewSize(System.Drawing.Image sourceImg, Color backColor, Size newSize)
        {
            if (sourceImg == null)
                return null;

            //if source size is equal to the new size, nothing must be done
            if ((newSize.Width == 0 || newSize.Height == 0) || (newSize.Width == sourceImg.Width && newSize.Height == sourceImg.Height))
                return sourceImg.Clone() as Bitmap;

            // A zero width or height has already returned a clone, so FitTargetInSource never
            // receives a zero target from here.
            Size realSourceSize = FitTargetInSource(sourceImg.Size, newSize);

            Bitmap destImg = new Bitmap(newSize.Width, newSize.Height);
            Graphics gr_dest = Graphics.FromImage(destImg);

            using (SolidBrush brush = new SolidBrush(backColor))
            {
                gr_dest.FillRectangle(brush, 0, 0, destImg.Width, destImg.Height);
            }

            gr_dest.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // The offsets center the scaled image: a 1440x1080 result on a 1920x1080 canvas is
            // drawn at (240, 0).
            gr_dest.DrawImage(sourceImg,
                              Math.Abs(newSize.Width - realSourceSize.Width) / 2,
                              Math.Abs(newSize.Height - realSourceSize.Height) / 2,
                              realSourceSize.Width,
                              realSourceSize.Height);
            gr_dest.Dispose();

            return destImg;
        }

        public static Size FitTargetInSource(Size source, Size target)
        {
            Size size = new Size();

            float asr = (float)source.Height / (float)target.Height;
            float asf = (float)source.Width / (float)target.Width;

            // The axis with the larger source-to-target ratio limits the fit. For source 800x600
            // and target 1920x1080, asr 0.556 exceeds asf 0.417, so height becomes 1080 and width
            // (1080/600)*800 = 1440.
            if (asr <= asf)
            {
                size.Width = target.Width;
                size.Height = (int)(((float)target.Width / (float)source.Width) * source.Height);
            }
            else
            {
                size.Width = (int)(((float)target.Height / (float)source.Height) * source.Width);
                size.Height = target.Height;
            }

            return size;
        }

        public static byte[] ToBytes(System.Drawing.Image img, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The stream holds the encoded bytes in the given format, and ToArray copies them
                // out before the stream is disposed.
                img.Save(ms, imageFormat);
                return ms.ToArray();
            }
        }
    }
}
