/*
 * Pairs a CmdResponse with a TranResponse; the constructor creates both, so neither starts null.
 */
namespace BrineRex.Payment
{
    public class AdjustByRecordNoResponse
    {
        public AdjustByRecordNoResponse()
        {
            CmdResponse = new CmdResponse();
            TranResponse = new TranResponse();
        }

        public CmdResponse CmdResponse { get; set; }
        public TranResponse TranResponse { get; set; }
    }
}
