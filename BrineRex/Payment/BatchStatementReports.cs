/*
 * Request and response shapes for a batch statement report exchange. The request wraps a fixed
 * packet ID around packet data holding a request ID, amounts, flags and a currency setting. The
 * response wraps header strings around packet data with batch totals, a result code and host text.
 * Each outer constructor creates its packet data, so callers can set fields on packetData straight
 * away.
 */
namespace BrineRex.Payment
{
    public class ExadigmBatchStatementReportRequest
    {
        public ExadigmBatchStatementReportRequest()
        {
            // This is the same packet ID that ExadigmTransactionRequest uses, so the ID alone does
            // not tell the two request types apart.
            packetID = "XCRP";
            packetData = new ExadigmBatchStatementReportRequestPacketData();
        }

        public string packetID { get; set; }
        public ExadigmBatchStatementReportRequestPacketData packetData { get; set; }
    }

    public class ExadigmBatchStatementReportRequestPacketData
    {
        public ExadigmBatchStatementReportRequestPacketData()
        {
            // At construction currencyChar has not yet been assigned, so this check always passes
            // and sets the dollar sign; callers may overwrite it afterward.
            if (string.IsNullOrEmpty(currencyChar))
            {
                currencyChar = "$";
            }
            // decimals defaults to 2 on every new instance; the amount fields are plain integers
            // with no decimal point of their own.
            decimals = 2;
        }

        public string packetAuthorization { get; set; }
        public ExadigmRequestID requestID { get; set; }
        public int baseAmount { get; set; }
        public int cashbackAmount { get; set; }
        public int decimals { get; set; }
        public string currencyChar { get; set; }
        public ExadigmReceiptCount receiptCount { get; set; }
        public int transactionID { get; set; }
        public ExadigmTransactionType transactionType { get; set; }
        public ExadigmTaxFlag taxFlag { get; set; }
        public int taxAmount { get; set; }
        public ExadigmTipFlag tipFlag { get; set; }
        public int tipAmount { get; set; }
        public ExadigmInputFlag terminalInputFlag { get; set; }        
    }

    public class ExadigmBatchStatementReportResponse
    {
        public ExadigmBatchStatementReportResponse()
        {
            // Creating packetData here means a new response holds a non-null packetData until
            // something assigns null to it.
            packetData = new ExadigmBatchStatementReportResponsePacketData();
        }

        public string packetID { get; set; }
        public string packetVersion { get; set; }
        public ExadigmBatchStatementReportResponsePacketData packetData { get; set; }
    }

    public class ExadigmBatchStatementReportResponsePacketData
    {
        public string batchDate { get; set; }
        public string batchTime { get; set; }
        public string batchID { get; set; }
        public int batchCount { get; set; }
        public int batchAmount { get; set; }
        public int decimals { get; set; }
        public string currencyChar { get; set; }
        public ExadigmResultCode resultCode { get; set; }
        public string hostMessage { get; set; }
        public string referenceNumber { get; set; }
    }
}
