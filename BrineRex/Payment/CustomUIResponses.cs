/*
 * Models a reply to a custom on-screen prompt: an identifier and version wrapped around packet
 * data that may hold a pressed button, a key, typed text, a status message or signature image
 * strings. The constructors chain, so a new CustomUIResponse already has packetData and
 * packetData.text, while signatureImage stays null.
 */
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class CustomUIResponse
    {
        public CustomUIResponse()
        {
            packetData = new ResponsePacketData();
        }
        public string packetID { get; set; }
        public string packetVersion { get; set; }
        public ResponsePacketData packetData { get; set; }
    }
    
    public class ResponsePacketData
    {
        public ResponsePacketData()
        {
            text = new TextResponse();
        }
        public string button { get; set; }
        public string key { get; set; }
        public TextResponse text { get; set; }

        public string status { get; set; }
        public string message { get; set; }
        public ICollection<string> signatureImage { get; set; }
    }

    public class TextResponse
    {
        public string type { get; set; }
        public string output { get; set; }
    }
}
