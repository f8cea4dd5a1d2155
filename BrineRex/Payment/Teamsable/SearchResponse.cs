/*
 * Models a transaction search reply as nested objects. SearchResponse holds a
 * SearchResponseDetails with error, errorMsg and a list of Response rows, one per transaction.
 * Both constructors create their child object and an empty list, so a reply with no rows yields a
 * zero-count list rather than null, unless something later assigns null.
 */
using System.Collections.Generic;

namespace BrineRex.Payment.Teamsable
{
    public class SearchResponse
    {
        public SearchResponse()
        {
            searchResponse = new SearchResponseDetails();
        }
        public SearchResponseDetails searchResponse { get; set; }
    }

    public class SearchResponseDetails
    {
        public SearchResponseDetails()
        {
            response = new List<Response>();
        }
        public string error { get; set; }
        public string errorMsg { get; set; }
        public List<Response> response { get; set; }
    }

    public class Response
    {
        public string amount { get; set; }
        public string auth_code { get; set; }
        public string card_payment_type { get; set; }
        public string command { get; set; }
        public string orderID { get; set; }
        public string processor { get; set; }
        public int qty { get; set; }
        public string response { get; set; }
        public string response_message { get; set; }
        public string status { get; set; }
        public string subtotal { get; set; }
        public string tax { get; set; }
        public string tech_fee_amount { get; set; }
        public string tip { get; set; }
        public string trans_date { get; set; }
        public string trans_id { get; set; }
        public string trans_type { get; set; }
        /// <summary>
        /// id is an int, so a row without one reads as 0.
        /// </summary>
        public int id { get; set; }
    }
}
