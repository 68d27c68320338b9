/*
 * Renders a WPF element into PNG bytes at a chosen scale, and can return those bytes as a Base64
 * string.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;

namespace WelvaTo.Utilities
{
    public static class ScreenCaptureHelper
    {
        /// <summary>
        /// The layout canvas (a UIElement), set by its view; held as object so that asking
        /// whether it is set names no WPF type.
        /// </summary>
        public static object CurrentElement;

        public static byte[] GetPngImage(this UIElement source, double scale)
        {
            var actualHeight = source.RenderSize.Height;
            var actualWidth = source.RenderSize.Width;

            // Output pixel size is the render size times scale, truncated by the int casts: a
            // 300.7 by 200 element at scale 2 gives a 601 by 400 bitmap at 96 DPI.
            double renderHeight = actualHeight * scale;
            double renderWidth = actualWidth * scale;
            var bitmap = new RenderTargetBitmap(
                  (int)renderWidth, (int)renderHeight,
                          96, 96,
                          PixelFormats.Pbgra32);

            var visualBrush = new VisualBrush(source);
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            using (drawingContext)
            {
                // The brush paints the element into a rectangle of its unscaled size, and the
                // pushed ScaleTransform enlarges that drawing to fill the scaled bitmap.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(visualBrush, null,
                    new Rect(new System.Windows.Point(0, 0),
                        new System.Windows.Point(actualWidth, actualHeight)));
            }
            bitmap.Render(drawingVisual);

            var stream = new MemoryStream();
            var encoder = new PngBitmapEncoder {Frames = {BitmapFrame.Create(bitmap)}};
            encoder.Save(stream);

            // ToArray copies the encoded bytes out of the stream.
            return stream.ToArray();
        }

        public static string GetImageString(this UIElement source, double scale)
        {
            var bImage = source.GetPngImage(scale);

            return Convert.ToBase64String(bImage);
        }
    }
}
