/*
 * Declares system services covering temporary storage, fonts, barcode images as streams, and
 * opening PDF files.
 */
namespace ValvoLix
{
    public interface ISystemHelper
    {
        string GetTemporaryDirectory();
        string GetDefaultSystemFont();
        System.IO.Stream GanerateBarcodetoImageStream(string Data);
        void OpenPdf(string FilePath);
    }
}
