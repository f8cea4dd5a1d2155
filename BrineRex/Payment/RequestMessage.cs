/*
 * Top-level JSON message with an action and a payment section; the constructor creates both, so a
 * bare instance serializes with both objects present.
 */
using System.Xml.Serialization;

namespace BrineRex.Payment
{
    [System.Runtime.Serialization.DataContract]
    public class RequestMessage
    {
        public RequestMessage()
        {
            this.action = new RequestAction();
            this.payment = new RequestPayment();
        }

        [System.Runtime.Serialization.DataMember]
        public RequestAction action { get; set; }
        [System.Runtime.Serialization.DataMember]
        public RequestPayment payment { get; set; }

    }
}
