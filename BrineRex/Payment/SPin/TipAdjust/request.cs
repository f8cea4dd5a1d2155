/*
 * Models a tip-adjust request under a "request" root element. It identifies an earlier transaction
 * by transNum, refId and the card's last four digits, and carries the new amount and tip as
 * two-decimal strings.
 */
using System.Xml.Serialization;

namespace BrineRex.Payment.SPin.TipAdjust
{
    [XmlRoot(ElementName = "request")]
    public class request
    {
        public request()
        {
        }

        /// <summary>
        /// transType defaults to "TipAdjust" but can be overridden, while PaymentType is always set
        /// to "Credit".
        /// </summary>
        public request(string authKey, string registerId, string transNum, string refId, decimal amount, decimal tip, string acntLast4, string transType = "TipAdjust")
        {
            AuthKey = authKey;
            RegisterId = registerId;
            TransType = transType;
            RefId = refId;
            TransNum = transNum;
            // Unlike the sale request, the tip is not added into the amount: amount 20 and tip 3.5
            // give "20.00" and "3.50".
            Amount = amount.ToString("0.00");
            Tip = tip.ToString("0.00");
            AcntLast4 = acntLast4;
            PaymentType = "Credit";
        }

        [XmlElement("registerId")]
        public string RegisterId { get; set; }
        [XmlElement("authKey")]
        public string AuthKey { get; set; }
        /// <summary>
        /// MerchantId and TicketNum are not set by the constructor and stay null, and so omitted,
        /// unless assigned.
        /// </summary>
        [XmlElement("merchantId")]
        public string MerchantId { get; set; }
        [XmlElement("transType")]
        public string TransType { get; set; }
        [XmlElement("amount")]
        public string Amount { get; set; }
        [XmlElement("tipAmount")]
        public string Tip { get; set; }
        [XmlElement("transNum")]
        public string TransNum { get; set; }
        [XmlElement("ticketNum")]
        public string TicketNum { get; set; }
        [XmlElement("acntLast4")]
        public string AcntLast4 { get; set; }
        [XmlElement("refId")]
        public string RefId { get; set; }
        [XmlElement("paymentType")]
        public string PaymentType { get; set; }
    }
}
