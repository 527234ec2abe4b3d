/*
 * Shows a page of prize items. The view model loads data, and when it raises a change for
 * "Premios", that list is copied into the bindable ItemsSource. The ItemsSource change callback
 * then adds one giftItemView per item to the Gifts layout. The notification badge is refreshed
 * from stored settings each time the page appears.
 */
using System.Collections;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.ViewModels.MyBees;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.MyBees
{
	public partial class MyBeesPage : Dortevel.Views.Base.BasePage
    {
        /// <summary>
        /// Two-way bindable property whose changing callback runs before the new value is stored
        /// and whose changed callback builds the gift views.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<MyBeesPage, IList>(view => view.ItemsSource, null, BindingMode.TwoWay, null, ItemsSourcePropertyPropertyChanged, ItemsSourcePropertyChanging);

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public MyBeesPage() : base(true)
		{
			InitializeComponent();
			// The handler is attached before LoadData, so a "Premios" change raised during loading
			// still reaches the page.
			this.BindingContext = new MyBeesViewModel();

			(this.BindingContext as MyBeesViewModel).PropertyChanged += Handle_PropertyChanged;
			(this.BindingContext as MyBeesViewModel).LoadData();

		}

        public MyBeesPage(bool frommenu = true) : base(frommenu)
        {
            InitializeComponent();
            this.BindingContext = new MyBeesViewModel();

            (this.BindingContext as MyBeesViewModel).PropertyChanged += Handle_PropertyChanged;
            (this.BindingContext as MyBeesViewModel).LoadData();

        }

        void Handle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the prize list is mirrored into ItemsSource; the page ignores other view model
            // property changes.
            if (e.PropertyName == "Premios")
            {
                ItemsSource = (this.BindingContext as MyBeesViewModel).Premios;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reads the badge count stored under the "IconNotificationBadge" key in app settings.
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
        }

        static void ItemsSourcePropertyChanging(BindableObject bindable, IList oldValue, IList newValue)
        {
            ((MyBeesPage)bindable).ItemsSourceChanging();
        }

        static void ItemsSourcePropertyPropertyChanged(BindableObject bindable, IList oldValue, IList newValue)
        {
            ((MyBeesPage)bindable).ItemsSourceChanged(bindable, oldValue, newValue);
        }
        void ItemsSourceChanged(BindableObject bindable, IList oldValue, IList newValue)
        {
            // By the time this callback runs, ItemsSource already holds the new value, so
            // assigning null adds no views.
            if (ItemsSource == null)
            {
                return;
            }

            var newObservableCollection = newValue;
            if (newObservableCollection != null)
            {
                int  cont = 0;

                if (newObservableCollection.Count == 1)
                {
                    cont = 0;

                }

                foreach (var index1 in newObservableCollection)
                {


                    // Each item becomes the binding context of its own view. Views already in
                    // Gifts are kept, so the new views are appended after them.
                    Gifts.Children.Add(new giftItemView { BindingContext = index1 ,Margin = new Thickness(0,cont,0, 0) ,VerticalOptions = LayoutOptions.CenterAndExpand});

					cont = 0;


                }

            }
        }
        void ItemsSourceChanging()
        {
            var currentValue = ItemsSource;
        }


    
	}
}
