/*
 * Lists the sale orders saved locally as pending, lets the user search and pick one, and supports
 * deleting an order or sending the selected one to the server. The constructor resolves the
 * card-payment, device-info and app-launch services. It builds the commands, sizes the list from
 * the screen, and loads the orders at once. OnLoadOrders turns each stored JSON row into a
 * SaleOrderDto and refills SaleOrders, and GetSaleOrder narrows that list into FilteredSaleOrders,
 * which the view binds to. The payment and tip text setters parse their input and keep TotalAmount
 * equal to PaymentAmount plus TipAmount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrineRex.Models;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Newtonsoft.Json;
using BrineRex.Payment;
using Autofac;

using Plugin.SimpleAudioPlayer;

namespace BrineRex
{
	public class Checkout2ViewModel : CartBaseViewModel
	{
		/// <summary>
		/// Callbacks the view assigns to show dialogs and navigate; the code invokes them without a
		/// null check, so invoking one that is still null throws a NullReferenceException.
		/// </summary>
		public Action<string> DisplayCheckoutConfirm;
		public Action<string, string> DisplayNotification;
		public Action DiplayScanCodePage;

        PrinozoDatabase sqliteDatabase = new PrinozoDatabase();
        JsonHelpers<SaleOrderDto> jsonHelper = new JsonHelpers<SaleOrderDto>();
        IDeviceInfo deviceInfo;
        IOpenAppService openApp;
        ICardPayment paymentService;
        /// <summary>
        /// Panel flags; the three Open commands keep at most one of them true at a time.
        /// </summary>
        private bool isAdjustTips; 
        private bool isVoid;
        private bool isRefund;
        private string searchTerm;
        private string terminalTransactionId;
        private string paymentAmountText;
        private string tipAmountText;
        decimal paymentAmount;
        decimal totalAmount;
        decimal refundAmount;
        List<SaleOrderDto> saleOrders;
        ObservableCollection<SaleOrderDto> filteredSaleOrders;
        SaleOrderDto selectedSaleOrder;
        string[] userList;

        public Checkout2ViewModel()
		{
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            openApp = DependencyService.Get<IOpenAppService>();

            Title = "* PENDING TICKETS";

            SaleOrders = new List<SaleOrderDto>();

            
            // Each Open command is a toggle: if its panel is already open, it closes it; otherwise
            // it opens it and closes the other two.
            OpenAdjustTipCommand = new Command(() => 
            {
                if (IsAdjustTips)
                {
                    IsAdjustTips = false; 
                    return;
                }
                IsAdjustTips = true; 
                IsRefund = false; 
                IsVoid = false; 
                
                return; 
            });
            OpenVoidCommand = new Command(() => 
            { 
                if (IsVoid)
                {
                    IsVoid = false; 
                    return; 
                }
                IsVoid = true; 
                IsAdjustTips = false;
                IsRefund = false; 

                return; 
            });
            OpenRefundCommand = new Command(() =>
            {
                if (IsRefund) 
                {
                    IsRefund = false; 
                    return; 
                }
                IsRefund = true;
                IsAdjustTips = false; 
                IsVoid = false;

                return; 
            });

            this.LoadOrdersCommand = new Command(this.OnLoadOrders);
            this.SelectSaleOrderCommand = new Command(this.OnSelectSaleOrder);
            this.ScanCodeCommand = new Command(this.OnScanCode);

            // Narrow screens get one column, e.g. a width of 720 gives 1 column and 1080 gives 2.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else
            {
                FlowListViewColumnCount = 2;
            }

            // Leaves 180 units for the rest of the page, e.g. a screen height of 800 gives 620.
            ScrollViewHeight = App.ScreenHeight - 180; 

            if(Device.RuntimePlatform == "UWP")
            {
                FlowListViewRowHeight = 220;
            } 
            else
            {
                FlowListViewRowHeight = 150;
            }
            

            // Loads in the constructor, so the lists are filled before the page first binds to
            // them.
            OnLoadOrders();
        }

        private void OnSelectSaleOrder(object obj)
        {
            // The SelectedSaleOrder setter ignores null, so once an order has been picked this
            // check stays true even if the view tries to clear the selection.
            if (SelectedSaleOrder != null)
            {
                DisplayCheckoutConfirm("Please select: ");
            }
        }

        private void OnScanCode(object obj)
        {
            DiplayScanCodePage();
        }

        internal void GetSaleOrder()
        {
            // An empty term restores the full list, a one-character term only shows a notice and
            // leaves the current filter as it is, and two or more characters run the search.
            if(string.IsNullOrEmpty(SearchTerm) == false)
            {
                if(SearchTerm.Length >= 2)
                {
                    // Order number must match exactly; customer name is a case-sensitive
                    // substring; pre-auth notes match whole text and pre-auth customer name is a
                    // substring, both case-insensitive. A null order number or customer name
                    // throws here; null pre-auth fields never match.
                    this.FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(SaleOrders.Where(x => x.OrderNumber.Equals(SearchTerm) || x.CustomerFullName.Contains(SearchTerm) || (x.PreAuthNotes ?? string.Empty).ToLower().Equals(SearchTerm.ToLower()) || (x.PreAuthCustomerName ?? string.Empty).ToLower().Contains(SearchTerm.ToLower())));
                }
                else
                {
                    DisplayNotification("Require at least 2 characters to search", "Clear text box to reset");                    
                }

            } else
            {
                this.FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(SaleOrders);
            }

        }

        /// <summary>
        /// Sends the selected order with a PUT to "SaleOrderOptions" and reports "Completed" only
        /// when the response text contains "Success"; otherwise the raw response follows the "Not
        /// Completed: " prefix.
        /// </summary>
        public async Task<string> SplitOrderByBySeat()
        {
            PrinozoApi<SaleOrderDto> api1 = new PrinozoApi<SaleOrderDto>();

            string result = await api1.PutAsync("SaleOrderOptions", SelectedSaleOrder);
            if (result.Contains("Success"))
            {
                return "Completed";
            }
            return "Not Completed: " + result;
        }


        
        public int FlowListViewColumnCount { get; set; }
        public int FlowListViewRowHeight { get; set; }

        public int ScrollViewHeight { get; set; }
        
        public bool IsAdjustTips
        {
            get { return isAdjustTips; }
            set { SetProperty(ref isAdjustTips, value); }
        }

        public bool IsVoid
        {
            get { return isVoid; }
            set { SetProperty(ref isVoid, value); }
        }
        public bool IsRefund
        {
            get { return isRefund; }
            set { SetProperty(ref isRefund, value); }
        }

        public string SearchTerm
        {
            get { return searchTerm; }
            set { SetProperty(ref searchTerm, value); }
        }
        
        public string TerminalTransactionId
        {
            get { return terminalTransactionId; }
            set { SetProperty(ref terminalTransactionId, value); }
        }

        public string PaymentAmountText
        {
            get { return paymentAmountText; }

            // Stores the raw text first and then parses it; text that fails to parse leaves n at
            // 0. For example, "12.50" with a tip of 2 gives TotalAmount 14.50, and "abc" gives a
            // PaymentAmount of 0.
            set 
            {
                decimal n = new decimal();

                SetProperty(ref paymentAmountText, value);

                decimal.TryParse(paymentAmountText, out n);
                PaymentAmount = n;

                TotalAmount = PaymentAmount + TipAmount;
            }
        }
        public string TipAmountText
        {
            get { return tipAmountText; }
            set 
            {
                decimal n = new decimal();

                SetProperty(ref tipAmountText, value);

                // Same parsing as for the payment; the total is recomputed from both amounts
                // whichever of the two texts changed.
                decimal.TryParse(TipAmountText, out n);
                TipAmount = n;

                TotalAmount = PaymentAmount + TipAmount;
            }
        }

        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set { SetProperty(ref paymentAmount, value); }
        }
        
        /// <summary>
        /// Plain auto-property, so a change raises no notification of its own; the view sees the
        /// tip only through TotalAmount.
        /// </summary>
        public decimal TipAmount { get; set; }

        public decimal TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        public decimal RefundAmount
        {
            get { return refundAmount; }
            set { SetProperty(ref refundAmount, value); }
        }


        public List<SaleOrderDto> SaleOrders
        {
            get { return saleOrders; }
            set { SetProperty(ref saleOrders, value); }
        }

        public ObservableCollection<SaleOrderDto> FilteredSaleOrders
        {
            get { return filteredSaleOrders; }
            set { SetProperty(ref filteredSaleOrders, value); }
        }

        public SaleOrderDto SelectedSaleOrder
        {
            get { return selectedSaleOrder; }
            // Null is dropped rather than stored, so the selection cannot be cleared through this
            // setter.
            set { if (value != null) { SetProperty(ref selectedSaleOrder, value); } }
        }


        public Command LoadOrdersCommand { get; private set; }
        public Command SelectSaleOrderCommand { get; private set; }
        public Command OpenAdjustTipCommand { get; private set; }
        public Command OpenVoidCommand { get; private set; }
        public Command OpenRefundCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }

        /// <summary>
        /// IsBusy brackets the reload so CancelOrder skips any delete requested while it runs.
        /// </summary>
        private void OnLoadOrders()
        {
            IsBusy = true;

            // The list is cleared and refilled in place, which raises no property change; the view
            // is refreshed only when FilteredSaleOrders is replaced below.
            SaleOrders.Clear();
            var ss = sqliteDatabase.GetPendingSaleOrders().ToList();

            foreach (var item in ss)
            {
                var saleOrderDto = jsonHelper.JsonDeserializer(item.JsonStringProperty);
                // Keeps the SQLite row id on the DTO so the order can later be found and deleted
                // locally.
                saleOrderDto.LocalId = item.ID;
                SaleOrders.Add(saleOrderDto);
            }
            // Rebuilding the filtered list shows every order again, even if a search term is still
            // in the text box.
            this.FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(SaleOrders);

            IsBusy = false;

        }

        /// <summary>
        /// Deletes the order, waits half a second, then reloads so the removed order disappears
        /// from the list.
        /// </summary>
        public async Task CancelPendingOrder(int orderId)
        {
            CancelOrder(orderId);

            await Task.Delay(500);

            OnLoadOrders();
        }

        internal void CancelOrder(int orderId)
        {
            // Returns at once while a load or another delete holds IsBusy, so that request is
            // dropped without any notice.
            if (IsBusy == true)
            {
                return;
            }

            IsBusy = true;

            // DeleteSaleOrder's return value is compared with 1: a result of 1 counts as success,
            // and any other number, including 0 when no row had that id, is reported as failed.
            if (sqliteDatabase.DeleteSaleOrder(orderId) == 1)
            {
                DisplayNotification("DELETE ORDER", "SUCCEED");
                
            } else
            {
                DisplayNotification("DELETE ORDER", "FAILED");
            }

            IsBusy = false;
        }

        public string[] UserList
        {
            get { return userList; }
            set { SetProperty(ref userList, value); }
        }
    }
}
