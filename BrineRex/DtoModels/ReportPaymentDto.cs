/*
 * Payment row for reports, with the processor fields, money amounts and terminal address of one
 * payment. It adds a short invoice number, a net amount and a tip flag for display. ToPaymentDto
 * copies the row into a new PaymentDto. Unlike PaymentDto, Time is a DateTime and Sales is a
 * stored value rather than computed.
 */
using System;

namespace BrineRex.DtoModels
{
    public class ReportPaymentDto
    {
        public ReportPaymentDto()
        {

        }
        public long PaymentId { get; set; }
        public long OrderId { get; set; }
        public DateTime Time { get; set; }
        public string PaymentType { get; set; }
        public string PaymentMethod { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string OperatorId { get; set; }
        public string UserTrace { get; set; }
        public string TranCode { get; set; }
        public string ServerCmdStatus { get; set; }
        public string ServerTextResponse { get; set; }
        public string InvoiceNo { get; set; }
        public string ShortInvoiceNo
        {
            get
            {
                if (!string.IsNullOrEmpty(this.InvoiceNo))
                {
                    // Up to 8 characters the number is kept whole; from 9 on, the first 9 are
                    // dropped. So "ABCDEFGHI123" gives "123", and a 9-character number gives an
                    // empty string.
                    return this.InvoiceNo.Length < 9 ? this.InvoiceNo : this.InvoiceNo.Substring(9) ?? "";
                }
                return string.Empty;
            }
        }
        public string Ref { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Surcharge comes off but gratuity and cashback stay in; e.g. Amount 103 with Surcharge 3
        /// gives 100.
        /// </summary>
        public decimal NetAmount { get { return this.Amount - this.Surcharge; } }
        public decimal Gratuity { get; set; }
        /// <summary>
        /// True only for a positive gratuity; zero or negative counts as no tips.
        /// </summary>
        public bool HasTips { get { return this.Gratuity > 0 ? true : false; } }
        public decimal Cashback { get; set; }
        public decimal Surcharge { get; set; }
        public decimal Sales { get; set; }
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

        public string ApplicationLabel { get; set; }
        public string PrintData { get; set; }

        public string TerminalIPAddress { get; set; }
        public string TerminalPort { get; set; }
        public decimal Tender { get; set; }
        public decimal Change { get; set; }

        public PaymentDto ToPaymentDto()
        {
            
            // The constructor stamps the current time and empties AuthCode and AcctNo. Both are
            // overwritten below, so null source values come through as null.
            PaymentDto paymentDto = new PaymentDto();
            paymentDto.OrderId = this.OrderId;
            paymentDto.AcctNo = AcctNo;
            paymentDto.AcqRefData = AcqRefData;
            paymentDto.Amount = this.Amount;
            paymentDto.ApplicationLabel = ApplicationLabel;
            paymentDto.AuthCode = AuthCode;
            paymentDto.CaptureStatus = CaptureStatus;
            paymentDto.CardType = CardType;
            paymentDto.Cashback = Cashback;
            paymentDto.Surcharge = Surcharge;
            paymentDto.Change = Change;
            paymentDto.EntryMethod = EntryMethod;
            paymentDto.Gratuity = this.Gratuity;
            paymentDto.InvoiceNo = InvoiceNo;
            paymentDto.MerchantId = MerchantId;
            paymentDto.OperatorId = OperatorId;
            paymentDto.OrderId = OrderId;
            paymentDto.PaymentId = PaymentId;
            paymentDto.PaymentMethod = PaymentMethod;
            paymentDto.PaymentType = PaymentType;
            paymentDto.PrintData = PrintData;
            paymentDto.ProcessData = ProcessData;
            paymentDto.RecordNo = RecordNo;
            paymentDto.Ref = Ref;
            paymentDto.ServerCmdStatus = ServerCmdStatus;
            paymentDto.ServerDate = ServerDate;
            paymentDto.ServerTextResponse = ServerTextResponse;
            paymentDto.ServerTime = ServerTime;
            paymentDto.Tender = this.Tender;
            paymentDto.TerminalId = TerminalId;
            paymentDto.TerminalIPAddress = TerminalIPAddress;
            paymentDto.TerminalPort = TerminalPort;
            // Turns the stored DateTime into the same text layout the PaymentDto constructor uses,
            // replacing its current-time stamp.
            paymentDto.Time = string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", Time);
            paymentDto.TranCode = TranCode;
            paymentDto.UserTrace = UserTrace;

            // Sales is not copied; PaymentDto computes it from Amount, Gratuity, Cashback and
            // Surcharge, which may differ from the stored value. LocalOrderId, SignatureImage and
            // GiftCardAccount keep their defaults.
            return paymentDto;
        }
    }
}
