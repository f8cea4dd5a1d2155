/*
 * Batch-summary request. Each constructor creates Admin, so a new instance never has it null.
 */
namespace BrineRex.Payment
{
    public class BatchSummaryRequest
    {
        public BatchSummaryRequest() { Admin = new Admin(); }

        public BatchSummaryRequest(string cloudEMVUSer, string cloudEMVPassword)
        {
            Admin = new Admin();
        }

        public Admin Admin { get; set; }
    }
}
