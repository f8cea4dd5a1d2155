/*
 * Keeps a bindable copy of the shared App.SaleOrder ticket for the order screen and edits it.
 * Edits include deleting lines, fixing bad quantities and prices, applying a percentage discount
 * and splitting auto gratuity across items. Submitting stamps terminal, user and table data onto
 * the order, saves it to SQLite and then to the cloud, and can print a kitchen ticket. Checkout
 * then hands the order to the view through callbacks and resets everything for the next ticket.
 * State lives in static App fields, so each public property here must be refreshed from
 * App.SaleOrder after any change there.
 */
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using Autofac;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using BrineRex.DtoModels;

namespace BrineRex
{
    /// <summary>
    /// The view must assign each Action field below before a method that uses it runs, because they
    /// are called through Invoke with no null check.
    /// </summary>
    public class MTicketViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Shows errors and warnings: table load failures, product load failures, unauthorized
        /// order loads and the zero-quantity fix-up.
        /// </summary>
        public Action<string> DisplayNotification;
        /// <summary>
        /// Receives the checkout command from PrepareToCheckout just before ResetOrder replaces
        /// App.SaleOrder, so the handler should read _myOrderToCheckout rather than App.SaleOrder.
        /// </summary>
        public Action<string> PushToSelectPayment;
        public Action OpenTableWebView;
        /// <summary>
        /// Invoked near the end of ResetOrder, right before ScrollUpTicket.
        /// </summary>
        public Action ClearCustomerPhoneBox;
        public Action ScrollUpTicket;
        /// <summary>
        /// Receives the command at the end of OnContinueCheckout; the submit itself does not happen
        /// in that handler.
        /// </summary>
        public Action<string> VerifyCheckout;
        /// <summary>
        /// Shows the pre-auth warning from UpdateSaleOrderItems and the table name after a
        /// KIOSK_OrderOnly checkout.
        /// </summary>
        public Action<string> DisplayTicketMessage;
        public Action<string> DisplayLocalSavedTicket;
        public Action<CategoryDto> GoToListProductPage;
        /// <summary>
        /// Receives the payment terminal's response from ViewTransactions.
        /// </summary>
        public Action<DisplayTransResponse> DisplayTrans;
        public Action<SaleOrderItemDto> ShowQuantity;
        public Action<SaleOrderItemDto> OpenModifier;
        public Action<SaleOrderItemDto> OpenAddOnGroupAction;

        /// <summary>
        /// Resolved from the Autofac container as the field initializer runs, before the
        /// constructor body. It drives the Pax line display in OnContinueCheckout and the
        /// transaction lookup in ViewTransactions.
        /// </summary>
        public ICardPayment paymentService = App.IoCContainer.Resolve<ICardPayment>();
        /// <summary>
        /// Holds the order handed to checkout. It keeps the submitted data after ResetOrder because
        /// ResetOrder points App.SaleOrder at a new object instead of clearing this one.
        /// </summary>
        public SaleOrderDto _myOrderToCheckout;
        public string _orderNumber;
        public ProductDto _productDto { get; set; }
        /// <summary>
        /// Starts as an empty instance, and ExecuteLoadProductById replaces it only when a list
        /// product is found, so it can still hold an earlier product's list data.
        /// </summary>
        public ListProductDto _listItemDto { get; set; }
        public ProviderDto _provider { get; set; }
        /// <summary>
        /// Used during submit for the pre-auth toast and the cloud error notification.
        /// </summary>
        private readonly IDeviceInfo deviceInfo;

        public IEloPaypointService eloPaypoint;
        public IFileOperation fileService;
        public IOpenAppService openService;

        private ObservableCollection<TableDto> providerList;
        private ProviderDto selectedProvider;
        private ObservableCollection<TableDto> tableList;
        private TableDto selectedTable;
        private bool displaySubmitButton;
        private bool isCartIconVisible;
        private bool isTicketVisible;
        private bool useTableDropdown;
        private int ticketWidth;
        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        private SaleOrderItemDto selectedSaleOrderItem;
        private decimal saleOrderQuantity;
        private decimal saleOrderSubTotal;
        private decimal saleOrderSaleTax;
        private decimal saleOrderServiceCharge;
        private decimal saleOrderGrandTotal;
        private decimal saleOrderBalanceDue;
        private decimal discountPercentage;
        private string orderNotes;
        private string customerPhone;
        private string customerName;
        private string tableName;
        private string terminalUserName;
        private string checkoutText;
        private ObservableCollection<GroupPeople> groupPeopleList;
        private GroupPeople selectedGroupPeopleList;

