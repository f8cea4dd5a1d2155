/*
 * Models a transaction response: header strings around packet data with status text, batch and
 * transaction IDs, integer amounts, a result code, card details, reference and authorization
 * codes, EMV tags and a signature image.
 */
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class ExadigmTransactionResponse
    {
        public ExadigmTransactionResponse()
        {
            // packetData is created here, so a new response never starts with a null packetData.
            packetData = new ExadigmTransactionResponsePacketData();
        }

        public string packetID { get; set; }
        public string packetVersion { get; set; }
        public ExadigmTransactionResponsePacketData packetData { get; set; }
    }

    public class ExadigmTransactionResponsePacketData
    {
        public ExadigmTransactionResponsePacketData()
        {
            // emvTags starts as an empty HashSet, so duplicate tags collapse into one.
            // signatureImage gets no default and stays null until assigned.
            emvTags = new HashSet<string>();
        }
        public string status { get; set; }
        public string message { get; set; }
        public string batchID { get; set; }
        public string transactionID { get; set; }
        public int baseAmount { get; set; }
        public int tipAmount { get; set; }
        public int cashbackAmount { get; set; }
        public int feeAmount { get; set; }
        public int totalAmount { get; set; }
        public ExadigmResultCode resultCode { get; set; }
        public string hostMessage { get; set; }
        public string cardNumber { get; set; }
        public string cardIssuer { get; set; }
        public ExadigmCardDataEntry cardDataEntry { get; set; }
        public string referenceNumber { get; set; }        
        public string authorizationCode { get; set; }
        public ICollection<string> emvTags { get; set; }
        public ICollection<string> signatureImage { get; set; }
    }
}
