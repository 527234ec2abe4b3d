/*
 * Builds in code the item template for a category list. Each category shows as a button while
 * unselected, and as a framed panel with its name, a fixed subtitle and its options once selected.
 * Styles and the converter are resolved per item through the page's resources, falling back to the
 * application's.
 */
using Dortevel.Effects;
using Dortevel.ViewModels.Nps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Nps
{
    public partial class StarOptions123Page : ContentPage
    {
        private object GetResource(string key)
        {
            // Page-level resources win. A key found in neither makes the application indexer
            // throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateCategoryNpsTemplate()
        {
            return new DataTemplate(() =>
            {
                var categoryButton = new Button();
                categoryButton.SetBinding(Button.TextProperty, "Name");
                // Inverted through the converter, so the button and the frame (bound to Selected
                // below) are never both visible.
                categoryButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Selected", converter: (IValueConverter)GetResource("BoolInverse")));
                categoryButton.Style = (Style)GetResource("OptionNpsButton");
                // The item's binding context is the category, so the source is the page to reach
                // the view model's command.
                categoryButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.OnCategoryNpsCommand", source: this));
                categoryButton.SetBinding(Button.CommandParameterProperty, "Id");

                var titleLabel = new Label
                {
                    Style = (Style)GetResource("TitleOptionItemsNpsLabel")
                };
                titleLabel.SetBinding(Label.TextProperty, "Name");

                var subTitleLabel = new Label
                {
                    Text = "Selecciona una o varias opciones",
                    Style = (Style)GetResource("SubTitleOptionItemsNpsLabel")
                };

                var optionsLayout = new StackLayout
                {
                    Style = (Style)GetResource("AllOptionsItemsNpsStacklayout")
                };
                optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Options");
                // The method group acts as the template factory, and root hands the page to the
                // option views.
                BindableLayout.SetItemTemplate(optionsLayout, new DataTemplate(new ItemTemplates.OptionTemplate { root = this }.LoadDataTemplate));

                var frameContent = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { titleLabel, subTitleLabel, optionsLayout }
                };

                var optionsFrame = new Frame
                {
                    Style = (Style)GetResource("OptionItemsNpsFrame"),
                    Content = frameContent
                };
                optionsFrame.SetBinding(VisualElement.IsVisibleProperty, "Selected");

                return new StackLayout
                {
                    Children = { categoryButton, optionsFrame }
                };
            });
        }
    }
}
