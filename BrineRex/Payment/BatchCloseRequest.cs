/*
 * Batch-close request whose constructor pre-creates its Admin part.
 */
namespace BrineRex.Payment
{
    public class BatchCloseRequest
    {
        public BatchCloseRequest() { Admin = new Admin(); }

        public Admin Admin { get; set; }
    }
}
