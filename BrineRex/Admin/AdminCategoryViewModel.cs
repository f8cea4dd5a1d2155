/*
 * Backs an admin category screen: it fetches categories from the "categories" API endpoint, strips
 * hidden products from them, and exposes the list for binding with a search filter and a
 * selection. The constructor sets platform flags and picks a column and ticket layout from the
 * screen width, then starts the first load without waiting for it. Searches filter a kept
 * unfiltered copy of the fetched list. The refresh command deletes the last locally stored
 * category before fetching again. Navigation, scanning and error messages go out through delegates
 * the hosting page assigns.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex.Admin
{
    class AdminCategoryViewModel : BaseViewModel
    {
        /// <summary>
        /// These callbacks are invoked without null checks, so the hosting page must assign them
        /// before a command fires or a load fails.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action<CategoryDto> GoToListProductPage;
        public Action DiplayScanCodePage;
        PrinozoDatabase sqliteDatabase;
        IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;

        private bool isCartIconVisible;
        private bool isiOS;
        private bool isAndroid;
        private bool isTicketVisible;
        private int ticketWidth;

        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        private SaleOrderItemDto selectedSaleOrderItem;

        private ObservableCollection<CategoryDto> categories;
        private CategoryDto selectedCategory;

        private string searchTerm;
        /// <summary>
        /// Holds the full fetched list, so each search filters from every category rather than from
        /// the previous filtered result.
        /// </summary>
        private ObservableCollection<CategoryDto> _unfilterItemList { get; set; }

        public AdminCategoryViewModel()
        {
            sqliteDatabase = new PrinozoDatabase();
            _unfilterItemList = new ObservableCollection<CategoryDto>();
            LoadItemsCommand = new Command(OnRedownloadCategories);
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            GoToProductCommand = new Command(OnGoToListProductPage);
            ScanCodeCommand = new Command(OnScanCode);
            Categories = new ObservableCollection<CategoryDto>();

            // Any platform other than Android is treated as iOS.
            if(Device.RuntimePlatform == "Android")
            {
                IsAndroid = true;
                IsiOS = false;
            }
            else
            {
                IsAndroid = false;
                IsiOS = true;
            }

            // Width picks the layout: 720 or less gives one column and hides the ticket, 800 gives
            // two columns and a 350-wide ticket, and 1024 or more gives three columns and a
            // 500-wide ticket.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
                IsCartIconVisible = true;
                IsTicketVisible = false;
                TicketWidth = 0;
            }
            else if(App.ScreenWidth > 720 && App.ScreenWidth < 1024)
            {
                FlowListViewColumnCount = 2;
                ticketWidth = 350;
                ScrollViewHeight = App.ScreenHeight;
                IsCartIconVisible = false;
                IsTicketVisible = true;
            }
            else 
            {
                FlowListViewColumnCount = 3;
                ticketWidth = 500;
                ScrollViewHeight = App.ScreenHeight;
                IsCartIconVisible = false;
                IsTicketVisible = true;
            }
            // The load is started without being awaited, so the constructor returns before
            // categories arrive and Categories stays empty until then.
            OnLoadItems();
        }

        private async void OnLoadItems()
        {
            await ExecuteLoadCategories();
        }

        private void OnScanCode(object obj)
        {
            DiplayScanCodePage.Invoke();
        }

        private void OnGoToListProductPage(object obj)
        {
            //get selected category
            if(SelectedCategory != null)
            {
                GoToListProductPage.Invoke(SelectedCategory);
            }
            else
            {
                deviceInfo.ShortToast("Please select other category and select back to this");
            }
        }

        public bool IsCartIconVisible
        {
            get { return isCartIconVisible; }
            set { SetProperty(ref isCartIconVisible, value); }
        }

        public bool IsiOS
        {
            get { return isiOS; }
            set { SetProperty(ref isiOS, value); }
        }

        public bool IsAndroid
        {
            get { return isAndroid; }
            set { SetProperty(ref isAndroid, value); }
        }

        public bool IsTicketVisible
        {
            get { return isTicketVisible; }
            set { SetProperty(ref isTicketVisible, value); }
        }

        public int TicketWidth
        {
            get { return ticketWidth; }
            set { SetProperty(ref ticketWidth, value); }
        }

        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); }
        }

        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get { return selectedSaleOrderItem; }
            set { SetProperty(ref selectedSaleOrderItem, value); }
        }

        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }

        public ObservableCollection<CategoryDto> Categories
        {
            get
            {
                return categories;
            }
            set
            {
                categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        public CategoryDto SelectedCategory
        {
            get
            {
                return selectedCategory;
            }
            set
            {
                // Null assignments are ignored, so clearing the list selection keeps the last
                // chosen category.
                if (value != null)
                {
                    SetProperty(ref selectedCategory, value);
                }
            }
        }

        public string SearchTerm
        {
            get
            {
                return searchTerm;
            }
            set
            {
                searchTerm = value;
                OnPropertyChanged(nameof(SearchTerm));
                // Before the first successful load there is nothing to filter, and Categories is
                // left unchanged.
                if (_unfilterItemList.Any())
                {
                    // Matching is a case-insensitive substring test: for example, "ve" keeps
                    // "Vegetables". The result replaces Categories with a new collection.
                    var filteredItems = _unfilterItemList.Where(x => x.Name.ToLower().Contains(searchTerm.ToLower())).ToList();
                    Categories = new ObservableCollection<CategoryDto>(filteredItems);
                }
            }
        }

        public Command GoToProductCommand { get; private set; }
        public Command LoadItemsCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }

        private async void OnRedownloadCategories (object obj)
        {
            // Removes only the last category stored in the local database, if there is one, before
            // fetching the list again from the API.
            var category = sqliteDatabase.GetAllCategories().LastOrDefault();
            if (category != null)
            {
                sqliteDatabase.DeleteCategory(category.ID);
            }

            await ExecuteLoadCategories();
        }

        async Task ExecuteLoadCategories()
        {
            try
            {
                var prinozoApi = new PrinozoApi<List<CategoryDto>>();
                var results = await prinozoApi.GetAsync("categories");

                _unfilterItemList = new ObservableCollection<CategoryDto>(results);
                foreach (var item in _unfilterItemList)
                {
                    foreach (var listProduct in item.ListProducts)
                    {
                        // Iterates over a copy so that products can be removed from the original
                        // list without breaking the enumeration.
                        foreach (var product in listProduct.Products.ToList())
                        {
                            // Unless App.ShowAllProducts is set, products whose ShowOnApp is false
                            // are dropped from their list.
                            if (!App.ShowAllProducts)
                            {
                                if (!product.ShowOnApp)
                                {
                                    listProduct.Products.Remove(product);
                                }
                            }
                        }
                    }
                }

                // Categories and the unfiltered list share one collection until a search replaces
                // Categories.
                Categories = _unfilterItemList;
            }
            catch
            {
                // Any exception, whether from the fetch or from the product filtering, ends in
                // this one generic notification.
                DisplayNotification("Unable to load categories");
            }
            finally
            {
                // IsBusy is cleared whether the load succeeded or failed.
                IsBusy = false;
            }
        }
    }
}
