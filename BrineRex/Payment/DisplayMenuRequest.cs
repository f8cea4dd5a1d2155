/*
 * Builds a menu prompt packet. Unlike the other prompt requests, its constructor also creates
 * packetData, so callers fill title, menu and timeout directly.
 */
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class DisplayMenuRequest
    {

        public DisplayMenuRequest()
        {
            packetID = "XUIM";
            packetVersion = "0.0.6";
            packetData = new DisplayMenuData();
        }
        public string packetID { get; set; }
        public string packetVersion { get; set; }
        public DisplayMenuData packetData { get; set; }
    }

    public class DisplayMenuData
    {
        public string packetAuthorization { get; set; }
        public string title { get; set; }
        /// <summary>
        /// menu starts null even though packetData exists, so it must be assigned before use.
        /// </summary>
        public ICollection<string> menu { get; set; }
        public int timeout { get; set; }
    }
}
