// Stand-in for the NuGet package Xamarin.Forms.Maps (not served here): only the members the app uses.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Nothing here talks to a map service: MapType, IsShowingUser and pin values are only stored,
    /// and the map's region and pins live in memory.
    /// </summary>
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    /// <summary>A marker on the map.</summary>
    public class Pin : Element
    {
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), default(string));
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }

    /// <summary>
    /// A map view. Nothing is drawn here: it keeps its pins (made from ItemsSource through
    /// ItemTemplate, as on a device) and the region last moved to.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), null,
                propertyChanged: (b, o, n) => ((Map)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map), null,
                propertyChanged: (b, o, n) => ((Map)b).CreatePinsFromItems());

        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        public Map()
        {
            pins.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Pin pin in e.NewItems) pin.Parent = this;
                if (e.OldItems != null)
                    foreach (Pin pin in e.OldItems) pin.Parent = null;
            };
        }

        public Map(MapSpan region) : this()
        {
            MoveToRegion(region);
        }

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IList<Pin> Pins => pins;

        /// <summary>The region shown: the one last moved to (there is no user panning here).</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// VisibleRegion is set at once from the given span, whereas in Xamarin.Forms the platform
        /// map sets it after it has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new System.ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnItemsChanged;
            CreatePinsFromItems();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => CreatePinsFromItems();

        /// <summary>
        /// Any change of ItemsSource, ItemTemplate or the source collection clears and rebuilds
        /// every pin, so existing Pin objects are replaced; Xamarin.Forms applies adds, removes and
        /// replacements item by item.
        /// </summary>
        void CreatePinsFromItems()
        {
            if (ItemsSource == null || ItemTemplate == null)
                return;
            pins.Clear();
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                if (template?.CreateContent() is Pin pin)
                {
                    pin.BindingContext = item;
                    pins.Add(pin);
                }
            }
        }
    }
}
