/*
 * Stores one business and API server profile as an auto-numbered SQLite row, including the store
 * id, user name and password; PrinozoDatabase inserts it while ID is 0 and updates it by ID
 * afterwards.
 */
using SQLite;

namespace BrineRex.Models
{
    public class ServerConnection
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string BusinessName { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessCityState { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessEmail { get; set; }
        public string PromoMessage { get; set; }
        public string ApiServerUrl { get; set; }
        public string StoreId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
