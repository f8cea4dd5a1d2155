/*
 * Data classes for the results a card terminal returns. PaxResponse groups top-level status text
 * with nested host, amount, account, trace, report-total and batch-close sections, and
 * PaxDisplayTransResponse reuses four of those sections for a single displayed transaction.
 * PaxResponse, HostInfo, AccountInfo and TraceInfo start each string as empty, and the two
 * response classes create their section objects in their constructors. As a result, consumers can
 * read nested fields on a fresh instance without null checks. The report classes store counts and
 * amounts as ints, while AmountInfo uses decimals.
 */
using System;

namespace BrineRex.Payment
{
    public class PaxResponse
    {
        /// <summary>
        /// Each of the twelve string properties starts empty and each of the six section objects is
        /// created, so a caller can compare ResponseCode or read HostInfo.AuthCode on a fresh
        /// instance without a null test.
        /// </summary>
        public PaxResponse()
        {
            HostInfo = new HostInfo();
            AmountInfo = new AmountInfo();
            AccountInfo = new AccountInfo();
            TraceInfo = new TraceInfo();
            ReportTotal = new ReportTotal();
            BatchCloseReport = new BatchCloseReport();
            TransCategory = string.Empty;
            TransType = string.Empty;
            Version = string.Empty;
            Status = string.Empty;
            ResponseCode = string.Empty;
            ResponseMessage = string.Empty;
            SerialNo = string.Empty;
            Model = string.Empty;
            OS = string.Empty;
            EDCType = string.Empty;
            EntryBoxValue = string.Empty;
            AdditionalInfo = string.Empty;
        }
        public string TransCategory { get; set; }
        public string TransType { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public string SerialNo { get; set; }
        public string Model { get; set; }
        public string OS { get; set; }
        public string EDCType { get; set; }
        public string EntryBoxValue { get; set; }
        public ReportTotal ReportTotal { get; set; }
        public BatchCloseReport BatchCloseReport { get; set; }
        public HostInfo HostInfo { get; set; }
        public AmountInfo AmountInfo { get; set; }
        public AccountInfo AccountInfo { get; set; }
        public TraceInfo TraceInfo { get; set; }
        public string AdditionalInfo { get; set; }

    }

    /// <summary>
    /// Per-tender-type counts and amounts, all ints starting at 0, so any amount stored here holds
    /// whole numbers only.
    /// </summary>
    public class BatchCloseReport
    {
        public int CreditCount { get; set; }
        public int DebitCount { get; set; }
        public int EBTCount { get; set; }
        public int GiftCount { get; set; }
        public int LoyaltyCount { get; set; }
        public int CashCount { get; set; }
        public int CheckCount { get; set; }
        public int CreditAmount { get; set; }
        public int DebitAmount { get; set; }
        public int EBTAmount { get; set; }
        public int GiftAmount { get; set; }
        public int LoyaltyAmount { get; set; }
        public int CashAmount { get; set; }
        public int CheckAmount { get; set; }

    }

    /// <summary>
    /// Count and amount pairs per credit and debit category, all ints defaulting to 0.
    /// </summary>
    public class ReportTotal
    {
        public int CreditSaleCount { get; set; }
        public int CreditSaleAmount { get; set; }
        public int CreditForcedCount { get; set; }
        public int CreditForcedAmount { get; set; }
        public int CreditReturnCount { get; set; }
        public int CreditReturnAmount { get; set; }
        public int CreditPreAuthCount { get; set; }
        public int CreditPreAuthAmount { get; set; }
        public int CreditPostAuthCount { get; set; }
        public int CreditPostAuthAmount { get; set; }
        public int DebitSaleCount { get; set; }
        public int DebitSaleAmount { get; set; }
        public int DebitReturnCount { get; set; }
        public int DebitReturnAmount { get; set; }
    }

    /// <summary>
    /// All six fields start as empty strings rather than null.
    /// </summary>
    public class HostInfo
    {
        public HostInfo()
        {
            HostResponseCode = string.Empty;
            HostResponseMessage = string.Empty;
            AuthCode = string.Empty;
            HostRefNo = string.Empty;
            TraceNo = string.Empty;
            BatchNo = string.Empty;
        }

        public string HostResponseCode { get; set; }
        public string HostResponseMessage { get; set; }
        public string AuthCode { get; set; }
        public string HostRefNo { get; set; }
        public string TraceNo { get; set; }
        public string BatchNo { get; set; }
    }

    /// <summary>
    /// Amounts here are decimals defaulting to 0, unlike the int totals in the report classes.
    /// </summary>
    public class AmountInfo
    {
        public decimal ApproveAmount { get; set; }
        public decimal DueAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal CashbackAmount { get; set; }
        public decimal MerchantFee { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal Balance1 { get; set; }
        public decimal Balance2 { get; set; }
    }

    /// <summary>
    /// All six fields start as empty strings rather than null.
    /// </summary>
    public class AccountInfo
    {
        public AccountInfo()
        {
            AccountNo = string.Empty;
            EntryMethod = string.Empty;
            ExpireDate = string.Empty;
            CardType = string.Empty;
            CardHolder = string.Empty;
            CardPresent = string.Empty;
        }
        public string AccountNo { get; set; }
        public string EntryMethod { get; set; }
        public string ExpireDate { get; set; }
        public string CardType { get; set; }
        public string CardHolder { get; set; }
        public string CardPresent { get; set; }
    }

    /// <summary>
    /// Each of the three trace fields starts as an empty string.
    /// </summary>
    public class TraceInfo
    {
        public TraceInfo()
        {
            TransNo = string.Empty;
            RefNo = string.Empty;
            TimeStamp = string.Empty;
        }
        public string TransNo { get; set; }
        public string RefNo { get; set; }
        public string TimeStamp { get; set; }
    }


    /// <summary>
    /// The four section objects are created up front, but TransNo, EcrRef, EDCType and TransType
    /// stay null until set.
    /// </summary>
    public class PaxDisplayTransResponse
    {
        public PaxDisplayTransResponse()
        {
            AmountInfo = new AmountInfo();
            AccountInfo = new AccountInfo();
            HostInfo = new HostInfo();
            TraceInfo = new TraceInfo();
        }
        public string TransNo { get; set; }
        public string EcrRef { get; set; }
        public string EDCType { get; set; }
        public string TransType { get; set; }
        public AmountInfo AmountInfo { get; set; }
        public AccountInfo AccountInfo { get; set; }
        public HostInfo HostInfo { get; set; }
        public TraceInfo TraceInfo { get; set; }
    }
}
