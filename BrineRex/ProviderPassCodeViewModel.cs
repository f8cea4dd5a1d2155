/*
 * Drives the passcode step of a provider's sign-in or sign-out: the constructor fixes the
 * direction, and the bound command sends a work record with the typed passcode to the server. A
 * reply containing the expected phrase leads to three steps: printing on each configured printer
 * or terminal, a reload of today's signed-in providers that is cached as JSON in the local SQLite
 * store, and navigation back. Any other reply is reported through DisplayNotification. Both
 * callback actions must be assigned by the page before the command runs, since they are invoked
 * without a null check.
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
using BrineRex.Models;
using BrineRex.Payment;
using Xamarin.Forms;

namespace BrineRex
{
    public class ProviderPassCodeViewModel : BaseViewModel
    {
        public Action GoToBackToPreviousPage;
        public Action<string> DisplayNotification;
        readonly IDeviceInfo deviceInfo;
        IEloPaypointService eloSrv;
        ICardPayment paymentService;
        private ProviderDto _provider;
        /// <summary>
        /// True means the command posts a start time (sign in); false means it puts an end time
        /// (sign out).
        /// </summary>
        private readonly bool _signIn;
        /// <summary>
        /// Sent with every work record; only the PassCodeText setter turns it on, and nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool _isSupervisor;
        private PrinozoDatabase sqliteDatabase;

        public ProviderPassCodeViewModel(ProviderDto provider, bool signIn)
        {
            sqliteDatabase = new PrinozoDatabase();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloSrv = DependencyService.Get<IEloPaypointService>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            Title = "PASSCODE";
            _provider = provider;
            _signIn = signIn;
            _isSupervisor = false;

            SignProviderInCommand = new Command(async () => await OnSignProviderAsync());
        }

        public async Task OnSignProviderAsync()
        {
            // Placeholder that either API call overwrites before it is read.
            string result = "not working";
            if (_signIn)
            {
                var signInTime = DateTime.Now;
                var api = new PrinozoApi<ProviderWorkRecordDto>();
                IsBusy = true;
                // Success is detected by searching the raw response text for "logged in", so any
                // other reply, including an error body, is shown as an authentication failure.
                result = await api.PostAsync("ProviderWorkRecords",
                    new ProviderWorkRecordDto{
                        ProviderId = _provider.Id,
                        StartTime = signInTime,
                        PassCode = PassCodeText,
                        IsSupervisor = _isSupervisor
                    });
                IsBusy = false;
                
                if (result.Contains("logged in"))
                {
                    // Printing, reloading and navigation are awaited in this order, so the page
                    // closes only after the provider list has been refreshed and cached.
                    await PrintLoginTicket(signInTime);
                    await LoadProviders();
                    GoToBackToPreviousPage.Invoke();
                }
                else
                {
                    DisplayNotification.Invoke("Authentication Failed. " + result);
                }
            }
            else
            {
                var signOutTime = DateTime.Now;
                var api = new PrinozoApi<ProviderWorkRecordDto>();
                IsBusy = true;
                // Sign-out sends a PUT with EndTime instead of StartTime, and success is matched
                // on "logged out".
                result = await api.PutAsync("ProviderWorkRecords",
                    new ProviderWorkRecordDto
                    {
                        ProviderId = _provider.Id,
                        EndTime = signOutTime,
                        PassCode = PassCodeText,
                        IsSupervisor = _isSupervisor
                    });
                IsBusy = false;
                if (result.Contains("logged out"))
                {
                    //Send to printer
                	await PrintLogoutReport();
                    await LoadProviders();
                    GoToBackToPreviousPage.Invoke();
                }
                else
                {
                    DisplayNotification.Invoke("Authentication Failed. " + result);
                }
            }

            // The raw response is toasted on every path, success or failure, with double quotes
            // stripped, so a JSON string reply shows without its quotes.
            deviceInfo.LongToast(result.Replace("\"", ""));
        }

        /// <summary>
        /// Sign IN command
        /// </summary>
        public Command SignProviderInCommand { get; private set; }

        private string passCodeText;

        /// <summary>
        /// Entered passcode
        /// </summary>
        public string PassCodeText
        {
            get { return passCodeText; }
            set
            {
                SetProperty(ref passCodeText, value);
                // The check runs on every change, so the flag turns on as soon as the full
                // supervisor code has been typed and stays on even if the text changes afterwards.
                if (value == App.TerminalUser.PassCode && App.TerminalUser.IsSupervisor)
                {
                    _isSupervisor = true;
                }
            }
        }

        /// <summary>
        /// Each output check is independent, so a terminal with several configured devices prints
        /// on all of them; the Dejavoo and PAX branches make the same call through the resolved
        /// card-payment service.
        /// </summary>
        public async Task PrintLoginTicket(DateTime signInTime)
        {
            //POSX
            if (App.UsePOSX)
            {
                PrinozoPrintService.POSXPrintProviderSignIn(_provider.Name, signInTime);
            }
            //Elo Paypoint
            if (App.UseEloPaypoint)
            {
                eloSrv.PrintProviderSignIn(_provider.Name, signInTime);
            }
            //Network receipt printer
            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
            {
                await PrinozoPrintService.PrintProviderSignIn(App.ReceiptPrinterIpAddress, _provider.Name, signInTime);
            }
            ///Dejavoo
            if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
            {
                await paymentService.PrintProviderSignIn(signInTime, _provider);
            }
            ///PAX
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                App.TerminalType == PaymentTerminalType.Pax_E_Series)
            {
                await paymentService.PrintProviderSignIn(signInTime, _provider);
            }
        }
        private List<ProviderDto> providerList;
        public List<ProviderDto> ProviderList
        {
            get
            {
                return providerList;
            }
            set
            {
                SetProperty(ref providerList, value);
            }
        }

        /// <summary>
        /// Refreshes ProviderList from the server, then keeps a single cached copy: the last stored
        /// SqliteProviderList row is overwritten with the new JSON, or a first row is created if
        /// none exists.
        /// </summary>
        private async Task LoadProviders()
        {
            //1. Load
            await ExecuteLoadProviders();
            
            //2. Save to database
            var jsonHelper = new JsonHelpers<List<ProviderDto>>();
            // A failed load leaves the one-item placeholder list, which is non-empty, so it is
            // cached the same way; an empty server result skips caching.
            if (ProviderList.Any())
            {
                var jsonString = jsonHelper.JsonSerializer(ProviderList);
                var sqliteProviderList = sqliteDatabase.GetAllProviderLists().LastOrDefault();
                if (sqliteProviderList != null)
                {
                    sqliteProviderList.JsonStringProperty = jsonString;
                    sqliteDatabase.SaveProviderList(sqliteProviderList);
                }
                else
                {
                    sqliteDatabase.SaveProviderList(new Models.SqliteProviderList{ JsonStringProperty = jsonString });
                }
            }
        }
        public async Task ExecuteLoadProviders()
        {
            try
            {
                IsBusy = true;
                var api = new PrinozoApi<List<ProviderDto>>();
                // Today's date is sent as an invariant ISO date, whatever the device culture.
                var items = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");

                // Ascending by LastSignedInTime, so the earliest sign-in comes first.
                ProviderList = items.OrderBy(x => x.LastSignedInTime).ToList();
            }
            catch
            {
                // Any failure, including a null response reaching OrderBy, is replaced by a single
                // "No Server Found" entry so the bound list is never left unset by this method.
                ProviderList = new List<ProviderDto> 
                { 
                    new ProviderDto 
                    {
                        Name = "No Server Found",
                        Phone = ""
                    }
                };
            }
            finally
            {
                IsBusy = false;
            }
        }
        public async Task PrintLogoutReport()
        {
            // Start and end are both today, so the report covers only the current day; a null
            // result from a failed request means nothing is printed.
            var report = await LoadOrdersByProvider(_provider.Id, DateTime.Today, DateTime.Today);
            if (report != null)
            {
                // POSX
                if (App.UsePOSX) 
                {
                    // The salon flag is true when the business type contains "salon" in any letter
                    // case.
                    PrinozoPrintService.PosxPrintProviderReport(_provider.Name, report, DateTime.Today, DateTime.Today, App.BusinessType.ToUpper().Contains("SALON"));
                }
                //Elo Paypoint
                if (App.UseEloPaypoint)
                {
                    eloSrv.PrintProviderReport(App.BusinessName, DateTime.Today, DateTime.Today, report, _provider.Name, App.BusinessType.ToUpper().Contains("SALON"), App.ReportVeryDetailed);   
                }
                //Network receipt printer
                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                {
                    await PrinozoPrintService.PrintProviderSignOutReport(App.ReceiptPrinterIpAddress, _provider.Name, report, DateTime.Today, DateTime.Today, App.BusinessType.ToUpper().Contains("SALON"));
                }
                else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                {
                    await paymentService.PrintProviderSignOutReport(_provider.Name, report, DateTime.Today, DateTime.Today, true);
                }
                ///PAX
                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                    App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                    App.TerminalType == PaymentTerminalType.Pax_E_Series)
                {
                    await paymentService.PrintProviderSignOutReport(_provider.Name, report, DateTime.Today, DateTime.Today, App.BusinessType.ToUpper().Contains("SALON"));
                }
            }
        }
        private async Task<ProviderReportDto> LoadOrdersByProvider(long id, DateTime startDate, DateTime endDate)
        {
            var report = new ProviderReportDto();
            try
            {
                var api = new PrinozoApi<ProviderReportDto>();
                // The match on "Restaurant" is case-sensitive, unlike the upper-cased salon check
                // in PrintLogoutReport.
                if (App.BusinessType.Contains("Restaurant"))
                {
                    // The dates are inserted with DateTime's default string conversion in the
                    // device culture, unlike the invariant format used in ExecuteLoadProviders.
                    report = await api.GetAsync($"providers/{id}?Start={startDate.Date}&End={endDate.Date}&isRestaurant=true");
                }
                else
                {
                    report = await api.GetAsync($"providers/{id}?Start={startDate.Date}&End={endDate.Date}");
                }
                return report;
            }
            catch
            {
                // Any exception yields null rather than the empty report created above, which
                // PrintLogoutReport treats as nothing to print.
                return null;
            }
        }
    }
}
