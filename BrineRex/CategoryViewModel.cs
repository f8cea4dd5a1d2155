/*
 * Drives the category and ticket screen of a point-of-sale app. It loads the menu, tables, store
 * settings and related lists from a local SQLite cache or the cloud, mirrors the shared
 * App.SaleOrder into bindable ticket properties, and submits, prints and resets orders. The view
 * supplies the public Action callbacks for messages and navigation, and the commands route taps
 * into private handlers. Almost every method reads or writes global App state, above all
 * App.SaleOrder, so after a change to that order UpdateCart or UpdateSaleOrderItems must run to
 * bring the ticket labels back in step. Checkout starts in OnContinueCheckout, which hands off to
 * the view through VerifyCheckout. OnSubmitOrderAndCheckout then posts the order, PrintOrder
 * fetches and prints it, and ResetOrder replaces App.SaleOrder with an empty order before
 * PushToSelectPayment is raised.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autofac;
using Newtonsoft.Json;
using Xamarin.Forms;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Helpers;
using ZXing.Mobile;
using BrineRex.Payment;

namespace BrineRex
{
    /// <summary>
    /// Extends CartBaseViewModel, whose cart totals are zeroed in ResetOrder and whose UpdateCart
    /// runs at the end of this class's UpdateCart.
    /// </summary>
    public class CategoryViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Callbacks the view assigns. The class invokes them without null checks, so each one must
        /// be set before any method that raises it runs.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action<string> VerifyCheckout;
        public Action<string> DisplayTicketMessage;
        public Action<string> DisplayLocalSavedTicket;
        public Action<CategoryDto> GoToListProductPage;
        public Action PushToSelectPayment;
        public Action OpenTableWebView;
        public Action ClearCustomerPhoneBox;
        public Action<DisplayTransResponse> DisplayTrans;

        /// <summary>
        /// Local cache that keeps each kind of data as a JSON string in the last row of its table;
        /// the load methods read that row with LastOrDefault and update it in place.
        /// </summary>
        PrinozoDatabase sqliteDatabase;
        /// <summary>
        /// Filled by ExecuteLoadProductById, and keeps its previous value when a load fails.
        /// </summary>
        public ProductDto _productDto { get; set; }
        /// <summary>
        /// The order handed to the payment step. PrintOrder sets it from the server copy, or from
        /// the local order, before ResetOrder clears App.SaleOrder.
        /// </summary>
        public SaleOrderDto _myOrderToCheckout;

        /// <summary>
        /// Holds the number taken from the last successful post in OnSubmitOrderAndCheckout.
        /// </summary>
        public string _orderNumber;

        IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IFileOperation fileService;
        /// <summary>
        /// Resolved from the Autofac container rather than the Xamarin DependencyService, and used
        /// only by ViewTransactions.
        /// </summary>
        internal ICardPayment paymentService;

        bool displaySubmitButton;
        bool isCartIconVisible;
        bool isiOS;
        bool isAndroid;
        bool isTicketVisible;
        bool useTableMapping;
        bool useTableDropdown;
        int ticketWidth;
        Color keyFobColor;
        ObservableCollection<SaleOrderItemDto> saleOrderItems;
        SaleOrderItemDto selectedSaleOrderItem;
        decimal saleOrderQuantity;
        decimal saleOrderSubTotal;
        decimal saleOrderSaleTax;
        decimal saleOrderServiceCharge;
        decimal saleOrderGrandTotal;
        decimal discountPercentage;
        string orderNotes;
        string customerPhone;
        string customerName;
        string tableName;
        string terminalUserName;
        string checkoutText;
        ObservableCollection<CategoryDto> categories;
        CategoryDto selectedCategory;
        ObservableCollection<GroupPeople> groupPeopleList;
        GroupPeople selectedGroupPeopleList;
        List<ProviderDto> providerList;
        ProviderDto selectedProvider;
        ObservableCollection<TableDto> tableList;
        TableDto selectedTable;

        public CategoryViewModel()
        {
            sqliteDatabase = new PrinozoDatabase();
            CustomerName = "TICKET";

            // QuickService businesses and kiosks hide the separate submit button; every other
            // setup shows it.
            if (App.BusinessType.Contains("QuickService") || App.AppFunction.Contains("KIOSK"))
            {
                DisplaySubmitButton = false;
            }
            else
            {
                DisplaySubmitButton = true;
            }

            // The command is guarded by CanSubmitOrder, so it stays disabled until the order has
            // items and, where App.TableRequired, a table. ChangeCanExecute must be called after
            // either of those changes.
            SubmitOrderAndCheckoutCommand = new Command<string>(OnContinueCheckout, CanSubmitOrder);

            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            this.deviceInfo = DependencyService.Get<IDeviceInfo>();
            this.fileService = DependencyService.Get<IFileOperation>();

            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            GoToProductCommand = new Command(OnGoToListProductPage);

            SelectTableCommand = new Command(OnSelectTable, CanSelectTable);
            RefreshTicketCommand = new Command(OnRefreshTicket);

            Categories = new ObservableCollection<CategoryDto>();
            // The ticket properties start as a snapshot of App.SaleOrder. They do not follow later
            // changes to the order until UpdateCart or UpdateSaleOrderItems copies them again.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            SaleOrderQuantity = App.SaleOrder.ItemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            CustomerPhone = App.SaleOrder.CustomerPhone;
            OrderNotes = App.SaleOrder.Notes;
            // Overwrites the earlier TICKET placeholder. For example, short number 12, table T5,
            // customer Ann and 2 guests give "12 T5 Ann x2".
            CustomerName = string.Format("{0:#0} {1} {2} x{3}", App.SaleOrder.ShortOrderNumber, App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);

            // Kiosks hide both table pickers. Otherwise App.UseTableMapping chooses between the
            // table map and the dropdown, so exactly one of them shows.
            if (App.AppFunction.StartsWith("KIOSK"))
            {
                UseTableMapping = false;
                UseTableDropdown = false;
            }
            else
            {
                UseTableMapping = App.UseTableMapping;
                UseTableDropdown = !App.UseTableMapping;
            }

            // When the restored order already has a table, the submit command is re-evaluated
            // because CanSubmitOrder may now allow it.
            if (!string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                TableName = App.SaleOrder.TableName;
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            }
            else
            {
                TableName = "Select Table";
            }

            Title = "CATEGORIES";

            // A missing terminal user is replaced with an empty DeviceUserDto, so later reads of
            // App.TerminalUser find an object.
            if (App.TerminalUser != null)
            {
                if (App.TerminalUser.UserName != null)
                {
                    // The user name is shown upper-cased after a "login user: " prefix.
                    TerminalUserName = "login user: " + App.TerminalUser.UserName?.ToUpper();
                }
            }
            else
            {
                App.TerminalUser = new DeviceUserDto();
            }

            // Fixed choices for the party-size picker. Picking one sets App.SaleOrder.GuestCount
            // through SelectedGroupPeopleList.
            ObservableCollection<GroupPeople> grpdQty = new ObservableCollection<GroupPeople>();
            grpdQty.Add(new GroupPeople() { Name = " 1 person", Number = 1 });
            grpdQty.Add(new GroupPeople() { Name = " group of 2", Number = 2 });
            grpdQty.Add(new GroupPeople() { Name = " group of 3", Number = 3 });
            grpdQty.Add(new GroupPeople() { Name = " group of 4", Number = 4 });
            grpdQty.Add(new GroupPeople() { Name = " group of 5", Number = 5 });
            grpdQty.Add(new GroupPeople() { Name = " group of 6", Number = 6 });
            grpdQty.Add(new GroupPeople() { Name = " group of 7", Number = 7 });
            grpdQty.Add(new GroupPeople() { Name = " group of 8", Number = 8 });
            grpdQty.Add(new GroupPeople() { Name = " group of 9", Number = 9 });
            grpdQty.Add(new GroupPeople() { Name = " group of 10", Number = 10 });
            grpdQty.Add(new GroupPeople() { Name = " group of 12", Number = 12 });
            grpdQty.Add(new GroupPeople() { Name = " group of 15", Number = 15 });
            grpdQty.Add(new GroupPeople() { Name = " group of 18", Number = 18 });
            grpdQty.Add(new GroupPeople() { Name = " group of 20", Number = 20 });
            grpdQty.Add(new GroupPeople() { Name = " group of 25", Number = 25 });
            grpdQty.Add(new GroupPeople() { Name = " group of 30", Number = 30 });
            grpdQty.Add(new GroupPeople() { Name = " group of 40", Number = 40 });
            grpdQty.Add(new GroupPeople() { Name = " group of 50", Number = 50 });

            GroupPeopleList = grpdQty;


            // Any platform other than Android is treated as iOS.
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

            // Layout breakpoints by screen width: 720 or less gives one product column and a cart
            // icon instead of the ticket panel. Above 720 and below 1024 gives two columns with a
            // 350-wide ticket, and 1024 or more gives three columns with a 500-wide ticket.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
                IsCartIconVisible = true;
                IsTicketVisible = false;
                TicketWidth = 0;
            }
            else
            {
                if (App.ScreenWidth > 720 && App.ScreenWidth < 1024)
                {
                    FlowListViewColumnCount = 2;
                    ticketWidth = 350;
                }
                else
                {
                    FlowListViewColumnCount = 3;
                    ticketWidth = 500;
                }

                // ScrollViewHeight is set only for the wider layouts.
                ScrollViewHeight = App.ScreenHeight;

                IsCartIconVisible = false;
                IsTicketVisible = true;
            }

            if (App.AppFunction.Contains("OrderOnly"))
            {
                CheckoutText = "SUBMIT";
            }
            else
            {
                CheckoutText = "SUBMIT";
            }

            // Categories already held in App.Categories are reused. The cache-or-cloud load starts
            // only when that collection is empty.
            if (!App.Categories.Any())
            {
                LoadCategoryTask = OnLoadCategoriesAsync(false);
            }
            else
            {
                Categories = App.Categories;
            }
            // Shows the welcome screen on the customer displays before the store settings load
            // starts, so App.StoreKey holds whatever value it had when this runs.
            CFDShow();

            // The loads run alongside the rest of construction. Their tasks are exposed as
            // properties so the page can await them.
            LoadStorePolicyTask = GetStorePolicy();

            LoadTableTask = LoadTables();
        }

        public Task LoadTableTask { get; private set; }
        async Task LoadTables()
        {
            // Kiosks (matched without regard to case) and preset tables get a one-entry list built
            // from App.TableId and App.TableName. Selecting that entry writes the table into
            // App.SaleOrder through the SelectedTable setter.
            if (App.AppFunction.StartsWith("KIOSK", StringComparison.CurrentCultureIgnoreCase) || App.PresetTable)
            {
                TableList = new ObservableCollection<TableDto>(new List<TableDto>()
                {
                   new TableDto()
                    {
                        Id = App.TableId,
                        Name = App.TableName
                    }
                });

                this.SelectedTable = TableList.
                    Where(x => x.Id == App.TableId).
                    FirstOrDefault();
            }
            else
            {
                // Any other setup forgets the previous table before fetching the list, so each new
                // order starts without one.
                App.TableId = 0;
                App.TableName = string.Empty;
                await LoadTableList();
            }
        }

        async Task LoadTableList()
        {
            // Replaces both App.Tables and TableList with the cloud list. A null download returns
            // early and leaves both lists as they were; the local table cache is not read here.
            PrinozoCloudService posHandyCloudService = new PrinozoCloudService();
            SqliteTable tableString = await posHandyCloudService.GetTables();
            if (tableString == null)
                return;
            JsonHelpers<List<TableDto>> jsonHelperTableDto = new JsonHelpers<List<TableDto>>();

            App.Tables = new ObservableCollection<TableDto>(jsonHelperTableDto.JsonDeserializer(tableString.JsonStringProperty));

            TableList = App.Tables;
        }


        internal void OnRefreshTicket(object obj)
        {
            // Rebuilds the ticket list from App.SaleOrder without recomputing totals, then clears
            // IsBusy, so this also ends a busy state set elsewhere.
            SaleOrderItems.Clear();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);

            this.IsBusy = false;
        }

        bool CanSelectTable(object arg)
        {
            // Table selection is off in any mode whose AppFunction contains KIOSK, in any letter
            // case.
            return !App.AppFunction.ToUpper().Contains("KIOSK");
        }

        void OnSelectTable(object obj)
        {
            // Opening the table map is left to the view's OpenTableWebView callback.
            OpenTableWebView();
        }

        internal void DeleteSaleOrderItem(SaleOrderItemDto item)
        {
            // The selected line itself is removed when it is in the order. Otherwise items are
            // matched by ProductId and only the first match is removed.
            SaleOrderItemDto soi = App.SaleOrder.SaleOrderItems.Contains(item) ? item : App.SaleOrder.SaleOrderItems.Where(x => x.ProductId == item.ProductId).FirstOrDefault();

            // When neither the line nor a line with the same ProductId is in the order, nothing
            // changes. Otherwise the remaining lines are normalised and the ticket labels
            // refreshed.
            if (soi != null)
            {
                App.SaleOrder.SaleOrderItems.Remove(soi);
                UpdateSaleOrderItems();

                UpdateCart();
            }
        }

        public Task LoadCategoryTask { get; private set; }
        internal async Task OnLoadCategoriesAsync(bool reload)
        {
            // A reload refreshes the table list and then forces every cache to be downloaded
            // again. The first load fills only caches that are empty and shows no toasts.
            if (reload)
            {
                deviceInfo.ShortToast("Data reloading...");
                await LoadTableList();
            }

            await ExecuteLoadCategories(reload);

            if (reload)
                deviceInfo.LongToast("Data reloaded");
        }

        public void CFDShow()
        {
            // The Elo customer display always gets the welcome text. Which second display is used
            // depends on App.UsePOSX.
            eloPaypoint.ShowCustomerDisplay("PRINOZO® System", App.BusinessName ?? "");

            if (App.UsePOSX)
            {
                VFDService.Print("* PRINOZO® System *", App.BusinessName ?? "");

                VFDdata vfdData = new VFDdata();
                vfdData.type = "qr";
                vfdData.title = "** PRINOZO® System **";
                // The QR content is the business name on one line and today's date as MM/dd/yyyy
                // on the next.
                vfdData.content = string.Format("{0}\n{1:MM/dd/yyyy}", App.BusinessName, DateTime.Today);

                VFDService.PrintViceLCD(vfdData);
            }
            else
            {
                HPCFDdata hpData = new HPCFDdata();
                hpData.ScreenName = "Welcome";
                hpData.CompanyName = App.BusinessName;
                hpData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                hpData.Name = "Welcome to " + App.BusinessName + "\n\nHow can I help you?";
                // The QR data joins App.StoreKey with DateTime.Today in the current culture's
                // default DateTime format, which includes the midnight time part.
                hpData.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);

                HPCFDService.PrintHPCDF(hpData);

            }

        }

        void OnGoToListProductPage(object obj)
        {
            // SelectedCategory ignores null assignments, so it is null only until the first
            // category is picked.
            if (SelectedCategory != null)
            {
                GoToListProductPage(SelectedCategory);
            }
            else
            {
                deviceInfo.ShortToast("Please select other category and select back to this");
            }
        }

        public bool DisplaySubmitButton
        {
            get { return displaySubmitButton; }
            set { SetProperty(ref displaySubmitButton, value); }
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

        public bool UseTableMapping
        {
            get { return useTableMapping; }
            set { SetProperty(ref useTableMapping, value); }
        }

        public bool UseTableDropdown
        {
            get { return useTableDropdown; }
            set { SetProperty(ref useTableDropdown, value); }
        }

        public int TicketWidth
        {
            get { return ticketWidth; }
            set { SetProperty(ref ticketWidth, value); }
        }

        public Color KeyFobColor
        {
            get { return keyFobColor; }
            set { SetProperty(ref keyFobColor, value); }
        }

        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); }
        }

        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get => selectedSaleOrderItem;
            set
            {
                SetProperty(ref selectedSaleOrderItem, value);
            }
        }

        public decimal SaleOrderQuantity
        {
            get { return saleOrderQuantity; }
            set { SetProperty(ref saleOrderQuantity, value); }
        }

        public decimal SaleOrderSubTotal
        {
            get { return saleOrderSubTotal; }
            set { SetProperty(ref saleOrderSubTotal, value); }
        }

        public decimal SaleOrderSaleTax
        {
            get { return saleOrderSaleTax; }
            set { SetProperty(ref saleOrderSaleTax, value); }
        }

        public decimal SaleOrderServiceCharge
        {
            get { return saleOrderServiceCharge; }
            set { SetProperty(ref saleOrderServiceCharge, value); }
        }

        public decimal SaleOrderGrandTotal
        {
            get { return saleOrderGrandTotal; }
            set { SetProperty(ref saleOrderGrandTotal, value); }
        }

        public decimal DiscountPercentage
        {
            get { return discountPercentage; }
            set { SetProperty(ref discountPercentage, value); }
        }

        public string OrderNotes
        {
            get { return orderNotes; }
            set { SetProperty(ref orderNotes, value); }
        }

        public string CustomerPhone
        {
            get { return customerPhone; }
            set { SetProperty(ref customerPhone, value); }
        }

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        public string TableName
        {
            get { return tableName; }
            set
            {
                // Null or empty names become SELECT TABLE, so the label is never blank.
                // CanSubmitOrder reads App.SaleOrder.TableName, not this property.
                if (string.IsNullOrEmpty(value))
                {
                    value = "SELECT TABLE";
                }
                SetProperty(ref tableName, value);
            }
        }

        public string TerminalUserName
        {
            get { return terminalUserName; }
            set { SetProperty(ref terminalUserName, value); }
        }

        /// <summary>
        /// Plain auto-properties that raise no change notification; only the constructor sets them.
        /// </summary>
        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }

        public string CheckoutText
        {
            get { return checkoutText; }
            set { SetProperty(ref checkoutText, value); }
        }

        public ObservableCollection<CategoryDto> Categories
        {
            get { return categories; }
            // Raises a change notification on every assignment, even when the same collection is
            // assigned again.
            set { categories = value; OnPropertyChanged(); }
        }

        public CategoryDto SelectedCategory
        {
            get { return selectedCategory; }
            // Null is ignored, so a cleared selection in the view keeps the last category.
            set { if (value != null) SetProperty(ref selectedCategory, value); }
        }

        public ObservableCollection<GroupPeople> GroupPeopleList
        {
            get => groupPeopleList;
            set => SetProperty(ref groupPeopleList, value);
        }

        public GroupPeople SelectedGroupPeopleList
        {
            get { return selectedGroupPeopleList; }

            set
            {
                SetProperty(ref selectedGroupPeopleList, value);

                // Only a non-null choice writes the guest count into the order and refreshes the
                // cart. ResetOrder assigns null to clear the picker without touching the new
                // order.
                if (selectedGroupPeopleList != null)
                {
                    App.SaleOrder.GuestCount = value.Number;

                    UpdateCart();
                }
            }
        }
        public Command GoToProductCommand { get; private set; }
        public Command<string> SubmitOrderAndCheckoutCommand { get; private set; }
        public Command SelectTableCommand { get; private set; }
        public Command RefreshTicketCommand { get; private set; }

        public override void UpdateCart()
        {
            // Copies App.SaleOrder into every ticket property; nothing happens while App.SaleOrder
            // is null.
            if (App.SaleOrder != null)
            {
                // Orders that have a number get a leading #, for example "#12 T5 Ann x2". Orders
                // without a number show only "T5 Ann x2".
                if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber))
                {
                    CustomerName = string.Format("#{0} {1} {2} x{3}", App.SaleOrder.ShortOrderNumber, App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
                }
                else
                {
                    CustomerName = string.Format("{0} {1} x{2}", App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
                }
                CustomerPhone = App.SaleOrder.CustomerPhone;
                TableName = App.SaleOrder.TableName;
                OrderNotes = App.SaleOrder.Notes;

                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                SaleOrderQuantity = App.SaleOrder.ItemCount;
                SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                SaleOrderSaleTax = App.SaleOrder.SaleTax;
                SaleOrderServiceCharge = App.SaleOrder.Tips;
                SaleOrderGrandTotal = App.SaleOrder.GrandTotal;

                if (!string.IsNullOrEmpty(App.SaleOrder.TableName))
                {
                    TableName = App.SaleOrder.TableName;
                }
                else
                {
                    TableName = "SELECT TABLE";
                }

                // The base refresh runs last, after every local ticket property holds the new
                // values.
                base.UpdateCart();
            }
        }

        internal void UpdateSaleOrderItems()
        {
            // Set when any line had a zero or negative quantity, so a single warning is shown
            // after the loop instead of one per line.
            bool warned = false;
            foreach (SaleOrderItemDto soi in SaleOrderItems)
            {
                // Each line in the displayed list is normalised: a quantity of 0 or less becomes
                // 1, a negative unit price becomes 0, and ComputeValues runs after each change so
                // derived values match. For example, quantity -2 at 5.00 becomes 1 at 5.00.
                if (soi.Quantity <= 0)
                {
                    soi.Quantity = 1;
                    warned = true;
                }
                soi.ComputeValues();

                if (soi.UnitPrice < 0)
                {
                    soi.UnitPrice = 0;
                }

                soi.ComputeValues();
            }

            if (App.SaleOrder != null)
            {
                // The list is then rebuilt from App.SaleOrder. The displayed quantity is the sum
                // of the line quantities rather than ItemCount, so lines of 2, 1 and 3 give 6,
                // which is also stored in App.SaleItemQuantity.
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);

                var qty = SaleOrderItems.Sum(x => x.Quantity);

                App.SaleItemQuantity = qty;
                SaleOrderQuantity = qty;
                SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                SaleOrderSaleTax = App.SaleOrder.SaleTax;
                SaleOrderServiceCharge = App.SaleOrder.Tips;
                SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                TableName = App.SaleOrder.TableName;

                // Item counts may have changed, so the submit command is re-evaluated.
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();

                // Warns when a pre-authorised amount exists and the balance due is above it. A
                // pre-auth of zero gives no warning.
                if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
                {
                    DisplayTicketMessage(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));
                }
            }

            if (warned)
                DisplayNotification("Zero quantity is not allowed. Quantity 0 will be saved as 1");

            // Clears the selected line, which may belong to the list that was just replaced.
            SelectedSaleOrderItem = null;
        }

        public void ApplyDiscount()
        {
            // The percentage is clamped to the range 0 through 100 before use, and the clamped
            // value is written back to the bound property.
            if (DiscountPercentage > 100)
                DiscountPercentage = 100;

            if (DiscountPercentage < 0)
                DiscountPercentage = 0;

            foreach (var sod in App.SaleOrder.SaleOrderItems)
            {
                // The undiscounted price is recorded the first time a discount is applied, and a
                // stored zero counts as not recorded. Later discounts are therefore taken from
                // that same base rather than from an already discounted price.
                if (sod.UnitPriceBeforeDiscount == 0)
                {
                    sod.UnitPriceBeforeDiscount = sod.UnitPrice;
                }

                // Rounds to cents with halves away from zero. A 9.99 base at 15 percent gives
                // 8.4915, which is stored as 8.49.
                var newUnitPrice = Math.Round(sod.UnitPriceBeforeDiscount * (100 - DiscountPercentage) / 100, 2, MidpointRounding.AwayFromZero);
                if (sod.UnitPrice != newUnitPrice)
                {
                    // Only actual price changes are logged, and the log post is not awaited.
                    LogHelpers.PostLogAsync(string.Format("** #{0}: {1} change price from {2:c} to {3:c}", App.SaleOrder.OrderNumber, sod.Name, sod.UnitPrice, newUnitPrice));
                    sod.UnitPrice = newUnitPrice;
                }

                // The discount covers the whole line: base 9.99, new price 8.49 and quantity 2
                // give 3.00.
                sod.Discount = (sod.UnitPriceBeforeDiscount - sod.UnitPrice) * sod.Quantity;

                sod.ComputeValues();
            }

            // UpdateCart then copies the order's totals into the ticket properties.
            UpdateCart();
        }

        internal async Task<List<ModifierDto>> GetModifiersByCategoryById(long firstCategoryId)
        {
            PrinozoApi<CategoryDto> prinozoCloud = new PrinozoApi<CategoryDto>();
            // A null category makes the Modifiers read throw, and that exception reaches the
            // caller.
            CategoryDto category = await prinozoCloud.GetAsync(string.Format("categories/{0}?showAll=false", firstCategoryId));

            return category.Modifiers.ToList();
        }

        async Task ExecuteLoadCategories(bool reload)
        {
            // Holds the category row whose JSON is parsed at the end. Each branch below may
            // replace it with the cached row or the downloaded row.
            SqliteCategory localCategory = new SqliteCategory();

            // A reload always downloads categories, store settings, device users, providers for
            // salons, and tables, and overwrites each cache that gets a non-empty answer.
            if (reload)
            {
                PrinozoCloudService posHandyCloudService = new PrinozoCloudService();
                var Categorystring = await posHandyCloudService.GetCategories();

                // The cached row is read even during a reload, so when the download fails or
                // returns "[]" the menu is still built from the cache.
                localCategory = sqliteDatabase.GetAllCategories().LastOrDefault();

                // An answer of "[]" counts as no data, so an empty list from the server never
                // replaces a cached one.
                if (Categorystring != null && Categorystring.JsonStringProperty != "[]")
                {
                    // The newest cached row is updated in place with the new JSON rather than
                    // adding another row.
                    if (localCategory != null)
                    {
                        localCategory.JsonStringProperty = Categorystring.JsonStringProperty;

                        sqliteDatabase.SaveCategory(localCategory);
                    }
                    else
                    {
                        localCategory = Categorystring;
                        sqliteDatabase.SaveCategory(localCategory);
                    }
                }

                // Store settings reload here as well, and parsing them updates App values such as
                // the store key and the gratuity settings.
                await GetStorePolicy(true);

                PrinozoCloudService posHandyDeviceUserService = new PrinozoCloudService();
                var DeviceUserString = await posHandyDeviceUserService.GetDeviceUsers();

                var localDeviceUser = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();

                if (DeviceUserString != null && DeviceUserString.JsonStringProperty != "[]")
                {
                    if (localDeviceUser != null)
                    {
                        localDeviceUser.JsonStringProperty = DeviceUserString.JsonStringProperty;

                        sqliteDatabase.SaveDeviceUserList(localDeviceUser);
                    }
                    else
                    {
                        sqliteDatabase.SaveDeviceUserList(DeviceUserString);
                    }
                }

                // Providers are loaded and cached only for business types containing salon, in any
                // case.
                if (App.BusinessType.ToLower().Contains("salon"))
                {
                    await ExecuteLoadProviders();

                    var jsonHelperProviderList = new JsonHelpers<List<ProviderDto>>();

                    // An empty provider list is not cached. ExecuteLoadProviders leaves a
                    // one-entry placeholder list when its request fails.
                    if (ProviderList.Any())
                    {
                        string providerListString = jsonHelperProviderList.JsonSerializer(ProviderList);

                        SqliteProviderList localProviderList = sqliteDatabase.GetAllProviderLists().LastOrDefault();
                        if (localProviderList != null)
                        {
                            localProviderList.JsonStringProperty = providerListString;
                            sqliteDatabase.SaveProviderList(localProviderList);
                        }
                        else
                        {
                            sqliteDatabase.SaveProviderList(new SqliteProviderList { JsonStringProperty = providerListString });
                        }
                    }
                }

                // Reuses the service instance created at the start of this branch.
                SqliteTable tableString = await posHandyCloudService.GetTables();
                SqliteTable localTables = sqliteDatabase.GetAllTables().LastOrDefault();

                if (tableString != null && tableString.JsonStringProperty != "[]")
                {

                    if (localTables != null)
                    {
                        localTables.JsonStringProperty = tableString.JsonStringProperty;
                        sqliteDatabase.SaveTable(localTables);
                    }
                    else
                    {
                        sqliteDatabase.SaveTable(tableString);
                    }
                }
            }
            else
            {
                // Without a reload, each cache is downloaded only when it has no row or holds
                // "[]".
                localCategory = sqliteDatabase.GetAllCategories().LastOrDefault();
                if (localCategory == null || localCategory.JsonStringProperty == "[]")
                {
                    PrinozoCloudService posHandyCloudService = new PrinozoCloudService();
                    var Categorystring = await posHandyCloudService.GetCategories();

                    if (Categorystring != null && Categorystring.JsonStringProperty != "[]")
                    {
                        if (localCategory != null)
                        {
                            localCategory.JsonStringProperty = Categorystring.JsonStringProperty;

                            sqliteDatabase.SaveCategory(localCategory);
                        }
                        else
                        {
                            localCategory = Categorystring;
                            sqliteDatabase.SaveCategory(Categorystring);
                        }
                    }
                    else
                    {
                        // Only the category download reports a failure; missing device users or
                        // tables are passed over without a message.
                        DisplayNotification("Could not download categories");
                    }
                }

                var localDeviceUsers = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();
                if (localDeviceUsers == null || localDeviceUsers.JsonStringProperty == "[]")
                {
                    PrinozoCloudService posHandyDeviceUsersService = new PrinozoCloudService();
                    var deviceUserListString = await posHandyDeviceUsersService.GetDeviceUsers();

                    if (deviceUserListString != null && deviceUserListString.JsonStringProperty != "[]")
                    {
                        if (localDeviceUsers != null)
                        {
                            localDeviceUsers.JsonStringProperty = deviceUserListString.JsonStringProperty;

                            sqliteDatabase.SaveDeviceUserList(localDeviceUsers);
                        }
                        else
                        {
                            sqliteDatabase.SaveDeviceUserList(deviceUserListString);
                        }
                    }
                }

                var localTables = sqliteDatabase.GetAllTables().LastOrDefault();
                if (localTables == null || localTables.JsonStringProperty == "[]")
                {
                    PrinozoCloudService posHandyCloudService = new PrinozoCloudService();
                    SqliteTable tableString = await posHandyCloudService.GetTables();

                    if (tableString != null && tableString.JsonStringProperty != "[]")
                    {
                        if (localTables != null)
                        {
                            localTables.JsonStringProperty = tableString.JsonStringProperty;
                            sqliteDatabase.SaveTable(localTables);
                        }
                        else
                        {
                            sqliteDatabase.SaveTable(tableString);
                        }
                    }
                }
            }

            var jsonHelperCategoryDto = new JsonHelpers<List<CategoryDto>>();

            // A first run that both finds no cache and fails to download leaves localCategory
            // null, so no menu is loaded.
            if (localCategory == null)
            {
                DisplayNotification("Unable to load menu data");
                return;
            }

            // A cached "[]" whose new download failed parses to an empty list and stops at the
            // check below with a message.
            var categoryDtoList = jsonHelperCategoryDto.JsonDeserializer(localCategory.JsonStringProperty);

            if (categoryDtoList == null || !categoryDtoList.Any())
            {
                DisplayNotification("Unable to load menu data");
                return;
            }

            // App.Categories is replaced before the image and visibility pass, so the shared
            // collection is changed in place and reused by later instances of this class.
            App.Categories = new ObservableCollection<CategoryDto>(categoryDtoList);

            // The image base is App.ServerURL with its last five characters dropped.
            string imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);

            foreach (CategoryDto cat in App.Categories)
            {
                foreach (var listProduct in cat.ListProducts)
                {
                    // Relative image names get the base and "/images/" in front, spaces become
                    // %20, and the value returned by DownloadImage replaces ImageUri. For example,
                    // "red cup.png" becomes base + "/images/red%20cup.png" before the download.
                    if (!string.IsNullOrEmpty(listProduct.ImageUri))
                    {
                        string imageUri = listProduct.ImageUri;
                        if (!listProduct.ImageUri.ToLower().Contains("images/"))
                        {
                            imageUri = imageBaseUrl + "/images/" + imageUri;
                        }

                        imageUri = imageUri.Replace(" ", "%20");
                        listProduct.ImageUri = await this.fileService.DownloadImage(imageUri, reload);
                    }

                    // Iterates over a copy of the products so that hidden products can be removed
                    // from the real list inside the loop without breaking the enumeration.
                    foreach (var prod in listProduct.Products.ToList())
                    {
                        if (!string.IsNullOrEmpty(prod.ImageUri))
                        {
                            string imageUri = prod.ImageUri;
                            if (!prod.ImageUri.ToLower().Contains("/images"))
                            {
                                imageUri = imageBaseUrl + "/images/" + imageUri;
                            }

                            imageUri = imageUri.Replace(" ", "%20");
                            prod.ImageUri = await this.fileService.DownloadImage(imageUri, reload);
                        }

                        // Products not marked ShowOnApp are dropped unless App.ShowAllProducts is
                        // set.
                        if (!App.ShowAllProducts && !prod.ShowOnApp)
                        {
                            listProduct.Products.Remove(prod);
                        }
                    }
                }
            }
            // Assigning Categories last publishes the filtered menu to the view.
            Categories = App.Categories;
        }

        internal async Task ExecuteLoadProductById(long productId)
        {
            try
            {
                // The result goes into _productDto rather than a return value. A null result or
                // any exception shows the same message, and IsBusy is cleared in every case.
                IsBusy = true;

                PrinozoApi<ProductDto> prinozoCloudProduct = new PrinozoApi<ProductDto>();
                ProductDto product = await prinozoCloudProduct.GetAsync(string.Format("products/{0}", productId));

                if (product != null)
                {
                    _productDto = product;
                }
                else
                {
                    DisplayNotification("Unable to load product");
                }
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

        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            PrinozoApi<CustomerDto> api = new PrinozoApi<CustomerDto>();
            // The phone text is appended to the request path as given.
            return await api.GetAsync("customers/" + phone);
        }

        public List<ProviderDto> ProviderList
        {
            get => providerList;
            set => SetProperty(ref providerList, value);
        }

        public string[] GetProviderArray()
        {
            try
            {
                // Builds one picker entry per provider in the form "Id. Name JobCountT ", for
                // example "3. Ann 2T ". Any exception, such as a null ProviderList, yields an
                // empty array.
                string[] provShort = new string[ProviderList.Count];
                int itr = 0;
                foreach (var prov in ProviderList)
                {
                    provShort[itr] = string.Format("{0}. {1} {2}T ", prov.Id, prov.Name, prov.JobCount);
                    itr++;
                }

                return provShort;
            }
            catch
            {
                return new string[0];
            }
        }

        public ProviderDto SelectedProvider
        {
            get => selectedProvider;
            set => SetProperty(ref selectedProvider, value);
        }

        public async Task ExecuteLoadProviders()
        {
            try
            {
                IsBusy = true;

                PrinozoApi<List<ProviderDto>> prinozoCloudProviders = new PrinozoApi<List<ProviderDto>>();
                // Requests providers signed in today and orders them by LastSignedInTime, earliest
                // first.
                List<ProviderDto> providers = await prinozoCloudProviders.GetAsync(string.Format("providers?signedin=true&date={0}", DateTime.Today));

                ProviderList = providers.OrderBy(x => x.LastSignedInTime).ToList();
            }
            catch
            {
                // A failed request leaves a single placeholder entry, so the list is never empty
                // after this method.
                ProviderList = new List<ProviderDto>() { new ProviderDto { Name = "No Server Found", Phone = "" } };
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ObservableCollection<TableDto> TableList
        {
            get => tableList;
            set => SetProperty(ref tableList, value);
        }

        public TableDto SelectedTable
        {
            get => selectedTable;
            set
            {
                SetProperty(ref selectedTable, value);
                if (value != null)
                {
                    // A chosen table is written to both App and App.SaleOrder, and then the submit
                    // command and ticket labels are refreshed. A null selection changes only the
                    // field.
                    App.SaleOrder.TableId = App.TableId = value.Id;
                    App.SaleOrder.TableName = App.TableName = value.Name;

                    SubmitOrderAndCheckoutCommand.ChangeCanExecute();

                    UpdateCart();
                }
            }
        }

        public Task LoadSingleOrderTask { get; internal set; }

        public async Task LoadSingleOrder(long id)
        {
            await ExecuteLoadSingleOrder(id);

            // Re-evaluates the submit command after the load, because App.SaleOrder may have been
            // replaced.
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        private async Task ExecuteLoadSingleOrder(long id)
        {
            IsBusy = true;

            try
            {
                PrinozoApi<SaleOrderDto> prinozoCloud = new PrinozoApi<SaleOrderDto>();
                SaleOrderDto saleOrder = await prinozoCloud.GetAsync(string.Format("saleorders/{0}", id));
                if (saleOrder != null)
                {
                    // Only the order's creator, compared without regard to case, or a supervisor
                    // may open it. Anyone else gets an Unauthorized message, and the current order
                    // stays.
                    if (saleOrder.CreatedBy.ToLower().Equals(App.TerminalUser.UserName.ToLower()) || App.TerminalUser.IsSupervisor)
                    {
                        App.SaleOrder = saleOrder;
                        SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                        SaleOrderQuantity = App.SaleOrder.ItemCount;
                        SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                        SaleOrderSaleTax = App.SaleOrder.SaleTax;
                        SaleOrderServiceCharge = App.SaleOrder.Tips;
                        SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                        CustomerPhone = App.SaleOrder.CustomerPhone;
                        // A stored guest count of 0 is changed to 1 on the loaded order before the
                        // label is built.
                        if (App.SaleOrder.GuestCount == 0)
                        {
                            App.SaleOrder.GuestCount = 1;
                        }

                        CustomerName = string.Format("#{0} {1} {2} x{3}", App.SaleOrder.ShortOrderNumber, App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);

                        TableName = App.SaleOrder.TableName;
                    }
                    else
                    {
                        DisplayNotification("Unauthorized");
                    }
                }
            }
            catch
            {

            }
            // Any exception from the fetch or the checks is swallowed, and IsBusy is cleared
            // afterwards either way.
            IsBusy = false;
        }

        bool CanSubmitOrder(object arg)
        {
            bool rtn = true;
            // Submitting needs at least one item and, when App.TableRequired, a table name on the
            // order. Both parts are always evaluated because & does not short-circuit.
            if (App.TableRequired && string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                rtn = false;
            }
            return App.SaleOrder.ItemCount > 0 & rtn;
        }

        void OnContinueCheckout(string command)
        {
            // Lines are normalised before the view's VerifyCheckout callback receives the command
            // text; posting happens in OnSubmitOrderAndCheckout.
            UpdateSaleOrderItems();
            VerifyCheckout(command);
        }

        public async Task OnSubmitOrderAndCheckout(string command)
        {
            IsBusy = true;

            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
            {
                // This is only a toast; submission continues even when the balance exceeds the
                // pre-auth amount.
                deviceInfo.LongToast(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));
            }

            // Stamps the order with this device's identifier before posting.
            App.SaleOrder.TerminalId = deviceInfo.GetUniqueIdentifier();

            App.SaleOrder.IsMobile = false;
            // The ticket's notes replace the order's notes. Kiosk orders also get " (KIOSK)"
            // appended and IsMobile set.
            App.SaleOrder.Notes = OrderNotes;
            if (App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += " (KIOSK)";
            }
            // The selected table, when there is one, overrides the table already on the order.
            if (SelectedTable != null)
            {
                App.SaleOrder.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = SelectedTable.Name;
            }

            // The terminal user is recorded as creator only when the order has none, so reopened
            // orders keep their original creator.
            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy))
            {
                App.SaleOrder.CreatedBy = App.TerminalUser.UserName;
            }

            PrinozoCloudService posHandyCloudService = new PrinozoCloudService();

            string result = await posHandyCloudService.PostSaleOrder(App.SaleOrder);

            IsBusy = false;

            // The empty check comes before the error text test, so a null result takes the
            // rejected branch. An empty or "error" response drops the current
            // ticket through ResetOrder.
            if (string.IsNullOrEmpty(result) || result.ToLower().Contains("error"))
            {
                DisplayLocalSavedTicket("The order was corrupted. The order is rejected by the system::" + result + "\n. Please try enter the order again or reboot the system.");
                await ResetOrder();
                return;
            }
            else
            {
                // A JSON order with a number other than "0" supplies the number. Otherwise the raw
                // reply with its quote marks removed is used, so a quoted reply of 1042 becomes
                // 1042.
                JsonHelpers<SaleOrderDto> jsonHelperSaleOrderDto = new JsonHelpers<SaleOrderDto>();
                var saleOrder = jsonHelperSaleOrderDto.JsonDeserializer(result);
                if (saleOrder != null && !string.IsNullOrEmpty(saleOrder.OrderNumber) && saleOrder.OrderNumber != "0")
                {
                    _orderNumber = saleOrder.OrderNumber;
                }
                else
                {
                    _orderNumber = result.Replace("\"", "");
                }
            }

            App.SaleOrder.OrderNumber = _orderNumber;
            // IsBusy is raised again for the fetch and print steps that follow.
            IsBusy = true;

            // Every AppFunction value leads to the same PrintOrder call.
            switch (App.AppFunction)
            {
                case "POS":
                    await PrintOrder(App.SaleOrder, command);
                    break;
                case "KIOSK":
                    await PrintOrder(App.SaleOrder, command);
                    break;
                case "KIOSK_OrderOnly":
                    await PrintOrder(App.SaleOrder, command);
                    break;
                default:
                    await PrintOrder(App.SaleOrder, command);
                    break;
            }

            IsBusy = false;
        }

        private async Task PrintOrder(SaleOrderDto saleOrder, string command)
        {
            PrinozoApi<SaleOrderDto> prinozoCloud = new PrinozoApi<SaleOrderDto>();
            // Fetches the posted order again by its number, so checkout works from the server's
            // copy. When that fetch returns null, the local order is used instead.
            _myOrderToCheckout = await prinozoCloud.GetAsync("saleOrders?ordernumber=" + saleOrder.OrderNumber);

            if (_myOrderToCheckout == null)
            {
                _myOrderToCheckout = saleOrder;
            }

            if (_myOrderToCheckout != null)
            {
                // Kitchen tickets print only when AppFunction is not exactly KIOSK, the business
                // is not QuickService and a kitchen printer address is set. The order returned by
                // the print service is then posted again with the extra true argument.
                if (!App.AppFunction.Equals("KIOSK") && !App.BusinessType.Contains("QuickService") && !string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    SaleOrderDto so = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, _myOrderToCheckout, App.KitchenPrinterSmallFont);

                    PrinozoCloudService posHandyCloudService = new PrinozoCloudService();

                    await posHandyCloudService.PostSaleOrder(so, true);
                }

                // CustomerPhone is read here before ResetOrder clears it, so this lookup must stay
                // ahead of the reset. A found customer's points, email and names are copied onto
                // the checkout order.
                if (!string.IsNullOrEmpty(CustomerPhone))
                {
                    var cus = await GetCustomerAsync(CustomerPhone);
                    if (cus != null)
                    {
                        _myOrderToCheckout.CustomerRewardPoints = cus.RewardPoints;
                        _myOrderToCheckout.CustomerEmailAddress = cus.EmailAddress;
                        _myOrderToCheckout.CustomerFirstName = cus.FirstName;
                        _myOrderToCheckout.CustomerLastName = cus.LastName;
                    }
                }

                // The shared order is reset before payment opens, so the payment step must work
                // from _myOrderToCheckout, not from App.SaleOrder.
                await ResetOrder();

                // Payment opens only for the exact text CHECKOUT and never in KIOSK_OrderOnly
                // mode. Any other command ends after printing and the reset.
                if (!App.AppFunction.Equals("KIOSK_OrderOnly") && command.Equals("CHECKOUT"))
                {
                    if (_myOrderToCheckout == null)
                        await Task.Delay(1000);

                    IsBusy = false;
                    PushToSelectPayment();
                }
            }
            else
            {
                IsBusy = false;
                DisplayNotification("Something wrong. Ticket not submitted");
            }
        }

        public async Task ResetOrder()
        {
            // Replaces the shared order with a new one and zeroes both the base cart totals and
            // this class's ticket totals.
            App.SaleOrder = new SaleOrderDto();
            App.SaleItemQuantity = 0;
            CartQuantity = 0;
            CartSubTotal = 0;
            CartSaleTax = 0;
            CartGrandTotal = 0;
            SaleOrderQuantity = 0;
            SaleOrderSubTotal = 0;
            SaleOrderSaleTax = 0;
            SaleOrderServiceCharge = 0;
            SaleOrderGrandTotal = 0;
            DiscountPercentage = 0;

            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
            CustomerPhone = string.Empty;
            CustomerName = string.Empty;
            OrderNotes = string.Empty;
            // Null clears the picker; the setter writes no guest count for null.
            SelectedGroupPeopleList = null;
            DiscountPercentage = 0;

            // The key fob colour follows the CustomerKeyString of the order just created.
            if (!string.IsNullOrEmpty(App.SaleOrder.CustomerKeyString))
            {
                KeyFobColor = Color.Yellow;
            }
            else
            {
                KeyFobColor = Color.White;
            }

            // Reloading tables either selects the preset or kiosk table into the new order again,
            // or clears App.TableId and App.TableName and fetches the list.
            await LoadTables();

            SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            // Clears the phone entry through the view's callback.
            ClearCustomerPhoneBox();
            // Forces a collection of generation 0 only.
            GC.Collect(0, GCCollectionMode.Forced);
        }

        internal int GetNumberOfGuest(SaleOrderDto so)
        {
            // A stored guest count above zero is returned as it is. Otherwise guests are counted
            // as distinct non-empty seat locations.
            if (so.GuestCount > 0)
                return so.GuestCount;

            // Sorting brings equal locations together so that each one is counted once. Locations
            // 2, 1, empty and 1 sort to empty, 1, 1, 2, which gives 2 guests.
            var seatGuest = so.SaleOrderItems.OrderBy(x => x.Location);
            int result = 0;
            string currentLocation = string.Empty;
            foreach (SaleOrderItemDto sod in seatGuest)
            {
                if (currentLocation != sod.Location && !string.IsNullOrEmpty(sod.Location))
                {
                    currentLocation = sod.Location;
                    result++;
                }
            }

            return result;
        }
        internal void ProcessAutoGratuity(decimal autoGratuityAmount)
        {
            // An order without items gets no tip assigned.
            if (App.SaleOrder.SaleOrderItems.Any())
            {
                decimal tipApplied = 0;

                foreach (SaleOrderItemDto soi in App.SaleOrder.SaleOrderItems)
                {
                    // Splits the gratuity across items in proportion to each item's pre-tax
                    // subtotal, rounded to cents. With a 30.00 gratuity and items of 20.00 and
                    // 40.00 out of 60.00, the items get 10.00 and 20.00. A zero order subtotal
                    // gives each item no tip.
                    soi.Tip = App.SaleOrder.SubtotalBeforeTax == 0 ? 0 : Math.Round((soi.SubtotalBeforeTax / App.SaleOrder.SubtotalBeforeTax) * autoGratuityAmount, 2);

                    tipApplied += soi.Tip;
                }

                // Rounding can leave the sum a few cents away from the requested amount, and
                // Math.Round without a mode rounds exact halves to even. The remainder goes to the
                // first item: a 10.00 gratuity over three equal items gives 3.33 each and 9.99 in
                // total, so the first item gets 3.34.
                var dif = autoGratuityAmount - tipApplied;

                if (dif != 0)
                {
                    App.SaleOrder.SaleOrderItems.First().Tip = App.SaleOrder.SaleOrderItems.First().Tip + dif;
                }
            }
        }

        internal void ClearAutoGratuity()
        {
            // Zeroes every item's tip without recomputing any totals.
            if (App.SaleOrder.SaleOrderItems.Any())
            {
                foreach (SaleOrderItemDto soi in App.SaleOrder.SaleOrderItems)
                {
                    soi.Tip = 0;
                }
            }
        }

        public Task LoadStorePolicyTask { get; private set; }

        private async Task GetStorePolicy(bool reload = false)
        {
            // A reload forces a download and refreshes the cached row. Otherwise the cached row is
            // used, and the cloud is asked only when no row exists.
            SqliteStoreSetting gabsSettingString = new SqliteStoreSetting();
            if (reload)
            {
                PrinozoCloudService posHandyCloudService = new PrinozoCloudService();
                gabsSettingString = await posHandyCloudService.GetStoreSettings();
                // An empty JSON answer leaves the cache untouched, but parsing below still runs on
                // that answer.
                if (!string.IsNullOrEmpty(gabsSettingString.JsonStringProperty))
                {
                    var localSetting = sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                    if (localSetting != null)
                    {
                        localSetting.JsonStringProperty = gabsSettingString.JsonStringProperty;
                        sqliteDatabase.SaveStoreSetting(localSetting);
                    }
                    else
                    {
                        sqliteDatabase.SaveStoreSetting(gabsSettingString);
                    }
                }
            }
            else
            {
                gabsSettingString = sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                if (gabsSettingString == null)
                {
                    PrinozoCloudService posHandyCloudService = new PrinozoCloudService();
                    gabsSettingString = await posHandyCloudService.GetStoreSettings();
                    if (!string.IsNullOrEmpty(gabsSettingString.JsonStringProperty))
                    {
                        sqliteDatabase.SaveStoreSetting(gabsSettingString);
                    }
                }
            }

            var jsonHelperSetting = new JsonHelpers<List<GabsSetting>>();

            var gabsSettings = jsonHelperSetting.JsonDeserializer(gabsSettingString.JsonStringProperty);

            // A null parse result shows a connection message and leaves all App settings as they
            // were.
            if (gabsSettings == null)
            {
                DisplayNotification("Unable to connect to cloud data center. Please check your network connection");
                return;
            }

            // Each setting is applied inside its own try block, so a bad value shows its error as
            // a toast and the remaining settings still apply.
            foreach (GabsSetting gs in gabsSettings)
            {
                try
                {
                    if (gs.Name == PrinozoSettingName.Store_Key.ToString())
                    {
                        App.StoreKey = gs.Value;
                    }

                    if (gs.Name == PrinozoSettingName.Is_Gratuity_Auto_Charge.ToString())
                    {
                        // Only YES, in any case, turns automatic gratuity on. Any other value,
                        // including null, turns it off.
                        if (gs.Value?.ToUpper() == "YES")
                        {
                            App.AutoGratuity = true;
                        }
                        else
                        {
                            App.AutoGratuity = false;
                        }
                    }

                    if (gs.Name == PrinozoSettingName.Gratuity_Auto_Charge_Base.ToString())
                    {
                        int numGuest = 6;
                        // TryParse writes 0 on failure, so the guest count is set back to 6 when
                        // the value cannot be parsed; the 0.15 rate below is still overwritten.
                        if (!int.TryParse(gs.Value, out numGuest))
                            numGuest = 6;
                        App.AutoGratuityStartingGuests = numGuest;
                    }

                    if (gs.Name == PrinozoSettingName.Gratuity_Auto_Charge_Rate.ToString())
                    {
                        decimal rate = 0.15M;
                        decimal.TryParse(gs.Value, out rate);
                        App.AutoGratuityRate = rate;
                    }

                    if (gs.Name == PrinozoSettingName.Business_Hours.ToString())
                    {
                        var Helper = new JsonHelpers<List<BusinessHours>>();
                        var busHours = Helper.JsonDeserializer(gs.Value);

                        foreach (var d in busHours)
                        {
                            // Only today's entry is used. Its day must match the English DayOfWeek
                            // name, such as Monday, and a start of "09:30" sets App.StartWorkTime
                            // to 9:30 today.
                            if (d.day == DateTime.Today.DayOfWeek.ToString())
                            {
                                var timeArray = d.start.Split(':').ToArray();
                                int hourToday = 0, minToday = 0;

                                int.TryParse(timeArray[0], out hourToday);
                                // A start without a colon makes this index throw, and the catch
                                // below reports it as a toast. Parts that do not parse count as 0.
                                int.TryParse(timeArray[1], out minToday);

                                DateTime todayStart = DateTime.Today;
                                todayStart = todayStart.AddHours(hourToday);
                                App.StartWorkTime = todayStart.AddMinutes(minToday);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    deviceInfo.ShortToast(ex.Message);
                }
            }
        }

        public async Task ViewTransactions(string transno = "")
        {
            DisplayTransRequest request;
            // Both requests carry the same type codes. A transaction number, when one is given, is
            // also sent as RefNum.
            if (string.IsNullOrEmpty(transno))
            {
                request = new DisplayTransRequest()
                {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2
                };
            }
            else
            {
                request = new DisplayTransRequest()
                {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2,
                    RefNum = transno
                };
            }
            DisplayTransResponse result = await paymentService.DisplayTransaction(request);

            // The response goes to the view's DisplayTrans callback with no check here.
            DisplayTrans(result);
        }
    }
}
