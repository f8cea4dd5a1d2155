/*
 * Loads a customer's sale items from the last 90 days through an API call and exposes them, newest
 * first, as a bindable collection. The constructor starts the load without awaiting it, so Items
 * stays an empty collection until the request completes and replaces it. IsBusy stops overlapping
 * loads, and a failed load shows a toast instead of throwing.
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
    public class SaleItemListViewModel : BaseViewModel
    {
        private readonly long _customerId;
        private ObservableCollection<SaleOrderItemDto> items;
        private CustomerDto selectedCustomer;
        IDeviceInfo deviceInfo;

        public SaleItemListViewModel(long customerId)
        {
            Title = "SALE ITEMS";
            _customerId = customerId;
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            Items = new ObservableCollection<SaleOrderItemDto>();

            // The constructor returns before any data arrives, because this call is not awaited.
            OnLoadItems();
        }

        async void OnLoadItems()
        {
            await ExecuteLoadItems();
        }


        public ObservableCollection<SaleOrderItemDto> Items
        {
            get
            {
                return items;
            }
            set
            {
                SetProperty(ref items, value);
            }

        }
        public CustomerDto SelectedCustomer
        {
            get { return selectedCustomer; }

            set { SetProperty(ref selectedCustomer, value); }
        }

        private async Task ExecuteLoadItems()
        {
            if (IsBusy)
            {
                return;
            }
            // Invariant culture keeps the month/day/year query values the same whatever the device
            // locale is.
            var endDate = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var startDate = DateTime.Today.AddDays(-90).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            IsBusy = true;

            try
            {
                var result = new PrinozoApi<CustomerSaleItemReportDto>();
                var customerSaleItems = await result.GetAsync($"customerreports/{_customerId}?reporttype=items&StartDate={startDate}&EndDate={endDate}");
                if (customerSaleItems != null)
                {
                    // Assigning a new collection raises a single change notification, and a null
                    // result leaves the previous items in place.
                    Items = new ObservableCollection<SaleOrderItemDto>(customerSaleItems.SaleItems.OrderByDescending(x => x.CreatedOn));
                }
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Unable to load sale items: " + ex.Message);               
            }

            // This runs after the catch, so a handled failure still clears the busy flag and a
            // later load can run.
            IsBusy = false;
        }

    }
}
