// Stand-in for the phone's image resizer (004's IImageResizer; no head in the tree has one), on SkiaSharp:
// an image larger than the box is scaled down to fit it, keeping its proportions, and encoded as JPEG.
using System;
using SkiaSharp;
using StaffApp.Core.DeviceSpecific;

namespace Headless
{
    public class ImageResizer : IImageResizer
    {
        public byte[] ResizeImage(byte[] imageData, int width, int height)
        {
            using (var image = SKBitmap.Decode(imageData) ?? throw new ArgumentException("Not an image", nameof(imageData)))
            {
                var scale = Math.Min(1, Math.Min((double)width / image.Width, (double)height / image.Height));
                var info = new SKImageInfo(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                using (var resized = image.Resize(info, new SKSamplingOptions(SKFilterMode.Linear)))
                using (var data = resized.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    return data.ToArray();
                }
            }
        }
    }
}
