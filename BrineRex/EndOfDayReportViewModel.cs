/*
 * Loads an end-of-period sales report for a date range from the Prinozo API and sends it to
 * whichever outputs the app settings turn on, or to email. The constructor sets up the commands
 * and starts a first load right away, keeping that task in OnloadReportTask so callers can await
 * it. Printing and email read EndOfDayReport, so they do nothing until a load has succeeded. The
 * owner supplies the DisplayNotification and SendEmail delegates, which this class calls directly.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Autofac;

namespace BrineRex
{
    public class EndOfDayReportViewModel : BaseViewModel
    {
        IEloPaypointService eloSrv;
        ICardPayment paymentService;

        IDeviceInfo deviceInfo;

        public EndOfDayReportViewModel()
        {
            // deviceInfo and eloSrv come from Xamarin's DependencyService, while the card payment
            // service comes from the Autofac container on App.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            Title = "END OF PERIOD";
            eloSrv = DependencyService.Get<IEloPaypointService>();
            LoadReportCommand = new Command(async () => await OnLoadReport());
            PrintCommand = new Command(async () => await OnPrint());
            PrintSummaryCommand = new Command(async () => await OnPrintSummary());
            SendEmailCommand = new Command(OnSendEmail);
            // RunReportCommand and LoadReportCommand run the same load, and each reads the current
            // StartDate and EndDate.
            RunReportCommand = new Command(async () => await OnLoadReport());
            // Both dates are set before the constructor's load starts, because OnLoadReport reads
            // them; the load is started but not awaited here.
            StartDate = EndDate = DateTime.Today;
            OnloadReportTask = OnLoadReport();
        }

        private void OnSendEmail(object obj)
        {
            if (EndOfDayReport == null)
                return;

            // EmailContentService builds the email lines from the date range and report, and
            // SendEmail hands them to the owner.
            SendEmail(EmailContentService.GetEndEndOfPeriodReport(StartDate, EndDate, EndOfDayReport));
        }

        /// <summary>
        /// Prints a summary, passing false to each printer. The checks do not exclude each other,
        /// so a device with several outputs enabled prints once on each.
        /// </summary>
        private async Task OnPrintSummary()
        {
            if (EndOfDayReport == null)
                return;

            if (App.UsePOSX)
                PrinozoPrintService.PosxPrintEndOfDayReport(EndOfDayReport, StartDate, EndDate, false);

            if (App.UseEloPaypoint)
                eloSrv.PrintEndOfDayReport(App.BusinessName, StartDate, EndDate, EndOfDayReport);

            if (!String.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                await PrinozoPrintService.PrintEndOfDayReport(App.ReceiptPrinterIpAddress, EndOfDayReport, StartDate,
                    EndDate, false);

            // Pax terminals also print through ProcessSimpleConnectPrint; with false it sends only
            // the header and the print time.
            if(new [] {PaymentTerminalType.Pax_A_Series, PaymentTerminalType.Pax_A_Series_EX, PaymentTerminalType.Pax_E_Series}.Contains(App.TerminalType))
                await ProcessSimpleConnectPrint(false);
        }

        /// <summary>
        /// Prints the full report, passing true to each output, on the same outputs as the summary.
        /// </summary>
        private async Task OnPrint()
        {
            if (EndOfDayReport == null)
                return;

            if (App.UsePOSX)
                PrinozoPrintService.PosxPrintEndOfDayReport(EndOfDayReport, StartDate, EndDate, true);

            if (App.UseEloPaypoint)
                eloSrv.PrintEndOfDayReport(App.BusinessName, StartDate, EndDate, EndOfDayReport, true);

            // The network printer and the Dejavoo_Vega terminal are alternatives: the terminal
            // prints only when there is no printer address or PRINOZO merchant receipts are turned
            // off.
            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                await PrinozoPrintService.PrintEndOfDayReport(App.ReceiptPrinterIpAddress, EndOfDayReport, StartDate,
                    EndDate, true);
            else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                await paymentService.PrintEndOfDayRepport(EndOfDayReport, StartDate, EndDate);

            if(new [] {PaymentTerminalType.Pax_A_Series, PaymentTerminalType.Pax_A_Series_EX, PaymentTerminalType.Pax_E_Series}.Contains(App.TerminalType))
                await ProcessSimpleConnectPrint(true);
        }

        public Task OnloadReportTask { get; private set; }


        private async Task OnLoadReport()
        {
            // The default DateTime falls in year 1, and its text then holds "0001"; in that case
            // the start date becomes today at midnight.
            if (StartDate.ToString().Contains("0001"))
                StartDate = DateTime.Today;

            if (EndDate.ToString().Contains("0001"))
            {
                // An unset end date becomes one minute before tomorrow, so a load on a given day
                // runs from 00:00 to 23:59 of that day.
                EndDate = DateTime.Today.AddDays(1).AddMinutes(-1);
            }
            await ExecuteLoadReport(StartDate, EndDate);
            // The toast appears after every load, including one that failed, because
            // ExecuteLoadReport handles its own exceptions.
            deviceInfo.ShortToast("End of day report loaded. Ready to print");
        }

        #region Properties
        private DateTime startDate;

        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }
        private DateTime endDate;

        public DateTime EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }
        private EndOfDayReportDto endOfDayReport;

        public EndOfDayReportDto EndOfDayReport
        {
            get { return endOfDayReport; }
            set { SetProperty(ref endOfDayReport, value); }
        }

        public Command LoadReportCommand { get; private set; }
        public Command PrintCommand { get; private set; }
        public Command PrintSummaryCommand { get; private set; }
        public Command SendEmailCommand { get; private set; }
        public Command RunReportCommand { get; private set; }

        #endregion

        private async Task ExecuteLoadReport(DateTime startDate, DateTime endDate)
        {
            // IsBusy is cleared after the try/catch, so it resets after both a success and a
            // caught failure.
            IsBusy = true;
            var restfulCrud = new PrinozoApi<EndOfDayReportDto>();
            try
            {
                // The dates and times go into the query in the invariant sortable format, so the
                // server parses them the same way on every device culture.
                EndOfDayReport = await restfulCrud.GetAsync($"EndOfDayReports?startDate={startDate.ToString("s", CultureInfo.InvariantCulture)}&endDate={endDate.ToString("s", CultureInfo.InvariantCulture)}");
            }
            catch (Exception ex)
            {
                // On failure EndOfDayReport is cleared, so the print and email commands do
                // nothing until a later load succeeds.
                EndOfDayReport = null;
                DisplayNotification("Unable to load report.");
            }
            IsBusy = false;
        }


        /// <summary>
        /// Set by the owning page to show a message. It is used for load failures and for terminal
        /// print errors.
        /// </summary>
        public Action<string> DisplayNotification;

        /// <summary>
        /// Set by the owning page; it receives the email lines built from the loaded report.
        /// </summary>
        public Action<List<string>> SendEmail;

        /// <summary>
        /// Builds a list of text lines for the payment terminal and sends it with PrintText. The
        /// backslash codes at the start of lines are passed to the terminal as they are. A summary
        /// holds the business name, title, date range and print time. A full report adds sales,
        /// payment and technician sections.
        /// </summary>
        async Task ProcessSimpleConnectPrint(bool printFullReport)
        {
            IsBusy = true;
            var deviceInfo = DependencyService.Get<IDeviceInfo>();

            var requestData = new PrintTextRequest();
            requestData.PrintData.PrintLines.Add(new PrintLine{ content = $"\\C{App.BusinessName}"});
            requestData.PrintData.PrintLines.Add(new PrintLine { content = "\\CEND OF PERIOD REPORT" });
            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\CFROM: {StartDate:d}  TO: {EndDate:d}" });
            requestData.PrintData.PrintLines.Add(new PrintLine { content = " " });


            if (printFullReport) {
                requestData.PrintData.PrintLines.Add(new PrintLine { content = "\\CSALES REPORT" });
                // The :c format uses the device's current culture for the currency symbol and
                // decimals.
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSales:\\R{EndOfDayReport.SaleReport.Sales:c}" });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSales Tax:\\R{EndOfDayReport.SaleReport.SaleTax:c}" });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTips:\\R{EndOfDayReport.SaleReport.Tips:c}" });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LDiscount:\\R{EndOfDayReport.SaleReport.Discount:c}" });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTOTAL:\\R{EndOfDayReport.SaleReport.GrandTotal:c}\n" });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LCASH BACK:\\R{EndOfDayReport.SaleReport.Cashback:c}\n" });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = " " });
                requestData.PrintData.PrintLines.Add(new PrintLine { content = "\\CPAYMENT REPORT" });
                // The net amount adds NetAmount over every payment method; for example, cash 50
                // and card 120 print 170.
                requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LNET AMOUNT:\\R{EndOfDayReport.PaymentReport.Sum(x=>x.NetAmount):c}\n" });
                foreach (var report in EndOfDayReport.PaymentReport) {
                    // A payment method with a null name prints as a blank heading line.
                    var paymentMethod = report.PaymentMethod?.ToUpper() ?? "";
                    requestData.PrintData.PrintLines.Add(new PrintLine { content = $"{paymentMethod}" });
                    requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LReceived:\\R{report.TotalSales:c}" });
                    requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LRefunded:\\R{report.TotalReturns:c}" });
                    requestData.PrintData.PrintLines.Add(new PrintLine { content = " " });
                }

                // The technician section is added only when the app requires technicians and the
                // provider sales total is above zero.
                if (App.TechRequired && EndOfDayReport.ProviderReport.SalesAmount > 0) {
                    requestData.PrintData.PrintLines.Add(new PrintLine { content = "\\CTECHNICIAN REPORT\n" });

                    foreach (var report in EndOfDayReport.ProviderReport.ProviderReports) {
                        // Technicians whose payable is zero or negative are left out of the
                        // section.
                        if (report.Payable > 0) {
                            requestData.PrintData.PrintLines.Add(new PrintLine { content = "\\LTechnician: " + report.ProviderName?.ToUpper() });
                            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSales:\\R{report.Sales:c}" });
                            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LCommission:\\R{report.Commission:c}" });
                            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTips:\\R{report.Tips:c}" });
                            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LPayable:\\R{report.Payable:c}\n" });
                        }

                    }
                }
            }

            // The print time uses the device's local clock in 12-hour format.
            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\\CPrinted:{DateTime.Now:MM/dd/yyyy hh:mm tt}"});
            requestData.PrintData.PrintLines.Add(new PrintLine { content = $"\n\n\n" });

            try
            {
                // Terminal errors are shown through DisplayNotification rather than thrown, and
                // IsBusy is reset afterwards.
                await paymentService.PrintText(requestData);
            }
            catch (Exception ex) {
                DisplayNotification(ex.Message);
            }
            IsBusy = false;
        }

        
    }
}
