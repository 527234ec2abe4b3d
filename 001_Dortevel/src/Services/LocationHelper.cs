/*
 * Checks location permission and turns each outcome into a LocationResponse that carries the
 * permission flag, an optional Location and an error message. All three methods start from the
 * status that Helper.CheckAndRequestPermissionAsync returns for Permissions.LocationAlways. Only
 * GetCurrentLocationAsync reads a position, and it is also the only method that shows an alert.
 * The two GetPermission methods never read a location, so they always return HasLocation false.
 * Exceptions are caught and returned as failure responses instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.Services
{
    public class LocationHelper : ILocationHelper
    {

        /// <summary>
        /// Denied shows an alert and fails; Granted reads the position; any other status except
        /// Unknown fails quietly; Unknown falls through to the null return.
        /// </summary>
        public async Task<LocationResponse> GetCurrentLocationAsync()
        {
            try
            {
                var status = await Helper.CheckAndRequestPermissionAsync<Permissions.LocationAlways>(new Permissions.LocationAlways());
                if (status == PermissionStatus.Denied)
                {
                    // The alert is awaited, so the denied response is only returned after the user
                    // dismisses it.
                    await Application.Current.MainPage.DisplayAlert(AppResources.RequestingLocationPermissionsTitle, AppResources.RequestingLocationPermissionsMessage, AppResources.ButtonOKText);
 
                    return new LocationResponse()
                    {
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = "Location Always Permission Denied. Please check your device settings.",
                        HasLocationPermission = false
                    };
                }
                else if (status == PermissionStatus.Granted)
                {
                    // use Xamarin Essential API to get current position
                    var location = await Geolocation.GetLocationAsync();

                    // On success ErrorMessage is null, while the permission-only methods use
                    // string.Empty; callers testing for "no error" should check both.
                    return new LocationResponse()
                    {
                        HasLocation = true,
                        Location = location,
                        ErrorMessage = null,
                        HasLocationPermission = true
                    };
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Covers PermissionStatus.Disabled and Restricted: it gives the same message
                    // as Denied but shows no alert.
                    return new LocationResponse()
                    {
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = "Location Always Permission Denied. Please check your device settings.",
                        HasLocationPermission = false
                    };
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the permission check, the alert or the geolocation call all end
                // here, and HasLocationPermission is false even if permission had already been
                // granted.
                return new LocationResponse()
                {
                    HasLocation = false,
                    Location = null,
                    ErrorMessage = "Error occurried. Exception message: " + ex.Message,
                    HasLocationPermission = false
                };
            }

            // Reached only when the status is PermissionStatus.Unknown, so callers must handle a
            // null response.
            return null;
        }

        /// <summary>
        /// Reports only whether LocationAlways permission is available; no position is read.
        /// </summary>
        public async Task<LocationResponse> GetPermissionLocationAlwaysAsync()
        {
            try
            {             
                var status = await Helper.CheckAndRequestPermissionAsync<Permissions.LocationAlways>(new Permissions.LocationAlways());
                if (status == PermissionStatus.Denied)
                {
                
                    return new LocationResponse()
                    {
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = "Location Always Permission Denied. Please check your device settings.",
                        HasLocationPermission = false
                    };
                }
                else if (status == PermissionStatus.Granted)
                {
                    // Permission is already granted, so no further request is made.
                    return new LocationResponse()
                    {
                        HasLocationPermission = true,
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = string.Empty
                    };
                }
                
                // Reached for Unknown, Disabled or Restricted: a second, direct RequestAsync for
                // LocationAlways is made before giving up.
                var requestStatus = await Permissions.RequestAsync<Permissions.LocationAlways>();
                if (requestStatus == PermissionStatus.Granted)
                {
                    return new LocationResponse()
                    {
                        HasLocationPermission = true,
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = string.Empty
                    };
                }           
            }
            catch (Exception ex)
            {
                return new LocationResponse()
                {
                    HasLocation = false,
                    Location = null,
                    ErrorMessage = "Error occurried. Exception message: " + ex.Message,
                    HasLocationPermission = false
                };
            }

            // Any request result other than Granted ends here; the message lacks the word "Always"
            // that the Denied message has.
            return new LocationResponse()
            {
                HasLocation = false,
                Location = null,
                ErrorMessage = "Location Permission Denied. Please check your device settings.",
                HasLocationPermission = false
            };
        }

        /// <summary>
        /// Checks LocationAlways first and falls back to requesting only LocationWhenInUse, so
        /// success here does not imply Always access.
        /// </summary>
        public async Task<LocationResponse> GetPermissionLocationAsync()
        {
            try
            {              
                var status = await Helper.CheckAndRequestPermissionAsync<Permissions.LocationAlways>(new Permissions.LocationAlways());
                // A LocationAlways status of Denied fails at once, without trying
                // LocationWhenInUse.
                if (status == PermissionStatus.Denied)
                {
                    return new LocationResponse()
                    {
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = "Location Permission Denied. Please check your device settings.",
                        HasLocationPermission = false
                    };
                }
                else if (status == PermissionStatus.Granted)
                {
                    return new LocationResponse()
                    {
                        HasLocationPermission = true,
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = string.Empty
                    };
                }

                // For Unknown, Disabled or Restricted, a LocationWhenInUse grant is enough to
                // report HasLocationPermission true.
                var requestStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                if (requestStatus == PermissionStatus.Granted)
                {
                    return new LocationResponse()
                    {
                        HasLocationPermission = true,
                        HasLocation = false,
                        Location = null,
                        ErrorMessage = string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                return new LocationResponse()
                {
                    HasLocation = false,
                    Location = null,
                    ErrorMessage = "Error occurried. Exception message: " + ex.Message,
                    HasLocationPermission = false
                };
            }

            // Reached when the LocationWhenInUse request returns anything but Granted.
            return new LocationResponse()
            {
                HasLocation = false,
                Location = null,
                ErrorMessage = "Location Permission Denied. Please check your device settings.",
                HasLocationPermission = false
            };
        }

    }
}
