/*
 * Drives a point-of-sale ordering screen. It loads tables, menu categories, device users and store
 * settings from a cloud service into local SQLite and static App state, lets the user pick a
 * category, product and table, and builds up the shared current order held in App.SaleOrder. The
 * constructor copies that order into bindable totals and starts OnLoadCategoriesAsync, whose steps
 * run one after another: categories and tables, then device users, then store settings. Edits such
 * as adding, deleting, discounting, fixing quantities, or changing table or guest count change
 * App.SaleOrder first; UpdateCart or UpdateSaleOrderItems then rebuilds the bound line list and
 * totals from it. Messages reach the page through Action callbacks it assigns, and
 * OnSubmitOrderOnly saves the order locally, submits it to the cloud, and for dine-in may print a
 * kitchen ticket and submit the order again.
 */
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
using Xamarin.Forms;

namespace BrineRex
{
    /// <summary>
    /// Overrides UpdateCart from CartBaseViewModel and calls the base version last, so the base
    /// refresh runs after this class has rebuilt its own totals from App.SaleOrder.
    /// </summary>
    public class MCategoryViewModel : CartBaseViewModel
    {
        #region Properties
        /// <summary>
        /// The page assigns these callbacks. DisplayNotification, OpenAddOnGroupAction and
        /// DisplayTrans are invoked here without null checks, so the page must set them before the
        /// paths that call them run.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action<string> DisplayLocalSavedTicket;
        public Action<CategoryDto> GoToListProductPage;
        public Action<DisplayTransResponse> DisplayTrans;
        public Action<SaleOrderItemDto> ShowQuantity;
        public Action<SaleOrderItemDto> OpenModifier;
        public Action<SaleOrderItemDto> OpenAddOnGroupAction;
        public Task LoadTableTask { get; private set; }
        /// <summary>
        /// Resolved from the Autofac container in the constructor; ViewTransactions sends its
        /// display requests through it.
        /// </summary>
        public ICardPayment paymentService;
        /// <summary>
        /// Set by ExecuteLoadProductById to the product found in SQLite for the requested id.
        /// </summary>
        public ProductDto _productDto { get; set; }
        /// <summary>
        /// Starts as an empty ListProductDto. ExecuteLoadProductById replaces it only when the
        /// loaded product's parent list item is found, otherwise the previous value stays.
        /// </summary>
        public ListProductDto _listItemDto { get; set; }
        /// <summary>
        /// When non-null, AddProductToSaleOrder copies its Id and Name onto each new line that is
        /// not a gift card.
        /// </summary>
        public ProviderDto _provider { get; set; }
        public SaleOrderDto _myOrderToCheckout;
        public string _orderNumber;
        /// <summary>
        /// Used for short and long toasts and for pushed error notifications during loading and
        /// submitting.
        /// </summary>
        private IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IFileOperation fileService;
        public IOpenAppService openService;
        #endregion

        #region constructor
        /// <summary>
        /// Wires services and commands, copies the current App.SaleOrder into the bound properties,
        /// and starts the first data load without waiting for it.
        /// </summary>
        public MCategoryViewModel() : base()
        {
            // Card payment comes from the Autofac container. The device services come from
            // Xamarin.Forms DependencyService, which returns the platform's registered
            // implementation.
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            fileService = DependencyService.Get<IFileOperation>();
            openService = DependencyService.Get<IOpenAppService>();

            _listItemDto = new ListProductDto();
            GoToProductCommand = new Command(ShowListProducts);
            SelectTableCommand = new Command(OnSelectTable);
            RefreshTicketCommand = new Command(OnRefreshTicket);
            SelectListProductCommand = new Command(AddProductToSaleOrder);

            Categories = new ObservableCollection<CategoryDto>();
            // Starts the bound list in step with the shared order's lines. Later refreshes replace
            // this collection rather than editing it.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);

            SaleOrderQuantity = App.SaleOrder.ItemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            CustomerPhone = App.SaleOrder.CustomerPhone;
            OrderNotes = App.SaleOrder.Notes;

            // The #0 format prints at least one digit, so a short order number of 0 shows as "0"
            // rather than nothing.
            CustomerName = $"{App.SaleOrder.ShortOrderNumber:#0} {App.SaleOrder.TableName}  {App.SaleOrder.CustomerFullName}";
            // The two flags are always set opposite to each other, so the view gets exactly one of
            // the table mapping or table dropdown modes.
            UseTableMapping = App.UseTableMapping;
            UseTableDropdown = !App.UseTableMapping;

            // A non-empty table name from the order is shown; otherwise a placeholder is used.
            // This placeholder is non-empty, so the setter keeps it as written.
            if (!string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                TableName = App.SaleOrder.TableName;
            }
            else
            {
                TableName = "Select Table";
            }

            // A missing terminal user is replaced by an empty DeviceUserDto, so later reads of
            // App.TerminalUser.UserName in ExecuteLoadSingleOrder and OnSubmitOrderOnly have an
            // object to read. The login label is set only when a user name exists.
            if (App.TerminalUser != null)
            {
                if (App.TerminalUser.UserName != null)
                    TerminalUserName = "login user: " + App.TerminalUser.UserName?.ToUpper();
            }
            else
            {
                App.TerminalUser = new DeviceUserDto();
            }
            FlowListViewColumnCount = 1;
            // The scroll area follows the screen height: a screen height of 800 gives 620.
            ScrollViewHeight = App.ScreenHeight - 180;

            // Constructors cannot await, so the load runs on its own. Keeping the task in
            // LoadCategoryTask lets callers await its completion or observe a failure.
            LoadCategoryTask = OnLoadCategoriesAsync(false);
        }
        #endregion

        #region table loading
        /// <summary>
        /// Runs on the thread pool. When a table is preset nothing happens; otherwise the app-wide
        /// table id and name are cleared before the list is reloaded.
        /// </summary>
        private Task LoadTablesAsync()
        {
            return Task.Run(() =>
            {
                if (!App.PresetTable)
                {
                    App.TableId = 0;
                    App.TableName = string.Empty;
                    ExecuteLoadTables();
                }
            });
        }

        /// <summary>
        /// Replaces TableList with every table stored in SQLite. If reading fails, the message goes
        /// to DisplayNotification and the previous list stays bound.
        /// </summary>
        public void ExecuteLoadTables()
        {
            try
            {
                var tables = SqliteHelpers.sqliteDatabase.GetAllTableDto();
                TableList = new ObservableCollection<TableDto>(tables);
            }
            catch (Exception ex)
            {
                DisplayNotification($"Unable to load delivery options{Environment.NewLine}{ex.Message}");
            }
        }
        #endregion
        #region refresh ticket

