// Stand-in for the PAX POSLink2 SDK, namespace POSLink2.Batch: BatchClose as PoslinkStandard.cs uses it. No
// terminal is connected: it answers NO_TERMINAL with an empty response.
using POSLink2.Transaction;

namespace POSLink2.Batch
{
    public class BatchCommands
    {
        public ExecutionResult BatchClose(BatchCloseReq request, out BatchCloseRsp response)
        {
            response = new BatchCloseRsp();
            return ExecutionResult.NoTerminal();
        }
    }

    public class BatchCloseReq
    {
    }

    public class BatchCloseRsp
    {
        public string ResponseCode { get; set; }

        public string TotalAmount { get; set; }

        public string TotalCount { get; set; }

        public HostRsp HostInformation { get; set; } = new HostRsp();
    }
}
