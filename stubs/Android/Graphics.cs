// Stand-in for Android.Graphics: colours and drawables hold plain state; Bitmap hands decoding,
// scaling and JPEG encoding on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color White => new Color(255, 255, 255, 255);
        public static Color LightGray => new Color(211, 211, 211, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Rect : Java.Lang.Object
    {
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The asset manager is ignored and the font file is never read, whereas Android loads the
        /// typeface from the app's assets.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public class Bitmap : Java.Lang.Object
    {
        private SKBitmap bitmap;

        private Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// After Recycle the Skia bitmap is null, so Width and Height throw here, while Android
        /// still reports the size.
        /// </summary>
        public int Width => bitmap.Width;

        public int Height => bitmap.Height;

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }

        internal static Bitmap Decode(string path)
        {
            var decoded = SKBitmap.Decode(path);
            return decoded == null ? null : new Bitmap(decoded);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var scaled = src.bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest));
            return new Bitmap(scaled);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(format.Format, quality))
            {
                data.SaveTo(stream);
            }
            // Always true, whereas Android returns false when encoding fails.
            return true;
        }

        public void Recycle()
        {
            bitmap?.Dispose();
            bitmap = null;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes a picture file; null when the file is no picture, as on Android.</summary>
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? Bitmap.Decode(pathName) : null;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }

        public void SetColor(Color color) => Color = color;

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}
