/*
 * Port contract pairing Begin/EndCheckedBlock, writing byte ranges, and returning each status as
 * IPrinterStatus.
 */
namespace StarIoWrapper {
    public interface IPort {
        IPrinterStatus BeginCheckedBlock();
        IPrinterStatus EndCheckedBlock();
        IPrinterStatus GetParsedStatus();
        int WritePort(byte[] writeBuffer, int offSet, int size);

        int EndCheckedBlockTimeoutMillis { get; set; }
        string PortName { get; }
        string PortSettings { get; }
    }
}
