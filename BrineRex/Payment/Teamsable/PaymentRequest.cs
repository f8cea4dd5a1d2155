/*
 * Shapes the body of a card sale request. PaymentRequest wraps a single Sale, and its constructor
 * creates that Sale so callers can fill request.Sale fields straight away. Money values (Amount,
 * subtotal, tax, Tip) are strings. qty is an int and IncludeTechFee a bool, so each stays 0 or
 * false unless set.
 */
namespace BrineRex.Payment.Teamsable
{
    public class PaymentRequest
    {
        public PaymentRequest()
        {
            Sale = new Sale();
        }
        public Sale Sale { get; set; }
    }

    /// <summary>
    /// Sale holds card data in several alternative fields: CardNumber with ExpirationDate and CVV2,
    /// the three track fields, and EmvData. This class requires none of them and checks nothing.
    /// </summary>
    public class Sale
    {
        public string AddressLine1 { get; set; }
        public string Amount { get; set; }
        public string CardDataSource { get; set; }
        public string CardEntMeth { get; set; }
        public string CardId { get; set; }
        public string CardNumber { get; set; }
        public string City { get; set; }
        public string CVV2 { get; set; }
        public string EmvData { get; set; }
        public string Encryption { get; set; }
        public string ExpirationDate { get; set; }
        public bool IncludeTechFee { get; set; }
        public string KSN { get; set; }
        public string orderID { get; set; }
        public string print { get; set; }      
        public int qty { get; set; }
        public string State { get; set; }
        public string subtotal { get; set; }
        public string tax { get; set; }
        public string Tip { get; set; }
        public string TokenRequired { get; set; }
        public string Track1Data { get; set; }
        public string Track2Data { get; set; }
        public string Track3Data { get; set; }
        public string Zip { get; set; }
    }
}
