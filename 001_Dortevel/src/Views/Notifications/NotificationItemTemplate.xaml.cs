using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Notifications
{
    /// <summary>One row of NotificationsListPage: title, text and date of a Message.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationItemTemplate : ContentView
    {
        public NotificationItemTemplate()
        {
            InitializeComponent();
        }
    }
}