        /// <summary>
        /// Requires App.SaleOrder to be non-null, since every total is copied from it here.
        /// </summary>
        public MTicketViewModel()
        {
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            fileService = DependencyService.Get<IFileOperation>();
            openService = DependencyService.Get<IOpenAppService>();
            _listItemDto = new ListProductDto();

            //Submit button command handling
            SubmitOrderAndCheckoutCommand = new Command<string>(OnContinueCheckout,CanSubmitOrder);
            SelectTableCommand = new Command(OnSelectTable);
            RefreshTicketCommand = new Command(OnRefreshTicket);
            // ObservableCollection copies the source items into its own list, so later adds or
            // removes on App.SaleOrder.SaleOrderItems show up only after this collection is
            // rebuilt, as UpdateCart and UpdateSaleOrderItems do.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            SaleOrderQuantity = App.SaleOrder.ItemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            CustomerPhone = App.SaleOrder.CustomerPhone;
            OrderNotes = App.SaleOrder.Notes;
            // The #0 format prints the short number with at least one digit and no prefix.
            // Example: number 7, table T4, name Guest give "7 T4  Guest". UpdateCart later writes
            // the same text with a leading "#".
            CustomerName = string.Format("{0:#0} {1}  {2}",App.SaleOrder.ShortOrderNumber,App.SaleOrder.TableName,App.SaleOrder.CustomerFullName);
            UseTableDropdown = true;
            // The command's enabled state is re-checked only when the order already has a table.
            // Without one, CanSubmitOrder may block submit when App.TableRequired is set.
            if (!string.IsNullOrEmpty(App.SaleOrder.TableName)) {
                TableName = App.SaleOrder.TableName;
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            } else {
                TableName = "Select Table";
            }
            // The label is set only when a user name exists. With no terminal user, an empty
            // DeviceUserDto is created so later reads of App.TerminalUser.UserName do not fail on
            // a null user.
            if (App.TerminalUser!=null) {
                if (App.TerminalUser.UserName != null) {
                    TerminalUserName = "login user: " + App.TerminalUser.UserName.ToUpper();
                }
            } else {
                App.TerminalUser = new DeviceUserDto();
            }
            FlowListViewColumnCount = 1;
            // Leaves a fixed 180 units for the rest of the screen. Example: screen height 800
            // gives 620.
            ScrollViewHeight = App.ScreenHeight-180;

            // A preset table is written straight onto the order and no table list is loaded, so
            // LoadTableTask stays null on this path.
            if (App.PresetTable) {
                App.SaleOrder.TableName = App.TableName;
            } else {
                LoadTableTask = LoadTablesAsync();
            }
            // Sends the welcome screen to the customer-facing displays each time a ticket view
            // model is created.
            CFDShow();
        }

        /// <summary>
        /// Lets callers await the initial table load. It is null when App.PresetTable was set at
        /// construction.
        /// </summary>
        public Task LoadTableTask { get; private set;}

        /// <summary>
        /// Runs the load on the thread pool and checks PresetTable again inside the task.
        /// App.TableId and App.TableName are cleared before loading, so every load, including the
        /// one from ResetOrder, drops the app-level table choice.
        /// </summary>
        private Task LoadTablesAsync()
        {
            return Task.Run(() =>
            {
                if (!App.PresetTable) {
                    App.TableId = 0;
                    App.TableName = string.Empty;
                    ExecuteLoadTables();
                }
            });
        }

