/*
 * Backs an order-taking screen: it mirrors the shared App.SaleOrder into bindable item lists,
 * totals and ticket labels, and reports back through Action fields the page assigns. The
 * constructor picks a layout from screen width and app settings, then starts loading categories,
 * tables and store settings without awaiting them, and exposes each Task so the page can wait on
 * it. Menu, device-user, table and setting data come from local storage and are fetched from the
 * cloud on reload or when nothing usable is stored. OnContinueCheckout normalizes lines and calls
 * VerifyCheckout, and OnSubmitOrderAndCheckout stamps the order, saves it locally as pending,
 * calls PrintOrder and ends with ResetOrder.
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

namespace BrineRex
{
    /// <summary>
    /// Most state lives in static App members, above all App.SaleOrder; the properties here are
    /// copies refreshed by UpdateCart, UpdateSaleOrderItems and ExecuteLoadSingleOrder, and
    /// UpdateCart overrides the base cart refresh.
    /// </summary>
    public class Category2ViewModel : CartBaseViewModel
    {
        /// <summary>
        /// The page assigns these callbacks, and the code invokes them without null checks, so each
        /// must be set before any method that calls it runs, including the background loads started
        /// by the constructor, which can call DisplayNotification.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action<string> VerifyCheckout;
        public Action<string> DisplayTicketMessage;
        public Action<string> DisplayLocalSavedTicket;
        public Action<CategoryDto> GoToListProductPage;
        public Action PushToSelectPayment;
        public Action OpenTableWebView;
        public Action ClearCustomerPhoneBox;

        private PrinozoDatabase sqliteDatabase;
        /// <summary>
        /// Set by PrintOrder to the order being submitted, or to the copy the kitchen print
        /// returns; it still refers to that order after ResetOrder replaces App.SaleOrder, and the
        /// KIOSK_OrderOnly branch reads the table name from it.
        /// </summary>
        public SaleOrderDto _myOrderToCheckout;
        /// <summary>
        /// Filled by ExecuteLoadProductById on success; a failed load leaves the previous value in
        /// place.
        /// </summary>
        public ProductDto _productDto { get; set; }
        public string _orderNumber;
        /// <summary>
        /// Resolved from DependencyService in the constructor; used for toasts and for the terminal
        /// identifier stamped on submitted orders.
        /// </summary>
        private IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IFileOperation fileService;

        /// <summary>
        /// Services and commands are set up before the background loads start at the end, because
        /// those loads use deviceInfo and fileService and may refresh the submit command.
        /// </summary>
        public Category2ViewModel()
        {
            sqliteDatabase = new PrinozoDatabase();
            CustomerName = "TICKET";

            // Quick-service businesses and any app function containing "KIOSK" (case-sensitive
            // here) hide the submit button.
            if (App.BusinessType.Contains("QuickService") || App.AppFunction.Contains("KIOSK"))
            {
                DisplaySubmitButton = false;
            }
            else
            {
                DisplaySubmitButton = true;
            }

            // CanSubmitOrder reads App.SaleOrder, so the button state updates only when
            // ChangeCanExecute is called after items or the table change, as the table setter and
            // UpdateSaleOrderItems do.
            SubmitOrderAndCheckoutCommand = new Command<string>(OnContinueCheckout, CanSubmitOrder);
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            fileService = DependencyService.Get<IFileOperation>();
            GoToProductCommand = new Command(OnGoToListProductPage);

            SelectTableCommand = new Command(OnSelectTable, CanSelectTable);

            RefreshTicketCommand = new Command(OnRefreshTicket);

            Categories = new ObservableCollection<CategoryDto>();
            // The ObservableCollection constructor copies the list, so adding or removing here
            // does not touch App.SaleOrder.SaleOrderItems; the item objects themselves are shared,
            // so edits to an item's fields do reach the order.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            SaleOrderQuantity = App.SaleOrder.ItemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            CustomerPhone = App.SaleOrder.CustomerPhone;
            OrderNotes = App.SaleOrder.Notes;
            // Unlike UpdateCart, this label has no "#" before the short number. With short number
            // 12, table "T4", an empty customer name and 2 guests it reads "12 T4  x2".
            CustomerName = string.Format("{0:#0} {1} {2} x{3}", App.SaleOrder.ShortOrderNumber, App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
            UseTableMapping = App.UseTableMapping;
            UseTableDropdown = !App.UseTableMapping;
            // Only a table already on the order triggers a CanExecute refresh here; the literal
            // used for the empty case is non-empty, so the TableName setter shows it as written.
            if (string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                TableName = "Select Table";
            }
            else
            {
                TableName = App.SaleOrder.TableName;
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            }
            Title = "* CATEGORIES";

            // A missing terminal user is replaced by an empty DeviceUserDto so later reads such as
            // App.TerminalUser.UserName and IsSupervisor reach an object; TerminalUserName then
            // stays unset.
            if (App.TerminalUser != null)
            {
                if (App.TerminalUser.UserName != null)
                {
                    TerminalUserName = "login user: " + App.TerminalUser.UserName?.ToUpper();
                }
            }
            else
            {
                App.TerminalUser = new DeviceUserDto();
            }

            // Choices for the guest-count picker; selecting one writes its Number to
            // App.SaleOrder.GuestCount through SelectedGroupPeopleList. After 10 the list jumps to
            // 12, 15 and onward, so counts in between cannot be picked here.
            ObservableCollection<GroupPeople> groupPeopleList = new ObservableCollection<GroupPeople>();
            groupPeopleList.Add(new GroupPeople() { Name = " 1 person", Number = 1 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 2", Number = 2 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 3", Number = 3 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 4", Number = 4 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 5", Number = 5 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 6", Number = 6 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 7", Number = 7 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 8", Number = 8 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 9", Number = 9 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 10", Number = 10 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 12", Number = 12 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 15", Number = 15 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 18", Number = 18 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 20", Number = 20 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 25", Number = 25 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 30", Number = 30 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 40", Number = 40 });
            groupPeopleList.Add(new GroupPeople() { Name = " group of 50", Number = 50 });

            GroupPeopleList = groupPeopleList;

            // Every platform other than "Android" is treated as iOS.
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

            // Widths up to 720 get one column and a cart icon instead of the ticket panel; 721 to
            // 1023 get two columns and a 350 ticket width; 1024 and above get three columns and
            // 500. Only the wider branches set ScrollViewHeight to the screen height.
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

            // Categories load only when none are cached in App.Categories; otherwise Categories
            // stays empty until SearchTerm or a later load fills it.
            if (!App.Categories.Any())
            {
                OnLoadCategoryTask = OnLoadCategoriesAsync(false);
            }

            // Shows the welcome screen on the customer display each time this view model is built.
            CFDShow();

            // The table and store-setting loads start here without being awaited; each runs
            // synchronously up to its first await, and any exception is kept in LoadTableTask or
            // GetStorePolicyTask instead of being thrown from the constructor.
            LoadTableTask = LoadTablesAsync();

            GetStorePolicyTask = GetStorePolicyAsync();
        }

        public Task LoadTableTask { get; private set; }

        /// <summary>
        /// Kiosk terminals (app function starting with "KIOSK", any case) and preset-table
        /// terminals get a one-entry list holding the configured table, which is then selected so
        /// SelectedTable copies it onto App.SaleOrder. Other terminals clear the app-level table so
        /// the next order starts without one, then load the full list. ResetOrder calls this after
        /// every order.
        /// </summary>
        private async Task LoadTablesAsync()
        {
            if (App.AppFunction.StartsWith("KIOSK", StringComparison.OrdinalIgnoreCase) || App.PresetTable)
            {
                TableList = new ObservableCollection<TableDto>(new List<TableDto>()
                    {
                        new TableDto()
                        {
                            Id = App.TableId,
                            Name = App.TableName
                        }
                    });
                // The lookup always finds the single entry, since it was built with App.TableId;
                // the setter then calls UpdateCart.
                SelectedTable = TableList.Where(x => x.Id == App.TableId).FirstOrDefault();
            }
            else
            {
                App.TableId = 0;
                App.TableName = string.Empty;
                await ExecuteLoadTables();
            }
        }

        /// <summary>
        /// Clearing the old collection before replacing it empties any view still bound to that
        /// instance; the new copy is then taken from App.SaleOrder.
        /// </summary>
        internal void OnRefreshTicket(object obj)
        {
            SaleOrderItems.Clear();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            IsBusy = false;
        }

        /// <summary>
        /// Disabled for any app function containing "KIOSK" in any case.
        /// </summary>
        bool CanSelectTable(object arg)
        {
            return !App.AppFunction.ToUpper().Contains("KIOSK");
        }

        private void OnSelectTable(object obj)
        {
            OpenTableWebView();
        }

        /// <summary>
        /// After a match is removed, UpdateSaleOrderItems rebuilds the bound list and totals from
        /// App.SaleOrder and UpdateCart refreshes the labels; with no match nothing changes.
        /// </summary>
        internal void DeleteSaleOrderItem(SaleOrderItemDto item)
        {
            // The tapped line itself is removed. If it is not in the order, the first item with
            // the same ProductId is removed instead.
            var itemToRemove = App.SaleOrder.SaleOrderItems
                                .Where(x => ReferenceEquals(x, item))
                                .FirstOrDefault()
                                ?? App.SaleOrder.SaleOrderItems
                                .Where(x => x.ProductId == item.ProductId)
                                .FirstOrDefault();

            if (itemToRemove != null)
            {
                App.SaleOrder.SaleOrderItems.Remove(itemToRemove);
                UpdateSaleOrderItems();
                UpdateCart();
            }
        }

        public Task OnLoadCategoryTask { get; private set; }

        /// <summary>
        /// With reload true the cache is refreshed from the cloud and toasts bracket the work; with
        /// false, cloud calls happen only for data missing or empty locally.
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

        /// <summary>
        /// Sends a welcome screen to the customer display. With App.UsePOSX a title pair and a "qr"
        /// payload carrying the business name and today's date as MM/dd/yyyy go out; otherwise a
        /// "Welcome" screen is sent whose QR data is App.StoreKey followed by DateTime.Today in its
        /// default, culture-dependent string form, midnight time included. Only the two title calls
        /// substitute an empty string for a null business name.
        /// </summary>
        public void CFDShow()
        {
            eloPaypoint.ShowCustomerDisplay("PRINOZO® System", App.BusinessName ?? "");
            if (App.UsePOSX)
            {
                VFDService.Print("* PRINOZO® System *", App.BusinessName ?? "");
                var cfdData = new VFDdata();
                cfdData.type = "qr";
                cfdData.title = "** PRINOZO® System **";
                cfdData.content = string.Format("{0}\n{1:MM/dd/yyyy}", App.BusinessName, DateTime.Today);
                VFDService.PrintViceLCD(cfdData);
            }
            else
            {
                var cfdData = new HPCFDdata();
                cfdData.ScreenName = "Welcome";
                cfdData.CompanyName = App.BusinessName;
                cfdData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                cfdData.Name = "Welcome to " + App.BusinessName + "\n\nHow can I help you?";
                cfdData.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                HPCFDService.PrintHPCDF(cfdData);
            }
        }

        /// <summary>
        /// SelectedCategory ignores null, so this branch runs only before any category has been
        /// picked.
        /// </summary>
        private void OnGoToListProductPage(object obj)
        {
            if (SelectedCategory != null)
            {
                GoToListProductPage(SelectedCategory);
            }
            else
            {
                deviceInfo.ShortToast("Please select other category and select back to this");
                return;
            }
        }

        public bool DisplaySubmitButton
        {
            get { return displaySubmitButton; }
            set { SetProperty(ref displaySubmitButton, value); }
        }

        bool displaySubmitButton;

        public bool IsCartIconVisible
        {
            get { return isCartIconVisible; }
            set { SetProperty(ref isCartIconVisible, value); }
        }

        bool isCartIconVisible;

        public bool IsiOS
        {
            get { return isiOS; }
            set { SetProperty(ref isiOS, value); }
        }

        bool isiOS;

        public bool IsAndroid
        {
            get { return isAndroid; }
            set { SetProperty(ref isAndroid, value); }
        }

        bool isAndroid;

        public bool IsTicketVisible
        {
            get { return isTicketVisible; }
            set { SetProperty(ref isTicketVisible, value); }
        }

        bool isTicketVisible;

        public bool UseTableMapping
        {
            get { return useTableMapping; }
            set { SetProperty(ref useTableMapping, value); }
        }

        bool useTableMapping;

        public bool UseTableDropdown
        {
            get { return useTableDropdown; }
            set { SetProperty(ref useTableDropdown, value); }
        }

        bool useTableDropdown;

        public int TicketWidth
        {
            get { return ticketWidth; }
            set { SetProperty(ref ticketWidth, value); }
        }
        int ticketWidth;

        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); }
        }
        ObservableCollection<SaleOrderItemDto> saleOrderItems;

        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get { return selectedSaleOrderItem; }
            set { SetProperty(ref selectedSaleOrderItem, value); }
        }
        SaleOrderItemDto selectedSaleOrderItem;

        public decimal SaleOrderQuantity
        {
            get { return saleOrderQuantity; }
            set { SetProperty(ref saleOrderQuantity, value); }
        }
        decimal saleOrderQuantity;

        public decimal SaleOrderSubTotal
        {
            get { return saleOrderSubTotal; }
            set { SetProperty(ref saleOrderSubTotal, value); }
        }
        decimal saleOrderSubTotal;

        public decimal SaleOrderSaleTax
        {
            get { return saleOrderSaleTax; }
            set { SetProperty(ref saleOrderSaleTax, value); }
        }
        decimal saleOrderSaleTax;

        public decimal SaleOrderServiceCharge
        {
            get { return saleOrderServiceCharge; }
            set { SetProperty(ref saleOrderServiceCharge, value); }
        }
        decimal saleOrderServiceCharge;

        public decimal SaleOrderGrandTotal
        {
            get { return saleOrderGrandTotal; }
            set { SetProperty(ref saleOrderGrandTotal, value); }
        }

        decimal saleOrderGrandTotal;

        public decimal DiscountPercentage
        {
            get { return discountPercentage; }
            set { SetProperty(ref discountPercentage, value); }
        }

        decimal discountPercentage;

        public string OrderNotes
        {
            get { return orderNotes; }
            set { SetProperty(ref orderNotes, value); }
        }
        string orderNotes;

        public string CustomerPhone
        {
            get { return customerPhone; }
            set { SetProperty(ref customerPhone, value); }
        }
        string customerPhone;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        string customerName;

        /// <summary>
        /// Null or empty names are replaced by "SELECT TABLE", so the label is never blank;
        /// UpdateSaleOrderItems relies on this when it copies an empty table name straight from the
        /// order.
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    value = "SELECT TABLE";
                }
                SetProperty(ref tableName, value);
            }
        }
        string tableName;

        public string TerminalUserName
        {
            get { return terminalUserName; }
            set { SetProperty(ref terminalUserName, value); }
        }
        string terminalUserName;

        /// <summary>
        /// These two plain properties raise no change event; they are set once in the constructor.
        /// </summary>
        public int FlowListViewColumnCount { get; set; }

        public int ScrollViewHeight { get; set; }

        public string CheckoutText
        {
            get { return checkoutText; }
            set { SetProperty(ref checkoutText, value); }
        }
        string checkoutText;

        /// <summary>
        /// Raises the change event on every set, even for the same instance; after a load it holds
        /// the same collection object as App.Categories.
        /// </summary>
        public ObservableCollection<CategoryDto> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                OnPropertyChanged("Categories");
            }
        }
        ObservableCollection<CategoryDto> categories;

        /// <summary>
        /// Null is ignored, so clearing a list selection keeps the last chosen category for
        /// OnGoToListProductPage.
        /// </summary>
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

        public ObservableCollection<GroupPeople> GroupPeopleList
        {
            get { return groupPeopleList; }
            set { SetProperty(ref groupPeopleList, value); }
        }
        ObservableCollection<GroupPeople> groupPeopleList;

        /// <summary>
        /// Null, as ResetOrder sets, only clears the picker; a real choice writes its Number to the
        /// order's guest count and refreshes the ticket label, so choosing "group of 4" ends the
        /// label with "x4".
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
        GroupPeople selectedGroupPeopleList;

        /// <summary>
        /// Filters against the full App.Categories each time, not the current Categories, so a
        /// shorter term widens the results again. Matching is a case-insensitive substring test,
        /// and an empty term returns every category. When App.Categories is empty the term is
        /// stored but Categories is left as it was.
        /// </summary>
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
                if (App.Categories.Any())
                {
                    var searchResult = App.Categories.Where(x => x.Name.ToLower().Contains(searchTerm.ToLower())).ToList();

                    Categories = new ObservableCollection<CategoryDto>(searchResult);
                }
            }
        }
        string searchTerm;

        public Command GoToProductCommand { get; private set; }

        public Command<string> SubmitOrderAndCheckoutCommand { get; private set; }

        public Command SelectTableCommand { get; private set; }

        public Command RefreshTicketCommand { get; private set; }

        /// <summary>
        /// With an order number, short number 12, table "T4", an empty customer and 3 guests give
        /// "#12 T4  x3"; without one the "#" part is dropped, giving "T4  x3". The item copy and
        /// totals are then refreshed, the table label falls back to "SELECT TABLE", and
        /// base.UpdateCart runs last. Nothing happens when App.SaleOrder is null.
        /// </summary>
        public override void UpdateCart()
        {
            if (App.SaleOrder != null)
            {
                if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber))
                {
                    CustomerName = string.Format("#{0} {1} {2} x{3}",
                                                        App.SaleOrder.ShortOrderNumber,
                                                        App.SaleOrder.TableName,
                                                        App.SaleOrder.CustomerFullName,
                                                        App.SaleOrder.GuestCount);
                }
                else
                {
                    CustomerName = string.Format("{0} {1} x{2}",
                                                        App.SaleOrder.TableName,
                                                        App.SaleOrder.CustomerFullName,
                                                        App.SaleOrder.GuestCount);
                }
                CustomerPhone = App.SaleOrder.CustomerPhone;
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
                base.UpdateCart();
            }
        }

        /// <summary>
        /// Normalizes every shown line before totals are read: a quantity of 0 or below becomes 1
        /// and a negative unit price becomes 0, with ComputeValues rerun after each step. Because
        /// the items are the same objects held by App.SaleOrder, the corrections reach the order.
        /// The bound list is then rebuilt from App.SaleOrder, which also drops lines removed from
        /// the order since the last copy.
        /// </summary>
        internal void UpdateSaleOrderItems()
        {
            bool quantityReset = false;
            foreach (var item in SaleOrderItems)
            {
                if (item.Quantity <= 0)
                {
                    item.Quantity = 1; // quantity cannot be 0
                    quantityReset = true;
                }
                item.ComputeValues();

                if (item.UnitPrice < 0)
                {
                    item.UnitPrice = 0;
                }
                item.ComputeValues();
            }

            if (App.SaleOrder != null)
            {
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                // The quantity shown here is the sum of line quantities, so lines of 2 and 3 give
                // 5; UpdateCart and the constructor show ItemCount instead.
                var totalQty = SaleOrderItems.Sum(x => x.Quantity);
                App.SaleItemQuantity = totalQty;

                SaleOrderQuantity = totalQty;
                SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                SaleOrderSaleTax = App.SaleOrder.SaleTax;
                SaleOrderServiceCharge = App.SaleOrder.Tips;
                SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                // CanSubmitOrder depends on item count and table, so its state is refreshed after
                // both are updated.
                TableName = App.SaleOrder.TableName;
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();

                // Only a warning: a pre-authorized 50.00 with a balance due of 62.40 shows the
                // ticket message, while a pre-auth of 0 is skipped.
                if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
                {
                    DisplayTicketMessage(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));
                }
            }

            // The notice comes after the list is rebuilt, so the corrected quantities are already
            // shown.
            if (quantityReset)
            {
                DisplayNotification("Zero quantity is not allowed. Quantity 0 will be saved as 1");
            }
        }

        /// <summary>
        /// Clamps the percentage to 0–100, then reprices every line from its remembered original
        /// price, so a new percentage replaces the old discount instead of stacking, and 0 restores
        /// the original. Example: an original 9.99 at 15% gives 8.4915, rounded away from zero to
        /// 8.49; with quantity 2 the Discount is 3.00. A price change is logged only when the new
        /// price differs. UpdateCart refreshes the totals at the end.
        /// </summary>
        public void ApplyDiscount()
        {
            if (DiscountPercentage > 100)
            {
                DiscountPercentage = 100;
            }
            if (DiscountPercentage < 0)
            {
                DiscountPercentage = 0;
            }
            foreach (SaleOrderItemDto item in App.SaleOrder.SaleOrderItems)
            {
                if (item.UnitPriceBeforeDiscount == 0)
                {
                    item.UnitPriceBeforeDiscount = item.UnitPrice; // we only save the original unitprice in the first instance
                }

                var discountedPrice = (Math.Round(item.UnitPriceBeforeDiscount * (100 - DiscountPercentage) / 100, 2, MidpointRounding.AwayFromZero));
                if (item.UnitPrice != discountedPrice)
                {
                    LogHelpers.PostLogAsync(string.Format("** #{0}: {1} change price from {2:c} to {3:c}", App.SaleOrder.OrderNumber, item.Name, item.UnitPrice, discountedPrice));
                    item.UnitPrice = discountedPrice;
                }
                item.Discount = (item.UnitPriceBeforeDiscount - item.UnitPrice) * item.Quantity;
                item.ComputeValues();
            }
            UpdateCart();
        }

        /// <summary>
        /// Reads one category with showAll=false and returns its Modifiers as a new list.
        /// </summary>
        internal async Task<List<ModifierDto>> GetModifiersByCategoryById(long firstCategoryId)
        {
            var categoryApi = new PrinozoApi<CategoryDto>();
            var items = await categoryApi.GetAsync($"categories/{firstCategoryId}?showAll=false");
            return items.Modifiers.ToList();
        }

        /// <summary>
        /// Brings the last stored row of each data kind in line with the cloud, then builds
        /// App.Categories from the stored category JSON. A null cloud result or an empty array "[]"
        /// never overwrites what is stored. When a stored row exists its JsonStringProperty is
        /// overwritten in place; otherwise the cloud row is saved as new.
        /// </summary>
        private async Task ExecuteLoadCategories(bool reload)
        {
            SqliteCategory localCategory = new SqliteCategory();
            if (reload)
            {
                var dOut = await new PrinozoCloudService().GetCategories();
                // Only the last stored row is updated; earlier rows are left as they are.
                localCategory = sqliteDatabase.GetAllCategories().LastOrDefault();
                if (dOut != null)
                {
                    if (dOut.JsonStringProperty != "[]")
                    {
                        if (localCategory != null)
                        {
                            localCategory.JsonStringProperty = dOut.JsonStringProperty;
                            sqliteDatabase.SaveCategory(localCategory);
                        }
                        else
                        {
                            localCategory = dOut;
                            sqliteDatabase.SaveCategory(localCategory);
                        }
                    }
                }

                // The reload path also refreshes store settings, device users and tables, so one
                // reload updates all four cached kinds.
                await GetStorePolicyAsync(true);

                var collectDevUsers = await new PrinozoCloudService().GetDeviceUsers();
                var localDeviceUsers = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();
                if (collectDevUsers != null)
                {
                    if (collectDevUsers.JsonStringProperty != "[]")
                    {
                        if (localDeviceUsers != null)
                        {
                            localDeviceUsers.JsonStringProperty = collectDevUsers.JsonStringProperty;
                            sqliteDatabase.SaveDeviceUserList(localDeviceUsers);
                        }
                        else
                        {
                            sqliteDatabase.SaveDeviceUserList(collectDevUsers);
                        }
                    }
                }

                var tables = await new PrinozoCloudService().GetTables();
                var localTables = sqliteDatabase.GetAllTables().LastOrDefault();
                if (tables != null)
                {
                    if (tables.JsonStringProperty != "[]")
                    {
                        if (localTables != null)
                        {
                            localTables.JsonStringProperty = tables.JsonStringProperty;
                            sqliteDatabase.SaveTable(localTables);
                        }
                        else
                        {
                            sqliteDatabase.SaveTable(tables);
                        }
                    }
                }
            }
            else
            {
                // load Categories whenever it was null or empty
                localCategory = sqliteDatabase.GetAllCategories().LastOrDefault();
                // A stored "[]" is fetched again on every normal load until the cloud returns a
                // non-empty list.
                if (localCategory == null || localCategory.JsonStringProperty == "[]")
                {
                    var dOut = await new PrinozoCloudService().GetCategories();
                    if (dOut != null)
                    {
                        if (dOut.JsonStringProperty != "[]")
                        {
                            if (localCategory != null)
                            {
                                localCategory.JsonStringProperty = dOut.JsonStringProperty;
                                sqliteDatabase.SaveCategory(localCategory);
                            }
                            else
                            {
                                localCategory = dOut;
                                sqliteDatabase.SaveCategory(dOut);
                            }
                        }
                    }
                    else
                    {
                        // Only a null cloud result shows this notice; an empty array from the
                        // cloud is passed over silently.
                        DisplayNotification("Could not download categories");
                    }
                }

                // use data from PrinozoDatabase
                var localDeviceUsers = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();
                // Device users and tables follow the same rule: fetched only when absent or "[]",
                // with no notice on failure.
                if (localDeviceUsers == null || localDeviceUsers.JsonStringProperty == "[]")
                {
                    var collectDevUsers = await new PrinozoCloudService().GetDeviceUsers();
                    if (collectDevUsers != null)
                    {
                        if (collectDevUsers.JsonStringProperty != "[]")
                        {
                            if (localDeviceUsers != null)
                            {
                                localDeviceUsers.JsonStringProperty = collectDevUsers.JsonStringProperty;
                                sqliteDatabase.SaveDeviceUserList(localDeviceUsers);
                            }
                            else
                            {
                                sqliteDatabase.SaveDeviceUserList(collectDevUsers);
                            }
                        }
                    }
                }

                var localTables = sqliteDatabase.GetAllTables().LastOrDefault();
                if (localTables == null || localTables.JsonStringProperty == "[]")
                {
                    var tables = await new PrinozoCloudService().GetTables();
                    if (tables != null)
                    {
                        if (tables.JsonStringProperty != "[]")
                        {
                            if (localTables != null)
                            {
                                localTables.JsonStringProperty = tables.JsonStringProperty;
                                sqliteDatabase.SaveTable(localTables);
                            }
                            else
                            {
                                sqliteDatabase.SaveTable(tables);
                            }
                        }
                    }
                }
            }

            // Deserializes the category row chosen above; a null or empty list shows the notice
            // and leaves App.Categories and Categories as they were.
            var c = new JsonHelpers<List<CategoryDto>>().JsonDeserializer(localCategory.JsonStringProperty);
            if (c == null)
            {
                DisplayNotification("Unable to load menu data");
                return;
            }
            else if (!c.Any())
            {
                DisplayNotification("Unable to load menu data");
                return;
            }

            App.Categories = new ObservableCollection<CategoryDto>(c);

            // Relative image names are joined to the server address with its last five characters
            // removed.
            string imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);

            // Each image path is made absolute when needed, spaces are encoded as %20, and the
            // value DownloadImage returns replaces ImageUri; reload is passed on. Example: "red
            // wine.png" becomes base + "/images/red%20wine.png" before download.
            foreach (var category in App.Categories)
            {
                foreach (var listProduct in category.ListProducts)
                {
                    if (!string.IsNullOrEmpty(listProduct.ImageUri))
                    {
                        string image = listProduct.ImageUri;
                        // List-level paths are kept as they are when they contain "images/" in any
                        // case.
                        if (!listProduct.ImageUri.ToLower().Contains("images/"))
                        {
                            image = imageBaseUrl + "/images/" + image;
                        }

                        image = image.Replace(" ", "%20");

                        listProduct.ImageUri = await fileService.DownloadImage(image, reload);
                    }

                    // ToList takes a snapshot so products can be removed from listProduct.Products
                    // inside the loop. Hidden products still have their image downloaded before
                    // removal. A product is removed only when ShowAllProducts and its ShowOnApp
                    // are both false.
                    foreach (var product in listProduct.Products.ToList())
                    {
                        if (!string.IsNullOrEmpty(product.ImageUri))
                        {
                            string image = product.ImageUri;
                            // Product-level paths are kept as they are when they contain "/images"
                            // in any case.
                            if (!product.ImageUri.ToLower().Contains("/images"))
                            {
                                image = imageBaseUrl + "/images/" + image;
                            }

                            image = image.Replace(" ", "%20");
                            product.ImageUri = await fileService.DownloadImage(image, reload);
                        }
                        if (App.ShowAllProducts == false && product.ShowOnApp == false)
                        {
                            listProduct.Products.Remove(product); // this will remove the items that shouldn't show up
                        }
                    }
                }
            }

            // Categories and App.Categories become the same collection, so a change made through
            // one is seen through the other.
            Categories = App.Categories;
        }

        /// <summary>
        /// The busy flag is set for the call and cleared in finally whatever the outcome; a null
        /// result and any exception both show the same notice.
        /// </summary>
        internal async Task ExecuteLoadProductById(long productId)
        {
            try
            {
                IsBusy = true;

                var productApi = new PrinozoApi<ProductDto>();
                var product = await productApi.GetAsync($"products/{productId}");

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

        /// <summary>
        /// The phone text is appended to the path as given, and the API result is returned as is;
        /// PrintOrder checks it for null.
        /// </summary>
        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            var api = new PrinozoApi<CustomerDto>();
            return await api.GetAsync("customers/" + phone);
        }

        public List<ProviderDto> ProviderList
        {
            get { return providerList; }
            set { SetProperty(ref providerList, value); }
        }
        List<ProviderDto> providerList;

        /// <summary>
        /// Builds picker labels such as "3. Bar 2T " from Id, Name and JobCount; a null
        /// ProviderList throws inside the try and yields an empty array.
        /// </summary>
        public string[] GetProviderArray()
        {
            try
            {
                string[] items = new string[ProviderList.Count];
                int i = 0;
                foreach (var item in ProviderList)
                {
                    items[i] = string.Format("{0}. {1} {2}T ", item.Id, item.Name, item.JobCount);
                    i++;
                }
                return items;
            }
            catch
            {
                return new string[0];
            }
        }

        public ProviderDto SelectedProvider
        {
            get { return selectedProvider; }
            set { SetProperty(ref selectedProvider, value); }
        }
        ProviderDto selectedProvider;

        /// <summary>
        /// Asks for providers signed in today, with the date written as yyyy-MM-dd in the invariant
        /// culture so the query does not depend on device locale, and sorts them by
        /// LastSignedInTime, earliest first. Any failure, including a null response reaching
        /// OrderBy, leaves a single "No Server Found" entry with a default Id.
        /// </summary>
        public async Task ExecuteLoadProviders()
        {
            try
            {
                IsBusy = true;
                PrinozoApi<List<ProviderDto>> api = new PrinozoApi<List<ProviderDto>>();
                var providers = await api.GetAsync("providers?signedin=true&date=" + DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                ProviderList = providers.OrderBy(x => x.LastSignedInTime).ToList();
            }
            catch
            {
                ProviderList = new List<ProviderDto>()
                {
                    new ProviderDto()
                    {
                        Name = "No Server Found",
                        Phone = ""
                    }
                };
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ObservableCollection<TableDto> TableList
        {
            get { return tableList; }
            set { SetProperty(ref tableList, value); }
        }
        ObservableCollection<TableDto> tableList;

        /// <summary>
        /// Writes the table to both App.SaleOrder and the app-level TableId and TableName. On kiosk
        /// and preset-table terminals LoadTablesAsync rebuilds the list from these app-level
        /// values, so the choice carries to the next order; elsewhere it clears them. CanExecute is
        /// refreshed because submission may require a table. Null only clears the selection.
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
                    UpdateCart();
                }
            }
        }
        TableDto selectedTable;

        /// <summary>
        /// Reads the first stored tables row and asks the cloud, saving the result, only when none
        /// exists. Any failure, including a null cloud result, gives a one-entry list holding an
        /// inactive, occupied "No Table Found" placeholder with Id 0.
        /// </summary>
        public async Task ExecuteLoadTables()
        {
            try
            {
                var tableFromDb = sqliteDatabase.GetAllTables().FirstOrDefault();

                if (tableFromDb == null)
                {
                    tableFromDb = await new PrinozoCloudService().GetTables();
                    sqliteDatabase.SaveTable(tableFromDb);
                }

                var tables = new JsonHelpers<List<TableDto>>().JsonDeserializer(tableFromDb.JsonStringProperty);
                TableList = new ObservableCollection<TableDto>(tables);
            }
            catch
            {
                TableList = new ObservableCollection<TableDto>(new List<TableDto>()
                    {
                        new TableDto()
                        {
                            Name = "No Table Found",
                            Active = false,
                            Id = 0,
                            IsOccupied = true
                        }
                    });
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or observe its errors;
        /// ExecuteLoadSingleOrder catches its own exceptions. CanExecute is refreshed once the
        /// order is in place.
        /// </summary>
        public async void LoadSingleOrder(long id)
        {
            await ExecuteLoadSingleOrder(id);
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Makes the fetched order current only if the terminal user created it (names compared
        /// case-insensitively) or is a supervisor; otherwise "Unauthorized" is shown and the
        /// current order stays. A null result changes nothing. All exceptions are swallowed, and
        /// IsBusy is cleared afterwards either way.
        /// </summary>
        private async Task ExecuteLoadSingleOrder(long id)
        {
            IsBusy = true;
            try
            {
                var api = new PrinozoApi<SaleOrderDto>();
                var saleOrder = await api.GetAsync($"saleorders/{id}");

                if (saleOrder != null)
                {
                    if (saleOrder.CreatedBy.ToLower().Equals(App.TerminalUser.UserName.ToLower()) || App.TerminalUser.IsSupervisor)
                    {
                        App.SaleOrder = saleOrder;
                        SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
                        SaleOrderQuantity = App.SaleOrder.ItemCount;
                        SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
                        SaleOrderSaleTax = App.SaleOrder.SaleTax;
                        SaleOrderServiceCharge = App.SaleOrder.Tips;
                        SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
                        CustomerPhone = saleOrder.CustomerPhone;
                        if (App.SaleOrder.GuestCount == 0)
                        {
                            App.SaleOrder.GuestCount = 1; // an order should have 1 person at least
                        }
                        CustomerName = string.Format("#{0} {1} {2} x{3}",
                                                                App.SaleOrder.ShortOrderNumber,
                                                                App.SaleOrder.TableName,
                                                                App.SaleOrder.CustomerFullName,
                                                                App.SaleOrder.GuestCount);
                        TableName = App.SaleOrder.TableName;
                    }
                    else
                    {
                        DisplayNotification("Unauthorized");
                    }
                }
            }
            catch { }

            IsBusy = false;
        }

        /// <summary>
        /// Submission needs ItemCount above 0 and, when App.TableRequired is set, a non-empty table
        /// name on the order.
        /// </summary>
        private bool CanSubmitOrder(object arg)
        {
            var tableCheck = true;
            if (App.TableRequired && string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                tableCheck = false;
            }
            return App.SaleOrder.ItemCount > 0 & tableCheck;
        }

        /// <summary>
        /// Lines are normalized first so VerifyCheckout sees corrected quantities and prices; the
        /// command string is passed on unchanged.
        /// </summary>
        private void OnContinueCheckout(string command)
        {
            UpdateSaleOrderItems();
            VerifyCheckout(command);
        }

        /// <summary>
        /// Stamps the current order with terminal id, mobile flag, notes, table, phone and creator,
        /// saves it locally as a pending, unposted record, then hands it to PrintOrder, which ends
        /// by resetting the order. The pre-auth check only warns and does not stop submission.
        /// </summary>
        public async Task OnSubmitOrderAndCheckout(string command)
        {
            IsBusy = true;

            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
            {
                deviceInfo.LongToast(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));
            }

            App.SaleOrder.TerminalId = deviceInfo.GetUniqueIdentifier();
            App.SaleOrder.IsMobile = false;
            App.SaleOrder.Notes = OrderNotes;
            // KIOSK detection here ignores case; such orders are flagged mobile and " (KIOSK)" is
            // appended, so notes "no ice" become "no ice (KIOSK)".
            if (App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += " (KIOSK)";
            }
            // A selected table overrides any table the order already had.
            if (SelectedTable != null)
            {
                App.SaleOrder.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = SelectedTable.Name;
            }
            // An order that already has a phone keeps it; the typed phone is only a fallback.
            if (string.IsNullOrEmpty(App.SaleOrder.CustomerPhone) && !string.IsNullOrEmpty(CustomerPhone))
            {
                App.SaleOrder.CustomerPhone = CustomerPhone;
            }
            // The creator is set only when empty, so a loaded order keeps its original creator.
            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy))
            {
                App.SaleOrder.CreatedBy = App.TerminalUser.UserName;
            }

            // Busy is cleared before the local save and printing; PrintOrder sets its own busy
            // state.
            IsBusy = false;

            //save to sqlite
            var sqliteSaleOrder = new SqliteSaleOrder();
            // The ID is copied back to LocalId after SaveSaleOrder, so whatever ID the save leaves
            // on the record travels with the order.
            sqliteSaleOrder.ID = App.SaleOrder.LocalId;
            sqliteSaleOrder.JsonStringProperty = new JsonHelpers<SaleOrderDto>().JsonSerializer(App.SaleOrder);
            sqliteSaleOrder.DeviceId = deviceInfo.GetUniqueIdentifier();
            sqliteSaleOrder.OrderStatus = SqliteOrderStatus.Pending;
            sqliteSaleOrder.OrderDate = DateTime.Now;
            sqliteSaleOrder.IsPosted = false;

            sqliteDatabase.SaveSaleOrder(sqliteSaleOrder);
            App.SaleOrder.LocalId = sqliteSaleOrder.ID;

            // The switch matches App.AppFunction exactly and case-sensitively; every case calls
            // PrintOrder, and only "KIOSK_OrderOnly" adds a step.
            switch (App.AppFunction)
            {
                case "POS":
                    {
                        await PrintOrder(App.SaleOrder, command);
                    }
                    break;

                case "KIOSK":
                    {
                        await PrintOrder(App.SaleOrder, command);
                    }
                    break;

                case "KIOSK_OrderOnly":
                    {
                        await PrintOrder(App.SaleOrder, command);
                        // _myOrderToCheckout still holds the submitted order here, because the
                        // ResetOrder inside PrintOrder replaces App.SaleOrder and not this field.
                        DisplayTicketMessage("Table: " + _myOrderToCheckout.TableName);
                    }
                    break;

                default:
                    {
                        await PrintOrder(App.SaleOrder, command);
                    }
                    break;
            }
        }

        /// <summary>
        /// Prints a kitchen ticket when the app function is not exactly "KIOSK", the business type
        /// lacks "QuickService" and a kitchen printer address is set; the order the printer call
        /// returns replaces _myOrderToCheckout. With a phone entered, customer details are copied
        /// onto that order. Payment navigation happens only for the "CHECKOUT" command outside
        /// "KIOSK_OrderOnly" and runs before ResetOrder, which follows in both cases.
        /// </summary>
        private async Task PrintOrder(SaleOrderDto saleOrderDto, string command)
        {
            var api = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            _myOrderToCheckout = saleOrderDto;

            if (_myOrderToCheckout != null)
            {
                if (!App.AppFunction.Equals("KIOSK") && !App.BusinessType.Contains("QuickService"))
                {
                    if (!String.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                    {
                        _myOrderToCheckout = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, _myOrderToCheckout, App.KitchenPrinterSmallFont);
                    }
                }

                // The lookup uses the typed CustomerPhone, not the phone stored on the order; a
                // null customer leaves the order's customer fields unchanged.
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

                IsBusy = false;
                if (!App.AppFunction.Equals("KIOSK_OrderOnly") && command.Equals("CHECKOUT"))
                {
                    PushToSelectPayment();
                }
                await ResetOrder();
            }
            else
            {
                // Reached only when a null order is passed in.
                IsBusy = false;
                DisplayNotification("Something wrong. Ticket not submitted");
            }
        }

        /// <summary>
        /// Replaces App.SaleOrder with a new empty order and zeroes both this view's totals and the
        /// base cart totals. Setting SelectedGroupPeopleList to null only clears the picker and
        /// leaves the new order's guest count as created. ClearCustomerPhoneBox must be assigned,
        /// since Invoke on a null delegate throws. A forced generation-0 collection ends the reset.
        /// </summary>
        public async Task ResetOrder()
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
            // On kiosk and preset-table terminals this puts the table on the new order through
            // SelectedTable, whose UpdateCart call rebuilds the label just cleared; elsewhere it
            // clears the app-level table.
            await LoadTablesAsync();
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            ClearCustomerPhoneBox.Invoke();

            GC.Collect(0, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Returns the stored guest count when positive; otherwise counts distinct non-empty
        /// Location values among the lines. Sorting groups equal locations so each change of value
        /// counts once: "A", "", "B", "A" sorts to "", "A", "A", "B" and gives 2.
        /// </summary>
        internal int GetNumberOfGuest(SaleOrderDto so)
        {
            if (so.GuestCount > 0)
            {
                return so.GuestCount;
            }
            else
            {
                var sortedOrders = so.SaleOrderItems.OrderBy(x => x.Location);
                int guestCount = 0;
                string previousName = string.Empty;
                foreach (var item in sortedOrders)
                {
                    if (previousName != item.Location && !string.IsNullOrEmpty(item.Location))
                    {
                        previousName = item.Location;
                        guestCount++;
                    }
                }

                return guestCount;
            }
        }

        /// <summary>
        /// Spreads a fixed gratuity over the lines in proportion to their subtotals. Math.Round
        /// here uses its default mode, which rounds halves to even. An order with no lines is left
        /// alone.
        /// </summary>
        internal void ProcessAutoGratuity(decimal autoGratuityAmount)
        {
            if (App.SaleOrder.SaleOrderItems.Any())
            {
                decimal computedTotalTip = 0;
                foreach (var item in App.SaleOrder.SaleOrderItems)
                {
                    // Each item's tip is its share of the order subtotal times the gratuity,
                    // rounded to cents. For example, items of 30 and 70 with a gratuity of 15.00
                    // give 4.50 and 10.50. A zero order subtotal gives each item no tip.
                    item.Tip = App.SaleOrder.SubtotalBeforeTax == 0 ? 0 : Math.Round((item.SubtotalBeforeTax / App.SaleOrder.SubtotalBeforeTax) * autoGratuityAmount, 2);

                    computedTotalTip += item.Tip;
                }

                // The leftover goes to the first line so the tips add up to autoGratuityAmount
                // exactly: 10.00 over three equal lines gives 3.33 each, 9.99 in all, and the
                // first line ends with 3.34. With a zero order subtotal every share is 0, so the
                // full gratuity goes to the first line.
                var diffInTip = autoGratuityAmount - computedTotalTip; // rounding difference
                if (diffInTip != 0)
                {
                    App.SaleOrder.SaleOrderItems.First().Tip += diffInTip; // better add the diff to the first item
                }
            }
        }

        /// <summary>
        /// Sets every line's tip to 0; it does not call UpdateCart.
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

        public Task GetStorePolicyTask { get; private set; }

        /// <summary>
        /// With reload, the cloud copy is fetched, saved over the last stored row (or as a new row)
        /// when its JSON is non-empty, and then parsed even if empty. Without reload, the last
        /// stored row is used and the cloud is asked only when no row exists. A null parse result
        /// shows the network notice and leaves every App setting as it was.
        /// </summary>
        private async Task GetStorePolicyAsync(bool reload = false)
        {
            var localStoreSetting = new SqliteStoreSetting();
            if (reload)
            {
                localStoreSetting = await new PrinozoCloudService().GetStoreSettings();
                if (!string.IsNullOrEmpty(localStoreSetting.JsonStringProperty))
                {
                    var storeSetting = sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                    if (storeSetting != null)
                    {
                        storeSetting.JsonStringProperty = localStoreSetting.JsonStringProperty;
                        sqliteDatabase.SaveStoreSetting(storeSetting);
                    }
                    else
                    {
                        sqliteDatabase.SaveStoreSetting(localStoreSetting);
                    }
                }
            }
            else
            {
                // load StoreSetting when none is saved locally
                localStoreSetting = sqliteDatabase.GetAllStoreSettings().LastOrDefault();
                if (localStoreSetting == null)
                {
                    localStoreSetting = await new PrinozoCloudService().GetStoreSettings();
                    if (!string.IsNullOrEmpty(localStoreSetting.JsonStringProperty))
                    {
                        sqliteDatabase.SaveStoreSetting(localStoreSetting);
                    }
                }
            }

            var storeSettings = new JsonHelpers<List<GabsSetting>>().JsonDeserializer(localStoreSetting.JsonStringProperty);
            if (storeSettings == null)
            {
                DisplayNotification("Unable to connect to cloud data center. Please check your network connection");
                return;
            }

            // Each setting is checked against every known name in turn, and an exception in one
            // shows a toast and moves on, so one bad value does not stop the rest.
            foreach (GabsSetting setting in storeSettings)
            {
                try
                {
                    // CFDShow runs in the constructor before this load starts, so its QR data uses
                    // whatever App.StoreKey was set earlier.
                    if (setting.Name == PrinozoSettingName.Store_Key.ToString())
                    {
                        App.StoreKey = setting.Value;
                    }
                    if (setting.Name == PrinozoSettingName.Is_Gratuity_Auto_Charge.ToString())
                    {
                        // "yes" in any case turns auto gratuity on; any other value, or null,
                        // turns it off.
                        var auto = setting.Value?.ToUpper();
                        if (auto == "YES")
                        {
                            App.AutoGratuity = true;
                        }
                        else
                        {
                            App.AutoGratuity = false;
                        }
                    }
                    if (setting.Name == PrinozoSettingName.Gratuity_Auto_Charge_Base.ToString())
                    {
                        // TryParse sets the out value to 0 on failure, so 6 is set again as the
                        // fallback for a missing or unparsable value.
                        int startGuestCount = 6;
                        if (!int.TryParse(setting.Value, out startGuestCount))
                            startGuestCount = 6;
                        App.AutoGratuityStartingGuests = startGuestCount;
                    }

                    if (setting.Name == PrinozoSettingName.Gratuity_Auto_Charge_Rate.ToString())
                    {
                        // decimal.TryParse sets the out value to 0 when parsing fails, so a
                        // missing or unparsable rate stores 0 rather than 0.15; a parsed value is
                        // stored with no scaling, and parsing follows the device culture.
                        decimal gratuityAutoRate = 0.15M;
                        decimal.TryParse(setting.Value, out gratuityAutoRate);
                        App.AutoGratuityRate = gratuityAutoRate;
                    }

                    if (setting.Name == PrinozoSettingName.Business_Hours.ToString())
                    {
                        // Business_Hours holds a JSON list; only the entry whose day equals
                        // today's DayOfWeek name, such as "Monday" in exact case, is used. Its
                        // start "9:30" splits into 9 and 30, giving today at 09:30 as
                        // App.StartWorkTime. A start without ":" throws and is caught by the
                        // per-setting handler, and if several entries match, the last one wins.
                        var bhJson = new JsonHelpers<List<BusinessHours>>();
                        var bH = bhJson.JsonDeserializer(setting.Value);
                        foreach (var hour in bH)
                        {
                            if (hour.day == DateTime.Today.DayOfWeek.ToString())
                            {
                                var sToken = hour.start.Split(':').ToArray();
                                int hourNow = 0;
                                int minNow = 0;
                                int.TryParse(sToken[0], out hourNow);
                                int.TryParse(sToken[1], out minNow);
                                var today = DateTime.Today;
                                today = today.AddHours(hourNow);
                                App.StartWorkTime = today.AddMinutes(minNow);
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
    }
}
