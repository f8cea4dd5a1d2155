/*
 * Settings bag grouping business identity, display level and colour, reward and booking links, SMS
 * credentials and the business location.
 */
namespace BrineRex.Models
{
    public class PassCardParams
    {
        public string BusinessName { get; set; }
        public string BusinessStore { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessAddress { get; set; }
        public string Level { get; set; }
        public string BackgroundColor { get; set; }


        public string RewardUrl { get; set; }
        public string BookingUrl { get; set; }
        public string SmsUser { get; set; }
        public string SmsToken { get; set; }
        public int CommMethod { get; set; }
        public string SmsFromPhone { get; set; }

        /// <summary>
        /// Latitude and longitude are doubles, so they read as 0 when never set.
        /// </summary>
        public double BusinessLatitude { get; set; }
        public double BusinessLongitude { get; set; }
    }
}
