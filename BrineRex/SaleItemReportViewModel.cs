/*
 * Loads an items-sold report for a date range and prints it to every output the app has enabled.
 * The constructor resolves the card payment and Elo services, wires the commands and starts a load
 * right away. A load fetches the report from the API for whole days and replaces SaleItems with
 * its items sorted by name. Full and summary printing send the same items to POSX, Elo, a receipt
 * printer at a set IP address and Pax terminals; each check is independent, so one call can print
 * on several outputs. Loading and Pax printing share IsBusy, and both report failures through
 * DisplayNotification.
 */
using Autofac;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class SaleItemReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Both catch blocks call this without a null check, so the view must assign it before a
        /// load or a Pax print can fail.
        /// </summary>
        public Action<string> DisplayNotification;
        IEloPaypointService eloSrv;
		Payment.ICardPayment paymentService;
		private DateTime startDate;
        private DateTime endDate;
        private DtoModels.SaleItemReportWrapper saleItemReport;
        private ObservableCollection<DtoModels.SaleItemDto> saleItems;
        private DtoModels.SaleItemDto selectedSaleItem;        

        public SaleItemReportViewModel()
        {
			paymentService = App.IoCContainer.Resolve<ICardPayment>();
			eloSrv = DependencyService.Get<IEloPaypointService>();

			Title = "ITEMS SOLD";
            SaleItems = new ObservableCollection<DtoModels.SaleItemDto>();
            LoadReportCommand = new Command(async () => await OnLoadReport());
            PrintCommand = new Command(async () => await OnPrint());
            PrintSummaryCommand = new Command(async () => await OnPrintSummary());
            RunReportCommand = new Command(async () => await OnLoadReport());

            // The first load starts during construction, and its task is kept so callers can await
            // it or observe its result.
            OnloadReportTask = OnLoadReport();
		}

		/// <summary>
		/// The summary passes false to each output, so the per-item lines are left out and only the
		/// totals print.
		/// </summary>
		async Task OnPrintSummary()
		{					
			if (App.UsePOSX)
			{
				PrinozoPrintService.PosxPrintItemSoldReport(SaleItems.ToList(), StartDate, EndDate, printFullReport: false);
			}

			if(App.UseEloPaypoint)
			{
				eloSrv.PrintItemSaleReport(App.BusinessName, StartDate, EndDate, SaleItems.ToList(), false);
			}

			if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
			{
				await PrinozoPrintService.PrintItemSoldReport(App.ReceiptPrinterIpAddress, SaleItems.ToList(), StartDate, EndDate, false);
			}

			// Only these three Pax terminal types get the text print request built here.
			if(App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
			{
				await ProcessSimpleConnectPrint(false);
			}
		}

		/// <summary>
		/// Same output checks as the summary, but passes true so every item line is printed.
		/// </summary>
		async Task OnPrint()
		{
			if (App.UsePOSX)
			{
				PrinozoPrintService.PosxPrintItemSoldReport(SaleItems.ToList(), StartDate, EndDate, true);
			}

			if (App.UseEloPaypoint)
			{
				eloSrv.PrintItemSaleReport(App.BusinessName, StartDate, EndDate, SaleItems.ToList(), true);
			}

			if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
			{
				await PrinozoPrintService.PrintItemSoldReport(App.ReceiptPrinterIpAddress, SaleItems.ToList(), StartDate, EndDate, true);
			}

			if(App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
			{
				await ProcessSimpleConnectPrint(true);
			}
		}

		public Task OnloadReportTask { get; private set; }

		private async Task OnLoadReport()
        {
            // An unset DateTime is DateTime.MinValue, whose text contains year 0001, so a default
            // date becomes today; the first load therefore covers today only.
            if (StartDate.ToString().Contains("0001"))
            {
                StartDate = DateTime.Today;
            }

            if (EndDate.ToString().Contains("0001"))
            {
                EndDate = DateTime.Today;
            }

            await ExecuteLoadReport(StartDate, EndDate);
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        public DtoModels.SaleItemReportWrapper SaleItemReport
        {
            get { return saleItemReport; }
            set { SetProperty(ref saleItemReport, value); }
        }
        
        public ObservableCollection<DtoModels.SaleItemDto> SaleItems
        {
            get { return saleItems; }
            set { SetProperty(ref saleItems, value); }
        }
        
        public DtoModels.SaleItemDto SelectedSaleItem
        {
            get { return selectedSaleItem; }
            set { SetProperty(ref selectedSaleItem, value); }
        }

        public Command LoadReportCommand { get; private set; }
        public Command PrintCommand { get; private set; }
        public Command PrintSummaryCommand { get; private set; }
        public Command RunReportCommand { get; private set; }

        /// <summary>
        /// While IsBusy is set, by an earlier load or by a Pax print, a new load returns at once
        /// without fetching.
        /// </summary>
        private async Task ExecuteLoadReport(DateTime startDate, DateTime endDate)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // Only the date part is sent, in yyyy-MM-dd with invariant culture, so a StartDate
                // with a time of day still queries the whole day.
                SaleItemReport = await new PrinozoApi<DtoModels.SaleItemReportWrapper>().GetAsync($"ItemSaleReports?StartDate={startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}&EndDate={endDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");
                // Assigning a new collection goes through SetProperty, so bindings see the change.
                SaleItems = new ObservableCollection<DtoModels.SaleItemDto>(
            SaleItemReport.SaleItems.OrderBy(x => x.Name));
            }
            catch { //Catch ANY exception
                DisplayNotification.Invoke("Unable to load report."); 
            }

            IsBusy = false;
        }

        /// <summary>
        /// Sets IsBusy for the whole print, so a load requested meanwhile is skipped.
        /// </summary>
        private async Task ProcessSimpleConnectPrint(bool printFullReport)
        {
			IsBusy = true;
			var deviceInfo = DependencyService.Get<IDeviceInfo>();

			var sendData = new PrintTextRequest();

			sendData.PrintData.PrintLines.Add(new PrintLine { content = $"\\CSALES REPORT" });
			sendData.PrintData.PrintLines.Add(new PrintLine { content = $"\\CFROM:{StartDate:d} TO:{EndDate:d}" });
			sendData.PrintData.PrintLines.Add(new PrintLine { content = $" " });

			if (printFullReport)
            {
				foreach (var saleItem in this.SaleItems)
                {
					// Whole quantities print without decimals: 3.0 prints as 3, while 2.5 keeps
					// its fraction.
					var saleQuantity = (saleItem.SaleQuantity - (int)saleItem.SaleQuantity) > 0 ? saleItem.SaleQuantity : (int)saleItem.SaleQuantity;

					sendData.PrintData.PrintLines.Add(new PrintLine { content = $"\\L{saleQuantity} {saleItem.Name}\\R{saleItem.SaleValue:c}" });
				}
			}

			var saleItemCount = this.SaleItems.Sum(x => x.SaleQuantity);

			// The total is printed as a whole number when it has no fractional part, e.g. 4.0
			// prints as 4, while 4.25 stays as is.
			if ((this.SaleItems.Sum(x => x.SaleQuantity) - Math.Round(this.SaleItems.Sum(x => x.SaleQuantity), 0)) == 0)
			{
				saleItemCount = (int)this.SaleItems.Sum(x => x.SaleQuantity);
			}

			sendData.PrintData.PrintLines.Add(new PrintLine { content = $" " });
			sendData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LITEM COUNT:\\R{saleItemCount}" });
			// The sales value is formatted as currency using the current culture.
			sendData.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSALES VALUE:\\R{this.SaleItems.Sum(x => x.SaleValue):c}" });
			sendData.PrintData.PrintLines.Add(new PrintLine { content = $" " });
			sendData.PrintData.PrintLines.Add(new PrintLine { content = $"\\CPrinted:{DateTime.Now:MM/dd/yyyy hh:mm tt} " });
			sendData.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

			try
			{
				// A failed print shows the exception message, and IsBusy is still cleared
				// afterwards.
				await paymentService.PrintText(sendData);
			}
			catch (Exception ex)
			{
				this.DisplayNotification(ex.Message);
			}

			IsBusy = false;
		}
    }
}
