/*
 * Holds a payment result entirely as strings, so ApprovedAmount, RequestedAmount and the balances
 * must be parsed before they are compared or added up.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class PaymentResponse
    {
        public string AuthCode { get; set; }
        public string ApprovedAmount { get; set; }
        public string AvsResponse { get; set; }
        public string BogusAccountNum { get; set; }
        public string CardType { get; set; }
        public string CvResponse { get; set; }
        public string HostCode { get; set; }
        public string HostResponse { get; set; }
        public string Message { get; set; }
        public string RefNum { get; set; }
        public string RawResponse { get; set; }
        public string RemainingBalance { get; set; }
        public string ExtraBalance { get; set; }
        public string RequestedAmount { get; set; }
        /// <summary>
        /// ResultCode and resultCode, like ResultTxt and resultTxt, are separate properties that
        /// differ only in case, so assigning one spelling leaves the other null.
        /// </summary>
        public string ResultCode { get; set; }
        public string ResultTxt { get; set; }
        public string resultCode { get; set; }
        public string resultTxt { get; set; }
        public string Timestamp { get; set; }
        public string SigFileName { get; set; }
        public string SignData { get; set; }
        public string ExtData { get; set; }
    }
}
