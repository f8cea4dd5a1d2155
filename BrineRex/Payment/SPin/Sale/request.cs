/*
 * Models a sale request that XmlSerializer writes under a "request" root element. The constructors
 * fill in the credentials, a reference id and amounts formatted as two-decimal strings. Callers
 * set the remaining properties directly. Because amounts are stored as strings, the XML carries
 * exactly the formatted text rather than a serializer-chosen number format.
 */
using System;
using System.Xml.Serialization;

namespace BrineRex.Payment.SPin.Sale
{
    [XmlRoot(ElementName = "request")]
    public class request
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// reading XML.
        /// </summary>
        public request()
        {
        }

        public request(string authKey, string registerId, string paymentType, string transType, string refId, decimal amount, decimal tip, decimal cashback)
        {
            AuthKey = authKey;
            RegisterId = registerId;
            PaymentType = paymentType;
            TransType = transType;
            // An id without a hyphen gets the current second appended, so "1042" at second 7
            // becomes "1042-7", while "1042-3" is kept as is. A null refId throws here.
            RefId = refId.Contains("-") ? refId : refId + "-" + DateTime.Now.Second;
            // The ticket number keeps the refId exactly as passed, without the seconds suffix.
            TicketNum = refId;
            // The amount sent is the total of all three values: 10.00 plus tip 2.50 plus cashback
            // 0 gives "12.50". Tip and cashback are also sent in their own elements.
            Amount = (amount + tip + cashback).ToString("0.00");
            Tip = tip.ToString("0.00");
            CashbackAmount = cashback.ToString("0.00");
        }
        public request(string authKey, string registerId, string paymentType, string transType, string refId, decimal amount)
        {
            AuthKey = authKey;
            RegisterId = registerId;
            PaymentType = paymentType;
            TransType = transType;
            RefId = refId.Contains("-") ? refId : refId + "-" + DateTime.Now.Second;
            TicketNum = refId;
            // Tip and cashback stay null here, so XmlSerializer leaves their elements out.
            Amount = amount.ToString("0.00");
        }
        

        [XmlElement("registerId")]
        public string RegisterId { get; set; }
        [XmlElement("tpn")]
        public string TPN { get; set; }
        [XmlElement("authKey")]
        public string AuthKey { get; set; }
        [XmlElement("merchantId")]
        public string MerchantId { get; set; }
        [XmlElement("paymentType")]
        public string PaymentType { get; set; }
        [XmlElement("transType")]
        public string TransType { get; set; }
        [XmlElement("amount")]
        public string Amount { get; set; }
        [XmlElement("tipAmount")]
        public string Tip { get; set; }
        [XmlElement("cashbackAmount")]
        public string CashbackAmount { get; set; }
        [XmlElement("invNum")]
        public string InvNum { get; set; }
        [XmlElement("ticketNum")]
        public string TicketNum { get; set; }
        [XmlElement("refId")]
        public string RefId { get; set; }
        [XmlElement("printReceipt")]
        public string PrintReceipt { get; set; }
        [XmlElement("frequency")]
        public string Frequency { get; set; }
        [XmlElement("token")]
        public string Token { get; set; }
        [XmlElement("sigCapture")]
        public string SigCapture { get; set; }
        [XmlElement("cust1")]
        public string Cust1 { get; set; }
        [XmlElement("cust2")]
        public string Cust2 { get; set; }
        [XmlElement("cust3")]
        public string Cust3 { get; set; }
        /// <summary>
        /// As an int, Alert is always written, as 0 when unset, whereas null string properties are
        /// omitted.
        /// </summary>
        [XmlElement("alert")]
        public int Alert { get; set; }
    }
}
