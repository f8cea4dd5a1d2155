// Stand-in for the PAX POSLink2 SDK, namespace POSLink2.Device: the terminal's printer as PoslinkStandard.cs
// uses it. No terminal is connected: Print answers NO_TERMINAL and prints nothing.
namespace POSLink2.Device
{
    public class DeviceCommands
    {
        public PrinterCommands Printer { get; } = new PrinterCommands();
    }

    public class PrinterCommands
    {
        public ExecutionResult Print(PrinterReq request, out PrinterRsp response)
        {
            response = new PrinterRsp();
            return ExecutionResult.NoTerminal();
        }
    }

    public class PrinterReq
    {
        public string PrintCopy { get; set; }

        public string PrintData { get; set; }
    }

    public class PrinterRsp
    {
    }
}
