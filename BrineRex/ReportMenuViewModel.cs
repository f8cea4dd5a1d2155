/*
 * Backs a reports screen with two commands and a reprint action. The report command passes a
 * report type to the view through ProceedRunReport when the user's role allows it. The
 * supervisor-only drawer command opens the configured cash drawers, then shows today's cash
 * summary for this device from the shared PaymentReports list, which ExecuteLoadPaymentReports
 * fills. PrintLastPaidOrder fetches this device's last payment and its sale order, rebuilds an
 * EMVSaleResponse from the stored fields, and sends it to each receipt output the App flags
 * enable. Both loaders share IsBusy, so a call made while the other runs returns at once. The view
 * must assign ProceedRunReport and DisplayMessage before either command executes, since both are
 * invoked directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;

namespace BrineRex
{
    class ReportMenuViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned by the view. OnRunReport passes the chosen report type string straight to it.
        /// </summary>
        public Action<string> ProceedRunReport;
        /// <summary>
        /// Assigned by the view. It receives the multi-line cash summary built in OnOpenCashDrawer.
        /// </summary>
        public Action<string> DisplayMessage;
        public Action DisplayInvalidPassword;
        /// <summary>
        /// Replaced each time a load succeeds. If the request throws or is skipped, it keeps its
        /// previous contents, which start as an empty list.
        /// </summary>
        List<PaymentReportDto> PaymentReports;
        readonly IEloPaypointService eloPaypointService;
        readonly IDeviceInfo deviceInfo;
        readonly ICardPayment cardPayment;

        public ReportMenuViewModel()
        {
            // Platform services come from the Xamarin DependencyService, while the card payment
            // service is resolved from the Autofac container. App.IoCContainer must therefore be
            // built before this view model is constructed.
            eloPaypointService = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            cardPayment = App.IoCContainer.Resolve<ICardPayment>();

            Title = "REPORTS";
            PaymentReports = new List<PaymentReportDto>();
            RunReportCommand = new Command<string>(OnRunReport, CanRunReport);

            OpenCashDrawerCommand = new Command(async x => await OnOpenCashDrawer(), CanOpenCashDrawer);

            // Raising CanExecuteChanged immediately lets bound buttons reflect the current user's
            // role when the screen first appears.
            RunReportCommand.ChangeCanExecute();
            OpenCashDrawerCommand.ChangeCanExecute();
        }

        bool CanOpenCashDrawer(object arg)
        {
            return App.TerminalUser.IsSupervisor;
        }

        async Task OnOpenCashDrawer()
        {
            // The role is checked again here because Command.Execute runs the action whether or
            // not CanExecute returns true.
            if (App.TerminalUser.IsSupervisor)
            {
                // The first three drawer outputs are independent: POSX, Elo Paypoint and the Pax
                // E-series drawer each open when their own flag matches. After them, exactly one
                // of the network-printer drawer or the BlueStar drawer also opens.
                if (App.UsePOSX)
                {
                    PrinozoPrintService.PosxOpenCashDrawer();
                }

                if (App.UseEloPaypoint)
                {
                    eloPaypointService.OpenCashDrawer();
                }

                if (App.TerminalType == PaymentTerminalType.Pax_E_Series)
                {
                    await cardPayment.OpenCashDrawer();
                }

                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                {
                    await PrinozoPrintService.OpenCashDrawer(App.ReceiptPrinterIpAddress);
                }
                else
                {
                    BlueStarPrintService printService = new BlueStarPrintService();
                    printService.OpenCashDrawer();
                }

                decimal cashReceived = 0;
                decimal cashBack = 0;

                // Start and end are both today, without details. The call is awaited so the sums
                // below read the new list. If IsBusy is already set, the load is skipped and the
                // sums use whatever the list held before.
                await ExecuteLoadPaymentReports(DateTime.Today, DateTime.Today, false);

                // Report groups are matched by the exact method names "Cash" and "BankCard".
                // string.Equals compares ordinally, so letter case must match.
                var cashPaymentReport = PaymentReports.Where(x => x.PaymentMethod.Equals("Cash"))
                    .FirstOrDefault();

                var cardPaymentReport = PaymentReports.Where(x => x.PaymentMethod.Equals("BankCard")).FirstOrDefault();

                // Only payments whose TerminalId equals this device's upper-cased identifier are
                // summed. Other terminals' payments in the same daily report are excluded.
                var deviceID = deviceInfo.GetUniqueIdentifier()?.ToUpper();

                if (cardPaymentReport != null)
                {
                    cashBack = cardPaymentReport.Payments.Where(p => p.TerminalId == deviceID)
                        .Sum(x => x.Cashback);
                }

                if (cashPaymentReport != null)
                {
                    cashReceived = cashPaymentReport.Payments.Where(p => p.TerminalId == deviceID)
                        .Sum(x => x.Amount);    
                }

                // Example: beginning cash 100.00, cash received 45.50 and cash back 20.00 give a
                // balance of 125.50. The c format uses the current culture's currency symbol.
                DisplayMessage.Invoke($"Beginning Cash: {App.BeginningCash:c} " + 
                    $"\nCash received: {cashReceived:c}\nCash back: {cashBack:c}" + 
                    $"\nCash balance: {App.BeginningCash + cashReceived - cashBack:c}");
            }
        }

        /// <summary>
        /// Performs no check itself; the command calls CanRunReport to gate it.
        /// </summary>
        void OnRunReport(string reportType)
        {
            ProceedRunReport.Invoke(reportType);
        }

        /// <summary>
        /// Controllers may run any report type. A supervisor who is not a controller may run only
        /// "PAYMENTS", and only while App.CashiersSeeAll is false. Every other case returns false.
        /// </summary>
        bool CanRunReport(string reportType)
        {
            if (App.TerminalUser.IsController || (reportType == "PAYMENTS" && App.TerminalUser.IsSupervisor && !App.CashiersSeeAll))
            {
                return true;
            }

            return false;
        }

        string password;
        /// <summary>
        /// Each assignment also re-queries both commands' CanExecute, so bound buttons refresh
        /// whenever the view writes this property.
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                SetProperty(ref password, value);
                RunReportCommand.ChangeCanExecute();
                OpenCashDrawerCommand.ChangeCanExecute();
            }
        }

        public Command<string> RunReportCommand { get; private set; }
        public Command OpenCashDrawerCommand { get; private set; }

        /// <summary>
        /// Returns at once if another load or reprint is running. Any exception from the request is
        /// swallowed and IsBusy is still cleared, leaving PaymentReports unchanged. Both dates are
        /// truncated to their date part, and showDetails is written in bool's default form, True or
        /// False.
        /// </summary>
        async Task ExecuteLoadPaymentReports(DateTime startDate, DateTime endDate, bool showDetails)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                PrinozoApi<List<PaymentReportDto>> service = new PrinozoApi<List<PaymentReportDto>>();
                // Dates are sent as invariant ISO dates, so the query string is the same on every
                // device locale.
                PaymentReports = await service.GetAsync(string.Format("paymentreports?StartDate={0}&EndDate={1}&ShowDetails={2}",
                                                                      startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), showDetails));
            }
            catch
            {
            }

            IsBusy = false;
        }

        /// <summary>
        /// Asks the payments endpoint for the last payment of this device's upper-cased identifier.
        /// A null result prints nothing. Failures in fetching or printing, other than
        /// network-printer errors, end the method with a toast, after which IsBusy is cleared.
        /// </summary>
        internal async Task PrintLastPaidOrder()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                PrinozoApi<PaymentDto> paymentservice = new PrinozoApi<PaymentDto>();
                PaymentDto lastPayment = await paymentservice.GetAsync("payments?deviceId=" + deviceInfo.GetUniqueIdentifier()?.ToUpper() 
                                                                                            + "&getLastPayment=true");

                if (lastPayment != null)
                {
                    var saleOrder = await new PrinozoApi<SaleOrderDto>().GetAsync(string.Format("saleorders/{0}", lastPayment.OrderId));

                    // Rebuilds a card-sale response from the stored payment fields, so the
                    // printers used after a live transaction can print this payment the same way.
                    EMVSaleResponse response = new EMVSaleResponse();
                    response.CmdResponse.CmdStatus = lastPayment.ServerCmdStatus;
                    response.TranResponse.RecordNo = lastPayment.RecordNo;
                    response.TranResponse.Date = lastPayment.ServerDate;
                    response.TranResponse.Time = lastPayment.ServerTime;
                    response.TranResponse.InvoiceNo = lastPayment.InvoiceNo;
                    response.TranResponse.OperatorID = lastPayment.OperatorId;
                    response.TranResponse.AuthCode = lastPayment.AuthCode;
                    response.TranResponse.AcctNo = lastPayment.AcctNo;
                    response.TranResponse.CardType = lastPayment.CardType;
                    response.TranResponse.EntryMethod = lastPayment.EntryMethod;
                    response.TranResponse.Amount.Authorize = lastPayment.Amount;
                    response.TranResponse.Amount.Gratuity = lastPayment.Gratuity;
                    response.TranResponse.Amount.CashBack = lastPayment.Cashback;
                    response.TranResponse.TranCode = lastPayment.TranCode;
                    response.TranResponse.CardHolder = lastPayment.ProcessData;
                    response.TranResponse.OperatorID = lastPayment.OperatorId;
                    response.TranResponse.TerminalID = lastPayment.TerminalId;

                    if (App.UsePOSX)
                    {
                        if (lastPayment != null)
                        {
                            PrinozoPrintService.PosxPrintPaymentReceipt(response, saleOrder, false, lastPayment.PaymentId);
                        }
                        else
                        {
                            PrinozoPrintService.PosxPrintPaymentReceipt(response, saleOrder, false, 0);
                        }
                    }

                    if (App.UseEloPaypoint)
                    {
                        eloPaypointService.PrintPaymentReceipt(response, saleOrder,
                                 App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                    }
                    
                    // On the three Pax terminal types, a non-blank RecordNo marks a processed card
                    // transaction. It is reprinted through the terminal with purchase equal to
                    // subtotal plus tax (for example 20.00 + 1.60 = 21.60) and the order's tips as
                    // gratuity. Any other payment gets a text receipt built by
                    // PrintCashReceiptOnTerminal.
                    if(App.TerminalType == PaymentTerminalType.Pax_A_Series 
                       || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX 
                       || App.TerminalType == PaymentTerminalType.Pax_E_Series)
                    {
                        if (!string.IsNullOrWhiteSpace(response.TranResponse.RecordNo))
                        {
                            var request = new EMVSaleRequest(false);
                            request.Transaction.Amount.Purchase = saleOrder.SubtotalBeforeTax + saleOrder.SaleTax;
                            request.Transaction.Amount.Gratuity = saleOrder.Tips;

                            await cardPayment.PrintPaymentReceipt(request, response, false, saleOrder);
                        }
                        else
                        {
                            await PrintCashReceiptOnTerminal(saleOrder, lastPayment);
                        }
                    }

                    // The network printer is used only when neither POSX nor Elo Paypoint is
                    // enabled. Its errors are caught here, so they show their own toast and skip
                    // the outer message.
                    if (!App.UseEloPaypoint && !App.UsePOSX && !string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        try
                        {
                            if (lastPayment != null)
                            {
                                await PrinozoPrintService.PrintPaymentReceipt(App.ReceiptPrinterIpAddress, response, saleOrder, false, lastPayment.PaymentId);
                            }
                            else
                            {
                                await PrinozoPrintService.PrintPaymentReceipt(App.ReceiptPrinterIpAddress, response, saleOrder, false, 0);
                            }
                        }
                        catch (Exception ex)
                        {
                            deviceInfo.LongToast("Network printer unable to print: " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("unable to print last order: " + ex.Message);
            }

            IsBusy = false;
        }
        
        /// <summary>
        /// Builds the receipt as an ordered list of text lines for the card terminal's printer. The
        /// business header lines come first, then the order header, the items, the totals and the
        /// payment. Each content string starts with a \C marker, or pairs \L and \R around a label
        /// and its value.
        /// </summary>
        async Task PrintCashReceiptOnTerminal(SaleOrderDto saleOrder, PaymentDto payment)
        {
            PrintTextRequest printRequest = new PrintTextRequest();

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessName });

            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessAddress });
            }

            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessCityState });
            }

            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessPhone });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "" });
            // The heading uses the payment method upper-cased, so a "Cash" payment prints "CASH
            // RECEIPT".
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + payment.PaymentMethod.ToUpper() + " RECEIPT" });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\LOrder #:\\R" + saleOrder.OrderNumber });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LDate:\\R{0:d}", saleOrder.OrderDate) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LTime:\\R{0:hh:mm tt}", saleOrder.OrderDate) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });

            foreach (SaleOrderItemDto saleItem in saleOrder.SaleOrderItems)
            {
                // A quantity with a fractional part, such as 1.5, prints as given. Any other
                // quantity is printed after Math.Truncate.
                if (saleItem.Quantity - Math.Truncate(saleItem.Quantity) > 0)
                {
                    printRequest.PrintData.PrintLines.
                        Add(new PrintLine { content = string.Format("\\L{0}x {1}\\R{2:c}", saleItem.Quantity, saleItem.Name, saleItem.UnitPrice) });
                }
                else
                {
                    printRequest.PrintData.PrintLines.Add(new PrintLine
                    {
                        content = string.Format("\\L{0}x {1}\\R{2:c}", Math.Truncate(saleItem.Quantity), saleItem.Name, saleItem.UnitPrice)
                    });

                }

                if (!string.IsNullOrEmpty(saleItem.ProviderName))
                {
                    printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L tech: " + saleItem.ProviderName });
                }

                // Each modifier gets its own starred line under its item, after the optional tech
                // line.
                foreach (ModifierDto modifierItem in saleItem.Modifiers)
                {
                    printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L * " + modifierItem.Name });
                }
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            // The "Total" line shows the subtotal before tax. Tax and tips lines appear only when
            // positive, and the grand total appears only when it differs from that subtotal.
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LTotal:\\R{0:c}", saleOrder.SubtotalBeforeTax) });

            if (saleOrder.SaleTax > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LTax:\\R{0:c}", saleOrder.SaleTax) });
            }

            if (payment.Gratuity > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LTips:\\R{0:c}", payment.Gratuity) });
            }

            if (saleOrder.SubtotalBeforeTax != saleOrder.GrandTotal)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LGrand total:\\R{0:c}\n", saleOrder.GrandTotal) });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LPaid:\\R{0:c}", payment.Amount) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LTendered:\\R{0:c}", payment.Tender) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LChanged:\\R{0:c}", payment.Change) });

            // The line prints the order's BalanceDue itself, not the difference. For example, a
            // balance of 50.00 and a payment of 30.00 leave 20.00, which is positive, so 50.00 is
            // printed.
            if (saleOrder.BalanceDue - payment.Amount > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LBalance due:\\R{0:c}", saleOrder.BalanceDue) });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\CPrinted on {0}", DateTime.Now) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

            // Failures from the terminal printer are swallowed, so the reprint finishes without
            // any message.
            try
            {
                await cardPayment.PrintText(printRequest);
            }
            catch { }
        }
    }
}
