// Stand-in for Android.Graphics and Android.Graphics.Drawables of Xamarin.Android: Color, Typeface, Bitmap (size-only), drawables.
using System;
using System.Globalization;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(255, r, g, b) { }
        public Color(int a, int r, int g, int b) { _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff); }
        public Color(byte r, byte g, byte b, byte a) : this((int)a, r, g, b) { }

        public byte A => (byte)((_argb >> 24) & 0xff);
        public byte R => (byte)((_argb >> 16) & 0xff);
        public byte G => (byte)((_argb >> 8) & 0xff);
        public byte B => (byte)(_argb & 0xff);

        public int ToArgb() => _argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha, red, green, blue);
        public static Color Rgb(int red, int green, int blue) => new Color(255, red, green, blue);

        /// <summary>#RRGGBB, #AARRGGBB (and #RGB/#ARGB, as resource values use them) or a color name.</summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString)) throw new ArgumentException("Unknown color");
            var s = colorString.Trim();
            if (s[0] == '#')
            {
                var hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                {
                    var expanded = "";
                    foreach (var ch in hex) expanded += new string(ch, 2);
                    hex = expanded;
                }
                if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value)) throw new ArgumentException("Unknown color");
                if (hex.Length == 6) return new Color(unchecked((int)(0xff000000 | value)));
                if (hex.Length == 8) return new Color(unchecked((int)value));
                throw new ArgumentException("Unknown color");
            }
            // Names map to this struct's constants, so "green" gives #FF008000 and "gray"
            // #FF808080, where Android's parseColor gives #FF00FF00 and #FF888888; Android also
            // knows names such as cyan and magenta, which throw here.
            switch (s.ToLowerInvariant())
            {
                case "black": return Black;
                case "white": return White;
                case "red": return Red;
                case "green": return Green;
                case "blue": return Blue;
                case "gray": case "grey": return Gray;
                case "yellow": return Yellow;
                case "transparent": return Transparent;
                default: throw new ArgumentException("Unknown color");
            }
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color DarkGray => new Color(unchecked((int)0xFFA9A9A9));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Orange => new Color(unchecked((int)0xFFFFA500));
        public static Color Transparent => new Color(0);

        public static explicit operator int(Color color) => color._argb;

        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => _argb;
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;

        public override string ToString() => "#" + ((uint)_argb).ToString("X8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string name, TypefaceStyle style) { Name = name; Style = style; }

        /// <summary>Font file or family name; a missing asset still gives a (blank placeholder) typeface.</summary>
        public string Name { get; }
        public TypefaceStyle Style { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);

        /// <summary>
        /// The asset is never opened; Android throws a RuntimeException when the font asset is not
        /// found.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Name, style);

        public override string ToString() => Name;
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public struct AndroidBitmapInfo
    {
        public uint Width;
        public uint Height;
        public uint Stride;
    }

    /// <summary>A bitmap that knows its size and its encoded bytes; there is no pixel processing.</summary>
    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1,
            Webp = 2,
        }

        internal Bitmap(int width, int height, byte[] encoded, string name = null)
        {
            Width = width;
            Height = height;
            Encoded = encoded;
            Name = name;
        }

        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled { get; private set; }
        internal byte[] Encoded { get; }
        internal string Name { get; }

        public AndroidBitmapInfo GetBitmapInfo() => new AndroidBitmapInfo { Width = (uint)Width, Height = (uint)Height, Stride = (uint)Width * 4 };

        /// <summary>
        /// Only the new size is recorded and the bytes stay the source's, so compressing the result
        /// writes the unscaled image, where Android resamples the pixels.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src?.Encoded, src?.Name);

        /// <summary>Writes the source image's bytes (the stand-in cannot re-encode pixels).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored, so a PNG compressed as Jpeg still writes PNG bytes,
            // and a bitmap without bytes, such as one from DecodeResource, gives false where
            // Android would encode it.
            if (Encoded == null) return false;
            stream.Write(Encoded, 0, Encoded.Length);
            return true;
        }

        public void Recycle() => IsRecycled = true;
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public bool InPurgeable { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>
        /// Always 96 by 96 with no bytes; Android decodes the resource at its real size, scaled for
        /// density.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap(96, 96, null, Android.Emulation.ResourceTable.GetName(id));

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        /// <summary>Reads the size of a PNG or JPEG file; null for files it cannot read, as Android.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName)) return null;
            var bytes = File.ReadAllBytes(pathName);
            if (!TryReadSize(bytes, out var width, out var height)) return null;
            if (opts != null) { opts.OutWidth = width; opts.OutHeight = height; }
            // InSampleSize is ignored; Android divides the decoded width and height by it.
            return opts != null && opts.InJustDecodeBounds ? null : new Bitmap(width, height, bytes, Path.GetFileName(pathName));
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                var bytes = ms.ToArray();
                // Only PNG and JPEG are recognized, so a GIF, WebP or BMP stream gives null here
                // although Android decodes them.
                return TryReadSize(bytes, out var w, out var h) ? new Bitmap(w, h, bytes) : null;
            }
        }

        private static bool TryReadSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    var marker = b[i + 1];
                    var length = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;
        public virtual void SetAlpha(int alpha) => Alpha = alpha;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        public override string ToString() => Color.ToString();
    }

    /// <summary>A drawable resource known by its name (art is not rendered).</summary>
    public class NamedDrawable : Drawable
    {
        public NamedDrawable(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => "@drawable/" + Name;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }
}
