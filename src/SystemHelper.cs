using System;
using System.Diagnostics;
using System.IO;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace ValvoLix
{
    /// <summary>
    /// The app's own ISystemHelper for the desktop host: temp folder, a system font file, a Code 128
    /// barcode as a 32-bit BMP and opening a PDF: its path is printed and handed to xdg-open when present.
    /// </summary>
    public class SystemHelper : ISystemHelper
    {
        public string GetTemporaryDirectory()
        {
            return Path.GetTempPath();
        }

        public string GetDefaultSystemFont()
        {
            return "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        }

        public Stream GanerateBarcodetoImageStream(string Data)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = 400, Height = 120, Margin = 10, PureBarcode = true }
            };
            PixelData pixelData = writer.Write(Data);
            // BMP, 32 bits BGRA as ZXing gives them, rows top-down (negative height).
            var stream = new MemoryStream();
            var bw = new BinaryWriter(stream);
            bw.Write((byte)'B'); bw.Write((byte)'M');
            bw.Write(54 + pixelData.Pixels.Length); bw.Write(0); bw.Write(54);
            bw.Write(40); bw.Write(pixelData.Width); bw.Write(-pixelData.Height);
            bw.Write((short)1); bw.Write((short)32); bw.Write(0); bw.Write(pixelData.Pixels.Length);
            bw.Write(2835); bw.Write(2835); bw.Write(0); bw.Write(0);
            bw.Write(pixelData.Pixels);
            bw.Flush();
            stream.Position = 0;
            return stream;
        }

        public void OpenPdf(string FilePath)
        {
            Console.WriteLine("PDF: " + FilePath);
            string viewer = Array.Find((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator), d => File.Exists(Path.Combine(d, "xdg-open")));
            if (viewer != null)
                Process.Start(Path.Combine(viewer, "xdg-open"), "\"" + FilePath + "\"");
        }
    }
}
