/*
 * Builds a void for a transaction number. The text is parsed as an int, so "0042" is sent as "42"
 * and non-numeric or null input as "0".
 */
namespace BrineRex.Payment.Valor
{
    public class VoidRequest : ValorRequest
    {
        private int _transactionNumber;

        public VoidRequest(string transactionNumber)
        {
            int.TryParse(transactionNumber, out _transactionNumber);
            TRAN_MODE = "0";
            TRAN_CODE = "2";
            TRAN_NO = _transactionNumber.ToString();
            VOID_CONFIRMATION = "1";
            PAPER_RECEIPT = "2";
            MOBILE_ENTRY = "0";
        }
    }
}
