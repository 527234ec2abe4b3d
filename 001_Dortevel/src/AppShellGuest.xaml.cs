using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel
{
    /// <summary>
    /// The guest shell: the tabs a guest may use and the guest menu (log out; register).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellGuest : Shell
    {
        public AppShellGuest()
        {
            InitializeComponent();
            App.AppNavigation = Navigation;
        }
    }
}
