/*
 * Holds the totals reported when a batch is closed, with identifiers as strings, item counts as
 * int and money amounts mostly as decimal. The class does no arithmetic, so net figures are stored
 * exactly as given and nothing here checks them against the purchase and return amounts.
 */
namespace BrineRex.Payment
{
    public class BatchClose
    {
        public string MerchantID { get; set; }
        public string OperatorID { get; set; }
        public string BatchNo { get; set; }
        /// <summary>
        /// Total items in the batch. Nothing here ties it to the sum of the per-card counts below.
        /// </summary>
        public int BatchItemCount { get; set; }
        public decimal NetBatchTotal { get; set; }
        public int CreditPurchaseCount { get; set; }
        public decimal CreditPurchaseAmount { get; set; }
        public int CreditReturnCount { get; set; }
        public decimal CreditReturnAmount { get; set; }
        public int DebitPurchaseCount { get; set; }
        public decimal DebitPurchaseAmount { get; set; }
        public int DebitReturnCount { get; set; }
        public decimal DebitReturnAmount { get; set; }
        public string ControlNo { get; set; }
        public int NetEBTAmount { get; set; }
        public decimal EBTReturnAmount { get; set; }
        public decimal EBTPurchaseAmount { get; set; }
        public int EBTCount { get; set; }
        public decimal NetDebitAmount { get; set; }
        public int DebitCount { get; set; }
        public decimal NetCreditAmount { get; set; }
        public int CreditCount { get; set; }
    }
}
