/*
 * Carries the fields of a batch request: type codes such as TransType, EDCType, CardType and
 * PaymentType are ints that default to 0, and the reference fields are strings that default to
 * null.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class BatchRequest
    {
        public int TransType { get; set; }
        public int EDCType { get; set; }
        public string Timestamp { get; set; }
        public string SAFIndicator { get; set; }
        public int CardType { get; set; }
        public int PaymentType { get; set; }
        public string RecordNum { get; set; }
        public string RefNum { get; set; }
        public string AuthCode { get; set; }
        public string ECRRefNum { get; set; }
        public string ExtData { get; set; }
    }
}
