/*
 * Plain settable strings holding an endpoint URL and API credentials.
 */
namespace BrineRex.Models
{
    public class MarketingParams
    {
        public string EndpointUrl { get; set; }
        public string ApiUser { get; set; }
        public string ApiKey { get; set; }
    }

}
