/*
 * Builds an input prompt packet whose identifier and version are fixed in the constructor. The
 * caller must assign packetData.
 */
namespace BrineRex.Payment
{
    public class DisplayInputMenuRequest
    {
        public DisplayInputMenuRequest()
        {
            packetID = "XUII";
            packetVersion = "0.0.6";
        }
        public string packetID { get; set; }
        public string packetVersion { get; set; }
        /// <summary>
        /// Left null by the constructor until the caller supplies the prompt fields.
        /// </summary>
        public DisplayInputMenuData packetData { get; set; }
    }

    public class DisplayInputMenuData
    {
        public string packetAuthorization { get; set; }
        public string title { get; set; }
        public string message { get; set; }
        public string inputType { get; set; }
        public int inputMinLength { get; set; }
        public int inputMaxLength { get; set; }
        public string inputDefault { get; set; }
        /// <summary>
        /// timeout is a plain int, and no unit or range is given here.
        /// </summary>
        public int timeout { get; set; }
    }

}
