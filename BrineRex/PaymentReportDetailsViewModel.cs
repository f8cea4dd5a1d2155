/*
 * Loads a payment report for a date range and payment method from the Prinozo API, keeps it as a
 * newest-first collection, and lets the user pick, search, void and print payments. The
 * constructor stores the filter, starts the first load at once and keeps that task so printing can
 * wait for it. Picking a payment by id or search term sets ScannedPayment, whose setter calls back
 * to the view to offer tip adjustment. IsBusy is shared by loading and the text print, and it
 * makes a load that starts while another runs return at once.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using BrineRex.Payment;
using BrineRex.Interfaces;
using Autofac;
using BrineRex.Helpers;
using BrineRex.DtoModels;
using System.Collections.ObjectModel;
using System.Globalization;

namespace BrineRex
{
    class PaymentReportDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Callbacks set by the view; they are invoked directly with no null check, so the view
        /// must assign them before loads, selections, scans or prints can reach them.
        /// </summary>
        public Action DisplayPaymentTypeValue;
        public Action<string> DisplayPaymentAdjustOptions;
        public Action<string> DisplayNotification;
        public Action DiplayScanCodePage;

        private IDeviceInfo deviceInfo;
        private IEloPaypointService eloSrv;
        private ICardPayment paymentService;
        private string searchTerm;
        private DateTime startDate;
        private DateTime endDate;
        private string paymentMethod;
        private Dictionary<string, decimal> cardTypeRecord;
        private ObservableCollection<ReportPaymentDto> payments;
        private ReportPaymentDto scannedPayment;

        public PaymentReportDetailsViewModel(DateTime StartDate, DateTime EndDate, string paymentMethodParam)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            Title = "PAYMENT REPORTS";
            eloSrv = DependencyService.Get<IEloPaypointService>();
            // Reloads with the stored startDate, endDate and PaymentMethod; LoadPaymentTask is not
            // replaced by these reloads.
            LoadPaymentsCommand = new Command(async () => await LoadPayments());
            ScanCodeCommand = new Command(OnScanCode);
            CardTypeRecord = new Dictionary<string, decimal>();

            startDate = StartDate;
            endDate = EndDate;
            PaymentMethod = paymentMethodParam;
            // The first load starts here and its task is kept so OnProcessPrint can await it
            // before reading Payments.
            LoadPaymentTask = LoadPayments();
            PrintCommand = new Command(async () => await OnProcessPrint());
        }

        /// <summary>
        /// Clearing first means an id that matches nothing leaves no selection rather than the
        /// previous one; a match goes through the ScannedPayment setter and may open the adjust
        /// options.
        /// </summary>
        public void OnOpenOption(long paymentId)
        {
            ScannedPayment = null;
            var existingPayment = Payments.Where(x => x.PaymentId.Equals(paymentId)).FirstOrDefault();
            if (existingPayment != null)
                ScannedPayment = existingPayment;
        }

        private void OnScanCode(object obj)
        {
            DiplayScanCodePage();
        }

        public Task LoadPaymentTask { get; private set; }

        public async Task LoadPayments()
        {
            await ExecuteLoadPayments(startDate, endDate, PaymentMethod);
        }

        private async Task OnProcessPrint()
        {
            // Payments stays null if the first load failed, because the load's catch block never
            // assigns it, so printing stops here.
            await LoadPaymentTask;
            if (Payments == null)
                return;
            // The three PAX terminal types print through the card payment service; every other
            // terminal type falls back to the receipt printers.
            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_A_Series:
                    await paymentService.PrintPaymentReport(paymentMethod, Payments.ToList(), StartDate, EndDate);
                    break;
                case PaymentTerminalType.Pax_A_Series_EX:
                    await paymentService.PrintPaymentReport(paymentMethod, Payments.ToList(), StartDate, EndDate);
                    break;
                case PaymentTerminalType.Pax_E_Series:
                    await paymentService.PrintPaymentReport(paymentMethod, Payments.ToList(), StartDate, EndDate);
                    break;
                default:
                    await PrintOnReceiptPrinter();
                    break;
            }
        }

        private async Task PrintOnReceiptPrinter()
        {
            // The three checks are independent, so the report goes to each configured printer
            // (POSX, Elo and a network printer), and to none if nothing is configured.
            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintPaymentReport(PaymentMethod, Payments.ToList(), StartDate, EndDate, printFullReport: true);
            }
            if (App.UseEloPaypoint)
            {
                eloSrv.PrintPaymentReport(App.BusinessName, PaymentMethod, StartDate, EndDate, Payments.ToList(), isDuplicate: true);
            }
            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await PrinozoPrintService.PrintPaymentReport(App.ReceiptPrinterIpAddress, PaymentMethod, Payments.ToList(), StartDate, EndDate, printFullReport: true);
            }
        }

        /// <summary>
        /// The parameter shadows the scannedPayment field; only this argument is sent.
        /// </summary>
        internal async Task VoidPayment(ReportPaymentDto scannedPayment)
        {
            var prinozo = new PrinozoApi<PaymentDto>();

            // Only supervisors may void; their user name is sent as cancelledBy on the PUT.
            if (App.TerminalUser.IsSupervisor)
            {
                var response = await prinozo.PutAsync("payments?cancelledBy=" +  App.TerminalUser.UserName, scannedPayment.ToPaymentDto());
                // The reply is split on ';' and its second field is read as a saved-item count,
                // e.g. "ok;0" gives "0" and the failure toast, "ok;1" the success toast.
                var responseString = response.Split(';');
                var savedItemCount = responseString[1];

                if (savedItemCount == "0")
                {
                    deviceInfo.LongToast("Unable to void this payment");
                }
                else
                {
                    deviceInfo.LongToast("Payment cancelled");
                }
            }
            else
            {
                deviceInfo.ShortToast("Unauthorized Action. Please contact supervisor");
            }
        }

        public string SearchTerm
        {
            get { return searchTerm; }
            set { this.SetProperty(ref searchTerm, value); }
        }

        /// <summary>
        /// Matches the term exactly against each PaymentId's string form, so "1042" finds id 1042
        /// but " 1042" does not; the term is cleared after every non-empty search, found or not.
        /// </summary>
        internal void SearchPayment()
        {
            ScannedPayment = null;
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                var existingPayment = Payments.Where(x => SearchTerm.Equals(x.PaymentId.ToString())).FirstOrDefault();
                if (existingPayment != null)
                    ScannedPayment = existingPayment;
                SearchTerm = string.Empty;
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { this.SetProperty(ref startDate, value); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { this.SetProperty(ref endDate, value); }
        }

        public string PaymentMethod
        {
            get { return paymentMethod; }
            set { SetProperty(ref paymentMethod, value); }
        }

        public Dictionary<string, decimal> CardTypeRecord
        {
            get { return cardTypeRecord; }
            set { SetProperty(ref cardTypeRecord, value); }
        }

        public ObservableCollection<ReportPaymentDto> Payments
        {
            get { return payments; }
            set { SetProperty(ref payments, value); }
        }

        public ReportPaymentDto ScannedPayment
        {
            get { return scannedPayment; }
            set
            {
                // The adjust options open on every non-null assignment, even when the same payment
                // is set again; payments with zero or negative amounts, such as voids and refunds,
                // open nothing.
                SetProperty(ref scannedPayment, value);
                if (scannedPayment != null)
                {
                    if (scannedPayment.Amount > 0)
                        OpenAdjustTip(scannedPayment);
                }
            }
        }

        public Command LoadPaymentsCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }
        public Command PrintCommand { get; private set; }

        /// <summary>
        /// Builds a text receipt: the header lines, then three totals, then one line per payment in
        /// collection order, then blank lines to feed paper.
        /// </summary>
        private async Task ProcessSimpleConnectPrint()
        {
            IsBusy = true;
            var deviceInfo = DependencyService.Get<IDeviceInfo>();

            var printRequest = new PrintTextRequest();
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\CPAYMENT REPORT ({PaymentMethod.ToUpper()})" });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\CFrom: {StartDate:d} to : {EndDate:d})" });
            // Positive and negative amounts are summed apart, e.g. 20, 15 and -5 print AMOUNT 35,
            // VOID/REFUND -5 and NET PAYMENT 30, formatted in the current culture's currency.
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LAMOUNT:\\R{Payments.Where(x => x.Amount > 0).Sum(x => x.Amount):c}" });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LVOID/REFUND:\\R{Payments.Where(x => x.Amount < 0).Sum(x => x.Amount):c}" });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LNET PAYMENT:\\R{Payments.Sum(x => x.Amount):c}\n" });
            
            foreach (var item in Payments)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L#{item.InvoiceNo}\\R{item.Amount:c}" });
            }
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\n\n\n" });
            // A print error is shown to the user instead of being rethrown, so IsBusy is reset on
            // both paths.
            try
            {
                await paymentService.PrintText(printRequest);
                DisplayNotification("Report sent to printer");
            }
            catch (Exception exc)
            {
                DisplayNotification(exc.Message);
            }

            IsBusy = false;
        }

        private async Task ExecuteLoadPayments(DateTime startDate, DateTime endDate, string paymentMethod)
        {
            // A call made while any busy operation runs does nothing, so pressing reload during
            // the first load does not start a second request.
            if (IsBusy)
                return;

            IsBusy = true;      

            try
            {                
                var prinozo = new PrinozoApi<PaymentReportDto>();
                PaymentReportDto paymentReport = new PaymentReportDto();                

                // Controllers get all operators' payments; other users add OperatorId with their
                // own user name, so they see only theirs.
                if (App.TerminalUser.IsController)
                {
                    // Dates are sent as invariant yyyy-MM-dd with the time of day dropped, so the
                    // range covers whole days as the server reads them.
                    paymentReport = await prinozo.GetAsync($"paymentreports?StartDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&PaymentMethod={paymentMethod}");
                }
                else
                {
                    paymentReport = await prinozo.GetAsync($"paymentreports?StartDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&PaymentMethod={paymentMethod}&OperatorId={App.TerminalUser.UserName}");
                }

                // Replacing the whole collection raises a property change so bindings refresh;
                // ordering by Time puts the newest payment first.
                Payments = new ObservableCollection<ReportPaymentDto>(paymentReport.Payments.OrderByDescending(x => x.Time));
            }
            catch
            {
                DisplayNotification("Unable to load payment records");
            }

            IsBusy = false;
        }

        private void OpenAdjustTip(ReportPaymentDto p)
        {
            // Summary for the view, e.g. "#1001: $12.50", then the record number and terminal IP
            // on separate lines.
            var tranInfo = $"#{p.InvoiceNo}: {p.Amount:c}\nrecord: {p.RecordNo}{Environment.NewLine}IP: {p.TerminalIPAddress}";
            DisplayPaymentAdjustOptions(tranInfo);
        }
    }
}