        /// <summary>
        /// Replaces TableList as a whole so bindings see a single change. On any exception the old
        /// list stays and the error text is shown through DisplayNotification.
        /// </summary>
        public void ExecuteLoadTables()
        {
            try {
                var tableList = SqliteHelpers.sqliteDatabase.GetAllTableDto();
                
                TableList = new ObservableCollection<TableDto>(tableList);
                    
            }
            catch (Exception ex) {
                DisplayNotification.Invoke("Unable to load delivery options"
                                                    + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Clears the old collection first so views bound to it see the removals. It then binds a
        /// fresh copy of the order's items and clears IsBusy.
        /// </summary>
        internal void OnRefreshTicket(object obj)
        {
            SaleOrderItems.Clear();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);              
            IsBusy = false;
        }

        /// <summary>
        /// Writes only the order's table id and name. Unlike the SelectedTable setter, it leaves
        /// App.TableId alone and does not refresh the cart or the submit button.
        /// </summary>
        private void OnSelectTable(object obj)
        {
            App.SaleOrder.TableId = SelectedTable.Id;
            App.SaleOrder.TableName = SelectedTable.Name;
        }

        public ObservableCollection<TableDto> ProviderList {
            get => providerList;
            set => SetProperty(ref providerList, value);
        }
        public ProviderDto SelectedProvider {
            get => selectedProvider;
            set => SetProperty(ref selectedProvider, value);
        }
        public ObservableCollection<TableDto> TableList {
            get => tableList;
            set => SetProperty(ref tableList, value);
        }

        /// <summary>
        /// A non-null choice writes the table to both the order and the App-level fields, re-checks
        /// the submit button, and refreshes the ticket text through UpdateCart. A null value leaves
        /// the order's table unchanged.
        /// </summary>
        public TableDto SelectedTable
        {
            get => selectedTable;
            set
            {
                SetProperty(ref selectedTable, value);
                if (value!=null) {
                    App.SaleOrder.TableId = App.TableId = SelectedTable.Id;
                    App.SaleOrder.TableName = App.TableName = SelectedTable.Name;
                    SubmitOrderAndCheckoutCommand.ChangeCanExecute();
                    UpdateCart();
                }
            }
        }

        public bool DisplaySubmitButton {
            get => displaySubmitButton;
            set => SetProperty(ref displaySubmitButton, value);
        }
        public bool IsCartIconVisible {
            get => isCartIconVisible;
            set => SetProperty(ref isCartIconVisible, value);
        }

        public bool IsTicketVisible {
            get => isTicketVisible;
            set => SetProperty(ref isTicketVisible, value);
        }

        /// <summary>
        /// Queries today's pending orders from SQLite on every read. Nothing here raises a change
        /// notification for it, so a view gets a new color only when it reads the property again.
        /// </summary>
        public Color PendingOrderColor {
            get {
                //find pending orders for current dateKey
                var pendingOrders = SqliteHelpers.sqliteDatabase.GetTodayPendingSaleOrders().ToList();
                if (pendingOrders != null && pendingOrders.Any()) {
                    return Color.LightSeaGreen;
                } else {
                    return Color.Gray;
                }
            }
        }

        public bool UseTableDropdown {
            get => useTableDropdown;
            set => SetProperty(ref useTableDropdown, value);
        }

        public int TicketWidth {
            get => ticketWidth;
            set => SetProperty(ref ticketWidth, value);
        }

       
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems {
            get => saleOrderItems;
            set => SetProperty(ref saleOrderItems, value);
        }
       
        public SaleOrderItemDto SelectedSaleOrderItem {
            get => selectedSaleOrderItem;
            set => SetProperty(ref selectedSaleOrderItem, value);
        }

        public decimal SaleOrderQuantity {
            get => saleOrderQuantity;
            set => SetProperty(ref saleOrderQuantity, value);
        }

        public decimal SaleOrderSubTotal {
            get => saleOrderSubTotal;
            set => SetProperty(ref saleOrderSubTotal, value);
        }

        public decimal SaleOrderSaleTax {
            get => saleOrderSaleTax;
            set => SetProperty(ref saleOrderSaleTax, value);
        }

        public decimal SaleOrderServiceCharge {
            get => saleOrderServiceCharge;
            set => SetProperty(ref saleOrderServiceCharge, value);
        }

        public decimal SaleOrderGrandTotal {
            get => saleOrderGrandTotal;
            set => SetProperty(ref saleOrderGrandTotal, value);
        }
        public decimal SaleOrderBalanceDue {
            get => saleOrderBalanceDue;
            set => SetProperty(ref saleOrderBalanceDue, value);
        }
        
        public decimal DiscountPercentage {
            get => discountPercentage;
            set => SetProperty(ref discountPercentage, value);
        }
      
        public string OrderNotes {
            get => orderNotes;
            set => SetProperty(ref orderNotes, value);
        }

        public string CustomerPhone {
            get => customerPhone;
            set => SetProperty(ref customerPhone, value);
        }

        public string CustomerName {
            get => customerName;
            set => SetProperty(ref customerName, value);
        }

        /// <summary>
        /// Null or empty input is stored as "SELECT TABLE", so the property never holds an empty
        /// string. UpdateSaleOrderItems depends on this when it passes the order's table name in
        /// directly.
        /// </summary>
        public string TableName {
            get => tableName;
            set {
                if (string.IsNullOrEmpty(value)) {
                    value = "SELECT TABLE";
                }
                SetProperty(ref tableName, value);
            }
        }

        public string TerminalUserName {
            get => terminalUserName;
            set => SetProperty(ref terminalUserName, value);
        }

        /// <summary>
        /// Neither this nor ScrollViewHeight raises change notifications; both are set once in the
        /// constructor.
        /// </summary>
        public int FlowListViewColumnCount { get; set; }

        public int ScrollViewHeight { get; set; }

        /// <summary>
        /// Runs OnContinueCheckout, and CanSubmitOrder decides whether it is enabled.
        /// ChangeCanExecute must be called after any change to items, totals or table, or the
        /// button keeps its old state.
        /// </summary>
        public Command<string> SubmitOrderAndCheckoutCommand { get; private set; }

        public Command SelectTableCommand { get; private set; }
        public Command RefreshTicketCommand { get; private set; }
        public string CheckoutText {
            get => checkoutText;
            set => SetProperty(ref checkoutText, value);
        }

        public ObservableCollection<GroupPeople> GroupPeopleList {
            get => groupPeopleList;
            set => SetProperty(ref groupPeopleList, value);
        }

        /// <summary>
        /// A non-null choice copies its Number into the order's guest count and refreshes the cart.
        /// ResetOrder sets it to null, which skips that update.
        /// </summary>
        public GroupPeople SelectedGroupPeopleList {
            get => selectedGroupPeopleList;
            set {
                SetProperty(ref selectedGroupPeopleList, value);
                if (selectedGroupPeopleList!=null) {
                     App.SaleOrder.GuestCount = value.Number;                   
                    UpdateCart();
                }                
            }
        }

        //category
        public Task LoadCategoryTask { get; private set; }

        /// <summary>
        /// Loads the product, then its list product through ListProductId. A missing product or any
        /// exception shows "Unable to load product". A missing list product keeps the earlier
        /// _listItemDto without a message. IsBusy is cleared in finally on every path.
        /// </summary>
        internal async Task ExecuteLoadProductById(long productId)
        {
            try {
                IsBusy = true;
                var p = await SqliteHelpers.sqliteDatabase.GetProductDtoById(productId);
                if (p != null)
                {
                    _productDto = p; 
                    var li = await SqliteHelpers.sqliteDatabase.GetListProductDtoById(_productDto.ListProductId);
                    if (li!=null) {
                        _listItemDto = li;
                    }
                }
                else {
                    DisplayNotification.Invoke("Unable to load product");
                }
            } catch {
                DisplayNotification.Invoke("Unable to load product");
            } finally {
                 IsBusy = false;
            }            
        }

        /// <summary>
        /// Re-checks the submit button after the load finishes. Nothing can escape from this async
        /// void method because ExecuteLoadSingleOrder catches every exception.
        /// </summary>
        public async void LoadSingleOrder(long id)
        {
            await ExecuteLoadSingleOrder(id);
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Fetches saleorders/{id} from the API and takes the order only when the creator matches
        /// the signed-in user, ignoring case, or the user is a supervisor. Example: creator
        /// "CASHIER1" with user "cashier1" is accepted. Both names must be non-empty even for a
        /// supervisor. A null result or any exception changes nothing, and IsBusy is cleared
        /// afterwards.
        /// </summary>
        async Task ExecuteLoadSingleOrder(long id)
        {
            IsBusy = true;
            try {
                var prinozoApi = new PrinozoApi<SaleOrderDto>();
                var so = await prinozoApi.GetAsync($"saleorders/{id}");
                if (so != null) {
                    if (!string.IsNullOrEmpty(so.CreatedBy) && !string.IsNullOrEmpty(App.TerminalUser.UserName)
                        && (so.CreatedBy.ToLower().Equals(App.TerminalUser.UserName.ToLower()) || App.TerminalUser.IsSupervisor)) {
                        App.SaleOrder = so;
                        SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                        SaleOrderQuantity = App.SaleOrder.ItemCount;
                        SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                        SaleOrderSaleTax = App.SaleOrder.SaleTax;
                        SaleOrderServiceCharge = App.SaleOrder.Tips;
                        SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                        SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
                        CustomerPhone = App.SaleOrder.CustomerPhone;
                        // A loaded order with no guest count is treated as one guest.
                        if (App.SaleOrder.GuestCount == 0) {
                            App.SaleOrder.GuestCount = 1;
                        }
                        CustomerName = "#" + App.SaleOrder.ShortOrderNumber + " " + App.SaleOrder.TableName + "  " + App.SaleOrder.CustomerFullName + " ";
                        TableName = App.SaleOrder.TableName;
                    } else {
                        DisplayNotification.Invoke("Unauthorized");
                    }
                }
            }
            catch{ }
            IsBusy = false;
        }
            

        /// <summary>
        /// Does nothing when App.SaleOrder is null. Example: with an order number, short number 12,
        /// table T3 and name Guest give "#12 T3  Guest"; without an order number the text is "T3
        /// Guest". The base class update runs last, after this class's totals are refreshed.
        /// </summary>
        public override void UpdateCart() 
        {
            if (App.SaleOrder!=null)
            {
                if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber)) {
                    CustomerName = "#" + App.SaleOrder.ShortOrderNumber + " " + App.SaleOrder.TableName + "  " + App.SaleOrder.CustomerFullName;
                } else {
                    CustomerName = App.SaleOrder.TableName + "  " + App.SaleOrder.CustomerFullName;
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
                    TableName = "SELECT TABLE";
                }
                base.UpdateCart();
            }            
        }

        internal void DeleteSaleOrderItem(SaleOrderItemDto item)
        {
            // Removes the tapped line itself; only when that object is not in App.SaleOrder is the
            // first line with the same ProductId removed.
            var itemToRemove = App.SaleOrder.SaleOrderItems.FirstOrDefault(x => ReferenceEquals(x, item)) ?? App.SaleOrder.SaleOrderItems.Where(x => x.ProductId == item.ProductId).FirstOrDefault(); 
            // If neither lookup finds a line, the order and the view stay unchanged. Otherwise the
            // remaining lines are normalized and the ticket is refreshed.
            if (itemToRemove!=null)
            {
                App.SaleOrder.SaleOrderItems.Remove(itemToRemove);
                UpdateSaleOrderItems();
                UpdateCart();
            }
        }

        /// <summary>
        /// Works through the bound collection: a quantity of zero or below becomes 1 and a negative
        /// unit price becomes 0. Totals are then copied back from App.SaleOrder. Example:
        /// quantities 2, 0 and 1.5 become 2, 1 and 1.5, giving a total of 4.5 and a warning.
        /// </summary>
        internal void UpdateSaleOrderItems()
        {
            var hasZero = false;
            foreach(var item in SaleOrderItems)
            {
                if (item.Quantity <= 0) {
                    item.Quantity = 1;
                    hasZero = true;
                }
                // ComputeValues runs before and after the price clamp so the item's totals always
                // match its final unit price.
                item.ComputeValues();
                if (item.UnitPrice < 0) {//handle negative value for single item
                    item.UnitPrice = 0;
                }                
                item.ComputeValues();
            }
            if (App.SaleOrder!=null) {
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                // The shown quantity is summed from the line quantities rather than read from
                // App.SaleOrder.ItemCount, and it is also stored in App.SaleItemQuantity.
                var totalQty = SaleOrderItems.Sum(x => x.Quantity);
                App.SaleItemQuantity = totalQty;
                SaleOrderQuantity = totalQty;
                SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                SaleOrderSaleTax = App.SaleOrder.SaleTax;
                SaleOrderServiceCharge = App.SaleOrder.Tips;
                SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                SaleOrderBalanceDue = App.SaleOrder.BalanceDue;
                TableName = App.SaleOrder.TableName;
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
                // A pre-auth of zero means none was taken. Example: pre-auth 50.00 with balance
                // 62.40 shows the warning, while balance 45.00 does not. The warning only informs
                // and does not block anything.
                if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue) {
                    DisplayTicketMessage.Invoke($"Balance due is over Pre-Auth amount ({string.Format("{0:c}", App.SaleOrder.PreAuthAmount)})");
                }
            }
            if (hasZero) {
                DisplayNotification.Invoke("Zero quantity is not allowed. Quantity 0 will be saved as 1");
            }
        }

