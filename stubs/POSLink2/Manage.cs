// Stand-in for the PAX POSLink2 SDK, namespace POSLink2.Manage: Init and Reset as PoslinkStandard.cs uses them.
// No terminal is connected: they answer NO_TERMINAL with empty responses (no serial number).
namespace POSLink2.Manage
{
    public class ManageCommands
    {
        public ExecutionResult Init(out InitRsp response)
        {
            response = new InitRsp();
            return ExecutionResult.NoTerminal();
        }

        public ExecutionResult Reset(out ResetRsp response)
        {
            response = new ResetRsp();
            return ExecutionResult.NoTerminal();
        }
    }

    public class InitRsp
    {
        public string Sn { get; set; }
    }

    public class ResetRsp
    {
    }
}
