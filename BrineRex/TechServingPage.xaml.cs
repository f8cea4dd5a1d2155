/*
 * Lists the providers signed in today and lets the user pick one to serve the current sign-in. The
 * page builds the view model, supplies navigation and alert callbacks if none are set, and binds
 * it before InitializeComponent. On construction the view model loads providers, flags tardy ones,
 * sorts them by sign-in time and, in restaurant mode, preselects the provider of the first order
 * item that has a product. Choosing a provider sends the sign-in with status "Serving" to the
 * "signins" endpoint and returns to the root page.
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
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TechServingPage : ContentPage
    {
        TechServingViewModel vm;

        public TechServingPage(SignInDto signInDto)
        {
            vm = new TechServingViewModel(signInDto);
            if (vm.ReturnToPreviousPage == null)
            {
                // Pops all the way to the root page, not just one level, and only when the
                // navigation stack has pages.
                vm.ReturnToPreviousPage = async () =>
                {
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                };
            }
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    DisplayAlert("Techicians", s, "OK");
                };
            }
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against this view model as soon as they are created.
            BindingContext = vm;
            InitializeComponent();
        }
    }

    public class TechServingViewModel : BaseViewModel
    {
        internal Action ReturnToPreviousPage;
        internal Action<string> DisplayNotification;

        IDeviceInfo deviceInfo;
        public SignInDto _signInDto;

        public TechServingViewModel(SignInDto signInDto)
        {
            Title = "SELECT TECH/SERVER";
            _signInDto = signInDto;
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            SelectProviderCommand = new Command(OnSelectProvider);
            LoadItemsCommand = new Command(OnLoadItems);
            // Columns follow screen width: 720 gives 1 column, 800 gives 3, and 1024 gives 4.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else if (App.ScreenWidth > 720 && App.ScreenWidth <= 900)
            {
                FlowListViewColumnCount = 3;
            }
            else
            {
                FlowListViewColumnCount = 4;
            }
            ScrollViewHeight = App.ScreenHeight;

            OnLoadItems();
        }

        /// <summary>
        /// As an async void method it cannot be awaited, so the caller moves on while the PUT is
        /// still running. With no provider passed, the existing provider id and name stay and only
        /// the status changes.
        /// </summary>
        private async void SetSignInServing(ProviderDto provider = null)
        {
            if (provider != null)
            {
                _signInDto.ProviderId = provider.Id;
                _signInDto.ProviderName = provider.Name;
            }
            _signInDto.Status = "Serving";
            // IsBusy is set only around the request, so a failing PutAsync leaves it true.
            IsBusy = true;
            PrinozoApi<SignInDto> prinozoApi = new PrinozoApi<SignInDto>();
            await prinozoApi.PutAsync("signins", _signInDto);
            IsBusy = false;
        }

        private void OnSelectProvider(object obj)
        {
            // The setter ignores null, so once a provider is chosen this stays non-null; the toast
            // only shows before any selection.
            if (SelectedProvider != null)
            {
                SetSignInServing(SelectedProvider);
                // Navigation starts right after the save is launched, without waiting for the
                // server's reply.
                ReturnToPreviousPage();
            }
            else
            {
                deviceInfo.ShortToast("Select other item and come back");
            }
        }

        private async void OnLoadItems()
        {
            await ExecuteLoadTechsCommand();
            if (App.BusinessType == "NativeRestaurant")
            {
                // Only the first order item with a positive ProductId is checked. If its
                // ProviderId matches no listed provider, null comes back and the setter keeps the
                // current selection.
                SaleOrderItemDto previousOrderItem = App.SaleOrder.SaleOrderItems.Where(x => x.ProductId > 0).FirstOrDefault();
                if (previousOrderItem != null && ProviderList != null)
                {
                    SelectedProvider = ProviderList.Where(x => x.Id == previousOrderItem.ProviderId).FirstOrDefault();
                }
            }
        }

        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }
        ObservableCollection<ProviderDto> providerList;
        public ObservableCollection<ProviderDto> ProviderList
        {
            get { return providerList; }
            set { SetProperty(ref providerList, value); }
        }

        ProviderDto selectedProvider;
        public ProviderDto SelectedProvider
        {
            get { return selectedProvider; }
            set
            {
                // Null is dropped so that a list deselect never clears the chosen provider.
                if (value != null)
                    SetProperty(ref selectedProvider, value);
            }
        }

        public Command SelectProviderCommand { get; private set; }
        public Command LoadItemsCommand { get; private set; }

        async Task ExecuteLoadTechsCommand()
        {
            try
            {
                IsBusy = true;
                PrinozoApi<List<ProviderDto>> prinozoApi = new PrinozoApi<List<ProviderDto>>();
                // DateTime.Today goes in the invariant yyyy-MM-dd form, so the date text is the
                // same on any device culture.
                List<ProviderDto> providers = await prinozoApi.GetAsync("providers?signedin=true&date=" + DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                foreach (var provider in providers)
                {
                    // A provider counts as tardy when their last sign-in is later than
                    // App.StartWorkTime. The flag is only ever set to true here, never cleared.
                    if (provider.LastSignedInTime > App.StartWorkTime)
                    {
                        provider.IsTardy = true;
                    }
                }
                // Ordered earliest sign-in first and replaced as a whole, so the bound list
                // refreshes through SetProperty.
                ProviderList = new ObservableCollection<ProviderDto>(providers.OrderBy(x => x.LastSignedInTime));
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // IsBusy is reset on failure too, then the error text is shown through the page's
                // alert callback.
                IsBusy = false;
                DisplayNotification("Unable to load providers" + System.Environment.NewLine + ex.Message);
            }
        }
    }
}
