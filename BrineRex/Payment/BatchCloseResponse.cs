/*
 * Batch-close reply pairing a command status with batch totals. The constructor creates both
 * parts, so neither starts null.
 */
namespace BrineRex.Payment
{
    public class BatchCloseResponse
    {
        public BatchCloseResponse()
        {
            CmdResponse = new CmdResponse();
            BatchClose = new BatchClose();
        }

        public CmdResponse CmdResponse { get; set; }
        public BatchClose BatchClose { get; set; }
    }
}
