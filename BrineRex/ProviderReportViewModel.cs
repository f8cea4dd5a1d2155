/*
 * Backs a provider report screen. Construction sets unset dates to today and loads the provider
 * list, which gets a leading "All Providers" entry when the server returns any providers. Running
 * a report loads either whole-business totals or one provider's report and order items, then that
 * provider's work records, into bindable properties the page observes. Printing sends the loaded
 * ProviderReport to each printer or terminal the App settings enable, and the PAX path builds its
 * own text from OrderItems or the per-day sales. SelectedProvider, StartDate, EndDate and
 * ProviderReport are the shared state, so a report is loaded before it is printed.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    class ProviderReportViewModel : BaseViewModel
    {
        ICardPayment paymentService;

        /// <summary>
        /// Both callbacks are invoked without a null check: DisplayNotification by the loaders'
        /// catch blocks and the PAX print path, and DisplayEditOption by the SelectedRecord setter.
        /// The owner therefore assigns them before those can run.
        /// </summary>
        internal Action<string> DisplayNotification;
        internal Action<ProviderWorkRecordDto> DisplayEditOption;

        IEloPaypointService eloSrv;

        IDeviceInfo deviceInfo;

        public ProviderReportViewModel()
        {
            // The payment service comes from the Autofac container, while the Elo and device
            // services come from Xamarin's DependencyService; all three are resolved once and
            // reused.
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            Title = "SERVER/TECH REPORTS";
            eloSrv = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            OrderItems = new ObservableCollection<SaleOrderItemDto>();
            LoadOrdersCommand = new Command(async () => await OnLoadReport());
            LoadWorkRecordCommand = new Command(async () => await OnLoadWorkRecords());
            PrintCommand = new Command(async () => await OnPrint());
            PrintSummaryCommand = new Command(async () => await OnPrintSummary());
            // The report runs first, then the work records, so one run refreshes both lists for
            // the current provider and dates.
            this.RunReportCommand = new Command(async () => await this.OnLoadAllReports());
            // The provider load starts here without being awaited; its task is kept so callers can
            // await it before using ProviderList.
            this.CorrectDateLoadProvidersTask = CorrectDateLoadProviders();
        }

        private async Task OnLoadAllReports()
        {
            try
            {
                await this.OnLoadReport();
                await this.OnLoadWorkRecords();
            }
            catch (Exception ex)
            {
                // The loaders catch their own failures, so this toast only shows what escapes
                // them, and it is shown long, unlike the print paths' short toasts.
                this.deviceInfo.LongToast(ex.Message);
            }
        }

        /// <summary>
        /// Summary print. POSX and Elo Paypoint are independent and can both fire; the network
        /// receipt printer takes precedence over the Dejavoo terminal, and the PAX path runs in
        /// addition to whichever of those ran. Any failure is shown as a short toast, as in OnPrint.
        /// </summary>
        private async Task OnPrintSummary()
        {
            try
            {


            if (App.UsePOSX)
            {
                // The summary passes false where OnPrint passes true, and Elo also gets false
                // instead of App.ReportVeryDetailed; this call is made without await.
                PrinozoPrintService.PosxPrintProviderReport(SelectedProvider.Name, ProviderReport, StartDate, EndDate, false);
            }

            if (App.UseEloPaypoint)
            {
                eloSrv.PrintProviderReport(App.BusinessName, StartDate, EndDate, ProviderReport, SelectedProvider.Name, false, false);
            }

            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
            {
                await PrinozoPrintService.PrintProviderSignOutReport(App.ReceiptPrinterIpAddress, SelectedProvider.Name, ProviderReport, StartDate, EndDate, false);
            }
            else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
            {
                await paymentService.PrintProviderSignOutReport(SelectedProvider.Name, ProviderReport, StartDate, EndDate, false);
            }

            if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX  || App.TerminalType == PaymentTerminalType.Pax_E_Series )
            {
                await ProcessSimpleConnectPrint(printFullReport: false);
            }
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }

        }

        internal async Task Signout()
        {          

            // A single timestamp, taken before the request, becomes the record's EndTime.
            var time = DateTime.Now;

            PrinozoApi<ProviderWorkRecordDto> PrinozoSrv = new PrinozoApi<ProviderWorkRecordDto>();

            // The PUT carries the provider Id, its pass code and the end time.
            string response = await PrinozoSrv.PutAsync("ProviderWorkRecords", new ProviderWorkRecordDto
            {
                ProviderId = SelectedProvider.Id,
                EndTime = time,
                PassCode = SelectedProvider.PassCode
            });

            // Success is judged by the response text: a body containing "out" in any case counts.
            // Its quote marks are removed for the toast, and both the report and the work records
            // are reloaded; any other body is ignored silently.
            if (response.ToLower().Contains("out"))
            {
                deviceInfo.ShortToast(response.Replace("\"", ""));

                await OnLoadReport();
                await OnLoadWorkRecords();
            }
        }

        private async Task OnPrint()
        {
            try
            {
                // This uses the same routing as OnPrintSummary but with the full flag true, and
                // Elo gets App.ReportVeryDetailed for its detail level.
                if (App.UsePOSX)
                {
                    PrinozoPrintService.PosxPrintProviderReport(SelectedProvider.Name, ProviderReport, StartDate, EndDate, true);
                }

                if (App.UseEloPaypoint)
                {
                    eloSrv.PrintProviderReport(App.BusinessName, StartDate, EndDate, ProviderReport, SelectedProvider.Name, true, App.ReportVeryDetailed);
                }

                // The network receipt printer wins over the Dejavoo terminal, so only one of the
                // two prints.
                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                {
                    await PrinozoPrintService.PrintProviderSignOutReport(
                    App.ReceiptPrinterIpAddress,
                    SelectedProvider.Name,
                    ProviderReport,
                    StartDate,
                    EndDate, true);
                }
                else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                {
                    await paymentService.PrintProviderSignOutReport(
                    SelectedProvider.Name,
                    ProviderReport,
                    StartDate,
                    EndDate, true);
                }

                // PAX terminals print from text built here, which reads OrderItems for the full
                // report.
                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series )
                {
                    await ProcessSimpleConnectPrint(true);
                }
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }
        }

        #region properties
        ObservableCollection<ProviderDto> providerList;
        public ObservableCollection<ProviderDto> ProviderList
        {
            get { return providerList; }
            set { SetProperty(ref providerList, value); }
        }

        ProviderDto selectedProvider;
        public ProviderDto SelectedProvider
        {
            get { return selectedProvider; }
            set
            {
                SetProperty(ref selectedProvider, value);
            }
        }

        DateTime startDate;
        public DateTime StartDate { get => startDate; set => SetProperty(ref startDate, value); }

        DateTime endDate;
        public DateTime EndDate { get => endDate; set => SetProperty(ref endDate, value); }

        ProviderReportDto providerReport;
        public ProviderReportDto ProviderReport { get => providerReport; set => SetProperty(ref providerReport, value); }

        ObservableCollection<ProviderWorkRecordDto> providerWordRecords;
        public ObservableCollection<ProviderWorkRecordDto> ProviderWorkRecords { get => providerWordRecords; set => SetProperty(ref providerWordRecords, value); }

        ProviderWorkRecordDto selectedRecord;
        public ProviderWorkRecordDto SelectedRecord
        {
            get => selectedRecord;
            set
            {
                SetProperty(ref selectedRecord, value);

                // The guard checks the provider, not the record, so while a provider is selected a
                // cleared selection still reaches DisplayEditOption with null.
                if (selectedProvider != null)
                    DisplayEditOption(selectedRecord);
            }
        }

        ObservableCollection<SaleOrderItemDto> orderItems;
        public ObservableCollection<SaleOrderItemDto> OrderItems
        {
            get { return orderItems; }
            set { SetProperty(ref orderItems, value); }
        }

        #endregion

        #region commands
        public Command LoadOrdersCommand { get; private set; }
        public Command LoadWorkRecordCommand { get; private set; }
        public Command PrintCommand { get; private set; }
        public Command PrintSummaryCommand { get; private set; }
        public Command RunReportCommand { get; private set; }

        private async Task OnLoadWorkRecords()
        {
            // Only the date part is sent, so the end date is moved on one day: an end date of the
            // 10th goes out as toDate the 11th.
            if (SelectedProvider != null)
                await ExecuteLoadWorkRecordByProvider(SelectedProvider.Id, StartDate, EndDate.AddDays(1));
        }

        private async Task OnLoadReport()
        {
            if (SelectedProvider != null)
            {
                // The sentinel entry inserted by ExecuteLoadProviders is recognised only by this
                // name, since its Id is left at its default.
                if (SelectedProvider.Name == "All Providers")
                {
                    await ExecuteLoadOrders(StartDate, EndDate);
                }
                else
                {
                    await ExecuteLoadOrdersByProvider(SelectedProvider.Id, StartDate, EndDate, true);
                }
            }
        }
        #endregion

        async Task ExecuteLoadWorkRecordByProvider(long id, DateTime startDate, DateTime endDate)
        {
            // IsBusy is cleared after the try/catch, so a failed load still ends the busy state.
            IsBusy = true;

            try
            {
                PrinozoApi<List<ProviderWorkRecordDto>> PrinozoSrv = new PrinozoApi<List<ProviderWorkRecordDto>>();
                // Dates go out as invariant yyyy-MM-dd, so the query does not depend on the device
                // culture.
                var results = await PrinozoSrv.GetAsync($"ProviderWorkRecords?providerId={id}&fromDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&toDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");
                
                // A null result becomes an empty collection, so the bound list never holds null
                // after a successful call.
                if (results != null)
                    ProviderWorkRecords = new ObservableCollection<ProviderWorkRecordDto>(results);
                else
                    ProviderWorkRecords = new ObservableCollection<ProviderWorkRecordDto>();
            }
            catch
            {
                DisplayNotification("Unable to load login records.");
            }

            IsBusy = false;
        }

        async Task ExecuteLoadOrdersByProvider(long id, DateTime startDate, DateTime endDate, bool showDetails)
        {
            IsBusy = true;

            try
            {
                PrinozoApi<ProviderReportDto> PrinozoSrv = new PrinozoApi<ProviderReportDto>();
                // Restaurant businesses get isRestaurant=true appended; the business type check is
                // a case-sensitive substring match.
                if (App.BusinessType.Contains("Restaurant"))
                {
                    // Unlike the other queries, these dates are interpolated with the current
                    // culture's default DateTime format, time included.
                    ProviderReport = await PrinozoSrv.GetAsync($"providers/{id}?Start={startDate.Date}&End={endDate.Date}&isRestaurant=true");
                }
                else
                {
                    ProviderReport = await PrinozoSrv.GetAsync($"providers/{id}?Start={startDate.Date}&End={endDate.Date}");
                }
                // If the request throws, neither ProviderReport nor OrderItems is replaced, so the
                // previous report stays shown.
                OrderItems = new ObservableCollection<SaleOrderItemDto>(ProviderReport.OrderItems);
            }
            catch
            {
                DisplayNotification("Unable to load sale orders. Max loads 90 days");
            }

            IsBusy = false;
        }

        async Task ExecuteLoadOrders(DateTime startDate, DateTime endDate)
        {
            IsBusy = true;

            try
            {
                PrinozoApi<ProviderReportWrapper> PrinozoSrv = new PrinozoApi<ProviderReportWrapper>();
                // Only the wrapper's sales, tip and commission amounts are used: OrderItems is
                // reset to empty, and the report's other fields keep their defaults.
                var results = await PrinozoSrv.GetAsync($"providers?StartDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");
                List<SaleOrderItemDto> orderItems = new List<SaleOrderItemDto>();
                OrderItems = new ObservableCollection<SaleOrderItemDto>(orderItems);

                // Filled before it is set: the page reads the report when it changes, not its fields.
                ProviderReport = new ProviderReportDto { Sales = results.SalesAmount, Tips = results.TipAmount, Commission = results.CommissionAmount };
            }
            catch
            {
                DisplayNotification("Unable to load sale orders.");
            }

            IsBusy = false;
        }

        public Task CorrectDateLoadProvidersTask { get; private set; }

        async Task CorrectDateLoadProviders()
        {
            // An unset DateTime is the year-1 minimum; its string form is checked for that year
            // and replaced with today. At construction both dates are unset, so the screen opens
            // on today to today.
            if (StartDate.ToString().Contains("0001"))
            {
                StartDate = DateTime.Today;
            }

            if (EndDate.ToString().Contains("0001"))
            {
                EndDate = DateTime.Today;
            }

            // Providers load only after the dates are fixed, within the task the constructor
            // stores.
            await ExecuteLoadProviders();
        }

        async Task ExecuteLoadProviders()
        {
            IsBusy = true;

            try
            {
                PrinozoApi<List<ProviderDto>> PrinozoSrv = new PrinozoApi<List<ProviderDto>>();
                var results = await PrinozoSrv.GetAsync("providers");

                // A null or empty result leaves ProviderList as it was, which is null on the first
                // load.
                if (results != null && results.Count > 0)
                {
                    // The entry OnLoadReport matches by name for the report of every provider.
                    results.Insert(0, new ProviderDto { Name = "All Providers" });
                    ProviderList = new ObservableCollection<ProviderDto>(results);
                }
            }
            catch
            {
                // On failure the list holds one placeholder. Its name is not the sentinel, so
                // running a report with it takes the single-provider path with a default Id.
                this.ProviderList = new ObservableCollection<ProviderDto>(
                    new List<ProviderDto>() { new ProviderDto() { Name = "No provider found", Phone = "" } });
            }

            IsBusy = false;
        }


        async Task ProcessSimpleConnectPrint(bool printFullReport)
        {

            // IsBusy stays true while the lines are built and is cleared only after the send.
            IsBusy = true;
            DependencyService.Get<IDeviceInfo>();


            var printRequest = new Payment.PrintTextRequest();


            // In these verbatim strings the backslash markers reach the terminal unchanged, as
            // literal backslash sequences.
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\CTECH/SERVER: {SelectedProvider.Name}" });

            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\CFROM {StartDate:d} TO {EndDate:d}" });

            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@" " });

            // The full report lists each order item with its pre-tax subtotal, adding tip and
            // supply-cost lines only when they are above zero; the summary lists the report's
            // per-day sales instead.
            if (printFullReport)
            {
                foreach (SaleOrderItemDto item in OrderItems)
                {
                    printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\L{item.Name}\R{item.SubtotalBeforeTax:c}" });

                    if (item.Tip > 0)
                        printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\L **Tips**:\R{item.Tip:c}" });

                    if (item.StandardCost > 0)
                        printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\L --Supply Cost--:\R{item.StandardCost:c}" });


                }
            }
            else
            {
                // This is a regular string: \\L yields the same marker as the verbatim lines,
                // while \n is a real newline.
                printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = "\\LSALE BY DAY:\n" });

                foreach (DaySaleReport daysale in ProviderReport.DaySaleReports)
                {
                    printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LDate: {daysale.Date:MM/dd/yyyy}" });
                    printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LSales:\R{daysale.Subtotal:c}" });
                    // Tax and tip lines appear only when above zero.
                    if (daysale.SaleTax > 0)
                        printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LSales Tax:\R{daysale.SaleTax:c}" });

                    if (daysale.Tip > 0)
                        printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LTip:\R{daysale.Tip:c}" });

                    // The Total line appears only when the grand total exceeds the subtotal: a
                    // subtotal of 100.00 with a grand total of 108.00 prints it, and equal amounts
                    // skip it.
                    if (daysale.Grandtotal > daysale.Subtotal)
                        printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\L** Total **:\R{daysale.Grandtotal:c}" });

                    printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = "\n" });
                }
            }


            // Both modes end with the report totals, formatted as currency in the device's current
            // culture.
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = "\n" });
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LSALES:\R{ProviderReport.Sales:c}" });
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LSUPPLY COST:\R{ProviderReport.StandardCost:c}" });
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LCOMMISSION:\R{ProviderReport.Commission:c}" });
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LTIPS:\R{ProviderReport.Tips:c}" });
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $@"\LPAYABLE:\R{ProviderReport.Payable:c}" });
            printRequest.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = "\n\n\n" });

            try
            {
                // Only the send is guarded here, and its failure goes to DisplayNotification;
                // errors while building the lines reach the caller's catch and its toast.
                await this.paymentService.PrintText(printRequest);
            }
            catch (Exception ex)
            {
                DisplayNotification(ex.Message);
            }
            IsBusy = false;
        }

    }
}
