/*
 * Drives a check-in screen. It loads sign-ins and today's signed-in providers from the API, picks
 * a grid column count from the screen width, and moves the selected sign-in through status
 * changes. LoadItemsCommand fills CheckInList, and ExecuteLoadTechsCommand fills ProviderList.
 * SelectItemCommand only raises DisplayNotification, so SelectedCheckIn must be set before
 * OpenTicket, ServeCheckIn or DeleteCheckIn run. Each of those changes Status and PUTs the whole
 * record to "signins". DisplayNotification must be assigned before any selection or load failure,
 * since it is called directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using System.Net.Http;
using BrineRex.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BrineRex
{
    class CheckInListViewModel : BaseViewModel
    {
        private readonly bool _viewOnly;
        private List<ProviderDto> providerList;
        private ObservableCollection<SignInDto> checkInList;
        private SignInDto selectedCheckIn;
        private Command loadItemsCommand;

        public Action<string> DisplayNotification;

        public CheckInListViewModel(bool viewOnly)
        {
            _viewOnly = viewOnly;

            CheckInList = new ObservableCollection<SignInDto>();
            Title = "CHECK-IN";
            SelectItemCommand = new Command<SignInDto>(OnSelectItem);
            // Width 720 gives one column, 800 gives two and 901 gives three; the lower bound on
            // the middle branch is already implied by the first test.
            if(App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else if(App.ScreenWidth > 720 && App.ScreenWidth <= 900)
            {
                FlowListViewColumnCount = 2;
            }
            else
            {
                FlowListViewColumnCount = 3;
            }
        }

        private void OnSelectItem(SignInDto selectedSignin)
        {
            DisplayNotification("Proceed " + selectedSignin.FullName + "?");
        }

        public int FlowListViewColumnCount { get; set; }

        public List<ProviderDto> ProviderList
        {
            get { return providerList; }
            set { SetProperty(ref providerList, value); }
        }

        public ObservableCollection<SignInDto> CheckInList
        {
            get { return checkInList; }
            set { SetProperty(ref checkInList, value); }
        }

        public SignInDto SelectedCheckIn
        {
            get { return selectedCheckIn; }
            set { SetProperty(ref selectedCheckIn, value); }
        }

        public Command LoadItemsCommand
        {
            // The command is built on first read and the same instance is returned afterwards.
            get { return loadItemsCommand ??
                        (loadItemsCommand = new Command(async () => await ExecuteLoadSignInList())); }
        }

        public Command<SignInDto> SelectItemCommand { get; private set; }

        async Task ExecuteLoadSignInList()
        {
            // A second load requested while one is running is dropped rather than queued.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var api = new PrinozoApi<List<SignInDto>>();
                var data = await api.GetAsync("signins?withServing=true");
                // A null result keeps the previous list; otherwise the collection is replaced, so
                // SetProperty raises one change notification instead of one per item.
                if (data != null)
                    CheckInList = new ObservableCollection<SignInDto>(data);
            }
            catch(Exception ex)
            {
                DisplayNotification("Unable to load check-in list");
            }
            // IsBusy is reset after the catch too, so a failed load does not block later loads.
            IsBusy = false;
        }

        internal async Task ExecuteLoadTechsCommand()
        {

            try
            {
                IsBusy = true;
                var api = new PrinozoApi<List<ProviderDto>>();
                // The date is formatted with the invariant culture so the query always uses
                // Gregorian yyyy-MM-dd with ASCII digits, whatever the device locale.
                var data = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");
                // Providers are sorted by name; a null response makes OrderBy throw, which lands
                // in the catch below.
                ProviderList = new List<ProviderDto>(data.OrderBy(x=> x.Name));
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                DisplayNotification("Unable to load providers" + Environment.NewLine + ex.Message);
            }
        }

        public async void OpenTicket()
        {
            // SaleOrder is shared app-wide and created only when absent, so fields other than the
            // customer ones set here keep their existing values.
            if (App.SaleOrder == null)
            {
                App.SaleOrder = new SaleOrderDto();
            }

            App.SaleOrder.CustomerFirstName = SelectedCheckIn.FirstName;
            App.SaleOrder.CustomerLastName = SelectedCheckIn.LastName;
            App.SaleOrder.CustomerPhone = SelectedCheckIn.Phone;
            App.SaleOrder.CustomerRewardPoints = SelectedCheckIn.CurrentRewardPoints;

            // The status is changed locally before the PUT, and as async void the caller cannot
            // await or observe the result.
            SelectedCheckIn.Status = "Complete";

            var api = new PrinozoApi<SignInDto>();
            await api.PutAsync($"signins", SelectedCheckIn);
        }

        public async void ServeCheckIn(ProviderDto provider = null)
        {
            // Without a provider, any ProviderId and ProviderName already on the record are sent
            // unchanged.
            if(provider != null)
            {
                SelectedCheckIn.ProviderId = provider.Id;
                SelectedCheckIn.ProviderName = provider.Name;
            }

            SelectedCheckIn.Status = "Serving";

            var api = new PrinozoApi<SignInDto>();
            await api.PutAsync($"signins", SelectedCheckIn);
        }

        public async void DeleteCheckIn()
        {
            // Cancelling is a status update, not a removal: the record is sent back with Status
            // "Cancelled".
            SelectedCheckIn.Status = "Cancelled";

            var api = new PrinozoApi<SignInDto>();
            await api.PutAsync($"signins", SelectedCheckIn);
        }
    }
}
