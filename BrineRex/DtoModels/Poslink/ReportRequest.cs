/*
 * Carries a report query made of four int codes that default to 0 and string filters such as
 * RefNum and ECRRefNum that default to null.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class ReportRequest
    {
        public int TransType { get; set; }
        public int EDCType { get; set; }
        public int CardType { get; set; }
        public int PaymentType { get; set; }
        public string RecordNum { get; set; }
        public string RefNum { get; set; }
        public string AuthCode { get; set; }
        public string ECRRefNum { get; set; }
        public string SAFIndicator { get; set; }
        public string ExtData { get; set; }
    }
}
