/*
 * Maps the ICardPayment calls onto the terminal reached through ValorApi. Sale, tip adjust,
 * return, batch close and void each build one ValorRequest subclass, send it to
 * App.TerminalIpAddress and translate the ValorResponse. A non-zero STATE becomes CmdStatus ERROR
 * carrying ERROR_MSG. Otherwise an AUTH_RSP_TEXT of "SUCCESS" is reported as APPROVED, and cent
 * amounts are divided by 100. The other members contact no terminal: they complete after a short
 * delay or return empty results, so printing, prompts and pre/post authorization have no effect
 * here.
 */
using BrineRex.DtoModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineRex.Payment.Valor
{
    public class ValorPaymentService : ICardPayment
    {
        /// <summary>
        /// ValorApi keeps no state between calls, so one instance serves every request from this
        /// service.
        /// </summary>
        private ValorApi valorApi = new ValorApi();
        /// <summary>
        /// Runs a card sale on the terminal. Purchase and Gratuity become the request's AMOUNT and
        /// TIP_AMOUNT in cents, and InvoiceNo is sent as the invoice number.
        /// </summary>
        public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
        {
            var response = new EMVSaleResponse();
            var request = new SaleRequest(req.Transaction.Amount.Purchase, req.Transaction.Amount.Gratuity, req.Transaction.InvoiceNo, null);
            // Any positive cash-back amount switches TRAN_MODE from the SaleRequest default of "1"
            // to "2"; zero or a negative amount keeps the sale mode.
            if (req.Transaction.Amount.CashBack > 0)
            {
                request.TRAN_MODE = "2"; // Cash Back
            }

            if (req.SignatureCapture)
            {
                request.SIGNATURE = "1";
            }

            var valorRes = await valorApi.ValorApiCall(App.TerminalIpAddress, request);
            // STATE is non-zero both for errors the terminal reports and for ValorApi timeouts or
            // exceptions. In each case only CmdResponse is filled, and TranResponse is not set by
            // this method.
            if (valorRes.STATE != 0)
            {
                return new EMVSaleResponse()
                {
                    CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "ERROR",
                        TextResponse = valorRes.ERROR_MSG
                    }
                };
            }

            // Any AUTH_RSP_TEXT other than "SUCCESS" is passed through unchanged as the status, so
            // callers may see values besides APPROVED and ERROR.
            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = valorRes.AUTH_RSP_TEXT == "SUCCESS" ? "APPROVED" : valorRes.AUTH_RSP_TEXT,
                TextResponse = valorRes.MSG,
            };

            string accountNo = string.Empty;
            // Keeps only the last four characters of the masked card number, so "************1234"
            // gives "1234". Shorter values are kept whole.
            if (valorRes.MASKED_PAN.Length >= 4)
            {
                accountNo = valorRes.MASKED_PAN.Substring(valorRes.MASKED_PAN.Length - 4);
            }
            else
            {
                accountNo= valorRes.MASKED_PAN;
            }

            // Terminal amounts are integer cents, so a TOTAL_AMOUNT of 1250 becomes 12.50.
            // InvoiceNo is the part of ADDINFO_DATA1 before its first '-', so "1001-7" gives
            // "1001"; with no '-' it is the whole value, and RefNo always keeps the full text. In
            // the cardholder name, lowercase "%2f" becomes a space and "%20" is removed, so
            // "DOE%2fJOHN" reads "DOE JOHN"; the uppercase forms are left as they are.
            response.TranResponse = new TranResponse()
            {
                AcctNo = accountNo,
                ExpDate = valorRes.EXPIRY_DATE,
                Amount = new Amount()
                {
                    Authorize = (decimal)valorRes.TOTAL_AMOUNT / 100,
                    Gratuity = (decimal)valorRes.TIP_AMOUNT / 100,
                    CashBack = (decimal)valorRes.CASHBACK_AMOUNT / 100,
                    Surcharge = (decimal)valorRes.SURCHARGE_AMOUNT / 100,
                    Purchase = (decimal)valorRes.AMOUNT / 100
                },
                AuthCode = valorRes.CODE,
                CaptureStatus = valorRes.AUTH_RSP_TEXT,
                RefNo = valorRes.ADDINFO_DATA1,
                InvoiceNo = !string.IsNullOrEmpty(valorRes.ADDINFO_DATA1) && valorRes.ADDINFO_DATA1.Contains("-") ? valorRes.ADDINFO_DATA1.Split('-')[0] : valorRes.ADDINFO_DATA1,
                RecordNo = valorRes.TRAN_NO,
                CardType = valorRes.ISSUER,
                CardHolder = valorRes.CARDHOLDER_NAME?.Replace("%2f", " ").Replace("%20", ""),
                ProcessData = valorRes.CARDHOLDER_NAME?.Replace("%2f", " ").Replace("%20", ""),
                EntryMethod = valorRes.ENTRY_MODE,
                AcqRefData = valorRes.RRN,
                TranCode = valorRes.TRAN_METHOD,
                TerminalID = valorRes.SERIAL_NO,
                Date = valorRes.DATE,
                AID = valorRes.AID,
                TVR = valorRes.TVR,
                TSI = valorRes.TSI,
            };

            return response;
        }

        /// <summary>
        /// Changes the tip on an earlier transaction. req.Transaction.RecordNo must hold the
        /// TRAN_NO the terminal returned, which EMVSale stores as RecordNo.
        /// </summary>
        public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries)
        {
            var response = new AdjustByRecordNoResponse();
            var request = new TipAdjustRequest(req.Transaction.Amount.Gratuity, req.Transaction.RecordNo);

            var valorRes = await valorApi.ValorApiCall(App.TerminalIpAddress, request);
            if (valorRes.STATE != 0)
            {
                return new AdjustByRecordNoResponse()
                {
                    CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "ERROR",
                        TextResponse = valorRes.ERROR_MSG
                    }
                };
            }

            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = valorRes.AUTH_RSP_TEXT == "SUCCESS" ? "APPROVED" : valorRes.AUTH_RSP_TEXT,
                TextResponse = valorRes.MSG,
            };

            string accountNo = string.Empty;
            if (valorRes.MASKED_PAN.Length >= 4)
            {
                accountNo = valorRes.MASKED_PAN.Substring(valorRes.MASKED_PAN.Length - 4);
            }
            else
            {
                accountNo = valorRes.MASKED_PAN;
            }

            // Only Authorize and Gratuity are returned as amounts. InvoiceNo and RefNo are copied
            // from the request rather than read from the reply.
            response.TranResponse = new TranResponse()
            {
                AcctNo = accountNo,
                Amount = new Amount()
                {
                    Authorize = (decimal)valorRes.TOTAL_AMOUNT / 100,
                    Gratuity = (decimal)valorRes.TIP_AMOUNT / 100
                },
                AuthCode = valorRes.CODE,
                RecordNo = valorRes.TRAN_NO,
                CardType = valorRes.ISSUER,
                InvoiceNo = req.Transaction.InvoiceNo,
                RefNo = req.Transaction.RefNo
            };
            
            return response;
        }

        /// <summary>
        /// Sends a refund for Purchase only; the request carries no record or invoice number, just
        /// the amount in cents.
        /// </summary>
        public async Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
        {
            var response = new EMVReturnResponse();
            var request = new ReturnRequest(req.Transaction.Amount.Purchase);

            var valorRes = await valorApi.ValorApiCall(App.TerminalIpAddress, request);
            if (valorRes.STATE != 0)
            {
                return new EMVReturnResponse()
                {
                    CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "ERROR",
                        TextResponse = valorRes.ERROR_MSG
                    }
                };
            }

            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = valorRes.AUTH_RSP_TEXT == "SUCCESS" ? "APPROVED" : valorRes.AUTH_RSP_TEXT,
                TextResponse = valorRes.MSG,
            };

            string accountNo = string.Empty;
            if (valorRes.MASKED_PAN.Length >= 4)
            {
                accountNo = valorRes.MASKED_PAN.Substring(valorRes.MASKED_PAN.Length - 4);
            }
            else
            {
                accountNo = valorRes.MASKED_PAN;
            }

            // Unlike EMVSale, this method stores the cardholder name without decoding, and RefNo
            // and InvoiceNo echo the request instead of coming from ADDINFO_DATA1.
            response.TranResponse = new TranResponse()
            {
                AcctNo = accountNo,
                ExpDate = valorRes.EXPIRY_DATE,
                Amount = new Amount()
                {
                    Authorize = (decimal)valorRes.TOTAL_AMOUNT / 100,
                    Gratuity = (decimal)valorRes.TIP_AMOUNT / 100,
                    CashBack = (decimal)valorRes.CASHBACK_AMOUNT / 100,
                    Surcharge = (decimal)valorRes.SURCHARGE_AMOUNT / 100,
                    Purchase = (decimal)valorRes.AMOUNT / 100
                },
                AuthCode = valorRes.CODE,
                CaptureStatus = valorRes.AUTH_RSP_TEXT,
                RefNo = req.Transaction.RefNo,
                InvoiceNo = req.Transaction.InvoiceNo,
                RecordNo = valorRes.TRAN_NO,
                CardType = valorRes.ISSUER,
                CardHolder = valorRes.CARDHOLDER_NAME,
                EntryMethod = valorRes.ENTRY_MODE,
                AcqRefData = valorRes.RRN,
                TranCode = valorRes.TRAN_METHOD,
                TerminalID = valorRes.SERIAL_NO,
                AID = valorRes.AID,
                TVR = valorRes.TVR,
                TSI = valorRes.TSI,
            };


            return response;
        }

        /// <summary>
        /// Settles the terminal's open batch. BATCH_NO and AMOUNT in cents (48250 gives 482.50) are
        /// written into response.BatchClose, which this method fills but does not create.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
        {
            var response = new BatchCloseResponse();
            var request = new SettlementRequest();
            var valorRes = await valorApi.ValorApiCall(App.TerminalIpAddress, request);
            if (valorRes.STATE != 0)
            {
                return new BatchCloseResponse()
                {
                    CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "ERROR",
                        TextResponse = valorRes.ERROR_MSG
                    }
                };
            }

            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = valorRes.AUTH_RSP_TEXT == "SUCCESS" ? "APPROVED" : valorRes.AUTH_RSP_TEXT,
                TextResponse = valorRes.MSG,
            };

            response.BatchClose.BatchNo = valorRes.BATCH_NO;
            response.BatchClose.NetBatchTotal = (decimal)valorRes.AMOUNT / 100;

            return response;
        }

        /// <summary>
        /// Returns an empty summary after 100 ms; no request reaches the terminal.
        /// </summary>
        public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            var response = new BatchSummaryResponse();
            await Task.Delay(100);
            return response;
        }

        /// <summary>
        /// Completes without contacting the terminal, so a ValorApi call already in progress keeps
        /// running until it gets a reply or times out.
        /// </summary>
        public Task Cancel()
        {
            return Task.Run(() =>
            {
            });
        }

        public Task ClearMessage()
        {
            return Task.Run(() =>
            {
            });
        }

        /// <summary>
        /// Always answers as if the user pressed OK, whatever the title or lines, so callers
        /// continue as though the dialog was confirmed.
        /// </summary>
        public Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isMobileDevice)
        {
            return Task.Run(() =>
            {
                var result = new CustomUIResponse();
                result.packetData.button = "OK";
                return result;
            });
        }

        public async Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
            var response = new DisplayTransResponse();
            await Task.Delay(100);
            return response;
        }

        /// <summary>
        /// Returns an empty CustomUIResponse after 100 ms; no input is collected, whether or not
        /// cashback is requested.
        /// </summary>
        public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool cashback)
        {
            var response = new CustomUIResponse();
            await Task.Delay(100);
            return response;
        }

        /// <summary>
        /// Returns an empty string, so no signature data is captured.
        /// </summary>
        public Task<string> DoSignature(string HRefNum, decimal amount)
        {
            return Task.Run(() =>
            {
                return string.Empty;
            });
        }

        /// <summary>
        /// Returns a blank EMVSaleResponse without contacting the terminal; EMVPreAuth below does
        /// the same.
        /// </summary>
        public Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                return new EMVSaleResponse();
            });
        }

        public Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            return Task.Run(() =>
            {
                return new EMVSaleResponse();
            });
        }

        /// <summary>
        /// Stores no address and opens no connection, because ValorApi reads App.TerminalIpAddress
        /// and App.TerminalPort on each call. The result is always an empty string.
        /// </summary>
        public Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Run(() =>
            {
                return string.Empty;
            });
        }

        /// <summary>
        /// The printing methods in this class only wait (100 ms or 1 s) or complete at once;
        /// nothing is printed.
        /// </summary>
        public async Task PrintText(PrintTextRequest req)
        {
            await Task.Delay(1000);
        }

        public Task OpenCashDrawer()
        {
            return Task.Run(() =>
            {
            });
        }

        public Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
        {
            return Task.Run(() =>
            {
            });
        }

        public async Task PrintCustomerReceipt(SaleOrderDto saleOrder)
        {
            await Task.Delay(1000);
        }

        public Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task PrintDirectReturnReceipt(EMVReturnResponse response, bool signed)
        {
            return Task.Run(() =>
            {
            });
        }

        public async Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            await Task.Delay(1000);
        }

        public Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            return Task.Run(() =>
            {
            });
        }

        public Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider)
        {
            return Task.Run(() =>
            {
            });
        }

        public async Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            await Task.Delay(1000);
        }

        public async Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            await Task.Delay(1000);
        }

        public Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Sorts the items by ProviderId and prints one receipt per provider, pausing two seconds
        /// between receipts. For ProviderIds 7, 3, 7 the sort gives 3, 7, 7, so two receipts go
        /// out: one with provider 3's item, then one with both provider 7 items. OrderBy is stable,
        /// so items within a group keep their order from SaleOrderItems.
        /// </summary>
        public async Task PrintTechReceipt(SaleOrderDto saleOrder)
        {
            var sortedItems =
                saleOrder.SaleOrderItems.OrderBy(x => x.ProviderId).ToList();

            var itemsToPrinter = new List<SaleOrderItemDto>();
            // Starting at 0 means items whose ProviderId is 0 join the first group directly,
            // without a flush, and still print together.
            long lastProviderId = 0;
            foreach (var item in sortedItems)
            {
                if (item.ProviderId == lastProviderId)
                {
                    itemsToPrinter.Add(item);
                    continue;
                }

                if (itemsToPrinter.Count > 0)
                {
                    await PrintIndividualTechReceiptAsync(saleOrder, itemsToPrinter);
                    await Task.Delay(2000);
                }

                // The same list is cleared and reused for the next provider, so
                // PrintIndividualTechReceiptAsync must be finished with it before it returns.
                itemsToPrinter.Clear();
                lastProviderId = item.ProviderId;
                itemsToPrinter.Add(item);
            }

            // Prints the last provider's group, which the loop never prints itself; an empty item
            // list prints nothing.
            if (itemsToPrinter.Count > 0)
            {
                await PrintIndividualTechReceiptAsync(saleOrder, itemsToPrinter);
            }
        }

        /// <summary>
        /// Waits one second and returns; the order and its items are not sent anywhere.
        /// </summary>
        private async Task PrintIndividualTechReceiptAsync(SaleOrderDto saleOrder, List<SaleOrderItemDto> itemsToPrinter)
        {
            await Task.Delay(1000);
        }

        /// <summary>
        /// Reset and SetComm only wait 100 ms. The address, port and communication type are not
        /// applied, because ValorApi takes its endpoint from the App settings.
        /// </summary>
        public Task Reset(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            return Task.Delay(100);
        }
        public Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Nothing is shown on the terminal; the call just completes after 100 ms.
        /// </summary>
        public Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
        {
            return Task.Delay(100);
        }

        /// <summary>
        /// Completes after 100 ms without starting anything on the terminal.
        /// </summary>
        public Task TerimnalFunctionSale()
        {
            return Task.Delay(100);
        }

        public Task TerminalFunctions(bool isGSeries)
        {
            return Task.Run(() =>
            {
            });
        }

        /// <summary>
        /// Voids an earlier transaction by RecordNo, the TRAN_NO that EMVSale stored. A RecordNo
        /// that is not a whole number is sent as TRAN_NO "0" by VoidRequest.
        /// </summary>
        public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
        {
            var response = new VoidSaleByRecordNoResponse();
            var request = new VoidRequest(req.Transaction.RecordNo);

            var valorRes = await valorApi.ValorApiCall(App.TerminalIpAddress, request);
            if (valorRes.STATE != 0)
            {
                return new VoidSaleByRecordNoResponse()
                {
                    CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "ERROR",
                        TextResponse = valorRes.ERROR_MSG
                    }
                };
            }

            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = valorRes.AUTH_RSP_TEXT == "SUCCESS" ? "APPROVED" : valorRes.AUTH_RSP_TEXT,
                TextResponse = valorRes.MSG,
            };

            string accountNo = string.Empty;
            if (valorRes.MASKED_PAN.Length >= 4)
            {
                accountNo = valorRes.MASKED_PAN.Substring(valorRes.MASKED_PAN.Length - 4);
            }
            else
            {
                accountNo = valorRes.MASKED_PAN;
            }

            // Authorize takes the voided AMOUNT in cents, so 2599 gives 25.99. RefNo and InvoiceNo
            // are echoed from the request.
            response.TranResponse = new TranResponse()
            {
                RefNo = req.Transaction.RefNo,
                InvoiceNo = req.Transaction.InvoiceNo,
                RecordNo = valorRes.TRAN_NO,
                AuthCode = valorRes.CODE,
                TranCode = valorRes.TRAN_METHOD,
                AcctNo = accountNo,
                CardType = valorRes.ISSUER,
                Date = valorRes.DATE,
                Amount = new Amount()
                {
                    Authorize = (decimal)valorRes.AMOUNT / 100
                },
            };
            
            return response;
        }

        /// <summary>
        /// Only waits one second; no gift card receipt is printed.
        /// </summary>
        public async Task PrintGiftCardReceipt(GiftCardDto card)
        {
            await Task.Delay(1000);
        }
    }
}
