/*
 * Supplies PDFsharp with Century Gothic font data taken from resources embedded in the app's
 * assembly. ResolveTypeface maps a family and style to a face name, and PDFsharp then hands that
 * name back to GetFont to fetch the font's bytes.
 */
using System;
using System.Reflection;
using System.IO;
using Xamarin.Forms;
using PdfSharp;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Linq;

namespace ValvoLix.Views
{
    public class FileFontResolver : IFontResolver
    {
        public string DefaultFontName => "Century Gothic";

        public byte[] GetFont(string faceName)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            MemoryStream memStream = new MemoryStream();

            foreach (var res in assembly.GetManifestResourceNames())
            {
                // Matching is by substring, so the face name "Fonts.GOTHIC.TTF" finds a resource
                // whose full name carries a namespace prefix. The bytes of each match are appended
                // in turn, and with no match an empty array is returned.
                if (res.Contains(faceName))
                {
                    using (var stream = assembly.GetManifestResourceStream(res))
                        stream.CopyTo(memStream);
                }
            }
            return memStream.ToArray();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            if (familyName.Equals("Century Gothic", StringComparison.CurrentCultureIgnoreCase))
            {

                if (isBold && isItalic)
                { 
                    return new FontResolverInfo("Fonts.GOTHICBI.TTF");
                }
                else if (isBold)
                {
                    return new FontResolverInfo("Fonts.GOTHICB.TTF");
                }
                else if (isItalic)
                {
                    return new FontResolverInfo("Fonts.GOTHICI.TTF");
                }
                else//regular
                {
                    return new FontResolverInfo("Fonts.GOTHIC.TTF");
                }
            }

            // Any family other than Century Gothic gets null.
            return null;
        }
    }
}
