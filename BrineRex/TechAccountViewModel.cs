/*
 * A provider's report screen. It loads that provider's report for a date range from the cloud
 * service, and the provider's untipped sale orders from the local SQLite database, into bindable
 * properties. It can also print the report as a full or summary version to each enabled output.
 * The owning page assigns the three actions and binds the commands. Loading, sign-out and add-tip
 * call back into the page through those actions, and the print paths read whichever ProviderReport
 * was loaded last.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace BrineRex
{
    /// <summary>
    /// Holds the current date range, the last provider report, its order items and the untipped
    /// orders, and replaces these together on each load.
    /// </summary>
    public class TechAccountViewModel : CartBaseViewModel
    {
        #region variables.

        /// <summary>
        /// Fetched through DependencyService and only called when App.UseEloPaypoint is set.
        /// </summary>
        IEloPaypointService eloSrv;
        IDeviceInfo deviceInfo;
        /// <summary>
        /// Resolved from the Autofac container and used only to send text to PAX terminals.
        /// </summary>
        ICardPayment paymentService;

        /// <summary>
        /// Its Id drives loading, its Name fills titles and print headers, and its PassCode goes
        /// with the sign-out request.
        /// </summary>
        private ProviderDto _provider;
        DateTime startDate;
        DateTime endDate;
        /// <summary>
        /// Replaced on each load, and null when the cloud service returns nothing; the print paths
        /// read this value.
        /// </summary>
        ProviderReportDto providerReport;
        SaleOrderItemDto selectedSaleItem;
        ObservableCollection<SaleOrderItemDto> orderItems;
        ObservableCollection<SaleOrderDto> saleOrders;

        #endregion

        #region actions

        /// <summary>
        /// These are invoked without a null check, so the page must assign them before it selects
        /// an item, before a load can fail and before it adds a tip.
        /// </summary>
        internal Action<string> AccessSaleOrderByOrderNumber;
        internal Action<string> DisplayNotification;
        /// <summary>
        /// Receives only the order's bank card payments, together with the order itself.
        /// </summary>
        internal Action<System.Collections.Generic.List<PaymentDto>, SaleOrderDto> DisplayAddTip;

        #endregion

        #region constructors.

        public TechAccountViewModel(ProviderDto provider)
        {
            _provider = provider;
            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            // A null name concatenates as an empty string, so the title becomes "'s REPORTS"; the
            // name "x" gives "X's REPORTS".
            Title = provider.Name?.ToUpper() + "'s REPORTS";
            eloSrv = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            OrderItems = new ObservableCollection<SaleOrderItemDto>();

            // Both LoadOrdersCommand and RunReportCommand reload with the current dates;
            // RunReportCommand also shows any exception as a long toast.
            LoadOrdersCommand = new Command(async () => await OnLoadReport());
            PrintCommand = new Command(async () => await OnPrint());
            PrintSummaryCommand = new Command(async () => await OnPrintSummary());
            RunReportCommand = new Command(async () => await OnLoadAllReports());

            AddtipCommand = new Command<SaleOrderDto>(async (SaleOrderDto s) => await OnAddtipAsync(s));

            // A fixed 180 units is reserved for other content; a screen height of 800 gives 620.
            ScrollViewHeight = App.ScreenHeight - 180;
            // This must run before the first load so that the range is not the default DateTime.
            CorrectDate();

            // Starts the first load without awaiting it and keeps the running task.
            LoadOrdersTask = OnLoadReport();

        }

        private async Task OnAddtipAsync(SaleOrderDto saleOrder)
        {
            // The match is a case-sensitive substring test on "BankCard"; when nothing matches, no
            // prompt appears.
            System.Collections.Generic.List<PaymentDto> ccpayments = saleOrder.Payments.Where(x => x.PaymentMethod.Contains("BankCard")).ToList();
            if(ccpayments.Any())
            {
                DisplayAddTip(ccpayments,saleOrder);               
            }
        }

        #endregion

        #region commands.

        public Command LoadOrdersCommand { get; private set; }
        public Command PrintCommand { get; private set; }
        public Command PrintSummaryCommand { get; private set; }                
        public Command RunReportCommand { get; private set; }
        public Command<SaleOrderDto> AddtipCommand { get; private set; }

        #endregion

        #region properties.
        public int ScrollViewHeight { get; set; }
        public DateTime StartDate
        {
            get => startDate;
            set => SetProperty(ref startDate, value);
        }

        public DateTime EndDate
        {
            get => endDate;
            set => SetProperty(ref endDate, value);
        }

        public ProviderReportDto ProviderReport
        {
            get => providerReport;
            set => SetProperty(ref providerReport, value);

        }
        /// <summary>
        /// Every non-null assignment opens the order by its number, even when the value has not
        /// changed; assigning null only clears the selection.
        /// </summary>
        public SaleOrderItemDto SelectedSaleItem
        {
            get => selectedSaleItem;
            set
            {
                SetProperty(ref selectedSaleItem, value);
                if (selectedSaleItem != null)
                    AccessSaleOrderByOrderNumber.Invoke(selectedSaleItem.OrderNumber);
            }
        }

        public ObservableCollection<SaleOrderItemDto> OrderItems
        {
            get => orderItems;
            set => SetProperty(ref orderItems, value);

        }

        public ObservableCollection<SaleOrderDto> SaleOrders
        {
            get => saleOrders;
            set => SetProperty(ref saleOrders, value);
        }

        #endregion

        #region methods.   

        async Task OnLoadAllReports()
        {
            try
            {
                await OnLoadReport();
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast(ex.Message);
            }
        }
        /// <summary>
        /// Summary printing goes to every output that is enabled, not just the first one, so
        /// several flags can print the same report more than once. As in OnPrint, an exception
        /// is shown as a toast, and the first failing output stops the rest.
        /// </summary>
        async Task OnPrintSummary()
        {
            try
            {
            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintProviderReport(_provider.Name,ProviderReport, StartDate, EndDate,false);
            }
            if (App.UseEloPaypoint)
            {
                eloSrv.PrintProviderReport(App.BusinessName, StartDate, EndDate, ProviderReport, _provider.Name,false,false);
            }
            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await PrinozoPrintService.PrintProviderSignOutReport(App.ReceiptPrinterIpAddress, _provider.Name, ProviderReport, StartDate, EndDate,false);
            }
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                App.TerminalType == PaymentTerminalType.Pax_E_Series)
            {
                await ProcessSimpleConnectPrint(false);
            }
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }
        }
        /// <summary>
        /// Closes the current work record with the current time. The local endDate hides the field,
        /// so the report range is unchanged.
        /// </summary>
        internal async Task Signout()
        {
            DateTime endDate = DateTime.Now;
            var workrecordService = new PrinozoApi<ProviderWorkRecordDto>();
            string results = await workrecordService.PutAsync("ProviderWorkRecords", new ProviderWorkRecordDto { ProviderId = _provider.Id, EndTime = endDate, PassCode = _provider.PassCode });
            // The reply is matched case-insensitively on "out". On a match its quotes are removed
            // for the toast and the report is reloaded; any other reply is ignored silently.
            if (results.ToLower().Contains("out"))
            {
                deviceInfo.ShortToast(results.Replace("\"", ""));
                await OnLoadReport();
            }
        }
        /// <summary>
        /// This is the full-report twin of OnPrintSummary. It uses the same outputs in the same
        /// order, passes true as the full flag, and lets Elo use App.ReportVeryDetailed.
        /// </summary>
        async Task OnPrint()
        {
            try
            {
                if (App.UsePOSX)
                {
                    PrinozoPrintService.PosxPrintProviderReport(_provider.Name,ProviderReport, StartDate, EndDate,true);                }
                if (App.UseEloPaypoint)
                {
                    eloSrv.PrintProviderReport(App.BusinessName, StartDate, EndDate, ProviderReport, _provider.Name, true, App.ReportVeryDetailed);
                }
                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                {
                    await PrinozoPrintService.PrintProviderSignOutReport(App.ReceiptPrinterIpAddress, _provider.Name, ProviderReport, StartDate, EndDate,true);
                }
                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                    App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                    App.TerminalType == PaymentTerminalType.Pax_E_Series)
                {
                    await ProcessSimpleConnectPrint(true);
                }
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }
        }

        private Task LoadOrdersTask { get; set; }
        internal async Task OnLoadReport()
        {            
            // Always uses the current StartDate and EndDate for the provider given at
            // construction.
            await ExecuteLoadOrdersByProvider(_provider.Id, StartDate, EndDate, true);
        }
        async Task ExecuteLoadOrdersByProvider(long id, DateTime startDate, DateTime endDate, bool showDetails)
        {
            // A failure in either step shows the same fixed message. Any property already assigned
            // before the failure keeps its new value.
            try
            {                
                // The cloud query gets date-only bounds, while the SQLite query below receives the
                // full DateTime values.
                ProviderReport = await App.prinozoCloudService.GetProviderReportByProviderId(startDate.Date, endDate.Date, id);
                // A fresh collection is assigned rather than the old one being cleared, so
                // bindings see a property change. A null report or an empty item list gives an
                // empty collection.
                if (ProviderReport != null && ProviderReport.OrderItems.Count > 0)
                {                    
                    OrderItems = new ObservableCollection<SaleOrderItemDto>(ProviderReport.OrderItems);
                }
                else
                    OrderItems = new ObservableCollection<SaleOrderItemDto>();

                // Reads orders without tips for this provider and range from the local database; a
                // null result becomes an empty collection.
                var orders = await SqliteHelpers.sqliteDatabase.GetUntippedSaleOrders(_provider, startDate, endDate);
                if (orders != null)
                {
                    SaleOrders = new ObservableCollection<SaleOrderDto>(orders);
                }
                else
                    SaleOrders = new ObservableCollection<SaleOrderDto>();
            }
            catch 
            {DisplayNotification("Unable to load sale orders. Max loads 90 days");            
            }
        }

        /// <summary>
        /// A default DateTime (year 1) is detected by "0001" in its string form, and such a date is
        /// replaced with today.
        /// </summary>
        void CorrectDate()
        {
            if (StartDate.ToString().Contains("0001"))
                StartDate = DateTime.Today;
            if (EndDate.ToString().Contains("0001"))
                EndDate = DateTime.Today;
        }


        /// <summary>
        /// Builds a single text request: a header with the provider name and date range, then item
        /// or day lines, then the report totals, all sent in one print call.
        /// </summary>
        async Task ProcessSimpleConnectPrint(bool printFullReport)
        {
            // IsBusy is reset only at the end of the method. An exception while the lines are
            // being built leaves it set to true. A null ProviderReport prints nothing.
            if (ProviderReport == null)
                return;
            IsBusy = true;
            var deviceInfo = DependencyService.Get<IDeviceInfo>();
            PrintTextRequest request = new PrintTextRequest();           
            request.PrintData.PrintLines.Add(new PrintLine { content = "\\CTECH/SERVER: " + _provider.Name });
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\CFROM {0:d} TO {1:d}", StartDate, EndDate) });
            request.PrintData.PrintLines.Add(new PrintLine { content = " " });
            // Full mode lists each order item with its pre-tax subtotal, and adds tip and supply
            // cost lines only when they are positive.
            if (printFullReport)
            {
                foreach (var item in OrderItems)
                {
                    string name = item.Name;
                    decimal subtotal = item.SubtotalBeforeTax;

                    request.PrintData.PrintLines.Add(new PrintLine { content = $"\\L{name}\\R{subtotal:c}" });

                    if (item.Tip > 0)
                        request.PrintData.PrintLines.Add(new PrintLine { content = $"\\L **Tips**:\\R{item.Tip:c}" });
                    if (item.StandardCost > 0)
                        request.PrintData.PrintLines.Add(new PrintLine { content = $"\\L --Supply Cost--:\\R{item.StandardCost:c}" });

                }
            }
            else
            {
                // Summary mode groups by day and prints tax and tip only when they are positive.
                // The total line appears only when Grandtotal exceeds Subtotal: 100 and 108 print
                // it, 100 and 100 do not.
                request.PrintData.PrintLines.Add(new PrintLine { content = "\\LSALE BY DAY:\n" });
                foreach (var p in ProviderReport.DaySaleReports)
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LDate: {p.Date:MM/dd/yyyy}" });
                    request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSales:\\R{p.Subtotal:c}" });
                    if (p.SaleTax > 0)
                        request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSales Tax:\\R{p.SaleTax:c}" });
                    if (p.Tip > 0)
                        request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTip:\\R{p.Tip:c}" });
                    if (p.Grandtotal > p.Subtotal)
                        request.PrintData.PrintLines.Add(new PrintLine { content = $"\\L** Total **:\\R{p.Grandtotal:c}" });
                    request.PrintData.PrintLines.Add(new PrintLine { content = "\n" });
                }
            }
            request.PrintData.PrintLines.Add(new PrintLine { content = "\n" });
            
            // The totals block is printed in both modes and comes straight from ProviderReport.
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSALES:\\R{ProviderReport.Sales:c}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSUPPLY COST:\\R{ProviderReport.StandardCost:c}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LCOMMISSION:\\R{ProviderReport.Commission:c}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTIPS:\\R{ProviderReport.Tips:c}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LPAYABLE:\\R{ProviderReport.Payable:c}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" }); ;
            // A print failure is shown through DisplayNotification, and IsBusy is still cleared
            // afterwards.
            try
            {
                await paymentService.PrintText(request);
            }
            catch (Exception ex)
            {
                DisplayNotification(ex.Message);
            }
            IsBusy = false;
        }

        #endregion
    }
}
