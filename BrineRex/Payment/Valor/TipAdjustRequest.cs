/*
 * Builds a tip adjustment for an existing transaction. TRAN_NO is taken from transactionNumber as
 * given, and the tip becomes whole cents by truncation, so 2.50 is sent as "250".
 */
namespace BrineRex.Payment.Valor
{
    public class TipAdjustRequest : ValorRequest
    {
        public TipAdjustRequest(decimal tipAmount, string transactionNumber)
        {
            TRAN_MODE = "0";
            TRAN_CODE = "20";
            TRAN_NO = transactionNumber;
            TIP_CONFIRMATION = "0";
            AMT_CONFIRM = "0";
            WARNING_CONFIRM = "1";
            PAPER_RECEIPT = "3";
            TIP_AMOUNT = ((int)(tipAmount * 100)).ToString();
        }
    }
}
