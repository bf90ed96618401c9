// Stand-in for SignaturePad.Forms.SignaturePadView: keeps strokes as point lists and renders them to a PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    /// <summary>
    /// Headless signature pad. There is no touch here: draw with <see cref="AddStroke"/>,
    /// read with GetImageStreamAsync (null while blank), wipe with Clear.
    /// </summary>
    public class SignaturePadView : ContentView
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        /// <summary>
        /// These four colors are only stored in this stub, which draws no caption, clear label,
        /// prompt or signature line. The library's pad shows those parts in these colors.
        /// </summary>
        public static readonly BindableProperty CaptionTextColorProperty = BindableProperty.Create(nameof(CaptionTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty ClearTextColorProperty = BindableProperty.Create(nameof(ClearTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty PromptTextColorProperty = BindableProperty.Create(nameof(PromptTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty SignatureLineColorProperty = BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Default);

        readonly List<List<Point>> strokes = new List<List<Point>>();

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public Color CaptionTextColor { get => (Color)GetValue(CaptionTextColorProperty); set => SetValue(CaptionTextColorProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public Color PromptTextColor { get => (Color)GetValue(PromptTextColorProperty); set => SetValue(PromptTextColorProperty, value); }
        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }

        public bool IsBlank => !strokes.Any(s => s.Count > 0);
        /// <summary>All drawn points, stroke after stroke.</summary>
        public IEnumerable<Point> Points => strokes.SelectMany(s => s);

        /// <summary>Test hook: draws one stroke through the given points (pad coordinates, 0,0 top left).</summary>
        public void AddStroke(params Point[] points) => strokes.Add(points.ToList());

        public void Clear() => strokes.Clear();

        /// <summary>
        /// PNG of the signature (the stroke color on the view's background color, or transparent),
        /// or null when nothing is drawn. With cropToStrokes the image is just big enough for the strokes;
        /// otherwise it is the view's size (Width/Height, else WidthRequest/HeightRequest, else the strokes' extent).
        /// Jpeg is not supported here and also yields PNG bytes.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool cropToStrokes = false)
        {
            if (IsBlank) return Task.FromResult<Stream>(null);
            var pts = Points.ToList();
            int pad = (int)Math.Ceiling(StrokeWidth) + 1;
            double minX = pts.Min(p => p.X), minY = pts.Min(p => p.Y), maxX = pts.Max(p => p.X), maxY = pts.Max(p => p.Y);
            double ox = 0, oy = 0, w, h;
            if (cropToStrokes) { ox = minX - pad; oy = minY - pad; w = maxX - minX + 2 * pad; h = maxY - minY + 2 * pad; }
            else
            {
                w = Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : maxX + pad;
                h = Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : maxY + pad;
            }
            int iw = Math.Max(1, (int)Math.Ceiling(w)), ih = Math.Max(1, (int)Math.Ceiling(h));
            var bg = BackgroundColor == Color.Default ? Color.Transparent : BackgroundColor;
            var fg = StrokeColor == Color.Default ? Color.Black : StrokeColor;
            var img = new byte[iw * ih * 4];
            for (int i = 0; i < iw * ih; i++) SetPixel(img, i, bg);
            double r = Math.Max(0.5, StrokeWidth / 2.0);
            foreach (var s in strokes.Where(s => s.Count > 0))
            {
                if (s.Count == 1) Dot(img, iw, ih, s[0].X - ox, s[0].Y - oy, r, fg);
                for (int k = 1; k < s.Count; k++)
                {
                    double x0 = s[k - 1].X - ox, y0 = s[k - 1].Y - oy, x1 = s[k].X - ox, y1 = s[k].Y - oy;
                    int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)) * 2));
                    for (int t = 0; t <= steps; t++) Dot(img, iw, ih, x0 + (x1 - x0) * t / steps, y0 + (y1 - y0) * t / steps, r, fg);
                }
            }
            return Task.FromResult<Stream>(new MemoryStream(Png.Encode(img, iw, ih)));
        }

        static void SetPixel(byte[] img, int i, Color c)
        {
            img[i * 4] = (byte)(c.R * 255); img[i * 4 + 1] = (byte)(c.G * 255); img[i * 4 + 2] = (byte)(c.B * 255); img[i * 4 + 3] = (byte)(c.A * 255);
        }

        static void Dot(byte[] img, int w, int h, double cx, double cy, double r, Color c)
        {
            for (int y = (int)Math.Floor(cy - r); y <= (int)Math.Ceiling(cy + r); y++)
                for (int x = (int)Math.Floor(cx - r); x <= (int)Math.Ceiling(cx + r); x++)
                    if (x >= 0 && y >= 0 && x < w && y < h && (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r + 0.25)
                        SetPixel(img, y * w + x, c);
        }
    }

    /// <summary>Minimal PNG writer: 8-bit RGBA, no filtering, zlib-compressed IDAT.</summary>
    public static class Png
    {
        public static byte[] Encode(byte[] rgba, int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(rgba, y * width * 4, width * 4); }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits per channel, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BE(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            BE(b, 8 + data.Length, Crc32(b, 4, 4 + data.Length));
            s.Write(b, 0, b.Length);
        }

        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static uint[] table;
        static uint Crc32(byte[] b, int o, int n)
        {
            if (table == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; t[i] = c; }
                table = t;
            }
            uint crc = 0xFFFFFFFF;
            for (int i = o; i < o + n; i++) crc = table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