        /// <summary>
        /// Clears the collection the view is currently bound to, swaps in a fresh copy of the
        /// shared order's lines, and ends any busy state the caller set.
        /// </summary>
        internal void OnRefreshTicket(object obj)
        {
            SaleOrderItems.Clear();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            IsBusy = false;
        }
        #endregion
        #region Table
        /// <summary>
        /// Copies SelectedTable into the order without refreshing the cart, so SelectedTable must
        /// be non-null when the command runs. The SelectedTable setter does the same and also
        /// updates App.TableId and App.TableName and calls UpdateCart.
        /// </summary>
        private void OnSelectTable(object obj)
        {
            App.SaleOrder.TableId = SelectedTable.Id;
            App.SaleOrder.TableName = SelectedTable.Name;
        }
        #endregion

        #region getter setter ui binding properies
        /// <summary>
        /// Holds the list products of the selected category. ExecuteLoadListProducts replaces it
        /// with a new collection on each category change.
        /// </summary>
        ObservableCollection<ListProductDto> listProducts;
        public ObservableCollection<ListProductDto> ListProducts
        {
            get
            {
                return listProducts;
            }
            set
            {
                SetProperty(ref listProducts, value);
            }
        }

        ListProductDto selectedListProduct;
        public ListProductDto SelectedListProduct
        {
            get
            {
                return selectedListProduct;
            }
            set
            {
                // Null assignments are ignored, so clearing the selection from the view keeps the
                // previous product. AddProductToSaleOrder reads this value and needs it non-null.
                if (value != null)
                {
                    SetProperty(ref selectedListProduct, value);
                }
            }
        }

        /// <summary>
        /// Holds the total unit count across all lines, set after a product is added.
        /// </summary>
        decimal ticketQnty;
        public decimal TicketQnty
        {
            get
            {
                return ticketQnty;
            }
            set
            {
                SetProperty(ref ticketQnty, value);
            }
        }
        bool displaySubmitButton;
        public bool DisplaySubmitButton
        {
            get
            {
                return displaySubmitButton;
            }
            set
            {
                SetProperty(ref displaySubmitButton, value);
            }
        }

        bool isCartIconVisible;
        public bool IsCartIconVisible
        {
            get
            {
                return isCartIconVisible;
            }
            set
            {
                SetProperty(ref isCartIconVisible, value);
            }
        }
        bool isTicketVisible;
        public bool IsTicketVisible
        {
            get
            {
                return isTicketVisible;
            }
            set
            {
                SetProperty(ref isTicketVisible, value);
            }
        }
        /// <summary>
        /// Queries SQLite for today's pending orders on every read and raises no change
        /// notification, so the color changes only when the binding reads it again. Any pending
        /// order gives LightSeaGreen and none gives Gray.
        /// </summary>
        public Color PendingOrderColor
        {
            get
            {
                var sqliteOrder = SqliteHelpers.sqliteDatabase.GetTodayPendingSaleOrders().ToList();
                if (sqliteOrder != null && sqliteOrder.Any())
                {
                    return Color.LightSeaGreen;
                }
                return Color.Gray;
            }
        }

        bool useTableMapping;
        public bool UseTableMapping
        {
            get
            {
                return useTableMapping;
            }
            set
            {
                SetProperty(ref useTableMapping, value);
            }
        }

        bool useTableDropdown;
        public bool UseTableDropdown
        {
            get
            {
                return useTableDropdown;
            }
            set
            {
                SetProperty(ref useTableDropdown, value);
            }
        }

        int ticketWidth;
        public int TicketWidth
        {
            get
            {
                return ticketWidth;
            }
            set
            {
                SetProperty(ref ticketWidth, value);
            }
        }
        /// <summary>
        /// Holds a copy of App.SaleOrder.SaleOrderItems and is replaced wholesale on each refresh.
        /// Adding to this collection does not add to the order, so edits go through App.SaleOrder
        /// followed by a refresh.
        /// </summary>
        ObservableCollection<SaleOrderItemDto> saleOrderItems;
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get
            {
                return saleOrderItems;
            }
            set
            {
                SetProperty(ref saleOrderItems, value);
            }
        }

