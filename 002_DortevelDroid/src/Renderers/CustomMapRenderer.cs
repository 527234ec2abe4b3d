/*
 * Android renderer for CustomMap that draws every pin with a fixed destination marker icon and
 * supplies a custom info-window body for matching pins. OnElementChanged keeps the element's
 * MapPins list and requests the native map. OnMapReady enables the my-location layer, hooks the
 * marker and info-window click events and registers the renderer as the info-window adapter. When
 * a marker's window opens, GetInfoWindow returns null, so the map asks GetInfoContents, which
 * finds the CustomPin at the marker's exact position.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dortevel.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using MapView = Android.Gms.Maps.MapView;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using Dortevel.Helpers;
using Xamarin.Forms;
using Dortevel.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]
namespace Dortevel.Droid.Renderers
{
    public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {

        private CustomMap _customMap;
        /// <summary>
        /// Pin list taken from the element when it is attached and searched by GetCustomPin.
        /// </summary>
        private IList<CustomPin> customPins;
        int x = 0;

        public CustomMapRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {

            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                // Detaches the handlers that OnMapReady added before the element is replaced.
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
                NativeMap.MarkerClick -= NativeMap_MarkerClick;

            }
            if (e.NewElement != null)
            {
                _customMap = (CustomMap)e.NewElement;
                customPins = _customMap.MapPins;
                // Requests the native map; the callback arrives in OnMapReady, where the handlers
                // and the adapter are attached.
                Control.GetMapAsync(this);

            }

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element != null)
            {
                var s = Control;
            }



        }

        protected override void OnMapReady(GoogleMap map)
        {
            try
            {
                base.OnMapReady(map);
                // Enabling the my-location layer needs location permission. A failure is logged
                // here, and the handlers below are still attached.
                NativeMap.MyLocationEnabled = true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }


            NativeMap.InfoWindowClick += OnInfoWindowClick;
            NativeMap.MarkerClick += NativeMap_MarkerClick;
            NativeMap.SetInfoWindowAdapter(this);
        }

        private void NativeMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
        }



        protected override MarkerOptions CreateMarker(Xamarin.Forms.Maps.Pin pin)
        {
            // Every pin gets the same destination marker, with pin.Label as the title and
            // pin.Address as the snippet that the info window later shows.
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Label);
            marker.SetSnippet(pin.Address);
            marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.destination_marker));
            return marker;
        }

        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
        }


        //returns an inflated view that will be used to create the custom info window for the marker
        // by default we will use a default marker
        public View GetInfoContents(Marker marker)
        {
            LayoutInflater inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;

            if (inflater != null)
            {

                View view = null;

                var customPin = GetCustomPin(marker);
                if (customPin == null)
                {
                    return null;
                }
                // Only pins whose ID text equals "Dortevel" get the custom layout; for others null
                // is returned, so the map falls back to its default info contents.
                if (customPin.ID.ToString() == "Dortevel")
                {
                    view = inflater.Inflate(Resource.Layout.MarkerInfoView, null);
                }
                else
                {
                    return null;
                }
                view.SetBackgroundColor(Android.Graphics.Color.Transparent);

                var infoTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                var infoSnippet = view.FindViewById<TextView>(Resource.Id.txtAddress);

                //Change Font
                if (infoTitle != null)
                {

                    // The title and the snippet share 0.18 em letter spacing, a text size of 10
                    // and a typeface loaded from an asset font.
                    infoTitle.LetterSpacing = (float)0.18;
                    infoTitle.TextSize = 10;
                    infoTitle.Text = customPin.Title;
                    infoTitle.SetTypeface(Typeface.CreateFromAsset(Context.Assets, "clearfacegothiclt_medium.otf"), TypefaceStyle.Normal);


                }
                if (infoSnippet != null)
                {
                    infoSnippet.LetterSpacing = (float)0.18;
                    infoSnippet.TextSize = 10;
                    // The snippet comes from the marker, meaning the pin's Address set in
                    // CreateMarker, while the title comes from the matched CustomPin.
                    infoSnippet.Text = marker.Snippet;
                    infoSnippet.SetTypeface(Typeface.CreateFromAsset(Context.Assets, "clearfacegothiclt_medium.otf"), TypefaceStyle.Normal);

                }

                var img = view.FindViewById<ImageView>(Resource.Id.imgMarkerView);
                if (img != null)
                {
                    img.SetImageResource(Resource.Drawable.destination_marker);
                }

                if (view != null)
                {
                    view.Layout(20, 0, 20, 0);
                }

                return view;
            }
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Returning null keeps the default window frame and makes the map ask GetInfoContents
            // for the body.
            return null;
        }



        /// <summary>
        /// Matches by exact Position equality, so a pin whose coordinates differ at all from the
        /// marker's is not found; when pins share a position, the first match wins.
        /// </summary>
        CustomPin GetCustomPin(Marker annotation)
        {
            if (annotation != null)
            {
                var position = new Xamarin.Forms.Maps.Position(annotation.Position.Latitude, annotation.Position.Longitude);
                if (customPins != null)
                {
                    foreach (var pin in customPins)
                    {
                        if (pin.Position == position)
                        {
                            return pin;
                        }
                    }
                }

            }
            return null;
        }
    }
}
