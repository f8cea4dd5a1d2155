/*
 * Loads one day's user logs from the API into the bound Logs collection. The constructor,
 * LoadDataCommand and every Date change all lead to OnLoadData. OnLoadData turns an unset date
 * into today and then runs ExecuteLoadOrders. The shared IsBusy flag keeps two fetches from
 * overlapping.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;
using BrineRex.Interfaces;
using System.Runtime.CompilerServices;
using BrineRex.DtoModels;
using BrineRex.Payment;
using BrineRex.Helpers;

namespace BrineRex
{
    public class LogViewModel : BaseViewModel
    {
        private IDeviceInfo deviceInfo;
        private DateTime date;
        private SaleReportDto saleReport;
        private ObservableCollection<UserLogDto> logs;
        private UserLogDto selectedLog;
        public LogViewModel()
        {
            Title = "LOGS";

            deviceInfo = DependencyService.Get<IDeviceInfo>(DependencyFetchTarget.GlobalInstance);

            Logs = new ObservableCollection<UserLogDto>();
            LoadDataCommand = new Command(OnLoadData);


            OnLoadData(null);
        }

        async void OnLoadData(object obj)
        {
            // A DateTime left at its default has year 0001, so its text contains that year and the
            // date becomes today. Setting Date also starts a load through its setter, and the
            // IsBusy guard keeps that load and the await below from running together.
            if (Date.ToString().Contains("0001"))
            {
                Date = DateTime.Today;
            }
            await ExecuteLoadOrders(Date);
        }

        public DateTime Date {
            // Every assignment reloads, even one with an unchanged value, because OnLoadData runs
            // whether or not SetProperty changed anything.
            set { SetProperty(ref date, value); OnLoadData(date); }
            get { return date; }
        }

        public SaleReportDto SaleReport
        {
            get { return saleReport; }
            set { SetProperty(ref saleReport, value); }
        }

        public ObservableCollection<UserLogDto> Logs
        {
            get { return logs; }
            set { SetProperty(ref logs, value); }
        }
        public UserLogDto SelectedLog
        {
            get { return selectedLog; }
            // A null assignment is ignored, so clearing the selection leaves the last chosen log
            // in place.
            set { if (value != null) SetProperty(ref selectedLog, value); }
        }

        public Command LoadDataCommand { get; private set; }

        async Task ExecuteLoadOrders(DateTime date)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            try
            {
                var _api = new PrinozoApi<List<UserLogDto>>();
                // The query uses the stored field, formatted as yyyy-MM-dd in the invariant
                // culture so the device culture cannot change the digits. A null result keeps the
                // current list.
                var data =  await _api.GetAsync("Logs?date="+this.date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                if (data != null)
                {
                    Logs = new ObservableCollection<UserLogDto>(data);
                }
                   
            }
            catch
            {
                // Any exception from the request is swallowed and reported here, and the flag
                // below is then cleared on both paths.
                DisplayNotification("Unable to load data.");
            }

            IsBusy = false;
        }

        public Action<string, long> DisplayOrderOptions;
        /// <summary>
        /// Set by the hosting page and called when loading fails.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action DiplayScanCodePage;
        
    }
}
