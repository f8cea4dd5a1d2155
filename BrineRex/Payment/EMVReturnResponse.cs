/*
 * Return reply with its command and transaction parts created up front. PrintData is left null,
 * unlike EMVSaleResponse, which starts it as an empty string.
 */
namespace BrineRex.Payment
{
    public class EMVReturnResponse
    {
        public EMVReturnResponse()
        {
            CmdResponse = new CmdResponse();
            TranResponse = new TranResponse();
        }

        public CmdResponse CmdResponse { get; set; }
        public TranResponse TranResponse { get; set; }
        public string PrintData { get; set; }
    }
}
