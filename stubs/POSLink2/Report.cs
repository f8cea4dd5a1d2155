// Stand-in for the PAX POSLink2 SDK, namespace POSLink2.Report: the local total and detail reports as
// PoslinkStandard.cs uses them. No terminal is connected: they answer NO_TERMINAL with empty responses.
using POSLink2.Const;
using POSLink2.Transaction;

namespace POSLink2.Report
{
    /// <summary>
    /// Both reports ignore their request. The nested Totals, amount, account, host and trace
    /// objects exist, but every string in them, and ResponseCode, stays null, where the real SDK
    /// fills them from the terminal.
    /// </summary>
    public class ReportCommands
    {
        public ExecutionResult LocalTotalReport(LocalTotalReportReq request, out LocalTotalReportRsp response)
        {
            response = new LocalTotalReportRsp();
            return ExecutionResult.NoTerminal();
        }

        public ExecutionResult LocalDetailReport(LocalDetailReportReq request, out LocalDetailReportRsp response)
        {
            response = new LocalDetailReportRsp();
            return ExecutionResult.NoTerminal();
        }
    }

    public class LocalTotalReportReq
    {
        public EdcType EdcType { get; set; }
    }

    public class LocalTotalReportRsp
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public TotalsRsp Totals { get; set; } = new TotalsRsp();
    }

    public class TotalsRsp
    {
        public EdcTotalsRsp CreditTotals { get; set; } = new EdcTotalsRsp();

        public EdcTotalsRsp DebitTotals { get; set; } = new EdcTotalsRsp();
    }

    public class EdcTotalsRsp
    {
        public string SaleCount { get; set; }

        public string SaleAmount { get; set; }

        public string ReturnCount { get; set; }

        public string ReturnAmount { get; set; }
    }

    public class LocalDetailReportReq
    {
        public EdcType EdcType { get; set; }

        public TransType TransactionType { get; set; }

        public string OrigRefNum { get; set; }
    }

    public class LocalDetailReportRsp
    {
        public string ResponseCode { get; set; }

        public string TotalRecord { get; set; }

        public EdcType EdcType { get; set; }

        public AmountRsp AmountInformation { get; set; } = new AmountRsp();

        public AccountRsp AccountInformation { get; set; } = new AccountRsp();

        public HostRsp HostInformation { get; set; } = new HostRsp();

        public TraceRsp TraceInformation { get; set; } = new TraceRsp();
    }
}
