// Stand-in for the PAX POSLink2 SDK: the entry point, the terminal and its command areas, with only the members
// that Payment/PoslinkStandard.cs calls. The SDK talks to a PAX device; none is connected here, so every
// terminal command answers with ExecutionResult.Code.NO_TERMINAL and leaves its response empty.
using POSLink2.Batch;
using POSLink2.CommSetting;
using POSLink2.Device;
using POSLink2.Form;
using POSLink2.Manage;
using POSLink2.Report;
using POSLink2.Transaction;
using POSLink2.Util;

namespace POSLink2
{
    public class POSLink2
    {
        static readonly POSLink2 instance = new POSLink2();

        public static POSLink2 GetPOSLink2()
        {
            return instance;
        }

        LogSetting logSetting;

        public Terminal GetTerminal(HttpSetting setting)
        {
            return new Terminal();
        }

        public void SetLogSetting(LogSetting setting)
        {
            logSetting = setting;
        }
    }

    public class ExecutionResult
    {
        public enum Code
        {
            SUCCESS,
            NO_TERMINAL
        }

        readonly Code code;

        public ExecutionResult() : this(Code.SUCCESS)
        {
        }

        internal ExecutionResult(Code code)
        {
            this.code = code;
        }

        public Code GetErrorCode()
        {
            return code;
        }

        internal static ExecutionResult NoTerminal()
        {
            return new ExecutionResult(Code.NO_TERMINAL);
        }
    }

    public class Terminal
    {
        internal Terminal()
        {
        }

        public TransactionCommands Transaction { get; } = new TransactionCommands();

        public BatchCommands Batch { get; } = new BatchCommands();

        public ReportCommands Report { get; } = new ReportCommands();

        public FormCommands Form { get; } = new FormCommands();

        public DeviceCommands Device { get; } = new DeviceCommands();

        public ManageCommands Manage { get; } = new ManageCommands();
    }
}
