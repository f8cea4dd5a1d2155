/*
 * Holds a batch response entirely as strings, including the counts and amounts for each tender, so
 * any arithmetic needs parsing first.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class BatchResponse
    {
        /// <summary>
        /// ResultCode and resultCode are separate properties that differ only in case, as are
        /// ResultTxt and resultTxt, so setting one spelling leaves the other null.
        /// </summary>
        public string ResultCode { get; set; }
        public string resultCode { get; set; }
        public string ResultTxt { get; set; }
        public string resultTxt { get; set; }
        /// <summary>
        /// Each tender has a Count and Amount pair held as text, such as CreditCount and
        /// CreditAmount, so adding amounts together means parsing each one.
        /// </summary>
        public string CreditCount { get; set; }
        public string CreditAmount { get; set; }
        public string DebitCount { get; set; }
        public string DebitAmount { get; set; }
        public string EBTCount { get; set; }
        public string EBTAmount { get; set; }
        public string GiftCount { get; set; }
        public string GiftAmount { get; set; }
        public string LoyaltyCount { get; set; }
        public string LoyaltyAmount { get; set; }
        public string CashCount { get; set; }
        public string CashAmount { get; set; }
        public string CHECKCount { get; set; }
        public string CHECKAmount { get; set; }
        public string Timestamp { get; set; }
        public string TID { get; set; }
        public string MID { get; set; }
        public string HostTraceNum { get; set; }
        public string BatchNum { get; set; }
        public string AuthCode { get; set; }
        public string HostCode { get; set; }
        public string HostResponse { get; set; }
        public string Message { get; set; }
        public string ExtData { get; set; }
        /// <summary>
        /// The SAF figures fall into total, uploaded, failed and deleted groups, but the failed
        /// group's amount is named SAFFailedTotal rather than ending in Amount.
        /// </summary>
        public string SAFTotalCount { get; set; }
        public string SAFTotalAmount { get; set; }
        public string SAFUploadedCount { get; set; }
        public string SAFUploadedAmount { get; set; }
        public string SAFFailedCount { get; set; }
        public string SAFFailedTotal { get; set; }
        public string SAFDeletedCount { get; set; }
        public string BatchFailedRefNum { get; set; }
        public string BatchFailedCount { get; set; }
    }
}