        /// <summary>
        /// Caps the percentage at 100 and sets each priced item from its pre-discount price, then
        /// refreshes the cart. This means repeated calls never stack. A later 0% restores the
        /// original price.
        /// </summary>
        public void ApplyDiscount()
        {
            if (DiscountPercentage > 100) {
                DiscountPercentage = 100;
            }
            foreach (var saleItem in App.SaleOrder.SaleOrderItems)
            {
                // Items with no price, before or after a discount, are skipped, so their
                // discount fields stay unchanged; a 100% discount can still be lowered.
                if (saleItem.UnitPrice>0 || saleItem.UnitPriceBeforeDiscount>0) {

                    // The first discount records the current price as the base price, and every
                    // later discount starts from that base.
                    if (saleItem.UnitPriceBeforeDiscount == 0) {
                        saleItem.UnitPriceBeforeDiscount = saleItem.UnitPrice;
                    }

                    // Example: base 9.99 at 15% gives 8.4915, which rounds to 8.49. A midpoint
                    // such as 2.345 rounds up to 2.35.
                    var price = Math.Round(saleItem.UnitPriceBeforeDiscount * (100 - DiscountPercentage) / 100, 2, MidpointRounding.AwayFromZero);
                    if (saleItem.UnitPrice!=price) {
                        // A log line is posted only when the price actually changes, so calling
                        // again with the same percentage logs nothing.
                        LogHelpers.PostLogAsync($"** #{App.SaleOrder.OrderNumber}: {saleItem.Name} change price from {saleItem.UnitPrice:c} to {price:c}");
                        saleItem.UnitPrice = price;
                    }
                    // The stored discount covers the whole line. Example: base 9.99, new price
                    // 8.49 and quantity 2 give 3.00.
                    saleItem.Discount = (saleItem.UnitPriceBeforeDiscount - saleItem.UnitPrice) * saleItem.Quantity;
                    saleItem.ComputeValues();
                }               
            }
            UpdateCart();
        }

