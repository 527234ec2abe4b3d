/*
 * Turns a Xamarin.Forms ImageSource into an Android Bitmap by choosing the platform loader that
 * matches the source's concrete type and awaiting its LoadImageAsync.
 */
using Android.Content;
using Android.Graphics;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dortevel.Droid.Services
{
    public class AndroidImageHelper
    {
        /// <summary>
        /// URI sources get ImageLoaderSourceHandler, file sources FileImageSourceHandler and stream
        /// sources StreamImagesourceHandler; any other type yields null.
        /// </summary>
        static IImageSourceHandler GetHandler(ImageSource source)
        {
            IImageSourceHandler returnValue = null;
            if (source is UriImageSource)
            {
                returnValue = new ImageLoaderSourceHandler();
            }
            else if (source is FileImageSource)
            {
                returnValue = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = new StreamImagesourceHandler();
            }
            return returnValue;
        }

        /// <summary>
        /// Returns whatever bitmap the chosen handler loads; the context is passed straight through
        /// to it.
        /// </summary>
        public static async Task<Bitmap> GetBitmapFromImageSourceAsync(ImageSource source, Context context)
        {
            var handler = GetHandler(source);

            Bitmap bitmap = null;

            bitmap = await handler.LoadImageAsync(source, context);
            return bitmap;
        }
    }
}
