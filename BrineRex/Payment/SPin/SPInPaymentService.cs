/*
 * Connects the app's card-payment interface to a payment terminal. Each operation builds a typed
 * request, posts it through a new DejavooPaymentApi and reads the reply from the xmp response
 * member, parsing its extended and EMV blocks first where those fields are needed. The reply is
 * then copied into the app's response types, and percent-encoded text such as "%20" is decoded on
 * the way. Receipts and reports are built as lists of PrintLine items and passed to PrintText,
 * which turns them into the terminal's print markup and posts it, trying up to three times. The
 * two credential fields are shared by every request the class sends.
 */
using Autofac;
using BrineRex.Helpers;
using BrineRex.Payment.SPin;
using BrineRex.Payment.SPin.Sale;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BrineRex.Payment.SPin
{
    /// <summary>
    /// This class implements ICardPayment over the terminal's HTTP transaction endpoint. Every call
    /// posts to "Transaction". Members with no terminal counterpart return completed tasks carrying
    /// default values.
    /// </summary>
    public class SPInPaymentService : ICardPayment
    {

        /// <summary>
        /// Field initializers read the terminal address and key once per instance. Later changes to
        /// these App settings are not seen by an existing instance.
        /// </summary>
        private string RegisterId = App.TerminalIpAddress;
        /// <summary>
        /// Each request constructor in this class takes these two values, the key first and
        /// RegisterId second. Note that RegisterId holds the terminal address read from App.
        /// </summary>
        private string RegisterAuthKey = App.TerminalAuthKey;

        /// <summary>
        /// Nothing is prepared here. Every method creates its own DejavooPaymentApi when it runs,
        /// so an instance holds no connection between calls.
        /// </summary>
        public SPInPaymentService()
        {
        }

        #region Payment

        /// <summary>
        /// Runs a card sale and returns one of four outcomes in this order: an error code, an
        /// approval whose data was lost, a test-card decline, or a full approval with mapped
        /// transaction fields. The first case that matches returns, so the later checks only ever
        /// see a zero ResultCode.
        /// </summary>
        public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
        {
            // Every return path below assigns CmdResponse. Only the full approval, the data-error
            // approval and the test-card path assign TranResponse.
            var result = new EMVSaleResponse();
            // The request starts as a credit sale. The invoice number and the purchase, gratuity
            // and cash back amounts are copied from req.Transaction. No surcharge amount is passed
            // to this constructor.
            var request = new request(RegisterAuthKey, RegisterId, SPinPaymentType.Credit.ToString(),
                                    SPinTransType.Sale.ToString(), req.Transaction.InvoiceNo, req.Transaction.Amount.Purchase, req.Transaction.Amount.Gratuity, req.Transaction.Amount.CashBack);

            // Any positive cash back turns the request into a debit sale. Zero or negative cash
            // back leaves it as credit.
            if (req.Transaction.Amount.CashBack > 0)
            {
                // Setting PaymentType after construction replaces the Credit value passed to the
                // constructor. For example, CashBack 20.00 sends a Debit sale, and CashBack 0
                // stays Credit.
                request.PaymentType = SPinPaymentType.Debit.ToString();
            }

            // When terminal printing is switched off, nothing prints there. Otherwise only the
            // merchant copy prints on the terminal, and the customer copy comes from the app's own
            // receipts.
            if (App.StopCreditCardTermPrint)
            {
                request.PrintReceipt = SPinPrintReceipt.No.ToString();
            }
            else
            {
                request.PrintReceipt = SPinPrintReceipt.Merchant.ToString();
            }

            // Its generic arguments fix the request type that is posted and the xmp type the reply
            // is read into. A new instance is made for each call.
            var api = new DejavooPaymentApi<request, xmp>();
            // The awaited xmp wraps the terminal's reply in its response member, and every check
            // below reads ResultCode, Message and RespMSG from that member.
            var saleResponse = await api.PostAsync("Transaction", request);
            
            //Error response
            if (saleResponse.response.ResultCode != 0)
            {
                // The terminal returns spaces encoded as "%20" in its message text, so they are
                // decoded before display.
                result.CmdResponse = new CmdResponse {  CmdStatus = saleResponse.response.ResultCode.ToString(),
                                                        TextResponse = saleResponse.response.RespMSG?.Replace("%20", " ")};
                // TranResponse is not assigned on this path, so callers branch on CmdStatus before
                // reading transaction data. For example, ResultCode 2 gives CmdStatus "2" with the
                // decoded message text.
                return result;
            }

            // An approval whose data could not be returned is matched by this exact,
            // case-sensitive message. It is reported as APPROVED with an empty TranResponse, so
            // staff have to check the terminal and apply the payment by hand. The ResultCode test
            // here always holds, because non-zero codes have already returned.
            if (saleResponse.response.ResultCode == 0 && saleResponse.response.Message == "Transaction Approved. Return Data Error")
            {
                // CmdStatus is the literal "APPROVED" here, the same value a full approval gets.
                // Only TextResponse and the empty TranResponse tell the two cases apart.
                result.CmdResponse = new CmdResponse
                {
                    CmdStatus = "APPROVED",
                    TextResponse = "Transaction Approved. Return Data Error. Please verify and apply payment manually",
                };
                result.TranResponse = new TranResponse();
                return result;
            }

            //OK response
            saleResponse.response.ParseExtData();
            saleResponse.response.ParseEMVData();
            // promptResponse is only a shorter name for the same parsed response object, not a
            // separate copy.
            var promptResponse = saleResponse.response;
            // The terminal reports this as approved, but an auth code containing AUTH0000 (any
            // letter case, since it is upper-cased first) is turned into a DECLINED result with a
            // "Test Card" prefix and an empty TranResponse. Callers therefore never record it as a
            // payment.
            if(!string.IsNullOrEmpty(promptResponse.AuthCode) && promptResponse.AuthCode.ToUpper().Contains("AUTH0000"))
            {
                // The test-card check comes before the normal approval mapping, so a matching auth
                // code never reaches the TranResponse fields below.
                result.CmdResponse = new CmdResponse
                {
                    CmdStatus = "DECLINED",
                    TextResponse = "Test Card | " + promptResponse.RespMSG?.Replace("%20", " "),
                };
                result.TranResponse = new TranResponse();
                return result;
            }
            
            // A full approval gets the literal status "APPROVED". The terminal's RespMSG, decoded,
            // becomes the display text and is copied again into CaptureStatus below.
            result.CmdResponse = new CmdResponse
            {
                CmdStatus = "APPROVED",
                TextResponse = promptResponse.RespMSG?.Replace("%20", " "),
            };
            // Fields are renamed while copying. RefId becomes RefNo, InvNum becomes RecordNo, and
            // the signature field Sign becomes AcqRefData, which the receipt methods later print
            // as an image. InvoiceNo keeps only the text before the first "-", e.g. RefId "1045-2"
            // gives "1045". CardHolder turns "%2f" into a space and drops "%20" entirely, e.g.
            // "DOE%2fJANE" gives "DOE JANE". Date and Time come from the device clock in the
            // current culture's short formats, not from the terminal.
            result.TranResponse = new TranResponse
            {
                AcctNo = promptResponse.AcntLast4,
                Amount = new Amount
                {
                    Authorize = promptResponse.TotalAmt,
                    Gratuity = promptResponse.Tip,
                    CashBack = promptResponse.CashBack,
                    Surcharge = promptResponse.Fee,
                    Purchase = promptResponse.Amount,
                },
                AuthCode = promptResponse.AuthCode,
                CaptureStatus = promptResponse.RespMSG?.Replace("%20", " "),
                RefNo = promptResponse.RefId,
                InvoiceNo = promptResponse.RefId.Contains("-") ? promptResponse.RefId.Split('-')[0] : promptResponse.RefId,
                RecordNo = promptResponse.InvNum,
                CardType = promptResponse.CardType,
                CardHolder = promptResponse.Name?.Replace("%2f", " ").Replace("%20", ""),
                EntryMethod = promptResponse.EntryType,
                AcqRefData = promptResponse.Sign,
                TranCode = promptResponse.PaymentType,
                AID = promptResponse.AID,
                TVR = promptResponse.TVR,
                TSI = promptResponse.TSI,
                Date = DateTime.Now.ToString("d"),
                Time = DateTime.Now.ToString("t"),
            };

            // When the terminal reports a total of 0, the purchase amount is used as the
            // authorized amount. For example, TotalAmt 0 and Amount 25.00 give Authorize 25.00.
            if(result.TranResponse.Amount.Authorize == 0)
            {
                result.TranResponse.Amount.Authorize = promptResponse.Amount;
            }
            // On this path TranResponse is fully filled and Authorize is never 0 unless Amount was
            // also 0.
            return result;
        }
        /// <summary>
        /// Sends a tip adjustment for an earlier sale and maps whatever the terminal returns. There
        /// is no early return, so a failed adjustment still gets a TranResponse, and callers tell
        /// success apart only by CmdStatus being "APPROVED".
        /// </summary>
        public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries)
        {
            var response = new AdjustByRecordNoResponse();
            // The original sale is identified by RecordNo and RefNo. The new purchase and gratuity
            // amounts and the account number are passed with the literal transaction name
            // "TipAdjust". No receipt option is set on this request.
            var tipAdjustRequest = new TipAdjust.request(RegisterAuthKey, RegisterId,
                                                req.Transaction.RecordNo,
                                                req.Transaction.RefNo,
                                                req.Transaction.Amount.Purchase,
                                                req.Transaction.Amount.Gratuity,
                                                req.Transaction.Account.AcctNo,
                                                "TipAdjust");

            // Unlike a sale, the adjustment request has its own TipAdjust.request type, but the
            // reply is read into the same xmp type.
            var api = new DejavooPaymentApi<TipAdjust.request, xmp>();
            var tipAdjustResponseObj = await api.PostAsync("Transaction", tipAdjustRequest);
            // Only extended data is parsed for an adjustment, so the EMV fields AID, TVR and TSI
            // stay unset on this response.
            tipAdjustResponseObj.response.ParseExtData();

            var tipAdjustResponse = tipAdjustResponseObj.response;
            // A non-zero ResultCode becomes its number as text, and 0 becomes "APPROVED".
            // TextResponse takes Message as it arrives, without the "%20" decoding used for
            // RespMSG.
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = tipAdjustResponse.ResultCode != 0 ? tipAdjustResponse.ResultCode.ToString() : "APPROVED",
                TextResponse = tipAdjustResponse.Message
            };
            // The mapping matches the sale's TranResponse except that AID, TVR, TSI, Date and Time
            // are left out. Authorize keeps TotalAmt even when it is 0, with no fallback to
            // Amount.
            response.TranResponse = new TranResponse
            {
                AcctNo = tipAdjustResponse.AcntLast4,
                Amount = new Amount
                {
                    Authorize = tipAdjustResponse.TotalAmt,
                    Gratuity = tipAdjustResponse.Tip,
                    CashBack = tipAdjustResponse.CashBack,
                    Surcharge = tipAdjustResponse.Fee,
                    Purchase = tipAdjustResponse.Amount,
                },
                AuthCode = tipAdjustResponse.AuthCode,
                CaptureStatus = tipAdjustResponse.RespMSG?.Replace("%20", " "),
                RefNo = tipAdjustResponse.RefId,
                InvoiceNo = tipAdjustResponse.RefId.Contains("-") ? tipAdjustResponse.RefId.Split('-')[0] : tipAdjustResponse.RefId,
                RecordNo = tipAdjustResponse.InvNum,
                CardType = tipAdjustResponse.CardType,
                CardHolder = tipAdjustResponse.Name?.Replace("%2f", " ").Replace("%20", ""),
                EntryMethod = tipAdjustResponse.EntryType,
                AcqRefData = tipAdjustResponse.Sign,
                TranCode = tipAdjustResponse.PaymentType
            };
            return response;
        }
        
        /// <summary>
        /// Refunds an amount to a card. The request carries only the invoice number and purchase
        /// amount, and the reply is mapped in full whether or not the terminal approved it.
        /// </summary>
        public async Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
        {
            var result = new EMVReturnResponse();
            // Only the invoice number and purchase amount reach the request. Gratuity and cash
            // back in req are not sent for a return.
            var request = new request(RegisterAuthKey, RegisterId, SPinPaymentType.Credit.ToString(),
                                                SPinTransType.Return.ToString(), req.Transaction.InvoiceNo, req.Transaction.Amount.Purchase);
            // A return prints both the merchant and customer copies on the terminal.
            request.PrintReceipt = SPinPrintReceipt.Both.ToString();
            // The receipt option above is set before posting, since the request object is
            // serialized by PostAsync.
            var api = new DejavooPaymentApi<request, xmp>();

            var returnResponse = await api.PostAsync("Transaction", request);
            // Extended data is parsed before EMV data, as in the sale, and both run before any
            // field is read below.
            returnResponse.response.ParseExtData();
            returnResponse.response.ParseEMVData();

            var promptResponse = returnResponse.response;
            // The response is always filled, even on failure, so callers must check CmdStatus
            // before trusting the amounts.
            result.CmdResponse = new CmdResponse
            {
                CmdStatus = promptResponse.ResultCode != 0 ? promptResponse.ResultCode.ToString() : "APPROVED",
                TextResponse = promptResponse.RespMSG?.Replace("%20" ," "),
            };
            // InvoiceNo uses the same rule as the sale, so RefId "1045-2" again gives "1045".
            // Authorize stays TotalAmt, even when it is 0.
            result.TranResponse = new TranResponse
            {
                AcctNo = promptResponse.AcntLast4,
                Amount = new Amount
                {
                    Authorize = promptResponse.TotalAmt,
                    Gratuity = promptResponse.Tip,
                    CashBack = promptResponse.CashBack,
                    Surcharge = promptResponse.Fee,
                    Purchase = promptResponse.Amount,
                },
                AuthCode = promptResponse.AuthCode,
                CaptureStatus = promptResponse.RespMSG?.Replace("%20", " "),
                RefNo = promptResponse.RefId,
                InvoiceNo = promptResponse.RefId.Contains("-") ? promptResponse.RefId.Split('-')[0] : promptResponse.RefId,
                RecordNo = promptResponse.InvNum,
                CardType = promptResponse.CardType,
                CardHolder = promptResponse.Name?.Replace("%2f", " ").Replace("%20", ""),
                EntryMethod = promptResponse.EntryType,
                AcqRefData = promptResponse.Sign,
                TranCode = promptResponse.PaymentType,
                AID = promptResponse.AID,
                TVR = promptResponse.TVR,
                TSI = promptResponse.TSI,
            };
            // Callers read CmdStatus as "APPROVED" for success or the numeric ResultCode text for
            // failure.
            return result;
        }

        /// <summary>
        /// Cancels an earlier sale and returns its amounts as non-positive values. For example,
        /// Amount 20.00 and Tip 3.00 come back as Authorize -20.00 and Gratuity -3.00. Values
        /// already zero or negative are kept unchanged. Purchase is not set in the returned Amount.
        /// </summary>
        public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
        {
            var response = new VoidSaleByRecordNoResponse();
            
            // A void identifies the original sale by RefNo and sends the authorized amount, not
            // the purchase amount.
            var request = new request(RegisterAuthKey, RegisterId, SPinPaymentType.Credit.ToString(),
                                                SPinTransType.Void.ToString(), req.Transaction.RefNo, req.Transaction.Amount.Authorize);
            // Both receipt copies print on the terminal, the same as for a return.
            request.PrintReceipt = SPinPrintReceipt.Both.ToString();
            var api = new DejavooPaymentApi<request, xmp>();
            
            var saleResponse = await api.PostAsync("Transaction", request);
            // Only extended data is parsed here. The mapping below copies no EMV fields, so none
            // are needed.
            saleResponse.response.ParseExtData();

            var promptResponse = saleResponse.response;
            // The status starts as the terminal's message text and is replaced by APPROVED only
            // when ResultCode is 0.
            response.CmdResponse = new CmdResponse
            {
                CmdStatus = promptResponse.Message,
                TextResponse = promptResponse.RespMSG?.Replace("%20", " "),
            };

            if(promptResponse.ResultCode == 0)
            {
                response.CmdResponse.CmdStatus = "APPROVED";
            }

            // TranResponse is filled even when the void failed. Its InvoiceNo follows the same
            // split on the first "-" used by the other mappings.
            response.TranResponse = new TranResponse
            {
                RefNo = promptResponse.RefId,
                InvoiceNo = promptResponse.RefId.Contains("-") ? promptResponse.RefId.Split('-')[0] : promptResponse.RefId,
                RecordNo = promptResponse.InvNum,
                TranCode = promptResponse.PaymentType,
                AcctNo = promptResponse.AcntLast4,
                Amount = new Amount
                {
                    Authorize = promptResponse.Amount > 0 ? -promptResponse.Amount : promptResponse.Amount,
                    Gratuity = promptResponse.Tip > 0 ? -promptResponse.Tip : promptResponse.Tip,
                    CashBack = promptResponse.CashBack > 0 ? -promptResponse.CashBack : promptResponse.CashBack,
                    Surcharge = promptResponse.Fee > 0 ? -promptResponse.Fee : promptResponse.Fee,
                }
            };

            // The caller receives "APPROVED" only when ResultCode was 0. Any other status is free
            // text from the terminal.
            return response;
        }
        #endregion

        #region Termina Management       
        /// <summary>
        /// Settles the open batch with a Settle request and the literal "Close", then copies the
        /// report totals. If PostAsync returns null, the response is returned with CmdResponse and
        /// the batch figures left as BatchCloseResponse created them.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
        {
            var response = new BatchCloseResponse();
            var request = new Status.request(RegisterAuthKey, RegisterId, SPinTransType.Settle.ToString(), "Close");

            var api = new DejavooPaymentApi<Status.request, xmp>();
            var batchResponse = await api.PostAsync("Transaction", request);
            if (batchResponse != null)
            {
                // The report data is parsed before the extended data, and both before the totals
                // are read. Each call fills fields on the same response object.
                batchResponse.response.ParseTransReportData();
                batchResponse.response.ParseExtData();
                var settlePO = batchResponse.response;
                if (settlePO != null)
                {
                    response.CmdResponse = new CmdResponse
                    {
                        CmdStatus = settlePO.ResultCode != 0 ? settlePO.ResultCode.ToString() : "000000",
                        TextResponse = settlePO.Message
                    };
                    // Assigning through response.BatchClose requires that object to exist before
                    // this point.
                    response.BatchClose.BatchNo = settlePO.BatchNum;
                    // The net total is the terminal's TotalAmt taken as reported, without adding
                    // or subtracting any of the separate amounts below.
                    response.BatchClose.NetBatchTotal = settlePO.TotalAmt;
                    // The terminal gives a single count, so it fills both the item count and the
                    // purchase count.
                    response.BatchClose.BatchItemCount = response.BatchClose.CreditPurchaseCount = settlePO.TrnsCnt;
                    response.BatchClose.CreditPurchaseAmount = settlePO.SaleAmt;
                    // Voids and returns are combined into one return total, e.g. 10.00 voided plus
                    // 5.00 returned gives 15.00.
                    response.BatchClose.CreditReturnAmount = settlePO.VoidAmt + settlePO.ReturnAmt;
                }
            }
            return response;
        }

        /// <summary>
        /// Reads the current batch totals without closing it. The result has the same shape and
        /// status rules as BatchClose, including "000000" for success and unset fields when
        /// PostAsync returns null.
        /// </summary>
        public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            var response = new BatchSummaryResponse();
            // The summary asks for a report without settling. No batch number is read and no
            // extended data is parsed.
            var request = new Status.request(RegisterAuthKey, RegisterId, SPinTransType.Report.ToString(), "Summary");

            var api = new DejavooPaymentApi<Status.request, xmp>();
            // The null check on the posted reply makes a missing reply return an empty summary
            // instead of reading from it.
            var batchResponse = await api.PostAsync("Transaction", request);
            if (batchResponse != null)
            {
                batchResponse.response.ParseTransReportData();
                var settlePO = batchResponse.response;

                if (settlePO != null)
                {
                    response.CmdResponse = new CmdResponse
                    {
                        CmdStatus = settlePO.ResultCode != 0 ? settlePO.ResultCode.ToString() : "000000",
                        TextResponse = settlePO.Message
                    };
                    response.BatchSummary.NetBatchTotal = settlePO.TotalAmt;
                    // One TrnsCnt fills both counts, the same as in BatchClose.
                    response.BatchSummary.BatchItemCount = response.BatchSummary.CreditPurchaseCount = settlePO.TrnsCnt;
                    response.BatchSummary.CreditPurchaseAmount = settlePO.SaleAmt;
                    // Voids and returns are added together, so void 10.00 and return 5.00 give a
                    // return amount of 15.00.
                    response.BatchSummary.CreditReturnAmount = settlePO.VoidAmt + settlePO.ReturnAmt;
                }
            }
            return response;
        }
        #endregion

        #region Customer Interface
        /// <summary>
        /// Cancel and ClearMessage do nothing and complete at once.
        /// </summary>
        public Task Cancel()
        {
            return Task.Run(() => { });
        }

        public Task ClearMessage()
        {
            return Task.Run(() => { });            
        }
        
        /// <summary>
        /// Returns a completed confirmation without showing anything. The title, lines and device
        /// flag play no part, so callers always see the button "OK".
        /// </summary>
        public Task<CustomUIResponse> DisplayConfirmDialogBox(string title, List<string> req, bool isMobileDevice)
        {            
            return Task.Run(() => { 
                var result = new CustomUIResponse();
                // No prompt is shown on this terminal, so every confirmation comes back as OK.
                result.packetData.button = "OK";
                return result;
            });
        }

        /// <summary>
        /// Looks up one transaction on the terminal by reference and copies its fields into the
        /// display response. HostResponse carries the numeric ResultCode as text, so success reads
        /// "0".
        /// </summary>
        public async Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
            var response = new DisplayTransResponse();
            if (string.IsNullOrEmpty(req.RefNum))
            {
                // An empty reference defaults to "1" so that the status request always carries a
                // reference.
                req.RefNum = "1";
            }

            // A Credit payment type and the Status transaction type ask the terminal for an
            // existing transaction by req.RefNum, and nothing is charged.
            var request = new Status.request(RegisterAuthKey, RegisterId, SPinPaymentType.Credit.ToString(), 
                                                SPinTransType.Status.ToString(), req.RefNum);
            
            var api = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            var displayTransRequest = await api.PostAsync("Transaction", request);
            // Only extended data is parsed, so the EMV fields are never read here.
            displayTransRequest.response.ParseExtData();
            var promptResponse = displayTransRequest.response;
            response.AuthCode = promptResponse.AuthCode;
            response.BatchNum = promptResponse.BatchNum;
            // BogusAccountNum receives only the last four digits the terminal reports.
            response.BogusAccountNum = promptResponse.AcntLast4;
            // Cardholder text is decoded in the same way as the sale mapping: "%2f" becomes a
            // space and "%20" is removed.
            response.CardHolder = promptResponse.Name?.Replace("%2f", " ").Replace("%20", "");
            response.CardType = promptResponse.CardType;
            // The names cross over here: RefId becomes ECRRefNum and InvNum becomes RefNum, the
            // reverse of what the field names alone suggest.
            response.ECRRefNum = promptResponse.RefId;
            response.EDCType = promptResponse.TransType;
            response.EntryMethod = promptResponse.EntryType;
            response.HostResponse = promptResponse.ResultCode.ToString();
            response.Message = promptResponse.Message;
            response.RefNum = promptResponse.InvNum;
            // Amounts are scaled by 100 to express hundredths, e.g. 12.34 gives 1234.
            response.PurchaseAmount = (promptResponse.Amount * 100).ToString();
            response.TipAmount = (promptResponse.Tip * 100).ToString();
            response.CashBackAmount = (promptResponse.CashBack * 100).ToString();
            response.ApprovedAmount = (promptResponse.TotalAmt * 100).ToString();
            return response;
        }

        /// <summary>
        /// Asks the customer on the terminal to choose a tip and returns the choice in
        /// packetData.text.output. When the customer picks a custom amount, a second request
        /// collects the amount.
        /// </summary>
        public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool cashback)
        {
            var res = new CustomUIResponse();
            // This request carries only the credentials. The choice list is attached through
            // UserChoice before it is posted.
            var request = new Status.request(this.RegisterAuthKey, this.RegisterId);
            // The three preset percentages are offered only when Tip1 is positive. Tip2 and Tip3
            // are not checked on their own. Without presets, only a custom amount or no tip can be
            // chosen.
            if (App.Tip1 > 0)
            {
                // Tip rates are fractions shown as percentages, e.g. 0.15 is labelled from 15.
                request.UserChoice = $"<Choice>{App.Tip1 * 100}%</Choice><Choice>{App.Tip2 * 100}%</Choice><Choice>{App.Tip3 * 100}%</Choice><Choice >Custom amount</Choice><Choice>No tip</Choice>";
            }
            else
            {
                request.UserChoice = $"<Choice >Custom amount</Choice><Choice>No tip</Choice>";
            }
            var statusApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            var statusResponse = await statusApi.PostAsync("Transaction", request);
            var obj = statusResponse.response;
            // Each check below is a separate if, not else-if, so when two preset rates produce the
            // same label the later check wins. For example, equal Tip1 and Tip2 give "button4".
            if (obj.UserChoice == "No tip")
            {
                // The caller receives "0" for no tip, "button3" to "button5" for the presets in
                // order, or the custom amount as text.
                res.packetData.text.output = "0";
            }
            // The terminal sends back the label the customer picked. Each comparison rebuilds the
            // label with the same interpolation used to build the choices, so a change to one
            // format must be made to the other as well. If nothing matches, the output stays at
            // its default.
            if (obj.UserChoice == $"{App.Tip1 * 100}%")
            {
                res.packetData.text.output = "button3";
            }
            if (obj.UserChoice == $"{App.Tip2 * 100}%")
            {
                res.packetData.text.output = "button4";
            }
            if (obj.UserChoice == $"{App.Tip3 * 100}%")
            {
                res.packetData.text.output = "button5";
            }
            if (obj.UserChoice == $"Custom amount")
            {
                // The amount prompt is a second round trip, sent only after the customer picks
                // "Custom amount" in the first.
                var amountRequest = new BrineRex.Payment.SPin.UserInput.request(this.RegisterAuthKey, this.RegisterId);
                // The attribute string asks for a titled prompt of type "$n" with at most 10
                // characters, as the terminal reads it.
                amountRequest.UserInput = $" title=\"Enter amount\" type=\"$n\" maxlen=\"10\" ";
                var amountApi = new DejavooPaymentApi<BrineRex.Payment.SPin.UserInput.request, xmp>();
                var amountResponse = await amountApi.PostAsync("Transaction", amountRequest);
                var amountObj = amountResponse.response;
                // am starts at 0 and TryParse leaves 0 when the text does not parse, so a failed
                // entry still gives a numeric output.
                decimal am = 0;
                decimal.TryParse(amountObj.UserInput, out am);
                // P series terminals return the entered amount in currency units. Other terminals
                // return it in cents, e.g. "1500" becomes 15.00. Text that does not parse leaves
                // 0, which gives "0.00".
                if (App.TerminalType == PaymentTerminalType.Dejavoo_P_Series)
                {
                    res.packetData.text.output = am.ToString("0.00");
                }
                else
                {
                    res.packetData.text.output = (am / 100).ToString("0.00");
                }
            }
            return res;
        }

        /// <summary>
        /// No signature is taken from this terminal. The empty string stands for no signature data.
        /// </summary>
        public Task<string> DoSignature(string HRefNum, decimal amount)
        {
            return Task.Run(() => { return string.Empty; });
        }

        /// <summary>
        /// The request and series flag are not read. The returned response has no CmdResponse set,
        /// unlike a sale.
        /// </summary>
        public Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            // Pre-authorization and post-authorization are not sent to the terminal. They return
            // an empty response.
            return Task.Run(() => { return new EMVSaleResponse(); });
        }

        public Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() => { return new EMVSaleResponse(); });
        }

        /// <summary>
        /// No connection is set up here. The address and key used by every request come from App
        /// through the fields above, not from these arguments.
        /// </summary>
        public Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Run(() => { return string.Empty; });
        }

        /// <summary>
        /// The terminal is not asked to open a drawer. The task only completes.
        /// </summary>
        public Task OpenCashDrawer()
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// This overload prints nothing. The SaleOrderDto overload below builds the customer copy.
        /// </summary>
        public Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Builds the customer receipt in this order: business header, order details, items, order
        /// totals, one block per payment and an optional promo message. The lines are then sent in
        /// one PrintText call.
        /// </summary>
        public async Task PrintCustomerReceipt(BrineRex.DtoModels.SaleOrderDto saleOrder)
        {
            var printReq = new PrintTextRequest();
            // The business name is always printed. Address, city and phone lines are added only
            // when they are not empty.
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
            // An "lf" line with empty content becomes two <lf/> tags in PrintText, which leaves a
            // blank gap.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // Label and value go in <l> and <r> tags inside one line. Because its align is "left",
            // PrintText wraps the whole line in <t> tags.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Time:</l><r>{saleOrder.OrderDate:g}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Cashier:</l><r>" + saleOrder.CreatedBy + "</r>" });
            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Customer:</l><r>" + saleOrder.CustomerFullName + "</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "TICKET #: " + saleOrder.OrderNumber });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            foreach (var item in saleOrder.SaleOrderItems)
            {
                // The first line of NameNotes goes on the item line with quantity and price. Every
                // later line prints on its own below it.
                var notes = item.NameNotes.Split('\n').ToArray();
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>{(int)item.Quantity}x {notes[0]}</l><r>{item.SubtotalBeforeTax:c}</r>",
                    contentType = "text"
                });
                if (notes.Length > 1)
                {
                    for (int i = 1; i < notes.Length; i++)
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "left",
                            content = $"<l>{notes[i]}</l>",
                            contentType = "text"
                        });
                    }
                }

            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // Subtotal, sales tax and total always print. Tip, cash back and surcharge print only
            // when they are above 0.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Subtotal</l><r>{saleOrder.SubtotalBeforeTax:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales tax</l><r>{saleOrder.SaleTax:c}</r>" });
            if (saleOrder.Tips > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tip</l><r>{saleOrder.Tips:c}</r>" });
            }
            if (saleOrder.Cashback > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Cash back</l><r>{saleOrder.Cashback:c}</r>" });
            }
            if (saleOrder.Surcharge > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Non cash Adj</l><r>{saleOrder.Surcharge:c}</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Total</l><r>{saleOrder.GrandTotal:c}</r>" });
            // Each payment starts with a blank line and its method upper-cased. A null method
            // prints an empty line.
            foreach (var item in saleOrder.Payments)
            {                
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"{item.PaymentMethod?.ToUpper() ?? ""}", contentType = "text" });
                // The check is an exact, case-sensitive match on "BankCard", so other spellings
                // skip the card details and the acknowledgement text.
                if (item.PaymentMethod == "BankCard")
                {
                    if (!string.IsNullOrEmpty(item.RecordNo))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Transaction #:</l><r>{item.RecordNo}</r>", contentType = "text" });
                    }
                    if (!string.IsNullOrEmpty(item.AcctNo))
                    {
                        // This customer copy masks the account with four asterisks. The merchant
                        // copy masks it with eight.
                        printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"****{item.AcctNo}", contentType = "text" });
                    }
                    // Card type and entry method share one line, and it is printed only when both
                    // are present.
                    if (!string.IsNullOrEmpty(item.CardType) && !string.IsNullOrEmpty(item.EntryMethod))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{item.CardType?.ToUpper()}</l><r>{item.EntryMethod?.ToUpper()}</r>", contentType = "text" });
                    }
                    if (!string.IsNullOrEmpty(item.AuthCode))
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Auth code:</l><r>{item.AuthCode}</r>", contentType = "text" });
                    }
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                }
                // Every amount below prints only when it is above 0, so a cash payment with no
                // change prints no change line.
                if (item.Sales > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{item.Sales:c}</r>", contentType = "text" });
                }
                if (item.Gratuity > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tip:</l><r>{item.Gratuity:c}</r>", contentType = "text" });
                }
                if (item.Cashback > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Cashback:</l><r>{item.Cashback:c}</r>", contentType = "text" });
                }
                if (item.Surcharge > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Non cash Adj:</l><r>{item.Surcharge:c}</r>", contentType = "text" });
                }
                if (item.Tender > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tender Amount:</l><r>{item.Tender:c}</r>", contentType = "text" });
                }
                if (item.Change > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Change Amount:</l><r>{item.Change:c}</r>", contentType = "text" });
                }
                if (item.Amount > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>PAID AMOUNT:</l><r>{item.Amount:c}</r>", contentType = "text" });
                }
                // This second check adds the acknowledgement text after the amounts, while the
                // first check placed the card details before them.
                if (item.PaymentMethod == "BankCard")
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Card holder acknowledges", contentType = "text" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "receipt of goods and ", contentType = "text" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "obligations set forth", contentType = "text" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "by the card holder's", contentType = "text" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "agreement with issuer.", contentType = "text" });
                    if (!string.IsNullOrEmpty(item.AcqRefData))
                    {
                        // AcqRefData holds the terminal's Sign value copied during the sale
                        // mapping and is printed as an image line.
                        printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = item.AcqRefData, contentType = "img" });
                        // ProcessData prints only under a signature image. Without a signature it
                        // is skipped.
                        if (!string.IsNullOrEmpty(item.ProcessData))
                        {
                            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = item.ProcessData ?? "", contentType = "text" });
                        }
                    }
                }
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The promo message and its blank line are added only when the message is not empty.
            if (!string.IsNullOrEmpty(App.PromoMessage))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.PromoMessage });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            }
            // The print is awaited, so this method completes only after PrintText has finished its
            // attempts.
            await PrintText(printReq);
        }

        /// <summary>
        /// Nothing is printed for a direct payment receipt, signed or not.
        /// </summary>
        public Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Nothing is printed for a direct return receipt either.
        /// </summary>
        public Task PrintDirectReturnReceipt(EMVReturnResponse response, bool signed)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Builds the merchant copy from the sale order and the sale's TranResponse. Item text
        /// prints on one line without splitting notes. The card block includes EMV fields, a QR
        /// code of the order number and a "Merchant copy" label.
        /// </summary>
        public async Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, BrineRex.DtoModels.SaleOrderDto saleOrder)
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
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Time:</l><r>{saleOrder.OrderDate:g}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Cashier:</l><r>" + saleOrder.CreatedBy + "</r>" });
            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Customer:</l><r>" + saleOrder.CustomerFullName + "</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "TICKET #: " + saleOrder.OrderNumber });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            foreach (var item in saleOrder.SaleOrderItems)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>{(int)item.Quantity}x {item.NameNotes}</l><r>{item.SubtotalBeforeTax:c}</r>",
                    contentType = "text"
                });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Subtotal</l><r>{saleOrder.SubtotalBeforeTax:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales tax</l><r>{saleOrder.SaleTax:c}</r>" });
            // Only the tip is added between tax and total here. Cash back and surcharge for the
            // order are not listed in this section.
            if (saleOrder.Tips > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tip</l><r>{saleOrder.Tips:c}</r>" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Total</l><r>{saleOrder.GrandTotal:c}</r>" });


            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "left",
                content = $"{response.TranResponse.TranCode} Sale",
                contentType = "text"
            });
            printReq.PrintData.PrintLines.Add(new PrintLine
            {
                align = "left",
                content = $"<l>APPROVED AMOUNT:</l><r>{response.TranResponse.Amount.Authorize:c}</r>",
                contentType = "text"
            });
            if (response.TranResponse.Amount.CashBack > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l> * Cashback:</l><r>{response.TranResponse.Amount.CashBack:c}</r>",
                    contentType = "text"
                });
            }
            // A tip already in the response prints as a line. With no tip and the customer
            // interface off, blank Tip and Total lines are printed to write on. With no tip and
            // the interface on, neither appears.
            if (response.TranResponse.Amount.Gratuity > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l> * Tip:</l><r>{response.TranResponse.Amount.Gratuity:c}</r>",
                    contentType = "text"
                });
            }
            else if (!App.CustomerInterface)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"Tip: _____________________",
                    contentType = "text"
                });
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<lf/>",
                });
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"Total:____________________",
                    contentType = "text"
                });

            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>Transaction #:</l><r>{response.TranResponse.RecordNo}</r>",
                    contentType = "text"
                });
            }
            // The merchant copy puts eight asterisks before the last four digits, e.g.
            // "********1234".
            if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"********{response.TranResponse.AcctNo}",
                    contentType = "text"
                });
            }
            if (!string.IsNullOrEmpty(response.TranResponse.CardType) && !string.IsNullOrEmpty(response.TranResponse.EntryMethod))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>{response.TranResponse.CardType?.ToUpper()}</l><r>{response.TranResponse.EntryMethod?.ToUpper()}</r>",
                    contentType = "text"
                });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Auth code:</l><r>{response.TranResponse.AuthCode}</r>", contentType = "text" });
            }
            // AID, TVR and TSI are filled only by the sale mapping after ParseEMVData. Each line
            // is skipped when its field is empty.
            if (!string.IsNullOrEmpty(response.TranResponse.AID))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"AID: " + response.TranResponse.AID,
                    contentType = "text"
                });
            }
            if (!string.IsNullOrEmpty(response.TranResponse.TVR))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"TVR: " + response.TranResponse.TVR,
                    contentType = "text"
                });
            }
            if (!string.IsNullOrEmpty(response.TranResponse.TSI))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"TSI: " + response.TranResponse.TSI,
                    contentType = "text"
                });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Card holder acknowledges", contentType = "text" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "receipt of goods and ", contentType = "text" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "obligations set forth", contentType = "text" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "by the card holder's", contentType = "text" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "agreement with issuer.", contentType = "text" });
            if (!string.IsNullOrEmpty(response.TranResponse.AcqRefData))
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = response.TranResponse.AcqRefData, contentType = "img" });
                // The cardholder name prints only inside the signature block, under the signature
                // image.
                if (!string.IsNullOrEmpty(response.TranResponse.CardHolder))
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = response.TranResponse.CardHolder ?? "", contentType = "text" });
                }
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The order number is printed as a QR code.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = saleOrder.OrderNumber.ToString(), contentType = "qrcode" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Merchant copy", contentType = "text" });

            // The one-second wait happens before PrintText is called, so every call to this method
            // takes at least a second.
            await Task.Delay(TimeSpan.FromSeconds(1));
            await PrintText(printReq);
        }

        /// <summary>
        /// The payment report has no terminal layout here and prints nothing.
        /// </summary>
        public Task PrintPaymentReport(string PaymentMethod, List<BrineRex.DtoModels.ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Provider sign-in prints nothing on this terminal.
        /// </summary>
        public Task PrintProviderSignIn(DateTime signInTime, BrineRex.DtoModels.ProviderDto provider)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Prints a provider's totals for a period, then daily lines. When printFullReport is true
        /// and items exist, it also prints items grouped under date headers. All lines go to
        /// PrintText in one request.
        /// </summary>
        public async Task PrintProviderSignOutReport(string ProviderName, BrineRex.DtoModels.ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });
            if (!string.IsNullOrEmpty(ProviderName))
            {
                // The name and the date range print only when ProviderName is not empty, so an
                // unnamed report goes straight from the business name to the separator.
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = ProviderName?.ToUpper() + "'s Report" });
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"{StartDate:d} to {EndDate:d}" });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{ProviderReport.Sales:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Supply Cost:</l><r>{ProviderReport.StandardCost:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Commission:</l><r>{ProviderReport.Commission:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{ProviderReport.Tips:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Payable:</l><r>{ProviderReport.Payable:c}</r>" });
            // The split puts the commission times the taxable cash rate on one side and the rest
            // of Payable on the other. For example, commission 200.00 at rate 0.6 gives 120.00,
            // and Payable 300.00 leaves 180.00, printed as 120.00/180.00.
            var commissionSplit = ProviderReport.Commission * ProviderReport.TaxableCashPaymentRate;
            var tipSPlit = ProviderReport.Payable - commissionSplit;
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Split:</l><r>{commissionSplit:c}/{tipSPlit:c}</r>" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>Date Service</l><r>Tips</r>", contentType = "text" });
            // Each day prints its date and service subtotal on the left and its tip on the right.
            // The loop prints nothing for an empty list.
            foreach (var item in ProviderReport.DaySaleReports)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine
                {
                    align = "left",
                    content = $"<l>{item.Date:d}: {item.Subtotal:c}</l><r>{item.Tip:c}</r>",
                    contentType = "text"
                });
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The Count check guarantees that FirstOrDefault below returns an item.
            if (printFullReport && ProviderReport.OrderItems.Count > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Item Details" });
                // OrderBy sorts from earliest CreatedOn to latest, and items with the same time
                // keep their input order.
                var items = ProviderReport.OrderItems.OrderBy(x => x.CreatedOn);
                var date = items.FirstOrDefault().CreatedOn;
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{date:d}</l>" });
                foreach (var orderItem in items)
                {
                    // Dates are compared as full DateTime values. Two items on the same day at
                    // different times each start a new header, even though both headers show the
                    // same date.
                    if (orderItem.CreatedOn != date)
                    {
                        date = orderItem.CreatedOn;
                        printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{date:d}</l>" });
                    }
                    printReq.PrintData.PrintLines.Add(new PrintLine
                    {
                        align = "left",
                        content = $"<l>{orderItem.Name}</l><r>{orderItem.SubtotalBeforeTax:c}</r>",
                        contentType = "text"
                    });
                    // A tips line is added under an item only when its Tip is above 0.
                    if (orderItem.Tip > 0)
                    {
                        printReq.PrintData.PrintLines.Add(new PrintLine
                        {
                            align = "left",
                            content = $"<l> --Tips</l><r>{orderItem.Tip:c}</r>",
                            contentType = "text"
                        });
                    }
                }

            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            // The footer time comes from the device clock at the moment the report is built.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"Printed {DateTime.Now:g}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            await PrintText(printReq);
        }

        /// <summary>
        /// Prints a period summary in three sections: sales totals, net amount per payment method,
        /// and per-provider figures. All lines go to the terminal in one PrintText call.
        /// </summary>
        public async Task PrintEndOfDayRepport(BrineRex.DtoModels.EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "End Of Period Report" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"{StartDate:d} to {EndDate:d}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "SALES" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{eodReport.SaleReport.Sales:c}</r>" });
            // The sales tax line appears only when tax is positive.
            if (eodReport.SaleReport.SaleTax > 0)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales Tax:</l><r>{eodReport.SaleReport.SaleTax:c}</r>" });
            }
            // Tips and the total always print, even when they are 0.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{eodReport.SaleReport.Tips:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Total:</l><r>{eodReport.SaleReport.GrandTotal:c}</r>" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "PAYMENTS" });
            // Every payment method is listed with its net amount, including zero or negative
            // amounts.
            foreach (var payment in eodReport.PaymentReport)
            {
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{payment.PaymentMethod}:</l><r>{payment.NetAmount:c}</r>" });
            }

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "TECHNICIANS" });
            foreach (var provider in eodReport.ProviderReport.ProviderReports)
            {
                // Providers with zero or negative sales are left off the report.
                if (provider.Sales > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = "<l>" + provider.ProviderName?.ToUpper() + "</l>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Sales:</l><r>{provider.Sales:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Supply Cost:</l><r>{provider.StandardCost:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Commission:</l><r>{provider.Commission:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{provider.Tips:c}</r>" });
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Payable:</l><r>{provider.Payable:c}</r>" });
                    // The split uses the same formula as the provider sign-out report, applied to
                    // each provider's own commission, rate and payable.
                    var commissionSplit = provider.Commission * provider.TaxableCashPaymentRate;
                    var tipSPlit = provider.Payable - commissionSplit;
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Split:</l><r>{commissionSplit:c}/{tipSPlit:c}</r>" });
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
        /// Prints one receipt per provider on the order, with a two-second pause between receipts.
        /// Items are grouped by ProviderId after sorting.
        /// </summary>
        public async Task PrintTechReceipt(BrineRex.DtoModels.SaleOrderDto saleOrder)
        {            
            // When a tip was paid, the order is reloaded from the server so that item tips are
            // current. If the fetch returns null, the order that was passed in is printed.
            if (saleOrder.GratuityPaid > 0)
            {
                // The fresh copy is fetched by order Id from the path "SaleOrders/{Id}". It fully
                // replaces the local order when the fetch returns one.
                var api = new PrinozoApi<BrineRex.DtoModels.SaleOrderDto>();
                var so = await api.GetAsync($"SaleOrders/{saleOrder.Id}");
                if(so != null)
                {
                    saleOrder = so;
                }
            }
            // OrderBy sorts by ProviderId ascending and keeps input order within each id. For
            // example, ids 7, 3, 7, 0 become 0, 3, 7, 7. That prints the 0 item alone, then the 3
            // item, then both 7 items.
            var orderedItems = saleOrder.SaleOrderItems.OrderBy(x => x.ProviderId).ToList();
            var itemsToPrinter = new List<BrineRex.DtoModels.SaleOrderItemDto>();
            // The starting value is long zero to match ProviderId, so the first comparison needs
            // no special case.
            var currentProviderId = 0L;
            foreach (var item in orderedItems)
            {
                
                // Items were sorted by ProviderId, so each provider's items are next to each
                // other. A change of id flushes the group gathered so far. Items with ProviderId 0
                // match the starting value, so they join the first group without a flush.
                if (item.ProviderId == currentProviderId)
                {
                    itemsToPrinter.Add(item);
                }
                else
                {
                    if (itemsToPrinter.Count > 0)
                    {
                        // The print is awaited to completion before the list is cleared below.
                        // Clearing it earlier would empty the items that receipt is built from.
                        // The two-second pause keeps consecutive receipts apart.
                        await PrintIndividualTechReceiptAsync(saleOrder, itemsToPrinter);
                        await Task.Delay(2000);
                    }
                    // Clear also runs when the list is already empty, which happens at the first
                    // id that differs from the starting value.
                    itemsToPrinter.Clear();
                    currentProviderId = item.ProviderId;
                    itemsToPrinter.Add(item);
                }
            }
            // The last group is printed after the loop, with no pause after it.
            if (itemsToPrinter.Count > 0)
            {
                await PrintIndividualTechReceiptAsync(saleOrder, itemsToPrinter);
            }
        }

        /// <summary>
        /// Prints one provider's receipt. Each item shows its name and unit price, a tips line
        /// appears when its tip is above 0, and a subtotal adds up SubtotalBeforeTax over the list.
        /// </summary>
        private async Task PrintIndividualTechReceiptAsync(BrineRex.DtoModels.SaleOrderDto saleOrder, List<BrineRex.DtoModels.SaleOrderItemDto> itemsToPrinter)
        {
            var printReq = new PrintTextRequest();
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = App.BusinessName });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            // The provider name comes from the first item, since all items in the list share one
            // provider.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Provider: " + itemsToPrinter.FirstOrDefault()?.ProviderName });
            foreach (var item in itemsToPrinter)
            {
                // Item lines show UnitPrice, while the subtotal below sums SubtotalBeforeTax. With
                // a quantity above one the two differ.
                printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>{item.Name}</l><r>{item.UnitPrice:c}</r> " });
                if (item.Tip > 0)
                {
                    printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Tips:</l><r>{item.Tip:c}</r> " });
                }
            }
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Subtotal:</l><r>{itemsToPrinter.Sum(x => x.SubtotalBeforeTax):c}</r>" });

            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = $"Printed {DateTime.Now:g}" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            await PrintText(printReq);            
        }

        /// <summary>
        /// Nothing is printed for a stand-alone payment receipt.
        /// </summary>
        public Task PrintStandAlonePaymentReceipt(BrineRex.DtoModels.SaleOrderDto saleOrder)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Turns the print lines into one markup string, adds trailing line feeds and posts it as a
        /// Status request. The post repeats until the terminal answers "Success" or the attempts
        /// run out.
        /// </summary>
        public async Task PrintText(PrintTextRequest req)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var content in req.PrintData.PrintLines)
            {
                // QR code and image lines ignore alignment. Other lines are wrapped by alignment,
                // and an unknown alignment emits nothing for that line.
                switch (content.contentType)
                {
                    case "qrcode":
                        sb.Append("<qr>" + content.content + "</qr>");
                        break;

                    case "img":
                        sb.Append("<img>" + content.content + "</img>");
                        break;              

                    default:
                        switch (content.align)
                        {
                            case "center":
                                sb.Append("<c>" + content.content + "</c>");
                                break;
                            case "left":
                                sb.Append("<t>" + content.content + "</t>");
                                break;
                            case "right":
                                sb.Append("<r>" + content.content + "</r>");
                                break;
                            // A blank line is written as two line feeds.
                            case "lf":
                                sb.Append("<lf/>");
                                sb.Append("<lf/>");
                                break;
                        }
                        break;
                }
            }
            // The trailing line feeds advance the paper so the last printed lines clear the
            // printer.
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            sb.Append("<lf/>");
            var txt = sb.ToString();
            // This constructor takes the credentials and the markup text. The same request object
            // is posted again on each attempt.
            var statusRequest = new Status.request(RegisterAuthKey, RegisterId, txt);
            var displayTransApi = new DejavooPaymentApi<BrineRex.Payment.SPin.Status.request, xmp>();
            // completed stops the loop on success, and attempts counts the tries that have
            // finished so far.
            var completed = false;
            var attempts = 0;
            // The same print text is posted again after a one-second wait until a response arrives
            // whose Message is exactly "Success". A null response or any other message retries,
            // up to three attempts in total, after which the print is abandoned.
            do
            {
                var displayTransRequest = await displayTransApi.PostAsync("Transaction", statusRequest);
                if (displayTransRequest != null)
                {
                    // The null-conditional read treats a missing response member as a failed
                    // attempt. The match is exact and case-sensitive.
                    if (displayTransRequest.response?.Message == "Success")
                    {
                        completed = true;
                        // Inside a do-while, continue goes straight to the while test. completed
                        // is now true, so the loop ends without the delay.
                        continue;
                    }
                }
                // The delay also runs after a failed third attempt, so a print that never succeeds
                // takes at least three seconds plus the three posts.
                await Task.Delay(1000);
            }
            while (!completed && ++attempts < 3);
        }

        /// <summary>
        /// Reset does nothing here. The connection details are never taken from these arguments.
        /// </summary>
        public Task Reset(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// SetComm ignores the address, port and type. Requests always use the values held in the
        /// fields.
        /// </summary>
        public Task SetComm(string ipAddress, int portNumber, CommType commType,
            string authCodeOrVersion)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// ShowMessage shows nothing on the terminal. The text arguments are not read.
        /// </summary>
        public Task ShowMessage(string title, string message1, string message2,
            string taxLine, string totalLine)
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// This member completes without sending anything to the terminal.
        /// </summary>
        public Task TerimnalFunctionSale()
        {
            return Task.Run(() => { return; });
        }

        /// <summary>
        /// Terminal functions are not opened here. The series flag plays no part.
        /// </summary>
        public Task TerminalFunctions(bool isGSeries)
        {
            return Task.Run(() => { return; });
        }
        #endregion

        /// <summary>
        /// Unlike DisplayConfirmDialogBox, which answers "OK", callers of this method find no
        /// button choice in the result.
        /// </summary>
        public Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isGSeries)
        {
            // This returns an empty response, so no button or text is set.
            return Task.Run(() => { return new CustomUIResponse(); });
        }

        /// <summary>
        /// Prints a gift card slip with the business header, the card number, the activation time
        /// in general format and the balance. It uses the same PrintText path as the other
        /// receipts.
        /// </summary>
        public async Task PrintGiftCardReceipt(BrineRex.DtoModels.GiftCardDto card)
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
            // The card number is appended as given, after the text "Card #".
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "Card #" + card.CardNumber });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Funded:</l><r>{card.ActivationTime:g}</r>" });
            // The printed Amount is the card's current balance, not the amount first loaded.
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "left", content = $"<l>Amount:</l><r>{card.CurrentBalance:c}</r>" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "center", content = "* * *" });
            printReq.PrintData.PrintLines.Add(new PrintLine { align = "lf", content = "" });
            // The gift card receipt is sent with the same retry rules as every other print from
            // this class.
            await PrintText(printReq);
        }
    }
}
