/*
 * Backs a sales report screen. It loads a report for a date range from the salereports endpoint,
 * lists its orders newest first, opens options for a selected order, cancels orders, reprints
 * receipts, and prints the report in full or as a summary to every printer the App settings
 * enable. The constructor builds the commands and starts the first load. Changing StartDate,
 * EndDate or IsViewDetails re-queries RunReportCommand (and PrintCommand for IsViewDetails).
 * SaleReport holds the last loaded report and is the source for SaleOrders and for every print
 * path. IsBusy is set and cleared around each server or printer call.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class SaleReportViewModel : BaseViewModel
    {

        /// <summary>
        /// Callbacks that the view must assign before they fire, because they are invoked without
        /// null checks. DisplayOrderOptions receives a two-line summary of the order and the
        /// order's Id.
        /// </summary>
        public Action<string, long> DisplayOrderOptions;
        public Action<string> DisplayNotification;
        public Action DiplayScanCodePage;
        /// <summary>
        /// eloSrv and deviceInfo come from Xamarin DependencyService and paymentService from the
        /// Autofac container. Each is resolved once in the constructor and reused by the print and
        /// reprint paths.
        /// </summary>
        private IEloPaypointService eloSrv;
        private IDeviceInfo deviceInfo;
        private ICardPayment paymentService;

        public SaleReportViewModel()
        {
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            Title = "SALE REPORTS";
            eloSrv = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            SaleOrders = new ObservableCollection<ReportSaleOrderDto>();

            // All commands are created before OnLoadOrders runs below. That call can assign
            // StartDate and EndDate, whose setters call RunReportCommand.ChangeCanExecute, which
            // would throw on a null command.
            LoadOrdersCommand = new Command(
                   async () => await OnLoadOrders(),
                   () => true);

            PrintCommand = new Command(
            async (x) => await OnPrint(),
            CanPrintFull);

            PrintSummaryCommand = new Command(
                   async (x) => await OnPrintSummary());

            ScanCodeCommand = new Command(OnScanCode);


            RunReportCommand = new Command(
            async (x) => await OnLoadOrders(),
            CanRunReport);

            // The first load starts here without being awaited. Callers can await OnLoadOrderTask
            // to know when SaleReport and SaleOrders are filled or the failure has been reported.
            OnLoadOrderTask = OnLoadOrders();
        }

        /// <summary>
        /// The full print adds one line per order, and it is enabled only while IsViewDetails is
        /// true. The IsViewDetails setter re-queries this check.
        /// </summary>
        private bool CanPrintFull(object arg)
        {
            return this.IsViewDetails;
        }

        /// <summary>
        /// With details on, the range may span at most ten days, compared with the time of day
        /// included. An end exactly ten days after the start passes; one second later fails.
        /// Without details, any range is allowed.
        /// </summary>
        private bool CanRunReport(object arg)
        {
            if (this.IsViewDetails)
            {
                return (this.IsViewDetails && StartDate.AddDays(10) >= EndDate);
            }
            else
            {
                return true;
            }
        }

        private void OnScanCode(object obj)
        {
            DiplayScanCodePage.Invoke();
        }

        /// <summary>
        /// Summary print: the same printer outputs as OnPrint, with the full-report flag false. The
        /// outputs are independent, so several can run one after another. Unlike OnPrint, the
        /// network printer is used whenever an IP address is set, without checking
        /// UseNetworkPrinter.
        /// </summary>
        private async Task OnPrintSummary()
        {
            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintSaleOrderReport(this.SaleReport, StartDate, EndDate, false);
            }
            if (App.UseEloPaypoint)
            {
                eloSrv.PrintSaleOrderReport(App.BusinessName, StartDate, EndDate, SaleReport, false);
            }
            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await PrinozoPrintService.PrintSaleOrderReport(App.ReceiptPrinterIpAddress, this.SaleReport, StartDate, EndDate, false);
            }
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                    App.TerminalType == PaymentTerminalType.Pax_E_Series ||
                        App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
            {
                await ProcessSimpleConnectPrint(false);
            }
        }

        /// <summary>
        /// Full print: every enabled output gets the report with the full-report flag true. The
        /// network printer also requires UseNetworkPrinter, and PAX terminals print through
        /// ProcessSimpleConnectPrint.
        /// </summary>
        private async Task OnPrint()
        {
            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintSaleOrderReport(this.SaleReport, StartDate, EndDate, true);
            }
            if (App.UseEloPaypoint)
            {
                eloSrv.PrintSaleOrderReport(App.BusinessName, StartDate, EndDate, SaleReport, true);
            }
            if (App.UseNetworkPrinter && !string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await PrinozoPrintService.PrintSaleOrderReport(App.ReceiptPrinterIpAddress, this.SaleReport, StartDate, EndDate, true);
            }
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                    App.TerminalType == PaymentTerminalType.Pax_E_Series ||
                        App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
            {
                await ProcessSimpleConnectPrint(true);
            }


        }

        public Task OnLoadOrderTask { get; private set; }

        /// <summary>
        /// A DateTime that was never set holds the default value, whose text contains year 0001.
        /// Such a bound becomes today, so the first load covers the current day. The assignment
        /// goes through the setter, so RunReportCommand is re-queried.
        /// </summary>
        async Task OnLoadOrders()
        {
            if (StartDate.ToString().Contains("0001"))
            {
                this.StartDate = DateTime.Today;
            }
            if (EndDate.ToString().Contains("0001"))
            {
                this.EndDate = DateTime.Today;
            }
            await ExecuteLoadOrders(StartDate, EndDate, IsViewDetails);
        }

        /// <summary>
        /// The list is reloaded with the current dates and detail flag even when ExecuteCancelOrder
        /// returned early because IsBusy was already set.
        /// </summary>
        public async Task CancelPendingOrder(long orderId)
        {
            await ExecuteCancelOrder(orderId);
            await this.OnLoadOrders();
        }

        /// <summary>
        /// Both commands depend on this flag, so their CanExecute is re-evaluated on every
        /// assignment.
        /// </summary>
        public bool IsViewDetails
        {
            get { return isViewDetails; }
            set
            {
                SetProperty(ref isViewDetails, value);
                RunReportCommand.ChangeCanExecute();
                PrintCommand.ChangeCanExecute();
            }
        }
        bool isViewDetails;

        public string SearchTerm
        {
            get { return searchTerm; }
            set { SetProperty(ref searchTerm, value); }
        }
        string searchTerm;

        /// <summary>
        /// Picks the first order in the displayed list whose OrderNumber equals the term exactly.
        /// Assigning it through SelectedSaleOrder opens the order options unless the order is
        /// cancelled. An empty term or no match leaves the selection unchanged.
        /// </summary>
        internal void SearchSaleOrder()
        {
            if (!string.IsNullOrEmpty(this.SearchTerm))
            {
                var saleOrder = this.SaleOrders.Where(x => this.SearchTerm.Equals(x.OrderNumber)).FirstOrDefault();

                if (saleOrder != null)
                {
                    this.SelectedSaleOrder = saleOrder;
                }
            }
        }

        /// <summary>
        /// Placeholder {4} is the line break, so the text reads "Created By: X   Table: Y", then on
        /// the next line "Paid: …   Balance Due: …". The amounts are formatted as currency in the
        /// current culture.
        /// </summary>
        void OpenOrderOptions(ReportSaleOrderDto s)
        {
            this.DisplayOrderOptions.Invoke(string.Format("Created By: {0}   Table: {1}{4}" +
                                        "Paid: {2:c}   Balance Due: {3:c}",
                                    s.CreatedBy,
                                    s.TableName, 
                                    s.PaidAmount,
                                    s.BalanceDue,
                                    Environment.NewLine), s.Id);
        }

        /// <summary>
        /// CanRunReport compares StartDate with EndDate, so both setters re-query RunReportCommand.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                SetProperty(ref startDate, value);
                RunReportCommand.ChangeCanExecute();
            }
        }
        DateTime startDate;

        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                SetProperty(ref endDate, value);
                RunReportCommand.ChangeCanExecute();
            }
        }
        DateTime endDate;

        public SaleReportDto SaleReport
        {
            get { return saleReport; }
            set { SetProperty(ref saleReport, value); }
        }
        SaleReportDto saleReport;

        public ObservableCollection<ReportSaleOrderDto> SaleOrders
        {
            get { return saleOrders; }
            set { SetProperty(ref saleOrders, value); }
        }
        ObservableCollection<ReportSaleOrderDto> saleOrders;

        /// <summary>
        /// A null assignment is ignored, so the selection can't be cleared. The options callback
        /// runs on every non-null set, even for the same order. Status is compared
        /// case-insensitively with "cancelled", and cancelled orders open nothing.
        /// </summary>
        public ReportSaleOrderDto SelectedSaleOrder
        {
            get { return selectedSaleOrder; }
            set
            {
                if (value != null)
                {
                    SetProperty(ref selectedSaleOrder, value);
                    if (!selectedSaleOrder.Status.ToLower().Equals("cancelled"))
                        OpenOrderOptions(selectedSaleOrder);
                }
            }
        }
        ReportSaleOrderDto selectedSaleOrder;

        public Command LoadOrdersCommand { get; private set; }
        public Command PrintCommand { get; private set; }
        public Command PrintSummaryCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }
        public Command RunReportCommand { get; private set; }

        /// <summary>
        /// Rebuilds the list from SaleReport.SaleOrders in the order the server sent. Unlike
        /// ExecuteLoadOrders, it applies no sorting.
        /// </summary>
        public void RefreshSaleOrderList()
        {
            if (this.SaleReport != null)
                this.SaleOrders = new ObservableCollection<ReportSaleOrderDto>(this.SaleReport.SaleOrders);
        }

        /// <summary>
        /// No IsBusy guard here, so overlapping loads can both run. showDetails is appended through
        /// bool's ToString, giving "True" or "False".
        /// </summary>
        async Task ExecuteLoadOrders(DateTime startDate, DateTime endDate, bool showDetails)
        {
            try
            {
                var api = new PrinozoApi<SaleReportDto>();

                IsBusy = true;

                // Only the date part of each bound is sent, formatted as an invariant ISO date
                // so the server parses it the same way on every device culture.
                var resp = await api.GetAsync("salereports?StartDate=" + Uri.EscapeDataString(startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) + "&EndDate=" + Uri.EscapeDataString(endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) + "&ShowDetails=" + showDetails);

                // Assigned even when the response is null, which clears the report that the print
                // paths read.
                this.SaleReport = resp;

                IsBusy = false;

                // On a null report, SaleOrders keeps the previous list.
                if (this.SaleReport != null)
                {
                    // Orders are shown newest first, and the full SimpleConnect print follows this
                    // same order.
                    this.SaleOrders = new ObservableCollection<ReportSaleOrderDto>(this.SaleReport.SaleOrders.OrderByDescending(x => x.OrderDate));
                }
            }
            catch(Exception e)
            {
                // If GetAsync throws, SaleReport and SaleOrders keep their earlier values.
                IsBusy = false;
                DisplayNotification("Unable to load sale orders.");
            }
        }

        /// <summary>
        /// Fetches the order by id, then prints through each enabled output in turn: POSX, Elo, the
        /// Dejavoo terminal or network printer, and PAX. One call can therefore print on several
        /// devices. Any exception clears IsBusy and shows its message as a long toast.
        /// </summary>
        public async Task ReprintReceiptAsync(long id)
        {
            try
            {
                var api = new PrinozoApi<SaleOrderDto>();

                IsBusy = true;

                var order = await api.GetAsync($"saleorders/{id}");
                if (order != null)
                {
                    // Card payments are those whose PaymentMethod contains "BankCard". Each one
                    // gets its own payment receipt after the paid receipt on the POSX, Elo and
                    // network-printer paths.
                    var cardPayments = order.Payments.Where(x => x.PaymentMethod.Contains("BankCard")).ToList();
                    if (App.UsePOSX)
                    {
                        await PrinozoPrintService.PosxPrintPaidReceiptAsync(order);
                        if (cardPayments.Any())
                        {
                            foreach (var p in cardPayments)
                            {
                                // The stored payment fields are copied into an EMVSaleResponse so
                                // the receipt printers can format a reprint like a live
                                // transaction response. CardHolder is filled from ProcessData.
                                EMVSaleResponse response = new EMVSaleResponse();
                                response.CmdResponse.CmdStatus = p.ServerCmdStatus;
                                response.TranResponse.RecordNo = p.RecordNo;
                                response.TranResponse.Date = p.ServerDate;
                                response.TranResponse.Time = p.ServerTime;
                                response.TranResponse.InvoiceNo = p.InvoiceNo;
                                response.TranResponse.OperatorID = p.OperatorId;
                                response.TranResponse.AuthCode = p.AuthCode;
                                response.TranResponse.AcctNo = p.AcctNo;
                                response.TranResponse.CardType = p.CardType;
                                response.TranResponse.EntryMethod = p.EntryMethod;
                                response.TranResponse.Amount.Authorize = p.Amount;
                                response.TranResponse.Amount.Gratuity = p.Gratuity;
                                response.TranResponse.Amount.CashBack = p.Cashback;
                                response.TranResponse.TranCode = p.TranCode;
                                response.TranResponse.CardHolder = p.ProcessData;
                                response.TranResponse.OperatorID = p.OperatorId;
                                response.TranResponse.TerminalID = p.TerminalId;
                                PrinozoPrintService.PosxPrintPaymentReceipt(response, order, false, p.PaymentId);
                            }
                        }
                    }
                    if (App.UseEloPaypoint)
                    {
                        eloSrv.PrintPaidReceipt(order, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                        if (cardPayments.Any())
                        {
                            foreach (var p in cardPayments)
                            {
                                EMVSaleResponse response = new EMVSaleResponse();
                                response.CmdResponse.CmdStatus = p.ServerCmdStatus;
                                response.TranResponse.RecordNo = p.RecordNo;
                                response.TranResponse.Date = p.ServerDate;
                                response.TranResponse.Time = p.ServerTime;
                                response.TranResponse.InvoiceNo = p.InvoiceNo;
                                response.TranResponse.OperatorID = p.OperatorId;
                                response.TranResponse.AuthCode = p.AuthCode;
                                response.TranResponse.AcctNo = p.AcctNo;
                                response.TranResponse.CardType = p.CardType;
                                response.TranResponse.EntryMethod = p.EntryMethod;
                                response.TranResponse.Amount.Authorize = p.Amount;
                                response.TranResponse.Amount.Gratuity = p.Gratuity;
                                response.TranResponse.Amount.CashBack = p.Cashback;
                                response.TranResponse.TranCode = p.TranCode;
                                response.TranResponse.CardHolder = p.ProcessData;
                                response.TranResponse.OperatorID = p.OperatorId;
                                response.TranResponse.TerminalID = p.TerminalId;
                                eloSrv.PrintPaymentReceipt(response, order, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                            }
                        }
                    }
                    // Dejavoo terminals print a single paid receipt and no per-card receipts. The
                    // network printer is used when an IP address is set and
                    // PrintPRINOZOMerchantReceipt is on; otherwise the terminal prints the
                    // customer receipt.
                    if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega ||
                        App.TerminalType == PaymentTerminalType.Dejavoo_P_Series)
                    {
                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                        {
                            await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);
                        }
                        else
                        {
                            await paymentService.PrintCustomerReceipt(order);
                        }
                    }
                    else if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                    {
                        // The network-printer path for other terminal types. It is the only
                        // reprint path that also copies Surcharge into the rebuilt response.
                        await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);
                        if (cardPayments.Any())
                        {
                            foreach (var p in cardPayments)
                            {
                                EMVSaleResponse response = new EMVSaleResponse();
                                response.CmdResponse.CmdStatus = p.ServerCmdStatus;
                                response.TranResponse.RecordNo = p.RecordNo;
                                response.TranResponse.Date = p.ServerDate;
                                response.TranResponse.Time = p.ServerTime;
                                response.TranResponse.InvoiceNo = p.InvoiceNo;
                                response.TranResponse.OperatorID = p.OperatorId;
                                response.TranResponse.AuthCode = p.AuthCode;
                                response.TranResponse.AcctNo = p.AcctNo;
                                response.TranResponse.CardType = p.CardType;
                                response.TranResponse.EntryMethod = p.EntryMethod;
                                response.TranResponse.Amount.Authorize = p.Amount;
                                response.TranResponse.Amount.Gratuity = p.Gratuity;
                                response.TranResponse.Amount.CashBack = p.Cashback;
                                response.TranResponse.Amount.Surcharge = p.Surcharge;
                                response.TranResponse.TranCode = p.TranCode;
                                response.TranResponse.CardHolder = p.ProcessData;
                                response.TranResponse.OperatorID = p.OperatorId;
                                response.TranResponse.TerminalID = p.TerminalId;

                                await PrinozoPrintService.PrintPaymentReceipt(App.ReceiptPrinterIpAddress, response, order, false, p.PaymentId);
                            }
                        }
                    }
                    // PAX terminals print through the POSLink receipt, using a freshly resolved
                    // ICardPayment rather than the paymentService field.
                    if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                        App.TerminalType == PaymentTerminalType.Pax_E_Series ||
                            App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                    {
                        await PrinozoPrintService.PrintPoslinkPaidReceipt(App.IoCContainer.Resolve<ICardPayment>(), order);
                    }
                }
                else
                {
                    deviceInfo.ShortToast("Couldn't find the order");
                }
                IsBusy = false;
            }
            catch(Exception e)
            {
                IsBusy = false;
                deviceInfo.LongToast(e.Message);
            }
        }

        /// <summary>
        /// Returns without doing anything while another operation holds IsBusy. The server's text
        /// response is shown to the user as a toast.
        /// </summary>
        async Task ExecuteCancelOrder(long orderId)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            string response = string.Empty;
            try
            {
                var api = new PrinozoApi<string>();

                response = await api.DeleteAsync($"saleorders/{orderId}");

                // Runs only after DeleteAsync returns without throwing. The order number in the
                // log text is taken from SelectedSaleOrder.
                await LogHelpers.PostLogAsync("** Cancelled order #" + SelectedSaleOrder.OrderNumber);

                deviceInfo.ShortToast("Server response: " + response);
             
            }
            catch(Exception e)
            {
                deviceInfo.ShortToast("Error: " + e.Message);
            }
            // Placed after the try/catch so that IsBusy is cleared on both the success and the
            // error path.
            IsBusy = false;

        }

        /// <summary>
        /// Builds a plain-text report as PrintTextRequest lines and sends it through
        /// paymentService.PrintText, which PAX terminals use. The header and totals always print.
        /// The body is either one line per order or per-day blocks, depending on printFullReport.
        /// </summary>
        async Task ProcessSimpleConnectPrint(bool printFullReport)
        {
            if (SaleReport == null)
            {
                DisplayNotification("No report loaded.");
                return;
            }

            IsBusy = true;

            IDeviceInfo devInfo = DependencyService.Get<IDeviceInfo>();

            PrintTextRequest req = new PrintTextRequest();
            // Verbatim strings keep the backslash prefixes literally, and these codes are passed
            // through for the terminal's print format to interpret. Dates use the short date
            // pattern of the current culture.
            req.PrintData.PrintLines.Add(new PrintLine() { content = @"\CSALES REPORT" });
            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\CFROM {StartDate:d} TO {EndDate:d}" });
            req.PrintData.PrintLines.Add(new PrintLine() { content = "   " });
            // SaleReport is checked for null at the start, so a failed load returns before
            // IsBusy is set.
            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LSALES: \R{SaleReport.Sales:c}" });
            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LTAX:\R{SaleReport.SaleTax:c}" });
            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LTIPS:\R{SaleReport.Tips:c}" });
            // A regular string is used here, so "\\L" yields the same "\L" text as the verbatim
            // lines, while "\n" adds a real line break that leaves a blank line after the totals.
            req.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTOTAL:\\R{SaleReport.GrandTotal:c}\n" });

            if (printFullReport)
            {
                // Uses the displayed SaleOrders, newest first. Orders whose Status starts with
                // "Cancelled" are skipped; this check is case-sensitive, unlike the one in
                // SelectedSaleOrder.
                foreach (var o in SaleOrders.Where(x => !x.Status.StartsWith("Cancelled")).ToList())
                {
                    req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\L{o.OrderDate:d} : {o.OrderNumber}\R{o.GrandTotal:c}" });
                }
            }
            else
            {
                // Days with an OrderCount of zero are left out. For example, a report with three
                // days, one of them empty, prints two blocks of six lines each.
                if (SaleReport.DaySaleReports.Any())
                {
                    req.PrintData.PrintLines.Add(new PrintLine() { content = "\\LSALES BY DAY\n" });
                    foreach (var d in SaleReport.DaySaleReports)
                    {
                        if (d.OrderCount > 0)
                        {
                            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\L{d.Date:d}" });
                            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LOrder count:\R{d.OrderCount}" });
                            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LSales:\R{d.Subtotal:c}" });
                            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LSales Tax:\R{d.SaleTax:c}" });
                            req.PrintData.PrintLines.Add(new PrintLine() { content = $@"\LTips:\R{d.Tip:c}" });
                            req.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTotal:\\R{d.Grandtotal:c}\n" });
                        }
                    }
                }
            }

            // A print failure is shown through DisplayNotification and not rethrown, so IsBusy is
            // cleared either way.
            try
            {
                await paymentService.PrintText(req);
                DisplayNotification($"Report sent to printer");
            }
            catch (Exception e)
            {
                DisplayNotification($"{e.Message}");
            }


            
            IsBusy = false;
        }
    }
}
