/*
 * Fetches a customer's sale orders from the last 90 days and exposes them, newest first, as a
 * bindable collection. The constructor starts the load without waiting for it, so Items is empty
 * until the request finishes; IsBusy keeps loads from overlapping.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class SaleOrderListViewModel : BaseViewModel
    {
        IDeviceInfo deviceInfo;
        private readonly long _customerId;

        public SaleOrderListViewModel(long customerId)
        {
            Title = "SALE ORDERS";
            _customerId = customerId;
            deviceInfo = DependencyService.Get<BrineRex.Interfaces.IDeviceInfo>();
            Items = new ObservableCollection<SaleOrderDto>();
            // The constructor returns before the orders arrive.
            OnLoadOrders();
        }

        async void OnLoadOrders()
        {
            await ExecuteLoadOrders();
        }

        ObservableCollection<SaleOrderDto> items;
        public ObservableCollection<SaleOrderDto> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        CustomerDto selectedCustomer;
        public CustomerDto SelectedCustomer
        {
            get { return selectedCustomer; }
            set { SetProperty(ref selectedCustomer, value); }
        }

        async Task ExecuteLoadOrders()
        {
            if (IsBusy)
                return;

            string endDt = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            // Both dates use month/day/year with the invariant culture, so the query does not
            // depend on the device's regional settings.
            string startDt = DateTime.Today.AddDays(0 - 90).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

            IsBusy = true;

            try
            {
                var api = new PrinozoApi<CustomerSaleOrderReportDto>();
                var data = await api.GetAsync($"customerreports/{_customerId}?reporttype=orders&StartDate={startDt}&EndDate={endDt}");

                if (data != null)
                {
                    // Replacing the whole collection through SetProperty notifies bindings; a null
                    // response keeps the previous Items.
                    Items = new ObservableCollection<SaleOrderDto>(data.SaleOrders.OrderByDescending(x => x.OrderDate));
                }
            }
            catch (Exception ex)
            {
                // Failures become a toast, so the page stays usable.
                deviceInfo.LongToast("Unable to load sale orders: " + ex.Message);
            }

            // Runs after both success and handled failure, so later loads are not blocked.
            IsBusy = false;
        }
    }
}
