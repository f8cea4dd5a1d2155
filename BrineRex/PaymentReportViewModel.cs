/*
 * Runs a payment report screen and the card-terminal operations behind it. It loads payment
 * records for a date range from the backend API, shows terminal transactions, opens the terminal's
 * own functions, and closes the card batch. The view plugs in through the public Action delegates,
 * which show notifications, confirmations and transaction details. Closing a batch takes two
 * steps. OnBatchSummaryAndClose checks for pending orders, fetches and prints a summary and calls
 * ConfirmBatching; the view then calls Batching, which closes the batch, prints the result and
 * emails it. IsBusy is set around each long-running call.
 */
namespace BrineRex
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Autofac;
    using DtoModels;
    using Helpers;
    using Interfaces;
    using Models;
    using Payment;
    using Xamarin.Forms;

    class PaymentReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Callbacks supplied by the view. None is checked for null here, so each must be assigned
        /// before any path that calls it runs. For example, DisplayShowDetailConfirm is called from
        /// the SelectedPayment setter.
        /// </summary>
        public Action<string> DisplayShowDetailConfirm;
        public Action<string> DisplayNotification;
        public Action<DisplayTransResponse> DisplayTrans;
        /// <summary>
        /// Receives the message text, the batch number and the G-series flag. The last two match
        /// the parameters that Batching takes to finish the close.
        /// </summary>
        public Action<string, string, bool> ConfirmBatching;

        public readonly IDeviceInfo deviceInfo;
        private IOpenAppService openApp;
        private IEloPaypointService eloSrv;
        private ICardPayment paymentService;
        private PrinozoDatabase sqliteDatabase;

        DateTime startDate;
        DateTime endDate;
        bool settlementButtonVisible;
        bool terminalFunctionVisible;
        ObservableCollection<PaymentReportDto> payments;
        PaymentReportDto selectedPayment;

        public PaymentReportViewModel()
        {
            // The card payment service comes from the Autofac container, and the device services
            // come from the Xamarin DependencyService. Each is resolved once for this view model.
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            sqliteDatabase = new PrinozoDatabase();
            Title = "PAYMENT REPORTS";

            deviceInfo = DependencyService.Get<IDeviceInfo>();
            openApp = DependencyService.Get<IOpenAppService>();
            eloSrv = DependencyService.Get<IEloPaypointService>();
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                App.TerminalType == PaymentTerminalType.Pax_A_Series_NP)
            {
                SettlementButtonVisible = true;
                TerminalFunctionVisible = true;
            }
            else
            {
                SettlementButtonVisible = true;
                TerminalFunctionVisible = true;
            }

            Payments = new ObservableCollection<PaymentReportDto>();
            // Xamarin's Command evaluates CanBatchSummaryAndClose when it is bound, and again only
            // when ChangeCanExecute is called. Whether the user is a controller is therefore read
            // at those moments, not on every tap.
            BatchSummaryCommand = new Command(async x => await OnBatchSummaryAndClose(), CanBatchSummaryAndClose);
            TerminalFunctionCommand = new Command(async x => await OnTerminalFunction(), CanTerminalFunction);
            RunReportCommand = new Command(async () => await OnLoadPayments());

            // OnStart writes the backing fields directly, so no property-changed notification is
            // raised for the initial dates.
            OnStart();
        }

        /// <summary>
        /// Routes by terminal type. Only Pax A and E series use transno, as the reference number of
        /// the lookup. Pax A NP only gets a notice. Every other type, including Pax_A_Series_EX and
        /// Pax_AR_Series, calls the payment service's terminal functions.
        /// </summary>
        internal async Task OnTerminalFunction(string transno = "")
        {
            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_A_Series:
                case PaymentTerminalType.Pax_E_Series:
                    try
                    {
                        await DisplayTransactions(transno);
                    }
                    catch (Exception exp)
                    {
                        DisplayNotification(exp.Message);
                    }
                    break;
                case PaymentTerminalType.Pax_A_Series_NP:
                    DisplayNotification("Please use payment app");
                    break;
                default:
                    // In this branch IsBusy is cleared after the try/catch, so an exception from
                    // the service does not leave the screen busy.
                    IsBusy = true;
                    bool isGSeries = false;
                    // Compares enum names as strings; this gives the same result as comparing the
                    // values, provided the names are distinct.
                    if (App.TerminalType.ToString() == Payment.PaymentTerminalType.Exadigm_G_Series.ToString())
                    {
                        isGSeries = true;
                    }

                    try
                    {
                        await paymentService.TerminalFunctions(isGSeries);
                        // On Pax AR terminals the call is handled by a separate payment app, so
                        // focus is handed back to this app afterwards.
                        if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                        {
                            openApp.ReturnToPRINOZOFromPaymentApp();
                        }
                    }
                    catch (Exception exp)
                    {
                        DisplayNotification(exp.Message);
                    }

                    IsBusy = false;
                    break;
            }
        }

        bool CanTerminalFunction(object arg)
        {
            return true;
        }

        /// <summary>
        /// Both requests ask for credit card sales. An empty or null transno leaves RefNum unset,
        /// while a given transno is sent as RefNum to look up that one transaction.
        /// </summary>
        async Task DisplayTransactions(string transno = "")
        {
            DisplayTransRequest request;
            if (string.IsNullOrEmpty(transno))
            {
                request = new DisplayTransRequest { TransType = (int)TransactionType.Sale, EDCType = (int)EDCType.Credit, CardType = (int)CardType.BLANK_CardType, PaymentType = (int)PaymentType.Card };
            }
            else
            {
                request = new DisplayTransRequest { TransType = (int)TransactionType.Sale, EDCType = (int)EDCType.Credit, CardType = (int)CardType.BLANK_CardType, PaymentType = (int)PaymentType.Card, RefNum = transno };
            }
            DisplayTransResponse response = await paymentService.DisplayTransaction(request);
            DisplayTrans(response);
        }

        /// <summary>
        /// Same lookup as DisplayTransactions, but it takes a numeric transaction number and
        /// converts it to a string for RefNum.
        /// </summary>
        async Task ViewTransaction(int transNo)
        {
            var request = new DisplayTransRequest { TransType = (int)TransactionType.Sale, EDCType = (int)EDCType.Credit, CardType = (int)CardType.BLANK_CardType, PaymentType = (int)PaymentType.Card, RefNum = transNo.ToString() };
            DisplayTransResponse response = await paymentService.DisplayTransaction(request);
            DisplayTrans(response);
        }

        bool CanBatchSummaryAndClose(object arg)
        {
            return App.TerminalUser.IsController;
        }

        /// <summary>
        /// Refuses to start a close while orders are pending, then asks the terminal for the batch
        /// summary. It prints the summary to every configured output and passes it to
        /// ConfirmBatching. A failed or unrecognised summary status still reaches ConfirmBatching,
        /// with a plain prompt and an empty batch number.
        /// </summary>
        async Task OnBatchSummaryAndClose()
        {
            IsBusy = true;
            var api = new PrinozoApi<SaleReportDto>();
            // The STANDALONE and NATIVE checks are not exclusive. A business type containing both
            // words runs both checks, each of which can return early.
            if (App.BusinessType.ToUpper().Contains("STANDALONE"))
            {
                var pendingOrders = sqliteDatabase.GetPendingSaleOrders();
                if (pendingOrders != null && pendingOrders.Any())
                {
                    deviceInfo.ShortToast("You need to clear out pending orders");
                    IsBusy = false;
                    return;
                }
            }

            // For NATIVE businesses, any Pending order in today's server report blocks the close
            // unless its table name contains CATER in any letter case. For example, a pending
            // order at table "Catering 2" is skipped, while one at "T5", or one with no table
            // name, stops the close.
            if (App.BusinessType.ToUpper().Contains("NATIVE"))
            {
                try
                {
                // Start and end are both today's date in invariant yyyy-MM-dd form, so the report
                // covers only the current day.
                SaleReportDto saleReport = await api.GetAsync($"salereports?StartDate={DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&ShowDetails=true");
                foreach (ReportSaleOrderDto order in saleReport.SaleOrders)
                {
                    if (order.Status == "Pending")
                    {
                        if (!string.IsNullOrEmpty(order.TableName))
                        {
                            if (order.TableName.ToUpper().Contains("CATER"))
                            {
                                continue;
                            }
                            else
                            {
                                deviceInfo.ShortToast("You need to clear out pending orders");
                                IsBusy = false;
                                return;
                            }
                        }
                        else
                        {
                            deviceInfo.ShortToast("You need to clear out pending orders");
                            IsBusy = false;
                            return;
                        }
                    }
                }
                }
                catch (Exception exp)
                {
                    // A failed report request aborts the close rather than letting it go ahead
                    // without the pending-order check.
                    DisplayNotification(exp.Message);
                    IsBusy = false;
                    return;
                }
            }

            bool isGSeries = false;
            if (App.TerminalType.ToString() == PaymentTerminalType.Exadigm_G_Series.ToString())
            {
                isGSeries = true;
            }

            var summaryRequest = new BatchSummaryRequest();

            try
            {
                BatchSummaryResponse response = await paymentService.BatchSummary(summaryRequest, isGSeries);
                if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                {
                    openApp.ReturnToPRINOZOFromPaymentApp();
                }
                // A status of "Success" or "000000" counts as success; the comparison is exact and
                // case-sensitive. Any other status, or an empty one, falls through to the generic
                // confirmation.
                if (!string.IsNullOrEmpty(response.CmdResponse.CmdStatus))
                {
                    if (response.CmdResponse.CmdStatus.Equals("Success") || response.CmdResponse.CmdStatus.Equals("000000"))
                    {
                        string summaryMsg = string.Empty;
                        if (!string.IsNullOrEmpty(response.BatchSummary.BatchNo))
                        {
                            summaryMsg += "Batch #: " + response.BatchSummary.BatchNo + Environment.NewLine;
                        }

                        // Each block is added only when it is relevant. Sales and debit returns
                        // are tested on a nonzero amount, and credit returns on a positive count.
                        // For example, credit sales of 0 and debit sales of 12.50 produce only the
                        // debit lines. {0:c} formats amounts in the current culture's currency.
                        if (response.BatchSummary.CreditPurchaseAmount != 0.00M)
                        {
                            summaryMsg += string.Format("Credit sale count: {0}{1}", response.BatchSummary.CreditPurchaseCount, Environment.NewLine);
                            summaryMsg += string.Format("Credit sale amount: {0:c}{1}", response.BatchSummary.CreditPurchaseAmount, Environment.NewLine);
                        }

                        if (response.BatchSummary.DebitPurchaseAmount != 0.00M)
                        {
                            summaryMsg += string.Format("Debit sale count: {0}{1}", response.BatchSummary.DebitPurchaseCount, Environment.NewLine);
                            summaryMsg += string.Format("Debit sale amount: {0:c}{1}", response.BatchSummary.DebitPurchaseAmount, Environment.NewLine);
                        }

                        if (response.BatchSummary.CreditReturnCount > 0)
                        {
                            summaryMsg += string.Format("Credit return count: {0}{1}", response.BatchSummary.CreditReturnCount, Environment.NewLine);
                            summaryMsg += string.Format("Credit return amount: {0:c}{1}", response.BatchSummary.CreditReturnAmount, Environment.NewLine);
                        }

                        if (response.BatchSummary.DebitReturnAmount != 0.00M)
                        {
                            summaryMsg += string.Format("Debit return count: {0}{1}", response.BatchSummary.DebitReturnCount, Environment.NewLine);
                            summaryMsg += string.Format("Debit return amount: {0:c}{1}", response.BatchSummary.DebitReturnAmount, Environment.NewLine);
                        }

                        summaryMsg += Environment.NewLine;
                        summaryMsg += string.Format("Batch item count: {0}{1}", response.BatchSummary.BatchItemCount, Environment.NewLine);
                        summaryMsg += string.Format("Total: {0:c}{1}", response.BatchSummary.NetBatchTotal, Environment.NewLine);

                        // These printer targets are independent, so one, several or none may print
                        // the same report.
                        if (App.UsePOSX)
                        {
                            PrinozoPrintService.POSXPrintBatchReport(response);
                        }

                        if (App.UseEloPaypoint)
                        {
                            eloSrv.PrintBatchReport(response);
                        }

                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            await PrinozoPrintService.PrintBatchReport(App.ReceiptPrinterIpAddress, response);
                        }

                        // The batch number from the summary goes back to the view, so Batching can
                        // close that specific batch.
                        ConfirmBatching(summaryMsg, response.BatchSummary.BatchNo, isGSeries);
                    }
                    else
                    {
                        ConfirmBatching("Are you sure to close batch?", "", isGSeries);
                    }
                }
                else
                {
                    ConfirmBatching("Are you sure to close batch?", "", isGSeries);
                }
            }
            catch (Exception exp)
            {
                DisplayNotification(exp.Message);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Sends a batch close for the number confirmed by the user, with the current user as
        /// operator. On success it prints the result, emails it and shows a summary; otherwise it
        /// shows the terminal's text response.
        /// </summary>
        public async Task Batching(string batchno, bool isGSeries)
        {
            var batchCloseRequest = new BatchCloseRequest();
            batchCloseRequest.Admin.BatchNo = batchno;
            batchCloseRequest.Admin.OperatorID = App.UserName;

            try
            {
                IsBusy = true;
                BatchCloseResponse batchCloseResponse = await paymentService.BatchClose(batchCloseRequest, isGSeries);
                if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                {
                    openApp.ReturnToPRINOZOFromPaymentApp();
                }
                // The success test is a case-insensitive substring check, so statuses such as
                // "APPROVED" or "Success" both pass.
                if (!string.IsNullOrEmpty(batchCloseResponse.CmdResponse.CmdStatus) &&
                    (batchCloseResponse.CmdResponse.CmdStatus.ToUpper().Contains("APPROV") ||
                    batchCloseResponse.CmdResponse.CmdStatus.ToUpper().Contains("SUCCESS")))
                {
                    string closeMsg = string.Empty;
                    closeMsg = "Closing complete.\nBatch #: " + batchCloseResponse.BatchClose.BatchNo + "\n";
                    closeMsg += "Status: " + batchCloseResponse.CmdResponse.TextResponse + "\n";
                    closeMsg += string.Format("Trans: {0}\n", batchCloseResponse.BatchClose.BatchItemCount);
                    closeMsg += string.Format("Net mount: {0:c}", batchCloseResponse.BatchClose.NetBatchTotal);

                    // The inner try keeps print or email failures apart from the close itself.
                    // Their message is appended to the success text, and the finally block still
                    // displays that text.
                    try
                    {
                        if (App.UsePOSX)
                        {
                            PrinozoPrintService.POSXPrintBatchCloseReport(batchCloseResponse);
                        }

                        if (App.UseEloPaypoint)
                        {
                            eloSrv.PrintBatchCloseReport(batchCloseResponse);
                        }

                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            await PrinozoPrintService.PrintBatchCloseReport(App.ReceiptPrinterIpAddress, batchCloseResponse);
                        }

                        // The first line becomes the email subject in EmailGenericContentAsync, so
                        // it must stay first.
                        List<string> lines = new List<string>();
                        lines.Add(string.Format("Batch Close Report {0:MM/dd/yyyy}", DateTime.Today));
                        lines.Add(string.Format("Close batch on {0}", DateTime.Now));
                        lines.Add("Status: " + batchCloseResponse.CmdResponse.TextResponse);
                        lines.Add("Batch #: " + batchCloseResponse.BatchClose.BatchNo);
                        lines.Add(string.Format("Batch trans: {0}", batchCloseResponse.BatchClose.BatchItemCount));
                        lines.Add(string.Format("Net mount: {0:c}", batchCloseResponse.BatchClose.NetBatchTotal));
                        await EmailGenericContentAsync(lines);
                    }
                    catch (Exception exp0)
                    {
                        closeMsg += exp0.Message;
                    }
                    finally
                    {
                        DisplayNotification(closeMsg);
                    }
                }
                else
                {
                    DisplayNotification("Terminal response: " + batchCloseResponse.CmdResponse.TextResponse);
                }
            }
            catch (Exception exp)
            {
                DisplayNotification("Batch Close Error: " + exp.Message);
            }
            finally
            {
                // Clears IsBusy on every path, including after a failed close.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Issues a GET to the appointments endpoint and discards the response. Only the request's
        /// effect on the server matters.
        /// </summary>
        public async Task AppointmentRemindAsync()
        {
            var api = new PrinozoApi<UserLogDto>();
            string url = $"appointments?smsUser=SMS_USER_PLACEHOLDER";
            await api.GetAsync(url);
        }

        async Task OnLoadPayments()
        {
            // Uses the currently bound StartDate and EndDate and always requests details.
            await ExecuteLoadPayments(StartDate, EndDate, true);
        }

        void OnStart()
        {
            startDate = DateTime.Today;
            endDate = DateTime.Today;
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
            set { SetProperty(ref this.startDate, value); }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
            set { SetProperty(ref this.endDate, value); }
        }

        public bool SettlementButtonVisible
        {
            get { return settlementButtonVisible; }
            set { SetProperty(ref settlementButtonVisible, value); }
        }

        public bool TerminalFunctionVisible
        {
            get { return terminalFunctionVisible; }
            set { SetProperty(ref terminalFunctionVisible, value); }
        }

        public ObservableCollection<PaymentReportDto> Payments
        {
            get { return this.payments; }
            set { SetProperty(ref this.payments, value); }
        }

        public PaymentReportDto SelectedPayment
        {
            get { return selectedPayment; }
            // The confirmation is not tied to SetProperty's result, so it fires whenever a
            // non-null payment is assigned, even if the same one is assigned again.
            set
            {
                SetProperty(ref selectedPayment, value);
                if (selectedPayment != null)
                {
                    DisplayShowDetailConfirm("showing " + selectedPayment.PaymentMethod + " payments");
                }
            }
        }

        public Command BatchSummaryCommand { get; private set; }

        public Command TerminalFunctionCommand { get; private set; }

        public Command RunReportCommand { get; private set; }

        /// <summary>
        /// Controllers get every operator's payments. Other users get only their own, through the
        /// OperatorId filter. Only the date parts are sent, and showDetails is interpolated as True
        /// or False.
        /// </summary>
        async Task ExecuteLoadPayments(DateTime startDate, DateTime endDate, bool showDetails)
        {
            try
            {
                List<PaymentReportDto> items = new List<PaymentReportDto>();
                var api = new PrinozoApi<List<PaymentReportDto>>();

                IsBusy = true;
                if (App.TerminalUser.IsController)
                {
                    items = await api.GetAsync($"paymentreports?StartDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&ShowDetails={showDetails}");
                }
                else
                {
                    items = await api.GetAsync($"paymentreports?StartDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&ShowDetails={showDetails}&OperatorId={App.TerminalUser.UserName}");
                }

                // A new collection is assigned, not the old one refilled, so the Payments setter
                // raises a change notification. If the request fails, the previous list stays in
                // place.
                Payments = new ObservableCollection<PaymentReportDto>(items);
            }
            catch
            {
                // Any failure, whether network or parsing, is reduced to a single generic message.
                DisplayNotification("Unable to load payment records");
            }

            IsBusy = false;
        }

        /// <summary>
        /// Sends nothing when BusinessEmail is null or empty. Otherwise the first line becomes the
        /// subject, and every line, the first included, is appended to Body after a newline.
        /// </summary>
        public async Task EmailGenericContentAsync(List<string> content)
        {
            if (!string.IsNullOrEmpty(App.BusinessEmail))
            {
                List<string> lines = content;
                EmailDto message = new EmailDto();
                message.EmailAddress = App.BusinessEmail;
                // An empty list gives an empty subject and leaves Body unchanged. With a null or
                // empty Body, ["A","B"] gives subject "A" and body "\nA\nB".
                message.Subject = lines.FirstOrDefault() ?? "";
                foreach (string line in lines)
                {
                    message.Body += "\n" + line;
                }

                var api = new PrinozoApi<EmailDto>();
                await api.PostAsync("EmailService", message);
            }
        }
    }
}
