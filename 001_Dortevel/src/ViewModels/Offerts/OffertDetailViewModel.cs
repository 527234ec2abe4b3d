/*
 * Backs an offer detail screen: the constructor takes a Post, shows its title and starts on the
 * "Vigencia" tab, with Post.When as the displayed text. The show-info command receives a tab key,
 * swaps InfoToDisplay to the matching Post field and re-raises the three icon properties, so only
 * the chosen tab shows its _selected image. The share command first runs an Android-only check
 * through IPermissionManager. It then asks for storage read and write permissions and, when both
 * are granted, hands the title, share text and background image to the platform IShare service.
 */
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Offerts
{
    public class OffertDetailViewModel : BaseViewModel
    {
        readonly int _postId;

        Post _post;
        string _offertTitle;
        string _infoToDisplay;
        CommandExtended _onShare;
        Command _showInfoCommand;
        string _key;

        public Post Post
        {
            get
            {
                return _post;
            }
            set
            {
                // A new post also refreshes the title: _offertTitle is written directly, bypassing
                // the OffertTitle setter, so its change is raised by hand. The value must not be
                // null, since Title is read from it.
                if (_post != value)
                {
                    _post = value;
                    OnPropertyChanged(nameof(Post));
                    _offertTitle = _post.Title;
                    OnPropertyChanged(nameof(OffertTitle));
                }
            }
        }

        public Color ShareColor
        {
            get
            {
                // Grey while "Productos" is the key; the yellow colour for any other key,
                // including null.
                if (Key == "Productos")
                    return Color.FromHex("#cccccc");

                return Color.FromHex("#FEC65F");
            }
        }

        public string OffertTitle
        {
            get
            {
                return _offertTitle;
            }
            set
            {
                if (_offertTitle != value)
                {
                    _offertTitle = value;
                    OnPropertyChanged(nameof(OffertTitle));
                }
            }
        }

        public string InfoToDisplay
        {
            get
            {
                return _infoToDisplay;
            }
            set
            {
                if (_infoToDisplay != value)
                {
                    _infoToDisplay = value;
                    OnPropertyChanged(nameof(InfoToDisplay));
                }
            }
        }

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                if (_key != value)
                {
                    _key = value;
                    OnPropertyChanged(nameof(Key));
                }
            }
        }

        public string legalesIcon
        {
            get
            {
                // Each icon getter gives the _selected image name only when Key equals its own
                // tab. For example, Key "Legales" yields "legalesIcon_selected" here while the
                // other two stay plain.
                return Key != "Legales" ? "legalesIcon" : "legalesIcon_selected";
            }
        }
        public string relojIcon
        {
            get
            {
                return Key != "Vigencia" ? "relojIcon" : "relojIcon_selected";
            }
        }
        public string productoIcon
        {
            get
            {
                return Key != "Productos" ? "productoIcon" : "productoIcon_selected";
            }
        }


        public OffertDetailViewModel(Post offert)
        {
            Post = offert;
            // Starts on the validity text, matching the "Vigencia" key set below, so the text and
            // the highlighted icon agree from the first render.
            InfoToDisplay = Post.When;

            PageName = "Detalle Ofertas";
            Key = "Vigencia";
        }

        public CommandExtended OnShare => _onShare ?? (_onShare = new CommandExtended(ValidateOnShare));

        public Command OnShowInfo => _showInfoCommand ?? (_showInfoCommand = new Command<object>(ExecuteShowInfo));

        private void ExecuteShowInfo(object obj)
        {
            // The command parameter is the tab key as text and must not be null. An unknown key is
            // stored but matches no case, so InfoToDisplay keeps its old text and no icon shows as
            // selected.
            Key = obj.ToString();

            switch (Key)
            {
                case "Vigencia":
                    InfoToDisplay = Post.When;
                    break;
                case "Legales":
                    InfoToDisplay = Post.Legales;
                    break;
                case "Productos":
                    InfoToDisplay = Post.ProductosParticipantes;
                    break;
            }

            // Key's setter raises only Key, so the derived icon names are announced here for the
            // view to re-read them.
            OnPropertyChanged("relojIcon");
            OnPropertyChanged("legalesIcon");
            OnPropertyChanged("productoIcon");
        }

        void LoadData()
        {
            Post = MackUpData.Posts.FirstOrDefault(post => post.Id == _postId);
            InfoToDisplay = Post.When;
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // On Android only, calls the permission manager with true each time the page appears.
            if (Device.RuntimePlatform == Device.Android)
                DependencyService.Get<IPermissionManager>().CheckPermissions(true);
        }

        async Task<bool> ValidateOnShare()
        {
            // On Android the permission manager, called with false, must return true before
            // sharing; otherwise an alert is shown and the command reports false. Other platforms
            // go straight to the share.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (DependencyService.Get<IPermissionManager>().CheckPermissions(false))
                {
                    return await ExecuteOnShare();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Permisos para acceso a archivos de la aplicación", "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos", "Ok");
                    return false;
                }
            }
            else
            {
                return await ExecuteOnShare();
            }
        }

        async Task<bool> ExecuteOnShare()
        {
            try
            {
                var writePermissionStatus = PermissionStatus.Unknown;
                var readPermissionStatus = PermissionStatus.Unknown;

                // Read is requested before write, and both must come back Granted. Any other
                // status ends in the permissions alert with false.
                readPermissionStatus = await Helpers.Helper.CheckAndRequestPermissionAsync(new Permissions.StorageRead());
                writePermissionStatus = await Helpers.Helper.CheckAndRequestPermissionAsync(new Permissions.StorageWrite());


                if (readPermissionStatus == PermissionStatus.Granted &&
                     writePermissionStatus == PermissionStatus.Granted)
                {
                    var share = DependencyService.Get<IShare>();

                    // If no IShare implementation is registered, the share is skipped but the
                    // method still returns true.
                    if (share != null)
                        await share.ShowUrl(Post.Title, Post.Comparticion, Post.BackgroundImage);

                    return true;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Permisos para acceso a archivos de la aplicación", "Revisa la configuración de tu aplicación para dar los permisos de acceso a archivos", "Ok");
                    return false;
                }
            }
            catch
            {
                // Any exception from the permission requests or the share call ends here as a
                // generic "service unavailable" alert, with false as the result.
                await Application.Current.MainPage.DisplayAlert("Dortevel", "Lo sentimos el servicio de compartir no esta disponible en este momento", "Ok");
                return false;
            }
        }
    }
}
