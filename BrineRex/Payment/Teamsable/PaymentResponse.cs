/*
 * Models the reply to a card sale. PaymentResponse carries a Transaction plus top-level error and
 * message strings. Its constructor creates the Transaction, so response.transaction is not null
 * unless a deserializer or caller assigns null to it. Amounts in Transaction (amount,
 * subtotalAmount, taxAmount, tipAmount, techFeeAmount) are strings, and qty is a string here
 * although Sale.qty is an int.
 */
namespace BrineRex.Payment.Teamsable
{
    public class PaymentResponse
    {
        public PaymentResponse()
        {
            transaction = new Transaction();
        }
        public Transaction transaction { get; set; }
        public string error { get; set; }
        public string message { get; set; }
    }

    public class Transaction
    {
        public string ac { get; set; }
        public string address { get; set; }
        public string aid { get; set; }
        public string amount { get; set; }
        public string appLabelName { get; set; }
        public string approval { get; set; }
        public bool clCVMSignature { get; set; }
        public string command { get; set; }
        public string cvv2 { get; set; }
        public string emvTransactionStatus { get; set; }
        public bool isGiftCard { get; set; }
        public bool isMSDMode { get; set; }
        public string maskedPAN { get; set; }
        public bool noCVMMethod { get; set; }
        public bool online { get; set; }
        public bool onlineApproved { get; set; }
        public string onlineTransId { get; set; }
        public string orderID { get; set; }
        public bool pinEntered { get; set; }
        public string posInputType { get; set; }
        public string cardBrand { get; set; }
        public string qty { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword serve as the property name, so the member is named ref;
        /// it is an int and stays 0 when not set.
        /// </summary>
        public int @ref { get; set; }
        public string subtotalAmount { get; set; }
        public string taxAmount { get; set; }
        public string techFeeAmount { get; set; }
        public string tipAmount { get; set; }
        public string track2Data { get; set; }
        public string trans_date { get; set; }
        public string tsi { get; set; }
        public string tvr { get; set; }
        public string zipCode { get; set; }
        public string card_payment_type { get; set; }
    }
}
