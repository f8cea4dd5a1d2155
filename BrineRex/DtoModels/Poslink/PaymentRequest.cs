/*
 * Carries a payment request in which only TenderType and TransType are ints, defaulting to 0, and
 * every amount, reference and address field is a string defaulting to null.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class PaymentRequest
    {
        public int TenderType { get; set; }
        public int TransType { get; set; }
        /// <summary>
        /// Amount and the other money fields are text, so nothing here enforces decimal places or
        /// rounding, and a value such as 12.5 must be formatted by the caller before it is
        /// assigned.
        /// </summary>
        public string Amount { get; set; }
        public string CashBackAmt { get; set; }
        public string ClerkID { get; set; }
        public string Zip { get; set; }
        public string TipAmt { get; set; }
        public string TaxAmt { get; set; }
        public string Street { get; set; }
        public string Street2 { get; set; }
        public string SurchargeAmt { get; set; }
        public string ServerID { get; set; }
        public string AutoSubmit { get; set; }
        public string PONum { get; set; }
        public string OrigRefNum { get; set; }
        public string Misc3Amt { get; set; }
        public string Misc2Amt { get; set; }
        public string Misc1Amt { get; set; }
        public string MerchantKey { get; set; }
        public string InvNum { get; set; }
        public string ECRRefNum { get; set; }
        public string ECRTransID { get; set; }
        public string OrigECRRefNum { get; set; }
        public string AuthCode { get; set; }
        public string ExtData { get; set; }
        public string FuelAmt { get; set; }
    }
}
