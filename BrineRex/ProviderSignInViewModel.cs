/*
 * Backs the provider log-in list. It fetches the providers who are not signed in, sorted by name,
 * and lets the user pick one. The choice is handed to the page through GoToPassCodePage, which
 * opens the passcode step. Layout values are fixed once in the constructor from the app's screen
 * size.
 */
using Xamarin.Forms;
using BrineRex.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System;
using BrineRex.DtoModels;

namespace BrineRex
{
    class ProviderSignInViewModel : BaseViewModel
    {
        public Action<string> DisplaySignInConfirm;
        public Action<string> DisplayNotification;
        public Action<ProviderDto> GoToPassCodePage;
        public ProviderSignInViewModel()
        {
            Title = "PROVIDER LOG IN";
            // Column count by width: up to 720 gives 1, above 720 up to 900 gives 2, and anything
            // wider gives 3; for example, a width of 800 falls in the middle band and gets 2.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else if (App.ScreenWidth > 720 && App.ScreenWidth <= 900)
            {
                FlowListViewColumnCount = 2;
            }
            else
            {
                FlowListViewColumnCount = 3;
            }
            ScrollViewHeight = App.ScreenHeight;
        }
        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }
        private ObservableCollection<ProviderDto> providers;
        public ObservableCollection<ProviderDto> Providers
        {
            get
            {
                return providers;
            }
            set
            {
                SetProperty(ref providers, value);
            }
        }

        private ProviderDto selectedProvider;
        public ProviderDto SelectedProvider
        {
            get
            {
                return selectedProvider;
            }
            set
            {
                SetProperty(ref selectedProvider, value);
            }
        }
        public void OnSignProviderIn()
        {
            // SelectedProvider is passed as it is, so it is null if nothing has been selected.
            GoToPassCodePage.Invoke(SelectedProvider);
        }
        Command signProviderInCommand;
        public Command SignProviderInCommand
        {
            get
            {
                // Each read of the property builds a new Command and stores it in the field, so
                // the field holds only the latest instance.
                return signProviderInCommand = new Command(() => OnSignProviderIn());
            }
        }

        #region Load Providers
        Command loadItemsCommand;
        public Command LoadItemsCommand
        {
            get
            {
                return loadItemsCommand = new Command(async () => await ExecuteLoadItems());
            }
        }
        async Task ExecuteLoadItems()
        {
            IsBusy = true;
            try
            {
                var api = new PrinozoApi<List<ProviderDto>>();
                // signedin=false asks for providers not currently signed in, the opposite of the
                // signedin=true query made after a passcode succeeds.
                var items = await api.GetAsync($"Providers?signedin=false");

                Providers = new ObservableCollection<ProviderDto>(items.OrderBy(x => x.Name));
            }
            catch
            {
                // Load failures go through DisplayNotification, not the sign-in confirm callback.
                DisplayNotification.Invoke("Unable to load providers");
            }
            // Cleared after the catch so the busy state ends whether or not the load succeeded.
            IsBusy = false;
        }
        #endregion
    }
}
