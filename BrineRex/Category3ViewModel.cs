/*
 * Builds a service-selection menu and turns a tapped menu entry into a line on the shared sale
 * order. Categories come from the last category row in the local SQLite database, or from the
 * cloud service when that row is missing or holds "[]". Their image paths are then replaced with
 * downloaded copies, and hidden products are pruned, before the categories are published to
 * App.Categories and bound to Categories. Choosing a category fills ListProducts. Selecting a list
 * product adds its first product to App.SaleOrder, echoes it on one customer display and calls
 * GoToTicketPage. The Action callbacks are invoked without null checks, so the hosting page has to
 * assign them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BrineRex.Models;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Helpers;

namespace BrineRex
{
    public class Category3ViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Set by the hosting page; it is invoked when the menu or a product cannot be loaded.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action GoToTicketPage;
        public Action PushToSelectPayment;
        public Action OpenTableWebView;
        public Action ClearCustomerPhoneBox;
        /// <summary>
        /// Local store whose category rows cache the menu as a JSON string.
        /// </summary>
        readonly PrinozoDatabase sqliteDatabase;
        public SaleOrderDto _myOrderToCheckout;
        public String _orderNumber;
        /// <summary>
        /// Filled by ExecuteLoadProductById when the API returns a product.
        /// </summary>
        public ProductDto _productDto { get; set; }
        /// <summary>
        /// When set, non-gift-card items added to the order are attributed to this provider.
        /// </summary>
        public ProviderDto _provider { get; set; }
        readonly IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IFileOperation fileService;
        public Category3ViewModel(ProviderDto provider)
        {
            sqliteDatabase = new PrinozoDatabase();
            _provider = provider;
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            fileService = DependencyService.Get<IFileOperation>();

            GoToProductCommand = new Command(OnGoToListProductPage);
            SelectListProductCommand = new Command(AddProductToSaleOrder);
            Categories = new ObservableCollection<CategoryDto>();
            Title = "SELECT SERVICES";

            // When a user is logged in, a non-null user name is shown upper-cased; otherwise an
            // empty user is created so later code can read App.TerminalUser.
            if (App.TerminalUser != null)
            {
                if (App.TerminalUser.UserName != null)
                {
                    TerminalUserName = "login user: " + App.TerminalUser.UserName.ToUpper();
                }
            }
            else
            {
                App.TerminalUser = new DeviceUserDto();
            }
            // Every platform other than Android is treated as iOS, so exactly one flag is true.
            if (Device.RuntimePlatform == "Android")
            {
                IsAndroid = true;
                IsiOS = false;
            }
            else
            {
                IsAndroid = false;
                IsiOS = true;
            }

            // Widths of 720 or less get one column and every wider screen gets two; for example,
            // 800 and 1280 both give 2.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else if (App.ScreenWidth > 720 && App.ScreenWidth < 1024)
            {
                FlowListViewColumnCount = 2;
            }
            else
            {
                FlowListViewColumnCount = 2;
            }
            // Leaves 180 units for the surrounding layout; for example, a height of 1024 gives
            // 844.
            ScrollViewHeight = App.ScreenHeight - 180;
            if (!App.Categories.Any())
            {
                LoadCategoryTask = OnLoadCategoriesAsync(false);
            }
            // Keeps the running load so callers can await it before reading Categories.
            LoadCategoryTask = OnLoadCategoriesAsync(false);
        }

        ObservableCollection<ListProductDto> listProducts;
        public ObservableCollection<ListProductDto> ListProducts
        {
            get { return listProducts; }
            set { SetProperty(ref listProducts, value); }
        }
        ListProductDto selectedListProduct;
        public ListProductDto SelectedListProduct
        {
            get { return selectedListProduct; }
            set
            {
                // Null is ignored, so the stored selection survives the list view clearing its own
                // selection.
                if (value != null)
                {
                    SetProperty(ref selectedListProduct, value);
                }
            }
        }

        bool CanSelectTable(object arg)
        {
            return !App.AppFunction.ToUpper().Contains("KIOSK");
        }

        void OnSelectTable(object obj)
        {
            OpenTableWebView();
        }


        public Task LoadCategoryTask { get; private set; }
        /// <summary>
        /// The reload flag adds start and finish toasts and is passed on to each image download.
        /// </summary>
        internal async Task OnLoadCategoriesAsync(bool reload)
        {
            if (reload)
            {
                deviceInfo.ShortToast("Data reloading...");
            }
            await ExecuteLoadCategories(reload);
            if (reload)
            {
                deviceInfo.LongToast("Data reloaded");
            }
        }

        void ExecuteLoadListProducts(CategoryDto cat)
        {
            SelectedListProduct = null;
            // Copies the category's list products into a fresh collection so the bound list is
            // replaced as a whole.
            ListProducts = new ObservableCollection<ListProductDto>(cat.ListProducts);
        }

        void OnGoToListProductPage(object obj)
        {
            // Does nothing until a category has been chosen.
            if (SelectedCategory != null)
            {
                ExecuteLoadListProducts(SelectedCategory);
            }
        }
        public bool IsiOS
        {
            get => isiOS;
            set => SetProperty(ref isiOS, value);
        }
        public bool IsAndroid
        {
            get => isAndroid;
            set => SetProperty(ref isAndroid, value);
        }
        public string TerminalUserName
        {
            get => terminalUserName;
            set => SetProperty(ref terminalUserName, value);
        }
        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }
        bool isiOS, isAndroid;
        string terminalUserName;

        public ObservableCollection<CategoryDto> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                OnPropertyChanged();
            }
        }
        ObservableCollection<CategoryDto> categories;
        public CategoryDto SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                if (value != null)
                {
                    SetProperty(ref selectedCategory, value);
                }
            }
        }
        CategoryDto selectedCategory;

        public Command GoToProductCommand { get; private set; }
        public Command SelectListProductCommand { get; private set; }

        async Task ExecuteLoadCategories(bool reload)
        {
            // Only the most recently saved category row is used.
            SqliteCategory localCategory = new SqliteCategory();
            localCategory = sqliteDatabase.GetAllCategories().LastOrDefault();
            if (localCategory == null || localCategory.JsonStringProperty == "[]")
            {
                var getCategoryData = await new PrinozoCloudService().GetCategories();
                if (getCategoryData != null && getCategoryData.JsonStringProperty != "[]")
                {
                    // An existing row that held "[]" is updated in place rather than duplicated.
                    if (localCategory != null)
                    {
                        localCategory.JsonStringProperty = getCategoryData.JsonStringProperty;
                        sqliteDatabase.SaveCategory(localCategory);
                    }
                    else
                    {
                        sqliteDatabase.SaveCategory(getCategoryData);
                        localCategory = getCategoryData;
                    }
                }
                else
                {
                    // Loading still continues, so an empty cached row leads to the second
                    // notification below.
                    DisplayNotification("Could not download categories");
                }
            }

            var allcat = localCategory == null ? null : new JsonHelpers<List<CategoryDto>>().JsonDeserializer(localCategory.JsonStringProperty);
            // Categories stays unchanged when nothing usable was deserialized.
            if (allcat == null || !allcat.Any())
            {
                DisplayNotification("Unable to load menu data");
                return;
            }

            App.Categories = new ObservableCollection<CategoryDto>(allcat);
            // Drops the final five characters of the server URL; a URL shorter than five
            // characters makes Substring throw.
            var imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);
            foreach (var cat in App.Categories)
            {
                foreach (var item in cat.ListProducts)
                {
                    if (!string.IsNullOrEmpty(item.ImageUri))
                    {
                        var serverFilePath = item.ImageUri;
                        // A bare file name is prefixed; for example, "hair cut.png" becomes
                        // imageBaseUrl + "/images/hair%20cut.png" once spaces are encoded.
                        if (!item.ImageUri.ToLower().Contains("images/"))
                        {
                            serverFilePath = imageBaseUrl + "/images/" + serverFilePath;
                        }
                        serverFilePath = serverFilePath.Replace(" ", "%20");
                        // The item's ImageUri is overwritten with whatever DownloadImage returns,
                        // and images are fetched one at a time.
                        item.ImageUri = await fileService.DownloadImage(serverFilePath, reload);
                    }

                    // Iterates over a copy so that removing products below does not break the
                    // enumeration.
                    foreach (var product in item.Products.ToList())
                    {
                        if (!string.IsNullOrEmpty(product.ImageUri))
                        {
                            var serverFilePath = product.ImageUri;
                            // This check looks for "/images", whereas list product images are
                            // checked for "images/".
                            if (!product.ImageUri.ToLower().Contains("/images"))
                            {
                                serverFilePath = imageBaseUrl + "/images/" + serverFilePath;
                            }
                            serverFilePath = serverFilePath.Replace(" ", "%20");
                            product.ImageUri = await fileService.DownloadImage(serverFilePath, reload);
                        }

                        // Unless all products are shown, products not flagged ShowOnApp are
                        // removed from the shared App.Categories as well.
                        if (!App.ShowAllProducts)
                        {
                            if (!product.ShowOnApp)
                            {
                                item.Products.Remove(product);
                            }
                        }
                    }
                }
            }
            // Assigning through the setter raises PropertyChanged even though the collection was
            // already built.
            Categories = App.Categories;
        }

        internal async Task ExecuteLoadProductById(long productId)
        {
            try
            {
                // Holds IsBusy while waiting; the finally block clears it on success, on the early
                // return and on an exception.
                IsBusy = true;
                PrinozoApi<ProductDto> _api = new PrinozoApi<ProductDto>();
                var productDto = await _api.GetAsync(string.Format("products/{0}", productId));
                if (productDto != null)
                {
                    _productDto = productDto;
                    return;
                }
                DisplayNotification("Unable to load product");
            }
            catch
            {
                DisplayNotification("Unable to load product");
            }
            finally
            {
                IsBusy = false;
            }
        }
        internal void AddProductToSaleOrder()
        {
            // Only the first product of the selected list product is ordered; SelectedListProduct
            // has to be set before this runs.
            ProductDto selectedProduct = SelectedListProduct.Products.FirstOrDefault();
            if (selectedProduct == null)
            {
                return;
            }
            // Starts at quantity 1, with the catalogue price as both the unit price and the
            // pre-discount price.
            SaleOrderItemDto item = new SaleOrderItemDto
            {
                Id = 0,
                ProductId = selectedProduct.Id,
                CreatedOn = DateTime.Now,
                Name = selectedProduct.Name,
                Quantity = 1,
                UnitPrice = selectedProduct.Price,
                UnitPriceBeforeDiscount = selectedProduct.Price,
                SaleTaxRate = selectedProduct.SaleTaxRate,
                StandardCost = selectedProduct.StandardCost,
                PrinterName = selectedProduct.PrinterName,
                ServicePrinted = false,
                IsGiftCard = selectedProduct.IsGiftCard
            };
            // Called once the price and tax fields are set and before the item is shown or added.
            item.ComputeValues();
            if (_provider != null)
            {
                // Gift cards are not attributed to the provider.
                if (!selectedProduct.IsGiftCard)
                {
                    item.ProviderId = _provider.Id;
                    item.ProviderName = _provider.Name;
                }
            }
            App.SaleOrder.SaleOrderItems.Add(item);
            // Recomputed from every line; for example, quantities 1, 1 and 2 give 4.
            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);


            // The display is chosen in this order, so Elo wins when both flags are set and the HP
            // display is the fallback.
            if (App.UseEloPaypoint)
            {
                // The "c" format uses the current culture and is followed by a plus sign, for
                // example "$12.50+" under en-US.
                eloPaypoint.ShowCustomerDisplay(item.Name ?? "", string.Format("{0:c}+", item.SubtotalBeforeTax));
            }
            else if (App.UsePOSX)
            {

                // The POSX path writes both the line display and a text entry on the secondary
                // LCD.
                VFDService.Print(item.Name, string.Format("{0:c}+", item.SubtotalBeforeTax));
                VFDdata data = new VFDdata();
                data.type = "text";
                data.title = item.Name == null ? "" : item.Name;
                data.content = string.Format("{0:c}", item.SubtotalBeforeTax);
                VFDService.PrintViceLCD(data);
            }
            else
            {
                // The HP display shows NameNotes instead of Name and uses a shopping-cart image
                // key.
                HPCFDdata data = new HPCFDdata()
                {
                    Name = item.NameNotes,
                    Amount = item.SubtotalBeforeTax,
                    ImageUrl = CFDEnum.ShoppingCart.ToString(),
                };
                HPCFDService.PrintHPCDF(data);
            }
            // Navigation happens only after the item is in the order and the display has been
            // updated.
            GoToTicketPage();
        }


    }
}
