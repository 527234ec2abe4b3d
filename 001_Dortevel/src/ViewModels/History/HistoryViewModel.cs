using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.History
{
    /// <summary>
    /// Backs HistoryPage: the user's activity (purchases and points) from GetHistory for the
    /// stored IdUser, drawn as a timeline whose entries alternate sides.
    /// </summary>
    public class HistoryViewModel : BaseViewModel
    {
        List<HistoryTimelineItem> _documentTimelineList;
        bool _noData;

        /// <summary>
        /// The load starts here and is not awaited; the list fills when the answer arrives.
        /// </summary>
        public HistoryViewModel()
        {
            PageName = "Historial";
            LoadData();
        }

        public List<HistoryTimelineItem> DocumentTimelineList
        {
            get => _documentTimelineList;
            set => SetProperty(ref _documentTimelineList, value);
        }

        public bool NoData
        {
            get => _noData;
            set => SetProperty(ref _noData, value);
        }

        async Task LoadData()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                NoData = true;
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }

            IsBusy = true;
            var result = await SessionManager.Instance.GetHistory(UserId());
            IsBusy = false;

            var entries = result.Item1 ? result.Item2?.Notificaciones : null;
            if (entries == null || entries.Length == 0)
            {
                DocumentTimelineList = new List<HistoryTimelineItem>();
                NoData = true;
                return;
            }

            DocumentTimelineList = entries
                .Select((entry, index) => new HistoryTimelineItem
                {
                    Descripcion = entry.Descripcion,
                    Fecha = entry.Fecha,
                    Referencia = entry.Referencia,
                    IsInbound = index % 2 == 0
                })
                .ToList();
            NoData = false;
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

    /// <summary>
    /// One timeline entry. IsInbound puts it on the right side of the line, otherwise on the left.
    /// </summary>
    public class HistoryTimelineItem
    {
        public string Descripcion { get; set; }

        public string Fecha { get; set; }

        public string Referencia { get; set; }

        public bool IsInbound { get; set; }
    }
}
