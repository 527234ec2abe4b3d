/*
 * Backs a page that shows one of four text documents, picked by the ContentWeldevan value given to
 * the constructor. The constructor sets the page name. OnAppearing fills the data for that
 * document: Policy and Terms load HTML from embedded resources into Content and set Option to 0,
 * and the other values set Title and a one-span FormattedContent from AppResources with Option 1.
 * The OnLoadUrl command checks for internet access first, then opens a link through a platform
 * service.
 */
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Resx;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Dortevel.Services;

namespace Dortevel.ViewModels.Login
{
    public class ContentViewModel : Base.BaseViewModel
    {
        string _content;
        string _url;
        string _title;
        FormattedString _formattedContent;
        ContentWeldevan _contentWeldevan;
        CommandExtended _onLoadUrl;

        /// <summary>
        /// Set on every OnAppearing: 0 when Content holds the loaded HTML, 1 when Title and
        /// FormattedContent hold the text.
        /// </summary>
        int _option;

        /// <summary>
        /// With no argument the page shows Policy; a value outside the four cases leaves PageName
        /// as it was.
        /// </summary>
        public ContentViewModel(ContentWeldevan content = ContentWeldevan.Policy)
        {
            _contentWeldevan = content;
            switch (_contentWeldevan)
            {
                case ContentWeldevan.BusinessRules:
                    this.PageName = "Reglas de Negocio";
                    break;
                case ContentWeldevan.GameRules:
                    this.PageName = "Reglas de Juego";
                    break;
                case ContentWeldevan.Policy:
                    this.PageName = "Politicas de Privacidad";
                    break;
                case ContentWeldevan.Terms:
                    this.PageName = "Terminos y Condiciones";
                    break;
                default:
                    break;
            }
        }
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged(nameof(Content));
                }
            }
        }

        public int Option { get { return _option; } set { SetProperty(ref _option, value); } }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public FormattedString FormattedContent
        {
            get { return _formattedContent; }
            set
            {
                if (_formattedContent != value)
                {
                    _formattedContent = value;
                    OnPropertyChanged(nameof(FormattedContent));
                }
            }
        }

        /// <summary>
        /// Created on first access and then cached, so every read returns the same command
        /// instance.
        /// </summary>
        public CommandExtended OnLoadUrl => _onLoadUrl ?? (_onLoadUrl = new CommandExtended(ExecuteLoadUrl));

        /// <summary>
        /// Runs each time the page appears, so the content is reloaded every time. Any value other
        /// than Policy, Terms or GameRules, BusinessRules included, falls to the last branch.
        /// </summary>
        public async override void OnAppearing()
        {
            base.OnAppearing();
            // Only the two formatted-text branches fill this span; the HTML branches ignore it.
            var span = new Span();

            if (_contentWeldevan ==  ContentWeldevan.Policy)
            {
                Option = 0;
                Content = await Helper.ReadTextResourceFromAssembly("Weldevan.HtmlFiles.Privacidad.html");
            }
            else if (_contentWeldevan == ContentWeldevan.Terms)
            {
                Option = 0;
                Content = await Helper.ReadTextResourceFromAssembly("Weldevan.HtmlFiles.Terminos.html");
            }
            else if (_contentWeldevan == ContentWeldevan.GameRules)
            {
                Option = 1;
                Title = AppResources.ReglasTitulo;
                span.Text = AppResources.ReglasContenido;
                FormattedContent = new FormattedStringBuilder().Span(span).Build();
            }
            else
            {
                Option = 1;
                Title = AppResources.ReglasNegocioTitulo;
                span.Text = AppResources.ReglasNegocioContenido;
                FormattedContent = new FormattedStringBuilder().Span(span).Build();
            }
        }

        async Task ExecuteLoadUrl()
        {
            // Any access level other than full Internet, such as Local or None, shows the alert
            // and stops before the link is opened.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await App.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            // OpenLink runs on a thread-pool thread, and the command waits for it to finish.
            await Task.Run(() => {
                DependencyService.Get<IUserTools>().OpenLink(_url);
            });
        }
    }
}
