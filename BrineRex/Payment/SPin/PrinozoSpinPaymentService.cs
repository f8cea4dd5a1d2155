/*
 * Drives a networked card terminal for a point-of-sale app: sales, tip adjustments, returns,
 * voids, batch close and summary, transaction lookup, tip prompts, and receipt and report
 * printing. Sales are sent as JSON over HttpClient with retries. Every other terminal call builds
 * a typed request that carries the register key and ID, posts it to the "Transaction" path through
 * a generic API class, and reads fields from the response object of its reply. Replies are mapped
 * into the app's shared response types, and a result code of 0 means approval. The print methods
 * build a list of PrintLine objects and hand it to PrintText, which turns the list into terminal
 * markup and posts it, trying up to three times. App settings are read at call time, and
 * StopCreditCardTermPrint makes most print methods return without printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Payment.SPin.Sale;
using BrineRex.Payment.SPin.Status;
using Newtonsoft.Json;
using Polly;

namespace BrineRex.Payment.SPin
{
    /// <summary>
    /// Several interface members only return a finished task and never contact the terminal. These
    /// include Cancel, the pre-auth and post-auth calls, and the setup calls, so callers get empty
    /// results from them.
    /// </summary>
    public class PrinozoSpinPaymentService : ICardPayment
    {
        /// <summary>
        /// Both fields are copied from App when the instance is built, and each typed request below
        /// sends them. A later change to App.TerminalIpAddress or App.TerminalAuthKey reaches
        /// EMVSale, which reads App directly, but the other calls keep the old values until a new
        /// instance is made.
        /// </summary>
        private string RegisterId = App.TerminalIpAddress;
        private string RegisterAuthKey = App.TerminalAuthKey;

        /// <summary>
        /// Builds one gateway request from the caller's transaction and posts it with retries. The
        /// JSON reply is mapped into CmdResponse and TranResponse. If the HTTP status is not a
        /// success, or the body deserializes to null, only CmdResponse is set, as DECLINED with
        /// "Transaction failed", and TranResponse is left as the new response object had it.
        /// </summary>
        public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
        {
            var response = new EMVSaleResponse();

            var onlineTranReq = new OnlineTransactionRequest();
            // The merchant identifier comes from App.StoreId on each call, not from a field.
            onlineTranReq.Merchant = App.StoreId;
            // The gateway token is the Base64 of "PRINOZO:<ip>:<key>". It is built from the App
            // values at call time, not from the RegisterId and RegisterAuthKey fields.
            byte[] bytes = Encoding.UTF8.GetBytes($"PRINOZO:{App.TerminalIpAddress}:{App.TerminalAuthKey}");

            onlineTranReq.Token = Convert.ToBase64String(bytes);
            // A RefNo that already holds a dash is sent unchanged. Otherwise the current clock
            // second is appended: RefNo "1042" at 10:15:37 becomes "1042-37", while "1042-5" stays
            // as it is. The other methods split RefId at the first dash to recover "1042" as the
            // invoice number.
            onlineTranReq.ReferenceId = req.Transaction.RefNo.Contains("-") ? req.Transaction.RefNo : (req.Transaction.RefNo + "-" + DateTime.Now.Second);
            // Purchase, gratuity and cash back are sent as separate amounts, so the gateway
            // receives the sale base and the extras apart rather than as one total.
            onlineTranReq.SaleAmount = req.Transaction.Amount.Purchase;
            onlineTranReq.TipAmount = req.Transaction.Amount.Gratuity;
            onlineTranReq.CashBackAmount = req.Transaction.Amount.CashBack;
            // Print mode depends on two flags. StopCreditCardTermPrint always wins and turns
            // terminal printing off. Otherwise the terminal prints both copies, or only a
            // no-signature copy when PrintPRINOZOMerchantReceipt is set.
            if (App.PrintPRINOZOMerchantReceipt)
            {
                if (App.StopCreditCardTermPrint)
                {
                    onlineTranReq.PrintMode = OnlineTransactionPrintMode.PrintTerminalNone;
                }
                else
                {
                    onlineTranReq.PrintMode = OnlineTransactionPrintMode.PrintTerminalNoSignatureRequired;
                }
            }
            else  
            {
                if (App.StopCreditCardTermPrint)
                {
                    onlineTranReq.PrintMode = OnlineTransactionPrintMode.PrintTerminalNone;
                }
                else
                {
                    onlineTranReq.PrintMode = OnlineTransactionPrintMode.PrintTerminalBoth;
                }

            }

            // A new HttpClient is created for each sale and disposed when the using block ends,
            // after the response has been read.
            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new Uri("https://terminal-gateway.example/api/v2/DvTerminal/");
                // Only the Accept header is added here. The request's content type is set on the
                // StringContent below.
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                // Null properties are left out of the JSON, so an unset print mode or amount is
                // not sent as null. Dates are written as UTC.
                var jsonTranReq = JsonConvert.SerializeObject(onlineTranReq, Formatting.None, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Utc, NullValueHandling = NullValueHandling.Ignore });
                var content = new StringContent(jsonTranReq, Encoding.UTF8, "application/json");
                // Only HttpRequestException is retried, up to three times after the first try,
                // with waits of 2^n seconds: 2, 4, then 8 seconds, so a sale can wait 14 seconds
                // in all before the fourth failure is thrown to the caller. The same StringContent
                // instance is passed to every attempt. A reply with an error status does not
                // throw, so it is not retried.
                var httpResponseMessage = await Policy.Handle<HttpRequestException>().WaitAndRetryAsync(3, reTryCount =>
                {
                    return TimeSpan.FromSeconds(Math.Pow(2, reTryCount));
                }).ExecuteAsync(async () => await httpClient.PostAsync("Transaction", content));


                // Any non-success status code, for example 500, skips deserialization and falls
                // through to the declined branch below.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    // Newtonsoft returns null for an empty body, which sends the code to the null
                    // branch instead of mapping fields.
                    var transResponse = JsonConvert.DeserializeObject<TransactionResponse>(await httpResponseMessage.Content.ReadAsStringAsync());
                    if (transResponse != null)
                    {
                        // Result code 0 maps to "APPROVED", and any other code maps to "DECLINED".
                        // The other methods here put the numeric code itself in CmdStatus.
                        response.CmdResponse = new CmdResponse()
                        {
                            CmdStatus = transResponse.ResultCode == 0 ? "APPROVED" : "DECLINED",
                            TextResponse = transResponse.Status
                        };

                        // InvoiceNo keeps the caller's original RefNo, while RefNo gets the
                        // ReferenceId actually sent, so a sale can carry "1042" and "1042-37". The
                        // fee comes back as Surcharge and the gateway's TransNo becomes RecordNo,
                        // which VoidSale and AdjustTip later identify the sale by. AID, TVR, TSI,
                        // TranCode and AcqRefData are not set here.
                        response.TranResponse = new TranResponse()
                        {
                            Amount = new Amount()
                            {
                                Authorize = transResponse.AuthorizedAmount,
                                Gratuity = transResponse.TipAmount,
                                Purchase = transResponse.BaseAmount,
                                Surcharge = transResponse.FeeAmount
                            },
                            AcctNo = transResponse.Last4Digits,
                            AuthCode = transResponse.AuthCode,
                            CardHolder = transResponse.CardHolder,
                            CardType = transResponse.CardType,
                            EntryMethod = transResponse.EntryType,
                            InvoiceNo = req.Transaction.RefNo,
                            RecordNo = transResponse.TransNo,
                            RefNo = onlineTranReq.ReferenceId
                        };
                    }
                    else
                    {
                        // The status was a success but the body was empty or deserialized to null,
                        // so the sale is reported as declined.
                        response.CmdResponse = new CmdResponse()
                        {
                            CmdStatus = "DECLINED",
                            TextResponse = "Transaction failed"
                        };
                    }
                }
                else
                {
                    // Same declined result as the null-body case, so callers can't tell the two
                    // apart from CmdResponse.
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "DECLINED",
                        TextResponse = "Transaction failed"
                    };
                }
            }

            return response;
        }

        /// <summary>
        /// Sends a tip adjustment for an earlier sale, identified by its RecordNo and RefNo, with
        /// the new purchase and gratuity amounts. The reply is mapped into the same TranResponse
        /// shape as Return, minus the EMV fields.
        /// </summary>
        public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries)
        {
            var response = new AdjustByRecordNoResponse();

            // The transaction type is passed as the text "TipAdjust" through nameof, not as the
            // enum value.
            var adjustByRecordNoRequest = new BrineRex.Payment.SPin.TipAdjust.request(
                RegisterAuthKey,
                RegisterId,
                req.Transaction.RecordNo,
                req.Transaction.RefNo,
                req.Transaction.Amount.Purchase,
                req.Transaction.Amount.Gratuity,
                req.Transaction.Account.AcctNo,
                nameof(SPinTransType.TipAdjust));

            // The generic API is typed on the request class and on xmp, the reply wrapper whose
            // response member holds the parsed fields.
            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.TipAdjust.request, xmp>();
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", adjustByRecordNoRequest);

            // ParseExtData runs on the reply before any field is read, so the mapping below sees
            // whatever it fills in.
            xmlStringResponse.response.ParseExtData();

            var resp = xmlStringResponse.response;

            // Result code 0 gives "APPROVED". Any other code is written as its number, so code 3
            // gives CmdStatus "3". The text comes from Message.
            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = resp.ResultCode != 0 ? $"{resp.ResultCode}" : "APPROVED",
                TextResponse = resp.Message
            };

            // RespMSG has "%20" turned into spaces. The card holder name has "%2f" turned into a
            // space and "%20" removed, so "DOE%2fJANE" becomes "DOE JANE". Both Replace calls are
            // case-sensitive, so "%2F" stays as it is. The invoice number is RefId up to its first
            // dash ("1042-37" gives "1042"). The terminal's Sign value is kept in AcqRefData,
            // which the receipt methods print as an image.
            response.TranResponse = new TranResponse()
            {
                AcctNo = resp.AcntLast4,
                Amount = new Amount { Authorize = resp.TotalAmt, Gratuity = resp.Tip, CashBack = resp.CashBack, Surcharge = resp.Fee, Purchase = resp.Amount },
                AuthCode = resp.AuthCode,
                CaptureStatus = resp.RespMSG?.Replace("%20", " "),
                RefNo = resp.RefId,
                InvoiceNo = resp.RefId.Contains("-") ? resp.RefId.Split('-')[0] : resp.RefId,
                RecordNo = resp.InvNum,
                CardType = resp.CardType,
                CardHolder = resp.Name?.Replace("%2f", " ").Replace("%20", ""),
                EntryMethod = resp.EntryType,
                AcqRefData = resp.Sign,
                TranCode = resp.PaymentType,
            };

            return response;
        }

        /// <summary>
        /// Runs a credit return against the caller's InvoiceNo for the purchase amount only, and
        /// asks the terminal to print both receipts. This is the only method here that parses EMV
        /// data, so it is the only one that fills AID, TVR and TSI.
        /// </summary>
        public async Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
        {
            var response = new EMVReturnResponse();

            // The request type is the same class used for a void. Only the transaction type text
            // ("Return") and the amount passed differ.
            var saleReq = new Sale.request(RegisterAuthKey, RegisterId, SPinPaymentType.Credit.ToString(), SPinTransType.Return.ToString(), req.Transaction.InvoiceNo, req.Transaction.Amount.Purchase);
            saleReq.PrintReceipt = SPinPrintReceipt.Both.ToString();

            var displayTransApi = new DejavooPaymentApi<Sale.request, xmp>();
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", saleReq);
            // Both parsers run before the fields are read. ParseEMVData comes second, ahead of the
            // AID, TVR and TSI mapping.
            xmlStringResponse.response.ParseExtData();
            xmlStringResponse.response.ParseEMVData();

            var resp = xmlStringResponse.response;

            // Unlike AdjustTip, the text response here is the decoded RespMSG, not Message.
            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = resp.ResultCode != 0 ? $"{resp.ResultCode}" : "APPROVED",
                TextResponse = resp.RespMSG?.Replace("%20", " ")
            };

            // This mapping matches AdjustTip's field by field, including the dash split for
            // InvoiceNo and the name decoding, and adds the three EMV values that
            // PrintPaymentReceipt prints when they are not empty.
            response.TranResponse = new TranResponse()
            {
                AcctNo = resp.AcntLast4,
                Amount = new Amount { Authorize = resp.TotalAmt, Gratuity = resp.Tip, CashBack = resp.CashBack, Surcharge = resp.Fee, Purchase = resp.Amount },
                AuthCode = resp.AuthCode,
                CaptureStatus = resp.RespMSG?.Replace("%20", " "),
                RefNo = resp.RefId,
                InvoiceNo = resp.RefId.Contains("-") ? resp.RefId.Split('-')[0] : resp.RefId,
                RecordNo = resp.InvNum,
                CardType = resp.CardType,
                CardHolder = resp.Name?.Replace("%2f", " ").Replace("%20", ""),
                EntryMethod = resp.EntryType,
                AcqRefData = resp.Sign,
                TranCode = resp.PaymentType,
                AID = resp.AID,
                TVR = resp.TVR,
                TSI = resp.TSI,
            };

            return response;
        }

        /// <summary>
        /// Asks the terminal to settle and close the current batch, then copies the batch totals
        /// into response.BatchClose. If the reply or its response object is null, the returned
        /// object has no CmdResponse set.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
        {
            var response = new BatchCloseResponse();

            // The settle type and the "Close" argument are both passed as text.
            var SPinStatusReq = new  BrineRex.Payment.SPin.Status.request(
                RegisterAuthKey,
                RegisterId,
                nameof(SPinTransType.Settle),
                "Close");

            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", SPinStatusReq);

            if(xmlStringResponse != null)
            {
                // The report parser runs first, then the extended-data parser, and both run before
                // any batch total is read.
                xmlStringResponse.response.ParseTransReportData();
                xmlStringResponse.response.ParseExtData();

                var trxResponse = xmlStringResponse.response;

                if(trxResponse != null)
                {
                    // Success here is "000000", not "APPROVED" as in the transaction methods, so
                    // callers must check each command's own success value.
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = trxResponse.ResultCode != 0 ? $"{trxResponse.ResultCode}" : "000000",
                        TextResponse = trxResponse.Message,
                    };

                    // Writes into response.BatchClose, which must already exist on the new
                    // response object.
                    response.BatchClose.BatchNo = trxResponse.BatchNum;
                    response.BatchClose.NetBatchTotal = trxResponse.TotalAmt;
                    // The chained assignment puts the same terminal transaction count into both
                    // the item count and the credit purchase count.
                    response.BatchClose.BatchItemCount = response.BatchClose.CreditPurchaseCount = trxResponse.TrnsCnt;
                    response.BatchClose.CreditPurchaseAmount = trxResponse.SaleAmt;
                    // Voids and returns are added into one figure: VoidAmt 12.50 and ReturnAmt
                    // 30.00 give CreditReturnAmount 42.50.
                    response.BatchClose.CreditReturnAmount = trxResponse.VoidAmt + trxResponse.ReturnAmt;
                }
            }

            return response;
        }

        /// <summary>
        /// Requests a summary report of the open batch without closing it, and maps the same totals
        /// as BatchClose apart from the batch number.
        /// </summary>
        public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            var response = new BatchSummaryResponse();

            // The report type is sent with the "Summary" argument, where BatchClose sends the
            // settle type with "Close".
            var SPinStatusReq = new  BrineRex.Payment.SPin.Status.request(
                RegisterAuthKey,
                RegisterId,
                nameof(SPinTransType.Report),
                "Summary");

            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", SPinStatusReq);

            if(xmlStringResponse != null)
            {
                // Only the report parser runs here, with no extended-data parse as in BatchClose.
                xmlStringResponse.response.ParseTransReportData();

                var trxResponse = xmlStringResponse.response;

                if(trxResponse != null)
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = trxResponse.ResultCode != 0 ? $"{trxResponse.ResultCode}" : "000000",
                        TextResponse = trxResponse.Message,
                    };

                    // No BatchNo is set, because a summary does not close a batch.
                    response.BatchSummary.NetBatchTotal = trxResponse.TotalAmt;
                    response.BatchSummary.BatchItemCount = response.BatchSummary.CreditPurchaseCount = trxResponse.TrnsCnt;
                    response.BatchSummary.CreditPurchaseAmount = trxResponse.SaleAmt;
                    response.BatchSummary.CreditReturnAmount = trxResponse.VoidAmt + trxResponse.ReturnAmt;
                }
                
            }

            return response;
        }

        /// <summary>
        /// Does nothing on this terminal and completes once the empty delegate has run on the
        /// thread pool.
        /// </summary>
        public Task Cancel()
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Does nothing on this terminal.
        /// </summary>
        public Task ClearMessage()
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Shows nothing on the terminal and always answers as if the user pressed "OK".
        /// </summary>
        public Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isMobileDevice)
        {
            // The nested initializer without "new" sets button on the packetData object that
            // CustomUIResponse already holds, so that object must exist after construction.
            return Task.Run(() => new CustomUIResponse()
            {
                packetData = { button = "OK" }
            });
        }

        /// <summary>
        /// Looks up one credit transaction by reference and returns its details. Amounts are
        /// returned as cent strings.
        /// </summary>
        public async Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
            var response = new DisplayTransResponse();

            // An empty reference is replaced with "1" on the caller's own request object, so the
            // caller sees the change afterwards.
            if (string.IsNullOrEmpty(req.RefNum))
            {
                req.RefNum = "1";
            }

            // The lookup uses the credit payment type and the status transaction type.
            var SPinStatusReq = new BrineRex.Payment.SPin.Status.request(RegisterAuthKey, RegisterId,
                SPinPaymentType.Credit.ToString(), SPinTransType.Status.ToString(), req.RefNum);

            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", SPinStatusReq);

            xmlStringResponse.response.ParseExtData();

            var transStatus = xmlStringResponse.response;

            // The terminal's InvNum becomes RefNum and RefId becomes ECRRefNum, the reverse of the
            // RefNo and RecordNo roles in TranResponse. BogusAccountNum gets the last four digits.
            response.AuthCode = transStatus.AuthCode;
            response.BatchNum = transStatus.BatchNum;
            response.BogusAccountNum = transStatus.AcntLast4;
            response.CardHolder = transStatus.Name?.Replace("%2f", " ").Replace("%20", "");
            response.CardType = transStatus.CardType;
            response.ECRRefNum = transStatus.RefId;
            response.EDCType = transStatus.TransType;
            response.EntryMethod = transStatus.EntryType;
            // HostResponse is the numeric result code as text, for example "0".
            response.HostResponse = transStatus.ResultCode.ToString();
            response.Message = transStatus.Message;
            response.RefNum = transStatus.InvNum;
            // Decimal multiplication keeps the scale, so an Amount of 12.34 becomes 1234.00 and is
            // written as "1234.00" in the current culture, not "1234".
            response.PurchaseAmount = (transStatus.Amount * 100).ToString(); //to cents
            response.TipAmount = (transStatus.Tip * 100).ToString();
            response.CashBackAmount = (transStatus.CashBack * 100).ToString();
            response.ApprovedAmount = (transStatus.TotalAmt * 100).ToString();

            return response;
        }

        /// <summary>
        /// Shows a tip prompt on the terminal and turns the choice into the button or amount code
        /// the caller expects. If the reply matches none of the options, packetData.text.output is
        /// left as the new object had it.
        /// </summary>
        public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool cashback)
        {
            var response = new CustomUIResponse();

            var SPinStatusReq = new  BrineRex.Payment.SPin.Status.request(RegisterAuthKey, RegisterId);
            // Tip rates are fractions. With Tip1 = 0.15, the label is "15.00%", because 0.15 × 100
            // keeps two decimal places. Tip2 and Tip3 are listed whenever Tip1 is positive, even
            // if they are zero.
            if (App.Tip1 > decimal.Zero)
            {
                SPinStatusReq.UserChoice = $"<Choice>{App.Tip1 * 100}%</Choice>" +
                                        $"<Choice>{App.Tip2 * 100}%</Choice>" +
                                        $"<Choice>{App.Tip3 * 100}%</Choice>" +
                                        $"<Choice >Custom amount</Choice>" +
                                        $"<Choice>No tip</Choice>";
            }
            else //no tip configured
            {
                // With no first tip rate set, only the custom amount and no-tip options are
                // offered.
                SPinStatusReq.UserChoice = $"<Choice >Custom amount</Choice>" +
                                        $"<Choice>No tip</Choice>";
            }

            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            // The same request type is used for status lookups, prompts and printing. The
            // constructor used decides which one is sent.
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", SPinStatusReq);

            var userResponse = xmlStringResponse.response;

            // Each check below compares against the text the terminal returns, so the percent
            // labels must be built the same way as above. App.Tip1 to Tip3 must not change in
            // between.
            if (userResponse.UserChoice == "No tip")
            {
                response.packetData.text.output = "0";
            }

            // The three percent options map to "button3", "button4" and "button5" in order. "No
            // tip" maps to "0".
            if (userResponse.UserChoice == $"{App.Tip1 * 100}%")
            {
                response.packetData.text.output = "button3";
            }

            if (userResponse.UserChoice == $"{App.Tip2 * 100}%")
            {
                response.packetData.text.output = "button4";
            }

            if (userResponse.UserChoice == $"{App.Tip3 * 100}%")
            {
                response.packetData.text.output = "button5";
            }

            // Choosing a custom amount opens a second prompt for the user to type a value, and
            // that value becomes the output.
            if (userResponse.UserChoice == "Custom amount")
            {
                var userInputReq = new  BrineRex.Payment.SPin.UserInput.request(RegisterAuthKey, RegisterId);
                // The input field starts as a single space.
                userInputReq.UserInput = " ";

                var displayCustomInputApi = new DejavooPaymentApi<BrineRex.Payment.SPin.UserInput.request, xmp>();
                var xmlStringCustomInputResponse = await displayCustomInputApi.PostAsync("Transaction", userInputReq);

                var userInResponse = xmlStringCustomInputResponse.response;

                // A reply that does not parse leaves tip at 0, so the output becomes "0.00".
                decimal.TryParse(userInResponse.UserInput, out decimal tip);
                // The P-series terminal type returns dollars, so "5" becomes "5.00". Other types
                // return cents, so "500" is divided by 100 and also gives "5.00".
                if (App.TerminalType == PaymentTerminalType.Dejavoo_P_Series)
                {
                    response.packetData.text.output = tip.ToString("0.00");
                }
                else
                {
                    response.packetData.text.output = (tip / 100).ToString("0.00");
                }
            }
            return response;
        }

        /// <summary>
        /// Captures no signature and returns an empty string.
        /// </summary>
        public Task<string> DoSignature(string HRefNum, decimal amount)
        {
            return Task.Run(() => string.Empty);
        }

        /// <summary>
        /// Returns an empty sale response without contacting the terminal.
        /// </summary>
        public Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() => new EMVSaleResponse());
        }

        /// <summary>
        /// Returns an empty sale response without contacting the terminal.
        /// </summary>
        public Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() => new EMVSaleResponse());
        }

        /// <summary>
        /// Performs no setup and returns an empty string.
        /// </summary>
        public Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Run(() => string.Empty);
        }

        /// <summary>
        /// Does nothing on this terminal.
        /// </summary>
        public Task OpenCashDrawer()
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// This overload prints nothing. Only the one taking a SaleOrderDto prints a receipt.
        /// </summary>
        public Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Builds a full customer receipt for an order: business header, items, totals, then a
        /// block for each payment, and sends it through PrintText.
        /// </summary>
        public async Task PrintCustomerReceipt(SaleOrderDto saleOrder)
        {
            // Printing on the terminal is turned off, so nothing is built or sent.
            if (App.StopCreditCardTermPrint)
            {
                return;
            }

            var printReq = new PrintTextRequest();
            // The business name always prints. Address, city and state, and phone each print only
            // when not empty.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });

            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessAddress });
            }

            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessCityState });
            }

            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessPhone });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            // Every "lf" line turns into two line feeds in PrintText, and its content is ignored.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The <l> and <r> tags in the content put the label at the left and the value at the
            // right of one line. PrintText wraps the whole line in <t> for left alignment.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Time:</l><r>{saleOrder.OrderDate:g}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Cashier:</l><r>{saleOrder.CreatedBy}</r>" });

            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Customer:</l><r>{saleOrder.CustomerFullName}</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = @"TICKET #: " + saleOrder.OrderNumber });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            // Quantity is cast to int, so 2.5 prints as "2x". Amounts use the current culture's
            // currency format.
            foreach (var saleOrderItem in saleOrder.SaleOrderItems)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>{(int)saleOrderItem.Quantity}x {saleOrderItem.NameNotes}</l><r>{saleOrderItem.SubtotalBeforeTax:c}</r>",
                    contentType = "text"
                });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // Subtotal, tax and total always print. Tip, cash back and the "Non cash Adj"
            // surcharge print only when positive.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Subtotal</l><r>{saleOrder.SubtotalBeforeTax:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales tax</l><r>{saleOrder.SaleTax:c}</r>" });
            if (saleOrder.Tips > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tip</l><r>{saleOrder.Tips:c}</r>" });
            }
            if (saleOrder.Cashback > decimal.Zero)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Cash back</l><r>{saleOrder.Cashback:c}</r>" });
            }
            if (saleOrder.Surcharge > decimal.Zero)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Non cash Adj</l><r>{saleOrder.Surcharge:c}</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Total</l><r>{saleOrder.GrandTotal:c}</r>" });


            // Each payment gets its own block, opened by the method name in upper case, or a blank
            // line when the method is null.
            foreach (var payment in saleOrder.Payments)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = payment.PaymentMethod?.ToUpper() ?? "",
                    contentType = "text"
                });

                // The card details print only when PaymentMethod is exactly "BankCard", a
                // case-sensitive match.
                if (payment.PaymentMethod == "BankCard")
                {
                    if (!string.IsNullOrEmpty(payment.RecordNo))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "left",
                            content = "<l>Transaction #:</l><r>" + payment.RecordNo + "</r>",
                            contentType = "text"
                        });
                    }

                    if (!string.IsNullOrEmpty(payment.AcctNo))
                    {
                        // The stored account number is printed after four asterisks, for example
                        // "****4242".
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "left",
                            content = "****" + payment.AcctNo,
                            contentType = "text"
                        });
                    }

                    // Card type and entry method print together on one line, and only when both
                    // are present.
                    if (!string.IsNullOrEmpty(payment.CardType) && !string.IsNullOrEmpty(payment.EntryMethod))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "left",
                            content = $"<l>{payment.CardType?.ToUpper()}</l><r>{payment.EntryMethod?.ToUpper()}</r>",
                            contentType = "text"
                        });
                    }

                    if (!string.IsNullOrEmpty(payment.AuthCode))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "left",
                            content = "<l>Auth code:</l><r>" + payment.AuthCode + "</r>",
                            contentType = "text"
                        });
                    }

                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                }

                // Each amount line prints only when its value is above zero, so a cash payment can
                // show tender and change while a card payment shows sales and tip.
                if (payment.Sales > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>Sales:</l><r>{payment.Sales:c}</r>",
                        contentType = "text"
                    });
                }

                if (payment.Gratuity > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>Tip:</l><r>{payment.Gratuity:c}</r>",
                        contentType = "text"
                    });
                }

                if (payment.Cashback > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>Cashback:</l><r>{payment.Cashback:c}</r>",
                        contentType = "text"
                    });
                }

                if (payment.Surcharge > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>Non cash Adj:</l><r>{payment.Surcharge:c}</r>",
                        contentType = "text"
                    });
                }

                if (payment.Tender > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>Tender Amount:</l><r>{payment.Tender:c}</r>",
                        contentType = "text"
                    });
                }

                if (payment.Change > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>Change Amount:</l><r>{payment.Change:c}</r>",
                        contentType = "text"
                    });
                }

                if (payment.Amount > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>PAID AMOUNT:</l><r>{payment.Amount:c}</r>",
                        contentType = "text"
                    });
                }

                // The card holder acknowledgement is split over five centered lines.
                if (payment.PaymentMethod == "BankCard")
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "center",
                        content = "Card holder acknowledges",
                        contentType = "text"
                    });
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "center",
                        content = "receipt of goods and ",
                        contentType = "text"
                    });
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "center",
                        content = "obligations set forth",
                        contentType = "text"
                    });
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "center",
                        content = "by the card holder's",
                        contentType = "text"
                    });
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "center",
                        content = "agreement with issuer.",
                        contentType = "text"
                    });

                    // AcqRefData is sent as an image tag. AdjustTip and Return fill this field
                    // from the terminal's Sign value.
                    if (!string.IsNullOrEmpty(payment.AcqRefData))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "center",
                            content = payment.AcqRefData,
                            contentType = "img"
                        });

                        // ProcessData prints only inside the image branch, so it appears only when
                        // there is an image.
                        if (!string.IsNullOrEmpty(payment.ProcessData))
                        {
                            printReq.PrintData.PrintLines.Add(new PrintLine
                            {
                                align = "center",
                                content = payment.ProcessData ?? "",
                                contentType = "text"
                            });
                        }
                    }
                }
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The promo message and its trailing feed print only when a message is set.
            if (!string.IsNullOrEmpty(App.PromoMessage))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.PromoMessage });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            }

            // Nothing reaches the terminal until PrintText runs. PrintText posts the markup up to
            // three times, and each post is followed by a two-second wait.
            await PrintText(printReq);
        }

        public Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
        {
            return Task.Run(() => { });
        }

        public Task PrintDirectReturnReceipt(EMVReturnResponse response, bool signed)
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Builds the merchant copy of a card payment receipt from the order and the sale response.
        /// The copy includes a signature image, EMV details and a QR code of the order number.
        /// </summary>
        public async Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            // The terminal print switch is off, so no receipt is built or sent.
            if (App.StopCreditCardTermPrint)
            {
                return;
            }

            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });

            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessAddress });
            }

            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessCityState });
            }

            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessPhone });
            }

            // Unlike the customer receipt, no "* * *" separator prints after the header.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Time:</l><r>{saleOrder.OrderDate:g}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Cashier:</l><r>{saleOrder.CreatedBy}</r>" });

            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Customer:</l><r>{saleOrder.CustomerFullName}</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = @"TICKET #: " + saleOrder.OrderNumber });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            foreach (var saleOrderItem in saleOrder.SaleOrderItems)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>{(int)saleOrderItem.Quantity}x {saleOrderItem.NameNotes}</l><r>{saleOrderItem.SubtotalBeforeTax:c}</r>",
                    contentType = "text"
                });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Subtotal</l><r>{saleOrder.SubtotalBeforeTax:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales tax</l><r>{saleOrder.SaleTax:c}</r>" });
            if (saleOrder.Tips > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tip</l><r>{saleOrder.Tips:c}</r>" });
            }
            // The order totals here list only subtotal, tax, tip and total. Cash back and the
            // surcharge appear only on the customer receipt.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Total</l><r>{saleOrder.GrandTotal:c}</r>" });


            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // A null TranCode is joined as an empty string, so a response from EMVSale, which does
            // not set TranCode, prints " Sale".
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = response.TranResponse.TranCode + " Sale", contentType = "text" });
            // The approved amount is the response's Authorize value, not the order total.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>APPROVED AMOUNT:</l><r>{response.TranResponse.Amount.Authorize:c}</r>", contentType = "text" });
            if (response.TranResponse.Amount.CashBack > decimal.Zero)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l> * Cashback:</l><r>{response.TranResponse.Amount.CashBack:c}</r>", contentType = "text" });
            }

            // A tip already on the response is printed as a line.
            if (response.TranResponse.Amount.Gratuity > decimal.Zero)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l> * Tip:</l><r>{response.TranResponse.Amount.Gratuity:c}</r>", contentType = "text" });
            }
            else if (!App.CustomerInterface)
            {
                // The handwritten tip and total lines print only when the response has no tip and
                // App.CustomerInterface is false.
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "Tip: _____________________", contentType = "text" });
                // This line has no contentType, so the left branch of PrintText wraps the literal
                // "<lf/>" inside <t> tags.
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<lf/>" });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "Total:____________________", contentType = "text" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Transaction #:</l><r>" + response.TranResponse.RecordNo + "</r>", contentType = "text" });
            }

            if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
            {
                // The merchant copy pads the last digits with eight asterisks, where the customer
                // receipt uses four.
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "********" + response.TranResponse.AcctNo, contentType = "text" });
            }

            if (!string.IsNullOrEmpty(response.TranResponse.CardType) && !string.IsNullOrEmpty(response.TranResponse.EntryMethod))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = "<l>" + response.TranResponse.CardType?.ToUpper() + "</l>" + "<r>" + response.TranResponse.EntryMethod?.ToUpper() + "</r>",
                    contentType = "text"
                });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Auth code:</l><r>" + response.TranResponse.AuthCode + "</r>", contentType = "text" });
            }

            // AID, TVR and TSI each print only when set. Among these methods, only Return fills
            // them.
            if (!string.IsNullOrEmpty(response.TranResponse.AID))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "AID: " + response.TranResponse.AID, contentType = "text" });
            }

            if (!string.IsNullOrEmpty(response.TranResponse.TVR))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "TVR: " + response.TranResponse.TVR, contentType = "text" });
            }

            if (!string.IsNullOrEmpty(response.TranResponse.TSI))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "TSI: " + response.TranResponse.TSI, contentType = "text" });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "center",
                content = "Card holder acknowledges",
                contentType = "text"
            });
            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "center",
                content = "receipt of goods and ",
                contentType = "text"
            });
            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "center",
                content = "obligations set forth",
                contentType = "text"
            });
            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "center",
                content = "by the card holder's",
                contentType = "text"
            });
            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "center",
                content = "agreement with issuer.",
                contentType = "text"
            });

            // The signature image and, after it, the card holder name print only when AcqRefData
            // is present.
            if (!string.IsNullOrEmpty(response.TranResponse.AcqRefData))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "center",
                    content = response.TranResponse.AcqRefData,
                    contentType = "img"
                });

                if (!string.IsNullOrEmpty(response.TranResponse.CardHolder))
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "center",
                        content = response.TranResponse.CardHolder ?? "",
                        contentType = "text"
                    });
                }
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            // The order number is sent as a QR code, whatever the align value.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = saleOrder.OrderNumber.ToString(), contentType = "qrcode" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Merchant copy", contentType = "text" });

            // The method waits one second before sending the receipt to PrintText.
            await Task.Delay(1000);
            await PrintText(printReq);
        }

        /// <summary>
        /// Prints no payment report on this terminal.
        /// </summary>
        public Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Prints no sign-in slip on this terminal.
        /// </summary>
        public Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider)
        {
            return Task.Run(() => { });
        }
        /// <summary>
        /// Prints one provider's totals, daily breakdown and, if asked, item details for a date
        /// range. Unlike the receipts, it does not check StopCreditCardTermPrint.
        /// </summary>
        public async Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });

            // The provider heading and the date range print only when a name is given.
            if (!string.IsNullOrEmpty(ProviderName))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = ProviderName?.ToUpper() + "'s Report" });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"{StartDate:d} to {EndDate:d}" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{ProviderReport.Sales:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Supply Cost:</l><r>{ProviderReport.StandardCost:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Commission:</l><r>{ProviderReport.Commission:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{ProviderReport.Tips:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Payable:</l><r>{ProviderReport.Payable:c}</r>" });

            // Only commission is taxed. With Commission 200.00, TaxableCashPaymentRate 0.40 and
            // Payable 260.00, the taxable part is 80.00 and the rest is 180.00, printed as
            // "$80.00/$180.00".
            decimal taxableAmount = ProviderReport.Commission * ProviderReport.TaxableCashPaymentRate;
            decimal nonTaxableAmount = ProviderReport.Payable - taxableAmount;
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Split:</l><r>{taxableAmount:c}/{nonTaxableAmount:c}</r>" });


            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // Column header for the daily rows: each row shows the date and that day's tips on the
            // left and the service subtotal on the right.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Date......tips</l><r>Service</r>", contentType = "text" });
            foreach (var daySaleReport in ProviderReport.DaySaleReports)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{daySaleReport.Date:d}      {daySaleReport.Tip:c} </l><r>{daySaleReport.Subtotal:c}</r>", contentType = "text" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            // Item lines print only when printFullReport is true.
            if (printFullReport)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Item Details" });
                foreach (var item in ProviderReport.OrderItems)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{item.CreatedOn:d} {item.Name:c}</l><r>{item.SubtotalBeforeTax:c}</r>", contentType = "text" });
                }
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"Printed {DateTime.Now:g}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            await PrintText(printReq);
        }

        /// <summary>
        /// Prints the period's sales, net payment totals by method, and a block for each provider,
        /// then sends it through PrintText. Nothing is built or sent when the terminal print switch
        /// is off.
        /// </summary>
        public async Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            if (App.StopCreditCardTermPrint)
            {
                return;
            }

            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "End Of Period Report" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"{StartDate:d} to {EndDate:d}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "SALES" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{eodReport.SaleReport.Sales:c}</r>" });
            // Sales tax prints only when positive, but the tips and total lines always print.
            if (eodReport.SaleReport.SaleTax > decimal.Zero)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales Tax:</l><r>{eodReport.SaleReport.SaleTax:c}</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{eodReport.SaleReport.Tips:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Total:</l><r>{eodReport.SaleReport.GrandTotal:c}</r>" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "PAYMENTS" });

            // One line prints for each payment method, showing its net amount.
            foreach (var paymentReportDto in eodReport.PaymentReport)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{paymentReportDto.PaymentMethod}:</l><r>{paymentReportDto.NetAmount:c}</r>" });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "TECHNICIANS" });

            // Providers with no sales in the period are left out.
            foreach (var techReportDto in eodReport.ProviderReport.ProviderReports)
            {
                if (techReportDto.Sales > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>" + techReportDto.ProviderName?.ToUpper() + "</l>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{techReportDto.Sales:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Supply Cost:</l><r>{techReportDto.StandardCost:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Commission:</l><r>{techReportDto.Commission:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{techReportDto.Tips:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Payable:</l><r>{techReportDto.Payable:c}</r>" });

                    // The same commission-based taxable split as the sign-out report is used here
                    // for each provider.
                    decimal taxableAmount = techReportDto.Commission * techReportDto.TaxableCashPaymentRate;
                    decimal nonTaxableAmount = techReportDto.Payable - taxableAmount;
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Split:</l><r>{taxableAmount:c}/{nonTaxableAmount:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                }
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"Printed {DateTime.Now:g}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            await PrintText(printReq);
        }

        /// <summary>
        /// Prints nothing and only waits 100 milliseconds.
        /// </summary>
        public Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Prints one slip for each provider on the order, each listing that provider's items, tips
        /// and subtotal. There is a two-second pause between slips.
        /// </summary>
        public async Task PrintTechReceipt(SaleOrderDto saleOrder)
        {
            if (App.StopCreditCardTermPrint)
            {
                return;
            }

            // Sorting by ProviderId puts each provider's items next to each other, so a single
            // pass can cut the list into groups.
            var orderedItems = saleOrder.SaleOrderItems.OrderBy(x => x.ProviderId).ToList();
            List<SaleOrderItemDto> itemsToPrinter = new List<SaleOrderItemDto>();

            // Provider IDs [7, 3, 7] sort to [3, 7, 7]. The first item starts group 3, the next
            // item prints group 3 and starts group 7, and the last item joins it. Group 7 prints
            // after the loop. Items with ProviderId 0 at the start form their own group, because
            // the tracker begins at 0.
            long currentProviderId = 0;
            foreach (var item in orderedItems)
            {
                if(item.ProviderId == currentProviderId)
                {
                    itemsToPrinter.Add(item);
                }
                else
                {
                    // A group prints only when it has items, which skips the empty list at the
                    // first provider change.
                    if(itemsToPrinter.Count > 0)
                    {
                        await PrintIndividualTechReceiptAsync(saleOrder, itemsToPrinter);
                        // The pause follows each slip except the last one.
                        await Task.Delay(2000);
                    }
                    itemsToPrinter.Clear();
                    currentProviderId = item.ProviderId;
                    itemsToPrinter.Add(item);
                }
            }
            // The last group is never printed inside the loop, so it is printed here.
            if(itemsToPrinter.Count > 0)
            {
                await PrintIndividualTechReceiptAsync(saleOrder, itemsToPrinter);
            }
        }

        /// <summary>
        /// Prints one provider's slip from a group that PrintTechReceipt has already built. The
        /// header name is taken from the first item in the group.
        /// </summary>
        private async Task PrintIndividualTechReceiptAsync(SaleOrderDto saleOrder, List<SaleOrderItemDto> itemsToPrinter)
        {
            // Checks the same print switch as PrintTechReceipt, so calls made from elsewhere also
            // honor it.
            if (App.StopCreditCardTermPrint)
            {
                return;
            }

            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Provider: " + itemsToPrinter.FirstOrDefault()?.ProviderName });
            foreach (var item in itemsToPrinter)
            {
                // Each item shows its unit price, followed by a tip line when it has a tip.
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{item.Name}</l><r>{item.UnitPrice:c}</r> " });
                if (item.Tip > decimal.Zero)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{item.Tip:c}</r> " });
                }
                
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The subtotal sums SubtotalBeforeTax across the group, not the unit prices listed
            // above.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Subtotal:</l><r>{itemsToPrinter.Sum(x => x.SubtotalBeforeTax):c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"Printed {DateTime.Now:g}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            await PrintText(printReq);
        }

        /// <summary>
        /// Turns the PrintLine list into the terminal's markup and sends it as one print request.
        /// The same request is posted again until the reply message contains "Success", up to three
        /// times.
        /// </summary>
        public async Task PrintText(PrintTextRequest req)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var pr in req.PrintData.PrintLines)
            {
                // contentType comes first. "qrcode" and "img" lines ignore align, and every other
                // contentType, including "text", falls through to alignment.
                switch (pr.contentType)
                {
                    case "qrcode":
                        builder.Append("<qr>" + pr.content + "</qr>");
                        break;

                    case "img":
                        builder.Append("<img>" + pr.content + "</img>");
                        break;

                    default:
                        // An align value outside these four cases adds nothing, so that line's
                        // content is dropped.
                        switch (pr.align)
                        {
                            case "center":
                                builder.Append("<c>" + pr.content + "</c>");
                                break;

                            case "left":
                                builder.Append("<t>" + pr.content + "</t>");
                                break;

                            case "right":
                                builder.Append("<r>" + pr.content + "</r>");
                                break;

                            // Each blank line becomes two line feeds.
                            case "lf":
                                builder.Append("<lf/>");
                                builder.Append("<lf/>");
                                break;
                        }
                        break;
                }
            }

            // Eight line feeds are added after the last line of every printout.
            for (int i = 0; i < 8; i++)
            {
                builder.Append("<lf/>");
            }

            var printText = builder.ToString();

            // This constructor takes the finished markup as the print payload, along with the
            // register key and ID.
            var printRequest = new BrineRex.Payment.SPin.Status.request(RegisterAuthKey, RegisterId,
                printText);

            //send the POST request
            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            // The reply is set before the loop so the variable is assigned, but the loop
            // overwrites it before the condition checks it.
            var xmlStringResponse = new xmp();

            int count = 0;
            // Each pass posts and then always waits two seconds, so even a first-try success takes
            // about two seconds. Three failed tries take about six. The "Success" check is
            // case-sensitive.
            do
            {
                xmlStringResponse = await displayTransApi.PostAsync("Transaction", printRequest);

                //wait 2 secs before next call
                await Task.Delay(2000);
                count++;
            } while (!xmlStringResponse.response.Message.Contains("Success") && count < 3);
        }

        /// <summary>
        /// Resets nothing and only waits 100 milliseconds.
        /// </summary>
        public Task Reset(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Sets no communication parameters and only waits 100 milliseconds.
        /// </summary>
        public Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Shows no message on this terminal and only waits 100 milliseconds.
        /// </summary>
        public Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Only waits 100 milliseconds.
        /// </summary>
        public Task TerimnalFunctionSale()
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Does nothing on this terminal.
        /// </summary>
        public Task TerminalFunctions(bool isGSeries)
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Voids a credit sale by reference, for the authorized amount, and asks the terminal to
        /// print both receipts. The returned amounts are negative.
        /// </summary>
        public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
        {
            var response = new VoidSaleByRecordNoResponse();

            // The void uses the same request class as Return, with the void type and the Authorize
            // amount.
            var voidSaleReq = new Sale.request(RegisterAuthKey, RegisterId,
                SPinPaymentType.Credit.ToString(), SPinTransType.Void.ToString(), req.Transaction.RefNo,
                req.Transaction.Amount.Authorize);
            voidSaleReq.PrintReceipt = SPinPrintReceipt.Both.ToString();

            var displayTransApi = new DejavooPaymentApi<Sale.request, xmp>();
            var xmlStringResponse = await displayTransApi.PostAsync("Transaction", voidSaleReq);
            // Only extended data is parsed, so no EMV fields are mapped for a void.
            xmlStringResponse.response.ParseExtData();
            var voidSaleResponse = xmlStringResponse.response;

            // CmdStatus starts as the terminal's Message and is replaced with "APPROVED" only when
            // the result code is 0.
            response.CmdResponse = new CmdResponse() { CmdStatus = voidSaleResponse.Message, TextResponse = voidSaleResponse.RespMSG?.Replace("%20", " ") };
            if (voidSaleResponse.ResultCode == 0)
            {
                response.CmdResponse.CmdStatus = "APPROVED";
            }

            // Positive amounts are negated so the void can offset the original sale: Amount 25.00
            // becomes Authorize -25.00. Zero and negative values pass through unchanged. Authorize
            // here comes from Amount, not TotalAmt. InvoiceNo is RefId up to its first dash.
            response.TranResponse = new TranResponse
            {
                RefNo = voidSaleResponse.RefId,
                InvoiceNo = voidSaleResponse.RefId.Contains("-") ? voidSaleResponse.RefId.Split('-')[0] : voidSaleResponse.RefId,
                RecordNo = voidSaleResponse.InvNum,
                TranCode = voidSaleResponse.PaymentType,
                AcctNo = voidSaleResponse.AcntLast4,
                CardType = voidSaleResponse.CardType,
                Amount = new Amount
                {
                    Authorize = voidSaleResponse.Amount > decimal.Zero ? -voidSaleResponse.Amount : voidSaleResponse.Amount,
                    Gratuity = voidSaleResponse.Tip > decimal.Zero ? -voidSaleResponse.Tip : voidSaleResponse.Tip,
                    CashBack = voidSaleResponse.CashBack > decimal.Zero ? -voidSaleResponse.CashBack : voidSaleResponse.CashBack,
                    Surcharge = voidSaleResponse.Fee > decimal.Zero ? -voidSaleResponse.Fee : voidSaleResponse.Fee
                }
            };

            return response;
        }

        /// <summary>
        /// Prints a gift card slip with the business header, card number, funding time and current
        /// balance. Unlike the receipts, it does not check StopCreditCardTermPrint.
        /// </summary>
        public async Task PrintGiftCardReceipt(GiftCardDto card)
        {
            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });

            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessAddress });
            }

            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessCityState });
            }

            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessPhone });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "GIFT CARD" });
            // The card number is printed in full after "Card #".
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Card #" + card.CardNumber });
            // The activation time uses the general short date and time format of the current
            // culture.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Funded:</l><r>{card.ActivationTime:g}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Amount:</l><r>{card.CurrentBalance:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });

            // The slip is sent through the same markup-and-retry path as every other printout.
            await PrintText(printReq);
        }
        //end of class
    }
}
