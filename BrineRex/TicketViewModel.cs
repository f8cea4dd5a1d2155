/*
 * Runs the ticket screen of a point-of-sale order. It mirrors the shared App.SaleOrder into
 * bindable lines and totals, and lets the user edit lines, a percentage discount, the guest count
 * and the table. Submitting posts the order to the cloud service and then calls CheckoutOrder.
 * CheckoutOrder fetches the stored order back, may print it to a kitchen printer, adds customer
 * details, resets the local order and can open payment. The view supplies the Action callbacks
 * that this class invokes for messages and navigation. Tables load in the background from a local
 * SQLite cache or the cloud.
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
    public class TicketViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Filled by ExecuteLoadProductById when the product request returns a product; otherwise
        /// it keeps its earlier value.
        /// </summary>
        public DtoModels.ProductDto _productDto { get; set; }

        /// <summary>
        /// The view assigns these callbacks. Each is called with Invoke, so a path that reaches an
        /// unassigned one throws NullReferenceException.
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
        /// Holds the server's copy of the submitted order. It outlives ResetOrder, so the payment
        /// step and the kiosk order-only message can still read it after App.SaleOrder has been
        /// replaced.
        /// </summary>
        public SaleOrderDto _myOrderToCheckout;
        /// <summary>
        /// The order number returned by PostSaleOrder with its double quotes removed.
        /// </summary>
        public string _orderNumber;
        public IEloPaypointService eloPaypoint;
        IDeviceInfo deviceInfo;

        public TicketViewModel()
        {
            Title = "TICKET";
            CustomerName = "TICKET";

            // Quick-service businesses and any app function containing "KIOSK" hide the submit
            // button. Both checks use Contains, so they are case-sensitive.
            if (App.BusinessType.Contains("QuickService") || App.AppFunction.Contains("KIOSK"))
            {
                DisplaySubmitButton = false;
            }
            else
            {
                DisplaySubmitButton = true;
            }


            sqliteDatabase = new PrinozoDatabase();
            // The command parameter is passed through to VerifyCheckout. CanSubmitOrder decides
            // whether the command is enabled.
            SubmitOrderAndCheckoutCommand = new Command<string>(OnContinueCheckout, CanSubmitOrder);
            ScanCodeCommand = new Command(OnScanCode);
            RefreshTicketCommand = new Command(OnRefreshTicket); ;
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            // Takes a snapshot of the shared order when the page is built. Later edits to
            // App.SaleOrder only show up after UpdateCart, UpdateSaleOrderItems or
            // OnRefreshTicket.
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
                // A table is already set, so submission may already be allowed when
                // App.TableRequired is on. Re-evaluating CanExecute here lets the button reflect
                // that.
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            }
            else
            {
                TableName = "Select Table";
            }

            //cfd
            CFDShow();
            // These are the guest-count choices. Picking one sets App.SaleOrder.GuestCount through
            // SelectedGroupPeopleList.
            var groupPeople = new ObservableCollection<GroupPeople>();
            groupPeople.Add(new GroupPeople { Name = " 1 person", Number = 1 });
            groupPeople.Add(new GroupPeople { Name = " group of 2", Number = 2 });
            groupPeople.Add(new GroupPeople { Name = " group of 3", Number = 3 });
            groupPeople.Add(new GroupPeople { Name = " group of 4", Number = 4 });
            groupPeople.Add(new GroupPeople { Name = " group of 5", Number = 5 });
            groupPeople.Add(new GroupPeople { Name = " group of 6", Number = 6 });
            groupPeople.Add(new GroupPeople { Name = " group of 7", Number = 7 });
            groupPeople.Add(new GroupPeople { Name = " group of 8", Number = 8 });
            groupPeople.Add(new GroupPeople { Name = " group of 9", Number = 9 });
            groupPeople.Add(new GroupPeople { Name = " group of 10", Number = 10 });
            groupPeople.Add(new GroupPeople { Name = " group of 12", Number = 12 });
            groupPeople.Add(new GroupPeople { Name = " group of 15", Number = 15 });
            groupPeople.Add(new GroupPeople { Name = " group of 18", Number = 18 });
            groupPeople.Add(new GroupPeople { Name = " group of 20", Number = 20 });
            groupPeople.Add(new GroupPeople { Name = " group of 25", Number = 25 });
            groupPeople.Add(new GroupPeople { Name = " group of 30", Number = 30 });
            groupPeople.Add(new GroupPeople { Name = " group of 40", Number = 40 });
            groupPeople.Add(new GroupPeople { Name = " group of 50", Number = 50 });
            GroupPeopleList = groupPeople;

            // Gives each item 100 units of height plus 300 for the rest of the page. For example,
            // 3 items give 600. The property raises no change notification, so this value is only
            // read when bound.
            ScrollViewHeight = (int)App.SaleOrder.ItemCount * 100 + 300;

            // Starts the table load without awaiting it. Callers can await LoadTableTask before
            // relying on TableList or SelectedTable.
            LoadTableTask = LoadTables();

        }

        private void OnContinueCheckout(string command)
        {
            VerifyCheckout.Invoke(command);
        }

        public void CFDShow()
        {

            // Shows the business name on the Elo customer display and on both VFD outputs. A null
            // business name is shown as an empty string.
            eloPaypoint.ShowCustomerDisplay("PRINOZO System", App.BusinessName ?? "");
            VFDService.Print("* PRINOZO System *", App.BusinessName ?? "");
            VFDService.PrintViceLCD(new VFDdata() { type = "text", title = "** PRINOZO System **", content = App.BusinessName ?? "" });
        }

        internal void OnRefreshTicket(object obj)
        {
            SaleOrderItems.Clear();
            // Replaces the collection with a fresh copy of the shared order's lines, so the view
            // rebinds to the current items.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
        }

        void OnScanCode(object obj)
        {
            DiplayScanCodePage.Invoke();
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

        public string TableName
        {
            get { return tableName; }
            // An empty or null value is replaced by the "SELECT TABLE" placeholder, so the bound
            // label is never blank.
            set { if (string.IsNullOrEmpty(value)) value = "SELECT TABLE"; SetProperty(ref tableName, value); }
        }

        internal void DeleteSaleOrderItem(SaleOrderItemDto item)
        {
            // Removes the exact line passed in. If that instance is not in the order, it falls
            // back to the first line with the same ProductId.
            var itemToRemove = App.SaleOrder.SaleOrderItems.FirstOrDefault(x => ReferenceEquals(x, item)) ?? App.SaleOrder.SaleOrderItems.Where(x => x.ProductId == item.ProductId).FirstOrDefault();
            // Removing a line changes the totals. UpdateSaleOrderItems fixes up the quantities,
            // prices and totals, and UpdateCart then rebuilds the header and the base cart totals.
            if (itemToRemove != null)
            {
                App.SaleOrder.SaleOrderItems.Remove(itemToRemove);
                UpdateSaleOrderItems();
                UpdateCart();
            }
        }

        public Command<string> SubmitOrderAndCheckoutCommand { get; private set; }

        public Command ScanCodeCommand { get; private set; }

        public Command RefreshTicketCommand { get; private set; }



        public override void UpdateCart()
        {
            // With an order number, the header is "#short table name xguests", for example "#12 T5
            // Pat Lee x4". Without one, the same text has no number: "T5 Pat Lee x4".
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
            // Runs last so the base cart totals are computed after this class has copied the order
            // values.
            base.UpdateCart();
        }

        public void ApplyDiscount()
        {
            // Clamps the percentage to 0–100, so the discounted price can never go negative or
            // above the original price.
            if (DiscountPercentage > 100) DiscountPercentage = 100;
            if (DiscountPercentage < 0) DiscountPercentage = 0;

            foreach (var item in App.SaleOrder.SaleOrderItems)
            {
                // A zero UnitPriceBeforeDiscount means no base price has been captured yet. The
                // current UnitPrice becomes the base. Because every later run starts from that
                // base, discounts do not compound: 25% and then 10% on 9.99 gives 8.99, not 6.74.
                // Setting 0% restores the original price.
                if (item.UnitPriceBeforeDiscount == 0)
                {
                    item.UnitPriceBeforeDiscount = item.UnitPrice;
                }
                // Uses away-from-zero rounding to cents. For example, 25% off 9.99 gives 7.4925,
                // which rounds to 7.49.
                var discountedPrice = Math.Round(item.UnitPriceBeforeDiscount * (100 - DiscountPercentage) / 100, 2, MidpointRounding.AwayFromZero);
                // Only an actual price change is logged.
                if (item.UnitPrice != discountedPrice)
                {
                    LogHelpers.PostLogAsync(string.Format("** #{0}: {1} change price from {2:c} to {3:c}", App.SaleOrder.OrderNumber, item.Name, item.UnitPrice, discountedPrice));
                    item.UnitPrice = discountedPrice;
                }
                // The line discount is the per-unit reduction times the quantity. For example,
                // (9.99 − 7.49) × 2 = 5.00.
                item.Discount = (item.UnitPriceBeforeDiscount - item.UnitPrice) * item.Quantity;
                item.ComputeValues();
            }

            UpdateCart();
        }

        /// <summary>
        /// Repairs and recounts the lines after an edit. It works in this order: fix each line,
        /// rebuild the bound list from the shared order, total the quantities, copy the order
        /// totals, re-evaluate submission, then show any warnings.
        /// </summary>
        internal void UpdateSaleOrderItems()
        {
            var zeroQuantityIssue = false;
            foreach (var item in this.SaleOrderItems)
            {
                // A zero or negative quantity is forced to 1. The user is told afterwards through
                // DisplayNotification.
                if (item.Quantity <= 0)
                {
                    item.Quantity = 1;
                    zeroQuantityIssue = true;
                }
                item.ComputeValues();
                if (item.UnitPrice < 0) item.UnitPrice = 0;
                // Computes the line again because the price clamp above may have changed UnitPrice
                // after the first computation.
                item.ComputeValues();
            }
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(App.SaleOrder.SaleOrderItems);
            // The item count is the sum of line quantities, not the number of lines. For example,
            // lines of 2 and 3 give 5.
            var itemCount = SaleOrderItems.Sum(x => x.Quantity);
            App.SaleItemQuantity = itemCount;
            SaleOrderQuantity = itemCount;
            SaleOrderSubTotal = App.SaleOrder.SubtotalBeforeTax;
            SaleOrderSaleTax = App.SaleOrder.SaleTax;
            SaleOrderServiceCharge = App.SaleOrder.Tips;
            SaleOrderGrandTotal = App.SaleOrder.GrandTotal;
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            // A pre-authorized amount of zero means there is no pre-auth. Any other amount smaller
            // than the balance due triggers a warning, but the order is not blocked.
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
            {
                DisplayTicketMessage.Invoke(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));
            }

            if (zeroQuantityIssue) DisplayNotification.Invoke("Zero quantity is not allowed. Quantity 0 will be saved as 1");
        }

        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            var api = new PrinozoApi<CustomerDto>();
            // The phone number is appended to the "customers/" path as given.
            return await api.GetAsync("customers/" + phone);
        }

        public ObservableCollection<GroupPeople> GroupPeopleList
        {
            get { return groupPeopleList; }
            set { SetProperty(ref groupPeopleList, value); }
        }

        public GroupPeople SelectedGroupPeopleList
        {
            get { return selectedGroupPeopleList; }
            set
            {
                SetProperty(ref selectedGroupPeopleList, value);
                // Clearing the selection, as ResetOrder does, leaves the guest count alone. Only a
                // real choice writes GuestCount and refreshes the header.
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
            set
            {
                SetProperty(ref selectedProvider, value);
            }
        }
        public async Task ExecuteLoadProviders()
        {
            try
            {
                IsBusy = true;
                var api = new PrinozoApi<List<ProviderDto>>();
                // Asks for providers signed in today. The date is formatted with the current
                // culture's default format.
                var providers = await api.GetAsync(string.Format("providers?signedin=true&date={0}", DateTime.Today));
                // Sorts by LastSignedInTime in ascending order.
                ProviderList = providers.OrderBy(x => x.LastSignedInTime).ToList();
            }
            catch
            {
                // On any failure, the list holds a single placeholder entry, so pickers built from
                // it still have one row.
                ProviderList = new List<ProviderDto>
                {
                    new ProviderDto { Name = "No Server Found", Phone = "" }
                };
            }
            finally
            {
                // The finally block clears IsBusy on both success and failure.
                IsBusy = false;
            }
        }

        internal async Task ExecuteLoadProductById(long productId)
        {
            try
            {
                IsBusy = true;
                var api = new PrinozoApi<ProductDto>();
                var product = await api.GetAsync(string.Format("products/{0}", productId));
                if (product != null)
                {
                    _productDto = product;
                }
                else
                {
                    // A null product and an exception both give the same notification, and
                    // _productDto is left unchanged in either case.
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

        internal async Task<List<ModifierDto>> GetModifiersByCategoryById(long firstCategoryId)
        {
            var api = new PrinozoApi<CategoryDto>();
            // Fetches the category with showAll=false and returns only its modifiers.
            var category = await api.GetAsync(string.Format("categories/{0}?showAll=false", firstCategoryId));
            return category.Modifiers.ToList();
        }

        /// <summary>
        /// Builds one picker label per provider as "Id. Name JobCountT". For example, Id 3 with 2
        /// jobs gives "3. &lt;name&gt; 2T". ProviderList must be loaded first, usually through
        /// ExecuteLoadProviders.
        /// </summary>
        public string[] GetProviderArray()
        {
            var output = new string[ProviderList.Count];
            var i = 0;
            foreach (var p in ProviderList)
            {
                output[i] = string.Format("{0}. {1} {2}T", p.Id, p.Name, p.JobCount);
                i++;
            }
            return output;
        }

        public Task LoadTableTask { get; private set; }

        async Task LoadTables()
        {
            // Kiosks and preset-table setups use the table already held in App. They build a
            // one-entry list and select it, which writes the table back into App.SaleOrder through
            // the SelectedTable setter.
            if (App.AppFunction.StartsWith("KIOSK", StringComparison.CurrentCultureIgnoreCase) || App.PresetTable)
            {
                TableList = new ObservableCollection<TableDto>(new List<TableDto>() { new TableDto() { Id = App.TableId, Name = App.TableName } });

                SelectedTable = TableList.Where(x => x.Id == App.TableId).FirstOrDefault();
            }
            else
            {
                // Other modes clear the app-wide table before loading the full list, so a table
                // from an earlier order does not carry over.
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

        public TableDto SelectedTable
        {
            get { return selectedTable; }
            set
            {
                SetProperty(ref selectedTable, value);
                if (value != null)
                {
                    // Writes the table into both the order and the app-wide fields, then
                    // re-evaluates submission, because a required table may now be present.
                    App.SaleOrder.TableId = App.TableId = value.Id;
                    App.SaleOrder.TableName = App.TableName = value.Name;
                    SubmitOrderAndCheckoutCommand.ChangeCanExecute();
                }
            }
        }

        async Task ExecuteLoadTables()
        {
            try
            {
                //load from database first
                var sqliteList = sqliteDatabase.GetAllTables().FirstOrDefault();
                // When the local database has no table row, the list is fetched from the cloud and
                // saved, so later loads read the cached copy.
                if (sqliteList == null)
                {
                    sqliteList = await (new PrinozoCloudService()).GetTables();
                    sqliteDatabase.SaveTable(sqliteList);
                }

                // The cached row stores the whole table list as one JSON string.
                var cloudTableList = (new JsonHelpers<List<TableDto>>()).JsonDeserializer(sqliteList.JsonStringProperty);

                TableList = new ObservableCollection<TableDto>(cloudTableList);

            }
            catch
            {
                // Any failure, including an empty cache with the cloud unreachable, leaves one
                // inactive, occupied placeholder table with Id 0.
                TableList = new ObservableCollection<TableDto>(new List<TableDto>()
                {
                    new TableDto
                    {
                        Name = "No Table Found",
                        Active = false,
                        Id = 0,
                        IsOccupied = true
                    }
                });
            }
        }

        public ObservableCollection<SaleOrderDto> SaleOrderList
        {
            get { return saleOrderList; }
            set { SetProperty(ref saleOrderList, value); }
        }

        ObservableCollection<SaleOrderItemDto> saleOrdereItems;
        SaleOrderItemDto selectedSaleOrderItem;
        decimal saleOrderQuantity;
        decimal saleOrderSubTotal;
        decimal saleOrderSaleTax;
        decimal saleOrderServiceCharge;
        decimal saleOrderGrandTotal;
        decimal discountPercentage;
        string customerPhone;
        string customerName;
        string tableName;
        ObservableCollection<GroupPeople> groupPeopleList;
        GroupPeople selectedGroupPeopleList;
        string orderNotes;
        bool displaySubmitButton;
        List<ProviderDto> providerList;
        ProviderDto selectedProvider;
        ObservableCollection<TableDto> tableList;
        TableDto selectedTable;
        ObservableCollection<SaleOrderDto> saleOrderList;

        private bool CanSubmitOrder(object arg)
        {
            // The local is true when the table rule is met. It turns false only when
            // App.TableRequired is set and the order has no table name.
            var TableRequired = true;
            if (App.TableRequired)
            {
                if (string.IsNullOrEmpty(App.SaleOrder.TableName)) TableRequired = false;
            }
            // Submission also needs at least one item. An empty order is never submittable.
            return (App.SaleOrder.ItemCount > 0 && TableRequired);

        }

        internal async Task OnSubmitOrderAndCheckout(string command)
        {
            // Only warns with a toast. Submission continues even when the balance exceeds the
            // pre-authorized amount.
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < App.SaleOrder.BalanceDue)
            {
                deviceInfo.LongToast(string.Format("Balance due is over Pre-Auth amount ({0:c})", App.SaleOrder.PreAuthAmount));
            }

            App.SaleOrder.TerminalId = deviceInfo.GetUniqueIdentifier();
            App.SaleOrder.IsMobile = false;
            App.SaleOrder.Notes = OrderNotes;
            // This check is case-insensitive and marks the order as mobile. The switch below
            // matches app functions exactly.
            if (App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                App.SaleOrder.IsMobile = true;
                App.SaleOrder.Notes += " (KIOSK)";
            }

            // A selected table overrides whatever table the order already carried.
            if (SelectedTable != null)
            {
                App.SaleOrder.TableId = App.TableId = SelectedTable.Id;
                App.SaleOrder.TableName = App.TableName = SelectedTable.Name;
            }

            // The phone number from the screen fills the order only when the order has none of its
            // own.
            if (string.IsNullOrEmpty(App.SaleOrder.CustomerPhone) && !string.IsNullOrEmpty(CustomerPhone))
            {
                App.SaleOrder.CustomerPhone = CustomerPhone;
            }

            if (string.IsNullOrEmpty(App.SaleOrder.CreatedBy)) App.SaleOrder.CreatedBy = App.TerminalUser.UserName;

            var so = string.Empty;
            IsBusy = true;
            so = await (new PrinozoCloudService()).PostSaleOrder(App.SaleOrder, false);
            IsBusy = false;
            // The server answer is treated as failure when empty or when it contains "error"
            // anywhere. A null result counts as empty.
            if (string.IsNullOrEmpty(so) || so.ToLower().Contains("error"))
            {
                DisplayTicketMessage.Invoke("Network issue! Unable to submit to database server::" + so);
            }
            else
            {
                // The server returns the order number with quotes around it, and these are
                // removed. For example, "\"A123\"" becomes "A123".
                _orderNumber = so.Replace("\"", "");
                App.SaleOrder.OrderNumber = _orderNumber;

                // Every app function runs the same checkout step. KIOSK_OrderOnly also shows the
                // order number and table, taken from the server copy that CheckoutOrder fetched.
                switch (App.AppFunction)
                {
                    case "POS":
                        {
                            await CheckoutOrder(App.SaleOrder, command);
                            break;
                        }
                    case "KIOSK":
                        {
                            await CheckoutOrder(App.SaleOrder, command);
                            break;
                        }
                    case "KIOSK_OrderOnly":
                        {
                            await CheckoutOrder(App.SaleOrder, command);
                            DisplayTicketMessage.Invoke("Order #: " + _orderNumber + Environment.NewLine + "Table: " + _myOrderToCheckout.TableName);
                            break;
                        }
                    default:
                        {
                            await CheckoutOrder(App.SaleOrder, command);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Completes a submitted order in this order: fetch the stored order by number, optionally
        /// print to the kitchen and save the result, add customer details, reset the local ticket,
        /// then optionally open payment. If the order number is empty, no fetch happens and
        /// _myOrderToCheckout keeps its earlier value.
        /// </summary>
        private async Task CheckoutOrder(SaleOrderDto saleOrderDto, string command)
        {
            var api = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            if (!string.IsNullOrEmpty(saleOrderDto.OrderNumber))
            {
                _myOrderToCheckout = await api.GetAsync("saleorders?ordernumber=" + saleOrderDto.OrderNumber);
            }

            if (_myOrderToCheckout != null)
            {
                // Kitchen printing is skipped for the exact "KIOSK" function, for quick-service
                // businesses and when no kitchen printer address is set.
                if (!App.AppFunction.Equals("KIOSK") && !App.BusinessType.Contains("QuickService") && !string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    // The print call returns the order object that is then saved back to the
                    // server with a fresh LastUpdate.
                    _myOrderToCheckout = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, _myOrderToCheckout, App.KitchenPrinterSmallFont);
                    try
                    {
                        _myOrderToCheckout.LastUpdate = DateTime.Now;
                        await api.PutAsync("saleorders", _myOrderToCheckout);
                    }
                    catch
                    {
                        // A failed save only shows a toast. Checkout carries on with the printed
                        // order.
                        deviceInfo.LongToast("Order #" + _myOrderToCheckout.OrderNumber + " has an updating issue");
                    }
                }

                // CustomerPhone is read before ResetOrder clears it. The looked-up reward points,
                // email and name are stored on the server copy used by payment.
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
                // Clears the shared order and the screen before navigating, so the next ticket
                // starts empty. Payment relies on _myOrderToCheckout, not on App.SaleOrder.
                ResetOrder();
                IsBusy = false;
                // Payment opens only when the command is exactly "CHECKOUT" and the app is not in
                // kiosk order-only mode.
                if (!App.AppFunction.Equals("KIOSK_OrderOnly") && command.Equals("CHECKOUT"))
                {
                    if (_myOrderToCheckout == null)
                    {
                        await Task.Delay(1000);
                    }
                    PushToSelectPayment.Invoke();
                }
            }
            else
            {
                IsBusy = false;
                DisplayNotification.Invoke("Something wrong. Ticket not submitted");
            }
        }

        public void ResetOrder()
        {
            // Replaces the shared order with a new empty one and zeroes both the base cart totals
            // and this screen's totals.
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
            // Setting these selections to null goes through their setters, which skip the order
            // updates when the value is null.
            SelectedGroupPeopleList = null;
            DiscountPercentage = 0;
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            // Tells the view to clear its phone entry, because that entry is not cleared by the
            // CustomerPhone binding reset alone.
            ClearCustomerPhoneBox.Invoke();
            SelectedTable = null;
            // Reloads tables. Outside kiosk and preset-table modes, this also clears App.TableId
            // and App.TableName.
            LoadTableTask = LoadTables();
        }

        internal int GetNumberOfGuest(SaleOrderDto so)
        {
            // A recorded guest count wins. Otherwise each distinct, non-empty seat location counts
            // as one guest.
            if (so.GuestCount > 0)
            {
                return so.GuestCount;
            }
            else
            {
                // Sorting puts equal locations next to each other, so a change of value marks a
                // new location. For example, "", "A", "A", "B" gives 2. Null and empty locations
                // are never counted.
                var items = so.SaleOrderItems.OrderBy(x => x.Location);
                var output = 0;
                string myLoc = string.Empty;
                foreach (var item in items)
                {
                    if (myLoc != item.Location && !string.IsNullOrEmpty(item.Location))
                    {
                        myLoc = item.Location;
                        output += 1;
                    }
                }
                return output;
            }
        }

        internal void ProcessAutoGratuity(decimal autoGratuityAmount)
        {

            if (App.SaleOrder.SaleOrderItems.Any())
            {
                decimal subTip = 0;

                foreach (var item in App.SaleOrder.SaleOrderItems)
                {

                    // Splits the gratuity across items in proportion to each item's pre-tax
                    // subtotal, rounded to cents. For example, a 10.00 gratuity on a 30.00 order
                    // with items of 10.00 and 20.00 gives 3.33 and 6.67. When the order subtotal is
                    // zero, each item's share is zero.
                    item.Tip = App.SaleOrder.SubtotalBeforeTax == 0 ? 0 : Math.Round((item.SubtotalBeforeTax / App.SaleOrder.SubtotalBeforeTax) * autoGratuityAmount, 2);
                    subTip += item.Tip;
                }

                // Rounding can leave a few cents over or under, and the first item absorbs the
                // difference. For example, 10.00 over three equal items gives 3.33 each, a total
                // of 9.99, so the first item becomes 3.34.
                var diffAmount = autoGratuityAmount - subTip;
                if (diffAmount != 0)
                {
                    App.SaleOrder.SaleOrderItems.First().Tip += diffAmount;
                }
            }
        }

        internal void ClearAutoGratuity()
        {
            // Sets every item's tip to zero. An order with no items is left untouched.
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
