namespace BrineRex.Payment.SPin
{
    /// <summary>
    /// The web gateway's JSON reply to an online sale. ResultCode 0 means approved.
    /// </summary>
    public class TransactionResponse
    {
        public int ResultCode { get; set; }
        public string Status { get; set; }
        public string AuthCode { get; set; }
        public string CardHolder { get; set; }
        public string CardType { get; set; }
        public string EntryType { get; set; }
        public string Last4Digits { get; set; }
        public string TransNo { get; set; }
        public decimal AuthorizedAmount { get; set; }
        public decimal BaseAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal FeeAmount { get; set; }
    }
}
