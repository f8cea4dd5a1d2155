namespace BrineRex.Payment.SPin
{
    /// <summary>
    /// A sale sent as JSON to the web gateway; null fields are left out.
    /// </summary>
    public class OnlineTransactionRequest
    {
        public string Merchant { get; set; }
        public string Token { get; set; }
        public string ReferenceId { get; set; }
        public decimal SaleAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal CashBackAmount { get; set; }
        public OnlineTransactionPrintMode PrintMode { get; set; }
    }

    /// <summary>
    /// Which receipts the terminal prints for an online sale.
    /// </summary>
    public enum OnlineTransactionPrintMode
    {
        PrintTerminalNone,
        PrintTerminalNoSignatureRequired,
        PrintTerminalBoth
    }
}
