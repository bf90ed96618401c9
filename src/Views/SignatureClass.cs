/*
 * Pairs a consignment number with a signature kept as a string, and supplies a Json.NET converter
 * that writes a MemoryStream as a byte array, which Json.NET encodes as base64 text, and reads it
 * back into a new stream.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using SignaturePad.Forms;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Acr.UserDialogs;

namespace ValvoLix.Views
{
    public class SignatureClass
	{
        public string consignment_number { get; set; }
        public string SignatureStream { get; set; }

        public SignatureClass()
		{
		}
	}

    public class MemoryStreamJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom also accepts types derived from MemoryStream, yet ReadJson returns
            // a plain MemoryStream.
            return typeof(MemoryStream).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {

            byte[] byteArray = serializer.Deserialize<byte[]>(reader);
            // A JSON null yields an empty stream instead of null.
            if (byteArray == null)
            {
                return new MemoryStream();
            }
            else
            {
                return new MemoryStream(byteArray);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // ToArray copies every byte whatever the stream's current Position.
            byte[] byteArray = ((MemoryStream)value).ToArray();
            serializer.Serialize(writer, byteArray);
        }
    }
}
