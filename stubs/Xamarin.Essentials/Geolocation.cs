// Stand-in for Xamarin.Essentials Geolocation (platform part): this host has no location provider, so like a
// device that never got a fix it has no last known location (null).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult<Location>(null);
        }
    }
}
