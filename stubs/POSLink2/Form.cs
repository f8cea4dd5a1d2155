// Stand-in for the PAX POSLink2 SDK, namespace POSLink2.Form: the terminal screen dialogs PoslinkStandard.cs
// shows. No terminal is connected: they answer NO_TERMINAL with empty responses.
namespace POSLink2.Form
{
    /// <summary>
    /// Each dialog ignores its request and hands back a new response with every field null, so
    /// ResponseCode, ButtonNumber, Text and SignatureData read as null; the real POSLink2 SDK sends
    /// the request to the PAX terminal and fills the response from the terminal's answer.
    /// </summary>
    public class FormCommands
    {
        public ExecutionResult ShowDialog(ShowDialogReq request, out ShowDialogRsp response)
        {
            response = new ShowDialogRsp();
            return ExecutionResult.NoTerminal();
        }

        public ExecutionResult InputText(InputTextReq request, out InputTextRsp response)
        {
            response = new InputTextRsp();
            return ExecutionResult.NoTerminal();
        }

        public ExecutionResult ShowTextBox(ShowTextBoxReq request, out ShowTextBoxRsp response)
        {
            response = new ShowTextBoxRsp();
            return ExecutionResult.NoTerminal();
        }

        public ExecutionResult ShowMessage(ShowMessageReq request, out ShowMessageRsp response)
        {
            response = new ShowMessageRsp();
            return ExecutionResult.NoTerminal();
        }

        public ExecutionResult ClearMessage(out ClearMessageRsp response)
        {
            response = new ClearMessageRsp();
            return ExecutionResult.NoTerminal();
        }
    }

    public class ShowDialogReq
    {
        public string Title { get; set; }

        public string ButtonName1 { get; set; }

        public string ButtonName2 { get; set; }

        public string ButtonName3 { get; set; }

        public string ButtonName4 { get; set; }
    }

    public class ShowDialogRsp
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public string ButtonNumber { get; set; }
    }

    public class InputTextReq
    {
        public string DefaultValue { get; set; }

        public string InputType { get; set; }

        public string MinLength { get; set; }

        public string MaxLength { get; set; }

        public string Timeout { get; set; }
    }

    public class InputTextRsp
    {
        public string ResponseCode { get; set; }

        public string Text { get; set; }
    }

    public class ShowTextBoxReq
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string SignatureBox { get; set; }
    }

    public class ShowTextBoxRsp
    {
        public string ResponseCode { get; set; }

        public string SignatureData { get; set; }
    }

    public class ShowMessageReq
    {
        public string Title { get; set; }

        public string DisplayMessage1 { get; set; }

        public string DisplayMessage2 { get; set; }

        public string TaxLine { get; set; }

        public string TotalLine { get; set; }

        public string TopDown { get; set; }
    }

    public class ShowMessageRsp
    {
    }

    public class ClearMessageRsp
    {
    }
}
