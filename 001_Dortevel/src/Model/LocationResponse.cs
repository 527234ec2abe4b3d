/*
 * Bundles the result of a location lookup: the Xamarin.Essentials Location when one was found,
 * flags for location and permission, and an error message.
 */
using Xamarin.Essentials;

namespace Dortevel.Model
{
    public class LocationResponse
    {
        public bool HasLocation { get; set; }
        public Location Location { get; set; }
        public string ErrorMessage { get; set; }
        public bool HasLocationPermission { get; set; }
    }
}
