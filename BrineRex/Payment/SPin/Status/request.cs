/*
 * Models status, report, printer and bare requests under a "request" root element. Each
 * constructor sets the credentials plus its own subset of fields. String properties it leaves
 * unset stay null, so their elements are left out of the XML.
 */
using System.Xml.Serialization;

namespace BrineRex.Payment.SPin.Status
{
    [XmlRoot(ElementName = "request")]
    public class request
    {
        public request()
        {
        }

        public request(string authKey, string registerId, string paymentType, string transType, string refId)
        {
            this.AuthKey = authKey;
            this.RegisterId = registerId;
            this.PaymentType = paymentType;
            this.TransType = transType;
            this.RefId = refId;
        }
        public request(string authKey, string registerId, string transType, string reportType)
        {
            this.AuthKey = authKey;
            this.RegisterId = registerId;
            this.TransType = transType;
            // The comparison is exact and case-sensitive: only "Close" goes into param, and any
            // other value, including "close" or null, goes into reportType.
            if (reportType == "Close")
            {
                this.Param = "Close";
            }
            else
            {
                this.ReportType = reportType;
            }
        }
        /// <summary>
        /// Sets only the credentials and the printer element; the payment and transaction fields
        /// stay empty.
        /// </summary>
        public request(string authKey, string registerId, string printerParam)
        {
            this.AuthKey = authKey;
            this.RegisterId = registerId;
            this.printer = printerParam;
        }
        /// <summary>
        /// Credentials only; any other field must be assigned afterwards through its property.
        /// </summary>
        public request(string authKey, string registerId)
        {
            this.AuthKey = authKey;
            this.RegisterId = registerId;
        }

        [XmlElement("registerId")]
        public string RegisterId { get; set; }
        [XmlElement("authKey")]
        public string AuthKey { get; set; }
        [XmlElement("paymentType")]
        public string PaymentType { get; set; }
        [XmlElement("transType")]
        public string TransType { get; set; }
        [XmlElement("reportType")]
        public string ReportType { get; set; }
        [XmlElement("param")]
        public string Param { get; set; }
        [XmlElement("printer")]
        public string printer { get; set; }
        [XmlElement("refId")]
        public string RefId { get; set; }
        [XmlElement("userChoice")]
        public string UserChoice { get; set; }
    }
}
