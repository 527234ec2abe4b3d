/*
 * A Xamarin.Forms Map with a bindable collection of CustomPin items and a bindable centre
 * position. Setting that position recentres the map on a region with a 1 km radius.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dortevel.Controls {
    public class CustomMap : Map {
        // Properties
        public static readonly BindableProperty MapPinsProperty = BindableProperty.Create("MapPins", typeof(ObservableCollection<CustomPin>), typeof(CustomMap), new ObservableCollection<CustomPin>() { }, BindingMode.TwoWay, null);
        public ObservableCollection<CustomPin> MapPins {
            get { return (ObservableCollection<CustomPin>)GetValue(MapPinsProperty); }
            set { SetValue(MapPinsProperty, value); }
        }
        public static readonly BindableProperty MapPositionProperty = BindableProperty.Create("MapPosition", typeof(Position), typeof(CustomMap), new Position(0, 0), BindingMode.TwoWay, null, (b, o, n) => {
            if (n is Position) {
                var mapPosition = (Position)n;
                if (b is CustomMap map) {
                        // (0, 0) is treated as "no position", so the default value never moves the
                        // map, but Position(0, 12.5) does because its longitude is not zero.
                        if (mapPosition.Longitude != 0 || mapPosition.Latitude != 0) {
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(mapPosition, Distance.FromKilometers(1)));
                        }
                }
            }
        });
        public Position MapPosition {
            get { return (Position)GetValue(MapPositionProperty); }
            set { SetValue(MapPositionProperty, value); }
        }
    }
}
