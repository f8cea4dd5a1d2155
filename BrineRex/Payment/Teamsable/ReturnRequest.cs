/*
 * Describes a card refund. ReturnRequest wraps one Return, created in the constructor so its
 * fields can be set at once, and TransactionID carries the identifier of the earlier transaction.
 * ReturnResponse declares no members, so it holds no data from a reply.
 */
namespace BrineRex.Payment.Teamsable
{
    public class ReturnRequest
    {
        public ReturnRequest()
        {
            Return = new Return();
        }
        public Return Return { get; set; }
    }

    public class Return
    {
        public string Amount { get; set; }
        public string CardDataSource { get; set; }
        public string KSN { get; set; }
        public string orderID { get; set; }
        public string CardNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ExpirationDate { get; set; }
        public string CVV2 { get; set; }
        public string Track1Data { get; set; }
        public string Track2Data { get; set; }
        public string Track3Data { get; set; }
        public string TransactionID { get; set; }
        public string print { get; set; }
    }

    public class ReturnResponse
    {
        public ReturnResponse()
        {
        }
    }
}
