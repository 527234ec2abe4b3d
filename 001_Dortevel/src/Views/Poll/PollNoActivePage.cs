/*
 * Shows a centred white card with a fixed title, a message and one button over the popup
 * background. Either the button or a tap on that background dismisses it; the page keeps no state
 * and returns nothing to its caller.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dortevel.Views.Poll
{
    /// <summary>
    /// Popup shown when the user picks a poll that is no longer active (already answered): it
    /// says so and closes with "Aceptar" or a tap outside it.
    /// </summary>
    public class PollNoActivePage : PopupPage
    {
        public PollNoActivePage()
        {
            // Lets a tap outside the card dismiss the popup, which gives a second way to close
            // besides "Aceptar".
            CloseWhenBackgroundIsClicked = true;
            // Hides the navigation bar in case the popup sits inside a navigation stack.
            NavigationPage.SetHasNavigationBar(this, false);

            var close = new Button
            {
                Text = "Aceptar",
                BackgroundColor = Color.FromHex("#FFC656"),
                TextColor = Color.White,
                CornerRadius = 20,
                Margin = new Thickness(20, 10, 20, 0)
            };
            // The button removes this same instance through the app-wide App.AppNavigation object
            // rather than through the page's own Navigation property.
            close.Clicked += async (sender, e) => await App.AppNavigation.RemovePopupPageAsync(this, true);

            // The outer padding keeps the card 15 units from the sides and 40 from the top and
            // bottom, and CenterAndExpand centres it vertically in the remaining space.
            Content = new StackLayout
            {
                Padding = new Thickness(15, 40),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Frame
                    {
                        CornerRadius = 8,
                        HasShadow = false,
                        BackgroundColor = Color.White,
                        Padding = new Thickness(20, 25),
                        Content = new StackLayout
                        {
                            Spacing = 10,
                            Children =
                            {
                                new Label
                                {
                                    Text = "Reto no disponible",
                                    FontSize = 18,
                                    FontAttributes = FontAttributes.Bold,
                                    TextColor = Color.Black,
                                    HorizontalTextAlignment = TextAlignment.Center
                                },
                                new Label
                                {
                                    Text = "Ya contestaste este reto. ¡Espera los próximos retos para seguir participando!",
                                    FontSize = 15,
                                    TextColor = Color.Black,
                                    HorizontalTextAlignment = TextAlignment.Center
                                },
                                close
                            }
                        }
                    }
                }
            };
        }
    }
}
