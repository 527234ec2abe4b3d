/*
 * Fills an observable list of Message items from the SessionManager notifications call when the
 * view model is built, and sets NoData once the load ends. The constructor starts the load without
 * awaiting it. The same collection object is cleared and refilled rather than replaced, so
 * bindings see row additions as they happen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dortevel.Model;
using Dortevel.ViewModels.Base;
using LanbeLia.Services;

namespace Dortevel.ViewModels.Notifications
{
    /// <summary>
    /// The user's notifications (GET /notificaciones) for NotificationsListPage; NoData shows the
    /// "no notifications" text when the list came back empty.
    /// </summary>
    public class NotificationsViewModel : BaseViewModel
    {
        private ObservableCollection<Message> _notifications = new ObservableCollection<Message>();
        private bool _noData;

        public NotificationsViewModel()
        {
            LoadDataAsync();
        }

        public ObservableCollection<Message> Notifications
        {
            get => _notifications;
            set => SetProperty(ref _notifications, value);
        }

        public bool NoData
        {
            get => _noData;
            set => SetProperty(ref _noData, value);
        }

        private async Task LoadDataAsync()
        {
            try
            {
                var response = await SessionManager.Instance.GetNotificationsMessage();
                // Only a successful response with a body touches the rows; otherwise the
                // collection keeps what it already had.
                if (response?.IsSuccess == true && response.SuccessResponse != null)
                {
                    Notifications.Clear();
                    // An item is kept when its title or its message has text; one whose title and
                    // message are both null or whitespace is skipped.
                    foreach (var item in response.SuccessResponse.Where(i => !string.IsNullOrWhiteSpace(i.Titulo) || !string.IsNullOrWhiteSpace(i.Mensaje)))
                    {
                        Notifications.Add(new Message
                        {
                            Id = item.Id,
                            From = new MessageSender { Name = "Dortevel" },
                            Title = item.Titulo,
                            Description = item.Mensaje,
                            DescriptionLong = item.DescripcionLarga,
                            Date = item.Fecha
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            // This runs after success, failure or an exception alike, so a failed call, an empty
            // reply or a reply whose items were all filtered out each show the no-data text.
            NoData = Notifications.Count == 0;
        }
    }
}
