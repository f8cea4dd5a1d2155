/*
 * Holds the details of one pre-authorisation: terminal and merchant identifiers, the order it
 * belongs to, card and authorisation results, the amount and free-text notes. It has no behaviour,
 * and every property defaults to null, 0 or 0m.
 */
namespace BrineRex.Payment
{
    public class PreAuth
    {
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string RecordNo { get; set; }
        public string TerminalIPAddress { get; set; }
        public string TerminalPort { get; set; }
        public string OperatorId { get; set; }
        public string OrderNumber { get; set; }
        public long OrderId { get; set; }
        public string CardType { get; set; }
        public string AcctNo { get; set; }
        public string ProcessData { get; set; }
        public string AuthCode { get; set; }
        public string EntryMethod { get; set; }
        public string Time { get; set; }
        public decimal Amount { get; set; }
        public string CustomerName { get; set; }
        public string Notes { get; set; }

    }
}
