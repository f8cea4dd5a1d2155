/*
 * Backs a ticket screen that mirrors the app-wide sale order held in App.SaleOrder into bindable
 * totals, item lists and table and guest pickers. It also edits that order in place: deleting
 * lines, applying a percentage discount, fixing bad quantities and prices, and spreading an
 * auto-gratuity. Submitting stamps terminal, table, phone and creator details on the order and
 * saves it to local SQLite as pending. It then passes through CheckoutOrder, which may print a
 * kitchen ticket and add customer details before resetting the app-wide order. The page is reached
 * only through the public Action callbacks, so the page must assign them. After any order change,
 * call UpdateSaleOrderItems or UpdateCart, and ChangeCanExecute, so the screen and submit button
 * stay current.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class Ticket2ViewModel : CartBaseViewModel
    {
        /// <summary>
        /// These callbacks are invoked without a null check, so the page must assign every one it
        /// can trigger before the matching method runs.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action<string> VerifyCheckout;
        public Action<string> DisplayTicketMessage;
        public Action<CategoryDto> GoToListProductPage;
        public Action PushToSelectPayment;
        public Action DiplayScanCodePage;
        public Action ClearCustomerPhoneBox;
        public Action ReturnToCategories;

        PrinozoDatabase sqliteDatabase;
        /// <summary>
        /// Holds the order most recently passed to CheckoutOrder, and it outlives ResetOrder. The
        /// KIOSK_OrderOnly message and anything shown after payment navigation read the checked-out
        /// order from here.
        /// </summary>
        public SaleOrderDto _myOrderToCheckout = null;
        public string _orderNumber;

        /// <summary>
        /// Resolved once in the constructor through the Xamarin.Forms DependencyService, as is
        /// deviceInfo.
        /// </summary>
        public IEloPaypointService eloPaypoint;
        readonly IDeviceInfo deviceInfo;

        private ObservableCollection<SaleOrderItemDto> saleOrdereItems;
        private SaleOrderItemDto selectedSaleOrderItem;
        private decimal saleOrderQuantity;
        private decimal saleOrderSubTotal;
        private decimal saleOrderSaleTax;
        private decimal saleOrderServiceCharge;
        private decimal saleOrderGrandTotal;
        private decimal discountPercentage;
        private string customerPhone;
        private string customerName;
        private string tableName;
        private ObservableCollection<GroupPeople> groupPeopleList;
        private GroupPeople selectedGroupPeopleList;
        private string orderNotes;
        private bool displaySubmitButton;
        private List<ProviderDto> providerList;
        private ProviderDto selectedProvider;
        private ObservableCollection<TableDto> tableList;
        private TableDto selectedTable;
        private ObservableCollection<SaleOrderDto> saleOrderList;
        public ProductDto _productDto { set; get; }

        /// <summary>
        /// The totals and the item list are copied from App.SaleOrder once at construction. They
        /// only follow later order changes when UpdateCart, UpdateSaleOrderItems or OnRefreshTicket
        /// runs.
        /// </summary>
        public Ticket2ViewModel()
        {
            Title = "TICKET";
            CustomerName = "TICKET";
            // The submit button is hidden when the business type contains QuickService or the app
            // function contains KIOSK, and shown otherwise.
            if (App.BusinessType.Contains("QuickService") || App.AppFunction.Contains("KIOSK"))
                DisplaySubmitButton = false;
            else
                DisplaySubmitButton = true;

            sqliteDatabase = new PrinozoDatabase();
            SubmitOrderAndCheckoutCommand = new Command<string>(OnContinueCheckout, CanSubmitOrder);
            ScanCodeCommand = new Command(OnScanCode);
            RefreshTicketCommand = new Command(OnRefreshTicket);
            
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            SaleOrderQuantity = App.SaleOrder.ItemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            CustomerPhone = App.SaleOrder.CustomerPhone;
            OrderNotes = App.SaleOrder.Notes;
            Title = "TICKET";
            if (!string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                TableName = App.SaleOrder.TableName;
                // A table already on the order can make CanSubmitOrder true, so the command is
                // told to re-check.
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            }
            else
                TableName = "Select Table";
            CFDShow();
            LoadTables();

            GroupPeopleList = new ObservableCollection<GroupPeople>
            {
                new GroupPeople{Name = " 1 person", Number = 1},
                new GroupPeople{Name = " group of 2", Number = 2},
                new GroupPeople{Name = " group of 3", Number = 3},
                new GroupPeople{Name = " group of 4", Number = 4},
                new GroupPeople{Name = " group of 5", Number = 5},
                new GroupPeople{Name = " group of 6", Number = 6},
                new GroupPeople{Name = " group of 7", Number = 7},
                new GroupPeople{Name = " group of 8", Number = 8},
                new GroupPeople{Name = " group of 9", Number = 9},
                new GroupPeople{Name = " group of 10", Number = 10},
                new GroupPeople{Name = " group of 12", Number = 12},
                new GroupPeople{Name = " group of 15", Number = 15},
                new GroupPeople{Name = " group of 18", Number = 18},
                new GroupPeople{Name = " group of 20", Number = 20},
                new GroupPeople{Name = " group of 25", Number = 25},
                new GroupPeople{Name = " group of 30", Number = 30},
                new GroupPeople{Name = " group of 40", Number = 40},
                new GroupPeople{Name = " group of 50", Number = 50}
            };
            // Gives the scroll view 100 units per item plus 300 units of room. For example, 3
            // items give 600, and a fractional ItemCount is truncated by the int cast.
            ScrollViewHeight = ((int)App.SaleOrder.ItemCount * 100) + 300;
        }
        /// <summary>
        /// The bound submit command does not submit anything here. It passes its parameter to
        /// VerifyCheckout, and the actual submission runs through OnSubmitOrderAndCheckout.
        /// </summary>
        private void OnContinueCheckout(string command)
        {
            VerifyCheckout(command);
        }
        
        /// <summary>
        /// Shows the business name, or an empty string when none is set, on three devices: the
        /// paypoint customer display, the VFD and its secondary LCD.
        /// </summary>
        public void CFDShow()
        {
            eloPaypoint.ShowCustomerDisplay("PRINOZO System", App.BusinessName ?? "");
            VFDService.Print("* PRINOZO System *", App.BusinessName ?? "");
            VFDService.PrintViceLCD(new VFDdata
            {
                type = "text",
                title = "** PRINOZO System **",
                content = App.BusinessName ?? ""
            });
        }
        /// <summary>
        /// Rebuilds only the item list from App.SaleOrder. The totals are left as they were, so use
        /// UpdateCart when those must refresh too.
        /// </summary>
        internal void OnRefreshTicket(object obj)
        {
            SaleOrderItems.Clear();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
        }
        private void OnScanCode(object obj)
        {
            DiplayScanCodePage();
        }
        public int ScrollViewHeight { get; set; }
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrdereItems; }
            set { SetProperty(ref saleOrdereItems, value); }
        }
        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get { return selectedSaleOrderItem; }
            set { SetProperty(ref selectedSaleOrderItem, value); }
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

        /// <summary>
        /// A null or empty table name is replaced by a placeholder, so the bound label never shows
        /// blank.
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = "SELECT TABLE";
                SetProperty(ref tableName, value);
            }
        }
        internal void DeleteSaleOrderItem(SaleOrderItemDto item)
        {
            // The selected line itself is removed; matching by product id is used only when that
            // exact line is not found on the order.
            var delitem = App.SaleOrder.SaleOrderItems.FirstOrDefault(x => ReferenceEquals(x, item))
                ?? App.SaleOrder.SaleOrderItems.Where(x => x.ProductId == item.ProductId).FirstOrDefault();
            if (delitem != null)
            {
                App.SaleOrder.SaleOrderItems.Remove(delitem);
                // UpdateSaleOrderItems corrects quantities and prices and refreshes the totals
                // first, then UpdateCart rebuilds the customer line and the base cart totals.
                UpdateSaleOrderItems();
                UpdateCart();
            }
        }
        public Command<string> SubmitOrderAndCheckoutCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }
        public Command RefreshTicketCommand { get; private set; }

        /// <summary>
        /// Builds the header line from the order. The short order number is included only once the
        /// order has an order number. For example, short number 12 at table T4 with no customer
        /// name and 3 guests gives "#12 T4  x3".
        /// </summary>
        public override void UpdateCart()
        {
            if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber))
            {
                CustomerName = string.Format("#{0} {1} {2} x{3}", App.SaleOrder.ShortOrderNumber, App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
            }
            else
            {
                CustomerName = string.Format("{0} {1} x{2}", App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
            }


            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            SaleOrderQuantity = App.SaleOrder.ItemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            base.UpdateCart();
        }

        /// <summary>
        /// Clamps the discount to the range 0–100 and reprices every item from its pre-discount
        /// price. Repeated calls therefore never compound, and a 0% discount restores the original
        /// prices.
        /// </summary>
        public void ApplyDiscount()
        {
            if (DiscountPercentage > 100)
            {
                DiscountPercentage = 100;
            }
            if (DiscountPercentage < 0)
                DiscountPercentage = 0;

            foreach (var item in App.SaleOrder.SaleOrderItems)
            {
                // The first time an item is discounted, its current price is captured as the base.
                // An item whose price is also 0 stays at 0.
                if (item.UnitPriceBeforeDiscount == 0)
                    item.UnitPriceBeforeDiscount = item.UnitPrice;

                // Example: a base of 9.99 at 15% gives 9.99 × 85 / 100 = 8.4915, which rounds to
                // 8.49, with midpoints rounding away from zero.
                var newprice = Math.Round(item.UnitPriceBeforeDiscount * (100 - DiscountPercentage) / 100, 2, MidpointRounding.AwayFromZero);
                if (item.UnitPrice != newprice)
                {
                    // Only actual price changes are logged, so reapplying the same discount writes
                    // no log lines.
                    LogHelpers.PostLogAsync(string.Format("** #{0}: {1} change price from {2:c} to {3:c}", App.SaleOrder.OrderNumber, item.Name, item.UnitPrice, newprice));
                    item.UnitPrice = newprice;
                }

                // The discount is stored per line, not per unit. Using the numbers above with a
                // quantity of 2, it is (9.99 − 8.49) × 2 = 3.00.
                item.Discount = (item.UnitPriceBeforeDiscount - item.UnitPrice) * item.Quantity;
                item.ComputeValues();
            }
            UpdateCart();
        }
        /// <summary>
        /// Normalises the displayed items, rebuilds the list from App.SaleOrder, and copies the
        /// order totals back into the bound properties.
        /// </summary>
        internal void UpdateSaleOrderItems()
        {
            var zeroQuantity = false;
            foreach (var item in SaleOrderItems)
            {
                // A zero or negative quantity is forced to 1. The user is told only after the
                // totals and any pre-auth warning have been handled.
                if (item.Quantity <= 0)
                {
                    item.Quantity = 1;
                    zeroQuantity = true;
                }
                item.ComputeValues();
                // A negative unit price is clamped to 0, and values are recomputed again so the
                // line totals reflect the clamped price.
                if (item.UnitPrice < 0)
                    item.UnitPrice = 0;
                item.ComputeValues();
            }
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            //need to update quantity, sample ordered 2 then going to cart 1 quantity left
            var currentQuantity = SaleOrderItems.Sum(x => x.Quantity);
            // The summed quantity is also written to App.SaleItemQuantity so other screens see the
            // count after edits.
            App.SaleItemQuantity = currentQuantity;
            SaleOrderQuantity = currentQuantity;

            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            // The item count may have dropped to zero, so the submit command re-evaluates
            // CanSubmitOrder.
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            // A PreAuthAmount of 0 skips this check. For example, a pre-auth of 50.00 against a
            // balance due of 62.00 shows the warning.
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
                DisplayTicketMessage(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));

            if (zeroQuantity)
            {
                DisplayNotification("Zero quantity is not allowed. Quantity 0 will be saved as 1");
            }
        }

        /// <summary>
        /// The phone is appended directly to the "customers/" path, and whatever the API call
        /// yields is returned unchanged.
        /// </summary>
        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            var api = new PrinozoApi<CustomerDto>();
            var responseOutput = await api.GetAsync("customers/" + phone);
            return responseOutput;
        }
        public ObservableCollection<GroupPeople> GroupPeopleList
        {
            get { return groupPeopleList; }
            set { SetProperty(ref groupPeopleList, value); }
        }

        /// <summary>
        /// A non-null choice writes its Number to the order's GuestCount and reruns UpdateCart so
        /// the "x" count in the header updates. Setting null, as ResetOrder does, touches neither.
        /// </summary>
        public GroupPeople SelectedGroupPeopleList
        {
            get { return selectedGroupPeopleList; }
            set
            {
                SetProperty(ref selectedGroupPeopleList, value);
                if (selectedGroupPeopleList != null)
                {
                    App.SaleOrder.GuestCount = value.Number;
                    UpdateCart();
                }
            }
        }
        public string OrderNotes
        {
            get { return orderNotes; }
            set { SetProperty(ref orderNotes, value); }
        }
        public bool DisplaySubmitButton
        {
            get { return displaySubmitButton; }
            set { SetProperty(ref displaySubmitButton, value); }
        }
        public List<ProviderDto> ProviderList
        {
            get { return providerList; }
            set { SetProperty(ref providerList, value); }
        }
        public ProviderDto SelectedProvider
        {
            get { return selectedProvider; }
            set { SetProperty(ref selectedProvider, value); }
        }
        /// <summary>
        /// Asks for servers signed in today, using an invariant yyyy-MM-dd date, and sorts them by
        /// LastSignedInTime ascending. If the call fails for any reason, the list becomes one
        /// placeholder entry.
        /// </summary>
        public async Task ExecuteLoadProviders()
        {
            try
            {
                IsBusy = true;
                var api = new PrinozoApi<List<ProviderDto>>();
                var providerListDto = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}");
                ProviderList = providerListDto.OrderBy(x => x.LastSignedInTime).ToList();
            }
            catch
            {
                ProviderList = new List<ProviderDto>
                {
                    new ProviderDto { Name = "No Server Found", Phone = "" }
                };
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// The loaded product is stored in _productDto rather than returned, so callers read it
        /// after awaiting. On a null result or an error, the user is notified and _productDto keeps
        /// its previous value.
        /// </summary>
        internal async Task ExecuteLoadProductById(long productId)
        {
            try
            {
                IsBusy = true;
                var api = new PrinozoApi<ProductDto>();
                var productdto = await api.GetAsync($"products/{productId}");
                if (productdto != null)
                {
                    _productDto = productdto;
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
        /// <summary>
        /// Unlike the other loaders, this one has no try/catch, so API errors propagate to the
        /// caller.
        /// </summary>
        internal async Task<List<ModifierDto>> GetModifiersByCategoryById(long firstCategoryId)
        {
            var apiCategory = new PrinozoApi<CategoryDto>();
            var categoryDto = await apiCategory.GetAsync($"categories/{firstCategoryId}?showAll=false");
            return categoryDto.Modifiers.ToList();
        }
        /// <summary>
        /// Produces one picker label per provider in ProviderList order, formatted as "Id. Name
        /// JobCountT". For example, Id 7 named Bar with 3 jobs gives "7. Bar 3T".
        /// </summary>
        public string[] GetProviderArray()
        {
            string[] providerArray = new string[ProviderList.Count];
            var count = 0;
            foreach (var item in ProviderList)
            {
                providerArray[count] = $"{item.Id}. {item.Name} {item.JobCount}T";
                count += 1;
            }
            return providerArray;
        }
        /// <summary>
        /// The check is case-insensitive and uses StartsWith, so both KIOSK and KIOSK_OrderOnly
        /// take the fixed-table branch.
        /// </summary>
        private async void LoadTables()
        {
            if (App.AppFunction.StartsWith("KIOSK", StringComparison.OrdinalIgnoreCase) || App.PresetTable)
            {
                // A kiosk or preset-table terminal gets a one-entry list built from App.TableId
                // and App.TableName. Selecting that entry runs the SelectedTable setter, which
                // writes the table back onto the current order.
                TableList = new ObservableCollection<TableDto>(new List<TableDto> { new TableDto { Id = App.TableId, Name = App.TableName } });
                SelectedTable = TableList.Where(x => x.Id == App.TableId).FirstOrDefault();
            }
            else
            {
                // Other terminals drop any app-wide table first, so a fresh order starts with no
                // table until the user picks one.
                App.TableId = 0;
                App.TableName = string.Empty;
                await ExecuteLoadTables();
            }
        }
        public ObservableCollection<TableDto> TableList
        {
            get { return tableList; }
            set { SetProperty(ref tableList, value); }
        }
        /// <summary>
        /// A non-null table is written to both the order and the App-wide table fields, and the
        /// submit command re-checks. Setting null leaves the order's table unchanged.
        /// </summary>
        public TableDto SelectedTable
        {
            get { return selectedTable; }
            set
            {
                SetProperty(ref selectedTable, value);
                if (value != null)
                {
                    App.SaleOrder.TableId = App.TableId = value.Id;
                    App.SaleOrder.TableName = App.TableName = value.Name;
                    SubmitOrderAndCheckoutCommand.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// The table list is taken from the first cached row in local SQLite. Only when no row
        /// exists is it fetched from the cloud service and saved, so later loads reuse the cache.
        /// </summary>
        private async Task ExecuteLoadTables()
        {
            try
            {
                var sqlliteTable = sqliteDatabase.GetAllTables().FirstOrDefault();
                if (sqlliteTable == null)
                {
                    sqlliteTable = await new PrinozoCloudService().GetTables();
                    sqliteDatabase.SaveTable(sqlliteTable);
                }
                var tableList = new JsonHelpers<List<TableDto>>().JsonDeserializer(sqlliteTable.JsonStringProperty);
                TableList = new ObservableCollection<TableDto>(tableList);
            }
            catch
            {
                // On any failure, the list becomes one inactive, occupied placeholder with Id 0.
                TableList = new ObservableCollection<TableDto>(new List<TableDto>
                {
                    new TableDto { Name = "No Table Found", Active = false, Id = 0, IsOccupied = true }
                });
            }
        }
        public ObservableCollection<SaleOrderDto> SaleOrderList
        {
            get { return saleOrderList; }
            set { SetProperty(ref saleOrderList, value); }
        }
        /// <summary>
        /// Submission is allowed only when the order has items and, where App.TableRequired is set,
        /// the order also has a table name.
        /// </summary>
        private bool CanSubmitOrder(object arg)
        {
            var tableinfo = true;
            if (App.TableRequired && string.IsNullOrEmpty(App.SaleOrder.TableName))
                tableinfo = false;
            return App.SaleOrder.ItemCount > 0 && tableinfo;
        }
        /// <summary>
        /// The pre-auth warning here is a toast and does not stop the submission.
        /// </summary>
        internal async Task OnSubmitOrderAndCheckout(string command)
        {
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
                deviceInfo.LongToast(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));

            App.SaleOrder.TerminalId = deviceInfo.GetUniqueIdentifier();
            App.SaleOrder.IsMobile = false;
            // Notes are reset from OrderNotes before the kiosk suffix is added, so repeated
            // submits append " (KIOSK)" only once.
            App.SaleOrder.Notes = OrderNotes;
            // This is an upper-cased Contains test, so any app function containing KIOSK marks the
            // order as mobile.
            if (App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += " (KIOSK)";
            }
            if (SelectedTable != null)
            {
                App.SaleOrder.TableId = App.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = App.TableName = SelectedTable.Name;
            }

            // A phone already on the order takes precedence over the phone box.
            if (string.IsNullOrEmpty(App.SaleOrder.CustomerPhone) && !string.IsNullOrEmpty(CustomerPhone))
                App.SaleOrder.CustomerPhone = CustomerPhone;

            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy))
                App.SaleOrder.CreatedBy = App.TerminalUser.UserName;

            IsBusy = true;
            // The whole order is serialised into a pending, unposted row keyed by the order's
            // LocalId. LocalId is then read back from the saved record.
            var sqlLite = new SqliteSaleOrder();
            sqlLite.ID = App.SaleOrder.LocalId;
            sqlLite.JsonStringProperty = new JsonHelpers<SaleOrderDto>().JsonSerializer(App.SaleOrder);
            sqlLite.DeviceId = deviceInfo.GetUniqueIdentifier();
            sqlLite.OrderStatus = SqliteOrderStatus.Pending;
            sqlLite.OrderDate = DateTime.Now;
            sqlLite.IsPosted = false;
            sqliteDatabase.SaveSaleOrder(sqlLite);
            App.SaleOrder.LocalId = sqlLite.ID;
            IsBusy = false;
            // Every branch checks out the order. Only KIOSK_OrderOnly also shows the order number
            // and table afterwards.
            switch (App.AppFunction)
            {
                case "POS":
                    await CheckoutOrder(App.SaleOrder, command);
                    break;
                case "KIOSK":
                    await CheckoutOrder(App.SaleOrder, command);
                    break;
                case "KIOSK_OrderOnly":
                    await CheckoutOrder(App.SaleOrder, command);
                    // This message reads the order number from the order that was checked out,
                    // since the checkout has already reset the app-wide order.
                    DisplayTicketMessage("Order #: " + _myOrderToCheckout?.OrderNumber + Environment.NewLine + "Table: " + _myOrderToCheckout?.TableName);
                    break;
                default:
                    await CheckoutOrder(App.SaleOrder, command);
                    break;
            }
        }
        /// <summary>
        /// The order kept in _myOrderToCheckout is the one that is printed and enriched. ResetOrder
        /// then replaces App.SaleOrder, so the checked-out order survives only in this field.
        /// </summary>
        private async Task CheckoutOrder(SaleOrderDto saleOrderDto, string command)
        {
            var api = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            _myOrderToCheckout = saleOrderDto;

            if (_myOrderToCheckout != null)
            {
                // An exact comparison is used here, so KIOSK_OrderOnly terminals still print to
                // the kitchen. The print result replaces the held order.
                if (!App.AppFunction.Equals("KIOSK") && !App.BusinessType.Contains("QuickService") && !string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    _myOrderToCheckout = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, _myOrderToCheckout, App.KitchenPrinterSmallFont);
                }
                // Customer details are looked up by the phone box value, not by the order's stored
                // phone. A null result leaves the order's customer fields untouched.
                if (!string.IsNullOrEmpty(CustomerPhone))
                {
                    var customer = await GetCustomerAsync(CustomerPhone);
                    if (customer != null)
                    {
                        _myOrderToCheckout.CustomerRewardPoints = customer.RewardPoints;
                        _myOrderToCheckout.CustomerEmailAddress = customer.EmailAddress;
                        _myOrderToCheckout.CustomerFirstName = customer.FirstName;
                        _myOrderToCheckout.CustomerLastName = customer.LastName;
                    }
                }

                ResetOrder();
                IsBusy = false;

                // The payment page opens only for the CHECKOUT command, and never on an order-only
                // kiosk.
                if (!App.AppFunction.Equals("KIOSK_OrderOnly"))
                {
                    if (command.Equals("CHECKOUT"))
                        PushToSelectPayment();
                }
            }
            else
            {
                IsBusy = false;
                DisplayNotification("Something wrong. Ticket not submitted");
            }
        }
        /// <summary>
        /// Starts a new empty App.SaleOrder and zeroes every bound total. It then reloads tables,
        /// so a preset table is reselected or the App-wide table is cleared. The page's phone box
        /// is emptied last.
        /// </summary>
        public void ResetOrder()
        {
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
            SelectedGroupPeopleList = null;
            DiscountPercentage = 0;
            SelectedTable = null;
            LoadTables();
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            ClearCustomerPhoneBox();
        }
        /// <summary>
        /// A positive GuestCount is returned as is. Otherwise, guests are counted as distinct
        /// non-empty item locations. For example, locations "", "A", "A" and "B" give 2.
        /// </summary>
        internal int GetNumberOfGuest(SaleOrderDto so)
        {
            if (so.GuestCount > 0)
                return so.GuestCount;

            var saleorderitems = so.SaleOrderItems.OrderBy(x => x.Location);
            int count = 0;
            string preLocation = string.Empty;
            foreach (var item in saleorderitems)
            {
                // Sorting groups equal locations together, so a simple change-of-value test counts
                // each distinct location once.
                if (preLocation != item.Location && !string.IsNullOrEmpty(item.Location))
                {
                    preLocation = item.Location;
                    count += 1;
                }
            }
            return count;
        }
        /// <summary>
        /// Does nothing for an order with no items.
        /// </summary>
        internal void ProcessAutoGratuity(decimal autoGratuityAmount)
        {
            if (App.SaleOrder.SaleOrderItems.Any())
            {
                decimal SumSubTotalBeforeTax = 0;
                foreach (var item in App.SaleOrder.SaleOrderItems)
                {
                    // Spreads the gratuity across items in proportion to each item's share of the
                    // order subtotal, rounded to cents. Example: a 10.00 gratuity on items of
                    // 30.00 and 70.00 (subtotal 100.00) gives tips of 3.00 and 7.00. A zero order
                    // subtotal gives each item a zero share.
                    item.Tip = App.SaleOrder.SubtotalBeforeTax == 0 ? 0 : Math.Round((item.SubtotalBeforeTax / App.SaleOrder.SubtotalBeforeTax) * autoGratuityAmount, 2);
                    SumSubTotalBeforeTax += item.Tip;
                }
                // Rounding can leave a remainder, and it goes to the first item. For example,
                // 10.00 over three equal items gives 3.33 each, and the first item gets an extra
                // 0.01. With a zero order subtotal, the first item receives the whole gratuity.
                var tipDiff = autoGratuityAmount - SumSubTotalBeforeTax;
                if (tipDiff != 0)
                {
                    App.SaleOrder.SaleOrderItems.First().Tip += tipDiff;
                }
            }
        }
        /// <summary>
        /// Zeroes the tip on every item of the current order. Totals are not refreshed here.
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
    }
}
