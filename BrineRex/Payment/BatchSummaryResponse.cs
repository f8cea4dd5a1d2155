/*
 * Batch-summary reply pairing a command status with the summary totals. The constructor creates
 * both parts, so neither starts null.
 */
namespace BrineRex.Payment
{
    public class BatchSummaryResponse
    {
        public BatchSummaryResponse()
        {
            CmdResponse = new CmdResponse();
            BatchSummary = new BatchSummary();
        }

        public CmdResponse CmdResponse { get; set; }
        public BatchSummary BatchSummary { get; set; }
    }
}
