/*
 * Pairs a request to look up a transaction, using numeric type codes and a reference number, with
 * the reply fields it yields. Every reply value, amounts and counts included, is kept as a string
 * alongside the raw JsonResultString, so callers must parse numbers themselves. Neither class has
 * a constructor, so all reply fields start null.
 */
namespace BrineRex.Payment
{
    public class DisplayTransRequest
    {
        /// <summary>
        /// These type codes are ints whose meanings are not defined here.
        /// </summary>
        public int TransType { get; set; }
        public int EDCType { get; set; }
        public int CardType { get; set; }
        public string RefNum { get; set; }
        public int PaymentType { get; set; }
    }

    public class DisplayTransResponse
    {
        public string JsonResultString { get; set; }
        public string AMEXAmount { get; set; }
        public string AMEXCount { get; set; }
        public string ApprovedAmount { get; set; }
        public string PurchaseAmount { get; set; }
        public string TipAmount { get; set; }
        public string CashBackAmount { get; set; }
        public string SurchargeAmount { get; set; }
        public string AuthCode { get; set; }
        public string BatchNum { get; set; }
        public string BogusAccountNum { get; set; }
        public string CardType { get; set; }
        public string CardHolder { get; set; }
        public string EntryMethod { get; set; }
        public string Message { get; set; }
        public string RefNum { get; set; }
        public string ResultCode { get; set; }
        public string PaymentType { get; set; }
        public string ResultTxt { get; set; }
        public string TotalRecord { get; set; }
        public string ECRRefNum { get; set; }
        public string EDCType { get; set; }
        public string HostResponse { get; set; }
        public string HostCode { get; set; }
        public string Timestamp { get; set; }
    }
}
