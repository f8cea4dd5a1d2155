/*
 * Drives a PAX payment terminal through a PaxTerminal instance to run card payments, batch
 * reports, terminal dialogs and receipt printing behind the ICardPayment interface. Each public
 * operation sends one or more terminal commands, usually calls
 * openApp.ReturnToPRINOZOFromPaymentApp() afterwards, and maps the returned PaxResponse onto the
 * app's DTO response types. Terminal address, port and protocol version live in static fields set
 * by the constructor, InitAsync and Reset, and most commands read them. AdjustTip and VoidSale
 * instead take the address and port from the request, and DisplayTransaction reads App settings
 * directly. Receipts and reports are built as text with inline formatting codes and sent to the
 * terminal printer.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Payment;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Polly;
using BrineRex.Interfaces;

namespace BrineRex.Payment
{
    /// <summary>
    /// Card-payment adapter for PAX terminals. Approval is judged from the response code containing
    /// (or, in EMVSale, equalling) "000000", and terminal amounts are divided by 100 before they
    /// are stored on the DTOs.
    /// </summary>
    public class Pax : ICardPayment
    {
        /// <summary>
        /// Per-instance command client. Every terminal call in this class goes through it, passing
        /// the protocol version, address and port on each call.
        /// </summary>
        private PaxTerminal paxTerminal;
        /// <summary>
        /// The address, port and version fields are static, so they are shared by every Pax
        /// instance. Constructing a new Pax, or calling InitAsync or Reset on any instance, changes
        /// the connection used by all instances.
        /// </summary>
        private static string _ipAddress;
        private static int _portNumber;
        private static string _version;
        /// <summary>
        /// Resolved once through the Xamarin.Forms DependencyService. Its
        /// ReturnToPRINOZOFromPaymentApp method is called after most terminal commands.
        /// </summary>
        private IOpenAppService openApp;

        /// <summary>
        /// Seeds the shared connection fields from App.TerminalIpAddress and App.TerminalPort and
        /// sets a fixed version string. This overwrites any values an earlier InitAsync or Reset
        /// stored, so a new instance should be initialized again if other values are needed.
        /// </summary>
        public Pax() {
            paxTerminal = new PaxTerminal();
            _ipAddress = App.TerminalIpAddress;
            _portNumber = App.TerminalPort;
            // This fixed version differs from the default that InitAsync and Reset use when they
            // receive an empty version.
            _version = "1.26";
            openApp = DependencyService.Get<IOpenAppService>();
        }

        public Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Stores the connection settings in the shared static fields, then initiates the terminal
        /// with them. It returns the serial number that the terminal reports, and AdjustTip
        /// compares that same serial value against a request field.
        /// </summary>
        public async Task<string> InitAsync(string ipAddress, int portNumber = 10009, string version = "1.37")
        {
            _ipAddress = ipAddress;
            _portNumber = portNumber;
            // A null or empty version falls back to the method's default version string rather
            // than keeping whatever was stored earlier. An explicit value is stored unchanged.
            if(string.IsNullOrEmpty(version)){
                _version = "1.37";
            }
            else{
                _version = version;
            }
            // Uses the freshly stored version together with the raw ipAddress and portNumber
            // arguments. These are the same values now held in the static fields.
            var resp = await paxTerminal.InitiateTerminal(_version,ipAddress,portNumber);

            // Brings the app back after the terminal command. This step runs before the serial
            // number is read from the response.
            openApp.ReturnToPRINOZOFromPaymentApp();

            return resp.SerialNo;
        }

        /// <summary>
        /// Same setting rules as InitAsync: the address and port are always overwritten, and an
        /// empty version becomes the default. The difference is that it asks the terminal to return
        /// to idle and returns nothing.
        /// </summary>
        public async Task Reset(string ipAddress, int portNumber, string version)
        {
            _ipAddress = ipAddress;
            _portNumber = portNumber;

            if(string.IsNullOrEmpty(version)){
                _version = "1.37";
            }
            else{
                _version = version;
            }
            // Awaited before returning to the app, so the app regains focus only after the
            // terminal has answered.
            await paxTerminal.ResetTerminalToIdle(_version,_ipAddress,_portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Adjusts the gratuity of an earlier transaction identified by InvoiceNo and RecordNo. It
        /// talks to the terminal at the address and port carried on the request instead of the
        /// stored fields, but still uses the stored version.
        /// </summary>
        public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries)
        {
            var res = new AdjustByRecordNoResponse();

            // If PinPadIpPort is missing or not numeric, TryParse leaves intPort at 0, and 0 is
            // passed to the terminal as the port.
            int intPort = 0;
            int.TryParse(req.Transaction.PinPadIpPort, out intPort);

            // Initiating first yields the terminal's serial number, which is needed for the
            // cross-check below before any adjustment is sent.
            var terminalInitResp = await paxTerminal.InitiateTerminal(_version,req.Transaction.PinPadIpAddress,intPort);

            // The check only runs when ApplicationLabel is set; an empty label skips it. On a
            // mismatch the method returns ABORTED without sending the adjustment and without
            // calling ReturnToPRINOZOFromPaymentApp.
            if(!string.IsNullOrEmpty(req.Transaction.ApplicationLabel)){
                //cross-check of device serial number
                if(terminalInitResp.SerialNo != req.Transaction.ApplicationLabel){
                    res.CmdResponse = new CmdResponse {
                        CmdStatus = "ABORTED",
                        TextResponse = "TERMINAL S/N MISMATCHED",
                        UserTrace = req.Transaction.UserTrace
                    };
                    return res;
                }
            }

            // Only the Gratuity amount is sent; the purchase amount is not part of the adjust
            // command.
            var resp = await paxTerminal.DoCreditAdjust(_version, req.Transaction.Amount.Gratuity,
                req.Transaction.InvoiceNo, req.Transaction.RecordNo,
                req.Transaction.PinPadIpAddress, intPort, req.Transaction.OperatorID);

            // Called before the response is inspected, so the app regains focus on both the
            // approved and the declined path.
            openApp.ReturnToPRINOZOFromPaymentApp();

            // A null or empty code, or one that does not contain "000000", becomes DECLINED, with
            // the terminal's message as the text. Because the test is Contains, any longer code
            // that includes "000000" counts as approved.
            if (string.IsNullOrEmpty(resp.ResponseCode)
                || !resp.ResponseCode.Contains("000000"))
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "DECLINED",
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            }

            // On approval the text joins the terminal message and the host message with a space.
            // From here on HostInfo, AmountInfo, AccountInfo and TraceInfo are dereferenced
            // directly, so all four are expected to be present.
            res.CmdResponse = new CmdResponse
            {
                CmdStatus = "APPROVED",
                TextResponse = resp.ResponseMessage + " " + resp.HostInfo.HostResponseMessage,
                UserTrace = req.Transaction.UserTrace
            };
            res.TranResponse.AuthCode = resp.HostInfo.AuthCode;
            // Each terminal amount is divided by 100, for example a TipAmount of 250 is stored as
            // Gratuity 2.5 if the field type keeps fractions.
            res.TranResponse.Amount.Authorize = resp.AmountInfo.ApproveAmount / 100;
            res.TranResponse.Amount.CashBack = resp.AmountInfo.CashbackAmount / 100;
            res.TranResponse.Amount.Gratuity = resp.AmountInfo.TipAmount / 100;
            res.TranResponse.AcctNo = resp.AccountInfo.AccountNo;
            res.TranResponse.CaptureStatus = resp.HostInfo.HostResponseMessage;
            res.TranResponse.CardType = resp.AccountInfo.CardType;
            res.TranResponse.EntryMethod = resp.AccountInfo.EntryMethod;
            // Date and time come from the local clock when the response is mapped, not from the
            // terminal. The formats are fixed, for example 03/07/2024 and 02:05:09 PM.
            res.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            res.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            res.TranResponse.InvoiceNo = resp.TraceInfo.RefNo;
            res.TranResponse.MerchantID = req.Transaction.MerchantID;
            res.TranResponse.TerminalID = req.Transaction.TerminalID;
            res.TranResponse.OperatorID = req.Transaction.OperatorID;
            res.TranResponse.RecordNo = resp.TraceInfo.TransNo;
            res.TranResponse.CardHolder = resp.AccountInfo.CardHolder;
            res.TranResponse.ExpDate = resp.AccountInfo.ExpireDate;

            return res;

        }

        /// <summary>
        /// Closes the current batch on the terminal at the stored address. Unlike the sale methods,
        /// it copies the raw response code into CmdStatus and replaces it with APPROVED only on
        /// success.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
        {
            var res = new BatchCloseResponse();

            // The stored static connection fields are used, so InitAsync, Reset or the constructor
            // must have set them beforehand.
            var resp = await paxTerminal.DoBatchClose(_version, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
            // For the Pax_A_Series_EX terminal type the return call runs a second time, so that
            // type gets two return calls in a row.
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
            {
                openApp.ReturnToPRINOZOFromPaymentApp();
            }

            if (resp != null)
            {
                res.BatchClose.BatchNo = resp.HostInfo.BatchNo;
                res.BatchClose.CreditCount = resp.BatchCloseReport.CreditCount;
                res.BatchClose.DebitCount = resp.BatchCloseReport.DebitCount;
                res.BatchClose.BatchItemCount = res.BatchClose.CreditCount + res.BatchClose.DebitCount;
                // Casting to decimal before dividing keeps the cents, for example a CreditAmount
                // of 12345 becomes 123.45.
                res.BatchClose.NetCreditAmount = (decimal)resp.BatchCloseReport.CreditAmount / 100;
                res.BatchClose.NetDebitAmount = (decimal)resp.BatchCloseReport.DebitAmount / 100;
                // The net total here adds credit and debit amounts; BatchSummary instead subtracts
                // returns from purchases.
                res.BatchClose.NetBatchTotal = res.BatchClose.NetCreditAmount + res.BatchClose.NetDebitAmount;

                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = resp.ResponseCode,
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Admin.UserTrace
                };

                // Any non-empty code containing "000000" is rewritten to APPROVED. Other codes
                // stay as the raw terminal code, and a null resp leaves CmdResponse unset.
                if (!String.IsNullOrEmpty(res.CmdResponse.CmdStatus) && res.CmdResponse.CmdStatus.Contains("000000"))
                {
                    res.CmdResponse.CmdStatus = "APPROVED";
                }
            }

            return res;
        }

        /// <summary>
        /// Reads the terminal's totals report and folds it into purchase and return buckets. Unlike
        /// BatchClose, it reports success as "Success" rather than APPROVED.
        /// </summary>
        public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            var res = new BatchSummaryResponse();

            var resp = await paxTerminal.DoTotalReport(_version, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();

            if (resp != null)
            {
                // Credit purchases combine sales with post-auths, while debit purchases count
                // sales only.
                res.BatchSummary.CreditPurchaseCount = resp.ReportTotal.CreditSaleCount + resp.ReportTotal.CreditPostAuthCount;
                res.BatchSummary.CreditPurchaseAmount = (decimal)(resp.ReportTotal.CreditSaleAmount + resp.ReportTotal.CreditPostAuthAmount) / 100;
                res.BatchSummary.CreditReturnCount = resp.ReportTotal.CreditReturnCount;
                res.BatchSummary.CreditReturnAmount = (decimal)resp.ReportTotal.CreditReturnAmount / 100;
                res.BatchSummary.DebitPurchaseCount = resp.ReportTotal.DebitSaleCount;
                res.BatchSummary.DebitPurchaseAmount = (decimal)resp.ReportTotal.DebitSaleAmount / 100;
                res.BatchSummary.DebitReturnCount = resp.ReportTotal.DebitReturnCount;
                res.BatchSummary.DebitReturnAmount = (decimal)resp.ReportTotal.DebitReturnAmount / 100;
                // The totals report supplies no batch number, so an empty string is set.
                res.BatchSummary.BatchNo = "";
                res.BatchSummary.BatchItemCount = res.BatchSummary.CreditPurchaseCount
                    + res.BatchSummary.DebitPurchaseCount + res.BatchSummary.CreditReturnCount + res.BatchSummary.DebitReturnCount;
                // Returns reduce the net total. For example, credit sale 10000 plus post-auth 500
                // gives 105.00, and with a credit return of 2000 (20.00) and no debit activity the
                // net total is 85.00.
                res.BatchSummary.NetBatchTotal = res.BatchSummary.CreditPurchaseAmount
                    + res.BatchSummary.DebitPurchaseAmount - res.BatchSummary.CreditReturnAmount - res.BatchSummary.DebitReturnAmount;
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = resp.ResponseCode,
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Admin.UserTrace
                };

                // Any code containing "000000" becomes "Success"; other codes are kept as they
                // are.
                if (!String.IsNullOrEmpty(res.CmdResponse.CmdStatus) && res.CmdResponse.CmdStatus.Contains("000000"))
                {
                    res.CmdResponse.CmdStatus = "Success";
                }
            }

            return res;
        }

        /// <summary>
        /// Shows a dialog on the terminal with the title only; the req list is not sent. The chosen
        /// button is read from EntryBoxValue.
        /// </summary>
        public async Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isGSeries)
        {
            CustomUIResponse res = new CustomUIResponse();

            // The version, title and 600 are passed through as the terminal command expects; the
            // stored address and port are used.
            var resp = await paxTerminal.DoDialogBox(_version, title, 600, _ipAddress, _portNumber);
            if (resp != null)
            {
                // Only the value "1" counts as OK and anything else is CANCEL. If resp is null,
                // button keeps the default of the new CustomUIResponse.
                if (resp.EntryBoxValue == "1") {
                    res.packetData.button = "OK";
                }
                else {
                    res.packetData.button = "CANCEL";
                }
            }

            // Runs after the dialog result is read, whichever button was chosen.
            openApp.ReturnToPRINOZOFromPaymentApp();

            return res;
        }

        /// <summary>
        /// Two-step prompt: a confirmation dialog showing message, then a numeric entry box titled
        /// with title. The output is a decimal string that defaults to "0".
        /// </summary>
        public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool isGSeries)
        {
            var response = new CustomUIResponse();
            // The default covers three cases: the user declining the first dialog, a null
            // response, and a non-numeric entry.
            response.packetData.text.output = "0";

            // First confirm that user is ok to accept a tip.
            var resp = await paxTerminal.DoDialogBox(_version, message, 600, _ipAddress, _portNumber);

            // The entry box appears only when the first dialog returns "1"; otherwise the method
            // skips straight to returning to the app.
            if(resp != null && resp.EntryBoxValue == "1"){

                // Now process an entry box for the tip $$ amount.
                resp = await paxTerminal.DoEntryBox(_version, title, 4, 1, 6, 0, 600,_ipAddress,_portNumber);
                decimal cents;
                if (resp != null && decimal.TryParse(resp.EntryBoxValue, out cents))
                {
                    // The entry box returns cents, so "1250" becomes 12.5. A non-numeric value
                    // leaves the default "0".
                    response.packetData.text.output = (cents/100).ToString();
                }
            }

            openApp.ReturnToPRINOZOFromPaymentApp();

            return response;
        }

        /// <summary>
        /// Captures a post-authorization for an earlier pre-auth identified by InvoiceNo and
        /// RecordNo, using purchase and gratuity amounts. Its failure status is CANCEL rather than
        /// DECLINED.
        /// </summary>
        public async Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            var res = new EMVSaleResponse();
            PaxResponse resp = new PaxResponse();

            // The initial PaxResponse is replaced here. The last argument false is passed the same
            // way by the EMV sale methods on their non-cashback path.
            resp = await paxTerminal.DoCreditDebitPostAuth(_version, req.Transaction.Amount.Purchase, req.Transaction.Amount.Gratuity,
                req.Transaction.InvoiceNo, req.Transaction.RecordNo, _ipAddress, _portNumber, req.Transaction.OperatorID, false);

            openApp.ReturnToPRINOZOFromPaymentApp();

            // Any missing code, or one without "000000", gives CANCEL with the terminal's message
            // and returns before any TranResponse fields are filled.
            if (string.IsNullOrEmpty(resp.ResponseCode)
                || !resp.ResponseCode.Contains("000000"))
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "CANCEL",
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            }

            res.CmdResponse = new CmdResponse
            {
                CmdStatus = "APPROVED",
                TextResponse = resp.ResponseMessage + " " + resp.HostInfo.HostResponseMessage,
                UserTrace = req.Transaction.UserTrace
            };
            res.TranResponse.AuthCode = resp.HostInfo.AuthCode;
            res.TranResponse.Amount.Authorize = resp.AmountInfo.ApproveAmount / 100;
            res.TranResponse.Amount.CashBack = resp.AmountInfo.CashbackAmount / 100;
            res.TranResponse.Amount.Gratuity = resp.AmountInfo.TipAmount / 100;
            res.TranResponse.AcctNo = resp.AccountInfo.AccountNo;
            res.TranResponse.CaptureStatus = resp.HostInfo.HostResponseMessage;
            res.TranResponse.CardType = resp.AccountInfo.CardType;
            res.TranResponse.EntryMethod = resp.AccountInfo.EntryMethod;
            res.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            res.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);

            // Category "T01" maps to CREDIT and "T03" to DEBIT. Any other category, including
            // null, is copied through unchanged as the TranCode.
            switch (resp.TransCategory)
            {
                case "T01":
                    res.TranResponse.TranCode = "CREDIT";
                    break;
                case "T03":
                    res.TranResponse.TranCode = "DEBIT";
                    break;
                default:
                    res.TranResponse.TranCode = resp.TransCategory;
                    break;
            }

            res.TranResponse.InvoiceNo = resp.TraceInfo.RefNo;
            res.TranResponse.MerchantID = req.Transaction.MerchantID;
            res.TranResponse.TerminalID = req.Transaction.TerminalID;
            res.TranResponse.OperatorID = req.Transaction.OperatorID;
            res.TranResponse.RecordNo = resp.TraceInfo.TransNo;
            res.TranResponse.CardHolder = resp.AccountInfo.CardHolder;
            res.TranResponse.ExpDate = resp.AccountInfo.ExpireDate;

            return res;
        }

        /// <summary>
        /// Places a pre-authorization for the purchase amount only, with no gratuity. The response
        /// mapping matches EMVPostAuth, including CANCEL on failure and the same TranCode mapping.
        /// </summary>
        public async Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            var res = new EMVSaleResponse();
            PaxResponse resp = new PaxResponse();

            // Unlike the post-auth call, no RecordNo is sent, because the pre-auth creates the
            // record that a later post-auth refers to.
            resp = await paxTerminal.DoCreditDebitPreAuth(_version, req.Transaction.Amount.Purchase,
                req.Transaction.InvoiceNo, _ipAddress, _portNumber, req.Transaction.OperatorID, false);

            openApp.ReturnToPRINOZOFromPaymentApp();

            // Failure returns early with CANCEL, so TranResponse stays at its defaults.
            if (string.IsNullOrEmpty(resp.ResponseCode)
                || !resp.ResponseCode.Contains("000000"))
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "CANCEL",
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            }

            res.CmdResponse = new CmdResponse
            {
                CmdStatus = "APPROVED",
                TextResponse = resp.ResponseMessage + " " + resp.HostInfo.HostResponseMessage,
                UserTrace = req.Transaction.UserTrace
            };
            res.TranResponse.AuthCode = resp.HostInfo.AuthCode;
            res.TranResponse.Amount.Authorize = resp.AmountInfo.ApproveAmount / 100;
            res.TranResponse.Amount.CashBack = resp.AmountInfo.CashbackAmount / 100;
            res.TranResponse.Amount.Gratuity = resp.AmountInfo.TipAmount / 100;
            res.TranResponse.AcctNo = resp.AccountInfo.AccountNo;
            res.TranResponse.CaptureStatus = resp.HostInfo.HostResponseMessage;
            res.TranResponse.CardType = resp.AccountInfo.CardType;
            res.TranResponse.EntryMethod = resp.AccountInfo.EntryMethod;
            res.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            res.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);

            switch (resp.TransCategory)
            {
                case "T01":
                    res.TranResponse.TranCode = "CREDIT";
                    break;
                case "T03":
                    res.TranResponse.TranCode = "DEBIT";
                    break;
                default:
                    res.TranResponse.TranCode = resp.TransCategory;
                    break;
            }

            res.TranResponse.InvoiceNo = resp.TraceInfo.RefNo;
            res.TranResponse.MerchantID = req.Transaction.MerchantID;
            res.TranResponse.TerminalID = req.Transaction.TerminalID;
            res.TranResponse.OperatorID = req.Transaction.OperatorID;
            res.TranResponse.RecordNo = resp.TraceInfo.TransNo;
            res.TranResponse.CardHolder = resp.AccountInfo.CardHolder;
            res.TranResponse.ExpDate = resp.AccountInfo.ExpireDate;

            return res;
        }

        /// <summary>
        /// Runs a sale with optional cashback. Unlike the other transaction methods, it requires an
        /// exact "000000" code, separates out duplicates, and null-checks each response section
        /// before mapping it.
        /// </summary>
        public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
        {
            var res = new EMVSaleResponse();
            PaxResponse resp = new PaxResponse();

            // A cashback of zero or less sends the flag false with cashback 0. A positive
            // cashback, for example 20, sends the flag true together with that amount.
            if (req.Transaction.Amount.CashBack <= 0)
            {
                resp = await paxTerminal.DoCreditDebitSale(_version, req.Transaction.Amount.Purchase, req.Transaction.Amount.Gratuity,
                    req.Transaction.InvoiceNo, _ipAddress, _portNumber, req.Transaction.OperatorID, false, 0);
            }
            else
            {
                resp = await paxTerminal.DoCreditDebitSale(_version, req.Transaction.Amount.Purchase, req.Transaction.Amount.Gratuity,
                    req.Transaction.InvoiceNo, _ipAddress, _portNumber, req.Transaction.OperatorID, true, req.Transaction.Amount.CashBack);
            }

            openApp.ReturnToPRINOZOFromPaymentApp();

            // Only an exact "000000" is approved; a longer code that merely contains it falls
            // through to DECLINED.
            if (!string.IsNullOrEmpty(resp.ResponseCode)
                && resp.ResponseCode == "000000")
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "APPROVED",
                    TextResponse = resp.ResponseMessage + " " + resp.HostInfo?.HostResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };

            }
            else if (!string.IsNullOrEmpty(resp.ResponseCode)
                && resp.ResponseCode == "100011"){
                // The code "100011" is reported as DUPLICATE TRANSACTION and returns early, so no
                // TranResponse fields are filled.
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "DUPLICATE TRANSACTION",
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            } else
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "DECLINED",
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            }

            // Each block runs only when its section exists, so a partial response still yields an
            // approved result with the missing fields left at their defaults.
            if(resp.HostInfo != null){
                res.TranResponse.AuthCode = resp.HostInfo.AuthCode;
                res.TranResponse.CaptureStatus = resp.HostInfo.HostResponseMessage;
            }

            if(resp.AmountInfo != null){
                // Purchase and Authorize both take the approved amount, for example 1525 becomes
                // 15.25 in each.
                res.TranResponse.Amount.Purchase = resp.AmountInfo.ApproveAmount / 100;
                res.TranResponse.Amount.Authorize = resp.AmountInfo.ApproveAmount / 100;
                res.TranResponse.Amount.CashBack = resp.AmountInfo.CashbackAmount / 100;
                res.TranResponse.Amount.Gratuity = resp.AmountInfo.TipAmount / 100;
            }

            if(resp.AccountInfo != null){
                res.TranResponse.AcctNo = resp.AccountInfo.AccountNo;
                res.TranResponse.CardType = resp.AccountInfo.CardType;
                res.TranResponse.EntryMethod = resp.AccountInfo.EntryMethod;
                res.TranResponse.CardHolder = resp.AccountInfo.CardHolder;
                res.TranResponse.ExpDate = resp.AccountInfo.ExpireDate;
            }

            if(resp.TraceInfo != null){
                res.TranResponse.InvoiceNo = resp.TraceInfo.RefNo;
                res.TranResponse.RecordNo = resp.TraceInfo.TransNo;
            }

            switch (resp.TransCategory)
            {
                case "T01":
                    res.TranResponse.TranCode = "CREDIT";
                    break;
                case "T03":
                    res.TranResponse.TranCode = "DEBIT";
                    break;
                default:
                    res.TranResponse.TranCode = resp.TransCategory;
                    break;
            }

            res.TranResponse.MerchantID = req.Transaction.MerchantID;
            res.TranResponse.TerminalID = req.Transaction.TerminalID;
            res.TranResponse.OperatorID = req.Transaction.OperatorID;
            // These use the current culture's short date and short time patterns, unlike the fixed
            // formats in the other mapping methods.
            res.TranResponse.Date = DateTime.Now.ToString("d") ?? "";
            res.TranResponse.Time = DateTime.Now.ToString("t") ?? "";

            return res;
        }

        /// <summary>
        /// Asks the terminal to capture a signature for the amount and returns the terminal's
        /// string result as it is. It does not call ReturnToPRINOZOFromPaymentApp.
        /// </summary>
        public async Task<string> DoSignature(string HrefNum, decimal amount)
        {
            return await paxTerminal.DoSignature(amount,_version,_ipAddress,_portNumber);
        }

        /// <summary>
        /// Opens the terminal menu and discards the result; TerminalFunctions below sends the same
        /// command.
        /// </summary>
        public async Task TerimnalFunctionSale()
        {
            var menu = await paxTerminal.DoMenu(_version, "menu", _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Refunds the purchase amount against InvoiceNo. The 0 is passed in the position where the
        /// sale call passes gratuity.
        /// </summary>
        public async Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
        {
            var res = new EMVReturnResponse();

            var resp = await paxTerminal.DoCreditDebitReturn(_version, req.Transaction.Amount.Purchase,
                0, req.Transaction.InvoiceNo, _ipAddress, _portNumber, req.Transaction.OperatorID, false);

            openApp.ReturnToPRINOZOFromPaymentApp();

            // A missing code, or one without "000000", gives DECLINED and an early return. On
            // approval, all four response sections are dereferenced without null checks.
            if (string.IsNullOrEmpty(resp.ResponseCode)
                || !resp.ResponseCode.Contains("000000"))
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = "DECLINED",
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            }

            res.CmdResponse = new CmdResponse
            {
                CmdStatus = "APPROVED",
                TextResponse = resp.ResponseMessage + " " + resp.HostInfo.HostResponseMessage,
                UserTrace = req.Transaction.UserTrace
            };
            res.TranResponse.AuthCode = resp.HostInfo.AuthCode;
            res.TranResponse.Amount.Authorize = resp.AmountInfo.ApproveAmount / 100;
            res.TranResponse.Amount.CashBack = resp.AmountInfo.CashbackAmount / 100;
            res.TranResponse.Amount.Gratuity = resp.AmountInfo.TipAmount / 100;
            res.TranResponse.AcctNo = resp.AccountInfo.AccountNo;
            res.TranResponse.CaptureStatus = resp.HostInfo.HostResponseMessage;
            res.TranResponse.CardType = resp.AccountInfo.CardType;
            res.TranResponse.EntryMethod = resp.AccountInfo.EntryMethod;
            res.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            res.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            res.TranResponse.InvoiceNo = resp.TraceInfo.RefNo;
            res.TranResponse.MerchantID = req.Transaction.MerchantID;
            res.TranResponse.TerminalID = req.Transaction.TerminalID;
            res.TranResponse.OperatorID = req.Transaction.OperatorID;
            res.TranResponse.RecordNo = resp.TraceInfo.TransNo;
            res.TranResponse.CardHolder = resp.AccountInfo.CardHolder;
            res.TranResponse.ExpDate = resp.AccountInfo.ExpireDate;

            return res;
        }

        /// <summary>
        /// Same menu command as TerimnalFunctionSale; the isGSeries flag does not change what is
        /// sent.
        /// </summary>
        public async Task TerminalFunctions(bool isGSeries)
        {
            var menu = await paxTerminal.DoMenu(_version, "menu", _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Voids an earlier transaction by RecordNo at the address and port taken from the request.
        /// Which reference is sent, and the trailing flag, depend on the request's TranCode.
        /// </summary>
        public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
        {
            var res = new VoidSaleByRecordNoResponse();

            var resp = new PaxResponse();
            // A non-numeric PinPadIpPort leaves intPort at 0.
            int intPort;
            int.TryParse(req.Transaction.PinPadIpPort, out intPort);

            // Only the exact, case-sensitive TranCode "CREDIT" takes this branch and sends
            // InvoiceNo, OperatorID and false. Every other value, including "DEBIT" or null, takes
            // the else branch.
            if (req.Transaction.TranCode == "CREDIT" )
            {
                resp = await paxTerminal.DoCreditDebitVoidSale(_version, req.Transaction.InvoiceNo,
                req.Transaction.RecordNo, req.Transaction.PinPadIpAddress, intPort, req.Transaction.OperatorID, false);
            }
            else {
				// The non-credit branch sends RefNo, passes UserTrace where the credit branch
				// passes OperatorID, and sets the flag to true.
				resp = await paxTerminal.DoCreditDebitVoidSale(_version, req.Transaction.RefNo,
                req.Transaction.RecordNo, req.Transaction.PinPadIpAddress, intPort, req.Transaction.UserTrace, true);        
            }

            openApp.ReturnToPRINOZOFromPaymentApp();


            // On failure CmdStatus is the host's response message, which is null when HostInfo is
            // missing, and not a fixed word like the other methods use.
            if (string.IsNullOrEmpty(resp.ResponseCode) || !resp.ResponseCode.Contains("000000"))
            {
                res.CmdResponse = new CmdResponse
                {
                    CmdStatus = resp.HostInfo?.HostResponseMessage,
                    TextResponse = resp.ResponseMessage,
                    UserTrace = req.Transaction.UserTrace
                };
                return res;
            }

            res.CmdResponse = new CmdResponse
            {
                CmdStatus = "APPROVED",
                TextResponse = resp.ResponseMessage + " " + resp.HostInfo.HostResponseMessage,
                UserTrace = req.Transaction.UserTrace
            };
            res.TranResponse.AuthCode = resp.HostInfo.AuthCode;
            res.TranResponse.Amount.Authorize = resp.AmountInfo.ApproveAmount / 100;
            res.TranResponse.Amount.CashBack = resp.AmountInfo.CashbackAmount / 100;
            res.TranResponse.Amount.Gratuity = resp.AmountInfo.TipAmount / 100;
            res.TranResponse.AcctNo = resp.AccountInfo.AccountNo;
            res.TranResponse.CaptureStatus = resp.HostInfo.HostResponseMessage;
            res.TranResponse.CardType = resp.AccountInfo.CardType;
            res.TranResponse.EntryMethod = resp.AccountInfo.EntryMethod;
            res.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            res.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            res.TranResponse.InvoiceNo = resp.TraceInfo.RefNo;
            res.TranResponse.MerchantID = req.Transaction.MerchantID;
            res.TranResponse.TerminalID = req.Transaction.TerminalID;
            res.TranResponse.OperatorID = req.Transaction.OperatorID;
            res.TranResponse.RecordNo = resp.TraceInfo.TransNo;
            res.TranResponse.CardHolder = resp.AccountInfo.CardHolder;
            res.TranResponse.ExpDate = resp.AccountInfo.ExpireDate;

            return res;
        }

        public async Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp){

            // The overloads and print methods below share one pattern: build a formatted text
            // block, send it to the terminal printer with the stored connection fields, then
            // return to the app.
            string customerReceipt = CreateCustomerReceipt(req,resp);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                customerReceipt, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        public async Task PrintCustomerReceipt(SaleOrderDto saleOrder){

            string customerReceipt = CreateCustomerReceipt(saleOrder);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                customerReceipt, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Prints the merchant copy of a payment that has no request data, so unlike
        /// PrintPaymentReceipt it has no ticket number or extra print lines.
        /// </summary>
        public async Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed){

            string directPaymentReceipt = CreateDirectPaymentReceipt(response,signed);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                directPaymentReceipt, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        public async Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder){

            string paymentReceipt = CreatePaymentReceipt(request,response,signed,saleOrder);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                paymentReceipt, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Prints a list of payments for one method over a date range; the text is built by
        /// CreatePaymentReport.
        /// </summary>
        public async Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate){
            
            string reportInfo = CreatePaymentReport(PaymentMethod, Payments, StartDate, EndDate);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                reportInfo, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Builds the merchant-copy receipt. A backslash code at the start of a line and before a
        /// value sets the printer's layout. Business lines that are null or empty are left out,
        /// except for the name.
        /// </summary>
        private string CreatePaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder){

            //Convert to Pax string

            string receiptInfo = string.Empty;

            // The business name is always printed, even when it is empty.
            receiptInfo +=  "\\C" + App.BusinessName + "\n";
            if(!string.IsNullOrEmpty(App.BusinessAddress))
                receiptInfo +=  "\\C" + App.BusinessAddress + "\n";
            if(!string.IsNullOrEmpty(App.BusinessCityState))
                receiptInfo +=  "\\C" + App.BusinessCityState + "\n";
            if(!string.IsNullOrEmpty(App.BusinessPhone))
                receiptInfo +=  "\\C" + App.BusinessPhone + "\n";

            // Date and time are taken from the clock at print time, not from the transaction.
            receiptInfo += String.Format("\\LDate:\\R{0:MM/dd/yyyy}\n", DateTime.Now);
            receiptInfo += String.Format("\\LTime:\\R{0:hh:mm tt}\n", DateTime.Now);

            // Invoice numbers shorter than 9 characters print whole. Longer ones go through
            // GetShortOrderNumber, which keeps only the characters from index 9 onward.
            var shortOrderNumber = response.TranResponse.InvoiceNo.Length < 9 ? response.TranResponse.InvoiceNo : GetShortOrderNumber(response.TranResponse.InvoiceNo);
            receiptInfo += "\\C\\3TICKET #: " + shortOrderNumber + "\n";

            // Each request print line becomes a label and value pair, printed before the
            // transaction details.
            foreach (var item in request.PrintData){
                receiptInfo += "\\L" + item.Label + "\\R" + item.Data + "\n";
            }
            receiptInfo += "\\CCREDIT SALE\n";
            receiptInfo +=  "\\LTransaction #:\\R" + response.TranResponse.RecordNo + "\n";
            if(!string.IsNullOrWhiteSpace(response.CmdResponse.CmdStatus))
                receiptInfo += "\\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            // The account number from the response is printed after a fixed run of asterisks.
            receiptInfo +=  "\\LAccount #:\\R************" + response.TranResponse.AcctNo + "\n";
            receiptInfo +=  "\\LAuth. Code:\\R" + response.TranResponse.AuthCode + "\n";
            receiptInfo +=  "\\LCard type:\\R" + response.TranResponse.CardType + "\n";
            receiptInfo +=  "\\LEntry:\\R" + response.TranResponse.EntryMethod + "\n";
            receiptInfo +=  "\\LOrder #:\\R" + response.TranResponse.InvoiceNo + "\n";
            receiptInfo +=  "\\LOperator:\\R" + response.TranResponse.OperatorID + "\n";
            
            // The due, tips and cash-back lines appear only for positive amounts. Paid amount is
            // always printed and uses the current culture's currency format.
            if (response.TranResponse.Amount.Purchase > 0)
                receiptInfo += String.Format("\\LDue:\\R{0:c}\n", response.TranResponse.Amount.Purchase);
            
            if (response.TranResponse.Amount.Gratuity > 0)
                receiptInfo += String.Format("\\LTips:\\R{0:c}\n", response.TranResponse.Amount.Gratuity);

            if (response.TranResponse.Amount.CashBack > 0)
                receiptInfo += String.Format("\\LCash back:\\R{0:c}\n", response.TranResponse.Amount.CashBack);

            receiptInfo += String.Format("\\LPaid amount:\\R{0:c}\n", response.TranResponse.Amount.Authorize);

            // This writes back to the caller's response object, turning a null TranCode into an
            // empty string.
            if (String.IsNullOrEmpty(response.TranResponse.TranCode))
                response.TranResponse.TranCode = string.Empty;

            // When no tip was recorded, blank Tip and Total lines are printed so they can be
            // filled in by hand.
            if (response.TranResponse.Amount.Gratuity <= 0){
                receiptInfo += "\\LTip:\\R___________\n";
                receiptInfo += "\\LTotal:\\R___________\n";
            }

            receiptInfo += "\\$Disclaimer\n\n";

            // A captured signature prints a notice; otherwise a line is left for a handwritten
            // signature.
            if(signed){
                receiptInfo += "\\CDigital signature captured\n";
            }
            else{
                receiptInfo += "\\Cx____________________\n";
            }
            receiptInfo += "\\C" + response.TranResponse.CardHolder + "\n";
            receiptInfo += "\n";
            receiptInfo += "\\CMerchant copy\n";
            receiptInfo += "\n\n\n";

            return receiptInfo;

        }

        /// <summary>
        /// Same merchant-copy layout as CreatePaymentReceipt, except that the ticket number and
        /// request print lines are left out.
        /// </summary>
        private string CreateDirectPaymentReceipt(EMVSaleResponse response, bool signed){

            //Convert to Pax string

            string receiptInfo = string.Empty;

            receiptInfo +=  "\\C" + App.BusinessName + "\n";
            if(!string.IsNullOrEmpty(App.BusinessAddress))
                receiptInfo +=  "\\C" + App.BusinessAddress + "\n";
            if(!string.IsNullOrEmpty(App.BusinessCityState))
                receiptInfo +=  "\\C" + App.BusinessCityState + "\n";
            if(!string.IsNullOrEmpty(App.BusinessPhone))
                receiptInfo +=  "\\C" + App.BusinessPhone + "\n";
       
            receiptInfo += String.Format("\\LDate:\\R{0:MM/dd/yyyy}\n", DateTime.Now);
            receiptInfo += String.Format("\\LTime:\\R{0:hh:mm tt}\n", DateTime.Now);
            receiptInfo += "\\CCREDIT SALE\n";
            receiptInfo +=  "\\LTransaction #:\\R" + response.TranResponse.RecordNo + "\n";
            if(!string.IsNullOrWhiteSpace(response.CmdResponse.CmdStatus))
                receiptInfo += "\\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            receiptInfo +=  "\\LAccount #:\\R************" + response.TranResponse.AcctNo + "\n";
            receiptInfo +=  "\\LAuth. Code:\\R" + response.TranResponse.AuthCode + "\n";
            receiptInfo +=  "\\LCard type:\\R" + response.TranResponse.CardType + "\n";
            receiptInfo +=  "\\LEntry:\\R" + response.TranResponse.EntryMethod + "\n";
            receiptInfo +=  "\\LOrder #:\\R" + response.TranResponse.InvoiceNo + "\n";
            receiptInfo +=  "\\LOperator:\\R" + response.TranResponse.OperatorID + "\n";
            
            if (response.TranResponse.Amount.Purchase > 0)
                receiptInfo += String.Format("\\LDue:\\R{0:c}\n", response.TranResponse.Amount.Purchase);
            
            if (response.TranResponse.Amount.Gratuity > 0)
                receiptInfo += String.Format("\\LTips:\\R{0:c}\n", response.TranResponse.Amount.Gratuity);

            if (response.TranResponse.Amount.CashBack > 0)
                receiptInfo += String.Format("\\LCash back:\\R{0:c}\n", response.TranResponse.Amount.CashBack);

            receiptInfo += String.Format("\\LPaid amount:\\R{0:c}\n", response.TranResponse.Amount.Authorize);

            if (String.IsNullOrEmpty(response.TranResponse.TranCode))
                response.TranResponse.TranCode = string.Empty;

            if (response.TranResponse.Amount.Gratuity <= 0){
                receiptInfo += "\\LTip:\\R___________\n";
                receiptInfo += "\\LTotal:\\R___________\n";
            }

            receiptInfo += "\\$Disclaimer\n\n";

            if(signed){
                receiptInfo += "\\CDigital signature captured\n";
            }
            else{
                receiptInfo += "\\Cx____________________\n";
            }
            receiptInfo += "\\C" + response.TranResponse.CardHolder + "\n";
            receiptInfo += "\n";
            receiptInfo += "\\CMerchant copy\n";
            receiptInfo += "\n\n\n";

            return receiptInfo;

        }

        /// <summary>
        /// Builds the customer copy for a card sale. The labels here are upper-case, there is no
        /// operator or order line, and the status line is printed even when the status is empty.
        /// </summary>
        private string CreateCustomerReceipt(EMVSaleRequest request, EMVSaleResponse response)
        {
            //Convert to Pax string

            string receiptInfo = string.Empty;

            receiptInfo +=  "\\C" + App.BusinessName + "\n";
            if(!string.IsNullOrEmpty(App.BusinessAddress))
                receiptInfo +=  "\\C" + App.BusinessAddress + "\n";
            if(!string.IsNullOrEmpty(App.BusinessCityState))
                receiptInfo +=  "\\C" + App.BusinessCityState + "\n";
            if(!string.IsNullOrEmpty(App.BusinessPhone))
                receiptInfo +=  "\\C" + App.BusinessPhone + "\n";
   

            // Here the value follows the label directly, with no right-hand code between them as
            // in the merchant receipts.
            receiptInfo += String.Format("\\LDate: {0:MM/dd/yyyy}\n", DateTime.Now);
            receiptInfo += String.Format("\\LTime: {0:hh:mm tt}\n", DateTime.Now);

            // GetShortOrderNumber is always applied here. Numbers of 9 or more characters lose
            // their first 9, and a null or empty invoice prints an empty ticket number.
            receiptInfo += "\\C\\3TICKET #: " + GetShortOrderNumber(response.TranResponse.InvoiceNo) + "\n";

            receiptInfo += "\n";
            foreach (var item in request.PrintData){
                receiptInfo += "\\L" + item.Label + "\\R" + item.Data + "\n";
            }
            receiptInfo += "\\CCREDIT SALE\n";
            receiptInfo += "\\LTransaction #:\\R" + response.TranResponse.RecordNo + "\n";
            receiptInfo += "\\LAccount #:\\R************" + response.TranResponse.AcctNo + "\n";
            receiptInfo += "\\LAuth. Code:\\R" + response.TranResponse.AuthCode + "\n";
            // The null-conditional leaves the status text empty when CmdStatus is null.
            receiptInfo += "\\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            receiptInfo += "\\LCard type:\\R" + response.TranResponse.CardType + "\n";
            receiptInfo += "\\LEntry:\\R" + response.TranResponse.EntryMethod + "\n";

            if (response.TranResponse.Amount.Purchase > 0)
                receiptInfo += String.Format("\\LSALES:\\R{0:c}\n", response.TranResponse.Amount.Purchase);
            
            if (response.TranResponse.Amount.Gratuity > 0)
                receiptInfo += String.Format("\\LTIPS:\\R{0:c}\n", response.TranResponse.Amount.Gratuity);

            if (response.TranResponse.Amount.CashBack > 0)
                receiptInfo += String.Format("\\LCASH BACK:\\R{0:c}\n", response.TranResponse.Amount.CashBack);

            receiptInfo += String.Format("\\LAMOUNT:\\R{0:c}\n", response.TranResponse.Amount.Authorize);

            if (String.IsNullOrEmpty(response.TranResponse.TranCode))
                response.TranResponse.TranCode = string.Empty;

            if (response.TranResponse.Amount.Gratuity <= 0){
                receiptInfo += "\\LTip:\\R___________\n";
                receiptInfo += "\\LGrand Total:\\R___________\n";
            }

            receiptInfo += "\n";
            receiptInfo += "\\CCustomer copy\n";
            receiptInfo += "\n\n\n\n";

            return receiptInfo;

        }

        /// <summary>
        /// Builds an itemized customer receipt from a sale order: the items, then tax, tips and
        /// cash back, the total, coupon savings, and one block for each payment.
        /// </summary>
        private string CreateCustomerReceipt(SaleOrderDto saleOrder)
        {
            //Convert to Pax string

            string receiptInfo = string.Empty;

            receiptInfo +=  "\\C" + App.BusinessName + "\n";
            if(!string.IsNullOrEmpty(App.BusinessAddress))
                receiptInfo +=  "\\C" + App.BusinessAddress + "\n";
            if(!string.IsNullOrEmpty(App.BusinessCityState))
                receiptInfo +=  "\\C" + App.BusinessCityState + "\n";
            if(!string.IsNullOrEmpty(App.BusinessPhone))
                receiptInfo +=  "\\C" + App.BusinessPhone + "\n";
   

            receiptInfo += String.Format("\\LDate: {0:MM/dd/yyyy}\n", DateTime.Now);
            receiptInfo += String.Format("\\LTime: {0:hh:mm tt}\n", DateTime.Now);

            // Customer name and phone lines appear only when they are non-empty.
            if(!string.IsNullOrEmpty(saleOrder.CustomerFullName))
                receiptInfo += "\\LCustomer: " + saleOrder.CustomerFullName + "\n";
            if(!string.IsNullOrEmpty(saleOrder.CustomerPhone))
                receiptInfo += "\\LPhone: " + saleOrder.CustomerPhone + "\n";

            receiptInfo += "\n";

            receiptInfo += "\\C\\3TICKET #: " + saleOrder.ShortOrderNumber + "\n";

            // Each item prints as quantity, name notes and the subtotal before tax.
            foreach(var item in saleOrder.SaleOrderItems){
                // A fractional quantity prints as it is, for example 1.5x. A whole quantity is
                // truncated first, so 2.00 prints as 2x instead of showing trailing decimals.
                if(item.Quantity - Math.Truncate(item.Quantity) > 0) {
                    receiptInfo += String.Format("\\L{0}x {1}\\R{2:c}\n", item.Quantity, item.NameNotes, item.SubtotalBeforeTax);
                }
                else{
                    receiptInfo += String.Format("\\L{0}x {1}\\R{2:c}\n", Math.Truncate(item.Quantity), item.NameNotes, item.SubtotalBeforeTax);
                }
            }
            receiptInfo +=  "\\C* * *\n";

            if (saleOrder.SaleTax > 0)
                receiptInfo += String.Format("\\LSALETAX:\\R{0:c}\n", saleOrder.SaleTax);
            
            if (saleOrder.Tips > 0)
                receiptInfo += String.Format("\\LTIPS:\\R{0:c}\n", saleOrder.Tips);

            if (saleOrder.Cashback > 0)
                receiptInfo += String.Format("\\LCASH BACK:\\R{0:c}\n", saleOrder.Cashback);

            receiptInfo += String.Format("\\LTOTAL:\\R{0:c}\n", saleOrder.GrandTotal);

            // Coupon payments are matched case-insensitively by upper-casing PaymentMethod; the
            // amounts of every match are summed.
            var couponAmount = saleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);

            // With a grand total of 50 and coupons of 10, this prints 40 as the amount to pay and
            // 10 as the saving, each in currency format.
            if(couponAmount > 0){
                receiptInfo += String.Format("\\R** You pay   {0:c} **",saleOrder.GrandTotal - couponAmount);
                receiptInfo += String.Format("\\R** Coupon saving  {0:c} **",couponAmount);
            }

            receiptInfo +=  "\\CPAYMENTS\n";

            // Every payment is listed, including coupon payments, with its record number, auth
            // code, masked account, amount, card type, status and entry method.
            foreach(var item in saleOrder.Payments){
                receiptInfo += "\\LTransaction #:\\R" + item.RecordNo + "\n";
                receiptInfo += "\\LAuth. Code:\\R" + item.AuthCode + "\n";
                receiptInfo += "\\LAccount #:\\R************" + item.AcctNo + "\n";
                receiptInfo += string.Format("\\LAMOUNT: \\R{0:c}\n", item.Amount);
                receiptInfo += "\\LCard type:\\R" + item.CardType + "\n";
                receiptInfo += "\\LStatus: " + item.CaptureStatus?.ToUpper() + "\n";
                receiptInfo += "\\LEntry:\\R" + item.EntryMethod + "\n";

                receiptInfo += "\\C* * *\n";
            }

            receiptInfo += "\n";
            receiptInfo += "\\CCustomer copy\n";
            receiptInfo += "\n\n\n\n";

            return receiptInfo;

        }

        /// <summary>
        /// Builds a payment report with a business header, the method name and date range in upper
        /// case, one block per payment, and a printed-at footer.
        /// </summary>
        private string CreatePaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate){

            //Convert to Pax string

            string reportInfo = string.Empty;

            reportInfo +=  "\\C" + App.BusinessName + "\n";
            if(!string.IsNullOrEmpty(App.BusinessAddress))
                reportInfo +=  "\\C" + App.BusinessAddress + "\n";
            if(!string.IsNullOrEmpty(App.BusinessCityState))
                reportInfo +=  "\\C" + App.BusinessCityState + "\n";
            if(!string.IsNullOrEmpty(App.BusinessPhone))
                reportInfo +=  "\\C" + App.BusinessPhone + "\n";

            reportInfo += "\\C\\3PAYMENT REPORT\n";
            // Calling ToUpper means PaymentMethod must not be null.
            reportInfo += "\\C\\3" + PaymentMethod.ToUpper() + "\n";
            reportInfo += String.Format("\\LFrom:\\R{0:MM/dd/yyyy}\n", StartDate);
            reportInfo += String.Format("\\LTo:\\R{0:MM/dd/yyyy}\n\n", EndDate);

            foreach (var item in Payments)
            {
                reportInfo += "\\LTicket #\\R" + item.InvoiceNo + "\n";
                reportInfo += "\\LCashier \\R" + item.UserTrace + "\n";

                // Tips and cash back are printed only when positive; the paid amount is always
                // printed.
                if (item.Gratuity > 0){
                    reportInfo += String.Format("\\LTips \\R{0:c}\n", item.Gratuity);
                }

                if (item.Cashback > 0){
                    reportInfo += String.Format("\\LCash back\\R{0:c}\n", item.Cashback);
                }

                // The card line appears only when an account number exists, after a shorter mask
                // than the receipts use.
                if (!string.IsNullOrEmpty(item.AcctNo)){
                    reportInfo += "\\LCard #\\R****" + item.AcctNo + "\n";
                }

                reportInfo += String.Format("\\LPaid amount \\R{0:c}\n", item.Amount);

                if (!string.IsNullOrEmpty(item.AuthCode)){
                    reportInfo += "\\LAuth code\\R" + item.AuthCode + "\n";
                }
                
                reportInfo += "\n";
            }

            // The footer records when the report was printed, not the report's date range.
            reportInfo += String.Format("\\CPrinted: {0:MM/dd/yyyy hh:mm tt}",DateTime.Now);
            reportInfo += "\n\n\n\n";
            
            return reportInfo;
        }

        /// <summary>
        /// Prints caller-supplied lines as they are, with no header or footer added, and then
        /// returns to the app.
        /// </summary>
        public async Task PrintText(PrintTextRequest req)
        {
            //Convert printdata to print text
            var printText = ConvertToPrintData(req.PrintData);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                printText, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Adds a newline after each line's content. An empty PrintLines gives an empty string, and
        /// that empty string is still sent to the printer.
        /// </summary>
        private string ConvertToPrintData(PrintMessage printData){
            //Convert to Pax string

            string receiptInfo = string.Empty;

            foreach(var item in printData.PrintLines){
                receiptInfo += item.content + "\n";
            }
            return receiptInfo;
        }

        public Task OpenCashDrawer()
        {
            return Task.Run(()=>{});
        }

        /// <summary>
        /// Prints a short sign-in slip: business name, the provider name in upper case, and the
        /// sign-in date and time, followed by when it was printed.
        /// </summary>
        public async Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider)
        {
            string receiptInfo = string.Empty;
            receiptInfo +=  "\\C" + App.BusinessName + "\n";
            receiptInfo +=  "\\CProvider: " + provider.Name?.ToUpper() + "\n";

            receiptInfo += String.Format("\\LSign-in Date:\\R{0:MM/dd/yyyy}\n", signInTime);
            receiptInfo += String.Format("\\LSign-in Time:\\R{0:hh:mm:ss tt}\n\n", signInTime);

            receiptInfo += string.Format("\\CPrinted: {0:MM/dd/yyyy hh:mm tt}\n\n\n\n", DateTime.Now);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                receiptInfo, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Prints a provider report: clock-in/out records, then either each order item or a daily
        /// breakdown, then a summary. The printFullReport flag and App settings choose which
        /// sections appear.
        /// </summary>
        public async Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            string receiptInfo = string.Empty;
            receiptInfo +=  "\\C" + App.BusinessName + "\n";

            receiptInfo += "\\CPROVIDER REPORT\n";
            receiptInfo +=  "\\CProvider:" + ProviderName?.ToUpper() + "\n";
            receiptInfo += String.Format("\\CFrom: {0:MM/dd/yyyy}\n", StartDate);
            receiptInfo += String.Format("\\CTo: {0:MM/dd/yyyy}\n", EndDate);

            receiptInfo += "\\LCLOCK-IN/OUT\n";
            // The "no data" line appears only for an empty list. If every record is skipped by the
            // end-time test below, the heading prints with nothing under it.
            if(!ProviderReport.WorkRecords.Any())
            {
                receiptInfo += "\\CNo clock-in/out data\n";
            }
            foreach (var item in ProviderReport.WorkRecords)
            {
                // Only records with an end time after 1 January 1900 are printed; records whose
                // end time is at or before that date are left out.
                if (item.EndTime > new DateTime(1900,1,1))
                {
                    receiptInfo += "\\LIn\\R" + item.StartTime.ToString("MM/dd/yyyy hh:mm tt") + "\n";
                    receiptInfo += "\\LOut\\R" + item.EndTime.ToString("MM/dd/yyyy hh:mm tt") + "\n";
                    receiptInfo += string.Format("\\LWorking hours\\R{0}\n", item.WorkingTimeInHours);
                }
            }

            // The full report lists each order item with its number and subtotal. Otherwise one
            // line per day with that day's subtotal is printed.
            if(printFullReport)
            {
                receiptInfo += "\\LSALES DETAILS\n";
                if(!ProviderReport.OrderItems.Any())
                {
                    receiptInfo += "\\CNo sale data\n";
                }
                foreach (var item in ProviderReport.OrderItems)
                {
                    receiptInfo += string.Format("\\L#{0}\\R{1:c}\n", item.OrderNumber, item.SubtotalBeforeTax);
                    // Item name notes are added only when App.ReportVeryDetailed is set.
                    if (App.ReportVeryDetailed)
                    {
                        receiptInfo +=  "\\L" + item.NameNotes + "\n";
                    }
                    if (item.Tip > 0)
                    {
                        receiptInfo += string.Format("\\LTips\\R{0:c}\n", item.Tip);
                    }
                }
            }
            else
            {
                // The daily view prints tips on their own line, and only when that day's tip is
                // positive.
                receiptInfo += "\\LSALES BY DAY\n";
                if(!ProviderReport.DaySaleReports.Any())
                {
                    receiptInfo += "\\CNo sale data\n";
                }
                foreach (var item in ProviderReport.DaySaleReports)
                {
                    receiptInfo += string.Format("\\L{0:MM/dd/yyyy}\\R{1:c}\n", item.Date, item.Subtotal);
                    if (item.Tip > 0)
                    {
                        receiptInfo += string.Format("\\LTips:{0:c}\n", item.Tip);
                    }
                }
            }

            receiptInfo += "\n";
            receiptInfo += "\\LSUMMARY\n";
            // When App.NonCommission is set, the sales, cost deduction, net sales and commission
            // lines are all left out.
            if(!App.NonCommission)
            {
                receiptInfo += string.Format("\\LSales:\\R{0:c}\n", ProviderReport.Sales);
                if (ProviderReport.StandardCost != 0)
                {
                    receiptInfo += string.Format("\\LCost deduction:\\R{0:c}\n", ProviderReport.StandardCost);
                }
                // Net sales is sales minus standard cost. The cost line itself is printed only
                // when that cost is non-zero.
                receiptInfo += string.Format("\\LNet sales:\\R{0:c}\n", ProviderReport.Sales - ProviderReport.StandardCost);
                receiptInfo += string.Format("\\LCommission:\\R{0:c}\n", ProviderReport.Commission);
            }
            receiptInfo += string.Format("\\LGratuity/Tips:\\R{0:c}\n", ProviderReport.Tips);
            receiptInfo += string.Format("\\LPayable:\\R{0:c}\n", ProviderReport.Payable);
            // The split shows the commission share at the taxable cash rate and the rest of the
            // payable. For example, a rate of 0.4, commission of 200 and payable of 250 prints 80
            // / 170.
            var splitAmount = ProviderReport.TaxableCashPaymentRate * ProviderReport.Commission;
            receiptInfo += string.Format("\\LSplit payment:\\R{0:c} / {1:c}\n", splitAmount, ProviderReport.Payable - splitAmount);
            receiptInfo += string.Format("\\LWorking hours:\\R{0:N2} hrs\n", ProviderReport.TotalWorkHours);
            receiptInfo += string.Format("\\LCash collected:\\R{0:c}\n\n", ProviderReport.CashCollected);

            receiptInfo += string.Format("\\CPrinted: {0:MM/dd/yyyy hh:mm tt}\n\n\n\n", DateTime.Now);

            // Send to terminal   
            await paxTerminal.Printer(_version, 1,
                receiptInfo, _ipAddress, _portNumber);

            openApp.ReturnToPRINOZOFromPaymentApp();
        }

        /// <summary>
        /// Shortens an order number for display. Null or empty gives an empty string, and numbers
        /// shorter than 9 characters are returned unchanged.
        /// </summary>
        private string GetShortOrderNumber(string orderNumber){
			if(!string.IsNullOrEmpty(orderNumber))
			{
				if(orderNumber.Length < 9){
					return orderNumber;
				}
				else{
					// Substring(9) keeps everything from index 9 on. So "123456789AB" gives "AB",
					// and a number exactly 9 characters long gives an empty string.
					return orderNumber.Substring(9) ?? "";
				}
			}
			return string.Empty;
        }

        public Task PrintTechReceipt(SaleOrderDto saleOrder)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Looks up a stored transaction on the terminal and copies its account, amount, reference,
        /// card, auth and timestamp data into the response.
        /// </summary>
        public async Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
			DisplayTransResponse res = new DisplayTransResponse();
            int intPort;
            // RefNum is parsed as an integer, becoming 0 if it is not numeric, and is passed as
            // the last argument of the display call.
            int.TryParse(req.RefNum, out intPort);

            // A fixed version string and the App terminal settings are used here, not the static
            // fields set by InitAsync or Reset.
            PaxDisplayTransResponse resp = await paxTerminal.DoDisplayTransaction("1.26",App.TerminalIpAddress,App.TerminalPort,intPort);
			if(resp != null){

				res.BogusAccountNum = resp.AccountInfo.AccountNo;
				// The approved amount is turned into a string as it is, without the division by
				// 100 used elsewhere.
				res.ApprovedAmount = resp.AmountInfo.ApproveAmount.ToString();
				res.RefNum = resp.TransNo;
				res.ECRRefNum = resp.EcrRef;
				res.CardType = resp.AccountInfo.CardType;
				res.EntryMethod = resp.AccountInfo.EntryMethod;
				res.AuthCode = resp.HostInfo.AuthCode;
				res.Message = resp.HostInfo.HostResponseMessage;
				res.Timestamp = resp.TraceInfo.TimeStamp;
			}

            openApp.ReturnToPRINOZOFromPaymentApp();

			return res;
        }

        public Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            return Task.Delay(100);
        }


        public Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the terminal's message, then waits 250 ms before completing. No return-to-app
        /// call is made.
        /// </summary>
        public async Task ClearMessage()
        {
            await paxTerminal.DoClearMessage(_version, _ipAddress, _portNumber);
            await Task.Delay(250);
        }

        /// <summary>
        /// Sends a cancel to the terminal at the stored address and port.
        /// </summary>
        public async Task Cancel()
        {
            await paxTerminal.DoCancel(_version, _ipAddress, _portNumber);

			// The app is brought back only when the configured terminal address is the loopback
			// address.
			if(App.TerminalIpAddress == "127.0.0.1")
				openApp.ReturnToPRINOZOFromPaymentApp();
        }

        public Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            return Task.Delay(100);
        }

        public Task PrintGiftCardReceipt(GiftCardDto card)
        {
            return Task.Delay(100);
        }
    }

}
