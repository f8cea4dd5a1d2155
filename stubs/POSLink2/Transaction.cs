// Stand-in for the PAX POSLink2 SDK, namespace POSLink2.Transaction: DoCredit and its request and response as
// PoslinkStandard.cs uses them. No terminal is connected: DoCredit answers NO_TERMINAL with an empty response.
using POSLink2.Const;

namespace POSLink2.Transaction
{
    /// <summary>
    /// DoCredit ignores its request, so no sale, refund, void or adjustment is sent or recorded.
    /// Its response has every nested object present but every string, including ResponseCode,
    /// HostResponseCode and AuthCode, null, where the real SDK takes them from the terminal and
    /// host.
    /// </summary>
    public class TransactionCommands
    {
        public ExecutionResult DoCredit(DoCreditReq request, out DoCreditRsp response)
        {
            response = new DoCreditRsp();
            return ExecutionResult.NoTerminal();
        }
    }

    public class DoCreditReq
    {
        public TransType TransactionType { get; set; }

        public AmountReq AmountInformation { get; set; } = new AmountReq();

        public TraceReq TraceInformation { get; set; } = new TraceReq();

        public TransactionBehavior TransactionBehavior { get; set; }
    }

    public class AmountReq
    {
        public string TransactionAmount { get; set; }

        public string TipAmount { get; set; }

        public string CashBackAmount { get; set; }
    }

    public class TraceReq
    {
        public string EcrRefNum { get; set; }

        public string OrigRefNum { get; set; }
    }

    public class TransactionBehavior
    {
        public string ReceiptPrintFlag { get; set; }
    }

    public class DoCreditRsp
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public AmountRsp AmountInformation { get; set; } = new AmountRsp();

        public HostRsp HostInformation { get; set; } = new HostRsp();

        public TraceRsp TraceInformation { get; set; } = new TraceRsp();

        public AccountRsp AccountInformation { get; set; } = new AccountRsp();

        public PaymentTransInfoRsp PaymentTransInfo { get; set; } = new PaymentTransInfoRsp();

        public PaymentEmvTagRsp PaymentEmvTag { get; set; } = new PaymentEmvTagRsp();
    }

    public class AmountRsp
    {
        public string ApproveAmount { get; set; }

        public string TipAmount { get; set; }

        public string CashBackAmount { get; set; }

        public string MerchantFee { get; set; }
    }

    public class HostRsp
    {
        public string AuthCode { get; set; }

        public string HostResponseCode { get; set; }

        public string HostResponseMessage { get; set; }

        public string HostDetailedMessage { get; set; }

        public string BatchNumber { get; set; }
    }

    public class TraceRsp
    {
        public string EcrRefNum { get; set; }

        public string RefNum { get; set; }

        public string TimeStamp { get; set; }
    }

    public class AccountRsp
    {
        public string Account { get; set; }

        public string CardHolder { get; set; }

        public string CardType { get; set; }

        public string EntryMode { get; set; }
    }

    public class PaymentTransInfoRsp
    {
        public string EdcType { get; set; }
    }

    public class PaymentEmvTagRsp
    {
        public string AppLabel { get; set; }

        public string Aid { get; set; }
    }
}
