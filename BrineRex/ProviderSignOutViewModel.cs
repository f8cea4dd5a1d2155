/*
 * Acts as the view model behind the provider sign-out list. The constructor picks 1, 2 or 3 list
 * columns from App.ScreenWidth and copies the screen height. LoadItemsCommand fetches the
 * signed-in providers and publishes them sorted by name. SignProviderOutCommand and
 * OnSignProviderOutAsync pass SelectedProvider to the GoToPassCodePage callback, which the owning
 * page supplies along with DisplaySignOutConfirm and DisplayNotification.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using BrineRex.DtoModels;
using BrineRex.Helpers;

namespace BrineRex
{
    public class ProviderSignOutViewModel : BaseViewModel
    {

        public Action<string> DisplaySignOutConfirm;
        public Action<string> DisplayNotification;

        public ProviderSignOutViewModel()
        {
            Title = "PROVIDER LOG OUT";

            // The upper bounds are inclusive. A width of 720 gives 1 column, 800 gives 2, and
            // 720.5 or 1080 gives 3.
            if (App.ScreenWidth <= 720)
                this.FlowListViewColumnCount = 1;
            else if (App.ScreenWidth > 720 && App.ScreenWidth <= 900)
                this.FlowListViewColumnCount = 2;
            else
                this.FlowListViewColumnCount = 3;


            ScrollViewHeight = App.ScreenHeight;
        }

        /// <summary>
        /// These are plain auto-properties that raise no change notification. They are set once in
        /// the constructor.
        /// </summary>
        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }

        ObservableCollection<ProviderDto> providers;
        public ObservableCollection<ProviderDto> Providers
        {
            get { return providers; }
            set
            {
                SetProperty(ref providers, value);
            }
        }

        ProviderDto selectedProvider;
        public ProviderDto SelectedProvider
        {
            get { return selectedProvider; }
            set
            {
                SetProperty(ref selectedProvider, value);
            }
        }


        public Action<ProviderDto> GoToPassCodePage;
        public void OnSignProviderOutAsync()
        {
            // Passes whatever SelectedProvider holds at the time of the call.
            this.GoToPassCodePage(this.SelectedProvider);
        }

        Command signProviderOutCommand;
        public Command SignProviderOutCommand
        {
            get
            {
                // Builds a new Command on each read of the property.
                return signProviderOutCommand = new Command(() =>
                {
                    this.OnSignProviderOutAsync();
                });
            }
        }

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
                // The query asks the API only for providers that are signed in.
                List<ProviderDto> pds = await api.GetAsync($"Providers?signedin=true");
                // Sorted ascending by Name using the default string comparer. Replacing the whole
                // collection raises a single Providers change.
                Providers = new ObservableCollection<ProviderDto>(pds.OrderBy(x => x.Name));
            }
            catch
            {
                // Any failure, including in the request or the sort, lands here.
                DisplayNotification("Unable to load providers");
            }
            IsBusy = false;
        }

    }
}
