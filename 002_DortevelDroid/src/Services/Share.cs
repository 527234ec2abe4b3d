/*
 * Shares a text message and an optional image through the Android share chooser. ShowUrl loads the
 * image from a URL and Show loads it from a file path. In both, the bitmap is re-encoded as PNG
 * into public external storage and attached to a send intent as a file URI. Both append fixed
 * store links to the message, start the chooser on the UI thread, return true without waiting for
 * it, and show a file-permissions alert when loading, saving or launching throws.
 */
using Android.Content;
using Android.Graphics;
using System;
using System.IO;
using Xamarin.Forms;
using System.Threading.Tasks;
using Dortevel.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.Share))]

namespace Dortevel.Droid.Services
{
    public class Share : IShare
    {
        /// <summary>
        /// Taken from MainActivity.Instance when the service is created and used as the context for
        /// image loading.
        /// </summary>
        private readonly Context _context;
        public Share()
        {
            _context = (MainActivity.Instance as Context);
        }

        public async Task<bool> ShowUrl(string title, string message, string url)
        {
            // Both store links are added on their own lines after the caller's message.
            message = message + Environment.NewLine + "https://play.google.com/store/apps/details?id=com.weldevan";
            message = message + Environment.NewLine + "https://itunes.apple.com/us/app/weldevan/idAPP_STORE_ID?ls=1&mt=8";
            Android.Net.Uri imageUri = null;
            String contentType = "image/png";
            String extension = "png";
            Bitmap.CompressFormat bitmapCompressType = Bitmap.CompressFormat.Png;
            string filepath = string.Empty;
            // With no URL the image step is skipped and only text is shared.
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // Any exception while loading or saving, e.g. a malformed URL or a refused
                    // storage write, is caught and answered with the permissions alert, after
                    // which sharing goes on without an image.
                    var imageSrc = ImageSource.FromUri(new Uri(url));
                    if (imageSrc != null)
                    {
                        var bitmap = await AndroidImageHelper.GetBitmapFromImageSourceAsync(imageSrc, _context);
                        if (bitmap != null)
                        {
                            // The name is filepath plus the png extension; filepath keeps its
                            // initial value in this method, so every call writes to the same file.
                            var path = Android.OS.Environment.GetExternalStoragePublicDirectory(filepath + "." + extension);
                            using (var fileStream = new FileStream(path.AbsolutePath, FileMode.Create))
                                bitmap.Compress(bitmapCompressType, 100, fileStream);
                            // imageUri is set only after the PNG has been written and the using
                            // block has closed the stream.
                            if (path != null && !string.IsNullOrEmpty(path.AbsolutePath))
                            {
                                imageUri = Android.Net.Uri.FromFile(path);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Permisos para acceso a archivos de la aplicación", "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos", "Ok");
                }
            }
            // The intent is built and started on the UI thread; the method does not wait for it,
            // and the true it returns does not reflect whether the chooser opened.
            MainActivity.Instance.RunOnUiThread(async () =>
            {
                try
                {
                    var sharingIntent = new Intent(Intent.ActionSend);
                    // The type stays image/png even when no image is attached.
                    sharingIntent.SetType(contentType);
                    sharingIntent.PutExtra(Intent.ExtraText, string.IsNullOrEmpty(message) ? "Weldevan ES BIEN - ESTAR" : message);
                    if (imageUri != null && !string.IsNullOrEmpty(imageUri.Path))
                    {
                        sharingIntent.PutExtra(Intent.ExtraStream, imageUri);
                    }

                    // A null title becomes empty; GrantReadUriPermission is added so the receiving
                    // app may read the attached file.
                    Intent chooserIntent = Intent.CreateChooser(sharingIntent, title ?? string.Empty);
                    chooserIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    MainActivity.Instance.StartActivity(chooserIntent);
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Permisos para acceso a archivos de la aplicación", "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos", "Ok");
                }
            });
            return true;
        }

        public async Task<bool> Show(string title, string message, string filepath)
        {
            message = message + Environment.NewLine + "https://play.google.com/store/apps/details?id=com.weldevan";
            message = message + Environment.NewLine + "https://itunes.apple.com/us/app/weldevan/idAPP_STORE_ID?ls=1&mt=8";
            Android.Net.Uri imageUri = null;
            String contentType = "image/png";
            String extension = "png";
            Bitmap.CompressFormat bitmapCompressType = Bitmap.CompressFormat.Png;
            if (!string.IsNullOrEmpty(filepath))
            {
                try
                {
                    // The path is lower-cased before loading, while the saved copy below keeps the
                    // original file name.
                    var imageSrc = ImageSource.FromFile(filepath.ToLower());
                    if (imageSrc != null)
                    {
                        var bitmap = await AndroidImageHelper.GetBitmapFromImageSourceAsync(imageSrc, _context);
                        if (bitmap != null)
                        {
                            // The copy is written to public external storage under the source file name
                            // with ".png" appended.
                            var path = Android.OS.Environment.GetExternalStoragePublicDirectory(System.IO.Path.GetFileName(filepath) + "." + extension);
                            using (var fileStream = new FileStream(path.AbsolutePath, FileMode.Create))
                                bitmap.Compress(bitmapCompressType, 100, fileStream);
                            if (path != null && !string.IsNullOrEmpty(path.AbsolutePath))
                            {
                                imageUri = Android.Net.Uri.FromFile(path);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Permisos para acceso a archivos de la aplicación", "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos", "Ok");
                }
            }
            // Same launch as in ShowUrl: it runs on the UI thread, and the true returned does not
            // depend on it.
            MainActivity.Instance.RunOnUiThread(async () =>
            {
                try
                {
                    var sharingIntent = new Intent(Intent.ActionSend);
                    sharingIntent.SetType(contentType);
                    sharingIntent.PutExtra(Intent.ExtraText, string.IsNullOrEmpty(message) ? "Weldevan ES BIEN - ESTAR" : message);
                    if (imageUri != null && !string.IsNullOrEmpty(imageUri.Path))
                    {
                        sharingIntent.PutExtra(Intent.ExtraStream, imageUri);
                    }

                    Intent chooserIntent = Intent.CreateChooser(sharingIntent, title ?? string.Empty);
                    chooserIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    MainActivity.Instance.StartActivity(chooserIntent);
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Permisos para acceso a archivos de la aplicación", "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos", "Ok");
                }
            });
            return true;
        }
    }
}
