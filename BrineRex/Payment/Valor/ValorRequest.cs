/*
 * Holds the fields of one terminal request, all as strings. Subclasses set the transaction mode,
 * code and any amounts in their constructors, with amounts as whole cents in text. ValorApi
 * serializes the object without null properties, so a field that no constructor or caller sets is
 * not sent at all.
 */
namespace BrineRex.Payment.Valor
{
    public class ValorRequest
    {
        public string TRAN_MODE { get; set; }
        public string TRAN_CODE { get; set; }
        public string TRAN_NO { get; set; }
        public string INVOICENUMBER { get; set; }
        public string VAS_LABEL1 { get; set; }
        public string VAS_DATA1 { get; set; }
        public string VAS_LABEL2 { get; set; }
        public string VAS_DATA2 { get; set; }
        public string AMOUNT { get; set; }
        public string CASHBACK_AMOUNT { get; set; }
        public string TIP_AMOUNT { get; set; }
        public string TIP_ENTRY { get; set; }
        public string TIP_EDITABLE { get; set; }
        public string PAPER_RECEIPT { get; set; }
        public string VOID_CONFIRMATION { get; set; }
        public string TIP_CONFIRMATION { get; set; }
        public string SETTLE_CONFIRMATION { get; set; }
        public string TICKET_CONFIRMATION { get; set; }
        public string WARNING_CONFIRM { get; set; }
        public string AMT_CONFIRM { get; set; }
        public string SIGNATURE { get; set; }
        public string SERIAL_NO { get; set; }
        public string MOBILE_ENTRY { get; set; }
    }
}
