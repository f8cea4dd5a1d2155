/*
 * Builds a dialog-box prompt packet. The constructor fills packetID and packetVersion with fixed
 * values, so callers set only packetData.
 */
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class DisplayDialogBoxRequest
    {
        public DisplayDialogBoxRequest()
        {
            packetID = "XUID";
            packetVersion = "0.0.6";
        }
        public string packetID { get; set; }
        public string packetVersion { get; set; }
        /// <summary>
        /// Not created by the constructor, so it stays null until the caller assigns it.
        /// </summary>
        public DisplayDialogBoxPacketData packetData { get; set; }
    }

    public class DisplayDialogBoxPacketData
    {
        public string packetAuthorization { get; set; }
        public string title { get; set; }
        public ICollection<string> message { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Buttons holds its ok and cancel values as plain ints, and they default to 0 when unset.
        /// </summary>
        public Buttons buttons { get; set; }
    }

    public class Buttons
    {
        public int ok { get; set; }
        public int cancel { get; set; }
    }
}