        internal async Task<List<ModifierDto>> GetModifiersByCategoryById(long firstCategoryId)
        {
            return await SqliteHelpers.sqliteDatabase.GetModifiersByCategoryId(firstCategoryId);
        }

        /// <summary>
        /// Ignores its argument. Submit is enabled only when the order has items, its grand total
        /// is above zero, and a table name is present whenever App.TableRequired is set. Example:
        /// one item totaling 0.00 keeps the button disabled.
        /// </summary>
        private bool CanSubmitOrder(object arg)
        {
            var canSubmit = true;
            if (App.TableRequired &&  string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                canSubmit = false;
            }
            return App.SaleOrder.ItemCount > 0 && App.SaleOrder.GrandTotal>0 && canSubmit;
        }

        /// <summary>
        /// Normalizes the lines first so the terminal and the verification step see the fixed
        /// quantities and prices. It then passes the command to VerifyCheckout without submitting
        /// anything itself.
        /// </summary>
        async void OnContinueCheckout(string command)

        {
            UpdateSaleOrderItems();
            IsBusy = true;
            // Only a Pax AR terminal reached at an address other than the loopback address gets
            // the line display. The display is cleared, then each item is shown in turn alongside
            // the order-wide tax and total.
            if (App.TerminalType == PaymentTerminalType.Pax_AR_Series && App.TerminalIpAddress != "127.0.0.1" && paymentService != null) {
                await paymentService.ClearMessage();
                foreach (var item in SaleOrderItems) {
                    await paymentService.ShowMessage(
                        "ORDER DETAILS",
                        $"{item.Quantity} x {item.Name}",
                        $"{string.Format("{0:c}", item.SubtotalBeforeTax)}",
                        $"{string.Format("{0:c}", App.SaleOrder.SaleTax)}",
                        $"{string.Format("{0:c}", App.SaleOrder.GrandTotal)}"
                    );
                }
            }
            IsBusy = false;
            VerifyCheckout.Invoke(command);
        }

