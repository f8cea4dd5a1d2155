/*
 * Models a request carrying the credentials and an optional UserInput element, serialized under a
 * "request" root.
 */
using System.Xml.Serialization;

namespace BrineRex.Payment.SPin.UserInput
{
    [XmlRoot(ElementName = "request")]
    public class request
    {
        public request()
        {
        }

        public request(string authKey, string registerId)
        {
            AuthKey = authKey;
            RegisterId = registerId;
        }

        [XmlElement("registerId")]
        public string RegisterId { get; set; }
        [XmlElement("authKey")]
        public string AuthKey { get; set; }
        /// <summary>
        /// Stays null after either constructor, so the element is omitted unless it is set.
        /// </summary>
        [XmlElement("UserInput")]
        public string UserInput { get; set; }
    }
}
