/*
 * Builds and submits the current ticket held in App.SaleOrder, which the view model shares with
 * the rest of the app. The constructor loads tables and pending orders and sets the pay-later and
 * checkout flags from App.AppFunction. LoadOrder then copies the shared order, its lines and
 * totals into bindable properties. Submitting either updates an existing order (PUT) or creates
 * one (POST). For checkout, it then fetches the created order by number before ResetOrder clears
 * the shared order. Each assignment to SaleOrder also pushes the balance due to the configured
 * customer display, so every path that changes totals ends by reassigning it.
 */
using BrineRex.DtoModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using BrineRex.Helpers;
using BrineRex.Models;
using BrineRex.Interfaces;

namespace BrineRex
{
    public class SaleOrderViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Callbacks the page must assign before the commands, removal prompts or submit methods
        /// run, because they are invoked without a null check.
        /// </summary>
        public Action<string> DisplayOrderThankYou;
        public Action<string> DisplayNotification;
        public Action DisplayOrderConfirm;
        public Action DisplayOrderAndCheckoutConfirm;
        public Action DisplayCheckoutConfirm;
        public Action<string> ConfirmRemoveSelectedSaleOrderItem;

        /// <summary>
        /// Resolved once per view model through DependencyService; used only when
        /// App.UseEloPaypoint is set.
        /// </summary>
        public IEloPaypointService eloPaypoint = DependencyService.Get<IEloPaypointService>();
        private PrinozoDatabase sqliteDatabase;

        #region Public Fields
        /// <summary>
        /// Holds the order fetched back after submit-and-checkout, with customer details filled in,
        /// so it outlives ResetOrder for the checkout step that DisplayCheckoutConfirm starts.
        /// </summary>
        public SaleOrderDto _myOrderToCheckout;
        private decimal itemCount;
        private ObservableCollection<SaleOrderDto> saleOrderList;
        private SaleOrderDto selectedSaleOrder;
        private SaleOrderDto saleOrder;
        private ObservableCollection<SaleOrderItemDto> saleorderItems;
        private SaleOrderItemDto selectedSaleOrderItem;
        private string customerPhone;
        private string customerName;
        private ObservableCollection<TableDto> tableList;
        private TableDto selectedTable;

        private ObservableCollection<ProviderDto> providerList;
        private ProviderDto selectedProvider;
        private string selectedTerminal;

        #endregion



        public SaleOrderViewModel()
        {
            sqliteDatabase = new PrinozoDatabase();
            Title = "TICKET DETAILS";
            // Gives setters that run during loading a non-null order to write to, and
            // CanSubmitOrder something to read, before LoadOrder swaps in App.SaleOrder.
            SaleOrder = new SaleOrderDto();

            // Async void: it runs until its first await, so the table and order lists may still be
            // loading when the constructor returns.
            LoadTablesAndPendingOrders();
            SubmitOrderCommand = new Command(OnTapSubmitOrder, CanSubmitOrder);
            SubmitOrderAndCheckoutCommand = new Command(OnTapSubmitOrderAndCheckout, CanSubmitOrder);

            // Maps the app mode to which buttons apply, e.g. "POS_OrderOnly" allows pay later but
            // no checkout, "CHECK_IN" allows neither, and any unlisted mode allows both.
            switch (App.AppFunction)
            {
                case "POS":
                    IsPayLater = true;
                    IsCheckoutEnable = true;
                    break;
                case "POS_OrderOnly":
                    IsPayLater = true;
                    IsCheckoutEnable = false;
                    break;
                case "POS_CheckoutOnly":
                    IsPayLater = false;
                    IsCheckoutEnable = true;
                    break;
                case "KIOSK_OrderOnly":
                    IsPayLater = true;
                    IsCheckoutEnable = false;
                    break;
                case "KIOSK_CheckoutOnly":
                    IsPayLater = false;
                    IsCheckoutEnable = true;
                    break;
                case "CHECK_IN":
                    IsPayLater = false;
                    IsCheckoutEnable = false;
                    break;
                default:
                    IsPayLater = true;
                    IsCheckoutEnable = true;
                    break;
            }
            // A width of exactly 720 counts as a phone and shows the item list; 721 or more hides
            // it.
            if (App.ScreenWidth <= 720)
            {
                //phone size, justify the tabletlist to view the order
                IsItemListVisible = true;
            }
            else
            {
                //tablet size
                IsItemListVisible = false;
            }


            LoadOrder();

        }

