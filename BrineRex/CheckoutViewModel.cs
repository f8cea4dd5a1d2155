/*
 * Backs the pending-tickets screen. It fetches open sale orders from the store server through
 * PrinozoApi and narrows them into FilteredSaleOrders for display. It also runs server actions on
 * a chosen order: combining two orders, splitting by seat, cancelling, changing status and closing
 * the balance as a coupon payment. Most actions read SelectedSaleOrder, so the view must set it
 * first, and many end by reloading the list through ExecuteLoadOrders. The view supplies the
 * DisplayCheckoutConfirm, DisplayNotification and DiplayScanCodePage delegates, which are invoked
 * without null checks. The three toggle commands switch one of the adjust-tip, void and refund
 * modes on while clearing the other two.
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
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrineRex
{
    /// <summary>
    /// View model for the ticket list, amount entry and order actions; the inherited SetProperty
    /// raises change notifications for the bound properties below.
    /// </summary>
    public class CheckoutViewModel : CartBaseViewModel
    {
        public int FlowListViewColumnCount { get; set; }
        public int FlowListViewRowHeight { get; set; }
        public int ScrollViewHeight { get; set; }
        /// <summary>
        /// Assigned by the view; OnSelectSaleOrder, SetSO, ProcessCouponPayment and OnScanCode call
        /// these directly, so they must be set before those paths run.
        /// </summary>
        public System.Action<string> DisplayCheckoutConfirm;
        public System.Action<string, string> DisplayNotification;
        public System.Action DiplayScanCodePage;

        PrinozoDatabase sqliteDatabase;
        readonly ICardPayment paymentService;
        private readonly IDeviceInfo deviceInfo;
        private readonly IOpenAppService openApp;

        /// <summary>
        /// First and second orders picked for a combine; SetSO fills them in turn and clears both
        /// once a combine request has been sent.
        /// </summary>
        public SaleOrderDto so1;
        public SaleOrderDto so2;

        /// <summary>
        /// When non-empty, ExecuteLoadOrders shows only orders whose CustomerKeyString contains
        /// this key.
        /// </summary>
        private string _customerKey;
        /// <summary>
        /// Resolves the card-payment, device and app services, wires the commands and sizes the
        /// list layout from the screen. It does not load orders; LoadOrdersCommand or OnLoadOrders
        /// must be triggered for that.
        /// </summary>
        public CheckoutViewModel(string customerKey = "")
        {
            sqliteDatabase = new PrinozoDatabase();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            openApp = DependencyService.Get<IOpenAppService>();

            Title = "PENDING TICKETS";
            SaleOrders = new List<SaleOrderDto>();

            _customerKey = customerKey;
            // Pressing an active mode turns only that mode off; pressing an inactive one turns it
            // on and clears the other two, so no two modes are left on together by these commands.
            OpenAdjustTipCommand = new Command(() =>
            {
                if (IsAdjustTips)
                {
                    IsAdjustTips = false;
                } else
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

            LoadOrdersCommand = new Command(OnLoadOrders);
            SelectSaleOrderCommand = new Command(OnSelectSaleOrder);
            ScanCodeCommand = new Command(OnScanCode);

            so1 = null;
            so2 = null;

            // Narrow screens get one column, wider ones two; for example, a width of 720 gives 1
            // and 1080 gives 2.
            if (App.ScreenWidth <= 720)
                FlowListViewColumnCount = 1;
            else
                FlowListViewColumnCount = 2;

            // Leaves 180 units of screen height for surrounding content; a 1280-high screen gives
            // a 1100-high scroll area.
            ScrollViewHeight = App.ScreenHeight - 180;

            // UWP rows are drawn taller (220) than on other platforms (150).
            if (Device.RuntimePlatform == "UWP")
            {
                FlowListViewRowHeight = 220;
            }
            else
            {
                FlowListViewRowHeight = 150;
            }

        }

        /// <summary>
        /// Asks the view for a confirmation choice only while an order is selected; with nothing
        /// selected the command does nothing.
        /// </summary>
        void OnSelectSaleOrder(object obj)
        {
            if (SelectedSaleOrder != null)
                DisplayCheckoutConfirm("Please select: ");
        }

        void OnScanCode(object obj)
        {
            DiplayScanCodePage();
        }

        /// <summary>
        /// Filters SaleOrders by SearchTerm. It first matches order numbers that contain the term,
        /// and only if none match does it try table names. An empty term shows every order.
        /// String.Contains here is case-sensitive, so "t1" will not match a table named "T1".
        /// </summary>
        internal void GetSaleOrder()
        {
            if (!string.IsNullOrEmpty(SearchTerm))
            {

                FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(SaleOrders.Where(x=> x.OrderNumber.Contains(SearchTerm)));

                if (!FilteredSaleOrders.Any())
                {
                    try
                    {
                        // Orders without a table name are skipped so Contains is never called on a
                        // null name.
                        FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(
                        SaleOrders.Where(x => !string.IsNullOrEmpty(x.TableName) && x.TableName.Contains(searchTerm))
                    );
                    }
                    catch
                    {
                        FilteredSaleOrders = new ObservableCollection<SaleOrderDto>();
                    }
                }
            }
            else
            {
                FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(SaleOrders);
            }
        }

        /// <summary>
        /// Call with 1 to store the current selection as the first order. Any other number stores
        /// it as the second and, once both are set, sends the combine request. The request carries
        /// both ids, the user name and local time in 12-hour "MM/dd/yyyy hh:mm:ss tt" form. Success
        /// is judged only by whether the response text contains the first order's number.
        /// </summary>
        public async void SetSO(int number)
        {
            if (number == 1) 
            { 
                so1 = SelectedSaleOrder;                
                SelectedSaleOrder = null;
            }
            else
            {
                so2 = SelectedSaleOrder;

                if (so1 != null && so2 != null)
                {
                    PrinozoApi<string> api = new PrinozoApi<string>();
                    string str = await api.GetAsync(string.Format("SaleOrderOptions?saleOrderId1={0}&saleOrderId2={1}&userName={2}&createTime={3}", 
                                                                    so1.Id, so2.Id, App.TerminalUser.UserName, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt")));
                    
                    if (str != null && str.Contains(so1.OrderNumber))
                        DisplayNotification("Order Combine Completed", "Order #" + str);
                    else
                        DisplayNotification("Order Combine Failed", "Ticket/Order not qualified");

                    // Both slots are cleared whatever the outcome, so the next combine starts from
                    // a fresh first pick, and the list is reloaded to show the merged result.
                    so1 = null;
                    so2 = null;
                    OnLoadOrders();
                }
            }

        }

        /// <summary>
        /// Serverless mode has no store server to ask, so no load happens there. Being async void,
        /// callers cannot await the reload or catch its errors.
        /// </summary>
        public async void OnLoadOrders()
        {
            if (App.AppFunction != "POS_ServerLess")
            {
                await ExecuteLoadOrders();
            }
        }

        private bool isAdjustTips;
        public bool IsAdjustTips
        {
            get { return isAdjustTips; }
            set { SetProperty(ref isAdjustTips, value); }
        }

        private bool isVoid;
        public bool IsVoid
        {
            get { return isVoid; }
            set { SetProperty(ref isVoid, value); }
        }

        private bool isRefund;
        public bool IsRefund
        {
            get { return isRefund; }
            set { SetProperty(ref isRefund, value); }
        }

        private string searchTerm;
        public string SearchTerm
        {
            get { return searchTerm; }
            set { SetProperty(ref searchTerm, value); }
        }

        private string terminalTransactionId;
        public string TerminalTransactionId
        {
            get { return terminalTransactionId; }
            set { SetProperty(ref terminalTransactionId, value); }
        }

        /// <summary>
        /// Parses the entered text and recomputes the total. Unparsable text yields 0 because
        /// TryParse sets the output to its default on failure. For example, "12.50" with a tip of 2
        /// gives TotalAmount 14.50. Parsing follows the current culture's number format.
        /// </summary>
        private string paymentAmountText;
        public string PaymentAmountText
        {
            get {
                return paymentAmountText;
            }
            set { 
                SetProperty(ref paymentAmountText, value);
                decimal paymentResult = default;
                decimal.TryParse(paymentAmountText, out paymentResult);
                PaymentAmount = paymentResult;
                TotalAmount = PaymentAmount + TipAmount;
            }
        }

        private string tipAmountText;
        public string TipAmountText
        {
            get { return tipAmountText; }
            // Same parse-and-total rule as PaymentAmountText; for example, "abc" sets TipAmount to
            // 0 and TotalAmount to PaymentAmount alone.
            set {
                SetProperty(ref tipAmountText, value);
                decimal tipResult = default;
                decimal.TryParse(TipAmountText, out tipResult);
                TipAmount = tipResult;
                TotalAmount = PaymentAmount + TipAmount;
            }
        }

        private decimal paymentAmount;
        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set { SetProperty(ref paymentAmount, value); }
        }

        /// <summary>
        /// Plain auto-property without change notification; it is set through TipAmountText.
        /// </summary>
        public decimal TipAmount { get; set; }

        private decimal totalAmount;
        public decimal TotalAmount
        {
            get { 
                return totalAmount; 
            }
            set { SetProperty(ref totalAmount, value); }
        }

        private decimal refundAmount;
        public decimal RefundAmount
        {
            get { return refundAmount; }
            set { SetProperty(ref refundAmount, value); }
        }

        /// <summary>
        /// Full list from the last successful load; FilteredSaleOrders is the bound, narrowed view
        /// of it.
        /// </summary>
        private List<SaleOrderDto> saleOrders;
        public List<SaleOrderDto> SaleOrders
        {
            get { return saleOrders; }
            set { SetProperty(ref saleOrders, value); }
        }

        private ObservableCollection<SaleOrderDto> filteredSaleOrders;
        public ObservableCollection<SaleOrderDto> FilteredSaleOrders
        {
            get { return filteredSaleOrders; }
            set { SetProperty(ref filteredSaleOrders, value); }
        }

        private SaleOrderDto selectedSaleOrder;
        public SaleOrderDto SelectedSaleOrder
        {
            get { return selectedSaleOrder; }
            // Null assignments are ignored, so the selection keeps its last order until another
            // non-null order is assigned.
            set
            {
                if (value != null)
                    SetProperty(ref selectedSaleOrder, value);
            }
        }

        public Command LoadOrdersCommand { get; private set; }
        public Command SelectSaleOrderCommand { get; private set; }
        public Command OpenAdjustTipCommand { get; private set; }
        public Command OpenVoidCommand { get; private set; }
        public Command OpenRefundCommand { get; private set; }
        public Command ScanCodeCommand { get; private set; }

        /// <summary>
        /// Fetches orders and rebuilds FilteredSaleOrders. Supervisors, or all cashiers when
        /// CashiersSeeAll is set, receive every order; others receive only their own. The filters
        /// then apply in priority order: customer key first, then today-only for salon businesses,
        /// otherwise no filter. IsBusy is cleared after both the success and failure paths.
        /// </summary>
        async Task ExecuteLoadOrders()
        {
            IsBusy = true;

            try
            {
                PrinozoApi<List<SaleOrderDto>> api = new PrinozoApi<List<SaleOrderDto>>();

                if (App.TerminalUser.IsSupervisor || App.CashiersSeeAll)
                {
                    SaleOrders = await api.GetAsync("saleorders");
                }
                else
                {
                    SaleOrders = await api.GetAsync("saleorders?userName=" + App.TerminalUser.UserName + "&showAll=false");
                }


                if (!string.IsNullOrEmpty(_customerKey))
                {
                    var CustomerSaleOrders = SaleOrders.Where(x => !string.IsNullOrEmpty(x.CustomerKeyString) && x.CustomerKeyString.Contains(_customerKey)).ToList();
                    FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(CustomerSaleOrders);
                }
                else
                {
                    if (App.BusinessType.Contains("Salon"))
                    {
                        // DateTime.Today is local midnight, so an order dated 9:00 today is kept
                        // while one from 23:59 yesterday is dropped.
                        var TodaySaleOrders = SaleOrders.Where(x => x.OrderDate >= DateTime.Today).ToList();
                        FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(TodaySaleOrders);
                    }
                    else
                    {
                        FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(SaleOrders);
                    }
                }
            }
            catch (Exception ex)
            {
                // When offline the previous lists are kept and only a toast is shown; with a
                // connection present, the lists are emptied so stale tickets are not shown after a
                // server error.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    deviceInfo.LongToast("Internet disconnected");
                }
                else
                {
                    SaleOrders = new List<SaleOrderDto>();
                    FilteredSaleOrders = new ObservableCollection<SaleOrderDto>();
                    deviceInfo.LongToast("Unable to load tickets: " + ex.Message);
                }
            }

            IsBusy = false;
        }

        /// <summary>
        ///  API Cancel order
        /// </summary>
        public async Task CancelPendingOrder(long orderId)
        {
            // Deletes the order, pauses one second, then reloads the list; any exception from the
            // reload reaches the caller.
            await ExecuteCancelOrder(orderId);
            await Task.Delay(1000);
            await ExecuteLoadOrders();
        }

        /// <summary>
        /// Sends the selected order to the split endpoint. It returns "Completed" when the response
        /// contains "Success"; otherwise it returns the raw response prefixed with "Not Completed:
        /// ".
        /// </summary>
        public async Task<string> SplitOrderByBySeat()
        {
            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            string result = await api.PutAsync("SaleOrderOptions", SelectedSaleOrder);

            if (result.Contains("Success"))
                return "Completed";

            return "Not Completed: " + result;
        }

        /// <summary>
        /// sale order cancel
        /// </summary>
        internal async Task ExecuteCancelOrder(long orderId)
        {
            // A cancel requested while another busy operation is running is dropped without any
            // message.
            if (IsBusy)
                return;

            IsBusy = true;
            string response = string.Empty;

            try
            {
                PrinozoApi<string> api = new PrinozoApi<string>();
                response = await api.DeleteAsync(string.Format("saleorders/{0}", orderId));
                // The log line reads SelectedSaleOrder, so a selection must exist; if it does not,
                // the exception is caught below and shown as an error toast after the delete
                // request has already been sent.
                await LogHelpers.PostLogAsync("** Cancelled order #" + SelectedSaleOrder.OrderNumber);
                deviceInfo.ShortToast("Server response: " + response);
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast("Error: " + ex.Message);
            }

            IsBusy = false;

        }

        /// <summary>
        /// Coupon payment
        /// </summary>
        /// <param name="saleOrder"></param>
        internal async void ProcessCouponPayment(SaleOrderDto saleOrder)
        {
            // Closes the order's whole balance as a coupon payment: amount and tender both equal
            // BalanceDue, and change is zero. The server is treated as accepting it when its
            // response contains the selected order's number. Otherwise the view is shown the order
            // number, the amount in currency format and the response. The list is reloaded on
            // either outcome.
            try
            {

                var payment = new PaymentDto();
                payment.TerminalId = App.UserName;
                payment.UserTrace = App.TerminalUser.UserName;
                payment.OperatorId = App.TerminalUser.UserName;
                payment.OrderId = SelectedSaleOrder.Id;
                payment.Amount = saleOrder.BalanceDue;
                payment.Tender = saleOrder.BalanceDue;
                payment.Change = Decimal.Zero;
                payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
                payment.PaymentMethod = "Coupon";
                payment.PaymentType = "Sale";
                payment.Ref = "User force close";
                payment.ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
                payment.ServerTime = DateTime.Now.ToString("hh:mm:ss tt");
                payment.Time = DateTime.Now.ToString();
                payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();

                var api = new PrinozoApi<PaymentDto>();

                string apiResult = String.Empty;

                // A connection failure only shows a toast here, so execution continues to the
                // result check below instead of leaving the method.
                try
                {
                    apiResult = await api.PostAsync("payments", payment);
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Unable to connect store server: " + ex.Message);
                }



                string msgResult = string.Empty;
                var orderId = SelectedSaleOrder.Id;

                if (apiResult.Contains(SelectedSaleOrder.OrderNumber.ToString()))
                    msgResult = "Payment completed";
                else
                {
                    msgResult = apiResult;

                    string msg = "Order #" + SelectedSaleOrder.OrderNumber +
                        string.Format("{0}Amount: {1:c}", System.Environment.NewLine, payment.Amount) + System.Environment.NewLine + msgResult;

                    DisplayNotification("Unable to apply coupon", msg);
                }

                OnLoadOrders();
            }
            catch (Exception ex)
            {
                DisplayNotification("Unable to apply coupon", ex.Message);
            }
        }

        /// <summary>
        /// Update order status
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        internal async Task ExecuteUpdateOrderStatus(long id, string status)
        {
            // Sends the id and status as query parameters, shows the server's reply as a toast,
            // then reloads. IsBusy is always reset in finally, including when the request or
            // reload throws.
            try
            {
                PrinozoApi<string> api = new PrinozoApi<string>();
                IsBusy = true;
                string result = await api.PutAsync(string.Format("saleorders?id={0}&status={1}", id, status));
                deviceInfo.LongToast(result);
                await ExecuteLoadOrders();
            }
            catch (Exception ex)
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    deviceInfo.LongToast("Internet disconnected");
                else
                    deviceInfo.LongToast("Unable to update tickets: " + ex.Message);
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// cancel on load sale order
        /// </summary>
        internal async void CancelSelection()
        {
            await ExecuteLoadOrders();
        }

        private string[] userList;
        public string[] UserList
        {
            get { return userList; }
            set { SetProperty(ref userList, value); }
        }

        /// <summary>
        /// Fills UserList from the most recently stored device-user JSON in the local SQLite
        /// database, without calling the server. When nothing is stored, LastOrDefault yields null
        /// and the property access throws, which is caught and shown as a toast. An empty stored
        /// list leaves UserList unchanged.
        /// </summary>
        public void ExecuteLoadUsersAsync()
        {
            IsBusy = true;

            var js = new JsonHelpers<List<DeviceUserDto>>();

            try
            {
                var sqliteDeviceUserLists = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();
                var deviceUserList = js.JsonDeserializer(sqliteDeviceUserLists.JsonStringProperty);

                if (deviceUserList.Any())
                {
                    var serverDeviceUserList = deviceUserList.ToArray();

                    UserList = new string[serverDeviceUserList.Length];

                    for (int i = 0; i < serverDeviceUserList.Length; i++)
                    {
                        UserList[i] = serverDeviceUserList[i].UserName;
                    }
                }

            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }


            IsBusy = false;
        }
    }
}
