/*
 * Builds a sale request with tip entry on the terminal. Amounts become whole cents by truncation,
 * so 10.999 is sent as "1099". The invoice number goes both into INVOICENUMBER and into the first
 * VAS label/data pair.
 */
namespace BrineRex.Payment.Valor
{
    public class SaleRequest : ValorRequest
    {
        public SaleRequest(decimal amount, decimal tipAmount, string invoiceNumber, string serialNumber)
        {
            TRAN_MODE = "1";
            TRAN_CODE = "1";
            TIP_ENTRY = "1";
            TIP_EDITABLE = "1";
            SIGNATURE = "1";
            PAPER_RECEIPT = "2";

            AMOUNT = ((int)(amount * 100)).ToString();
            TIP_AMOUNT = ((int)(tipAmount * 100)).ToString();
            INVOICENUMBER = invoiceNumber;
            VAS_LABEL1 = "Invoice Number";
            VAS_DATA1 = invoiceNumber;
        }
    }
}
