/*
 * Carries a single Transaction, created by the constructor so it starts non-null.
 */
namespace BrineRex.Payment
{
    public class AdjustByRecordNoRequest
    {
        public AdjustByRecordNoRequest()
        {
            Transaction = new Transaction();
        }

        public Transaction Transaction { get; set; }
    }
}
