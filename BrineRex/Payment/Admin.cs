/*
 * Groups connection and terminal settings with batch totals split into credit, debit and EBT
 * figures. Every member is an independent settable property, so nothing here computes one figure
 * from another or checks them against each other.
 */
namespace BrineRex.Payment
{
    public class Admin
    {
        /// <summary>
        /// Ports and identifiers are held as strings, not numbers.
        /// </summary>
        public string HostOrIP { get; set; }
        public string IpPort { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string OperatorID { get; set; }
        public string UserTrace { get; set; }
        public string TranType { get; set; }
        public string TranCode { get; set; }
        public string SecureDevice { get; set; }
        public string ComPort { get; set; }
        public string SequenceNo { get; set; }
        public string PinPadIpAddress { get; set; }
        public string PinPadIpPort { get; set; }

        /// <summary>
        /// Net amounts are stored as given; no member here derives them from the matching purchase
        /// and return fields.
        /// </summary>
        public string BatchNo { get; set; }
        public int BatchItemCount { get; set; }
        public decimal NetBatchTotal { get; set; }
        public int CreditPurchaseCount { get; set; }
        public int CreditCount { get; set; }
        public decimal CreditPurchaseAmount { get; set; }
        public int CreditReturnCount { get; set; }
        public decimal CreditReturnAmount { get; set; }
        public decimal NetCreditAmount { get; set; }

        public int DebitCount { get; set; }
        public int DebitPurchaseCount { get; set; }
        public decimal DebitPurchaseAmount { get; set; }
        public int DebitReturnCount { get; set; }
        public decimal DebitReturnAmount { get; set; }
        public decimal NetDebitAmount { get; set; }

        /// <summary>
        /// EBT has a single count, unlike credit and debit, which also split purchase and return
        /// counts.
        /// </summary>
        public int EBTCount { get; set; }
        public decimal EBTPurchaseAmount { get; set; }
        public decimal EBTReturnAmount { get; set; }
        public decimal NetEBTAmount { get; set; }
    }
}
