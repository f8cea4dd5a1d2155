/*
 * Holds a terminal reply as deserialized by ValorApi. STATE 0 marks a reply the service treats as
 * processed; any other value leads to an ERROR status built from ERROR_MSG. ValorApi itself
 * produces STATE 1, with ERROR_CODE TIMEOUT or EXCEPTION, when no usable reply arrives. Money
 * fields are int cents, so an AMOUNT of 1999 means 19.99, and fields absent from the reply stay 0
 * or null.
 */
namespace BrineRex.Payment.Valor
{
    public class ValorResponse
    {
        public int STATE { get; set; }
        public string ERROR_CODE { get; set; }
        public string ERROR_MSG { get; set; }
        public string MSG { get; set; }
        public int AMOUNT { get; set; }
        public int PARTIAL { get; set; }
        public string ISSUER { get; set; }
        public string MASKED_PAN { get; set; }
        public string RRN { get; set; }
        public string CODE { get; set; }
        public string AUTH_RSP_TEXT { get; set; }
        public string DATE { get; set; }
        public string TRAN_NO { get; set; }
        public string BATCH_NO { get; set; }
        public string TVR { get; set; }
        public string TSI { get; set; }
        public string AID { get; set; }
        public string SERIAL_NO { get; set; }
        public string TRAN_TYPE { get; set; }
        public string TRAN_METHOD { get; set; }
        public int AMOUNT_DUE { get; set; }
        public int SURCHARGE_AMOUNT { get; set; }
        public string ENTRY_MODE { get; set; }
        public string EXPIRY_DATE { get; set; }
        public string CARDHOLDER_NAME { get; set; }
        public int TIP_AMOUNT { get; set; }
        public int CASHBACK_AMOUNT { get; set; }
        public int CASH_DISCOUNT { get; set; }
        public int TOTAL_AMOUNT { get; set; }
        public int TOTAL_TRAN_COUNT { get; set; }
        public string ADDINFO_TEXT1 { get; set; }
        public string ADDINFO_DATA1 { get; set; }
        public string ADDINFO_TEXT2 { get; set; }
        public string ADDINFO_DATA2 { get; set; }
    }
}
