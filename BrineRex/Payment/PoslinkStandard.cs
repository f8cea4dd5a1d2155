/*
 * Connects the app's card-payment interface to a payment terminal through the POSLink2 library
 * over HTTP. The constructor builds one Terminal from the app's IP and port, and most operations
 * then run through that shared paxTerminal, returning a default result when it is null. Payment
 * calls (sale, tip adjust, return, void) turn dollar amounts into cent strings, send a DoCredit
 * request, and map the terminal's reply back into the app's response models, converting cents to
 * dollars and splitting out any surcharge. Report and batch calls read terminal totals. Print
 * calls build receipt text with backslash layout markers in private Create* helpers and send it to
 * the terminal printer. Results go to the local SQLite log, and PostLogAsync also posts them to
 * the server when cloud storage is on.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BrineRex.Helpers;
using BrineRex.Models;
using BrineRex.DtoModels;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using Polly;
using QRCoder;
using POSLink2;
using POSLink2.Const;
using POSLink2.CommSetting;
using POSLink2.Util;
using POSLink2.Batch;
using POSLink2.Form;
using POSLink2.Report;
using POSLink2.Transaction;
using POSLink2.Manage;
using POSLink2.Device;
using Xamarin.Forms;
using Xamarin.Essentials;
using static POSLink2.ExecutionResult;

namespace BrineRex.Payment
{
    /// <summary>
    /// Holds one terminal connection for its whole lifetime. The IP and port are read only in the
    /// constructor, so a change to App.TerminalIpAddress or App.TerminalPort takes effect only in a
    /// new instance.
    /// </summary>
    class PoslinkStandard : ICardPayment
    {
        /// <summary>
        /// Resolved through the Xamarin DependencyService in the constructor, where it supplies the
        /// external directory that POSLink2 writes its log files into.
        /// </summary>
        public Interfaces.IDeviceInfo deviceInfo;
        /// <summary>
        /// Shared by the terminal operations below. Each of them tests it for null and skips the
        /// terminal call, returning its default response, when it is missing.
        /// </summary>
        public Terminal paxTerminal { get; set; }
        public JsonHelpers<EMVSaleResponse> creditResponseSerializer { get; set; }
        /// <summary>
        /// Used by AdjustTip to turn an approved response into JSON for the local log.
        /// </summary>
        public JsonHelpers<AdjustByRecordNoResponse> adjustTipResponseSerializer { get; set; }
        /// <summary>
        /// Used by BatchClose to serialize the result before it is handed to PostLogAsync.
        /// </summary>
        public JsonHelpers<BatchCloseResponse> batchCloseResponseSerializer { get; set; }



        /// <summary>
        /// Builds the connection in three steps: HTTP settings from App, then the POSLink2
        /// singleton hands back a Terminal for them, then the library's log path is set to the
        /// device's external file directory.
        /// </summary>
        public PoslinkStandard()
        {
            deviceInfo = DependencyService.Get<Interfaces.IDeviceInfo>();
            creditResponseSerializer = new JsonHelpers<EMVSaleResponse>();
            adjustTipResponseSerializer = new JsonHelpers<AdjustByRecordNoResponse>();
            batchCloseResponseSerializer = new JsonHelpers<BatchCloseResponse>();
            // IP and port are copied from App at this point; later changes to those settings are
            // not seen by this instance.
            HttpSetting httpSetting = new HttpSetting();
            httpSetting.Ip = App.TerminalIpAddress;
            httpSetting.Port = App.TerminalPort;
            httpSetting.Timeout = 60000;
            //Init the POSLINK2 instance
            var posLink2 = POSLink2.POSLink2.GetPOSLink2();
            //Get the default terminal
            paxTerminal = posLink2.GetTerminal(httpSetting);

            //Log setting
            LogSetting logSetting = new LogSetting();
            logSetting.FilePath = deviceInfo.GetExternalFileDir();
            posLink2.SetLogSetting(logSetting);

        }

        /// <summary>
        /// Runs a credit SALE on the terminal and maps the reply into the app's response model.
        /// With no terminal it returns an empty response. A DoCredit exception is logged with the
        /// invoice number and rethrown, which faults the task. A decline still fills CmdResponse
        /// with the terminal's code and message but leaves TranResponse untouched. Amounts, card
        /// and trace data are copied and a summary is logged only when the library reports SUCCESS
        /// and the response code is "000000".
        /// </summary>
        public Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
        {
            return Task.Run(() =>
            {
                // Created up front so every exit path, including a missing terminal, returns a
                // non-null response.
                EMVSaleResponse sr = new EMVSaleResponse();
                if (paxTerminal != null)
                {
                    DoCreditRsp response = new DoCreditRsp();
                    // TransactionAmount is a whole number of cents: purchase plus surcharge, times
                    // 100, cast to int, which drops any fraction of a cent instead of rounding it.
                    // For example, 10.00 + 0.30 becomes "1030" and 9.999 becomes "999". The
                    // invoice number is sent as the ECR reference so that reports and voids can
                    // match it later.
                    var doCreditReq = new DoCreditReq()
                    {
                        TransactionType = TransType.SALE,
                        AmountInformation =
                        {
                            TransactionAmount = ((int)((req.Transaction.Amount.Purchase + req.Transaction.Amount.Surcharge) * 100)).ToString(),
                        },
                        TraceInformation =
                        {
                            EcrRefNum = req.Transaction.InvoiceNo
                        }
                    };

                    // Tip is sent only when positive, in the same truncated-cents form (12.50
                    // becomes "1250"); zero or negative values leave the field unset.
                    if (req.Transaction.Amount.Gratuity > 0)
                    {
                        doCreditReq.AmountInformation.TipAmount = ((int)(req.Transaction.Amount.Gratuity * 100)).ToString();
                    }

                    // Cash back follows the same rule: 2.50 becomes "250", and zero leaves the
                    // field out of the request.
                    if (req.Transaction.Amount.CashBack > 0)
                    {
                        doCreditReq.AmountInformation.CashBackAmount = ((int)(req.Transaction.Amount.CashBack * 100)).ToString();
                    }

                    doCreditReq.TraceInformation.EcrRefNum = req.Transaction.InvoiceNo;
                    // The receipt flag is chosen per sale from the current App setting, so a
                    // change to the setting applies to the next sale without rebuilding the
                    // terminal.
                    if (App.PrintPRINOZOMerchantReceipt)
                    {
                        doCreditReq.TransactionBehavior = new TransactionBehavior()
                        {
                            ReceiptPrintFlag = "0"  // print by terminal
                        };
                    }
                    else
                    {
                        doCreditReq.TransactionBehavior = new TransactionBehavior()
                        {
                            ReceiptPrintFlag = "2"  // no printing
                        };
                    }

                    ExecutionResult exResult = new ExecutionResult();
                    try
                    {
                        // DoCredit returns its reply through an out parameter once the terminal is
                        // done, which is why the whole method runs inside Task.Run. CmdResponse is
                        // filled before the outcome is checked, so callers can show the terminal's
                        // decline text.
                        exResult = paxTerminal.Transaction.DoCredit(doCreditReq, out response);
                        sr.CmdResponse = new CmdResponse()
                        {
                            CmdStatus = response.ResponseCode,
                            TextResponse = response.ResponseMessage,
                            UserTrace = req.Transaction.UserTrace,
                        };                      
                    }
                    catch (Exception ex)
                    {
                        // The log entry is written before the rethrow, so a failure in the middle
                        // of a transaction still leaves a record keyed by the order number.
                        PostLocalLog($"PoslinkStandard\nOrder#: {req.Transaction.InvoiceNo}\nError: {ex.Message}");
                        throw ex;
                    }

                    // The execution result reports whether the library call itself worked. The
                    // response code is the terminal's answer, and "000000" is the only code
                    // treated as approved here.
                    if (exResult.GetErrorCode() == Code.SUCCESS && response.ResponseCode == "000000")
                    {
                        decimal totalAmount;
                        totalAmount = 0;
                        decimal cashBackAmount;
                        cashBackAmount = 0;
                        decimal tipAmount;
                        tipAmount = 0;

                        // TryParse leaves a value at 0 when the terminal omits a field or sends
                        // non-numeric text, so a missing tip or cash back reads as none instead of
                        // failing the sale.
                        decimal.TryParse(response.AmountInformation.ApproveAmount, out totalAmount);
                        decimal.TryParse(response.AmountInformation.CashBackAmount, out cashBackAmount);
                        decimal.TryParse(response.AmountInformation.TipAmount, out tipAmount);

                        decimal authorizedAmount;
                        authorizedAmount = 0;
                        decimal cashBackAmount2;
                        cashBackAmount2 = 0;
                        decimal tipAmount2;
                        tipAmount2 = 0;
                        try
                        {
                            // The terminal reports cents. Each value is divided by 100 and rounded
                            // to 2 places with halves going away from zero, so "1030" gives 10.30.
                            // The chained assignment stores the value both in the response and in
                            // a local used by the surcharge split.
                            authorizedAmount = sr.TranResponse.Amount.Authorize = Math.Round(totalAmount / 100.00M, 2, MidpointRounding.AwayFromZero);
                            cashBackAmount2 = sr.TranResponse.Amount.CashBack = Math.Round(cashBackAmount / 100.00M, 2, MidpointRounding.AwayFromZero);
                            tipAmount2 = sr.TranResponse.Amount.Gratuity = Math.Round(tipAmount / 100.00M, 2, MidpointRounding.AwayFromZero);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }

                        // The terminal returns one approved total, so purchase and surcharge are
                        // rebuilt from it: take away tip and cash back, then divide by 1 plus the
                        // rate over 100. With a rate of 3.0 (coefficient 1.03), an approved 110.00
                        // with a 5.00 tip leaves 105.00. 105.00 / 1.03 rounds to 101.94, and the
                        // surcharge is the remainder, 3.06, so purchase plus surcharge equals the
                        // total exactly.
                        if (App.SurchargeRate > 0)
                        {
                            //calculate the purchase amount
                            decimal surchargeCoeff = App.SurchargeRate / 100 + 1;
                            decimal total = authorizedAmount - tipAmount2 - cashBackAmount2;
                            sr.TranResponse.Amount.Purchase = Math.Round(total / surchargeCoeff, 2, MidpointRounding.AwayFromZero);
                            sr.TranResponse.Amount.Surcharge = total - sr.TranResponse.Amount.Purchase;
                        }
                        else
                        {
                            // Without a surcharge rate, everything left after tip and cash back
                            // counts as purchase; for example, 110.00 approved with a 5.00 tip
                            // gives a purchase of 105.00.
                            sr.TranResponse.Amount.Purchase = authorizedAmount - tipAmount2 - cashBackAmount2;
                            sr.TranResponse.Amount.Surcharge = 0;
                        }

                        // Each group is guarded on its own because the terminal may leave any of
                        // them out; a missing group leaves the matching fields at their defaults.
                        if (response.HostInformation != null)
                        {
                            sr.TranResponse.AuthCode = response.HostInformation.AuthCode;
                            sr.TranResponse.CaptureStatus = response.HostInformation.HostResponseMessage;
                        }
                        if (response.AccountInformation != null)
                        {
                            sr.TranResponse.AcctNo = response.AccountInformation.Account;
                            // Card type and entry mode arrive as numeric codes and are turned into
                            // display names by ParseCardType and ParseEntryMode.
                            sr.TranResponse.CardType = ParseCardType(response.AccountInformation.CardType);
                            sr.TranResponse.EntryMethod = ParseEntryMode(response.AccountInformation.EntryMode);
                            sr.TranResponse.CardHolder = response.AccountInformation.CardHolder;
                        }
                        if (response.PaymentTransInfo != null)
                        {
                            sr.TranResponse.TranCode = response.PaymentTransInfo.EdcType;
                        }
                        if (response.TraceInformation != null)
                        {
                            // RefNum is the terminal's record number. AdjustTip and VoidSale send
                            // it back as OrigRefNum to find this transaction.
                            sr.TranResponse.RecordNo = response.TraceInformation.RefNum;
                            sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                        }
                        if (response.PaymentEmvTag != null)
                        {
                            // AcqRefData carries the EMV application label read from the card, and
                            // AID carries the application identifier.
                            sr.TranResponse.AcqRefData = response.PaymentEmvTag.AppLabel;
                            sr.TranResponse.AID = response.PaymentEmvTag.Aid;
                        }
                        // Date and time come from the device clock when the reply is processed,
                        // not from the terminal's record. Time uses a 12-hour clock with AM/PM.
                        sr.TranResponse.Date = string.Format("{0:MM/dd/yyyy}", DateTime.Today);
                        sr.TranResponse.Time = string.Format("{0:hh:mm:ss tt}", DateTime.Now);
                        sr.TranResponse.MerchantID = req.Transaction.MerchantID;
                        sr.TranResponse.TerminalID = req.Transaction.TerminalID;
                        sr.TranResponse.OperatorID = req.Transaction.OperatorID;

                        //Log response
                        var traceInfo = $"Order#: {sr.TranResponse.InvoiceNo}\nStatus: {sr.CmdResponse.TextResponse}/{sr.CmdResponse.CmdStatus}" +
                            $"\nCard:{sr.TranResponse.AcctNo}/{sr.TranResponse.AuthCode}\nAmount: {sr.TranResponse.Amount.Authorize:c}/{sr.TranResponse.Amount.Purchase:c}/{sr.TranResponse.Amount.Gratuity:c}/{sr.TranResponse.Amount.CashBack:c}";
                        // The summary formats amounts in the current culture's currency format, in
                        // the order authorized, purchase, gratuity, cash back.
                        PostLocalLog(traceInfo);
                    }
                }
                return sr;

            });
        }

        /// <summary>
        /// Sends ADJUST_BY_RECORD_NO against an earlier sale. The request amount is only the new
        /// gratuity in truncated cents (12.50 becomes "1250"), and RecordNo from the sale reply
        /// identifies the original transaction. There is no try/catch and no execution-result check
        /// here, so success is judged from the response code alone.
        /// </summary>
        public Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isASeries)
        {
            return Task.Run(() =>
            {
                // Returned as is, with CmdResponse unset, when there is no terminal.
                AdjustByRecordNoResponse sr = new AdjustByRecordNoResponse();
                if (paxTerminal != null)
                {
                    DoCreditRsp response = new DoCreditRsp();
                    DoCreditReq doCreditReq = new DoCreditReq()
                    {
                        AmountInformation =
                        {
                            TransactionAmount = ((int)(req.Transaction.Amount.Gratuity * 100)).ToString(),
                        },
                        TraceInformation =
                        {
                            OrigRefNum = req.Transaction.RecordNo,
                            EcrRefNum = req.Transaction.InvoiceNo
                        },
                        TransactionType = TransType.ADJUST_BY_RECORD_NO,
                    };
                    var resp = paxTerminal.Transaction.DoCredit(doCreditReq, out response);

                    sr.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = response.ResponseCode,
                        TextResponse = response.ResponseMessage,
                        UserTrace = req.Transaction.UserTrace
                    };
                    // On approval every amount is read with decimal.Parse, so an empty or
                    // non-numeric field throws FormatException and faults the returned task.
                    // HostInformation, AccountInformation and TraceInformation are read without
                    // null checks, so an approved reply must contain them.
                    if (response.ResponseCode == "000000")
                    {
                        sr.TranResponse.AuthCode = response.HostInformation.AuthCode;
                        sr.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(response.AmountInformation.ApproveAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);
                        sr.TranResponse.AcctNo = response.AccountInformation.Account;
                        sr.TranResponse.CaptureStatus = response.HostInformation.HostResponseMessage;
                        // CardType is first stored as the raw code and then replaced with the
                        // mapped name a few statements below.
                        sr.TranResponse.CardType = response.AccountInformation.CardType;
                        sr.TranResponse.Date = string.Format("{0:MM/dd/yyyy}", DateTime.Today);
                        sr.TranResponse.Time = string.Format("{0:hh:mm:ss tt}", DateTime.Now);
                        sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                        sr.TranResponse.MerchantID = req.Transaction.MerchantID;
                        sr.TranResponse.TerminalID = req.Transaction.TerminalID;
                        sr.TranResponse.OperatorID = req.Transaction.OperatorID;
                        sr.TranResponse.RecordNo = response.TraceInformation.RefNum;
                        sr.TranResponse.Amount.CashBack = Math.Round(decimal.Parse(response.AmountInformation.CashBackAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);
                        sr.TranResponse.Amount.Gratuity = Math.Round(decimal.Parse(response.AmountInformation.TipAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);

                        sr.TranResponse.CardHolder = response.AccountInformation.CardHolder;
                        sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                        sr.TranResponse.CardType = ParseCardType(response.AccountInformation.CardType);
                        sr.TranResponse.EntryMethod = ParseEntryMode(response.AccountInformation.EntryMode);

                        // The whole response is serialized to JSON for the local log only; unlike
                        // BatchClose, nothing is posted to the server.
                        var traceInfo = adjustTipResponseSerializer.JsonSerializer(sr);
                        PostLocalLog(traceInfo);
                    }
                }




                return sr;
            });
        }

        /// <summary>
        /// Closes the terminal's current batch. Unlike the other terminal calls it is not wrapped
        /// in Task.Run: BatchClose runs on the caller's thread, and only the log post afterwards is
        /// awaited. The result is logged whether or not the close succeeded.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool G3)
        {
            // With no terminal the empty result is returned and nothing is logged.
            BatchCloseResponse result = new BatchCloseResponse();
            if (paxTerminal != null)
            {
                BatchCloseRsp response = new BatchCloseRsp();
                BatchCloseReq batchReq = new BatchCloseReq();
                var resp = paxTerminal.Batch.BatchClose(batchReq, out response);
                // TextResponse comes from HostInformation.HostDetailedMessage, so this statement
                // needs HostInformation even when the close is declined.
                result.CmdResponse = new CmdResponse()
                {
                    CmdStatus = response.ResponseCode,
                    TextResponse = response.HostInformation.HostDetailedMessage,
                };

                if (response.ResponseCode == "000000")
                {

                    // TotalCount and TotalAmount are '='-separated lists, and only the first entry
                    // is used. For "12=3" the item count is 12, and a TotalAmount of "54320" gives
                    // a net total of 543.20.
                    result.BatchClose.BatchNo = response.HostInformation.BatchNumber;
                    result.BatchClose.BatchItemCount = (int)ParseReportAmount(response.TotalCount)[0];
                    result.BatchClose.NetBatchTotal = ParseReportAmount(response.TotalAmount)[0] / 100.00M;

                }
                // PostLogAsync writes locally first and posts to the server only when cloud
                // storage is on; a local SQLite failure surfaces from this await.
                await PostLogAsync(batchCloseResponseSerializer.JsonSerializer(result));
            }


            return result;
        }

        /// <summary>
        /// Reads the terminal's local totals for all EDC types without closing anything. Counts and
        /// amounts come back as strings in cents and are parsed with int.Parse and decimal.Parse,
        /// so an empty field throws and faults the task.
        /// </summary>
        public Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                BatchSummaryResponse result = new BatchSummaryResponse();
                if (paxTerminal != null)
                {

                    LocalTotalReportRsp response = new LocalTotalReportRsp();
                    LocalTotalReportReq totalReq = new LocalTotalReportReq();
                    totalReq.EdcType = EdcType.ALL;
                    var resp = paxTerminal.Report.LocalTotalReport(totalReq, out response);
                    result.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = response.ResponseCode,
                        TextResponse = response.ResponseMessage,
                    };

                    // Totals are copied only on approval; otherwise BatchSummary keeps its default
                    // values and only CmdResponse carries the outcome.
                    if (response.ResponseCode == "000000")
                    {

                        result.BatchSummary.CreditPurchaseCount = int.Parse(response.Totals.CreditTotals.SaleCount);
                        result.BatchSummary.CreditPurchaseAmount = decimal.Parse(response.Totals.CreditTotals.SaleAmount) / 100.00M;
                        result.BatchSummary.CreditReturnCount = int.Parse(response.Totals.CreditTotals.ReturnCount);
                        result.BatchSummary.CreditReturnAmount = decimal.Parse(response.Totals.CreditTotals.ReturnAmount) / 100.00M;
                        result.BatchSummary.DebitPurchaseCount = int.Parse(response.Totals.DebitTotals.SaleCount);
                        result.BatchSummary.DebitPurchaseAmount = decimal.Parse(response.Totals.DebitTotals.SaleAmount) / 100.00M;
                        result.BatchSummary.DebitReturnCount = int.Parse(response.Totals.DebitTotals.ReturnCount);
                        result.BatchSummary.DebitReturnAmount = decimal.Parse(response.Totals.DebitTotals.ReturnAmount) / 100.00M;

                        // The net total and the item count both subtract returns from sales. For
                        // example, 10 credit sales for 500.00, 2 debit sales for 40.00 and 1
                        // credit return of 20.00 give a net of 520.00 and a count of 11.
                        result.BatchSummary.NetBatchTotal = result.BatchSummary.CreditPurchaseAmount + result.BatchSummary.DebitPurchaseAmount - result.BatchSummary.CreditReturnAmount - result.BatchSummary.DebitReturnAmount;
                        result.BatchSummary.BatchItemCount = result.BatchSummary.CreditPurchaseCount + result.BatchSummary.DebitPurchaseCount - result.BatchSummary.CreditReturnCount - result.BatchSummary.DebitReturnCount;
                    }

                }

                return result;

            });
        }

        /// <summary>
        /// Shows a two-button OK/CANCEL dialog with the given title on the terminal. Button "1"
        /// maps to OK, and any other answer, including an empty one, maps to Cancel.
        /// </summary>
        public Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                CustomUIResponse result = new CustomUIResponse();
                if (paxTerminal != null)
                {
                    POSLink2.Form.ShowDialogReq showDialogReq = new POSLink2.Form.ShowDialogReq();
                    POSLink2.Form.ShowDialogRsp showDialogRsp = new POSLink2.Form.ShowDialogRsp();
                    showDialogReq.Title = title;
                    showDialogReq.ButtonName1 = "OK";
                    showDialogReq.ButtonName2 = "CANCEL";
                    paxTerminal.Form.ShowDialog(showDialogReq, out showDialogRsp);
                    if (showDialogRsp.ButtonNumber == "1")
                    {
                        result.packetData.button = "OK";
                    }
                    else
                        result.packetData.button = "Cancel";

                    // The status carries the terminal's response code next to the button choice,
                    // and the text holds the terminal's message under the type "Button".
                    result.packetData.status = showDialogRsp.ResponseCode;
                    result.packetData.text = new TextResponse()
                    {
                        output = showDialogRsp.ResponseMessage,
                        type = "Button"
                    };
                }


                return result;
            });
        }

        /// <summary>
        /// Looks up one record in the terminal's local detail report and copies it into string
        /// fields. With a RefNum it fetches that record. Without one, it first asks for the report
        /// to learn TotalRecord and then fetches the record with that number.
        /// </summary>
        public Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
            return Task.Run(() =>
            {
                DisplayTransResponse result = new DisplayTransResponse();
                if (paxTerminal != null)
                {
                    POSLink2.Report.LocalDetailReportRsp response = new POSLink2.Report.LocalDetailReportRsp();
                    POSLink2.Report.LocalDetailReportReq detailReq = new POSLink2.Report.LocalDetailReportReq();
                    detailReq.EdcType = EdcType.ALL;
                    detailReq.TransactionType = TransType.MENU;


                    ExecutionResult exResult = new ExecutionResult();

                    // An empty or null RefNum takes the two-call path below.
                    if (!string.IsNullOrEmpty(req.RefNum))
                    {
                        detailReq.OrigRefNum = req.RefNum;
                        exResult = paxTerminal.Report.LocalDetailReport(detailReq, out response);
                    }
                    else
                    {
                        // The first call's execution result is not kept; only its TotalRecord is
                        // used. If that value is empty, the second call goes out with an empty
                        // OrigRefNum.
                        paxTerminal.Report.LocalDetailReport(detailReq, out response);
                        string eRefNum = response.TotalRecord; //get end ref number
                        detailReq.OrigRefNum = eRefNum; //point ref number to the end
                        exResult = paxTerminal.Report.LocalDetailReport(detailReq, out response);
                    }

                    // Fields are copied only when both the library call and the terminal report
                    // success; otherwise every field of the result stays at its default.
                    if (exResult.GetErrorCode() == Code.SUCCESS && response.ResponseCode == "000000")
                    {
                        if (response.AccountInformation != null)
                        {
                            result.BogusAccountNum = response.AccountInformation.Account;
                            result.CardHolder = response.AccountInformation.CardHolder;
                            result.CardType = ParseCardType(response.AccountInformation.CardType);
                            result.EntryMethod = ParseEntryMode(response.AccountInformation.EntryMode);
                        }
                        if (response.HostInformation != null)
                        {
                            result.AuthCode = response.HostInformation.AuthCode;
                            result.HostCode = response.HostInformation.HostResponseCode;
                            result.HostResponse = response.HostInformation.HostResponseMessage;
                            result.Message = response.HostInformation.HostResponseMessage;

                        }
                        if (response.TraceInformation != null)
                        {
                            result.RefNum = response.TraceInformation.RefNum;
                            result.ECRRefNum = response.TraceInformation.EcrRefNum;
                            result.Timestamp = response.TraceInformation.TimeStamp;
                        }
                        // Amounts are copied as the terminal's strings, without the division by
                        // 100 done in EMVSale, so they stay in the terminal's units. MerchantFee
                        // is taken as the surcharge.
                        if (response.AmountInformation != null)
                        {
                            result.ApprovedAmount = response.AmountInformation.ApproveAmount;
                            result.TipAmount = response.AmountInformation.TipAmount;
                            result.CashBackAmount = response.AmountInformation.CashBackAmount;
                            result.SurchargeAmount = response.AmountInformation.MerchantFee;
                        }
                        result.EDCType = response.EdcType.ToString();
                        // TryParse turns missing amounts into 0. The purchase and surcharge then
                        // follow the same split as EMVSale, but on the values as reported. With a
                        // rate of 3.0 and ApprovedAmount "10300" with no tip or cash back,
                        // purchase is 10000 and surcharge 300.
                        decimal aMount;
                        decimal.TryParse(result.ApprovedAmount, out aMount);
                        decimal cashBackAmount;
                        decimal.TryParse(result.CashBackAmount, out cashBackAmount);
                        decimal tipAmount;
                        decimal.TryParse(result.TipAmount, out tipAmount);
                        if (App.SurchargeRate > 0)
                        {
                            //calculate the purchase amount
                            decimal surchargeCoeff = App.SurchargeRate / 100 + 1;
                            decimal total = (aMount - tipAmount - cashBackAmount);
                            decimal purchase = Math.Round(total / surchargeCoeff, 2, MidpointRounding.AwayFromZero);
                            result.PurchaseAmount = purchase.ToString();
                            result.SurchargeAmount = (total - purchase).ToString();
                        }
                        else
                        {
                            // Without a rate, SurchargeAmount keeps the MerchantFee string copied
                            // above, and purchase is the approved amount less tip and cash back.
                            result.PurchaseAmount = (aMount - tipAmount - cashBackAmount).ToString();
                        }
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Asks the customer for a tip on the terminal. When App.Tip1 is positive, the dialog adds
        /// two percentage buttons labelled with App.Tip1 and App.Tip2 times 100, so a setting of
        /// 0.15 reads as 15 percent. The answer comes back in packetData.text.output: "0" for no
        /// tip or an unknown button; the literal "button3" or "button4" for the preset buttons,
        /// which the caller must turn into an amount; or a dollar value for a custom tip.
        /// </summary>
        public Task<CustomUIResponse> DisplayUserInput(string title, string message, bool isGSeries)
        {
            return Task.Run(() =>
            {
                CustomUIResponse result = new CustomUIResponse();
                if (paxTerminal != null)
                {
                    POSLink2.Form.ShowDialogRsp showDialogRsp = new POSLink2.Form.ShowDialogRsp();
                    POSLink2.ExecutionResult exeResult = new ExecutionResult();

                    if (App.Tip1 > 0)
                    {
                        exeResult = paxTerminal.Form.ShowDialog(new ShowDialogReq()
                        {
                            Title = title + ". " + message,
                            ButtonName1 = "CUSTOM TIP",
                            ButtonName2 = "NO TIP",
                            ButtonName3 = $"TIP {App.Tip1 * 100}%",
                            ButtonName4 = $"TIP {App.Tip2 * 100}%",

                        }, out showDialogRsp);
                    }
                    else
                    {
                        exeResult = paxTerminal.Form.ShowDialog(new ShowDialogReq()
                        {
                            Title = title + ". " + message,
                            ButtonName1 = "CUSTOM TIP",
                            ButtonName2 = "NO TIP"
                        }, out showDialogRsp);
                    }

                    // If the dialog call itself fails, the switch is skipped and the result keeps
                    // its defaults.
                    if (exeResult.GetErrorCode() == POSLink2.ExecutionResult.Code.SUCCESS)
                    {
                        switch (showDialogRsp.ButtonNumber)
                        {
                            case "2":
                                result.packetData.text.output = 0.ToString();
                                break;
                            case "3":
                                result.packetData.text.output = "button3";
                                break;
                            case "4":
                                result.packetData.text.output = "button4";
                                break;
                            case "1":
                                // The custom tip entry accepts 1 to 7 characters with a default of
                                // "0". The number entered is read as cents, so typing 1250 gives
                                // "12.5" in output. Non-numeric or empty text parses as 0.
                                POSLink2.Form.InputTextReq inputTextReq = new POSLink2.Form.InputTextReq();
                                POSLink2.Form.InputTextRsp inputTextRsp = new POSLink2.Form.InputTextRsp();
                                inputTextReq.InputType = "4";
                                inputTextReq.MinLength = "1";
                                inputTextReq.MaxLength = "7";
                                inputTextReq.DefaultValue = "0";
                                inputTextReq.Timeout = "600";
                                paxTerminal.Form.InputText(inputTextReq, out inputTextRsp);
                                decimal aMount;
                                decimal.TryParse(inputTextRsp.Text, out aMount);
                                result.packetData.text.output = (aMount / 100).ToString();
                                // Only the custom-tip path sets status; the preset-button branches
                                // leave it at its default.
                                result.packetData.status = inputTextRsp.ResponseCode;
                                break;
                            default
                      : result.packetData.text.output = 0.ToString();
                                break;

                        }
                    }
                   
                }
                return result;
            });
        }

        /// <summary>
        /// Shows a text box with a signature pad, stating the amount in the current culture's
        /// currency format (25.5 shows as $25.50 under en-US). Returns the terminal's signature
        /// data when the response code is "000000", and an empty string on any other code or with
        /// no terminal.
        /// </summary>
        public Task<string> DoSignature(string HRefNum, decimal amount)
        {
            return Task.Run(() =>
            {
                string result = string.Empty;
                if (paxTerminal != null)
                {
                    POSLink2.Form.ShowTextBoxRsp showTextBoxRsp = new POSLink2.Form.ShowTextBoxRsp();
                    POSLink2.Form.ShowTextBoxReq showTextBoxReq = new POSLink2.Form.ShowTextBoxReq();
                    showTextBoxReq.Title = "PLEASE SIGN YOUR NAME";
                    showTextBoxReq.Text = string.Format("I agree to pay the total amount {0:c} according to the card issuer agreement", amount);
                    showTextBoxReq.SignatureBox = "1";
                    paxTerminal.Form.ShowTextBox(showTextBoxReq, out showTextBoxRsp);
                    if (showTextBoxRsp.ResponseCode == "000000")
                    {
                        result = showTextBoxRsp.SignatureData;
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Returns a new, empty response without contacting the terminal.
        /// </summary>
        public Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                EMVSaleResponse sr = new EMVSaleResponse();
                return sr;
            });
        }

        /// <summary>
        /// Like EMVPostAuth, this never calls the terminal and returns an empty response.
        /// </summary>
        public Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                EMVSaleResponse sr = new EMVSaleResponse();
                return sr;
            });
        }

        /// <summary>
        /// Calls the terminal's Init on the connection built in the constructor. The string result
        /// has three meanings: the serial number on success, the exception message on failure, and
        /// an empty string with no terminal. Callers cannot tell a serial number from an error
        /// message by type alone.
        /// </summary>
        public Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    InitRsp response = new InitRsp();
                    try
                    {
                        paxTerminal.Manage.Init(out response);
                        return response.Sn;
                    }
                    catch (Exception ex)
                    {
                        return ex.Message;
                    }
                }
                return string.Empty;
            });
        }

        /// <summary>
        /// Throws as soon as it is called, before any Task exists, because the method is not async.
        /// Callers get the exception at the call site rather than from an awaited task.
        /// </summary>
        public Task OpenCashDrawer()
        {
            throw new NotSupportedException("Opening a cash drawer is not supported by this terminal.");
        }

        /// <summary>
        /// Builds a customer copy from the sale request and response and prints one copy. The
        /// printer response is discarded, so print failures are not reported back.
        /// </summary>
        public Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    string printString = CreateCustomerReceipt(req, resp);
                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        /// <summary>
        /// Prints the customer ticket for a sale order, built by
        /// CreateCustomerReceipt(SaleOrderDto), in a single copy.
        /// </summary>
        public Task PrintCustomerReceipt(SaleOrderDto saleOrder)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    string printString = CreateCustomerReceipt(saleOrder);
                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        /// <summary>
        /// Builds both copies before printing, then reuses one PrinterReq and swaps only PrintData.
        /// The merchant copy therefore prints before the customer copy.
        /// </summary>
        public Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
        {
            return Task.Run(() =>
            {

                if (paxTerminal != null)
                {
                    //create 2 copies
                    string printStringMerchant = CreateDirectPaymentReceipt(response, signed, true);
                    string printStringCustomer = CreateDirectPaymentReceipt(response, signed, false);
                    PrinterRsp printerRsp = new PrinterRsp();
                    POSLink2.Device.PrinterReq req = new PrinterReq();
                    req.PrintCopy = "1";
                    req.PrintData = printStringMerchant;
                    paxTerminal.Device.Printer.Print(req, out printerRsp);
                    req.PrintData = printStringCustomer;
                    paxTerminal.Device.Printer.Print(req, out printerRsp);
                }
            });

        }

        /// <summary>
        /// Prints a single merchant copy. When CreatePaymentReceipt returns an empty string because
        /// the request or response is null, that empty text is still sent to the printer.
        /// </summary>
        public Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            return Task.Run(() =>
            {

                if (paxTerminal != null)
                {
                    //create  1 copies
                    string printStringMerchant = CreatePaymentReceipt(request, response, signed, saleOrder);
                    PrinterRsp printerRsp = new PrinterRsp();
                    POSLink2.Device.PrinterReq req = new PrinterReq();
                    req.PrintCopy = "1";
                    req.PrintData = printStringMerchant;
                    paxTerminal.Device.Printer.Print(req, out printerRsp);

                }
            });
        }

        /// <summary>
        /// Prints a report built by CreatePaymentReport over the payments the caller supplies. No
        /// filtering by method or date happens here; those arguments only label the header.
        /// </summary>
        public Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    string printString = CreatePaymentReport(PaymentMethod, Payments, StartDate, EndDate);
                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        /// <summary>
        /// Prints a short sign-in slip: business name, the provider name in upper case when
        /// present, the sign-in date and 12-hour time, and a printed-at stamp. The text is built
        /// inline with the backslash markers that the terminal printer reads as layout.
        /// </summary>
        public Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    string printString = string.Empty;
                    printString += "\\C" + App.BusinessName + "\n";

                    if (!string.IsNullOrEmpty(provider.Name))
                        printString += "\\CProvider: " + provider.Name.ToUpper() + "\n";

                    printString += $"\\LSign-in Date:\\R{signInTime:MM/dd/yyyy}\n";
                    printString += $"\\LSign-in Time:\\R{signInTime:hh:mm:ss tt}\n\n";
                    printString += $"\\CPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}" + "\n\n\n\n";

                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        public Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    // The report is built by string concatenation in a fixed order: header, clock
                    // records, sales, summary, printed-at stamp.
                    string printString = string.Empty;
                    printString += "\\C" + App.BusinessName + "\n";
                    printString += "\\CPROVIDER REPORT\n";

                    if (!string.IsNullOrEmpty(ProviderName))
                        printString += "\\CProvider:" + ProviderName.ToUpper() + "\n";

                    printString += $"\\CFrom: {StartDate:MM/dd/yyyy}" + "\n";
                    printString += $"\\CTo: {EndDate:MM/dd/yyyy}" + "\n";

                    printString += "\\LCLOCK-IN/OUT" + "\n";

                    // The empty-data notice depends only on the list being empty; if every record
                    // is skipped below, nothing prints under the heading.
                    if (!ProviderReport.WorkRecords.Any())
                    {
                        printString += "\\CNo clock-in/out data" + "\n";
                    }
                    foreach (var workRecord in ProviderReport.WorkRecords)
                    {
                        // Records whose EndTime is not later than 1 Jan 1900, such as a default
                        // DateTime, are left out, so only records with a real end time print.
                        if (workRecord.EndTime > new DateTime(1900, 1, 1))
                        {

                            printString += "\\LIn\\R" + workRecord.StartTime.ToString("MM/dd/yyyy hh:mm tt") + "\n";
                            printString += "\\LOut\\R" + workRecord.EndTime.ToString("MM/dd/yyyy hh:mm tt") + "\n";
                            printString += $"\\LWorking hours\\R{workRecord.WorkingTimeInHours}" + "\n";
                        }
                    }
                    // When printFullReport is true, each sold item is listed by order number.
                    // Otherwise sales are listed per day from DaySaleReports.
                    if (printFullReport)
                    {
                        printString += "\\LSALES DETAILS" + "\n";
                        if (!ProviderReport.OrderItems.Any())
                        {
                            printString += "\\CNo sale data" + "\n";
                        }
                        foreach (var soldItem in ProviderReport.OrderItems)
                        {
                            printString += $"\\L#{soldItem.OrderNumber}\\R{soldItem.SubtotalBeforeTax:c}" + "\n";
                            // App.ReportVeryDetailed adds each item's name and notes under its
                            // order line, and only in the full listing.
                            if (App.ReportVeryDetailed)
                            {
                                printString += "\\L" + soldItem.NameNotes + "\n";
                            }
                            if (soldItem.Tip > 0)
                            {
                                printString += $"\\LTips\\R{soldItem.Tip:c}" + "\n";
                            }
                        }
                    }
                    //summary
                    else
                    {
                        printString += "\\LSALES BY DAY" + "\n";
                        if (!ProviderReport.DaySaleReports.Any())
                        {
                            printString += "\\CNo sale data" + "\n";
                        }
                        foreach (var day in ProviderReport.DaySaleReports)
                        {
                            printString += $"\\L{day.Date:MM/dd/yyyy}\\R{day.Subtotal:c}" + "\n";
                            if (day.Tip > 0)
                            {
                                printString += $"\\LTips:{day.Tip:c}" + "\n";
                            }
                        }
                    }
                    printString += "\n";
                    printString += "\\LSUMMARY" + "\n";
                    // App.NonCommission hides sales, cost deduction, net sales and commission,
                    // leaving tips, payable, split, hours and cash collected.
                    if (!App.NonCommission)
                    {
                        printString += $"\\LSales:\\R{ProviderReport.Sales:c}" + "\n";
                        if (ProviderReport.StandardCost != 0)
                        {
                            printString += $"\\LCost deduction:\\R{ProviderReport.StandardCost:c}" + "\n";
                        }
                        // Net sales are computed here as Sales minus StandardCost; for example,
                        // 1000.00 sales with 150.00 cost prints 850.00.
                        printString += $"\\LNet sales:\\R{ProviderReport.Sales - ProviderReport.StandardCost:c}" + "\n";
                        printString += $"\\LCommission:\\R{ProviderReport.Commission:c}" + "\n";
                    }
                    printString += $"\\LGratuity/Tips:\\R{ProviderReport.Tips:c}" + "\n";
                    printString += $"\\LPayable:\\R{ProviderReport.Payable:c}" + "\n";
                    // The split payment shows the commission multiplied by TaxableCashPaymentRate,
                    // then the rest of Payable. With a rate of 0.5, commission of 200.00 and
                    // payable of 260.00, it prints $100.00 / $160.00.
                    var cashPayment = ProviderReport.TaxableCashPaymentRate * ProviderReport.Commission;
                    printString += $"\\LSplit payment:\\R{cashPayment:c} / {ProviderReport.Payable - cashPayment:c}" + "\n";
                    printString += $"\\LWorking hours:\\R{ProviderReport.TotalWorkHours:N2} hrs" + "\n";
                    printString += $"\\LCash collected:\\R{ProviderReport.CashCollected:c}" + "\n\n";
                    printString += $"\\CPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}" + "\n\n\n\n";

                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        /// <summary>
        /// Prints one merchant copy that covers a whole sale order and all its payments, built by
        /// CreateStandAlonePaymentReceipt.
        /// </summary>
        public Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            return Task.Run(() =>
            {

                if (paxTerminal != null)
                {
                    //create  1 copies
                    string printString = CreateStandAlonePaymentReceipt(saleOrder);
                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);

                }
            });
        }

        /// <summary>
        /// Prints one slip per provider. Items are sorted by ProviderId (OrderBy is stable, so
        /// items keep their order within a provider) and gathered into runs; each time the id
        /// changes, the previous run is printed. For ids 3, 3, 8 this prints two slips: the items
        /// of 3, then item 8. Each print is awaited before the next, so slips come out in provider
        /// order.
        /// </summary>
        public async Task PrintTechReceipt(SaleOrderDto saleOrderDto)
        {
            //sort list by provider id
            var itemsSorted = saleOrderDto.SaleOrderItems.OrderBy(x => x.ProviderId).ToList();
            var itemsToPrinter = new List<SaleOrderItemDto>();
            // Starting at 0 means items with provider id 0 simply join the first run, and a first
            // item with another id opens a run without printing anything.
            long prevTech = 0;
            foreach (var item in itemsSorted)
            {
                if (item.ProviderId == prevTech)
                {
                    itemsToPrinter.Add(item);
                }
                else //providerId has changed
                {
                    //send to printer
                    if (itemsToPrinter.Count > 0)
                    {
                        string content = CreateTechReceipt(saleOrderDto, itemsToPrinter);
                        await SendToPrinter(content);
                    }

                    //clear the list and add the first item to that list
                    itemsToPrinter.Clear();
                    prevTech = item.ProviderId;
                    itemsToPrinter.Add(item);
                }
            }
            // The last run never meets a change of id inside the loop, so it is printed here; an
            // order with no items prints nothing.
            if (itemsToPrinter.Count > 0)
            {
                string content = CreateTechReceipt(saleOrderDto, itemsToPrinter);
                await SendToPrinter(content);
            }

        }

        /// <summary>
        /// Single-copy print helper used by PrintTechReceipt. With no terminal it does nothing, and
        /// the printer response is discarded.
        /// </summary>
        private Task SendToPrinter(string content)
        {

            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = content;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        /// <summary>
        /// Joins the request's print lines with newline endings and prints one copy. Line content
        /// is sent as is, so any layout markers must already be in it.
        /// </summary>
        public Task PrintText(PrintTextRequest req)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    string printString = ConvertToPrintData(req.PrintData);
                    PrinterRsp response = new PrinterRsp();
                    POSLink2.Device.PrinterReq printReq = new PrinterReq();
                    printReq.PrintCopy = "1";
                    printReq.PrintData = printString;
                    paxTerminal.Device.Printer.Print(printReq, out response);
                }
            });
        }

        /// <summary>
        /// Sends the terminal's Reset management command on the constructor's connection and
        /// discards the response.
        /// </summary>
        public Task Reset(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    ResetRsp response = new ResetRsp();
                    paxTerminal.Manage.Reset(out response);
                }
            });
        }

        /// <summary>
        /// Sends a REFUND for the purchase amount only, in truncated cents (19.99 becomes "1999");
        /// tip, surcharge and cash back are not added. Success is judged from the response code
        /// alone and copies the same fields as VoidSale. Amounts are read with decimal.Parse, so an
        /// empty field faults the task.
        /// </summary>
        public Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {


                EMVReturnResponse sr = new EMVReturnResponse();
                if (paxTerminal != null)
                {
                    DoCreditRsp response = new DoCreditRsp();
                    DoCreditReq doCreditReq = new DoCreditReq()
                    {
                        AmountInformation =
                        {
                            TransactionAmount = ((int)(req.Transaction.Amount.Purchase * 100)).ToString(),
                        },
                        TraceInformation =
                        {
                            EcrRefNum = req.Transaction.InvoiceNo
                        },
                        TransactionType = TransType.REFUND,
                        TransactionBehavior = new TransactionBehavior()
                        {
                            ReceiptPrintFlag = "3" // not prompt for printing
                        }
                    };
                    paxTerminal.Transaction.DoCredit(doCreditReq, out response);
                    sr.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = response.ResponseCode,
                        TextResponse = response.ResponseMessage,
                        UserTrace = req.Transaction.UserTrace
                    };
                    // Any code other than "000000" leaves TranResponse at its defaults and reports
                    // the outcome only through CmdResponse.
                    if (response.ResponseCode == "000000")
                    {
                        sr.TranResponse.AuthCode = response.HostInformation.AuthCode;
                        sr.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(response.AmountInformation.ApproveAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);
                        sr.TranResponse.AcctNo = response.AccountInformation.Account;
                        sr.TranResponse.CaptureStatus = response.HostInformation.HostResponseMessage;
                        sr.TranResponse.CardType = ParseCardType(response.AccountInformation.CardType);
                        sr.TranResponse.EntryMethod = ParseEntryMode(response.AccountInformation.EntryMode);
                        sr.TranResponse.Date = string.Format("{0:MM/dd/yyyy}", DateTime.Today);
                        sr.TranResponse.Time = string.Format("{0:hh:mm:ss tt}", DateTime.Now);
                        sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                        sr.TranResponse.MerchantID = req.Transaction.MerchantID;

                        sr.TranResponse.TerminalID = req.Transaction.TerminalID;
                        sr.TranResponse.OperatorID = req.Transaction.OperatorID;
                        sr.TranResponse.RecordNo = response.TraceInformation.RefNum;
                        sr.TranResponse.Amount.CashBack = Math.Round(decimal.Parse(response.AmountInformation.CashBackAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);
                        sr.TranResponse.Amount.Gratuity = Math.Round(decimal.Parse(response.AmountInformation.TipAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);

                        sr.TranResponse.CardHolder = response.AccountInformation.CardHolder;
                        sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                    }
                }
                return sr;
            });
        }

        public Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
        {
            return Task.Run(() =>
            {

            });
        }

        /// <summary>
        /// Sends a MENU-type credit request with ECR reference "0" and ignores the response, so any
        /// outcome is visible only on the terminal.
        /// </summary>
        public Task TerimnalFunctionSale()
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    DoCreditRsp response = new DoCreditRsp();
                    DoCreditReq doCreditReq = new DoCreditReq()
                    {
                        TransactionType = TransType.MENU,
                        TraceInformation =
                        {
                            EcrRefNum = "0"
                        },
                        TransactionBehavior = new TransactionBehavior()
                        {
                            ReceiptPrintFlag = "3" // not prompt for printing
                        }
                    };
                    paxTerminal.Transaction.DoCredit(doCreditReq, out response);

                }
            });
        }

        /// <summary>
        /// Sends the same MENU request as TerimnalFunctionSale and likewise discards the terminal's
        /// response.
        /// </summary>
        public Task TerminalFunctions(bool isGSeries)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    DoCreditRsp response = new DoCreditRsp();
                    DoCreditReq doCreditReq = new DoCreditReq()
                    {
                        TransactionType = TransType.MENU,
                        TraceInformation =
                        {
                            EcrRefNum = "0"
                        },
                        TransactionBehavior = new TransactionBehavior()
                        {
                            ReceiptPrintFlag = "3" // not prompt for printing
                        }
                    };
                    paxTerminal.Transaction.DoCredit(doCreditReq, out response);

                }
            });
        }

        /// <summary>
        /// Sends a VOID identified by the record number as the original reference, with the invoice
        /// number as the ECR reference. It depends on EMVSale having used the same invoice number.
        /// </summary>
        public Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                VoidSaleByRecordNoResponse sr = new VoidSaleByRecordNoResponse();
                if (paxTerminal != null)
                {
                    DoCreditRsp response = new DoCreditRsp();
                    DoCreditReq doCreditReq = new DoCreditReq()
                    {
                        TransactionType = TransType.VOID,
                        TraceInformation =
                        {
                            OrigRefNum = req.Transaction.RecordNo,
                            EcrRefNum = req.Transaction.InvoiceNo
                        },
                        TransactionBehavior = new TransactionBehavior()
                        {
                            ReceiptPrintFlag = "3" // not prompt for printing
                        }
                    };
                    // The execution result of DoCredit is not checked; a library failure shows up
                    // only through whatever the response object holds.
                    paxTerminal.Transaction.DoCredit(doCreditReq, out response);
                    sr.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = response.ResponseCode,
                        TextResponse = response.ResponseMessage,
                        UserTrace = req.Transaction.UserTrace
                    };
                    // As in Return, approval is read from the response code alone, and the amount
                    // fields use decimal.Parse, so an empty one throws inside the task.
                    if (response.ResponseCode == "000000")
                    {
                        sr.TranResponse.AuthCode = response.HostInformation.AuthCode;
                        sr.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(response.AmountInformation.ApproveAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);
                        sr.TranResponse.AcctNo = response.AccountInformation.Account;
                        sr.TranResponse.CaptureStatus = response.HostInformation.HostResponseMessage;
                        sr.TranResponse.CardType = ParseCardType(response.AccountInformation.CardType);
                        sr.TranResponse.EntryMethod = ParseEntryMode(response.AccountInformation.EntryMode);
                        sr.TranResponse.Date = string.Format("{0:MM/dd/yyyy}", DateTime.Today);
                        sr.TranResponse.Time = string.Format("{0:hh:mm:ss tt}", DateTime.Now);
                        sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                        sr.TranResponse.MerchantID = req.Transaction.MerchantID;

                        sr.TranResponse.TerminalID = req.Transaction.TerminalID;
                        sr.TranResponse.OperatorID = req.Transaction.OperatorID;
                        sr.TranResponse.RecordNo = response.TraceInformation.RefNum;
                        sr.TranResponse.Amount.CashBack = Math.Round(decimal.Parse(response.AmountInformation.CashBackAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);
                        sr.TranResponse.Amount.Gratuity = Math.Round(decimal.Parse(response.AmountInformation.TipAmount) / 100.00M, 2, MidpointRounding.AwayFromZero);

                        sr.TranResponse.CardHolder = response.AccountInformation.CardHolder;
                        sr.TranResponse.InvoiceNo = response.TraceInformation.EcrRefNum;
                    }
                }
                return sr;
            });
        }

        /// <summary>
        /// Splits a '='-separated string and parses each piece as an int, storing it as a decimal.
        /// Pieces that are empty, non-numeric, contain a decimal point or exceed the int range
        /// become 0. So "12=abc=3" gives [12, 0, 3], "10.5" gives [0], and an empty input gives a
        /// single 0. A null input throws before the loop.
        /// </summary>
        decimal[] ParseReportAmount(string inputString)
        {
            string[] importsplit = inputString.Split('=').ToArray();
            decimal[] ParsedAmounts = new decimal[importsplit.Length];

            for (int i = 0; i < importsplit.Length; i++)
            {
                try
                {
                    // The catch turns each bad piece into 0 without stopping the loop, so one bad
                    // piece never hides the others.
                    ParsedAmounts[i] = int.Parse(importsplit[i]);
                }
                catch
                {
                    ParsedAmounts[i] = 0;
                }
            }
            return ParsedAmounts;

        }

        /// <summary>
        /// Maps the terminal's entry-mode digit to a label. Unknown and null codes fall back to
        /// "Manual", the same as code "0".
        /// </summary>
        private string ParseEntryMode(string numericString)
        {
            switch (numericString)
            {
                case "0": return "Manual";
                case "1": return "Swipe";
                case "2": return "Contactless";
                case "3": return "Scanner";
                case "4": return "Chip";
                case "5": return "Chip Fall Back Swipe";
                default: return "Manual";
            }
        }

        /// <summary>
        /// Maps the two-digit card type code to a name. Any code not listed, including null, gives
        /// "OTHER", the same as "99". Codes must be zero-padded, so "1" gives OTHER, not Visa.
        /// </summary>
        private string ParseCardType(string numericString)
        {
            switch (numericString)
            {
                case "01": return "Visa";
                case "02": return "MasterCard";
                case "03": return "AMEX";
                case "04": return "Discover";
                case "05": return "Dinner Club";
                case "06": return "enRoute";
                case "07": return "JCB";
                case "08": return "RevolutionCard";
                case "09": return "VisaFleet";
                case "10": return "MasterCardFleet";
                case "11": return "FleetOne";
                case "12": return "FleetWide";
                case "13": return "Fuelman";
                case "14": return "GasCard";
                case "15": return "Voyager";
                case "16": return "WrightExpress";
                case "17": return "Interac";
                case "18": return "CUP";
                case "99": return "OTHER";
                default: return "OTHER";
            }
        }

        /// <summary>
        /// Adds a newline after every line, including the last; an empty list gives an empty
        /// string.
        /// </summary>
        private string ConvertToPrintData(PrintMessage printData)
        {
            string content = string.Empty;
            foreach (PrintLine ln in printData.PrintLines)
            {
                content += ln.content + "\n";
            }
            return content;
        }

        /// <summary>
        /// Null or empty gives an empty string, and anything under 9 characters comes back whole.
        /// Longer values lose their first 9 characters: a 14-character number keeps its last 5, and
        /// exactly 9 characters give an empty string.
        /// </summary>
        private string GetShortOrderNumber(string orderNumber)
        {
            string shortOrderNumber;
            if (!string.IsNullOrEmpty(orderNumber))
            {
                if (orderNumber.Length < 9)
                {
                    return orderNumber;
                }
                else
                {
                    try
                    {
                        //keep only 5 digits
                        shortOrderNumber = orderNumber.Substring(9) ?? "";
                    }
                    catch
                    {
                        shortOrderNumber = orderNumber;
                    }
                }
            }
            else
            {
                return string.Empty;
            }
            return shortOrderNumber;
        }

        /// <summary>
        /// Builds the merchant copy for a card payment. It returns an empty string when the
        /// request, the response or its TranResponse is null. Optional lines such as address,
        /// account and auth code print only when their value is non-empty.
        /// </summary>
        private string CreatePaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            if (request == null)
                return "";
            if (response == null || response.TranResponse == null)
                return "";

            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\LDate:\\R{DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime:\\R{DateTime.Now:hh:mm tt}\n";

            string invoiceShort = "";
            // The ticket number is shortened through GetShortOrderNumber only when it is 9
            // characters or longer.
            if (!string.IsNullOrEmpty(response.TranResponse.InvoiceNo))
                invoiceShort = response.TranResponse.InvoiceNo.Length < 9 ? response.TranResponse.InvoiceNo : GetShortOrderNumber(response.TranResponse.InvoiceNo);
            printString += "\\C\\3TICKET #: " + invoiceShort + "\n";
            // PrintData items from the request print as label/value pairs before the card details.
            if (request.PrintData != null)
            {

                foreach (EMVSaleRequest.PrintItem pi in request.PrintData)
                {
                    printString += $"\\L{pi.Label}\\R{pi.Data}" + "\n";
                }
            }

            printString += "\\CCREDIT SALE\n";
            if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
                printString += "\\LTransaction #:\\R" + response.TranResponse.RecordNo + "\n";
            if (!string.IsNullOrWhiteSpace(response.CmdResponse.CmdStatus))
                printString += "\\LStatus: " + response.CmdResponse.CmdStatus.ToUpper() + "\n";
            if (response.TranResponse != null)
            {

                if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
                    printString += "\\LAccount #:\\R************" + response.TranResponse.AcctNo + "\n";
                if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
                    printString += "\\LAuth. Code:\\R" + response.TranResponse.AuthCode + "\n";
                if (!string.IsNullOrEmpty(response.TranResponse.CardType))
                    printString += "\\LCard type:\\R" + response.TranResponse.CardType + "\n";
                if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
                    printString += "\\LEntry:\\R" + response.TranResponse.EntryMethod + "\n";
                //don't print tran. code as for now it contains nothing important to print
                if (!string.IsNullOrEmpty(response.TranResponse.InvoiceNo))
                    printString += "\\LOrder #:\\R" + response.TranResponse.InvoiceNo + "\n";
                if (!string.IsNullOrEmpty(response.TranResponse.OperatorID))
                    printString += "\\LOperator:\\R" + response.TranResponse.OperatorID + "\n";
            }
            // Extra text already carried in the response's PrintData is printed as is between the
            // card details and the amounts.
            if (!string.IsNullOrEmpty(response.PrintData))
            {
                printString += response.PrintData + "\n";
            }

            if (response.TranResponse != null)

            {
                if (response.TranResponse.Amount != null)
                {
                    // Purchase is printed even when zero, while tips, cash back and paid amount
                    // print only when positive.
                    printString += $"\\LSales:\\R{response.TranResponse.Amount.Purchase:c}\n";
                    if (response.TranResponse.Amount.Gratuity > 0)
                    {
                        printString += $"\\LTips:\\R{response.TranResponse.Amount.Gratuity:c}\n";
                    }
                    if (response.TranResponse.Amount.CashBack > 0)
                    {
                        printString += $"\\LCash back:\\R{response.TranResponse.Amount.CashBack:c}\n";
                    }
                    if (response.TranResponse.Amount.Authorize > 0)
                    {
                        printString += $"\\LPaid amount:\\R{response.TranResponse.Amount.Authorize:c}\n";
                    }
                    // Prints an unpaid-balance notice when the requested purchase exceeds the
                    // authorized amount by more than one cent. Purchase 50.00 with 30.00
                    // authorized prints it; 50.00 against 49.99 does not.
                    if (request.Transaction.Amount.Purchase - response.TranResponse.Amount.Authorize > 0.01M)
                    {
                        printString += "\\C*ADDITIONAL PAYMENT REQUIRED*\n";
                    }
                    // A null or empty TranCode is set to an empty string on the caller's response
                    // object, a side effect that lasts beyond this call.
                    if (string.IsNullOrEmpty(response.TranResponse.TranCode))
                    {
                        response.TranResponse.TranCode = string.Empty;
                    }
                    // With no tip on the payment, blank Tip and Total lines are printed to be
                    // filled in by hand.
                    if (response.TranResponse.Amount.Gratuity <= 0)
                    {
                        printString += "\\LTip:\\R___________\n";
                        printString += "\\LTotal:\\R___________\n";
                    }
                }
                printString += "\\$Disclaimer\n\n";
                // When signed is true, the signature line is replaced by a note that a digital
                // signature was captured.
                if (signed)
                {
                    printString += "\\CDigital signature captured\n";
                }
                else
                {
                    printString += "\\Cx____________________\n";
                }
                if (!string.IsNullOrEmpty(response.TranResponse.CardHolder))
                    printString += "\\C" + response.TranResponse.CardHolder + "\n";
                printString += $"\n";
                printString += $"\\CMerchant copy\n";

                if (!string.IsNullOrEmpty(App.TerminalName))
                    printString += "\\CPrinted from " + App.TerminalName + "\n";


                printString += "\n\n\n"; //empty line
            }
            return printString;
        }

        /// <summary>
        /// Builds a merchant copy for a whole order: items, tax, tips, cash back, total and any
        /// coupon saving. It then lists each payment with its own disclaimer and signature line,
        /// and adds a notice when more than one cent is still due.
        /// </summary>
        private string CreateStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\LDate: {DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime: {DateTime.Now:hh:mm tt}\n";
            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
                printString += $"\\LCustomer: {saleOrder.CustomerFullName}\n";
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone))
                printString += $"\\LPhone: {saleOrder.CustomerPhone}\n";
            printString += "\n";
            // The ticket here is the terminal name joined to the order's local id with a hyphen,
            // not the shortened invoice used on card receipts.
            var invoiceShort = $"{App.TerminalName}-{saleOrder.LocalId}";
            printString += "\\C\\3TICKET #: " + invoiceShort + "\n";

            foreach (var item in saleOrder.SaleOrderItems)
            {
                // Whole quantities print without decimals through Math.Truncate, and fractional
                // ones print as they are, so 2.00 shows "2x" and 1.5 shows "1.5x".
                if (item.Quantity - Math.Truncate(item.Quantity) > 0)
                {
                    printString += $"\\L{item.Quantity}x {item.NameNotes}\\R{item.SubtotalBeforeTax:c}" + "\n";
                }
                else
                {
                    printString += $"\\L{Math.Truncate(item.Quantity)}x {item.NameNotes}\\R{item.SubtotalBeforeTax:c}" + "\n";
                }
            }
            printString += "\\C* * *\n";
            if (saleOrder.SaleTax > 0)
            {
                printString += $"\\LSALETAX:\\R{saleOrder.SaleTax:c}" + "\n";
            }
            if (saleOrder.Tips > 0)
            {
                printString += $"\\LTIPS:\\R{saleOrder.Tips:c}" + "\n";
            }
            if (saleOrder.Cashback > 0)
            {
                printString += $"\\LCASH BACK:\\R{saleOrder.Cashback:c}" + "\n";
            }
            printString += $"\\LTOTAL:\\R{saleOrder.GrandTotal:c}" + "\n";

            // Coupon payments are found by a case-insensitive match on PaymentMethod and summed; a
            // null PaymentMethod throws here. With a 50.00 total and 10.00 in coupons, the receipt
            // shows 40.00 to pay and 10.00 saved.
            decimal spentInCoupon = saleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
            if (spentInCoupon > 0)
            {

                printString += $"\\R** You pay   {(saleOrder.GrandTotal - spentInCoupon):c} **";
                printString += $"\\R** Coupon saving  {spentInCoupon:c} **";
            }

            printString += "\\CPAYMENTS\n";
            foreach (var payment in saleOrder.Payments)
            {
                if (!string.IsNullOrEmpty(payment.RecordNo))
                    printString += "\\LTransaction #:\\R" + payment.RecordNo + "\n";
                if (!string.IsNullOrEmpty(payment.AuthCode))
                    printString += "\\LAuth Code:\\R" + payment.AuthCode + "\n";

                if (!string.IsNullOrEmpty(payment.AcctNo))
                    printString += "\\LAccount #:\\R************" + payment.AcctNo + "\n";

                printString += $"\\LAMOUNT: \\R{payment.Amount:c}\n";
                if (!string.IsNullOrEmpty(payment.CardType))
                    printString += "\\LCard type:\\R" + payment.CardType + "\n";
                if (!string.IsNullOrEmpty(payment.CaptureStatus))
                    printString += "\\LStatus: " + payment.CaptureStatus.ToUpper() + "\n";
                if (!string.IsNullOrEmpty(payment.EntryMethod))
                    printString += "\\LEntry:\\R" + payment.EntryMethod + "\n";

                //don't print tran. code as for now it contains nothing important to print
                printString += "\\C\n";
                // The blank tip lines appear under each payment that has no gratuity, so an order
                // paid in two parts can show two sets.
                if (payment.Gratuity <= 0)
                {
                    printString += "\\LTip:\\R___________\n\n";
                    printString += "\\LTotal:\\R___________\n";
                }

                printString += "\\$Disclaimer\n\n";
                printString += "\\Cx____________________\n";
            }
            // BalanceDue must exceed one cent for the notice, so a balance of exactly 0.01 prints
            // nothing.
            if (saleOrder.BalanceDue > 0.01M)
            {
                printString += "\\C*ADDITIONAL PAYMENT REQUIRED*\n";
            }

            printString += "\n";
            printString += $"\\CMerchant copy\n";

            printString += "\n\n\n\n"; //empty line

            return printString;
        }

        /// <summary>
        /// Builds a card receipt from the response alone, printing every card field even when it is
        /// empty. merchantCopy sets the footer and decides whether the signature section appears;
        /// the customer copy carries neither a signature line nor the signature note.
        /// </summary>
        private string CreateDirectPaymentReceipt(EMVSaleResponse response, bool signed, bool merchantCopy)
        {
            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\LDate:\\R{DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime:\\R{DateTime.Now:hh:mm tt}\n";

            printString += "\\CCREDIT SALE\n";
            // No null checks: TranResponse, CmdResponse and Amount must all be set, or building
            // the receipt throws.
            printString += "\\LTransaction #:\\R" + response.TranResponse.RecordNo + "\n";
            if (!string.IsNullOrWhiteSpace(response.CmdResponse.CmdStatus))
                printString += "\\LStatus: " + response.CmdResponse.CmdStatus.ToUpper() + "\n";
            printString += "\\LAccount #:\\R************" + response.TranResponse.AcctNo + "\n";
            printString += "\\LAuth. Code:\\R" + response.TranResponse.AuthCode + "\n";
            printString += "\\LCard type:\\R" + response.TranResponse.CardType + "\n";
            printString += "\\LEntry:\\R" + response.TranResponse.EntryMethod + "\n";
            printString += "\\LOrder #:\\R" + response.TranResponse.InvoiceNo + "\n";
            printString += "\\LOperator:\\R" + response.TranResponse.OperatorID + "\n";
            if (!string.IsNullOrEmpty(response.PrintData))
            {
                printString += response.PrintData + "\n";
            }

            printString += $"\\LSales:\\R{response.TranResponse.Amount.Purchase:c}\n";
            if (response.TranResponse.Amount.Gratuity > 0)
            {
                printString += $"\\LTips:\\R{response.TranResponse.Amount.Gratuity:c}\n";
            }
            if (response.TranResponse.Amount.CashBack > 0)
            {
                printString += $"\\LCash back:\\R{response.TranResponse.Amount.CashBack:c}\n";
            }
            printString += $"\\LPaid amount:\\R{response.TranResponse.Amount.Authorize:c}\n";
            if (string.IsNullOrEmpty(response.TranResponse.TranCode))
            {
                response.TranResponse.TranCode = string.Empty;
            }
            if (response.TranResponse.Amount.Gratuity <= 0)
            {
                printString += "\\LTip:\\R___________\n";
                printString += "\\LTotal:\\R___________\n";
            }



            printString += "\\$Disclaimer\n\n";
            if (merchantCopy)
            {
                if (signed)
                {
                    printString += "\\CDigital signature captured\n";
                }
                else
                {
                    printString += "\\Cx____________________\n";
                }
            }
            printString += "\\C" + response.TranResponse.CardHolder + "\n";
            printString += $"\n";
            if (merchantCopy)
            {
                printString += $"\\CMerchant copy\n";

            }
            else
            {
                printString += $"\\CCustomer copy\n";
            }
            printString += "\n\n\n"; //empty line



            return printString;
        }

        /// <summary>
        /// Customer copy for a card sale. The ticket goes through GetShortOrderNumber,
        /// request.PrintData is looped without a null check and so must be non-null, and SALES
        /// prints only when the purchase is positive.
        /// </summary>
        private string CreateCustomerReceipt(EMVSaleRequest request, EMVSaleResponse response)
        {
            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\LDate: {DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime: {DateTime.Now:hh:mm tt}\n";

            printString += "\\C\\3TICKET #: " + GetShortOrderNumber(response.TranResponse.InvoiceNo) + "\n"; // last five digits
            printString += $"\n";

            foreach (EMVSaleRequest.PrintItem pi in request.PrintData)
            {
                printString += $"\\L{pi.Label}\\R{pi.Data}" + "\n";
            }
            printString += "\\CCREDIT SALE\n";
            printString += "\\LTransaction #:\\R" + response.TranResponse.RecordNo + "\n";
            printString += "\\LAccount #:\\R************" + response.TranResponse.AcctNo + "\n";
            printString += "\\LAuth Code:\\R" + response.TranResponse.AuthCode + "\n";
            if (!string.IsNullOrEmpty(response.CmdResponse.CmdStatus))
                printString += "\\LStatus: " + response.CmdResponse.CmdStatus.ToUpper() + "\n";
            printString += "\\LCard type:\\R" + response.TranResponse.CardType + "\n";
            printString += "\\LEntry:\\R" + response.TranResponse.EntryMethod + "\n";

            if (response.TranResponse.Amount.Purchase > 0)
            {
                printString += $"\\LSALES:\\R{response.TranResponse.Amount.Purchase:c}\n";
            }
            if (response.TranResponse.Amount.Gratuity > 0)
            {
                printString += $"\\LTIPS:\\R{response.TranResponse.Amount.Gratuity:c}\n";
            }
            if (response.TranResponse.Amount.CashBack > 0)
            {
                printString += $"\\LCASH BACK:\\R{response.TranResponse.Amount.CashBack:c}\n";
            }

            printString += $"\\LPAID AMOUNT:\\R{response.TranResponse.Amount.Authorize:c}\n";
            if (string.IsNullOrEmpty(response.TranResponse.TranCode))
            {
                response.TranResponse.TranCode = string.Empty;
            }
            // The hand-written pair on this copy reads Tip and Grand Total, unlike the Tip and
            // Total pair on merchant copies.
            if (response.TranResponse.Amount.Gratuity <= 0)
            {
                printString += "\\LTip:\\R___________\n";
                printString += "\\LGrand Total:\\R___________\n";
            }

            printString += $"\n";
            printString += $"\\CCustomer copy\n";
            if (!string.IsNullOrEmpty(App.TerminalName))
                printString += "\\CPrinted from " + App.TerminalName + "\n";
            printString += "\n\n\n\n"; //empty line

            return printString;
        }

        //Print for the client to pay the Front Desk
        private string CreateCustomerReceipt(SaleOrderDto saleOrder)
        {
            // Uses the same header, item and total layout as CreateStandAlonePaymentReceipt, but
            // separates payments with "* * *", leaves out signature and tip lines, and ends with
            // Customer copy.
            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\LDate: {DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime: {DateTime.Now:hh:mm tt}\n";
            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
                printString += $"\\LCustomer: {saleOrder.CustomerFullName}\n";
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone))
                printString += $"\\LPhone: {saleOrder.CustomerPhone}\n";
            printString += "\n";
            var invoiceShort = $"{App.TerminalName}-{saleOrder.LocalId}";
            printString += "\\C\\3TICKET #: " + invoiceShort + "\n";

            foreach (var item in saleOrder.SaleOrderItems)
            {
                if (item.Quantity - Math.Truncate(item.Quantity) > 0)
                {
                    printString += $"\\L{item.Quantity}x {item.NameNotes}\\R{item.SubtotalBeforeTax:c}" + "\n";
                }
                else
                {
                    printString += $"\\L{Math.Truncate(item.Quantity)}x {item.NameNotes}\\R{item.SubtotalBeforeTax:c}" + "\n";
                }
            }

            printString += "\\C* * *\n";
            if (saleOrder.SaleTax > 0)
            {
                printString += $"\\LSALETAX:\\R{saleOrder.SaleTax:c}" + "\n";
            }
            if (saleOrder.Tips > 0)
            {
                printString += $"\\LTIPS:\\R{saleOrder.Tips:c}" + "\n";
            }
            if (saleOrder.Cashback > 0)
            {
                printString += $"\\LCASH BACK:\\R{saleOrder.Cashback:c}" + "\n";
            }
            printString += $"\\LTOTAL:\\R{saleOrder.GrandTotal:c}" + "\n";
            // The same case-insensitive coupon sum as the merchant copy; with a 50.00 total and
            // 10.00 in coupons it prints 40.00 to pay and 10.00 saved.
            decimal spentInCoupon = saleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
            if (spentInCoupon > 0)
            {
                printString += $"\\R** You pay   {(saleOrder.GrandTotal - spentInCoupon):c} **";
                printString += $"\\R** Coupon saving  {spentInCoupon:c} **";
            }

            printString += "\\CPAYMENTS\n";
            foreach (var payment in saleOrder.Payments)
            {
                if (!string.IsNullOrEmpty(payment.RecordNo))
                    printString += "\\LTransaction #:\\R" + payment.RecordNo + "\n";
                if (!string.IsNullOrEmpty(payment.AuthCode))
                    printString += "\\LAuth Code:\\R" + payment.AuthCode + "\n";

                if (!string.IsNullOrEmpty(payment.AcctNo))
                    printString += "\\LAccount #:\\R************" + payment.AcctNo + "\n";

                printString += $"\\LAMOUNT: \\R{payment.Amount:c}\n";
                if (!string.IsNullOrEmpty(payment.CardType))
                    printString += "\\LCard type:\\R" + payment.CardType + "\n";
                if (!string.IsNullOrEmpty(payment.CaptureStatus))
                    printString += "\\LStatus: " + payment.CaptureStatus.ToUpper() + "\n";
                if (!string.IsNullOrEmpty(payment.EntryMethod))
                    printString += "\\LEntry:\\R" + payment.EntryMethod + "\n";
                //don't print tran. code as for now it contains nothing important to print

                printString += "\\C* * *\n";
            }
            printString += "\n";
            printString += $"\\CCustomer copy\n";


            printString += "\n\n\n\n"; //empty line

            return printString;
        }

        /// <summary>
        /// Builds a settlement slip from a BatchCloseResponse. The AMOUNT line is the sum of the
        /// credit and debit purchase amounts, so 500.00 and 40.00 print 540.00. The SN # label
        /// shows BatchClose.OperatorID.
        /// </summary>
        private string CreateCloseBatchReceipt(BatchCloseResponse response)
        {
            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\LDate:\\R{DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime:\\R{DateTime.Now:hh:mm tt}\n";
            printString += "\\CBATCH SETTLEMENT\n";
            printString += "\\LMID:\\R" + response.BatchClose.MerchantID + "\n";
            printString += "\\LSN #:\\R" + response.BatchClose.OperatorID + "\n";
            printString += "\\LBatch #:\\R" + response.BatchClose.BatchNo + "\n";
            if (!string.IsNullOrEmpty(response.CmdResponse.CmdStatus))
                printString += "\\LStatus:\\R" + response.CmdResponse.CmdStatus.ToUpper() + "\n";
            printString += $"\\LCredit count:\\R{response.BatchClose.CreditPurchaseCount}" + "\n";
            printString += $"\\LCredit Amount :\\R{response.BatchClose.CreditPurchaseAmount:c}" + "\n";
            printString += $"\\LDebit count:\\R{response.BatchClose.DebitPurchaseCount}" + "\n";
            printString += $"\\LDebit Amount :\\R{response.BatchClose.DebitPurchaseAmount:c}" + "\n";
            printString += $"\\LAMOUNT:\\R{response.BatchClose.CreditPurchaseAmount + response.BatchClose.DebitPurchaseAmount:c}\n";
            printString += $"\n";

            printString += "\n\n\n\n"; //empty line

            return printString;
        }

        /// <summary>
        /// Builds one slip for one provider's items. The ticket is the order's LocalId alone, and
        /// each item prints its name and notes with its pre-tax subtotal.
        /// </summary>
        private string CreateTechReceipt(SaleOrderDto saleOrderDto, List<SaleOrderItemDto> itemsToPrint)
        {
            string printString = string.Empty;

            printString += "\\C" + App.BusinessName + "\n";
            printString += $"\\LDate:\\R{DateTime.Now:MM/dd/yyyy}\n";
            printString += $"\\LTime:\\R{DateTime.Now:hh:mm tt}\n";
            //invoice number
            string invoiceShort = saleOrderDto.LocalId.ToString();
            printString += "\\C\\3TICKET #: " + invoiceShort + "\n";

            foreach (var item in itemsToPrint)
            {
                printString += $"\\L{item.NameNotes}\\R{item.SubtotalBeforeTax:c}" + "\n";
            }

            printString += "\n";
            printString += $"\\CPrinted {DateTime.Now:MM/dd/yyyy hh:mm tt}\n";

            printString += "\n\n\n"; //empty line

            return printString;
        }

        /// <summary>
        /// Prints every supplied payment in list order with ticket, cashier and amount. Tips, cash
        /// back, the card digits after four asterisks and the auth code are added only when
        /// present. A null or empty PaymentMethod leaves out the method heading.
        /// </summary>
        private string CreatePaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            string printString = string.Empty;
            printString += "\\C" + App.BusinessName + "\n";
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                printString += "\\C" + App.BusinessAddress + "\n";
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                printString += "\\C" + App.BusinessCityState + "\n";
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                printString += "\\C" + App.BusinessPhone + "\n";

            printString += $"\\C\\3PAYMENT REPORT\n";

            if (!string.IsNullOrEmpty(PaymentMethod))
                printString += "\\C\\3" + PaymentMethod.ToUpper() + "\n";

            printString += $"\\LFrom:\\R{StartDate:MM/dd/yyyy}" + "\n";
            printString += $"\\LTo:\\R{EndDate:MM/dd/yyyy}" + "\n\n";
            foreach (var pm in Payments)
            {
                printString += $"\\LTicket #\\R{pm.InvoiceNo}\n";
                printString += $"\\LCashier \\R{pm.UserTrace}\n";
                printString += $"\\LAmount \\R{pm.Amount:c}\n";
                if (pm.Gratuity > 0)
                {
                    printString += $"\\LTips \\R{pm.Gratuity:c}\n";
                }
                if (pm.Cashback > 0)
                {
                    printString += $"\\LCash back\\R{pm.Cashback:c}\n";
                }
                if (!string.IsNullOrEmpty(pm.AcctNo))
                {
                    printString += $"\\LCard #\\R****{pm.AcctNo}" + "\n";
                }
                if (!string.IsNullOrEmpty(pm.AuthCode))
                {
                    printString += $"\\LAuth code\\R{pm.AuthCode}" + "\n";
                }
                printString += "\n";
            }
            printString += $"\\CPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}";
            printString += "\n\n\n\n"; //empty line

            return printString;
        }

        /// <summary>
        /// Puts a title, two message lines, a tax line and a total line on the terminal display and
        /// discards the response; ClearMessage removes them.
        /// </summary>
        public Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    ShowMessageReq showMessageReq = new ShowMessageReq();
                    ShowMessageRsp showMessageRsp = new ShowMessageRsp();
                    showMessageReq.Title = title;
                    showMessageReq.DisplayMessage1 = message1;
                    showMessageReq.DisplayMessage2 = message2;
                    showMessageReq.TopDown = "N";
                    showMessageReq.TaxLine = taxLine;
                    showMessageReq.TotalLine = totalLine;
                    paxTerminal.Form.ShowMessage(showMessageReq, out showMessageRsp);
                }

            });
        }

        /// <summary>
        /// Clears what ShowMessage put on the terminal screen and discards the response.
        /// </summary>
        public Task ClearMessage()
        {
            return Task.Run(() =>
            {
                if (paxTerminal != null)
                {
                    ClearMessageRsp clearMessageRsp = new ClearMessageRsp();
                    paxTerminal.Form.ClearMessage(out clearMessageRsp);
                }

            });
        }

        /// <summary>
        /// Completes without sending anything to the terminal.
        /// </summary>
        public Task Cancel()
        {
            return Task.Run(() =>
            {

            });
        }

        /// <summary>
        /// Completes after a 100 ms delay without printing anything.
        /// </summary>
        public Task PrintDirectReturnReceipt(EMVReturnResponse response, bool signed)
        {

            return Task.Delay(100);
        }

        /// <summary>
        /// Writes a timestamped entry to the local SQLite log and swallows any exception, so a
        /// logging failure never fails the payment call that made it.
        /// </summary>
        public void PostLocalLog(string notes)
        {
            try
            {
                SqliteHelpers.sqliteDatabase.SaveLog(new SqliteLog
                {
                    Time = DateTime.Now,
                    LogContent = notes,
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the entry locally first, outside any try, so a SQLite failure propagates to the
        /// caller. Then, only when App.FullCloudStorage is on, it posts the same notes as JSON to
        /// the server's Logs endpoint, labelled with the terminal user's name.
        /// </summary>
        public async Task PostLogAsync(string notes)
        {
            SqliteHelpers.sqliteDatabase.SaveLog(new SqliteLog
            {
                Time = DateTime.Now,
                LogContent = notes,
            });
            // When cloud storage is off, the local write is the only record kept.
            if (!App.FullCloudStorage)
            {
                return;
            }
            try
            {
                // App.TerminalUser must be set here; a null user throws, the catch below swallows
                // it, and the post is skipped.
                var req = new UserLogDto()
                {
                    Time = DateTime.Now,
                    CashRegisterName = App.TerminalUser.UserName,
                    Notes = notes
                };
                var jsonSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    Formatting = Newtonsoft.Json.Formatting.Indented,
                    DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
                };
                var jsonContent = JsonConvert.SerializeObject(req, jsonSettings);
                using var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                using var httpClient = new HttpClient();
                // "Logs" is resolved against ServerURL by Uri rules, so the base address needs a
                // trailing slash to keep its last path segment.
                httpClient.BaseAddress = new Uri(App.ServerURL);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // App.Token is sent as is under the Basic scheme, and the device header carries
                // App.DeviceId with every request.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", App.Token);
                httpClient.DefaultRequestHeaders.Add("device", App.DeviceId);

                // Polly retries only on HttpRequestException, waiting 2 seconds between tries, for
                // up to four attempts in all. An HTTP error status does not throw from PostAsync,
                // so it is neither retried nor reported.
                await Policy
                    .Handle<HttpRequestException>()
                    .WaitAndRetryAsync(retryCount: 3, sleepDurationProvider: retryCount => TimeSpan.FromSeconds(2))
                    .ExecuteAsync(async () => await httpClient.PostAsync("Logs", content));

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Completes after a 100 ms delay without printing the end-of-day report.
        /// </summary>
        public async Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            await Task.Delay(100);
        }

        /// <summary>
        /// Completes after a 100 ms delay without printing the gift card receipt.
        /// </summary>
        public async Task PrintGiftCardReceipt(GiftCardDto card)
        {
            await Task.Delay(100);
        }
    }
}
