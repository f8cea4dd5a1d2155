/*
 * Return request whose constructor records whether the card is keyed manually and creates an empty
 * Transaction.
 */
namespace BrineRex.Payment
{
    public class EMVReturnRequest
    {
        public EMVReturnRequest(bool manualEntry)
        {
            ManualEntry = manualEntry;
            Transaction = new Transaction();
        }

        public bool ManualEntry { get; set; }
        public Transaction Transaction { get; set; }
    }
}
