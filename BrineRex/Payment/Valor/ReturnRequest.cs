/*
 * Builds a refund request with mode "1" and code "5". The amount becomes whole cents by
 * truncation, so 12.345 is sent as "1234".
 */
namespace BrineRex.Payment.Valor
{
    public class ReturnRequest : ValorRequest
    {
        public ReturnRequest(decimal amount)
        {
            TRAN_MODE = "1";
            TRAN_CODE = "5";
            SIGNATURE = "1";
            PAPER_RECEIPT = "2";
            AMOUNT = ((int)(amount * 100)).ToString();
        }
    }
}
