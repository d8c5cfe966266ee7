/*
 * Converts between images and byte arrays, using JPEG by default. Bad input or a failed encode is
 * traced and yields null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DRAREREX.Misc {
  public static class ImageHelper {
    public static Image GetImage(byte[] bytes) {
      if(bytes != null) {
        try {
          // The stream is left open because a GDI+ image built from a stream needs that stream for
          // as long as the image lives.
          return Image.FromStream(new MemoryStream(bytes));
        }
        catch (Exception e) {
          ExceptionHelper.Trace(e);
        }
      }
      return null;
    }

    public static byte[] GetBytes(Image image) {
      return GetBytes(image, ImageFormat.Jpeg);
    }

    public static byte[] GetBytes(Image image, ImageFormat format) {
      if (image != null) {
        try {
          using (var stream = new MemoryStream()) {
            image.Save(stream, format);
            return stream.ToArray();
          }
        }
        catch (Exception e) {
          ExceptionHelper.Trace(e);
        }
      }
      return null;
    }
  }
}
