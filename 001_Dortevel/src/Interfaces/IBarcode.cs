/*
 * Turns a code string into an image of its barcode, returned as a string.
 */
namespace Dortevel.Interfaces
{
    public interface IBarcode
    {
        string GetBarcodeImage(string code);
    }
}
