// Stands in for Android's Android.Graphics: decoding, turning and encoding images, on SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public class Matrix
    {
        internal float Degrees { get; private set; }

        public bool PostRotate(float degrees)
        {
            Degrees += degrees;
            return true;
        }
    }

    public class Bitmap : IDisposable
    {
        public enum CompressFormat
        {
            Png,
        }

        internal SKBitmap Pixels { get; private set; }

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;

        /// <summary>
        /// The part of the source from x, y of that size, turned by the matrix.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // The region is not checked against the source's size, nor for a width or height of
            // zero or less, which Android's createBitmap rejects with an IllegalArgumentException.
            var turn = SKMatrix.CreateRotationDegrees(m.Degrees);
            var bounds = turn.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.SetMatrix(canvas.TotalMatrix.PreConcat(turn));
                canvas.DrawBitmap(source.Pixels, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), new SKPaint { FilterQuality = filter ? SKFilterQuality.Medium : SKFilterQuality.None });
            }
            return new Bitmap(result);
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            return Task.FromResult(Pixels.Encode(stream, SKEncodedImageFormat.Png, quality));
        }

        public void Recycle()
        {
            Pixels.Dispose();
        }

        public void Dispose()
        {
            Pixels.Dispose();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Null when the file is no image.
        /// </summary>
        public static Bitmap DecodeFile(string pathName)
        {
            var pixels = SKBitmap.Decode(pathName);
            return pixels == null ? null : new Bitmap(pixels);
        }
    }
}
