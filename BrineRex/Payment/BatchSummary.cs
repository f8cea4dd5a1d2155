/*
 * Holds batch totals in much the same shape as BatchClose, with counts as int and amounts as
 * decimal. It only stores values: net amounts such as NetCreditAmount are not computed from the
 * purchase and return amounts here, so whoever fills it must supply them.
 */
namespace BrineRex.Payment
{
    public class BatchSummary
    {
        public string MerchantID { get; set; }
        public string OperatorID { get; set; }
        public string BatchNo { get; set; }
        /// <summary>
        /// Total items in the batch, kept exactly as assigned.
        /// </summary>
        public int BatchItemCount { get; set; }
        public decimal NetBatchTotal { get; set; }
        public int CreditPurchaseCount { get; set; }
        public decimal CreditPurchaseAmount { get; set; }
        public int CreditReturnCount { get; set; }
        public decimal CreditReturnAmount { get; set; }
        public decimal NetCreditAmount { get; set; }
        public int DebitPurchaseCount { get; set; }
        public decimal DebitPurchaseAmount { get; set; }
        public int DebitReturnCount { get; set; }
        public decimal DebitReturnAmount { get; set; }
        public decimal NetDebitAmount { get; set; }
        public decimal EBTPurchaseAmount { get; set; }
        public decimal EBTReturnAmount { get; set; }
        public decimal NetEBTAmount { get; set; }
        public int CreditCount { get; set; }
        public int EBTCount { get; set; }
        public int DebitCount { get; set; }
    }
}
