/*
 * Loads signed-in providers and sale orders from the store server for a provider-selection screen.
 * It caches provider lists, store settings, device users and categories in a local SQLite
 * database, and sends each item added to the current sale to a customer display. The constructor
 * starts the store-policy load and the provider and order load. The Business_Hours setting fills
 * App.StartWorkTime, which the provider loads compare against sign-in times to flag tardiness.
 * When App.RealtimeTechInfo is set, providers and orders come from the server with untipped=true;
 * otherwise the cached provider list is reused and orders are requested with untipped=false. Three
 * mutually exclusive flags select adjust-tips, void or refund mode.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using Xamarin.Essentials;
using Xamarin.Forms;

// ReSharper disable ExplicitCallerInfoArgument

#endregion

namespace BrineRex
{
    public class Tech3ViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Set by the view. OnSelectProvider invokes it without a null check, so it must be
        /// assigned before that command can fire.
        /// </summary>
        internal Action<ProviderDto> NavigateToServicePage;
        /// <summary>
        /// Invoked without a null check from the provider loads, the refresh method and the
        /// store-policy load. It must be assigned before any of those can fail, including the loads
        /// the constructor starts.
        /// </summary>
        internal Action<string> DisplayNotification;
        private readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Only used when App.UseEloPaypoint is set, to mirror added items on its customer display.
        /// </summary>
        public IEloPaypointService eloPaypoint;
        private readonly PrinozoDatabase sqliteDatabase;
        /// <summary>
        /// Called by OnSelectSaleOrder for any selected order that does not qualify for adding a
        /// tip.
        /// </summary>
        public Action<string> DisplayCheckoutConfirm;
        /// <summary>
        /// Called by OnSelectSaleOrder with the selected order when it is paid, has zero tips and
        /// has a card payment.
        /// </summary>
        public Action<SaleOrderDto> DisplayAddTip;
        /// <summary>
        /// Takes a title and a message. ProcessCouponPayment uses it to report a coupon payment
        /// that the server did not confirm.
        /// </summary>
        public Action<string, string> DisplayNotification2;
        private readonly IOpenAppService openApp;
        private readonly ICardPayment paymentService;
        public SaleOrderDto so1, so2;

        public IFileOperation fileService;

        private ObservableCollection<ProviderDto> providerList;
        private ProviderDto selectedProvider;
        private string terminalUserName;
        private List<SaleOrderDto> saleOrders;
        private ObservableCollection<SaleOrderDto> filteredSaleOrders;
        private SaleOrderDto selectedSaleOrder;
        private bool isAdjustTips;
        private bool isVoid;
        private bool isRefund;
        private string[] userList;

        public Tech3ViewModel()
        {
            Title = "SELECT TECH";
            sqliteDatabase = new PrinozoDatabase();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            openApp = DependencyService.Get<IOpenAppService>();
            fileService = DependencyService.Get<IFileOperation>();

            SelectProviderCommand = new Command(OnSelectProvider);
            LoadItemsCommand = new Command(async () => await OnLoadItems());
            LoadOrdersCommand = new Command(async () => await ExecuteLoadOrders());
            SelectSaleOrderCommand = new Command(OnSelectSaleOrder);
            SaleOrders = new List<SaleOrderDto>();
            // The three mode toggles keep at most one of IsAdjustTips, IsVoid and IsRefund true.
            // Pressing the active mode turns it off. Pressing another mode turns it on and clears
            // the other two; for example, with IsVoid on, OpenRefundCommand sets IsRefund and
            // clears IsVoid.
            OpenAdjustTipCommand = new Command(() =>
            {
                if (IsAdjustTips)
                {
                    IsAdjustTips = false;
                }
                else
                {
                    IsAdjustTips = true;
                    IsRefund = false;
                    IsVoid = false;
                }
            });
            OpenVoidCommand = new Command(() =>
            {
                if (IsVoid)
                {
                    IsVoid = false;
                }
                else
                {
                    IsVoid = true;
                    IsAdjustTips = false;
                    IsRefund = false;
                }
            });
            OpenRefundCommand = new Command(() =>
            {
                if (IsRefund)
                {
                    IsRefund = false;
                }
                else
                {
                    IsRefund = true;
                    IsAdjustTips = false;
                    IsVoid = false;
                }
            });
            so1 = null;
            so2 = null;
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else
            {
                FlowListViewColumnCount = 2;
            }
            ScrollViewHeight = App.ScreenHeight - 180;

            if (Device.RuntimePlatform == "UWP")
            {
                FlowListViewRowHeight = 220;
            }
            else
            {
                FlowListViewRowHeight = 150;
            }

            // Picks the column count by screen width: 720 or less gives 1 column, 721 to 900 gives
            // 3, and anything wider gives 4. For example, a width of 800 gives 3 columns and 1024
            // gives 4.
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
            // Both loads start here and are stored as tasks rather than awaited, because a
            // constructor cannot await. Callers can await LoadStorePolicyTask to know when the
            // settings have been applied.
            LoadStorePolicyTask = LoadStorePolicyAsync();
            LoadItemsTask = OnLoadItems();
        }

        private void OnSelectProvider(object obj)
        {
            // SelectedProvider's setter ignores null, so once a provider has been chosen this
            // branch keeps navigating to it. The toast appears only when no provider has been set
            // yet.
            if (SelectedProvider != null)
            {
                NavigateToServicePage(SelectedProvider);
            }
            else
            {
                deviceInfo.ShortToast("Select other item and come back");
            }
        }

        private Task LoadItemsTask { get; set; }

        internal async Task OnLoadItems()
        {
            // Providers must be loaded first, because the restaurant branch below looks up the
            // preselected provider in ProviderList.
            await LoadOrdersAndTechsAsync();

            // For this business type, reselects the provider of the first current-sale item with a
            // positive ProductId. If no provider matches, null is passed and the setter keeps the
            // previous selection.
            if (App.BusinessType == "NativeRestaurant")
            {
                var previousOrderItem = (from x in App.SaleOrder.SaleOrderItems
                    where x.ProductId > 0
                    select x).FirstOrDefault();
                if (previousOrderItem != null)
                {
                    SelectedProvider = ProviderList?.Where(x => x.Id == previousOrderItem.ProviderId).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Runs the provider load and then the order load, one after the other. Each catches and
        /// reports its own errors, so a provider failure does not stop the orders from loading.
        /// </summary>
        public async Task LoadOrdersAndTechsAsync()
        {
            await ExecuteLoadTechs();
            await ExecuteLoadOrders();
        }

        public int FlowListViewRowHeight { get; set; }
        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }

        public ObservableCollection<ProviderDto> ProviderList
        {
            get => providerList;
            set => SetProperty(ref providerList, value);
        }

        /// <summary>
        /// Null assignments, such as a list clearing its selection, are ignored, so the last
        /// non-null provider stays selected.
        /// </summary>
        public ProviderDto SelectedProvider
        {
            get => selectedProvider;
            set
            {
                if (value != null)
                {
                    SetProperty(ref selectedProvider, value);
                }
            }
        }

        public Command SelectProviderCommand { get; private set; }
        public Command LoadItemsCommand { get; private set; }

        public Command LoadOrdersCommand { get; private set; }

        public Command SelectSaleOrderCommand { get; private set; }
        public Command OpenAdjustTipCommand { get; private set; }
        public Command OpenVoidCommand { get; private set; }
        public Command OpenRefundCommand { get; private set; }

        public string TerminalUserName
        {
            get => terminalUserName;
            set => SetProperty(ref terminalUserName, value);
        }

        /// <summary>
        /// Builds a one-quantity sale item from the product, with UnitPriceBeforeDiscount equal to
        /// UnitPrice, and tags it with the given provider. It appends the item to App.SaleOrder and
        /// then echoes it to exactly one customer display. providerDto is dereferenced directly, so
        /// callers must pass a provider; a null product returns without changing the sale.
        /// </summary>
        internal void AddProductToSaleOrder(ProductDto productDto, ProviderDto providerDto)
        {
            var product = productDto;
            if (product == null)
            {
                return;
            }

            var saleOrderItem = new SaleOrderItemDto
            {
                Id = 0,
                ProductId = product.Id,
                CreatedOn = DateTime.Now,
                Name = product.Name,
                Quantity = 1,
                UnitPrice = product.Price,
                UnitPriceBeforeDiscount = product.Price,
                SaleTaxRate = product.SaleTaxRate,
                StandardCost = product.StandardCost,
                PrinterName = product.PrinterName,
                ServicePrinted = false,
                IsGiftCard = product.IsGiftCard
            };

            saleOrderItem.ProviderId = providerDto.Id;
            saleOrderItem.ProviderName = providerDto.Name;
            // Computed before the item is added, so the SubtotalBeforeTax shown on the displays
            // below reflects these values.
            saleOrderItem.ComputeValues();
            App.SaleOrder.SaleOrderItems.Add(saleOrderItem);
            // Recomputed as the sum over all items, not incremented. For example, existing
            // quantities 2 and 1 plus this new item give 4.
            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            // Display choice is ordered: Elo Paypoint wins if enabled, then POSX, and only
            // otherwise the HP display.
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay($"{saleOrderItem.Name}",
                    $"{saleOrderItem.SubtotalBeforeTax:c}+");
            }
            else if (App.UsePOSX)
            {
                // POSX gets the line twice: a plain two-line print, then a text-typed payload for
                // the secondary LCD. The LCD copy omits the trailing plus sign used on the first
                // line.
                VFDService.Print(saleOrderItem.Name, $"{saleOrderItem.SubtotalBeforeTax:c}+");
                var vfdData = new VFDdata();
                vfdData.type = "text";
                vfdData.title = $"{saleOrderItem.Name}";
                vfdData.content = $"{saleOrderItem.SubtotalBeforeTax:c}";
                VFDService.PrintViceLCD(vfdData);
            }
            else
            {
                // Add for HPCFD
                var cfdItem = new HPCFDdata()
                {
                    Name = saleOrderItem.NameNotes,
                    Amount = saleOrderItem.SubtotalBeforeTax,
                    ImageUrl = CFDEnum.ShoppingCart.ToString()
                };
                HPCFDService.PrintHPCDF(cfdItem);
            }
        }

        public List<SaleOrderDto> SaleOrders
        {
            get => saleOrders;
            set => SetProperty(ref saleOrders, value);
        }

        public ObservableCollection<SaleOrderDto> FilteredSaleOrders
        {
            get => filteredSaleOrders;
            set => SetProperty(ref filteredSaleOrders, value);
        }

        public SaleOrderDto SelectedSaleOrder
        {
            get => selectedSaleOrder;
            set
            {
                if (value != null)
                {
                    SetProperty(ref selectedSaleOrder, value);
                }
            }
        }

        public bool IsAdjustTips
        {
            get => isAdjustTips;
            set => SetProperty(ref isAdjustTips, value);
        }

        public bool IsVoid
        {
            get => isVoid;
            set => SetProperty(ref isVoid, value);
        }

        public bool IsRefund
        {
            get => isRefund;
            set => SetProperty(ref isRefund, value);
        }

        /// <summary>
        /// In realtime mode the server list is always fetched and tardiness is flagged. Otherwise
        /// the newest cached SQLite row is used, and the server is called only when there is no
        /// cache. Either way, a non-empty result is written back over the newest cache row, or into
        /// a new row when none exists.
        /// </summary>
        private async Task ExecuteLoadTechs()
        {
            try
            {
                var jsonHelper = new JsonHelpers<List<ProviderDto>>();
                if (App.RealtimeTechInfo)
                {
                    var api = new PrinozoApi<List<ProviderDto>>();
                    // The date is formatted with the invariant culture so the query string reads
                    // yyyy-MM-dd whatever the device locale is.
                    var providerList = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}");
                    foreach (var provider in providerList)
                    {
                        // Flags a provider as tardy when they signed in after today's start time.
                        // For example, with a start of 09:30 from Business_Hours, a 09:45 sign-in
                        // is tardy and a 09:20 sign-in is not.
                        if (provider.LastSignedInTime > App.StartWorkTime)
                        {
                            provider.IsTardy = true;
                        }
                    }
                    // Sorted by sign-in time, earliest first.
                    ProviderList = new ObservableCollection<ProviderDto>(
                        providerList.OrderBy(x => x.LastSignedInTime));
                }
                else
                {
                    var previousList = sqliteDatabase.GetAllProviderLists().LastOrDefault();
                    if (previousList != null)
                    {
                        var providerList = jsonHelper.JsonDeserializer(previousList.JsonStringProperty);
                        // The cached list is used in its stored order and its tardiness flags are
                        // not recomputed. It keeps whatever was saved, which on the server paths
                        // was already sorted.
                        ProviderList = new ObservableCollection<ProviderDto>(providerList);
                    }
                    else
                    {
                        var api = new PrinozoApi<List<ProviderDto>>();
                        var providerList = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}");
                        // On first run this inserts a cache row. The block below then finds that
                        // row as the newest one and overwrites it with the same list.
                        sqliteDatabase.SaveProviderList(new SqliteProviderList
                        {
                            JsonStringProperty = jsonHelper.JsonSerializer(providerList)
                        });
                        ProviderList = new ObservableCollection<ProviderDto>(providerList
                            .OrderBy(x => x.LastSignedInTime));
                    }
                }

                if (ProviderList.Any())
                {
                    var providerListString = jsonHelper.JsonSerializer(ProviderList.ToList());
                    var p = sqliteDatabase.GetAllProviderLists().LastOrDefault();
                    if (p != null)
                    {
                        p.JsonStringProperty = providerListString;
                        sqliteDatabase.SaveProviderList(p);
                    }
                    else
                    {
                        sqliteDatabase.SaveProviderList(new SqliteProviderList
                        {
                            JsonStringProperty = providerListString
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayNotification("Unable to load providers" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Replaces both SaleOrders and FilteredSaleOrders with fresh lists, so bound views are
        /// notified through SetProperty. Realtime mode asks for untipped orders and sorts them by
        /// Untipped; the other mode keeps the server's order.
        /// </summary>
        public async Task ExecuteLoadOrders()
        {
            try
            {
                var api = new PrinozoApi<List<SaleOrderDto>>();
                if (App.RealtimeTechInfo)
                {
                    SaleOrders = await api.GetAsync("saleorders?untipped=true");
                    FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(
                        SaleOrders.OrderBy(x => x.Untipped)
                    );
                }
                else
                {
                    SaleOrders = await api.GetAsync("saleorders?untipped=false");
                    FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(
                        SaleOrders);
                }
            }
            catch (Exception ex)
            {
                // When offline, both lists keep their previous contents and only a toast is shown.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    deviceInfo.LongToast("Internet disconnected");
                }
                else
                {
                    // Clears the existing list in place. Because it is a List rather than an
                    // observable collection, no change notification is raised, and
                    // FilteredSaleOrders is left as it was.
                    SaleOrders.Clear();
                    deviceInfo.LongToast("Unable to load tickets: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Always goes to the server, whatever App.RealtimeTechInfo says, and always requests
        /// untipped orders. The provider and order downloads are in separate try blocks, so a
        /// failure in one does not prevent the other.
        /// </summary>
        internal async Task RefreshTechsAndOrdersAsync()
        {
            try
            {
                {
                    var api = new PrinozoApi<List<ProviderDto>>();
                    var providerList = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}");
                    foreach (var provider in providerList)
                    {
                        if (provider.LastSignedInTime > App.StartWorkTime)
                        {
                            provider.IsTardy = true;
                        }
                    }
                    ProviderList = new ObservableCollection<ProviderDto>(
                        providerList.OrderBy(x => x.LastSignedInTime));
                }
            }
            catch (Exception ex)
            {
                DisplayNotification("Unable to download Technicians " + ex.Message);
            }

            // Runs even when the download failed, re-saving whatever ProviderList already holds.
            // If ProviderList was never set, nothing is saved.
            if (ProviderList != null && ProviderList.Any())
            {
                var providerListString = new JsonHelpers<List<ProviderDto>>().JsonSerializer(ProviderList.ToList());
                var p = sqliteDatabase.GetAllProviderLists().LastOrDefault();
                if (p != null)
                {
                    p.JsonStringProperty = providerListString;
                    sqliteDatabase.SaveProviderList(p);
                }
                else
                {
                    sqliteDatabase.SaveProviderList(new SqliteProviderList
                    {
                        JsonStringProperty = providerListString
                    });
                }
            }

            try
            {
                var api = new PrinozoApi<List<SaleOrderDto>>();

                SaleOrders = await api.GetAsync("saleorders?untipped=true");
                FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(
                    SaleOrders.OrderBy(x => x.Untipped));
            }
            catch (Exception ex)
            {
                DisplayNotification("Unable to download orders " + ex.Message);
            }
        }

        /// <summary>
        /// Reapplies cached store settings (without reload), then refreshes the device-user and
        /// category caches from the cloud. It rebuilds App.Categories from the category row now in
        /// the cache and replaces image references with the results of DownloadImage.
        /// </summary>
        public async Task RefreshDeviceUsersAndCategories()
        {
            await LoadStorePolicyAsync();

            var sqliteDeviceUserList = await new PrinozoCloudService().GetDeviceUsers();
            var previousUserList = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();
            // A null result or an empty JSON array leaves the cached device users untouched, so a
            // failed or empty download does not wipe the saved list.
            if (sqliteDeviceUserList != null && sqliteDeviceUserList.JsonStringProperty != "[]")
            {
                if (previousUserList != null)
                {
                    previousUserList.JsonStringProperty = sqliteDeviceUserList.JsonStringProperty;
                    sqliteDatabase.SaveDeviceUserList(previousUserList);
                }
                else
                {
                    sqliteDatabase.SaveDeviceUserList(sqliteDeviceUserList);
                }
            }

            SqliteCategory sqliteCategoryList = new SqliteCategory();

            sqliteCategoryList = await new PrinozoCloudService().GetCategories();
            var previousCategoryList = sqliteDatabase.GetAllCategories().LastOrDefault();
            // As with device users, a null result or an empty array keeps the previous categories.
            // previousCategoryList then still points at the cached row used below.
            if (sqliteCategoryList != null && sqliteCategoryList.JsonStringProperty != "[]")
            {
                if (previousCategoryList != null)
                {
                    previousCategoryList.JsonStringProperty = sqliteCategoryList.JsonStringProperty;
                    sqliteDatabase.SaveCategory(previousCategoryList);
                }
                else
                {
                    sqliteDatabase.SaveCategory(sqliteCategoryList);
                    // Lets the rebuild below read from the category list just saved, when there
                    // was no earlier cache row.
                    previousCategoryList = sqliteCategoryList;
                }
            }

            // Returns without touching App.Categories when neither the cloud nor the cache
            // supplied categories.
            if (previousCategoryList == null)
            {
                return;
            }

            App.Categories = new ObservableCollection<CategoryDto>(
                new JsonHelpers<List<CategoryDto>>().JsonDeserializer(previousCategoryList.JsonStringProperty));
            var imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);

            foreach (var item in App.Categories)
            {
                foreach (var listProduct in item.ListProducts)
                {
                    if (!string.IsNullOrEmpty(listProduct.ImageUri))
                    {
                        string image = listProduct.ImageUri;
                        // References not containing "images/" are treated as bare file names and
                        // get the server image folder prepended. For example, "nail art.png"
                        // becomes imageBaseUrl + "/images/nail art.png" before spaces are encoded.
                        if (!listProduct.ImageUri.ToLower().Contains("images/"))
                        {
                            image = imageBaseUrl + "/images/" + image;
                        }

                        // Only spaces are percent-encoded; other characters in the name pass
                        // through unchanged.
                        image = image.Replace(" ", "%20");
                        listProduct.ImageUri = await fileService.DownloadImage(image, true);
                    }

                    // Iterates over a ToList copy so that products can be removed from
                    // listProduct.Products inside the loop without invalidating the enumeration.
                    foreach (var product in listProduct.Products.ToList())
                    {
                        if (!string.IsNullOrEmpty(product.ImageUri))
                        {
                            string image = product.ImageUri;
                            if (!product.ImageUri.ToLower().Contains("/images"))
                            {
                                image = imageBaseUrl + "/images/" + image;
                            }

                            image = image.Replace(" ", "%20");
                            product.ImageUri = await fileService.DownloadImage(image, true);
                        }

                        // Hidden products are removed only after their image has been downloaded.
                        // They stay in the list when App.ShowAllProducts is set.
                        if (!App.ShowAllProducts && !product.ShowOnApp)
                        {
                            listProduct.Products.Remove(product);
                        }
                    }
                }
            }
        }

        private void OnSelectSaleOrder(object obj)
        {
            if (SelectedSaleOrder == null)
            {
                return;
            }

            // Only a paid order with zero tips and a card payment goes to the tip dialog. Every
            // other order, including unpaid ones, goes to the checkout prompt.
            if (SelectedSaleOrder.Paid && SelectedSaleOrder.Tips == 0 &&
                SelectedSaleOrder.HasCardPayment)
            {
                DisplayAddTip(SelectedSaleOrder);
            }
            else
            {
                DisplayCheckoutConfirm("Please select: ");
            }
        }

        /// <summary>
        /// Deletes the order, waits one second, then reloads the order list. The reload runs even
        /// when the cancel was skipped because IsBusy was set, or when it failed.
        /// </summary>
        public async Task CancelPendingOrder(long orderId)
        {
            await ExecuteCancelOrder(orderId);
            await Task.Delay(1000);
            await ExecuteLoadOrders();
        }

        internal async Task ExecuteCancelOrder(long orderId)
        {
            // Re-entrancy guard: a second cancel while one is in progress returns at once, without
            // any message.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            var response = string.Empty;
            try
            {
                var api = new PrinozoApi<string>();

                response = await api.DeleteAsync($"saleorders/{orderId}");
                // The log entry uses SelectedSaleOrder's number, not orderId, so it names
                // whichever order is currently selected.
                await LogHelpers.PostLogAsync("** Cancelled order #" + SelectedSaleOrder.OrderNumber);
                deviceInfo.ShortToast("Server response: " + response);
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast("Error: " + ex.Message);
            }

            // Reset after the catch, so IsBusy is cleared whether the delete succeeded or threw.
            IsBusy = false;
        }

        /// <summary>
        /// Posts a coupon payment covering the full balance due and then reloads the orders. Since
        /// the method is async void, callers cannot await it or catch its exceptions, so the outer
        /// catch reports every failure through DisplayNotification2. The order id and number come
        /// from SelectedSaleOrder, while the amount comes from the saleOrder argument.
        /// </summary>
        internal async void ProcessCouponPayment(SaleOrderDto saleOrder)
        {
            try
            {
                var payment = new PaymentDto();
                payment.TerminalId = App.UserName;
                payment.UserTrace = App.TerminalUser.UserName;
                payment.OperatorId = App.TerminalUser.UserName;
                payment.OrderId = SelectedSaleOrder.Id;
                // Amount and Tender both equal the balance due and Change is 0, so the coupon
                // settles exactly what is owed.
                payment.Amount = saleOrder.BalanceDue;
                payment.Tender = saleOrder.BalanceDue;
                payment.Change = 0;
                payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
                payment.PaymentMethod = "Coupon";
                payment.PaymentType = "Sale";
                payment.Ref = "User force close";
                payment.ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
                payment.ServerTime = DateTime.Now.ToString("hh:mm:ss tt");
                payment.Time = DateTime.Now.ToString();
                // Replaces the TerminalId set above, so the posted payment carries the uppercased
                // device identifier, or null when the device returns none.
                payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
                var api = new PrinozoApi<PaymentDto>();
                var apiResult = string.Empty;
                try
                {
                    // A connection failure is only toasted here. Execution continues to the result
                    // check and the order reload below.
                    apiResult = await api.PostAsync("payments", payment);
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Unable to connect store server: " + ex.Message);
                }

                var owingMessage = string.Empty;
                var invoiceNo = SelectedSaleOrder.Id;
                // Success is judged by whether the server's response text contains the order
                // number. Any other response is shown verbatim as the reason the coupon failed.
                if (apiResult.Contains(SelectedSaleOrder.OrderNumber))
                {
                    owingMessage = "Payment completed";
                }
                else
                {
                    owingMessage = apiResult;
                    var message = $"Order #{SelectedSaleOrder.OrderNumber}" +
                                  $"{Environment.NewLine}Amount: {payment.Amount:c}" +
                                  Environment.NewLine +
                                  owingMessage;
                    DisplayNotification2("Unable to apply coupon", message);
                }

                // Reloads even after a failed payment, so the list reflects whatever the server
                // recorded.
                await ExecuteLoadOrders();
            }
            catch (Exception ex)
            {
                DisplayNotification2("Unable to apply coupon", ex.Message);
            }
        }

        /// <summary>
        /// Discards any local selection state by reloading orders from the server. Because it is
        /// async void, callers cannot await completion.
        /// </summary>
        internal async void CancelSelection()
        {
            await ExecuteLoadOrders();
        }

        public string[] UserList
        {
            get => userList;
            set => SetProperty(ref userList, value);
        }

        public Task LoadStorePolicyTask { get; private set; }

        /// <summary>
        /// With reload set, this always fetches settings from the cloud and writes non-empty JSON
        /// over the newest cached row, or into a new row. Without reload, the cache is used and the
        /// cloud is called only when the cache is empty. The resulting JSON is then parsed and
        /// applied to App-wide settings one entry at a time.
        /// </summary>
        private async Task LoadStorePolicyAsync(bool reload = false)
        {
            var storeSetting = new SqliteStoreSetting();
            if (reload)
            {
                storeSetting = await new PrinozoCloudService().GetStoreSettings();
                if (!string.IsNullOrEmpty(storeSetting.JsonStringProperty))
                {
                    var p = sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                    if (p != null)
                    {
                        p.JsonStringProperty = storeSetting.JsonStringProperty;
                        sqliteDatabase.SaveStoreSetting(p);
                    }
                    else
                    {
                        sqliteDatabase.SaveStoreSetting(storeSetting);
                    }
                }
            }
            else
            {
                storeSetting = sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                if (storeSetting == null)
                {
                    storeSetting = await new PrinozoCloudService().GetStoreSettings();
                    if (!string.IsNullOrEmpty(storeSetting.JsonStringProperty))
                    {
                        sqliteDatabase.SaveStoreSetting(storeSetting);
                    }
                }
            }

            // A null result means no usable settings, whether from a failed download or
            // unparseable JSON. The method then reports a connection problem and applies nothing.
            var settingList = new JsonHelpers<List<GabsSetting>>().JsonDeserializer(storeSetting.JsonStringProperty);
            if (settingList == null)
            {
                DisplayNotification("Unable to connect to cloud data center. Please check your network connection");
                return;
            }

            foreach (var s in settingList)
            {
                // Each setting is applied inside its own try, so one bad value shows a toast and
                // the remaining settings are still processed.
                try
                {
                    if (s.Name == PrinozoSettingName.Store_Key.ToString())
                    {
                        App.StoreKey = s.Value;
                    }

                    if (s.Name == PrinozoSettingName.Is_Gratuity_Auto_Charge.ToString())
                    {
                        // Case-insensitive comparison, so "yes" and "Yes" also enable auto
                        // gratuity; any other value, including null, disables it.
                        if (s.Value?.ToUpper() == "YES")
                        {
                            App.AutoGratuity = true;
                        }
                        else
                        {
                            App.AutoGratuity = false;
                        }
                    }

                    if (s.Name == PrinozoSettingName.Gratuity_Auto_Charge_Base.ToString())
                    {
                        var resultValue = 6;
                        var succeeded = int.TryParse(s.Value, out resultValue);
                        // int.TryParse writes 0 to its out argument on failure, so a missing or
                        // non-numeric value falls back to 6 guests here.
                        App.AutoGratuityStartingGuests = succeeded ? resultValue : 6;
                    }

                    if (s.Name == PrinozoSettingName.Gratuity_Auto_Charge_Rate.ToString())
                    {
                        var resultValue = 0.15M;
                        // Whatever decimal.TryParse writes to its out argument is assigned,
                        // whether or not the parse succeeded.
                        var succeeded = decimal.TryParse(s.Value, out resultValue);
                        App.AutoGratuityRate = resultValue;
                    }

                    if (s.Name == PrinozoSettingName.Business_Hours.ToString())
                    {
                        var jsonHelper = new JsonHelpers<List<BusinessHours>>();
                        var openHourList = jsonHelper.JsonDeserializer(s.Value);
                        // Only the entry whose day matches today's DayOfWeek name, such as
                        // "Monday", is used. Its start time sets StartWorkTime, which the provider
                        // loads use for tardiness.
                        foreach (var item in openHourList)
                        {
                            if (item.day == DateTime.Today.DayOfWeek.ToString())
                            {
                                // Splits an "HH:mm" start on the colon. For example, "09:30" gives
                                // hour 9 and minute 30, so StartWorkTime becomes today at 09:30. A
                                // part that fails to parse counts as 0.
                                var time = item.start.Split(':').ToArray();
                                int hour = 0;
                                int minute = 0;
                                int.TryParse(time[0], out hour);
                                int.TryParse(time[1], out minute);
                                var tempTime = DateTime.Today;
                                tempTime = tempTime.AddHours(hour);
                                App.StartWorkTime = tempTime.AddMinutes(minute);
                            }
                        }

                        continue;
                    }
                }
                 catch (Exception ex)
                    {
                        deviceInfo.ShortToast(ex.Message);
                    }
            }
        }
    }
}
