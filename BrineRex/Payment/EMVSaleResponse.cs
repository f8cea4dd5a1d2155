/*
 * Sale reply holding command and transaction parts, receipt text that starts as an empty string,
 * and signature image bytes that stay null until set.
 */
namespace BrineRex.Payment
{
    public class EMVSaleResponse
    {
        public EMVSaleResponse()
        {
            CmdResponse = new CmdResponse();
            TranResponse = new TranResponse();
            PrintData = string.Empty;
        }

        public CmdResponse CmdResponse { get; set; }
        public TranResponse TranResponse { get; set; }

        public string PrintData { get; set; }

        public byte[] SignatureImage { get; set; }
    }
}
