/*
 * Plain record of one payment adjustment: identifier, trace and status strings, Amount and
 * Gratuity, and card and receipt fields. Unlike PaymentDto, Time is a DateTime and there is a
 * ReturnNo, while there is no Cashback, Surcharge or computed Sales. Nothing here validates or
 * parses the strings.
 */
using System;

namespace BrineRex.DtoModels
{
    public class PaymentAdjustDto
    {
        /// <summary>
        /// Long key referring to a payment; the class holds no reference to the payment object
        /// itself.
        /// </summary>
        public long BasePaymentId { get; set; }
      
        public DateTime Time { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string OperatorId { get; set; }
        public string UserTrace { get; set; }
        public string TranCode { get; set; }
        public string ServerCmdStatus { get; set; }
        public string ServerTextResponse { get; set; }
        public string InvoiceNo { get; set; }
        public string ReturnNo { get; set; }
        public string Ref { get; set; }
        public decimal Amount { get; set; }
        public decimal Gratuity { get; set; }
        public string CardType { get; set; }
        public string AuthCode { get; set; }
        public string AcctNo { get; set; }
        public string CaptureStatus { get; set; }
        public string AcqRefData { get; set; }
        public string ProcessData { get; set; }
        public string RecordNo { get; set; }
        public string EntryMethod { get; set; }
        public string ServerDate { get; set; }
        public string ServerTime { get; set; }

        /// <summary>
        /// Card verification and receipt fields stored as plain strings with no decoding here.
        /// </summary>
        public string ApplicationLabel { get; set; }
        public string AID { get; set; }
        public string TVR { get; set; }
        public string IAD { get; set; }
        public string TSI { get; set; }
        public string ARC { get; set; }
        public string CVM { get; set; }
        public string CVVResult { get; set; }
        public string AVSResult { get; set; }
        public string PrintData { get; set; }
    }
}