        /// <summary>
        /// Async void, so callers do not wait for the customer lookup; the item list and totals are
        /// set only after that lookup finishes.
        /// </summary>
        private async void LoadOrder()
        {
            SaleOrder = App.SaleOrder;
            // A found customer supplies the name and adds their email to the shared order;
            // otherwise the name stored on the order itself is shown.
            if (App.SaleOrder != null &&
                !string.IsNullOrWhiteSpace(App.SaleOrder.CustomerPhone))
            {
                CustomerPhone = App.SaleOrder.CustomerPhone;

                //get customer name
                var _customer = await GetCustomerAsync(CustomerPhone);
                if (_customer != null)
                {
                    App.SaleOrder.CustomerEmailAddress = _customer.EmailAddress;
                    CustomerName = _customer.FullName;
                }
                else
                {
                    CustomerName = App.SaleOrder.CustomerFullName;
                }
            }

            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SaleOrder.SaleOrderItems);

            CartQuantity = App.SaleItemQuantity;
            CartSubTotal = App.SaleOrder.SubtotalBeforeTax;
            CartSaleTax = App.SaleOrder.SaleTax;
            CartGrandTotal = App.SaleOrder.GrandTotal;

            // The predicates read SaleOrder, which was just replaced, so the buttons' enabled
            // state must be re-evaluated.
            SubmitOrderCommand.ChangeCanExecute();
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            PrinozoApi<CustomerDto> api = new PrinozoApi<CustomerDto>();
            // The phone is appended to the route as given, with no encoding.
            var _customer = await api.GetAsync("customers/" + phone);
            return _customer;
        }

        private async void LoadTablesAndPendingOrders()
        {
            // The prefix test ignores case, so "kiosk_OrderOnly" also matches. Kiosk or
            // preset-table mode offers only the one configured table and loads no pending orders.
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
                SelectedTable = TableList.Where(x => x.Id == App.TableId).FirstOrDefault();
            }
            else
            {
                // Tables load before pending orders because selecting a pending order looks its
                // table up in TableList.
                await ExecuteLoadTables();
                await ExecuteLoadPendingOrders();
            }

        }

        #region SetLaterCommand
        private void OnTapSubmitOrder(object obj)
        {
            DisplayOrderConfirm();
        }

        private void OnTapSubmitOrderAndCheckout(object obj)
        {
            DisplayOrderAndCheckoutConfirm();
        }

        private bool CanSubmitOrder(object obj)
        {
            // Both must be positive, e.g. three items with a grand total of 0 keeps the submit
            // buttons disabled.
            return SaleOrder.ItemCount > 0 && SaleOrder.GrandTotal > 0;

        }
        public void ResetOrder()
        {
            // Replaces the shared order rather than clearing it, so any object still holding the
            // old order keeps its contents.
            App.SaleOrder = new SaleOrderDto();
            App.SaleItemQuantity = 0;
            CartQuantity = 0;
            CartSubTotal = 0;
            CartSaleTax = 0;
            CartGrandTotal = 0;
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();

            // Assigning through the property also resets the customer display to the new order's
            // balance due.
            SaleOrder = App.SaleOrder;
            SelectedSaleOrder = null;
            CustomerPhone = string.Empty;
            CustomerName = string.Empty;

            SubmitOrderCommand.ChangeCanExecute();
            SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }
        internal async void OnSubmitOrder()
        {
            // A chosen pending order's Id makes this an update of that order; with no selection,
            // Id 0 makes it a new order.
            if (SelectedSaleOrder != null)
            {
                SaleOrder.Id = SelectedSaleOrder.Id;
            }
            else
            {
                SaleOrder.Id = 0;
            }

            if (!string.IsNullOrEmpty(SelectedTerminal))
            {
                SaleOrder.TerminalId = SelectedTerminal;
            }

            if (SelectedTable != null)
            {
                SaleOrder.TableId = SelectedTable.Id;
                SaleOrder.TableName = SelectedTable.Name;
            }
            SaleOrder.CustomerPhone = CustomerPhone;
            SaleOrder.CreatedBy = App.UserName;
            SaleOrder.OrderDate = DateTime.Now;

            //Updating the saleorder
            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            string resultMessage = string.Empty;
            // Id above zero sends a PUT, otherwise a POST; either way the response text is what
            // gets checked below.
            if (SaleOrder.Id > 0)
            {
                resultMessage = await api.PutAsync("saleorders", SaleOrder);
            }
            else
            {
                resultMessage = await api.PostAsync("saleorders", SaleOrder);
            }
            IsBusy = false;

            // Any response containing "error" in any case is shown as is and the order is kept for
            // retry; otherwise a response of 1042 with table T5 shows "Order #: 1042", a newline,
            // then "Table: T5", and the ticket is cleared.
            if(resultMessage.ToLower().Contains("error"))
                DisplayOrderThankYou(resultMessage);
            else
            {
                string additionalInfo = string.Concat("Order #: " + resultMessage, Environment.NewLine, "Table: " + SaleOrder.TableName);
                DisplayOrderThankYou(additionalInfo);
                ResetOrder();
            }
        }

        /// <summary>
        /// Same preparation and PUT/POST as OnSubmitOrder, but a successful submit continues into
        /// checkout instead of just showing the order number.
        /// </summary>
        internal async void OnSubmitOrderAndCheckout()
        {
            if (SelectedSaleOrder != null)
            {
                SaleOrder.Id = SelectedSaleOrder.Id;
            }
            else
            {
                SaleOrder.Id = 0;
            }

            if (!string.IsNullOrEmpty(SelectedTerminal))
            {
                SaleOrder.TerminalId = SelectedTerminal;
            }

            if (SelectedTable != null)
            {
                SaleOrder.TableId = SelectedTable.Id;
                SaleOrder.TableName = SelectedTable.Name;
            }
            SaleOrder.CustomerPhone = CustomerPhone;
            SaleOrder.CreatedBy = App.UserName;
            SaleOrder.OrderDate = DateTime.Now;


            //Updating the saleorder
            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            string resultMessage = string.Empty;
            if (SaleOrder.Id > 0)
            {
                resultMessage = await api.PutAsync("saleorders", SaleOrder);
            }
            else
            {
                resultMessage = await api.PostAsync("saleorders", SaleOrder); //returns an Order number
            }
            IsBusy = false;

            if (resultMessage.ToLower().Contains("error"))
                DisplayOrderThankYou(resultMessage);
            else
            {
                // The response is the order number with surrounding double quotes, which are
                // stripped before it is used as a query value.
                var _order = resultMessage.Replace("\"","");
                _myOrderToCheckout = await api.GetAsync("saleorders?ordernumber=" + _order);
                if (_myOrderToCheckout != null)
                {
                    // The lookup must happen before ResetOrder, which empties CustomerPhone.
                    var _customer = await GetCustomerAsync(CustomerPhone);
                    if (_customer != null)
                    {
                        _myOrderToCheckout.CustomerRewardPoints = _customer.RewardPoints;
                        _myOrderToCheckout.CustomerEmailAddress = _customer.EmailAddress;
                        _myOrderToCheckout.CustomerFirstName = _customer.FirstName;
                        _myOrderToCheckout.CustomerLastName = _customer.LastName;
                    }

                    // Clears the ticket first so that the checkout step works only from
                    // _myOrderToCheckout.
                    ResetOrder();
                    DisplayCheckoutConfirm();
                }
                else
                {
                    DisplayNotification("Something wrong. Ticket not submitted");
                }
            }
        }
        #endregion
        #region Properties
        public decimal ItemCount
        {
            get
            {
                return itemCount;
            }

            set
            {
                SetProperty(ref itemCount, value);
            }
        }
        public bool IsPayLater { get; set; }
        public bool IsCheckoutEnable { get; set; }


        public ObservableCollection<SaleOrderDto> SaleOrderList
        {
            get { return saleOrderList; }

            set { SetProperty(ref saleOrderList, value); }
        }
        public SaleOrderDto SelectedSaleOrder
        {
            get { return selectedSaleOrder; }
            // Picking a pending order also selects its table when TableList contains that table's
            // Id; otherwise the current table is kept.
            set
            {
                SetProperty(ref selectedSaleOrder, value);

                if (selectedSaleOrder != null)
                {
                    var _table = TableList.Where(x => x.Id == selectedSaleOrder.TableId).FirstOrDefault();
                    if (_table != null)
                        SelectedTable = _table;
                }
            }
        }
        public SaleOrderDto SaleOrder
        {
            get
            {
                return saleOrder;
            }
            // Expects a non-null order, since every display branch reads BalanceDue. The elo
            // display is independent of the other two; exactly one of the POSX or HPCFD branches
            // runs on each assignment.
            set
            {
                SetProperty(ref saleOrder, value);

                if (App.UseEloPaypoint)
                {
                    eloPaypoint.ShowCustomerDisplay("Balance due:", string.Format("{0:c}", saleOrder.BalanceDue));

                }

                if (App.UsePOSX)
                {
                    VFDService.Print("Balance due:", string.Format("{0:c}", saleOrder.BalanceDue));
                    VFDdata data = new VFDdata();
                    data.type = "text";
                    data.title = "Sale Order";
                    data.content = string.Format("Due: {0:c}", saleOrder.BalanceDue);
                    VFDService.PrintViceLCD(data);
                }
                else //HPCFDData
                {
                    HPCFDdata hpcfdData = new HPCFDdata();
                    hpcfdData.ScreenName = "Order";
                    hpcfdData.CompanyName = App.BusinessName;
                    hpcfdData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                    hpcfdData.Name = "SALE ORDER";
                    hpcfdData.Amount = saleOrder.BalanceDue;
                    // The QR data is the store key followed directly by today's date text.
                    hpcfdData.QRCodeData = $"{App.StoreKey}{DateTime.Today}";

                    HPCFDService.PrintHPCDF(hpcfdData);
                }
            }
        }
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleorderItems; }

            set { SetProperty(ref saleorderItems, value); }
        }
        public SaleOrderItemDto SelectedSaleOrderItem
        {
            get { return selectedSaleOrderItem; }
            // Selecting a line acts as a removal request: the page is asked to confirm, using the
            // line's NameNotes.
            set
            {
                SetProperty(ref selectedSaleOrderItem, value);
                if (value != null)
                {
                    ConfirmRemoveSelectedSaleOrderItem(SelectedSaleOrderItem.NameNotes);
                    
                }
            }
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

        public ObservableCollection<TableDto> TableList
        {
            get { return tableList; }
            set { SetProperty(ref tableList, value); }
        }
        public TableDto SelectedTable
        {
            get { return selectedTable; }
            // Writes the table into the current SaleOrder immediately, so a later SaleOrder
            // replacement drops it unless it is set again.
            set
            {
                SetProperty(ref selectedTable, value);
                if (value != null)
                {
                    SaleOrder.TableId = value.Id;
                    SaleOrder.TableName = value.Name;
                }
            }
        }


        public ObservableCollection<ProviderDto> ProviderList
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
        public string SelectedTerminal
        {
            get { return selectedTerminal; }
            set
            {
                SetProperty(ref selectedTerminal, value);
            }
        }


        bool isItemListVisible;
        public bool IsItemListVisible
        {
            get { return isItemListVisible; }
            set { SetProperty(ref isItemListVisible, value); }
        }


        #endregion

        #region Commands
        public Command SubmitOrderCommand { get; private set; }
        public Command SubmitOrderAndCheckoutCommand { get; private set; }


        Command loadItemCommand;
        public Command LoadItemsCommand
        {
            // Created lazily on first access and reused afterwards.
            get { return loadItemCommand ?? (loadItemCommand = new Command(() => UpdateSaleOrderItems())); }
        }

        #endregion

        #region CartBaseViewModel

        /// <summary>
        /// The IsBusy guard drops the call if a load or another refresh is still running. Each line
        /// recomputes its own values before quantities are summed, so the cart quantity reflects
        /// the updated lines.
        /// </summary>
        internal void UpdateSaleOrderItems()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            foreach (var item in SaleOrder.SaleOrderItems)
            {
                item.ComputeValues();
            }

            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SaleOrder.SaleOrderItems);

            var _itemQuantity = SaleOrderItems.Sum(x => x.Quantity);
            App.SaleItemQuantity = _itemQuantity;
            CartQuantity = _itemQuantity;
            CartSaleTax = App.SaleOrder.SaleTax;
            CartSubTotal = App.SaleOrder.SubtotalBeforeTax;
            CartGrandTotal = App.SaleOrder.GrandTotal;
            // Reassigned to push the refreshed balance due to the customer display.
            SaleOrder = App.SaleOrder;
            IsBusy = false;
        }

        /// <summary>
        /// Removes the selected line itself, so the line removed from the order is the same one
        /// removed from the screen list.
        /// </summary>
        public void RemoveSaleOrderItem()
        {
            var _order = App.SaleOrder.SaleOrderItems.Where(x => x == SelectedSaleOrderItem).FirstOrDefault();
            if (_order != null)
            {
                App.SaleOrder.SaleOrderItems.Remove(_order);
                // The quantity is re-summed from the remaining lines; the totals are read back
                // from the shared order afterwards.
                App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                SaleOrderItems.Remove(SelectedSaleOrderItem);

                CartQuantity = App.SaleItemQuantity;
                CartSubTotal = App.SaleOrder.SubtotalBeforeTax;
                CartSaleTax = App.SaleOrder.SaleTax;
                CartGrandTotal = App.SaleOrder.GrandTotal;

                SaleOrder = App.SaleOrder;

                // Removing the last line can drop ItemCount or GrandTotal to zero, disabling the
                // submit buttons.
                SubmitOrderCommand.ChangeCanExecute();
                SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            }
        }

        #endregion

        #region ExecuteLoaders

        async Task ExecuteLoadTables()
        {
            try
            {
                // Only the first cached row is used; its JsonStringProperty holds the whole table
                // list as JSON.
                var _firstTable = sqliteDatabase.GetAllTables().FirstOrDefault();
                if (_firstTable == null) //check first if table exist, do an api call if null
                {
                    //get from web service
                    _firstTable = await new PrinozoCloudService().GetTables();
                    // Caches the downloaded row so later loads skip the web call.
                    sqliteDatabase.SaveTable(_firstTable);
                }

                JsonHelpers<List<TableDto>> _jsonHelpder = new JsonHelpers<List<TableDto>>();
                List<TableDto> _items = _jsonHelpder.JsonDeserializer(_firstTable.JsonStringProperty);

                TableList = new ObservableCollection<TableDto>(_items);
            }
            catch
            {
                // Any failure, including bad JSON or a failed download, leaves a single inactive,
                // occupied placeholder with Id 0 so the list is never empty.
                TableList = new ObservableCollection<TableDto>(new List<TableDto>()
                { new TableDto() { Name = "No Table Found", Active = false, Id = 0, IsOccupied = true } });
            }

        }

        async Task ExecuteLoadProviders()
        {
            try
            {
                PrinozoApi<List<ProviderDto>> _api = new PrinozoApi<List<ProviderDto>>();
                var _result = await _api.GetAsync("providers");
                // An empty result leaves ProviderList as it was.
                if (_result.Count > 0)
                {
                    ProviderList = new ObservableCollection<ProviderDto>(_result);
                }
            }
            catch
            {
                ProviderList = new ObservableCollection<ProviderDto>(new List<ProviderDto>()
                { new ProviderDto() { Name = "No Server Found" , Phone = ""} });
            }

        }



        async Task ExecuteLoadPendingOrders()
        {
            // Skips the call while another busy operation runs, so the pending list may simply not
            // load.
            if (IsBusy)
                return;

            IsBusy = true;

            var error = false;

            try
            {
                PrinozoApi<List<SaleOrderDto>> api = new PrinozoApi<List<SaleOrderDto>>();
                var _orders = await api.GetAsync("saleorders");
                // The "New Ticket" entry at index 0 lets the user pick a fresh ticket from the
                // same list; it carries only an order number.
                _orders.Insert(0, new SaleOrderDto() { OrderNumber = "New Ticket" });

                SaleOrderList = new ObservableCollection<SaleOrderDto>(_orders);
            }
            catch (Exception)
            {
                error = true;
            }

            if (error)
            {
                // The alert is raised through a newly created page.
                var page = new ContentPage();
                page.DisplayAlert("Error", "Unable to load tickets.", "OK");
            }

            IsBusy = false;
        }
        #endregion
    }
}
