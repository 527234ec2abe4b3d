/*
 * Shares a catalog product from its tapped view, passing the product's name, description and image
 * to a platform share service found through the dependency service. Each tap handler first
 * requests storage read and then storage write permission, and shares only when both are granted;
 * otherwise it shows an alert. One handler shares the local path of a file image, the other the
 * absolute URI of a remote image and catches failures.
 */
using Dortevel.Helpers;
using Dortevel.Resx;
using Dortevel.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsCatalogItemTemplate : ContentView
    {
        public ProductsCatalogItemTemplate()
        {
            // Builds the XAML elements ProductImage, ProductName and ProductDescription, which
            // both handlers read.
            InitializeComponent();
        }

        async void _Handle_Tapped(object sender, System.EventArgs e)
        {
            // The read request is awaited before the write request, so the user sees at most two
            // prompts in that order.
            var storageReadStatus = await Helper.CheckAndRequestPermissionAsync(new Permissions.StorageRead());
            var storageWriteStatus = await Helper.CheckAndRequestPermissionAsync(new Permissions.StorageWrite());

            // Any status other than Granted on either permission leads to the alert instead of
            // sharing.
            if (storageReadStatus == PermissionStatus.Granted && storageWriteStatus == PermissionStatus.Granted)
            {
                var share = DependencyService.Get<IShare>();
                // The cast expects an image loaded from a file; any other source type throws here.
                string imagePath = ((FileImageSource)ProductImage.Source).File;
                await share.Show(ProductName.Text, ProductDescription.Text, imagePath);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.RequestingLocationPermissionsTitle,
                    AppResources.RequestingLocationPermissionsMessage,
                    AppResources.ButtonOKText);
            }

        }

        /// <summary>
        /// The handler is async void, so the try/catch keeps exceptions from escaping back to the
        /// event caller.
        /// </summary>
        async void Handle_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                var storageReadStatus = await Helper.CheckAndRequestPermissionAsync(new Permissions.StorageRead());
                var storageWriteStatus = await Helper.CheckAndRequestPermissionAsync(new Permissions.StorageWrite());

                if (storageReadStatus == PermissionStatus.Granted && storageWriteStatus == PermissionStatus.Granted)
                {
                    var share = DependencyService.Get<IShare>();
                    // When no IShare implementation is registered, Get returns null and the tap
                    // does nothing.
                    if (share != null)
                    {
                        // The cast expects an image loaded from a URI; any other source type
                        // throws and is handled by the catch below.
                        string imageUri = ((UriImageSource)ProductImage.Source).Uri.AbsoluteUri;
                        await share.ShowUrl(ProductName.Text, ProductDescription.Text, imageUri);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(
                        "Permisos para acceso a archivos de la aplicación",
                        "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos",
                        "Ok");
                }
            }
            catch
            {
                // Any exception shows the same alert as a permission denial.
                await Application.Current.MainPage.DisplayAlert(
                    "Permisos para acceso a archivos de la aplicación",
                    "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos",
                    "Ok");
            }
        }
    }
}
