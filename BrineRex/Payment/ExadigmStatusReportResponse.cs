/*
 * Holds two response shapes: a status report carrying a transaction ID and a collection of
 * strings, and a status message with status and message text. Each constructor pre-creates the
 * nested objects, so they are non-null on new instances.
 */
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class ExadigmStatusReportResponse
    {
        public ExadigmStatusReportResponse()
        {
            packetData = new ExadigmStatusReportResponsePacketData();
        }

        public string packetID { get; set; }
        public ExadigmStatusReportResponsePacketData packetData { get; set; }
    }

    public class ExadigmStatusReportResponsePacketData
    {
        public ExadigmStatusReportResponsePacketData()
        {
            // The default HashSet drops duplicate strings and does not keep insertion order.
            // Because the property is typed as ICollection, an assigned collection may behave
            // differently.
            data = new HashSet<string>();
        }

        public string transactionID { get; set; }
        public ICollection<string> data { get; set; }
    }

    public class ExadigmStatusResponseMessage
    {
        public ExadigmStatusResponseMessage()
        {
            packetData = new ExadigmStatusResponseMessageData();
        }

        public string packetID { get; set; }
        public ExadigmStatusResponseMessageData packetData { get; set; }
    }

    public class ExadigmStatusResponseMessageData
    {
        public string status { get; set; }
        public string message { get; set; }
    }
}