        /// <summary>
        /// Warns through a toast, without stopping, when the balance is above the pre-auth. It
        /// prepares the order the same way as OnSubmitOrderAndCheckout. Kitchen printing here
        /// depends only on the printToKitchen argument.
        /// </summary>
        public async Task OnSubmitOrderOnly(bool printToKitchen)
        {
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue) {
                deviceInfo.LongToast($"Balance due is over Pre-Auth amount ({string.Format("{0:c}", App.SaleOrder.PreAuthAmount)})");
            }
            foreach (var si in App.SaleOrder.SaleOrderItems) {
                si.TerminalId = App.TerminalName;
            }
            App.SaleOrder.IsMobile = false;
            App.SaleOrder.Notes = OrderNotes;
            // The check ignores case, so any function name containing KIOSK marks the order as
            // mobile. Example: notes "no onions" become "no onions (KIOSK)".
            if (App.AppFunction.ToUpper().Contains("KIOSK")) {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += " (KIOSK)";
            }

            // A chosen table overrides the table already on the order. The phone, creator and
            // terminal are filled only when empty, so a reloaded order keeps its original values.
            if (SelectedTable != null) {
                App.SaleOrder.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = SelectedTable.Name;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.CustomerPhone) && !string.IsNullOrEmpty(CustomerPhone)) {
                App.SaleOrder.CustomerPhone = CustomerPhone;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy)) {
                App.SaleOrder.CreatedBy = App.TerminalUser.UserName;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.TerminalId)) {
                App.SaleOrder.TerminalId = App.TerminalName;
            }
            //save even before submit order to Cloud (Established 1:1 Ref. Local Database)
            try {
                // Writes locally only for an order with no local id yet, or one stamped with this
                // terminal's name. A failed local write does not stop the cloud submit.
                if (App.SaleOrder.LocalId == 0 || App.SaleOrder.TerminalId == App.TerminalName) {
                    SqliteHelpers.sqliteDatabase.UpdateSaleOrder(App.SaleOrder, false);
                }
            } catch {
                //do nothing
            }            
            try {
                IsBusy = true;
                // The order returned by the cloud replaces App.SaleOrder. When printing, the order
                // returned by the print service is submitted again so the cloud gets any changes
                // made while printing.
                App.SaleOrder = await App.prinozoCloudService.SubmitOrderAsync(App.SaleOrder);
                IsBusy = false;
                if (printToKitchen) {
                    IsBusy = true;
                    App.SaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, App.SaleOrder, App.KitchenPrinterSmallFont);
                    App.SaleOrder = await App.prinozoCloudService.SubmitOrderAsync(App.SaleOrder);
                    IsBusy = false;
                }
            } catch (Exception ex) {
                IsBusy = false;
                deviceInfo.PushErrorNotification($"{App.BusinessName}\nSubmit Cloud Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Prepares the order in the same steps as OnSubmitOrderOnly, then always continues to
        /// checkout, even after a cloud error. In that case App.SaleOrder is still the locally
        /// prepared order, because the assignment happens only after the await succeeds.
        /// </summary>
        public async Task OnSubmitOrderAndCheckout(string command)
        {
            IsBusy = true;

            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue) {
                deviceInfo.LongToast($"Balance due is over Pre-Auth amount ({string.Format("{0:c}", App.SaleOrder.PreAuthAmount)})");
            }
            foreach (var si in App.SaleOrder.SaleOrderItems) {
                si.TerminalId = App.TerminalName;
            }
            App.SaleOrder.IsMobile = false;
            App.SaleOrder.Notes = OrderNotes;
            if (App.AppFunction.ToUpper().Contains("KIOSK")) {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += " (KIOSK)";
            }
            
            if (SelectedTable != null) {
                App.SaleOrder.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = SelectedTable.Name;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.CustomerPhone) && !string.IsNullOrEmpty(CustomerPhone)) {
                App.SaleOrder.CustomerPhone = CustomerPhone;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy)) {
                App.SaleOrder.CreatedBy = App.TerminalUser.UserName;
            }
            if (string.IsNullOrEmpty(App.SaleOrder.TerminalId)) {
                App.SaleOrder.TerminalId = App.TerminalName;
            }

            IsBusy = false;
            //save even before submit order to Cloud (Established 1:1 Ref. Local Database)
            try {
                if (App.SaleOrder.LocalId == 0 || App.SaleOrder.TerminalId == App.TerminalName) {
                    SqliteHelpers.sqliteDatabase.UpdateSaleOrder(App.SaleOrder, false);
                }
            } catch {
                //do nothing
            }
            
            try
            {
                IsBusy = true;
                App.SaleOrder = await App.prinozoCloudService.SubmitOrderAsync(App.SaleOrder);
                IsBusy = false;
                // The kitchen ticket prints only when the business type contains "DineIn" and a
                // kitchen printer address is set.
                if (App.BusinessType.Contains("DineIn") && !string.IsNullOrEmpty(App.KitchenPrinterIpAddress)) {
                    IsBusy = true;
                    App.SaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress,App.SaleOrder,App.KitchenPrinterSmallFont);
                    App.SaleOrder = await App.prinozoCloudService.SubmitOrderAsync(App.SaleOrder);
                    IsBusy = false;
                }
            } catch (Exception ex) {
                IsBusy = false;
                deviceInfo.PushErrorNotification($"{App.BusinessName}\nSubmit Cloud Error: {ex.Message}");
            }

            // Every branch prepares checkout. The order-only kiosk also shows the table
            // afterwards, from the order handed to checkout, as App.SaleOrder is reset by then.
            switch (App.AppFunction) {
                case "POS":
                    await PrepareToCheckout(App.SaleOrder, command);
                    break;
                case "KIOSK":
                    await PrepareToCheckout(App.SaleOrder, command);
                    break;
                case "KIOSK_OrderOnly":
                    await PrepareToCheckout(App.SaleOrder, command);
                    DisplayTicketMessage.Invoke("Table: " + _myOrderToCheckout.TableName);
                    break;
                default:
                    await PrepareToCheckout(App.SaleOrder, command);
                    break;
            }
        }

        /// <summary>
        /// When a phone number was entered, the customer's reward points, email and names are
        /// copied from the customer lookup onto the order. The payment page is pushed and then
        /// ResetOrder runs, so this method leaves App.SaleOrder as a new empty order. A null order
        /// shows an error and nothing is pushed or reset.
        /// </summary>
        async Task PrepareToCheckout(SaleOrderDto saleOrderDto,string command)
        {
            var prinozo = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            _myOrderToCheckout = saleOrderDto;
            if (_myOrderToCheckout != null)
            {
                if (!string.IsNullOrEmpty(CustomerPhone)) {
                    var customer = await GetCustomerAsync(CustomerPhone);
                    if (customer != null) {
                        _myOrderToCheckout.CustomerRewardPoints = customer.RewardPoints;
                        _myOrderToCheckout.CustomerEmailAddress = customer.EmailAddress;
                        _myOrderToCheckout.CustomerFirstName = customer.FirstName;
                        _myOrderToCheckout.CustomerLastName = customer.LastName;
                    }
                }
                IsBusy = false;
                //push to select payment method
                PushToSelectPayment.Invoke(command);
                await ResetOrder();
            } else {
                IsBusy = false;
                DisplayNotification.Invoke("Something wrong. Ticket not submitted");
            }
        }

        /// <summary>
        /// Looks the customer up by phone through the customers endpoint. A null result leaves the
        /// order's customer fields unchanged in PrepareToCheckout.
        /// </summary>
        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            var prinozo = new PrinozoApi<CustomerDto>();
            var customer = await prinozo.GetAsync($"customers/{phone}");
            return customer;
        }

        /// <summary>
        /// Replaces App.SaleOrder with a new object and zeroes the base cart totals and this
        /// class's totals. Objects that still point to the old order keep its data.
        /// </summary>
        public async Task ResetOrder()
        {
            App.SaleOrder = new SaleOrderDto();
            App.SaleItemQuantity = 0;

            //Reset order totals
            CartQuantity = 0;
            CartSubTotal = 0;
            CartSaleTax = 0;
            CartGrandTotal = 0;
            //Reset sale order totals
            SaleOrderQuantity = 0;
            SaleOrderSubTotal = 0;
            SaleOrderSaleTax = 0;
            SaleOrderServiceCharge = 0;
            SaleOrderGrandTotal = 0;
            SaleOrderBalanceDue = 0;
            DiscountPercentage = 0;
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
            CustomerPhone = string.Empty;
            CustomerName = string.Empty;
            OrderNotes = string.Empty;
            // Setting null skips the guest-count write in the setter, so the new order keeps its
            // default guest count.
            SelectedGroupPeopleList = null;
            DiscountPercentage = 0;
            // The table list is reloaded before the submit button is re-checked, and this also
            // clears App.TableId and App.TableName.
            await LoadTablesAsync();
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            ClearCustomerPhoneBox.Invoke();
            ScrollUpTicket.Invoke();
            // Forces a generation-0 collection after the old order's objects are dropped.
            GC.Collect(0, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Returns the stored guest count when it is positive. Otherwise it counts distinct
        /// non-empty item locations, sorting first so equal locations sit next to each other.
        /// Example: locations A, B, A and empty sort to empty, A, A, B, giving 2. With no locations
        /// the result is 0.
        /// </summary>
        internal int GetNumberOfGuest(SaleOrderDto so)
        {
            if (so.GuestCount > 0) {
                return so.GuestCount;
            }

            var orderGroupByLocation = so.SaleOrderItems.OrderBy(x => x.Location);
            var guestNumber = 0;
            var lastLocation = string.Empty;
            foreach (var item in orderGroupByLocation) {
                if (lastLocation != item.Location && !string.IsNullOrEmpty(item.Location)) {
                    lastLocation = item.Location;
                    guestNumber++;
                }
            }
            return guestNumber;
        }

        internal void ProcessAutoGratuity(decimal autoGratuityAmount)
        {
            if (App.SaleOrder.SaleOrderItems.Any()) {
                //seperate tip for each item
                var tip = 0.00M;
                foreach (var item in App.SaleOrder.SaleOrderItems) {
                    // Splits the gratuity by each item's share of the order subtotal, rounded to
                    // cents. Example: items 30.00 and 70.00 with 10.00 gratuity give 3.00 and
                    // 7.00. An order subtotal of zero with items present gives each item no tip.
                    item.Tip = App.SaleOrder.SubtotalBeforeTax == 0 ? 0 : Math.Round((item.SubtotalBeforeTax / App.SaleOrder.SubtotalBeforeTax) * autoGratuityAmount, 2);
                    tip += item.Tip;
                }
                //to ensure tip amount is exact to the value in setting
                var balance = autoGratuityAmount - tip;
                // The rounding remainder goes to the first item. Example: three equal items with
                // 10.00 get 3.33 each, totaling 9.99, and the first item becomes 3.34. With a zero
                // order subtotal the first item takes the whole gratuity.
                if (balance != 0) {
                    App.SaleOrder.SaleOrderItems.First().Tip += balance;
                }
            }
        }

        /// <summary>
        /// Zeroes every item's tip without recomputing any totals; UpdateCart or
        /// UpdateSaleOrderItems must run afterwards to show the change.
        /// </summary>
        internal void ClearAutoGratuity()
        {
            if (App.SaleOrder.SaleOrderItems.Any()) {
                foreach (var item in App.SaleOrder.SaleOrderItems) {
                    item.Tip = 0M;
                }
            }
        }

        /// <summary>
        /// Both requests carry the same fixed codes. A non-empty transaction number adds RefNum; a
        /// null or empty one sends the request without it. The terminal's response goes straight to
        /// DisplayTrans.
        /// </summary>
        public async Task ViewTransactions(string transno="")
        {
            DisplayTransRequest request;
            if (string.IsNullOrEmpty(transno)) {
                request = new DisplayTransRequest {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2
                };
            } else {
                request = new DisplayTransRequest {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2,
                    RefNum = transno
                };
            }
            var response = await paymentService.DisplayTransaction(request);
            DisplayTrans.Invoke(response);
        }

        /// <summary>
        /// Always shows the welcome text on the Elo customer display. With POSX it also sends text
        /// to the VFD and a QR card with today's date to the secondary LCD; otherwise it sends a
        /// welcome screen to the HP customer display. A null business name becomes empty text for
        /// the Elo and VFD calls.
        /// </summary>
        public void CFDShow()
        {
            eloPaypoint.ShowCustomerDisplay("PRINOZO® System", App.BusinessName ?? "");
            if (App.UsePOSX) {
                VFDService.Print("* PRINOZO® System *", App.BusinessName ?? "");
                VFDService.PrintViceLCD(new VFDdata {
                    type = "qr",
                    title = "** PRINOZO® System **",
                    content = $"{App.BusinessName}\n{DateTime.Today:MM/dd/yyyy}"
                });
            } else {
                HPCFDService.PrintHPCDF(new HPCFDdata {
                    ScreenName = "Welcome",
                    CompanyName = App.BusinessName,
                    ImageUrl = CFDEnum.PrinozoQR.ToString(),
                    Name = "Welcome to " + App.BusinessName + "\n\nHow can I help you?",
                    QRCodeData = $"{App.StoreKey}{DateTime.Today}"
                });
            }
        }
    }
}
