/*
 * Builds a batch settlement request with mode "0", code "9" and settlement confirmation on; it
 * carries no amount.
 */
namespace BrineRex.Payment.Valor
{
    public class SettlementRequest : ValorRequest
    {
        public SettlementRequest()
        {
            TRAN_MODE = "0";
            TRAN_CODE = "9";
            SETTLE_CONFIRMATION = "1";
            PAPER_RECEIPT = "2";
        }
    }
}
