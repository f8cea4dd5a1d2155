/*
 * Holds a latitude, a longitude and an optional altitude, plus a ResultText that
 * GetLocationCurrentAsync sets to "OK" or an error message.
 */
namespace BrineRex.Helpers
{
    public class PrinozoGeoLocation
    {
        public PrinozoGeoLocation()
        {
        }

        public PrinozoGeoLocation(double latitude, double longitude, double? altitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Altitude = altitude;
        }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public string ResultText { get; set; }
    }
}
