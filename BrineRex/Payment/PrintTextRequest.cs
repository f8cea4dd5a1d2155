/*
 * Wraps a PrintMessage that the constructor creates, so PrintData is not null on a new object.
 */
using BrineRex.Helpers;

namespace BrineRex.Payment
{
    public class PrintTextRequest
    {
        public PrintTextRequest()
        {
            this.PrintData = new PrintMessage();
        }
        public virtual PrintMessage PrintData { get; set; }
    }
}