        SaleOrderItemDto selectedSaleOrderItem;
        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get
            {
                return selectedSaleOrderItem;
            }
            set
            {
                SetProperty(ref selectedSaleOrderItem, value);
            }
        }

        /// <summary>
        /// UpdateCart and the constructor fill this from the order's ItemCount, while
        /// UpdateSaleOrderItems fills it with the sum of line quantities.
        /// </summary>
        decimal saleOrderQuantity;
        public decimal SaleOrderQuantity
        {
            get
            {
                return saleOrderQuantity;
            }
            set
            {
                SetProperty(ref saleOrderQuantity, value);
            }
        }

        decimal saleOrderSubTotal;
        public decimal SaleOrderSubTotal
        {
            get
            {
                return saleOrderSubTotal;
            }
            set
            {
                SetProperty(ref saleOrderSubTotal, value);
            }
        }
        decimal saleOrderSaleTax;
        public decimal SaleOrderSaleTax
        {
            get
            {
                return saleOrderSaleTax;
            }
            set
            {
                SetProperty(ref saleOrderSaleTax, value);
            }
        }

        decimal saleOrderServiceCharge;
        public decimal SaleOrderServiceCharge
        {
            get
            {
                return saleOrderServiceCharge;
            }
            set
            {
                SetProperty(ref saleOrderServiceCharge, value);
            }
        }

        decimal saleOrderGrandTotal;
        public decimal SaleOrderGrandTotal
        {
            get
            {
                return saleOrderGrandTotal;
            }
            set
            {
                SetProperty(ref saleOrderGrandTotal, value);
            }
        }
        decimal saleOrderBalanceDue;
        public decimal SaleOrderBalanceDue
        {
            get
            {
                return saleOrderBalanceDue;
            }
            set
            {
                SetProperty(ref saleOrderBalanceDue, value);
            }
        }
        /// <summary>
        /// Holds the percent taken off each line's pre-discount price in ApplyDiscount.
        /// ApplyDiscount clamps values above 100, so 150 acts as 100.
        /// </summary>
        decimal discountPercentage;
        public decimal DiscountPercentage
        {
            get
            {
                return discountPercentage;
            }
            set
            {
                SetProperty(ref discountPercentage, value);
            }
        }
        string orderNotes;
        public string OrderNotes
        {
            get
            {
                return orderNotes;
            }
            set
            {
                SetProperty(ref orderNotes, value);
            }
        }

        string customerPhone;
        public string CustomerPhone
        {
            get { return customerPhone; }
            set
            {
                SetProperty(ref customerPhone, value);
            }
        }
        string customerName;
        public string CustomerName
        {
            get { return customerName; }
            set
            {
                SetProperty(ref customerName, value);
            }
        }
        string tableName;
        public string TableName
        {
            get { return tableName; }
            // A null or empty value becomes "SELECT TABLE", so the label never goes blank, for
            // example when UpdateSaleOrderItems passes the name of an order that has no table.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    value = "SELECT TABLE";
                }
                SetProperty(ref tableName, value);
            }
        }
        string terminalUserName;
        public string TerminalUserName
        {
            get { return terminalUserName; }
            set
            {
                SetProperty(ref terminalUserName, value);
            }
        }

        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }

        string checkoutText;
        public string CheckoutText
        {
            get
            {
                return checkoutText;
            }
            set
            {
                SetProperty(ref checkoutText, value);
            }
        }
        ObservableCollection<CategoryDto> categories;
        public ObservableCollection<CategoryDto> Categories
        {
            get
            {
                return categories;
            }
            // Assigns directly and always raises the change event, even when the same instance is
            // set again. ExecuteLoadCategories and every SearchTerm change go through here.
            set
            {
                categories = value;
                OnPropertyChanged("Categories");

            }
        }
        CategoryDto selectedCategory;
        public CategoryDto SelectedCategory
        {
            get
            {
                return selectedCategory;
            }
            set
            {
                // Null is ignored, so an empty Categories list leaves the previous category
                // selected.
                if (value != null)
                {
                    SetProperty(ref selectedCategory, value);
                }
            }
        }
        /// <summary>
        /// Holds the id of the category whose products are in ListProducts. ShowListProducts
        /// compares against it so that it does not reload the same category.
        /// </summary>
        public long LastSelectedCatId { get; set; }
        ObservableCollection<GroupPeople> groupPeopleList;
        public ObservableCollection<GroupPeople> GroupPeopleList
        {
            set
            {
                SetProperty(ref groupPeopleList, value);
            }
            get
            {
                return groupPeopleList;
            }

        }

        GroupPeople selectedGroupPeopleList;
        public GroupPeople SelectedGroupPeopleList
        {
            set
            {
                // Stores the guest count on the shared order and refreshes the cart. A null
                // selection is stored but leaves the order's guest count unchanged.
                SetProperty(ref selectedGroupPeopleList, value);
                if (selectedGroupPeopleList != null)
                {
                    App.SaleOrder.GuestCount = value.Number;
                    UpdateCart();
                }

            }
            get
            {
                return selectedGroupPeopleList;
            }
        }
        string searchTerm;
        public string SearchTerm
        {
            get
            {
                return searchTerm;
            }
            set
            {
                searchTerm = value;
                OnPropertyChanged("SearchTerm");
                // When no categories are loaded, typing does not filter anything.
                if (App.Categories != null && App.Categories.Any())
                {
                    try
                    {
                        // Filters the full list in App.Categories by case-insensitive substring,
                        // so "piz" matches "Pizza", and an empty term matches every name. If the
                        // term or a category name is null, the exception is swallowed and the
                        // shown list stays as it was.
                        var filterCategory = App.Categories.Where(x => x.Name.ToLower().Contains(searchTerm.ToLower())).ToList();
                        Categories = new ObservableCollection<CategoryDto>(filterCategory);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Holds the load started by the constructor, so a page can await the first data load.
        /// </summary>
        public Task LoadCategoryTask
        {
            get; private set;
        }
        #endregion

        #region LOAD DATA
        /// <summary>
        /// Runs the three loads in sequence. With reload true, each one pulls from the cloud and
        /// overwrites SQLite; with false, it works from what SQLite already holds. The toasts
        /// surround only reload runs, and an exception in any step skips the later ones and reaches
        /// the awaiting caller.
        /// </summary>
        internal async Task OnLoadCategoriesAsync(bool reload)
        {
            if (reload)
            {
                deviceInfo.LongToast("Syncing data, please wait...");
            }

            await ExecuteLoadCategories(reload);
            await ExecuteLoadDeviceUsers(reload);
            await LoadStorePolicyAsync(reload);

            if (reload)
            {
                deviceInfo.LongToast("Data synced");
            }
        }

        private async Task ExecuteLoadDeviceUsers(bool reload)
        {
            // Fetches the user list, serializes it back to JSON and writes it into the last stored
            // device-user row. Nothing is saved when the fetch returns null or when no local row
            // exists.
            var _deviceApi = new PrinozoApi<List<DeviceUserDto>>();
            var _deviceUsers = await _deviceApi.GetAsync("deviceUsers");
            if (_deviceUsers != null)
            {
                var _deviceUsersJson = new JsonHelpers<List<DeviceUserDto>>().JsonSerializer(_deviceUsers);
                var _deviceUserList = SqliteHelpers.sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();
                if (_deviceUserList != null)
                {
                    _deviceUserList.JsonStringProperty = _deviceUsersJson;
                    SqliteHelpers.sqliteDatabase.SaveDeviceUserList(_deviceUserList);
                }
            }
        }

        /// <summary>
        /// Gets the store-settings JSON, from the cloud when reload is true, or else from SQLite
        /// with the cloud as fallback. It then copies each recognised name/value pair into static
        /// App properties.
        /// </summary>
        public async Task LoadStorePolicyAsync(bool reload = false)
        {

            SqliteStoreSetting _sqLiteStoreSetting = new SqliteStoreSetting();
            // On reload, non-empty cloud JSON overwrites the last local row, or is saved as a new
            // row when none exists. Empty cloud JSON is not saved, yet it is still what gets
            // parsed below.
            if (reload)
            {
                //reload from cloud
                _sqLiteStoreSetting = await App.prinozoCloudService.GetStoreSettings();
                if (!string.IsNullOrEmpty(_sqLiteStoreSetting.JsonStringProperty))
                {
                    var sqliteStoreSetting = SqliteHelpers.sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                    if (sqliteStoreSetting != null)
                    {
                        sqliteStoreSetting.JsonStringProperty = _sqLiteStoreSetting.JsonStringProperty;
                        SqliteHelpers.sqliteDatabase.SaveStoreSetting(sqliteStoreSetting);
                    }
                    else
                    {
                        SqliteHelpers.sqliteDatabase.SaveStoreSetting(_sqLiteStoreSetting);
                    }

                }
            }
            else
            {
                //reload from local sqlite, when not available download from server
                _sqLiteStoreSetting = SqliteHelpers.sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                // Only an empty local store triggers a download, and the downloaded row is saved
                // only when it carries JSON.
                if (_sqLiteStoreSetting == null)
                {
                    _sqLiteStoreSetting = await App.prinozoCloudService.GetStoreSettings();
                    if (!string.IsNullOrEmpty(_sqLiteStoreSetting.JsonStringProperty))
                    {
                        SqliteHelpers.sqliteDatabase.SaveStoreSetting(_sqLiteStoreSetting);
                    }
                }
            }

            // A null parse result is treated as a failed connection: the user is notified and App
            // keeps whatever setting values it already had.
            var gabsSetting = new JsonHelpers<List<GabsSetting>>().JsonDeserializer(_sqLiteStoreSetting.JsonStringProperty);
            if (gabsSetting == null)
            {
                DisplayNotification.Invoke($"Unable to connect to cloud data center. Please check your network connection");
                return;
            }
            foreach (var item in gabsSetting)
            {
                // Each setting has its own try, so one malformed value produces a short toast and
                // the loop goes on with the remaining settings.
                try
                {

                    // Names are compared to the enum member names exactly, case included; names
                    // that match none of the branches are skipped.
                    if (item.Name == PrinozoSettingName.Store_Key.ToString())
                    {
                        App.StoreKey = item.Value;
                    }

                    if (item.Name == PrinozoSettingName.FullCloudStorage.ToString())
                    {
                        // For these flags, "YES" in any case enables the setting and every other
                        // value, including null, disables it.
                        if (item.Value?.ToUpper() == "YES")
                        {
                            App.FullCloudStorage = true;
                        }
                        else
                        {
                            App.FullCloudStorage = false;
                        }
                    }
                    if (item.Name == PrinozoSettingName.Full_Turn_Amount.ToString())
                    {
                        decimal _amount = 25;
                        decimal.TryParse(item.Value, out _amount);
                        App.FullTurnAmount = _amount;
                    }
                    if (item.Name == PrinozoSettingName.Turn_Count_Option.ToString())
                    {
                        int _amount = 25;
                        int.TryParse(item.Value, out _amount);
                        App.Turn_Count_Option = _amount;
                    }
                    if (item.Name == PrinozoSettingName.Is_Gratuity_Auto_Charge.ToString())
                    {
                        if (item.Value?.ToUpper() == "YES")
                        {
                            App.AutoGratuity = true;
                        }
                        else
                        {
                            App.AutoGratuity = false;
                        }
                    }
                    if (item.Name == PrinozoSettingName.Gratuity_Auto_Charge_Base.ToString())
                    {
                        int _customerCount = 6;
                        // The explicit reset matters because int.TryParse sets its out value to 0
                        // on failure; without it a value such as "six" would make the base 0
                        // instead of 6.
                        if (!int.TryParse(item.Value, out _customerCount))
                        {
                            _customerCount = 6;
                        }
                        App.AutoGratuityStartingGuests = _customerCount;
                    }
                    if (item.Name == PrinozoSettingName.Gratuity_Auto_Charge_Rate.ToString())
                    {
                        // decimal.TryParse uses the current culture, so "0.18" is read as 0.18
                        // only where '.' is the decimal separator.
                        decimal _gratuityRate = 0.15m;
                        decimal.TryParse(item.Value, out _gratuityRate);
                        App.AutoGratuityRate = _gratuityRate;
                    }

                    if (item.Name == PrinozoSettingName.SurchargeRate.ToString())
                    {
                        decimal _val = 0.00m;
                        decimal.TryParse(item.Value, out _val);
                        App.SurchargeRate = _val;
                    }

                    // Parses the JSON list of daily hours and sets StartWorkTime from the entry
                    // whose day equals today's English DayOfWeek name, such as "Monday". A start
                    // of "09:30" gives today at 09:30, while a start with no colon throws on
                    // hourMinutes[1] and ends in the toast below.
                    if (item.Name == PrinozoSettingName.Business_Hours.ToString())
                    {
                        var businessHoursHelper = new JsonHelpers<List<BusinessHours>>();
                        var allhours = businessHoursHelper.JsonDeserializer(item.Value);
                        foreach (var dayHours in allhours)
                        {
                            if (dayHours.day == DateTime.Today.DayOfWeek.ToString())
                            {
                                var hourMinutes = dayHours.start.Split(':').ToArray();
                                var hours = 0;
                                var minutes = 0;
                                int.TryParse(hourMinutes[0], out hours);
                                int.TryParse(hourMinutes[1], out minutes);
                                App.StartWorkTime = DateTime.Today.AddHours(hours).AddMinutes(minutes);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    deviceInfo.ShortToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Refreshes tables and categories, rewrites product image paths to whatever the file
        /// service returns, drops products not meant for the app, and selects the first category.
        /// </summary>
        private async Task ExecuteLoadCategories(bool reload)
        {
            // Tables use the first stored row and categories the last. On reload, cloud data
            // overwrites those same rows, and a new row is inserted only when none exists.
            var _sqliteLocalTable = SqliteHelpers.sqliteDatabase.GetAllTables().FirstOrDefault();
            var _sqlitLocalCategory = SqliteHelpers.sqliteDatabase.GetAllCategories().LastOrDefault();
            if (reload)
            {
                var _sqliteCloudTable = await App.prinozoCloudService.GetTables();
                // A cloud reply of exactly "[]" is treated as a failed download; the local tables
                // stay untouched and the user is notified.
                if (_sqliteCloudTable != null && _sqliteCloudTable.JsonStringProperty != "[]")
                {
                    if (_sqliteLocalTable != null)
                    {
                        _sqliteLocalTable.JsonStringProperty = _sqliteCloudTable.JsonStringProperty;
                        SqliteHelpers.sqliteDatabase.SaveTable(_sqliteLocalTable);
                    }
                    else
                    {
                        SqliteHelpers.sqliteDatabase.SaveTable(_sqliteCloudTable);
                    }

                }
                else
                {
                    DisplayNotification.Invoke($"Could not download table");
                }
                var _sqliteCloudCategory = await App.prinozoCloudService.GetCategories();
                if (_sqliteCloudCategory != null && _sqliteCloudCategory.JsonStringProperty != "[]")
                {
                    if (_sqlitLocalCategory != null)
                    {
                        _sqlitLocalCategory.JsonStringProperty = _sqliteCloudCategory.JsonStringProperty;
                        SqliteHelpers.sqliteDatabase.SaveCategory(_sqlitLocalCategory);
                    }
                    else
                    {
                        SqliteHelpers.sqliteDatabase.SaveCategory(_sqliteCloudCategory);
                        // Points the local variable at the newly saved row, so the categories
                        // parsed below come from this download.
                        _sqlitLocalCategory = _sqliteCloudCategory;
                    }

                }
                else
                {
                    DisplayNotification.Invoke($"Could not download categories");
                }
            }
            else
            {
                _sqliteLocalTable = SqliteHelpers.sqliteDatabase.GetAllTables().FirstOrDefault();
            }
            if (_sqliteLocalTable != null)
            {
                var categJSON = new JsonHelpers<List<TableDto>>().JsonDeserializer(_sqliteLocalTable.JsonStringProperty);
                TableList = new ObservableCollection<TableDto>(categJSON);
            }
            // With no stored row, or an empty parsed list, the load stops before App.Categories,
            // the product lists or the selection change.
            var categoryJSON = _sqlitLocalCategory == null
                ? null
                : new JsonHelpers<List<CategoryDto>>().JsonDeserializer(_sqlitLocalCategory.JsonStringProperty);
            if (categoryJSON == null || !categoryJSON.Any())
            {
                DisplayNotification.Invoke($"Unable to load menu data");
                return;
            }
            App.Categories = new ObservableCollection<CategoryDto>(categoryJSON);
            // This is the base for relative image names: the server URL without its last five
            // characters.
            var imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);
            foreach (var category in App.Categories)
            {
                foreach (var listProduct in category.ListProducts)
                {
                    if (!string.IsNullOrEmpty(listProduct.ImageUri))
                    {
                        var imagePath = listProduct.ImageUri;
                        // A list-item image counts as already pathed when it contains "images/" in
                        // any case; other names get the base URL and "/images/" in front. Spaces
                        // are escaped next, so "Fries Big.png" becomes base +
                        // "/images/Fries%20Big.png", and DownloadImage's result then replaces
                        // ImageUri.
                        if (!listProduct.ImageUri.ToLower().Contains("images/"))
                        {
                            imagePath = imageBaseUrl + "/images/" + imagePath;
                        }
                        imagePath = imagePath.Replace(" ", "%20");
                        listProduct.ImageUri = await fileService.DownloadImage(imagePath, reload);
                    }
                    // Iterates over a copy, so products can be removed from listProduct.Products
                    // inside the loop without breaking the enumeration.
                    var listProductsForRemove = listProduct.Products.ToList();
                    foreach (var product in listProductsForRemove)
                    {
                        if (!string.IsNullOrEmpty(product.ImageUri))
                        {
                            var imagePath = product.ImageUri;
                            // Products test for "/images" instead, so a bare "images/x.png" is
                            // prefixed here although a list-item image with the same value would
                            // not be.
                            if (!product.ImageUri.ToLower().Contains("/images"))
                            {
                                imagePath = imageBaseUrl + "/images/" + imagePath;
                            }
                            imagePath = imagePath.Replace(" ", "%20");

                            product.ImageUri = await fileService.DownloadImage(imagePath, reload);
                        }
                        // Products with ShowOnApp false are removed from the in-memory menu unless
                        // App.ShowAllProducts is set; their images have already been downloaded at
                        // this point.
                        if (!App.ShowAllProducts && !product.ShowOnApp)
                        {
                            listProduct.Products.Remove(product);
                        }
                    }
                }
            }

            // The shown categories are the same collection instance as App.Categories. SearchTerm
            // later assigns filtered copies to Categories while App.Categories keeps the full
            // menu.
            Categories = App.Categories;
            // Preselects the first category and fills ListProducts with its products.
            SelectedCategory = Categories.FirstOrDefault();
            if (SelectedCategory != null)
            {
                ExecuteLoadListProducts(SelectedCategory);
            }
        }

        

        /// <summary>
        /// A missing product and any exception both show the same notification. The finally clears
        /// IsBusy on every path.
        /// </summary>
        internal async Task ExecuteLoadProductById(long productId)
        {
            try
            {
                IsBusy = true;
                var item = await SqliteHelpers.sqliteDatabase.GetProductDtoById(productId);
                if (item != null)
                {
                    _productDto = item;
                    var parentListItem = await SqliteHelpers.sqliteDatabase.GetListProductDtoById(_productDto.ListProductId);
                    if (parentListItem != null)
                    {
                        _listItemDto = parentListItem;
                    }
                }
                else
                {
                    DisplayNotification.Invoke("Unable to load product");
                }

            }
            catch
            {
                DisplayNotification.Invoke("Unable to load product");

            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Records the category id, then replaces ListProducts with a new collection over the
        /// category's list products. cat must be non-null.
        /// </summary>
        private void ExecuteLoadListProducts(CategoryDto cat)
        {
            LastSelectedCatId = cat.Id;
            SelectedListProduct = null;
            ListProducts = new ObservableCollection<ListProductDto>( cat.ListProducts);
        }
        #endregion

        #region CommandActions
        /// <summary>
        /// Handles GoToProductCommand. It reloads products only when the selected category differs
        /// from the last one loaded, so repeated taps on the same category change nothing.
        /// </summary>
        private void ShowListProducts()
        {
            if (SelectedCategory != null)
            {
                if (LastSelectedCatId != SelectedCategory.Id)
                {
                    ExecuteLoadListProducts(SelectedCategory);
                }
            }
        }
        #endregion

        #region BUTTONS
        /// <summary>
        /// Created in the constructor and bound by the view; each one calls the handler of the same
        /// purpose above.
        /// </summary>
        public Command GoToProductCommand { get; private set; }
        public Command SelectListProductCommand { get; private set; }
        public Command SelectTableCommand { get; private set; }
        public Command RefreshTicketCommand { get; private set; }
        #endregion

        #region ADD TO CART BUTTON TICKET
        /// <summary>
        /// Adds one unit of the first product under SelectedListProduct to the shared order as a
        /// new line with Id 0. SelectedListProduct and SelectedCategory must be non-null; a list
        /// item with no products adds nothing.
        /// </summary>
        internal void AddProductToSaleOrder()
        {
            var prod = SelectedListProduct.Products.FirstOrDefault();
            if (prod != null)
            {
                // UnitPriceBeforeDiscount starts equal to UnitPrice, which gives ApplyDiscount the
                // base price it discounts from.
                SaleOrderItemDto saleItem = new SaleOrderItemDto()
                {
                    Id = 0,
                    ProductId = prod.Id,
                    ListProductId = SelectedListProduct.Id,
                    CategoryId = SelectedCategory.Id,
                    CreatedOn = DateTime.Now,
                    Name = prod.Name,
                    Quantity = 1,
                    UnitPrice = prod.Price,
                    UnitPriceBeforeDiscount = prod.Price,
                    SaleTaxRate = prod.SaleTaxRate,
                    StandardCost = prod.StandardCost,
                    PrinterName = prod.PrinterName,
                    ServicePrinted = false,
                    IsGiftCard = prod.IsGiftCard
                };
                saleItem.ComputeValues();
                // Gift-card lines never receive the provider's id or name.
                if (_provider != null && !prod.IsGiftCard)
                {
                    saleItem.ProviderId = _provider.Id;
                    saleItem.ProviderName = _provider.Name;
                }
                App.SaleOrder.SaleOrderItems.Add(saleItem);
                // The total counts units rather than lines: lines of 1, 2 and 1.5 give 4.5, which
                // is stored both app-wide and in TicketQnty.
                var _totalQnty = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                App.SaleItemQuantity = _totalQnty;
                TicketQnty = _totalQnty;
                UpdateCart();

                // When modifiers are required, the page is asked to open the add-on choice for
                // this new line after the cart has already been refreshed with it.
                if (App.ModifierRequired)
                {
                    OpenAddOnGroupAction(saleItem);
                }


            }
        }
        #endregion
        #region Provider list
        ObservableCollection<TableDto> providerList;
        public ObservableCollection<TableDto> ProviderList
        {
            get
            {
                return providerList;
            }
            set
            {
                SetProperty(ref providerList, value);
            }
        }
        ProviderDto selectedProvider;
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
        #endregion
        #region Table list
        ObservableCollection<TableDto> tableList;
        public ObservableCollection<TableDto> TableList
        {
            get
            {
                return tableList;
            }
            set
            {
                SetProperty(ref tableList, value);
            }
        }
        TableDto selectedTable;
        public TableDto SelectedTable
        {
            get
            {
                return selectedTable;
            }
            set
            {
                // Writes the table to both the order and the app-wide TableId and TableName
                // through chained assignment, then refreshes the cart. Null is stored but changes
                // neither.
                SetProperty(ref selectedTable, value);
                if (value != null)
                {
                    App.SaleOrder.TableId = App.TableId = value.Id;
                    App.SaleOrder.TableName = App.TableName = value.Name;
                    UpdateCart();
                }
            }
        }

        /// <summary>
        /// async void: callers can neither await nor catch, and the load continues after this
        /// returns. ExecuteLoadSingleOrder handles its own errors.
        /// </summary>
        public async void LoadSingleOrder(long id)
        {

            await ExecuteLoadSingleOrder(id);
        }

        /// <summary>
        /// Downloads an order by id and, when the current user may open it, makes it the shared
        /// order and copies its totals into the bound properties.
        /// </summary>
        private async Task ExecuteLoadSingleOrder(long id)
        {

            IsBusy = true;
            try
            {
                var _api = new PrinozoApi<SaleOrderDto>();
                var _saleorder = await _api.GetAsync($"saleorders/{id}");
                if(_saleorder != null)
                {
                    // The order opens only when the creator and the logged-in user name are both
                    // non-empty and either they match ignoring case or the user is a supervisor.
                    // So a supervisor without a user name, or an order without a creator, is still
                    // refused.
                    if (!string.IsNullOrEmpty(_saleorder.CreatedBy) && !string.IsNullOrEmpty(App.TerminalUser.UserName)
                        && (_saleorder.CreatedBy.ToLower().Equals(App.TerminalUser.UserName.ToLower())
                            || App.TerminalUser.IsSupervisor))
                    {
                        // Replaces the shared order with the downloaded one before its totals are
                        // copied, so later edits apply to this order.
                        App.SaleOrder = _saleorder;
                        SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                        SaleOrderQuantity = App.SaleOrder.ItemCount;
                        SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                        SaleOrderSaleTax = App.SaleOrder.SaleTax;
                        SaleOrderServiceCharge = App.SaleOrder.Tips;
                        SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                        SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
                        CustomerPhone = App.SaleOrder.CustomerPhone;
                        // A guest count of 0 is stored as 1 on the opened order.
                        if (App.SaleOrder.GuestCount == 0)
                        {
                            App.SaleOrder.GuestCount = 1;
                        }
                        CustomerName = $"#{App.SaleOrder.ShortOrderNumber} {App.SaleOrder.TableName}  {App.SaleOrder.CustomerFullName} ";
                        TableName = App.SaleOrder.TableName;
                    }
                    else
                    {
                        DisplayNotification.Invoke($"Unauthorized");
                    }
                }
            }
            catch
            {
               
            }
            // Reached after success, refusal or a swallowed exception, so the busy state always
            // ends.
            IsBusy = false;
        }
        #endregion


        /// <summary>
        /// Rebuilds the bound line list and totals from App.SaleOrder, then runs the base cart
        /// update. With no order nothing happens, the base update included.
        /// </summary>
        public override void UpdateCart()
        {
            if (App.SaleOrder != null)
            {
                // The "#" order-number prefix appears only once the order has an OrderNumber.
                if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber))
                {
                    CustomerName = $"#{App.SaleOrder.ShortOrderNumber} {App.SaleOrder.TableName}  {App.SaleOrder.CustomerFullName}";
                }
                else
                {
                    CustomerName = $"{App.SaleOrder.TableName}  {App.SaleOrder.CustomerFullName}";
                }
                CustomerPhone = App.SaleOrder.CustomerPhone;
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                SaleOrderQuantity = App.SaleOrder.ItemCount;
                SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                SaleOrderSaleTax = App.SaleOrder.SaleTax;
                SaleOrderServiceCharge = App.SaleOrder.Tips;
                SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
                if (!string.IsNullOrEmpty(App.SaleOrder.TableName))
                {
                    TableName = App.SaleOrder.TableName;
                }
                else
                {
                    // Matches the placeholder the TableName setter would substitute for an empty
                    // name.
                    TableName = "SELECT TABLE";
                }
                base.UpdateCart();
            }
        }

        #region DeleteCartItem
        internal void DeleteSaleOrderItem(SaleOrderItemDto item)
        {
            // Removes the tapped line itself. Only when that object is not in the order is the
            // first line with the same ProductId removed.
            var it = App.SaleOrder.SaleOrderItems.FirstOrDefault(x => ReferenceEquals(x, item))
                ?? App.SaleOrder.SaleOrderItems.Where(x => x.ProductId == item.ProductId).FirstOrDefault();
            // When neither match is found nothing changes; otherwise the lines are normalised and
            // the cart refreshed.
            if (it != null)
            {
                App.SaleOrder.SaleOrderItems.Remove(it);
                UpdateSaleOrderItems();
                UpdateCart();
            }
        }
        #endregion

        #region Quantity adjustment
        /// <summary>
        /// Normalises each line in SaleOrderItems, then rebuilds the bound list and totals from the
        /// shared order. For example, a line edited to quantity -2 at price -5 ends as quantity 1
        /// at price 0 and triggers the notice below.
        /// </summary>
        internal void UpdateSaleOrderItems()
        {
            var hasZeroQuantity = false;
            foreach (var orderItem in SaleOrderItems)
            {
                if (orderItem.Quantity <= 0)
                {
                    orderItem.Quantity = 1;
                    hasZeroQuantity = true;
                }
                orderItem.ComputeValues();
                if (orderItem.UnitPrice < 0)
                {
                    orderItem.UnitPrice = 0;
                }
                // ComputeValues runs again after the price clamp so the line's computed values use
                // the clamped price.
                orderItem.ComputeValues();
            }
            if (App.SaleOrder != null)
            {
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                // Here the bound quantity is the sum of line quantities, not ItemCount as in
                // UpdateCart.
                var _totalQnty = SaleOrderItems.Sum(x => x.Quantity);
                App.SaleItemQuantity = _totalQnty;
                SaleOrderQuantity = _totalQnty;
                SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                SaleOrderSaleTax = App.SaleOrder.SaleTax;
                SaleOrderServiceCharge = App.SaleOrder.Tips;
                SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
                TableName = App.SaleOrder.TableName;
            }
            if (hasZeroQuantity)
            {
                // The notice comes after the totals are refreshed, so the page already shows the
                // corrected quantity.
                DisplayNotification("Zero quantity is not allowed. Quantity 0 will be saved as 1");
            }
        }
        #endregion

        #region ITEM DISCOUNT
        /// <summary>
        /// Applies DiscountPercentage to every priced line of the shared order, always working from
        /// each line's pre-discount price, then refreshes the cart.
        /// </summary>
        public void ApplyDiscount()
        {
            if (DiscountPercentage > 100)
                DiscountPercentage = 100;
            foreach (var item in App.SaleOrder.SaleOrderItems)
            {
                // Lines with no price, before or after a discount, are skipped, so free items keep
                // their price and discount as they are; a 100% discount can still be lowered.
                if (item.UnitPrice > 0 || item.UnitPriceBeforeDiscount > 0)
                {
                    // Sets the base price on lines that never had one, so later calls discount
                    // from the original price rather than compounding: 10% and then 20% on 10.00
                    // ends at 8.00, not 7.20.
                    if (item.UnitPriceBeforeDiscount == 0)
                    {
                        item.UnitPriceBeforeDiscount = item.UnitPrice;
                    }
                    // Rounds to cents with halves away from zero: 20% off 9.99 is 7.992, giving
                    // 7.99, and 50% off 0.05 is 0.025, giving 0.03.
                    var newPrice = Math.Round(item.UnitPriceBeforeDiscount * (100 - DiscountPercentage) / 100, 2, MidpointRounding.AwayFromZero);
                    // Only real price changes are logged, so applying the same percentage again
                    // writes no log entries.
                    if (item.UnitPrice != newPrice)
                    {
                        LogHelpers.PostLogAsync($"** #{App.SaleOrder.OrderNumber}: {item.Name} change price from {item.UnitPrice:c} to {newPrice:c}");
                        item.UnitPrice = newPrice;
                    }
                    // Discount covers the whole line: a 9.99 base sold at 7.99 with quantity 3
                    // gives 6.00.
                    item.Discount = (item.UnitPriceBeforeDiscount - item.UnitPrice) * item.Quantity;
                    item.ComputeValues();
                }
            }
            UpdateCart();
        }
        #endregion
        /// <summary>
        /// Reads the modifiers stored in SQLite for the given category id.
        /// </summary>
        internal async Task<List<ModifierDto>> GetModifiersByCategoryById(long firstCategoryId)
        {
            return await SqliteHelpers.sqliteDatabase.GetModifiersByCategoryId(firstCategoryId);
        }
        #region SUBMIT ORDER ONLY
        /// <summary>
        /// Prepares the shared order, saves it locally when this terminal owns it, submits it to
        /// the cloud, and for dine-in with a kitchen printer prints it and submits it again.
        /// </summary>
        public async Task OnSubmitOrderOnly(bool printToKitchen)
        {
            // Exceeding the pre-auth amount only shows a warning and the submission continues; an
            // amount of 0 skips the check.
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
            {
                deviceInfo.LongToast($"Balance due is over Pre-Auth amount ({App.SaleOrder.PreAuthAmount:c})");
            }
            // Every line is stamped with this terminal's name, including lines added on other
            // terminals.
            foreach (var s in App.SaleOrder.SaleOrderItems)
            {
                s.TerminalId = App.TerminalName;
            }
            App.SaleOrder.IsMobile = false;
            // Notes are overwritten from OrderNotes on every submit. Kiosk terminals, found by
            // "KIOSK" in AppFunction in any case, also get IsMobile set and a " (KIOSK)" suffix.
            App.SaleOrder.Notes = OrderNotes;
            if (App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += $" (KIOSK)";
            }


            if (SelectedTable != null)
            {
                App.SaleOrder.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = SelectedTable.Name;
            }

            // The bound phone only fills an empty order phone; it never replaces a phone already
            // on the order.
            if (string.IsNullOrEmpty(App.SaleOrder.CustomerPhone) && !string.IsNullOrEmpty(CustomerPhone))
            {
                App.SaleOrder.CustomerPhone = CustomerPhone;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy))
            {
                App.SaleOrder.CreatedBy = App.TerminalUser.UserName;
            }

            if (string.IsNullOrEmpty(App.SaleOrder.TerminalId))
            {
                App.SaleOrder.TerminalId = App.TerminalName;
            }

            // The local copy is written when the order has no local id yet or this terminal owns
            // it. A failure here is ignored so that the cloud submit still runs.
            if (App.SaleOrder.LocalId == 0 || App.SaleOrder.TerminalId == App.TerminalName)
            {
                try
                {
                    SqliteHelpers.sqliteDatabase.UpdateSaleOrder(App.SaleOrder, false);
                }
                catch
                {
                }

            }
            try
            {
                IsBusy = true;
                // Whatever the cloud service returns becomes the shared order, so later steps and
                // screens work on that object.
                App.SaleOrder = await App.prinozoCloudService.SubmitOrderAsync(App.SaleOrder);
                IsBusy = false;

                // The BusinessType test is case-sensitive. The order returned by the print call is
                // submitted again so the cloud receives that version.
                if (App.BusinessType.Contains("DineIn") && !string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    IsBusy = true;
                    App.SaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, App.SaleOrder, App.KitchenPrinterSmallFont);
                    App.SaleOrder = await App.prinozoCloudService.SubmitOrderAsync(App.SaleOrder);
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // A failure in either submit or the print ends the busy state and is sent as a
                // pushed error notification that starts with the business name.
                IsBusy = false;
                deviceInfo.PushErrorNotification(App.BusinessName + "\nSubmit Order Error: " + ex.Message);
            }
        }
        #endregion

        #region Customer
        /// <summary>
        /// GETs customers/{phone} and returns the API's result unchanged.
        /// </summary>
        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            var _api = new PrinozoApi<CustomerDto>();
            return await _api.GetAsync($"customers/{phone}");
        }
        #endregion
        /// <summary>
        /// Returns the stored guest count when it is positive; otherwise counts the distinct
        /// non-empty Location values on the lines.
        /// </summary>
        internal int GetNumberOfGuest(SaleOrderDto so)
        {
            if (so.GuestCount > 0)
            {
                return so.GuestCount;
            }

            // Sorting puts equal locations next to each other, so counting each change of value
            // counts distinct locations: null, "A", "A", "B" gives 2.
            var itemWithLoc = so.SaleOrderItems.OrderBy(x => x.Location);

            var totalLoc = 0;
            var tmploc = string.Empty;
            foreach (var item in itemWithLoc)
            {
                if (tmploc != item.Location && !string.IsNullOrEmpty(item.Location))
                {
                    tmploc = item.Location;
                    totalLoc++;
                }
            }
            return totalLoc;
        }
        /// <summary>
        /// Splits an auto-gratuity amount across lines in proportion to each line's pre-tax
        /// subtotal and puts any rounding remainder on the first line.
        /// </summary>
        internal void ProcessAutoGratuity(decimal autoGratuityAmount)
        {
            if (App.SaleOrder.SaleOrderItems.Any())
            {
                var totalTrip = 0.0m;
                foreach (var item in App.SaleOrder.SaleOrderItems)
                {
                    // Math.Round(decimal, 2) rounds halves to even, so 0.125 becomes 0.12. For
                    // example, 10.00 over three lines of 10 each gives 3.33 per line.
                    item.Tip = App.SaleOrder.SubtotalBeforeTax == 0 ? 0 : Math.Round((item.SubtotalBeforeTax / App.SaleOrder.SubtotalBeforeTax) * autoGratuityAmount, 2);
                    totalTrip += item.Tip;
                }

                // In that example the tips sum to 9.99, so the first line gets 3.34. When the
                // order subtotal is 0, every share is 0 and the whole amount lands on the first
                // line.
                var diff = autoGratuityAmount - totalTrip;
                if (diff != 0)
                {
                    var first = App.SaleOrder.SaleOrderItems.First();
                    first.Tip = first.Tip + diff;
                }
            }
        }
        /// <summary>
        /// Sets every line's tip back to 0, undoing ProcessAutoGratuity.
        /// </summary>
        internal void ClearAutoGratuity()
        {
            if (App.SaleOrder.SaleOrderItems.Any())
            {
                foreach (var item in App.SaleOrder.SaleOrderItems)
                {
                    item.Tip = 0;
                }
            }
        }

        #region EDC CARD TERMINAL

        /// <summary>
        /// The two requests are the same except that a non-empty transno is also sent as RefNum.
        /// The service's response goes straight to the DisplayTrans callback.
        /// </summary>
        public async Task ViewTransactions(string transno = "")
        {
            DisplayTransRequest _transRequest;
            if (string.IsNullOrEmpty(transno))
            {
                _transRequest = new DisplayTransRequest
                {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2
                };
            }
            else
            {
                _transRequest = new DisplayTransRequest
                {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2,
                    RefNum = transno
                };
            }

            var _result = await paymentService.DisplayTransaction(_transRequest);
            DisplayTrans(_result);
        }
        #endregion
        /// <summary>
        /// Shows a welcome on the customer display, then on the VFD service when App.UsePOSX is
        /// set, or else on the HPCFD service. A null business name is sent as empty to the first
        /// two calls only.
        /// </summary>
        public void CFDShow()
        {
            eloPaypoint.ShowCustomerDisplay("PRINOZO® System", App.BusinessName ?? "");
            if (App.UsePOSX)
            {
                VFDService.Print("* PRINOZO® System *", App.BusinessName ?? "");
                VFDService.PrintViceLCD(new VFDdata
                {
                    type = "qr",
                    title = "** PRINOZO® System **",
                    content = $"{App.BusinessName}\n{DateTime.Today:MM/dd/yyyy}"
                });
            }
            else
            {
                // The QR data is the store key followed by today's date from the default
                // DateTime.ToString, which adds a midnight time and follows the current culture.
                HPCFDService.PrintHPCDF(new HPCFDdata
                {
                    ScreenName = "Welcome",
                    CompanyName = App.BusinessName,
                    ImageUrl = CFDEnum.PrinozoQR.ToString(),
                    Name = $"Welcome to {App.BusinessName}\n\nHow can I help you?",
                    QRCodeData = $"{App.StoreKey}{ DateTime.Today }",
                });
            }
        }
    }
}
