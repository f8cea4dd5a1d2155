/*
 * Action settings for a terminal request, serialized to JSON under a data contract. Because the
 * class is marked DataContract, Json.NET writes only members marked DataMember. The
 * PaymentProcessor enum itself is therefore left out and goes out instead as the read-only
 * processor string.
 */
using System;
using System.Xml.Serialization;

namespace BrineRex.Payment
{
    [System.Runtime.Serialization.DataContract]
    public class RequestAction
    {
        public RequestAction()
        {
        }

        [System.Runtime.Serialization.DataMember]
        public string user_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string processor
        {
            // Underscores in the enum member name become spaces, so a member named Foo_Bar is sent
            // as "Foo Bar"; no other change is made.
            get { return this.PaymentProcessor.ToString().Replace("_", " "); }
        }
        public PaymentProcessor PaymentProcessor { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool amount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool payment_selector { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool signature { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool receipt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool camera { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool manual { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool quick_chip { get; set; }

    }
}
