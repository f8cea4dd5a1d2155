/*
 * Adapts the app's card-payment interface to a network payment terminal. Each operation builds a
 * typed request packet that carries the shared auth code, sends it with
 * Terminal<TReq,TResp>.ExecuteAsync to the stored IP address and port, and maps the reply back
 * into the app's response DTOs. The address, port and auth code are static fields, so every
 * instance shares them: the constructor seeds them from App settings, InitAsync can replace them,
 * and every later request uses whichever values were written last. Money goes out as whole cents
 * and comes back divided by 100. Many interface members do no terminal work and just return a
 * finished or briefly delayed task.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex.Payment
{
    /// <summary>
    /// ICardPayment implementation in which each transaction method is self-contained: it builds a
    /// packet, awaits one terminal round trip, then maps the reply. Nothing is carried between
    /// calls except the three static connection fields.
    /// </summary>
    public class Exadigm : ICardPayment
    {
        /// <summary>
        /// Static, so a value written through any instance is seen by all of them; every request
        /// method reads it as the target address.
        /// </summary>
        private static string _ipAddress;
        /// <summary>
        /// Target port for every request; InitAsync stores 8765 here when it is passed 0.
        /// </summary>
        private static int _portNumber;
        /// <summary>
        /// Copied into packetAuthorization of every packet this class sends, including print and UI
        /// requests.
        /// </summary>
        private static string _authCode;
        /// <summary>
        /// Resolved once per instance through the Xamarin.Forms DependencyService; used only to
        /// switch apps after preauth, postauth and sale calls.
        /// </summary>
        private IOpenAppService openApp;

        /// <summary>
        /// Constructing any instance overwrites the shared address and port with App's current
        /// values, replacing whatever an earlier InitAsync call stored.
        /// </summary>
        public Exadigm()
        {
            _ipAddress = App.TerminalIpAddress;
            _portNumber = App.TerminalPort;
            // Resets the shared auth code to the same default that InitAsync falls back to when
            // given an empty code.
            _authCode = "<AUTH_CODE>";
            openApp = DependencyService.Get<IOpenAppService>();
        }

        /// <summary>
        /// Ignores all of its arguments and completes after 100 ms; connection settings change only
        /// through the constructor and InitAsync.
        /// </summary>
        public Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
        {
            return Task.Delay(100);
        }
        /// <summary>
        /// Runs on a thread-pool task, so the missing-address exception is not thrown to the caller
        /// directly but surfaces as a faulted task when it is awaited. A successful call always
        /// yields an empty string.
        /// </summary>
        public Task<string> InitAsync(string ipAddress, int portNumber, string authCode = "<AUTH_CODE>")
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(ipAddress))
                {
                    throw new Exception("IP address is required");
                }

                _ipAddress = ipAddress;
                // Port 0 selects 8765; any other value, negative ones included, is stored exactly
                // as passed.
                if (portNumber != 0)
                {
                    _portNumber = portNumber;
                }
                else
                {
                    _portNumber = 8765;
                }

                // A null or empty code falls back to the default; any other text replaces the
                // shared code for all instances.
                if (string.IsNullOrEmpty(authCode))
                {
                    _authCode = "<AUTH_CODE>";
                }
                else
                {
                    _authCode = authCode;
                }

                return "";
            });
        }

        /// <summary>
        /// Ignores its arguments and sends nothing to the terminal; it only completes after 100 ms.
        /// </summary>
        public Task Reset(string ipAddress, int portNumber, string authCode)
        {
            return Task.Delay(100);
        }

        private static void WriteXMLLog(string transactionId, string req, string resp)
        {
        }

        /// <summary>
        /// Sends a Preauthorization under PerformAuthorizationRequest, with the parsed record
        /// number as the transaction ID, terminal prompting switched on and only the merchant
        /// receipt printed.
        /// </summary>
        public async Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            var response = new EMVSaleResponse();
            var exaReq = new ExadigmTransactionRequest();
            var resp = new ExadigmTransactionResponse();

            int recNo = 0;
            // TryParse leaves recNo at 0 when RecordNo is null or not a whole number, for example
            // "A12", and that 0 is then sent as the transactionID.
            int.TryParse(req.Transaction.RecordNo, out recNo);

            // Amounts become cents by multiplying by 100 and casting to int, which drops any
            // fraction of a cent toward zero: a purchase of 12.345 is sent as 1234.
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.PerformAuthorizationRequest,
                transactionType = ExadigmTransactionType.Preauthorization,
                transactionID = recNo,
                baseAmount = (int)(req.Transaction.Amount.Purchase * 100),
                taxFlag = ExadigmTaxFlag.TaxIncluded,
                tipAmount = (int)(req.Transaction.Amount.Gratuity * 100),
                receiptCount = ExadigmReceiptCount.PrintMerchant,
                terminalInputFlag = ExadigmInputFlag.PromptForInput
            };

            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            // There is no try/catch here, so an exception from ExecuteAsync reaches the caller and
            // no response object is returned.
            resp = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);

            // The switch back happens after the terminal reply arrives and before mapping, and
            // only when App.TerminalType is Pax_AR_Series.
            if (App.TerminalType == PaymentTerminalType.Pax_AR_Series)
            {
                openApp.ReturnToPRINOZOFromPaymentApp();
            }

            // CmdStatus is the ToString text of the terminal's result code. UserTrace is echoed
            // from the request so the caller can match the reply to what it sent.
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = resp.packetData.resultCode.ToString(),
                TextResponse = resp.packetData.hostMessage,
                UserTrace = req.Transaction.UserTrace
            };

            response.CmdResponse.CmdStatus = resp.packetData.resultCode.ToString();
            response.TranResponse.AuthCode = resp.packetData.authorizationCode;
            // Each cent value is cast to decimal before the division, so two decimal places are
            // kept: a total of 1234 maps to 12.34.
            response.TranResponse.Amount.Authorize = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.CashBack = ((decimal)resp.packetData.cashbackAmount) / 100;
            response.TranResponse.Amount.Gratuity = ((decimal)resp.packetData.tipAmount) / 100;
            response.TranResponse.AcctNo = resp.packetData.cardNumber;
            response.TranResponse.CaptureStatus = resp.packetData.hostMessage;
            response.TranResponse.CardType = resp.packetData.cardIssuer;
            response.TranResponse.EntryMethod = resp.packetData.cardDataEntry.ToString();
            // Date and time are read from the device clock at mapping time, not taken from the
            // terminal. "hh" with "tt" gives a 12-hour clock with the culture's AM/PM designator.
            response.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            response.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            response.TranResponse.InvoiceNo = req.Transaction.InvoiceNo;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            // RecordNo and ProcessData both receive the terminal's transactionID. The postauth,
            // tip-adjust, void and return methods here parse RecordNo back into transactionID.
            response.TranResponse.RecordNo = resp.packetData.transactionID;
            response.TranResponse.ProcessData = resp.packetData.transactionID;
            response.TranResponse.AcqRefData = resp.packetData.referenceNumber;

            // Serializes the request and the reply with Json.NET and passes both to WriteXMLLog,
            // labelled with the transaction ID that was sent.
            WriteXMLLog(string.Format("Pre Auth: {0}", exaReq.packetData.transactionID), JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(resp));
            return response;
        }

        /// <summary>
        /// Same flow and mapping as EMVPreAuth, except that the type is Postauthorization and the
        /// terminal prompts for which receipt to print.
        /// </summary>
        public async Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            var response = new EMVSaleResponse();
            var exaReq = new ExadigmTransactionRequest();
            var resp = new ExadigmTransactionResponse();

            // Same parsing rule as preauth: a missing or non-numeric RecordNo becomes transaction
            // ID 0.
            int recNo = 0;
            int.TryParse(req.Transaction.RecordNo, out recNo);

            //Setup Request Packet
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.PerformAuthorizationRequest,
                transactionType = ExadigmTransactionType.Postauthorization,
                transactionID = recNo,
                baseAmount = (int)(req.Transaction.Amount.Purchase * 100),
                taxFlag = ExadigmTaxFlag.TaxIncluded,
                tipAmount = (int)(req.Transaction.Amount.Gratuity * 100),
                receiptCount = ExadigmReceiptCount.PromtForReceiptToPrint,
                terminalInputFlag = ExadigmInputFlag.PromptForInput
            };

            exaReq.packetData = packetData;

            // As in preauth, exceptions from the terminal call are not caught here.
            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            resp = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);

            // Same app switch as preauth, done only for Pax_AR_Series terminals.
            if (App.TerminalType == PaymentTerminalType.Pax_AR_Series)
            {
                openApp.ReturnToPRINOZOFromPaymentApp();
            }

            //Map Response
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = resp.packetData.resultCode.ToString(),
                TextResponse = resp.packetData.hostMessage,
                UserTrace = req.Transaction.UserTrace
            };

            response.CmdResponse.CmdStatus = resp.packetData.resultCode.ToString();
            response.TranResponse.AuthCode = resp.packetData.authorizationCode;
            response.TranResponse.Amount.Authorize = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.CashBack = ((decimal)resp.packetData.cashbackAmount) / 100;
            response.TranResponse.Amount.Gratuity = ((decimal)resp.packetData.tipAmount) / 100;
            response.TranResponse.AcctNo = resp.packetData.cardNumber;
            response.TranResponse.CaptureStatus = resp.packetData.hostMessage;
            response.TranResponse.CardType = resp.packetData.cardIssuer;
            response.TranResponse.EntryMethod = resp.packetData.cardDataEntry.ToString();
            response.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            response.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            response.TranResponse.InvoiceNo = req.Transaction.InvoiceNo;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            response.TranResponse.RecordNo = resp.packetData.transactionID;
            response.TranResponse.ProcessData = resp.packetData.transactionID;
            response.TranResponse.AcqRefData = resp.packetData.referenceNumber;

            WriteXMLLog(string.Format("Pre Auth: {0}", exaReq.packetData.transactionID), JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(resp));
            return response;
        }

        /// <summary>
        /// Starts from a credit sale with no prompting and a prompt for which receipt to print,
        /// then adjusts the packet from App settings and request flags. This is the only
        /// transaction method that checks for an "ERROR" status before mapping the reply.
        /// </summary>
        public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
        {
            var response = new EMVSaleResponse();
            var exaReq = new ExadigmTransactionRequest();

            // Default receipt choice; it is replaced below when App.CustomerInterface is true.
            ExadigmReceiptCount receiptCount = ExadigmReceiptCount.PromtForReceiptToPrint;
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.PerformCreditSale,
                transactionType = ExadigmTransactionType.CreditSale,
                baseAmount = (int)(req.Transaction.Amount.Purchase * 100),
                taxFlag = ExadigmTaxFlag.TaxIncluded,
                tipAmount = (int)(req.Transaction.Amount.Gratuity * 100),
                cashbackAmount = (int)(req.Transaction.Amount.CashBack * 100),
                receiptCount = receiptCount,
                terminalInputFlag = ExadigmInputFlag.DoNotPromptForInput //Will either be PromptForInput or DoNotPromptForInput
            };

            // Only an explicit true selects printing both the merchant and the customer copies.
            if(App.CustomerInterface == true)
            {
                packetData.receiptCount = ExadigmReceiptCount.PrintMerchantAndCustomer;
            }

            // Any positive cashback turns the request into a DebitSale sent under
            // PerformAuthorizationRequest: 20.00 cashback is sent as 2000 with type DebitSale. A
            // zero cashback keeps the credit sale, and cashbackAmount is still sent as 0.
            if (req.Transaction.Amount.CashBack > 0)
            {
                packetData.requestID = ExadigmRequestID.PerformAuthorizationRequest;
                packetData.transactionType = ExadigmTransactionType.DebitSale;
            }

            // Only a true value turns terminal prompting on; any other value keeps
            // DoNotPromptForInput from the initializer.
            if(req.TerminalPromForInput == true)
            {
                packetData.terminalInputFlag = ExadigmInputFlag.PromptForInput;
            }

            // Set outside the initializer, so every sale asks the terminal not to display a tip
            // amount.
            packetData.tipFlag = ExadigmTipFlag.DoNotDisplayTipAmount;

            // Signature capture is requested only when the request asks for it; otherwise
            // signatureCaptureFlag keeps the packet's default value.
            if(req.SignatureCapture == true)
            {
                packetData.signatureCaptureFlag = ExadimSignatureCaptureFlag.Capture;
            }

            // Extra receipt lines are attached only when there are 1 to 10 entries. With 0
            // entries, or with 11 or more, none are sent at all rather than a shortened list, and
            // the entries keep their list order.
            if (req.PrintData.Count > 0 && req.PrintData.Count <= 10)
            {
                var receiptDetail = new ExadigmReceiptDetail();
                foreach (var item in req.PrintData)
                {
                    receiptDetail.receiptData.Add(new ExadigmReceiptDetail.ExadigmReceiptData
                    {
                        label = item.Label,
                        data = item.Data
                    });
                }
                packetData.receiptDetail = receiptDetail;
            }

            // The packet is attached only after every flag above has been settled.
            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            // No try/catch, so an exception from the terminal call reaches the caller.
            var resp = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);
            if (App.TerminalType == PaymentTerminalType.Pax_AR_Series)
            {
                openApp.ReturnToPRINOZOFromPaymentApp();
            }

            // Equals is an ordinal, case-sensitive comparison, so "ERROR" matches and "error" does
            // not. On a match only CmdResponse is filled, with the status and message text,
            // TranResponse stays as constructed, and nothing is logged.
            if (!String.IsNullOrEmpty(resp.packetData.status) && resp.packetData.status.Equals("ERROR"))
            {
                response.CmdResponse = new CmdResponse
                {
                    CmdStatus = resp.packetData.status,
                    TextResponse = resp.packetData.message,
                    UserTrace = req.Transaction.UserTrace
                };
                return response;
            }

            // In the normal path CmdStatus comes from resultCode and the text from hostMessage,
            // not from the status and message fields checked above.
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = resp.packetData.resultCode.ToString(),
                TextResponse = resp.packetData.hostMessage,
                UserTrace = req.Transaction.UserTrace
            };

            response.TranResponse.AuthCode = resp.packetData.authorizationCode;
            response.TranResponse.Amount.Authorize = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.CashBack = ((decimal)resp.packetData.cashbackAmount) / 100;
            response.TranResponse.Amount.Gratuity = ((decimal)resp.packetData.tipAmount) / 100;
            response.TranResponse.AcctNo = resp.packetData.cardNumber;
            response.TranResponse.CaptureStatus = resp.packetData.hostMessage;
            response.TranResponse.CardType = resp.packetData.cardIssuer;
            response.TranResponse.EntryMethod = resp.packetData.cardDataEntry.ToString();
            response.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            response.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            response.TranResponse.InvoiceNo = req.Transaction.InvoiceNo;
            // The sale is the only method here that copies MerchantID into the response.
            response.TranResponse.MerchantID = req.Transaction.MerchantID;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            response.TranResponse.RecordNo = resp.packetData.transactionID;
            response.TranResponse.ProcessData = resp.packetData.transactionID;
            response.TranResponse.AcqRefData = resp.packetData.referenceNumber;

            // Each EMV tag is appended followed by a newline. String concatenation treats a null
            // PrintData as empty, so the first tag starts the text.
            foreach (var emv in resp.packetData.emvTags)
            {
                response.PrintData = response.PrintData + emv + Environment.NewLine;
            }

            // The sale log is labelled with the invoice number instead of the terminal transaction
            // ID.
            WriteXMLLog("EMVSale: " + req.Transaction.InvoiceNo, JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(resp));
            return response;
        }

        /// <summary>
        /// Sends an AddTip for the parsed transaction ID. It carries only the tip in cents, with no
        /// base amount and no input flag, and asks for nothing to be printed; no app switch
        /// follows.
        /// </summary>
        public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries)
        {
            var response = new AdjustByRecordNoResponse();
            var exaReq = new ExadigmTransactionRequest();
            var resp = new ExadigmTransactionResponse();

            // Same parsing rule: an unparseable RecordNo sends transaction ID 0.
            int recNo = 0;
            int.TryParse(req.Transaction.RecordNo, out recNo);

            //Setup Request Packet
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.PerformAuthorizationRequest,
                transactionType = ExadigmTransactionType.AddTip,
                transactionID = recNo,
                taxFlag = ExadigmTaxFlag.TaxIncluded,
                tipAmount = (int)(req.Transaction.Amount.Gratuity * 100),
                receiptCount = ExadigmReceiptCount.DoNotPrint,
            };
            exaReq.packetData = packetData;

            // Exceptions from the terminal call are not caught here.
            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            resp = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);

            //Map Response
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = resp.packetData.resultCode.ToString(),
                TextResponse = resp.packetData.hostMessage,
                UserTrace = req.Transaction.UserTrace
            };

            // The response is mapped field by field in the same way as for preauth and sale,
            // including the cent-to-decimal division.
            response.TranResponse.AuthCode = resp.packetData.authorizationCode;
            response.TranResponse.Amount.Authorize = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.CashBack = ((decimal)resp.packetData.cashbackAmount) / 100;
            response.TranResponse.Amount.Gratuity = ((decimal)resp.packetData.tipAmount) / 100;
            response.TranResponse.AcctNo = resp.packetData.cardNumber;
            response.TranResponse.CaptureStatus = resp.packetData.hostMessage;
            response.TranResponse.CardType = resp.packetData.cardIssuer;
            response.TranResponse.EntryMethod = resp.packetData.cardDataEntry.ToString();
            response.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            response.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            response.TranResponse.InvoiceNo = req.Transaction.InvoiceNo;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            response.TranResponse.RecordNo = resp.packetData.transactionID;
            response.TranResponse.ProcessData = resp.packetData.transactionID;
            response.TranResponse.AcqRefData = resp.packetData.referenceNumber;

            WriteXMLLog(string.Format("AdjustTip: {0}", exaReq.packetData.transactionID), JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(resp));
            return response;
        }

        /// <summary>
        /// Voids by the transaction ID parsed from RecordNo, resending the purchase and tip in
        /// cents, with no prompting and a prompt for which receipt to print. No app switch follows.
        /// </summary>
        public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
        {
            var response = new VoidSaleByRecordNoResponse();
            var exaReq = new ExadigmTransactionRequest();
            var resp = new ExadigmTransactionResponse();

            int recNo = 0;
            int.TryParse(req.Transaction.RecordNo, out recNo);

            // Default receipt choice; unlike the sale, nothing here changes it.
            ExadigmReceiptCount receiptCount = ExadigmReceiptCount.PromtForReceiptToPrint;
            //Setup Request Packet
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                transactionID = recNo,
                requestID = ExadigmRequestID.PerformAuthorizationRequest,
                transactionType = ExadigmTransactionType.VoidTRNID,
                baseAmount = (int)(req.Transaction.Amount.Purchase * 100),
                taxFlag = ExadigmTaxFlag.TaxIncluded,
                tipAmount = (int)(req.Transaction.Amount.Gratuity * 100),
                receiptCount = receiptCount,
                terminalInputFlag = ExadigmInputFlag.DoNotPromptForInput //Will either be PromptForInput or DoNotPromptForInput
            };
            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            // There is no try/catch here, so terminal errors reach the caller.
            resp = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);

            //Map Response
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = resp.packetData.resultCode.ToString(),
                TextResponse = resp.packetData.hostMessage,
                UserTrace = req.Transaction.UserTrace
            };

            response.TranResponse.AuthCode = resp.packetData.authorizationCode;
            response.TranResponse.Amount.Authorize = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.CashBack = ((decimal)resp.packetData.cashbackAmount) / 100;
            response.TranResponse.Amount.Gratuity = ((decimal)resp.packetData.tipAmount) / 100;
            response.TranResponse.AcctNo = resp.packetData.cardNumber;
            response.TranResponse.CaptureStatus = resp.packetData.hostMessage;
            response.TranResponse.CardType = resp.packetData.cardIssuer;
            response.TranResponse.EntryMethod = resp.packetData.cardDataEntry.ToString();
            // Built from separate components with no zero padding and a 24-hour hour: 9:05:03 on
            // the clock becomes "9:5:3". This differs from the format strings used by the other
            // methods.
            response.TranResponse.Date = String.Format("{0}/{1}/{2}", DateTime.Today.Month, DateTime.Today.Day, DateTime.Today.Year);
            response.TranResponse.Time = String.Format("{0}:{1}:{2}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            response.TranResponse.InvoiceNo = req.Transaction.InvoiceNo;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            response.TranResponse.RecordNo = resp.packetData.transactionID;
            response.TranResponse.ProcessData = resp.packetData.transactionID;
            response.TranResponse.AcqRefData = resp.packetData.referenceNumber;

            // Labelled with the invoice number, like the sale log.
            WriteXMLLog("VoidSale: " + req.Transaction.InvoiceNo, JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(resp));
            return response;
        }

        /// <summary>
        /// Sends a credit return tied to the original transaction ID, carrying the purchase and tip
        /// in cents. ManualEntry changes the transaction type; no app switch follows.
        /// </summary>
        public async Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
        {
            var response = new EMVReturnResponse();
            var exaReq = new ExadigmTransactionRequest();
            //Map Request

            decimal baseAmount = req.Transaction.Amount.Purchase;

            // Same parsing rule as the other methods: an unparseable RecordNo becomes 0.
            int recNo = 0;
            int.TryParse(req.Transaction.RecordNo, out recNo);

            //Setup Request Packet
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.PerformAuthorizationRequest,
                transactionType = ExadigmTransactionType.CreditReturn,
                transactionID = recNo,
                baseAmount = (int)(baseAmount * 100),
                taxFlag = ExadigmTaxFlag.TaxIncluded,
                tipAmount = (int)(req.Transaction.Amount.Gratuity * 100),
                receiptCount = ExadigmReceiptCount.PromtForReceiptToPrint,
            };

            // Only an explicit true replaces CreditReturn with EBTFoodReturn; any other value
            // keeps the credit return.
            if(req.ManualEntry == true)
            {
                packetData.transactionType = ExadigmTransactionType.EBTFoodReturn;
            }
            
            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            // Exceptions from the terminal call reach the caller.
            var resp = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);

            //Map Response
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = resp.packetData.resultCode.ToString(),
                TextResponse = resp.packetData.hostMessage,
                UserTrace = req.Transaction.UserTrace
            };

            response.TranResponse.AuthCode = resp.packetData.authorizationCode;
            // Purchase and Authorize both receive the terminal's total, so the returned purchase
            // is what the terminal reports, not the amount that was requested.
            response.TranResponse.Amount.Purchase = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.Authorize = ((decimal)resp.packetData.totalAmount) / 100;
            response.TranResponse.Amount.CashBack = ((decimal)resp.packetData.cashbackAmount) / 100;
            response.TranResponse.Amount.Gratuity = ((decimal)resp.packetData.tipAmount) / 100;
            response.TranResponse.AcctNo = resp.packetData.cardNumber;
            response.TranResponse.CaptureStatus = resp.packetData.hostMessage;
            response.TranResponse.CardType = resp.packetData.cardIssuer;
            response.TranResponse.EntryMethod = resp.packetData.cardDataEntry.ToString();
            response.TranResponse.Date = String.Format("{0:MM/dd/yyyy}", DateTime.Today);
            response.TranResponse.Time = String.Format("{0:hh:mm:ss tt}", DateTime.Now);
            response.TranResponse.InvoiceNo = req.Transaction.InvoiceNo;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            response.TranResponse.RecordNo = resp.packetData.transactionID;
            response.TranResponse.ProcessData = resp.packetData.transactionID;
            response.TranResponse.AcqRefData = resp.packetData.referenceNumber;

            // Logged with the transaction ID that was sent.
            WriteXMLLog(string.Format("Return: {0}", exaReq.packetData.transactionID), JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(resp));
            return response;
        }

        /// <summary>
        /// Requests the terminal's batch summary report, printing a merchant copy with no
        /// prompting. Unlike the transaction methods, it catches terminal failures and reports them
        /// as an "ERROR" CmdResponse instead of throwing.
        /// </summary>
        public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            var response = new BatchSummaryResponse();
            var exaReq = new ExadigmBatchStatementReportRequest();

            //Setup Request Packet
            var packetData = new ExadigmBatchStatementReportRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.ReportBatchSummary,
                receiptCount = ExadigmReceiptCount.PrintMerchant,
                terminalInputFlag = ExadigmInputFlag.DoNotPromptForInput
            };
            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmBatchStatementReportRequest, ExadigmBatchStatementReportResponse>();
            // If ExecuteAsync throws, exaResponse is set to null and the error is reported in
            // CmdResponse, so the mapping below is skipped.
            ExadigmBatchStatementReportResponse exaResponse = new ExadigmBatchStatementReportResponse();
            try
            {
                exaResponse = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);
            }
            catch (Exception ex)
            {
                // The exception message is logged before the failure is converted into the
                // response.
                WriteXMLLog("Terminal Error ", "Process Transaction Error", ex.Message);
                exaResponse = null;
                response.CmdResponse = new CmdResponse
                {
                    CmdStatus = "ERROR",
                    TextResponse = ex.Message,
                    UserTrace = req.Admin.UserTrace
                };
            }

            if (exaResponse != null)
            {
                //Map Response
                response.BatchSummary.BatchItemCount = exaResponse.packetData.batchCount;
                response.BatchSummary.BatchNo = exaResponse.packetData.batchID;
                // The batch amount arrives in cents: 150075 maps to 1500.75.
                response.BatchSummary.NetBatchTotal = ((decimal)exaResponse.packetData.batchAmount) / 100;
                response.BatchSummary.BatchItemCount = exaResponse.packetData.batchCount;

                response.CmdResponse = new CmdResponse
                {
                    CmdStatus = exaResponse.packetData.resultCode.ToString(),
                    TextResponse = exaResponse.packetData.hostMessage,
                    UserTrace = req.Admin.UserTrace
                };

                // Any result text that contains "APPROV" in any case, such as "Approved", is
                // replaced with "Success". All other codes are kept exactly as the terminal
                // returned them.
                if (!String.IsNullOrEmpty(response.CmdResponse.CmdStatus) && response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV"))
                    response.CmdResponse.CmdStatus = "Success";

                WriteXMLLog(string.Format("Return: {0}", exaReq.packetData.transactionID), JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(exaResponse));
            }
            return response;
        }

        /// <summary>
        /// Sends a settlement request with a summary report level and a merchant printout. It uses
        /// the same catch-and-null pattern as BatchSummary, and on success it maps the batch ID and
        /// total.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
        {
            var response = new BatchCloseResponse();
            var exaReq = new ExadigmTransactionRequest();

            //Setup Request Packet
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.PerformSettlement,
                receiptCount = ExadigmReceiptCount.PrintMerchant,
                reportLevel = ExadigmReportLevel.Summary
            };
            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            // As in BatchSummary, a thrown call sets exaResponse to null and reports the error
            // in CmdResponse.
            ExadigmTransactionResponse exaResponse = new ExadigmTransactionResponse();
            try
            {
                exaResponse = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);
            }
            catch (Exception ex)
            {
                WriteXMLLog("Terminal Error ", "Process Transaction Error", ex.Message);
                exaResponse = null;
                response.CmdResponse = new CmdResponse
                {
                    CmdStatus = "ERROR",
                    TextResponse = ex.Message,
                    UserTrace = req.Admin.UserTrace
                };
            }

            if (exaResponse != null)
            {
                //Map Response
                response.CmdResponse = new CmdResponse
                {
                    CmdStatus = exaResponse.packetData.resultCode.ToString(),
                    TextResponse = exaResponse.packetData.hostMessage,
                    UserTrace = req.Admin.UserTrace
                };

                // The BatchClose object is created only on success, and its total is taken from
                // totalAmount in cents, so 98250 maps to 982.50.
                response.BatchClose = new BatchClose
                {
                    BatchNo = exaResponse.packetData.batchID,
                    NetBatchTotal = ((decimal)exaResponse.packetData.totalAmount) / 100
                };

                WriteXMLLog(string.Format("Return: {0}", exaReq.packetData.transactionID), JsonConvert.SerializeObject(exaReq), JsonConvert.SerializeObject(exaResponse));
            }
            return response;
        }
        

        /// <summary>
        /// Asks the terminal to show its main menu. The reply is discarded and any exception is
        /// logged and swallowed, so the caller cannot tell whether the request worked.
        /// </summary>
        public async Task TerminalFunctions(bool isGSeries)
        {
            var exaReq = new ExadigmTransactionRequest();

            //Setup Request Packet
            var packetData = new ExadigmTransactionRequestPacketData
            {
                packetAuthorization = _authCode,
                requestID = ExadigmRequestID.DisplayMainMenu, 
                receiptCount = ExadigmReceiptCount.PrintMerchant,
                reportLevel = ExadigmReportLevel.Summary
            };
            exaReq.packetData = packetData;

            var transaction = new Terminal<ExadigmTransactionRequest, ExadigmTransactionResponse>();
            ExadigmTransactionResponse exaResponse = new ExadigmTransactionResponse();
            try
            {
                exaResponse = await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);
            }
            catch (Exception ex)
            {
                WriteXMLLog("Terminal Error ", "Process Transaction Error", ex.Message);
            }
        }

        /// <summary>
        /// Copies each print line's content into a fixed-size array and sends it. The reply is read
        /// as the same print-request type and then discarded; exceptions are not caught.
        /// </summary>
        public async Task PrintText(PrintTextRequest req)
        {
            // The count is read once and sizes both the request and its data array; the loop then
            // fills indices 0 to count-1 in list order.
            int nsize = req.PrintData.PrintLines.Count;

            var exaReq = new ExadigmPrintRequest(nsize);
            exaReq.packetData = new ExadigmPrintRequestData(nsize);
            exaReq.packetData.packetAuthorization = _authCode;
            var i = 0;
            foreach (var line in req.PrintData.PrintLines)
            {
                exaReq.packetData.data[i] = line.content;
                i++;
            }
            var transaction = new Terminal<ExadigmPrintRequest, ExadigmPrintRequest>();
            await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber);
        }

        /// <summary>
        /// Shows a titled dialog with the given message lines and both OK and Cancel buttons for up
        /// to 60 seconds. The terminal's reply is returned as is, and exceptions reach the caller.
        /// </summary>
        public async Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isGSeries)
        {
            var response = new EMVSaleResponse();
            var exaReq = new DisplayDialogBoxRequest();
            var exaResp = new CustomUIResponse();

            // timeout is 60 here, and both ok and cancel are set to 1 so that the two buttons
            // appear.
            var packetData = new DisplayDialogBoxPacketData
            {
                packetAuthorization = _authCode,
                title = title,
                message = req,
                timeout = 60,
                buttons = new Buttons
                {
                    ok = 1,
                    cancel = 1
                }
            };
            exaReq.packetData = packetData;

            var transaction = new Terminal<DisplayDialogBoxRequest, CustomUIResponse>();

            return (await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber));
        }

        /// <summary>
        /// Prompts on the terminal for up to 4 characters of InputType C, with an empty default and
        /// a 30-second timeout, and returns the terminal's reply directly.
        /// </summary>
        public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool isGSeries)
        {
            var response = new EMVSaleResponse();
            var exaReq = new DisplayInputMenuRequest();
            var exaResp = new CustomUIResponse();

            // inputMinLength 0 lets an empty entry satisfy the packet's limits; inputMaxLength
            // caps the entry at 4 characters.
            var packetData = new DisplayInputMenuData
            {
                packetAuthorization = _authCode,
                title = title,
                message = message,
                timeout = 30,
                inputDefault = "",
                inputMinLength = 0,
                inputMaxLength = 4,
                inputType = InputType.C.ToString()
            };

            exaReq.packetData = packetData;

            var transaction = new Terminal<DisplayInputMenuRequest, CustomUIResponse>();

            return (await transaction.ExecuteAsync(exaReq, _ipAddress, _portNumber));
        }

        /// <summary>
        /// Completes without contacting the terminal; no receipt is printed.
        /// </summary>
        public Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
        {
            return Task.Run(() =>
            {
                return;
            });
        }
        /// <summary>
        /// Completes without contacting the terminal.
        /// </summary>
        public Task TerimnalFunctionSale()
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Completes without printing anything, whatever the arguments.
        /// </summary>
        public Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// No drawer command is sent; the task just completes.
        /// </summary>
        public Task OpenCashDrawer()
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Completes without printing anything.
        /// </summary>
        public Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider)
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Completes without printing anything, whatever the arguments.
        /// </summary>
        public Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// The overload that takes only the sale order also completes without printing anything.
        /// </summary>
        public Task PrintCustomerReceipt(SaleOrderDto saleOrder)
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Completes without printing anything.
        /// </summary>
        public Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Completes without printing anything.
        /// </summary>
        public Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            return Task.Run(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Only waits 100 ms; nothing is printed.
        /// </summary>
        public Task PrintTechReceipt(SaleOrderDto saleOrder)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Always returns a new, empty DisplayTransResponse without asking the terminal.
        /// </summary>
        public Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
            return Task.Run(() =>
            {
                return new DisplayTransResponse();
            });
        }

        /// <summary>
        /// Only waits 100 ms; nothing is printed.
        /// </summary>
        public Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Always yields "OK", whatever reference number and amount are passed, without capturing a
        /// signature.
        /// </summary>
        public Task<string> DoSignature(string HRefNum, decimal amount)
        {
            return Task.Run(() =>
            {
                return "OK";
            });
        }
        /// <summary>
        /// Only waits 100 ms; nothing is shown on the terminal.
        /// </summary>
        public Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
        {
            return Task.Delay(100);
        }
        /// <summary>
        /// Only waits 100 ms.
        /// </summary>
        public Task ClearMessage()
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Sends nothing to the terminal, so a request that is already in progress is not affected
        /// by this call.
        /// </summary>
        public Task Cancel()
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Only waits 100 ms; no report is printed.
        /// </summary>
        public Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Only waits 100 ms; no gift card receipt is printed.
        /// </summary>
        public Task PrintGiftCardReceipt(GiftCardDto card)
        {
            return Task.Delay(100);
        }
    }
}
