/*
 * Holds one report result entirely as strings, mixing details of a single record, such as RefNum
 * and AuthCode, with totals for each tender and each card brand. TotalRecord and RecordNumber are
 * text too, so stepping through records means parsing them first.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class ReportResponse
    {
        /// <summary>
        /// Here the lower-case resultCode and resultTxt come before their upper-case twins, but
        /// they are still separate properties, so filling one leaves the other null.
        /// </summary>
        public string resultCode { get; set; }
        public string ResultCode { get; set; }
        public string resultTxt { get; set; }
        public string ResultTxt { get; set; }
        /// <summary>
        /// EDCType, CardType and PaymentType are strings here, although ReportRequest has the same
        /// names as ints, so matching a reply to its request needs a conversion, for example
        /// comparing 1 with "1".
        /// </summary>
        public string EDCType { get; set; }
        public string TotalRecord { get; set; }
        public string RecordNumber { get; set; }
        public string PaymentType { get; set; }
        public string OrigPaymentType { get; set; }
        public string HostTraceNum { get; set; }
        public string BatchNum { get; set; }
        public string AuthCode { get; set; }
        public string HostCode { get; set; }
        public string HostResponse { get; set; }
        public string Message { get; set; }
        public string ApprovedAmount { get; set; }
        public string RemainingBalance { get; set; }
        public string ExtraBalance { get; set; }
        public string BogusAccountNum { get; set; }
        public string CardType { get; set; }
        public string CvResponse { get; set; }
        public string RefNum { get; set; }
        public string ECRRefNum { get; set; }
        public string Timestamp { get; set; }
        public string ClerkID { get; set; }
        public string ShiftID { get; set; }
        public string ReportType { get; set; }
        /// <summary>
        /// Tender totals come as Count and Amount pairs in text, the same set that BatchResponse
        /// carries, so both classes can be read the same way.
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
        public string ExtData { get; set; }
        public string TransTotal { get; set; }
        /// <summary>
        /// Card brand totals list all the Amount properties first and then all the Count
        /// properties, while the fleet group from VisaFleetCount onward switches the order within
        /// some pairs.
        /// </summary>
        public string VisaAmount { get; set; }
        public string MasterCardAmount { get; set; }
        public string AMEXAmount { get; set; }
        public string DinersAmount { get; set; }
        public string DiscoverAmount { get; set; }
        public string JCBAmount { get; set; }
        public string enRouteAmount { get; set; }
        public string ExtendedAmount { get; set; }
        public string VisaCount { get; set; }
        public string MasterCardCount { get; set; }
        public string AMEXCount { get; set; }
        public string DinersCount { get; set; }
        public string DiscoverCount { get; set; }
        public string JCBCount { get; set; }
        public string enRouteCount { get; set; }
        public string ExtendedCount { get; set; }
        public string VisaFleetCount { get; set; }
        public string VisaFleetAmount { get; set; }
        public string MasterCardFleetAmount { get; set; }
        public string MasterCardFleetCount { get; set; }
        public string FleetOneAmount { get; set; }
        public string FleetOneCount { get; set; }
        public string FleetwideAmount { get; set; }
        public string FleetwideCount { get; set; }
        public string FuelmanCount { get; set; }
        public string FuelmanAmount { get; set; }
        public string GascardAmount { get; set; }
        public string GascardCount { get; set; }
        public string VoyagerAmount { get; set; }
        public string VoyagerCount { get; set; }
        public string WrightExpressAmount { get; set; }
        public string WrightExpressCount { get; set; }
        /// <summary>
        /// InvNum stands alone after all the totals and, like every other value here, is text.
        /// </summary>
        public string InvNum { get; set; }
    }
}
