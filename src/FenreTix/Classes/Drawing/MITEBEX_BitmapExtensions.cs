/*
 * Saves a Bitmap as JPEG or PNG to a file path or a stream, passing a Quality encoder parameter
 * with each save. Each Save method builds a one-entry EncoderParameters set, finds the matching
 * codec through GetEncoder, and disposes the parameters once the save returns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using FenreTix.Classes.Utils;

using System.Runtime.InteropServices;

namespace FenreTix.Classes.Drawing
{
  [ComVisible(true)]
  public static class MITEBEX_BitmapExtensions
  {
    /// <summary>
    /// Returns a new set that the caller owns and must dispose; the int quality widens to the long
    /// EncoderParameter overload.
    /// </summary>
    static EncoderParameters GetJPEGEncodeParameters(int quality)
    {
      EncoderParameters ep = new EncoderParameters(1);
      ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
      return ep;
    }


    /// <summary>
    /// This function will preset a JPeg 100 encoder parameter object
    /// </summary>
    /// <returns></returns>
    static EncoderParameters GetJPEG100EncodeParameters()
    {
      return GetJPEGEncodeParameters(100);
    }



    public static void SaveJPG100(Bitmap bmp, string filename)
    {
      using (EncoderParameters encoderParameters = GetJPEG100EncodeParameters())
      {
        bmp.Save(filename, GetEncoder(ImageFormat.Jpeg), encoderParameters);
      }
    }

    public static void SaveJPG100(Bitmap bmp, Stream stream)
    {
      using (EncoderParameters encoderParameters = GetJPEG100EncodeParameters())
      {
        bmp.Save(stream, GetEncoder(ImageFormat.Jpeg), encoderParameters);
      }
    }

    /// <summary>
    /// quality is passed through as given; for example, 75 asks the encoder for lower quality than
    /// the fixed 100 used by SaveJPG100.
    /// </summary>
    public static void SaveJPG(Bitmap bmp, Stream stream, int quality)
    {
      using (EncoderParameters encoderParameters = GetJPEGEncodeParameters(quality))
      {
        bmp.Save(stream, GetEncoder(ImageFormat.Jpeg), encoderParameters);
      }
    }

    public static void SavePNG(Bitmap bmp, string filename)
    {
      using (EncoderParameters encoderParameters = GetPNGEncodeParameters())
      {
        bmp.Save(filename, GetEncoder(ImageFormat.Png), encoderParameters);
      }
    }

    public static void SavePNG(Bitmap bmp, Stream stream)
    {
      using (EncoderParameters encoderParameters = GetPNGEncodeParameters())
      {
        bmp.Save(stream, GetEncoder(ImageFormat.Png), encoderParameters);
      }
    }



    /// <summary>
    /// This function will preset a PNG encoder parameter object
    /// </summary>
    /// <returns></returns>
    static EncoderParameters GetPNGEncodeParameters()
    {
      EncoderParameters ep = new EncoderParameters(1);
      // The value 100L selects the long overload, matching the JPEG path; the same Quality setting
      // is handed to the PNG encoder.
      ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
      return ep;
    }


    public static ImageCodecInfo GetEncoder(ImageFormat format)
    {
      // Scans the installed GDI+ encoders for one whose FormatID equals the format's Guid and
      // returns null when none matches.
      ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
      foreach (ImageCodecInfo codec in codecs)
      {
        if (codec.FormatID == format.Guid)
        {
          return codec;
        }
      }
      return null;
    }
  }
}
