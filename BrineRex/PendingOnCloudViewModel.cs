/*
 * Lists pending sale orders fetched from a cloud service and lets the user filter them, pick one,
 * split it or cancel it. OnAppearing or LoadOrdersCommand replaces SaleOrders and rebuilds
 * FilteredSaleOrders from it, and GetSaleOrder later narrows FilteredSaleOrders from SaleOrders
 * using SearchTerm. Three commands toggle the adjust-tip, void and refund modes, and turning one
 * on clears the other two. The view must assign the three display delegates before the commands or
 * the search that call them run. Cancelling removes the order on the server and in local SQLite,
 * then reloads the list after a short pause.
 */
using System.Linq;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrineRex
{
    public class PendingOnCloudViewModel : CartBaseViewModel
    {
        public int FlowListViewColumnCount { get; set; }
        public int FlowListViewRowHeight { get; set; }
        public int ScrollViewHeight { get; set; }

        /// <summary>
        /// These delegates are invoked with no null check, so each must be set by the view before
        /// the matching command or search fires, or a NullReferenceException follows.
        /// </summary>
        public System.Action<string> DisplayCheckoutConfirm;
        public System.Action<string, string> DisplayNotification;
        public System.Action DiplayScanCodePage;

        private JsonHelpers<SaleOrderDto> jsonHelper;
        IDeviceInfo deviceInfo;
        private ICardPayment paymentService;

        public PendingOnCloudViewModel()
        {
            jsonHelper = new JsonHelpers<SaleOrderDto>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            Title = "* CLOUD PENDING TICKETS";
            SaleOrders = new System.Collections.Generic.List<SaleOrderDto>();

            // Pressing when the mode is on only turns it off and leaves the other flags as they
            // are; pressing when it is off turns it on and clears both other modes.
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


            LoadOrdersCommand = new Command(async () => await OnLoadOrdersAsync());
            SelectSaleOrderCommand = new Command<object>(OnSelectSaleOrder);
            ScanCodeCommand = new Command<object>(OnScanCode);


            // The column count depends only on screen width: a width of 720 gives one column, and
            // 721 gives two.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else
            {
                FlowListViewColumnCount = 2;
            }

            // The height is the screen height less 180, so a height of 1280 gives 1100.
            ScrollViewHeight = App.ScreenHeight - 180;

            // Rows are 220 high on UWP and 150 on every other platform.
            if (Device.RuntimePlatform == "UWP")
                FlowListViewRowHeight = 220;
            else
                FlowListViewRowHeight = 150;
        }

        public System.Threading.Tasks.Task LoadOrderTask { get; set; }


        public async System.Threading.Tasks.Task OnAppearing()
        {
            await OnLoadOrdersAsync();
        }

        void OnSelectSaleOrder(object obj)
        {
            // SelectedSaleOrder ignores null, so once any order has been chosen this check passes
            // and the prompt refers to the last non-null selection.
            if (SelectedSaleOrder != null)
            {
                DisplayCheckoutConfirm("Please select: ");
            }
        }

        void OnScanCode(object obj)
        {
            DiplayScanCodePage();
        }

        bool isAdjustTips = false;
        public bool IsAdjustTips
        {
            get => isAdjustTips;
            set => SetProperty(ref isAdjustTips, value);
        }

        bool isVoid = false;
        public bool IsVoid
        {
            get => isVoid;
            set => SetProperty(ref isVoid, value);
        }

        bool isRefund = false;
        public bool IsRefund
        {
            get => isRefund;
            set => SetProperty(ref isRefund, value);
        }

        string searchTerm;
        public string SearchTerm
        { get => searchTerm; set => SetProperty(ref searchTerm, value); }

        string terminalTransactionId;
        public string TerminalTransactionId
        { get => terminalTransactionId; set => SetProperty(ref terminalTransactionId, value); }

        string paymentAmountText;
        public string PaymentAmountText
        {
            get => paymentAmountText;
            set
            {
                // decimal.TryParse sets the amount to 0 on null or unparsable text and reads the
                // current culture, so "abc" gives 0 while "12.50" with a tip of 2 gives a
                // TotalAmount of 14.50.
                decimal amount = 0.0M;
                SetProperty(ref paymentAmountText, value);
                decimal.TryParse(paymentAmountText, out amount);
                this.PaymentAmount = amount;
                TotalAmount = PaymentAmount + TipAmount;

            }
        }

        string tipAmountText;
        public string TipAmountText
        {
            get => tipAmountText;
            set
            {
                decimal amount = 0.0M;
                SetProperty(ref tipAmountText, value);
                // Same pattern as the payment text: the tip is parsed, with 0 on failure, and the
                // total is recomputed from the current PaymentAmount.
                decimal.TryParse(TipAmountText, out amount);
                TipAmount = amount;
                TotalAmount = PaymentAmount + TipAmount;
            }
        }

        decimal paymentAmount;

        public decimal PaymentAmount
        {
            get => paymentAmount;
            set => SetProperty(ref paymentAmount, value);
        }

        /// <summary>
        /// Unlike its neighbours, this raises no change notification, so the UI learns of a new tip
        /// only through TotalAmount.
        /// </summary>
        public decimal TipAmount { get; set; }

        decimal totalAmount;

        public decimal TotalAmount
        {
            get => totalAmount;
            set => SetProperty(ref totalAmount, value);
        }

        decimal refundAmount;

        public decimal RefundAmount
        {
            get => refundAmount;
            set => SetProperty(ref refundAmount, value);
        }

        System.Collections.Generic.List<SaleOrderDto> saleOrders;

        public System.Collections.Generic.List<SaleOrderDto> SaleOrders
        {
            get => saleOrders;
            set => SetProperty(ref saleOrders, value);
        }

        System.Collections.ObjectModel.ObservableCollection<SaleOrderDto> filteredSaleOrders;

        public System.Collections.ObjectModel.ObservableCollection<SaleOrderDto> FilteredSaleOrders
        {
            get => filteredSaleOrders;
            set => SetProperty(ref filteredSaleOrders, value);
        }

        SaleOrderDto selectedSaleOrder;

        public SaleOrderDto SelectedSaleOrder
        {
            get => selectedSaleOrder;
            set
            {
                // Null assignments, such as a list clearing its selection, are dropped, so the
                // previous order stays selected.
                if (value != null)
                {
                    SetProperty(ref selectedSaleOrder, value);
                }
            }
        }

        string[] userList;
        public string[] UserList
        {
            get => userList;
            set => SetProperty(ref userList, value);
        }

        public Command LoadOrdersCommand { get; private set; }

        public Command SelectSaleOrderCommand { get; private set; }

        public Command OpenAdjustTipCommand { get; private set; }
        public Command OpenVoidCommand { get; private set; }
        public Command OpenRefundCommand { get; private set; }

        public Command ScanCodeCommand { get; private set; }

        internal void GetSaleOrder()
        {
            // An empty term restores the full list, one character shows a notice and leaves the
            // current filter alone, and two or more characters filter. OrderNumber must match
            // exactly and case-sensitively, CustomerFullName must contain the term
            // case-sensitively, PreAuthNotes must equal it ignoring case, and PreAuthCustomerName
            // must contain it ignoring case, with null notes and names read as empty. For example,
            // "ab" matches a pre-auth name of "Gabe".
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                if (SearchTerm.Length >= 2)
                    FilteredSaleOrders = new System.Collections.ObjectModel.ObservableCollection<SaleOrderDto>(SaleOrders.Where(x => x.OrderNumber.Equals(SearchTerm)
                       || x.CustomerFullName.Contains(SearchTerm)
                       || (x.PreAuthNotes ?? string.Empty).ToLower().Equals(SearchTerm.ToLower())
                       || (x.PreAuthCustomerName ?? string.Empty).ToLower().Contains(SearchTerm.ToLower())));
                else
                    DisplayNotification("Require at least 2 characters to search", "Clear text box to reset");
            }
            else
            {
                FilteredSaleOrders = new System.Collections.ObjectModel.ObservableCollection<SaleOrderDto>(SaleOrders);
            }
        }

        private async System.Threading.Tasks.Task OnLoadOrdersAsync()
        {
            // Every exception from the fetch is caught, so IsBusy is always reset at the end.
            IsBusy = true;

            // This clears the old list instance; FilteredSaleOrders holds its own copy of the
            // items, so on failure it keeps showing the previous orders while SaleOrders stays
            // empty.
            SaleOrders.Clear();

            try
            {
                // Assigning a new list rather than filling the old one makes SetProperty raise a
                // change for SaleOrders.
                SaleOrders = await App.prinozoCloudService.GetCloudPendingTickets();
                FilteredSaleOrders = new System.Collections.ObjectModel.ObservableCollection<SaleOrderDto>(SaleOrders);
            }
            catch (System.Exception ex)
            {
                // The toast blames the connection only when the device reports no internet access;
                // otherwise it shows the exception message.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    deviceInfo.LongToast("Internet disconnected");
                else
                    deviceInfo.LongToast($"Unable to load tickets: {ex.Message}");
            }

            IsBusy = false;
        }

        public async System.Threading.Tasks.Task<string> SplitOrderByBySeat()
        {
            // The whole selected order is sent by PUT to "SaleOrderOptions", and any response
            // containing "Success" counts as done; otherwise the caller gets the raw response
            // after "Not Completed: ".
            var api = new PrinozoApi<SaleOrderDto>();
            var result = await api.PutAsync("SaleOrderOptions", SelectedSaleOrder);
            if (result.Contains("Success"))
            {
                return "Completed";
            }
            else
            {
                return $"Not Completed: {result}";
            }
        }

        public async System.Threading.Tasks.Task CancelPendingOrder(long orderId)
        {
            // The reload runs after cancellation finishes, whatever its outcome, so the list
            // reflects the server state at that point.
            await ExecuteCancelOrder(orderId);
            await System.Threading.Tasks.Task.Delay(500);
            await OnLoadOrdersAsync();
        }

        private async System.Threading.Tasks.Task ExecuteCancelOrder(long orderId)
        {
            string response = string.Empty;
            bool isPosted = false;
            // The local SQLite copy decides whether cancellation is allowed; a missing order also
            // falls into the card-payment branch below.
            SaleOrderDto saleOrderDto = SqliteHelpers.sqliteDatabase.GetSaleOrderDto(orderId, out isPosted);

            if (saleOrderDto != null && saleOrderDto.HasCardPayment == false)
            {
                //app server 
                try
                {
                    PrinozoApi<string> apiService = new PrinozoApi<string>();
                    // The server call deletes by order number, and a response is treated as a
                    // confirmed cancel only if it echoes that number, which triggers the log entry
                    // and toast.
                    response = await apiService.DeleteAsync($"saleorders?orderNumber={saleOrderDto.OrderNumber}");

                    if (response.Contains(saleOrderDto.OrderNumber))
                    {
                        await LogHelpers.PostLogAsync($"** Cancelled order #{saleOrderDto.OrderNumber}");
                        deviceInfo.ShortToast($"Server response: {response}");
                    }
                }
                catch (System.Exception ex)
                {
                    deviceInfo.ShortToast($"Error: {ex.Message}");
                }

                // The local row is deleted even when the server call threw or did not echo the
                // order number, and the id is narrowed to int for this call.
                SqliteHelpers.sqliteDatabase.DeleteSaleOrder((int)orderId);
            }
            else
            {
                deviceInfo.LongToast("This order has Bank Card payments. Do 'Void Sale' for cancellation.");
            }
        }
    }
}
