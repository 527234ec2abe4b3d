using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Login;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.MyBees
{
    /// <summary>
    /// Backs MyBeesPage ("Mis abejas"): the purchases still in force count as bees, and the prizes
    /// the user has reached are listed under them. Both come from one GetMyBeess call for the
    /// stored IdUser.
    /// </summary>
    public class MyBeesViewModel : BaseViewModel
    {
        string _titleStatus;
        string _statusSteps;
        string _imageSource;
        bool _hasGifts;
        bool _isBusy;
        List<PremiosVigentes> _premios;
        ICommand _rulesCommand;

        public MyBeesViewModel()
        {
            PageName = "Mis Abejas";
        }

        /// <summary>
        /// MyBeesPage shows its own loading state (its content is hidden while this is true), so
        /// the shared loading overlay is not used. The page is often built before it is pushed,
        /// and an overlay opened from its constructor would sit over the push.
        /// </summary>
        public override bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string TitleStatus
        {
            get => _titleStatus;
            set => SetProperty(ref _titleStatus, value);
        }

        public string StatusSteps
        {
            get => _statusSteps;
            set => SetProperty(ref _statusSteps, value);
        }

        public string ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public bool HasGifts
        {
            get => _hasGifts;
            set => SetProperty(ref _hasGifts, value);
        }

        /// <summary>
        /// A new list on every load, so the page sees the change and adds the rows.
        /// </summary>
        public List<PremiosVigentes> Premios
        {
            get => _premios;
            set => SetProperty(ref _premios, value);
        }

        /// <summary>
        /// Opens the business rules of the program.
        /// </summary>
        public ICommand RulesCommand => _rulesCommand ?? (_rulesCommand = new CommandExtended(ExecuteRulesCommand));

        async Task ExecuteRulesCommand()
        {
            await NavigationPageHelper.Instance.PushAsync(new WeldevanContentPage(ContentWeldevan.BusinessRules), true);
        }

        /// <summary>
        /// Offline it only says so. A failed call leaves the counters at zero with a message.
        /// </summary>
        public async Task LoadData()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                TitleStatus = "No hay conexión a internet";
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }

            IsBusy = true;
            var result = await SessionManager.Instance.GetMyBeess(UserId());
            IsBusy = false;

            if (!result.Item1 || result.Item2 == null)
            {
                TitleStatus = "No pudimos consultar tus abejas";
                StatusSteps = "Intenta de nuevo más tarde";
                ImageSource = "abejas0";
                Premios = new List<PremiosVigentes>();
                HasGifts = false;
                return;
            }

            int bees = (result.Item2.Compras ?? new ComprasVigentes[0])
                .Sum(c => int.TryParse(c.CantidadDeCompra, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0);
            var prizes = (result.Item2.Premios ?? new PremiosVigentes[0]).ToList();

            TitleStatus = bees == 0
                ? "Aún no tienes abejas, ¡tu próxima compra te da la primera!"
                : bees == 1 ? "¡Tienes 1 abeja!" : $"¡Tienes {bees} abejas!";
            StatusSteps = prizes.Count == 0
                ? "Sin premios por ahora"
                : prizes.Count == 1 ? "1 premio ganado" : $"{prizes.Count} premios ganados";
            ImageSource = $"abejas{System.Math.Min(bees, 10)}";
            HasGifts = prizes.Count > 0;
            Premios = prizes;
        }

        /// <summary>
        /// The older pages keep the user in the "IdUser" setting; a session opened by the current
        /// login has it in AppMobileSettings.UserId.
        /// </summary>
        static string UserId()
        {
            var id = AppSettings.GetProperty(AppSettings.IdUser);
            return string.IsNullOrEmpty(id) ? AppMobileSettings.UserId : id;
        }
    }
}
