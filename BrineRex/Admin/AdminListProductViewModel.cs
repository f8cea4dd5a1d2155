/*
 * Backs an admin screen that lists the products belonging to one category. The constructor sets
 * platform flags, picks a phone, tablet or computer layout from App.ScreenWidth, and starts
 * loading at once. Loading fetches every list product from the API, keeps only those whose Id the
 * category lists, and stores them both as the unfiltered set and as the displayed ItemList.
 * SearchTerm then rebuilds ItemList from that unfiltered set. Navigation, scanning and
 * notifications are passed to Action fields that the page assigns, each null-checked before it is
 * invoked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex.Admin
{
    public class AdminListProductViewModel : BaseViewModel
    {
        private CategoryDto _cat;

        public Action<string> DisplayNotification;

        public Action<ListProductDto> GoToListProductPage;
        public Action DiplayScanCodePage;

        private IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;


        public AdminListProductViewModel(CategoryDto cat)
        {
            _cat = cat;
            // Starts as an empty collection so that the SearchTerm setter can call Any() safely
            // before the first load completes.
            _unfilterItemList = new System.Collections.ObjectModel.ObservableCollection<ListProductDto>();
            LoadItemsCommand = new Command(OnLoadItems);
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            GoToProductCommand = new Command(OnGoToListProductPage);
            ScanCodeCommand = new Command(OnScanCode);
            ItemList = new System.Collections.ObjectModel.ObservableCollection<ListProductDto>();
            if (Device.RuntimePlatform == Device.Android)
            {
                IsAndroid = true;
                IsiOS = false;
            }
            else
            {
                IsAndroid = false;
                IsiOS = true;
            }

            // Widths up to 720 get one column, a cart icon and no ticket. Widths from 721 to 1023
            // get two columns and a 350-wide ticket, and 1024 or more get three columns and a
            // 500-wide ticket.
            if ((App.ScreenWidth <= 720))
            {
                /// Phone
                FlowListViewColumnCount = 1;
                IsCartIconVisible = true;
                IsTicketVisible = false;
                TicketWidth = 0;
            }
            else
            {
                if ((App.ScreenWidth > 720) && (App.ScreenWidth < 1024))
                {
                    /// Tablet
                    FlowListViewColumnCount = 2;
                    // Writes the backing field rather than TicketWidth, so no change notification
                    // is raised; bindings read the value when they attach after construction.
                    ticketWidth = 350;

                }
                else
                {
                    /// Computer
                    FlowListViewColumnCount = 3;
                    ticketWidth = 500;
                }

                // Only the non-phone layouts set ScrollViewHeight, so on a phone it stays 0. Like
                // FlowListViewColumnCount, it raises no change notification.
                ScrollViewHeight = App.ScreenHeight;

                IsCartIconVisible = false;
                IsTicketVisible = true;
            }
            // The constructor does not wait for the load, because OnLoadItems is async void and
            // returns at its first await.
            OnLoadItems();
        }

        /// <summary>
        /// Being async void, it cannot be awaited; ExecuteLoadItems catches its own exceptions.
        /// </summary>
        private async void OnLoadItems()
        {
            await ExecuteLoadItems(_cat);
        }

        private void OnScanCode(object obj)
        {
            DiplayScanCodePage?.Invoke();
        }

        private void OnGoToListProductPage(object obj)
        {
            // With no product chosen there is nothing to open, so the user gets a toast instead of
            // navigation.
            if (SelectedItem != null)
            {
                GoToListProductPage?.Invoke(SelectedItem);
            }
            else
            {
                deviceInfo.ShortToast("Please select other category and select back to this");
            }


        }

        #region OnPropertyChanged Stuffs

        private bool isCartIconVisible;
        public bool IsCartIconVisible
        {
            get { return isCartIconVisible; }
            set { SetProperty(ref isCartIconVisible, value); }
        }

        private bool isiOS;
        public bool IsiOS
        {
            get { return isiOS; }
            set { SetProperty(ref isiOS, value); }
        }

        private bool isAndroid;
        public bool IsAndroid
        {
            get { return isAndroid; }
            set { SetProperty(ref isAndroid, value); }
        }

        private bool isTicketVisible;
        public bool IsTicketVisible
        {
            get { return isTicketVisible; }
            set { SetProperty(ref isTicketVisible, value); }
        }

        private int ticketWidth;
        public int TicketWidth
        {
            get { return ticketWidth; }
            set { SetProperty(ref ticketWidth, value); }
        }

        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set
            {
                SetProperty(ref saleOrderItems, value);
            }
        }

        private SaleOrderItemDto selectedSaleOrderItem;
        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get { return selectedSaleOrderItem; }
            set
            {
                SetProperty(ref selectedSaleOrderItem, value);
            }
        }

        public int FlowListViewColumnCount
        { get; set; }

        public int ScrollViewHeight
        { get; set; }

        private ObservableCollection<ListProductDto> itemList;
        public ObservableCollection<ListProductDto> ItemList
        {
            get { return itemList; }
            set
            {
                itemList = value;
                OnPropertyChanged("ItemList");
            }
        }

        private ObservableCollection<ListProductDto> _unfilterItemList
        { get; set; }

        private ListProductDto selectedItem;
        public ListProductDto SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Null assignments are ignored, so the list cannot clear the selection, and the
                // last product picked stays selected.
                if (value != null)
                {
                    SetProperty(ref selectedItem, value);
                }
            }
        }

        private string searchTerm;
        public string SearchTerm
        {
            get { return searchTerm; }
            set
            {
                searchTerm = value;
                OnPropertyChanged("SearchTerm");
                // Both sides are lowercased, so the term "sal" matches "Salt". An empty term
                // matches every name and restores the full list.
                if (_unfilterItemList.Any())
                {
                    var _filteredItemsToList = _unfilterItemList.Where(x => x.Name.ToLower().Contains(searchTerm.ToLower())).ToList();

                    // Builds a new collection rather than changing _unfilterItemList, so clearing
                    // the search can always recover every product.
                    ItemList = new ObservableCollection<ListProductDto>(_filteredItemsToList);
                }
            }
        }
        #endregion

        #region Command Stuffs

        public Command GoToProductCommand
        { get; private set; }

        public Command LoadItemsCommand
        { get; private set; }

        public Command ScanCodeCommand
        { get; private set; }

        #endregion

        #region Helper private void functions

        private async Task ExecuteLoadItems(CategoryDto cat)
        {
            try
            {
                // Fetches all products and filters them on the client. For a category listing Ids
                // 3 and 7, only fetched products with Id 3 or 7 are kept, in the order the API
                // returned them.
                var fetchItems = await new PrinozoApi<List<ListProductDto>>().GetAsync("ListProducts");
                _unfilterItemList = new System.Collections.ObjectModel.ObservableCollection<ListProductDto>(fetchItems.Where(x => cat.ListProducts.Any(l => l.Id == x.Id)));
                // ItemList shares this instance until the next search replaces ItemList with a
                // filtered copy.
                ItemList = _unfilterItemList;
            }
            catch
            {
                // Any failure, such as a request error or a missing category list, produces the
                // same message.
                DisplayNotification?.Invoke("Unable to load categories");
            }
            finally
            {
                // Only clears IsBusy; nothing in this method sets it to true.
                IsBusy = false;
            }
        }
        #endregion
    }
}
