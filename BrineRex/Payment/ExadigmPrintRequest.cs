/*
 * Builds a print packet whose data array is sized up front from the caller's line count.
 */
namespace BrineRex.Payment
{
    public class ExadigmPrintRequest
    {
        public ExadigmPrintRequest(int count)
        {
            packetID = "XPRP";
            packetData = new ExadigmPrintRequestData(count);
        }

        public string packetID { get; set; }
        public ExadigmPrintRequestData packetData { get; set; }
    }

    public class ExadigmPrintRequestData
    {
        public ExadigmPrintRequestData(int count)
        {
            // Entries start as null. A count of 0 gives an empty array, and a negative count
            // throws OverflowException.
            data = new string[count];
        }
        public string packetAuthorization { get; set; }
        public string[] data { get; set; }
    }
}
