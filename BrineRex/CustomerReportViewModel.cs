/*
 * Drives a customer report screen by fetching pages of customers from a remote endpoint, sorted by
 * a code chosen from a display string, and exposing them for binding with a page list and a
 * record-count caption. Choosing a sort string sets the sort code, which resets the selected page
 * to "0", and setting the page starts a load, so one picker change leads to a fetch of the first
 * page. A separate update call asks the endpoint to re-index its data and reports the outcome in a
 * toast. Navigation to other screens goes through action fields that the owner must assign.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class CustomerReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Invoked when a non-null customer is selected, so it must be assigned before any
        /// selection, because invoking a null delegate throws.
        /// </summary>
        public Action GoToSaleItemReport;
        /// <summary>
        /// Receives the currently loaded page of customers when OpenMessageCommand runs.
        /// </summary>
        public Action<List<CustomerDto>> GoToMessageSMS;

        private IDeviceInfo deviceInfo;
        private int days;
        private bool isMessageVisible;

        private ObservableCollection<string> pageList;
        private string selectedPage;
        private string selectedSortString;
        private int selectedSortCode;
        private ObservableCollection<CustomerDto> customers;
        private CustomerDto selectedCustomer;
        private string listViewRecordCount;

        public CustomerReportViewModel()
        {
            Title = "CUSTOMER REPORTS";
            // Resolved through the platform dependency service and used here only to show toast
            // messages.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            Customers = new ObservableCollection<CustomerDto>();
            OpenMessageCommand = new Command(obj => OnOpenMessageBox(obj));
            PageList = new ObservableCollection<string>();


        }

        private void OnOpenMessageBox(object obj)
        {
            // ToList hands over a separate list, so a later reload that replaces Customers does
            // not change what the receiver holds.
            GoToMessageSMS(Customers.ToList());
        }

        /// <summary>
        /// Because this is async void, callers can't await completion, and ExecuteUpdateReport
        /// catches its own exceptions.
        /// </summary>
        public async void UpdateCustomerData()
        {
            await ExecuteUpdateReport();
        }

        /// <summary>
        /// Lets property setters start a load without awaiting it.
        /// </summary>
        public async void LoadCustomersAsync(int page, int sortCode)
        {
            await ExecuteLoadPagedCustomersAsync(page, sortCode);
        }

        public int Days
        {
            get { return days; }
            set { SetProperty(ref days, value); }
        }

        public bool IsMessageVisible
        {
            get { return isMessageVisible; }
            set { SetProperty(ref isMessageVisible, value); }
        }

        public ObservableCollection<string> PageList
        {
            get { return pageList; }
            set { SetProperty(ref pageList, value); }
        }

        public string SelectedPage
        {
            get { return selectedPage; }
            set
            {
                SetProperty(ref selectedPage, value);
                // If the value fails to parse, such as null or non-numeric text, pageNum stays 0
                // and the first page is requested.
                int pageNum = 0;
                int.TryParse(selectedPage, out pageNum);
                // Runs on every assignment, even when the value is unchanged, because the load
                // doesn't depend on SetProperty's result.
                LoadCustomersAsync(pageNum, SelectedSortCode);
            }
        }

        public string SelectedSortString
        {
            get { return selectedSortString; }
            set
            {
                SetProperty(ref selectedSortString, value);

                // Maps the picker's display text to the numeric code sent to the endpoint.
                // Matching is exact and case-sensitive, so "Reward points" gives 6, but only
                // "Reward Points (desc)" with a capital P gives 7.
                switch (selectedSortString)
                {
                    case "First name":
                        SelectedSortCode = 0;
                        break;
                    case "Phone":
                        SelectedSortCode = 1;
                        break;
                    case "Last purchase":
                        SelectedSortCode = 2;
                        break;
                    case "Last purchase (desc)":
                        SelectedSortCode = 3;
                        break;
                    case "Amount spent":
                        SelectedSortCode = 4;
                        break;
                    case "Amount spent (desc)":
                        SelectedSortCode = 5;
                        break;
                    case "Reward points":
                        SelectedSortCode = 6;
                        break;
                    case "Reward Points (desc)":
                        SelectedSortCode = 7;
                        break;
                    case "Visits":
                        SelectedSortCode = 8;
                        break;
                    case "Visits (desc)":
                        SelectedSortCode = 9;
                        break;
                    case "Reward rate":
                        SelectedSortCode = 10;
                        break;
                    case "Reward rate (desc)":
                        SelectedSortCode = 11;
                        break;
                    default:
                        SelectedSortCode = 30; //for none
                        break;
                }
            }
        }

        public int SelectedSortCode
        {
            get { return selectedSortCode; }
            set
            {
                SetProperty(ref selectedSortCode, value);
                // The code is stored first so the page setter's load reads the new value, which
                // means a sort change always fetches page 0 with that code.
                SelectedPage = "0"; // this will trigger new search
            }
        }

        public ObservableCollection<CustomerDto> Customers
        {
            get { return customers; }
            set { SetProperty(ref customers, value); }
        }

        public CustomerDto SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // Clearing the selection to null stores it but does not navigate.
                if (selectedCustomer != null)
                {
                    GoToSaleItemReport();
                }
            }
        }

        public string ListViewRecordCount
        {
            get { return listViewRecordCount; }
            set { SetProperty(ref listViewRecordCount, value); }
        }

        /// <summary>
        /// Set during each load without change notification, at 30 per row, so 20 customers give
        /// 600.
        /// </summary>
        public int ListViewHeight { get; set; }

        public Command<int> LoadCustomersCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }
        public Command OpenMessageCommand { get; private set; }

        async Task ExecuteLoadPagedCustomersAsync(int page, int sortCode)
        {
            // The reset after the try/catch means IsBusy returns to false after a caught failure
            // as well.
            IsBusy = true;
            try
            {
                var api = new PrinozoApi<CustomerWrapperDto>();
                // Page and sort code go into the query string, so page 2 with sort code 5 requests
                // customers?page=2&sortCode=5.
                var customerWrapper = await api.GetAsync($"customers?page={page}&sortCode={sortCode}");
                if (customerWrapper != null)
                {
                    // Replaces the whole collection rather than clearing it, so bindings see a
                    // single Customers change.
                    Customers = new ObservableCollection<CustomerDto>(customerWrapper.Customers);
                    ListViewRecordCount = $"{customerWrapper.CustomersInPage} customers in page {customerWrapper.CurrentPage} of {customerWrapper.PageCount}";
                    ListViewHeight = 30 * Customers.Count;
                    // The page list is filled only while it is empty, so it reflects the PageCount
                    // from the first successful load. A PageCount of 3 gives "0", "1" and "2",
                    // matching the zero-based page numbers sent.
                    if (!pageList.Any())
                    {
                        for (int i = 0; i < customerWrapper.PageCount; i++)
                        {
                            PageList.Add(i.ToString());
                        }
                    }
                }
                else
                {
                    // A null wrapper is reported as a failure of the chosen sort.
                    deviceInfo.LongToast("Unable to sort by selected criterion");
                }
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Unable to load customers.");
            }
            IsBusy = false;
        }

        async Task ExecuteUpdateReport()
        {
            // Returns early if a load or update is already running, so an update requested while
            // busy is dropped without a toast.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                var api = new PrinozoApi<string>();
                var result = await api.GetAsync($"customers?update=true");
                // Only the exact string "Updated" counts as success, and any other result,
                // including null, shows the failure toast.
                if (result == "Updated")
                {                    
                    deviceInfo.LongToast("Customer data indexed successfully");
                }
                else
                {
                    deviceInfo.LongToast("Unable to get data indexed");
                }
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Error: Unable to get data indexed");
            }
            IsBusy = false;
        }
    }
}
