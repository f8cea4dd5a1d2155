/*
 * Carries the command-level status fields of a reply as plain strings. The constructor sets
 * nothing, so every field is null until assigned.
 */
namespace BrineRex.Payment
{
    public class CmdResponse
    {
        public CmdResponse()
        {
            
        }

        public string ResponseOrigin { get; set; }
        public string DSIXReturnCode { get; set; }
        public string CmdStatus { get; set; }
        public string TextResponse { get; set; }
        public string SequenceNo { get; set; }
        public string UserTrace { get; set; }
    }
}
