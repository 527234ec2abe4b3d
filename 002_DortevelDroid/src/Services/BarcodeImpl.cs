/*
 * Renders a string as a 400 by 200 CODE_128 barcode with ZXing, saves it as a PNG in the personal
 * folder and returns that file path. Every call writes the same file name, so each image
 * overwrites the one before.
 */
using System;
using System.IO;
using Dortevel.Droid.Services;
using Dortevel.Interfaces;
using Openpay.Xamarin.Controls;
using Android.Graphics;
using Android.Graphics.Drawables;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

namespace Dortevel.Droid.Services
{
    public class BarcodeImpl : IBarcode
    {
        public BarcodeImpl()
        {
        }

        public string GetBarcodeImage(string code)
        {
            try
            {
                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string filename = System.IO.Path.Combine(filePath, "barcodeimage.png");
                var writer = new BarcodeWriter
                {
                    Format = BarcodeFormat.CODE_128,
                    Options = new EncodingOptions
                    {
                        Height = 200,
                        Width = 400
                    }
                };
                var bitmap = writer.Write(code);

                // FileMode.Create truncates any existing file. If encoding or writing throws, the
                // exception is caught and the method returns an empty string instead of a path.
                var stream = new FileStream(filename, FileMode.Create);
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                stream.Close();
                return filename;
            }
            catch (Exception ex)
            {
            }
            return "";
        }
    }
}
