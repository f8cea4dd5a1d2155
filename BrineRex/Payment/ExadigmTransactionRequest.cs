/*
 * Describes a transaction request: a fixed packet ID wrapping packet data with amounts, flags,
 * signature and report settings, and a receipt detail holding label/data pairs. The constructors
 * build the nested packet data and an empty receipt collection, so callers can add receipt lines
 * without null checks. The packet data repeats every field of the batch statement report request
 * and adds the signature capture flag, report level and receipt detail.
 */
using System;
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class ExadigmTransactionRequest
    {
        public ExadigmTransactionRequest()
        {
            packetID = "XCRP";
            packetData = new ExadigmTransactionRequestPacketData();
        }

        public string packetID { get; set; }
        public ExadigmTransactionRequestPacketData packetData { get; set; }
    }

    public class ExadigmTransactionRequestPacketData
    {
        public ExadigmTransactionRequestPacketData()
        {
            receiptDetail = new ExadigmReceiptDetail();
            // This runs before any assignment, so currencyChar is always set to the dollar sign
            // here; a later assignment overrides it.
            if (String.IsNullOrEmpty(currencyChar))
            {
                currencyChar = "$";
            }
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
        public ExadimSignatureCaptureFlag signatureCaptureFlag { get; set; }
        public ExadigmReportLevel reportLevel { get; set; }            
        public ExadigmReceiptDetail receiptDetail { get; set; }       
     
    }

    public class ExadigmReceiptDetail
    {
        public ExadigmReceiptDetail()
        {
            // ExadigmReceiptData does not override equality, so this set compares entries by
            // reference: two entries with the same label and data are both kept.
            receiptData = new HashSet<ExadigmReceiptData>();
        }

        public class ExadigmReceiptData
        {
            public string label { get; set; }
            public string data { get; set; }
        }

        public ICollection<ExadigmReceiptData> receiptData { get; set; }
    }
}
