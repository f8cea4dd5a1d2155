/*
 * Working record of one payment on an order. It carries terminal address and port, processor
 * response strings, an optional signature image, and the money split into Amount, Gratuity,
 * Cashback, Surcharge, Tender and Change. SaleOrderDto sums Gratuity and Surcharge over its
 * Payments, and ReportPaymentDto.ToPaymentDto builds instances of this class.
 */
using System;

namespace BrineRex.DtoModels
{
    public class PaymentDto
    {
        public PaymentDto()
        {
            // Time is a string stamped from the local clock as month/day/year with a 12-hour time
            // and AM/PM designator. The "/" and ":" separators and the designator follow the
            // current culture.
            Time = string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now);
            // AuthCode and AcctNo start empty rather than null, though a caller may still set them
            // to null.
            AuthCode = string.Empty;
            AcctNo = string.Empty;
        }

        public long PaymentId { get; set; }
        public string TerminalIPAddress { get; set; }
        public string TerminalPort { get; set; }
        public long OrderId { get; set; }
        public int LocalOrderId { get; set; }
        public string Time { get; set; }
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
        public string Ref { get; set; }
        public decimal Amount { get; set; }
        public decimal Gratuity { get; set; }
        public decimal Cashback { get; set; }
        public decimal Surcharge { get; set; }
        public decimal Tender { get; set; }
        public decimal Change { get; set; }
        public decimal Sales
        {
            get
            {
                // Sales is Amount minus every add-on; e.g. Amount 120, Gratuity 15, Cashback 20
                // and Surcharge 3 give 82.
                return Amount - Gratuity - Cashback - Surcharge;
            }
        }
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
        public byte[] SignatureImage { get; set; }

        public string GiftCardAccount { get; set; }

    }
}
