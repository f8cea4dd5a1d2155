/*
 * Runs the stand-alone card payment screen for one sale order. The constructor sets the amounts
 * from the order and the app settings. The amount setters keep TotalAmount equal to payment plus
 * tip plus cashback and push it to the customer display. ProcessPaymentCommand hands off either to
 * a stand-alone path that posts the whole order or to a native path that posts only a payment
 * record, while ProcessPaymentCompletion turns a card terminal's EMV response into a payment and
 * saves it locally when it cannot be posted. After each online attempt the order is reloaded: a
 * remaining balance resets the screen for another payment, and a settled order triggers kitchen,
 * receipt and tech printing, gift card handling and the send-receipt prompt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using Xamarin.Forms;
using System.Xml.Serialization;
using Xamarin.Essentials;

using BrineRex.Payment;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Models;
using static BrineRex.Helpers.PrinozoPrintService;

namespace BrineRex
{
    /// <summary>
    /// One instance serves a single order across any number of partial payments, because each
    /// reload replaces SelectedSaleOrder with the server's copy. The Action callbacks it raises are
    /// invoked without null checks, so the view must assign them before a payment runs.
    /// </summary>
    public class ProcessStandAloneViewModel : BaseViewModel
    {
        /// <summary>
        /// Set to true by the SaleOrderItems setter when more than one item is loaded; that setter
        /// does not set it back to false when a shorter list arrives later.
        /// </summary>
        internal bool _multipleItems;
        /// <summary>
        /// Resolved from the Autofac container and used for terminal-side work: the Pax receipts,
        /// the tech receipt and the transaction lookup in ViewTransactions.
        /// </summary>
        internal ICardPayment paymentService;
        /// <summary>
        /// Supplies the device's unique id for manual payments, its IP address, and the toast and
        /// push messages shown on errors.
        /// </summary>
        private readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Always resolved, and used for the customer-facing display; the TotalAmount setter and
        /// the thank-you screens call it without checking App.UseEloPaypoint, so it must not be
        /// null.
        /// </summary>
        public IEloPaypointService eloPaypoint;
        private readonly IOpenAppService openApp;
        /// <summary>
        /// The same interface as eloPaypoint, but resolved only when App.UseEloPaypoint is set, and
        /// used for printing; otherwise it stays null, so the Elo print calls must only run in Elo
        /// mode.
        /// </summary>
        private IEloPaypointService eloPaypointService;
        /// <summary>
        /// A new local database handle per view model; payments that cannot be posted and
        /// stand-alone orders are written here.
        /// </summary>
        private PrinozoDatabase sqliteDatabase;
        /// <summary>
        /// Raised for a settled order with no gift card items, with the order and its customer
        /// email and phone, so the view can offer the send-receipt prompt.
        /// </summary>
        public Action<SaleOrderDto, string, string> DisplaySendReceiptConfirm;
        /// <summary>
        /// Shows load, post and connection errors; the payment paths call it directly, so it must
        /// be assigned before any of them runs.
        /// </summary>
        public Action<string> DisplayNotification;
        public Action ReturnToCheckoutScreen;
        /// <summary>
        /// Receives the settled order together with only its gift card items, and only when at
        /// least one item is a gift card.
        /// </summary>
        public Action<SaleOrderDto, List<SaleOrderItemDto>> ActivateOrReloadGiftCard;
        /// <summary>
        /// Receives the terminal's reply to the request built in ViewTransactions.
        /// </summary>
        public Action<DisplayTransResponse> DisplayTrans;

        /// <summary>
        /// Filled only when a card payment settles the order in ProcessPaymentCompletion; the
        /// manual payment paths leave it as it was.
        /// </summary>
        public ReportPaymentDto reportPaymentDto { get; set; }

        /// <summary>
        /// The order being paid. It is replaced by the server copy after each reload and by an
        /// empty order in ClearPaymentScreen, so code that runs after a reset must keep its own
        /// reference to the order.
        /// </summary>
        private SaleOrderDto SelectedSaleOrder;
        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        private SaleOrderDto paidSaleOrder;
        /// <summary>
        /// Set only by ProcessPaymentCompletion, and only when the reloaded order still has a
        /// balance.
        /// </summary>
        public SaleOrderDto PaidSaleOrder
        {
            get => paidSaleOrder;
            set => SetProperty(ref paidSaleOrder, value);
        }
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get => saleOrderItems;
            set
            {
                SetProperty(ref saleOrderItems, value);
                // Reads Count on the new value, so it must not be null; ClearPaymentScreen passes
                // an empty collection instead.
                if (saleOrderItems.Count > 1)
                    _multipleItems = true;
            }
        }

        /// <summary>
        /// Order matters in this constructor: eloPaypoint is resolved before any amount is set,
        /// because the TotalAmount setter writes to it, and ProcessPaymentCommand is created before
        /// PaymentAmount is set, because that setter calls ChangeCanExecute on it.
        /// </summary>
        public ProcessStandAloneViewModel(SaleOrderDto selectedSaleOrder)
        {
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            sqliteDatabase = new PrinozoDatabase();

            if (App.UseEloPaypoint)
                eloPaypointService = DependencyService.Get<IEloPaypointService>();

            // ExternalMode and IsRefVisible both end up as the inverse of
            // App.IntegratedPaymentMode.
            ExternalMode = !App.IntegratedPaymentMode;
            // Compared after ToUpper, so an AppFunction containing kiosk in any letter case turns
            // the non-kiosk controls off.
            if (!App.AppFunction.ToUpper().Contains("KIOSK"))
                IsNotKIOSMode = true;
            else
                IsNotKIOSMode = false;

            if (App.AskCashBack) IsCashbackVisible = true;
            else IsCashbackVisible = false;
            if (App.AskTip) IsTipVisible = true;
            else IsTipVisible = false;
            if (!App.IntegratedPaymentMode) IsRefVisible = true;
            else IsRefVisible = false;

            // With auto gratuity on and a tip already on the order, the no-tip option is disabled
            // so the existing tip stays in place.
            if (App.AutoGratuity && selectedSaleOrder.Tips > 0)
                EnableNoTip = false;
            else
                EnableNoTip = true;

            // Read once here; later changes to App.DueAmountReadOnly do not reach this instance.
            dueAmountEditable = !App.DueAmountReadOnly;

            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            openApp = DependencyService.Get<IOpenAppService>();

            // Peripherals are enabled on every platform, not only when App.UseEloPaypoint is set.
            eloPaypoint.EnablePeripherals(true);

            Title = "STAND-ALONE PAYMENT";
            // The command can run only while PaymentAmount is above zero; the PaymentAmount setter
            // asks it to re-check each time the amount changes.
            ProcessPaymentCommand = new Command(async () => await OnProcessCardPayment(), CanProcessPayment);
            TipCommand = new Command<string>(OnAddTip);

            SelectedSaleOrder = selectedSaleOrder;
            // Copies the order's items, and with more than one item this also sets _multipleItems.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);

            // With a split, the share alone is charged and no separate tip is added when at least
            // one whole unit more than the share is still due; otherwise this is the last share,
            // and the rest of the balance is charged as payment plus tip. Example: a share of
            // 20.00 on a balance of 60.00 gives PaymentAmount 20.00 and TipAmount 0, while a
            // balance of 20.50 is below 21.00, so with tips of 3.00 it gives 17.50 plus 3.00.
            if (App.SplitBy > 1 && App.SplittedPaymentAmount > 0)
            {
                //if split pay both bill and tips
                if (SelectedSaleOrder.BalanceDue >= (App.SplittedPaymentAmount + 1M))
                {
                    PaymentAmount = Math.Round(App.SplittedPaymentAmount, 2);
                }
                else
                {
                    PaymentAmount = Math.Round((SelectedSaleOrder.BalanceDue - SelectedSaleOrder.Tips), 2);
                    TipAmount = Math.Round(SelectedSaleOrder.Tips, 2);
                }
            }
            else
            {
                // Without a split, the tip already inside BalanceDue is moved into TipAmount, so
                // the total still equals the balance; for example, a balance of 55.00 with tips of
                // 5.00 gives 50.00 plus 5.00.
                PaymentAmount = Math.Round((SelectedSaleOrder.BalanceDue - SelectedSaleOrder.Tips), 2);
                TipAmount = Math.Round(SelectedSaleOrder.Tips, 2);
            }

            // Sized from App.SaleOrder, not from the order passed in: 100 per item plus 300, so 4
            // items give 700.
            ScrollViewHeight = ((int)App.SaleOrder.ItemCount * 100) + 300;
            // TotalAmount was already recomputed by the PaymentAmount and TipAmount setters; this
            // assignment restates it as the payment amount plus tip and cashback.
            TotalAmount = PaymentAmount + TipAmount + CashbackAmount;
            // Shows the total on whichever customer display is configured.
            ShowVFD();

            // When a tip is asked for, the process button starts disabled. This must come after
            // the TipAmount assignments above, because the TipAmount setter turns the button on.
            if (App.AskTip)
                ProcessBtnEnable = false;
            else
                ProcessBtnEnable = true;

            IsSubmitButtonEnabled = true;

            // Starts in the non-signature layout, and ProcessPaymentCompletion switches back to
            // the same layout.
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
        }
        /// <summary>
        /// Writes the total to the Elo display when it is enabled, then to either the POSX display
        /// pair or, whenever UsePOSX is off, the HP customer display, so the HP branch also runs
        /// alongside Elo. The HP QR data joins the store key with today's date in the current
        /// culture's default format.
        /// </summary>
        private void ShowVFD()
        {
            if (App.UseEloPaypoint)
                eloPaypoint.ShowCustomerDisplay("Total:", string.Format("{0:c}", TotalAmount));
            if (App.UsePOSX)
            {
                VFDService.Print("Total:", string.Format("{0:c}", TotalAmount));
                var vfdData = new VFDdata();
                vfdData.type = "text";
                vfdData.title = "Credit/Debit payment";
                vfdData.content = string.Format("{0:c}", TotalAmount);
                VFDService.PrintViceLCD(vfdData);
            }
            else
            {
                var hpCFDdata = new HPCFDdata();
                hpCFDdata.ScreenName = "Payment";
                hpCFDdata.CompanyName = App.BusinessName;
                hpCFDdata.ImageUrl = CFDEnum.PrinozoQR.ToString();
                hpCFDdata.Name = "CREDIT/DEBIT PAYMENT";
                hpCFDdata.Amount = TotalAmount;
                hpCFDdata.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                HPCFDService.PrintHPCDF(hpCFDdata);
            }
        }

        /// <summary>
        /// Follows ShowVFD with a thank-you message and the check-mark image in place of the total;
        /// it is called only when a card payment's post reply names the order.
        /// </summary>
        private void ShowVFDThankYou()
        {
            if (App.UseEloPaypoint)
                eloPaypoint.ShowCustomerDisplay("Thank you", "");
            if (App.UsePOSX)
            {
                VFDService.Print("Thank you", "");
                var vfdData = new VFDdata();
                vfdData.type = "text";
                vfdData.title = "Thank you";
                vfdData.content = "";
                VFDService.PrintViceLCD(vfdData);
            }
            else
            {
                var hpCFDdata = new HPCFDdata();
                hpCFDdata.ScreenName = "Payment";
                hpCFDdata.CompanyName = App.BusinessName;
                hpCFDdata.ImageUrl = CFDEnum.CheckMark.ToString();
                hpCFDdata.Name = "THANK YOU\n\n";
                hpCFDdata.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                HPCFDService.PrintHPCDF(hpCFDdata);
            }
        }
        /// <summary>
        /// Empties the screen after a settled order. The order and its items become empty, the
        /// total drops to zero, which also writes zero to the Elo display, and the process button
        /// is disabled. PaymentAmount, TipAmount and CashbackAmount keep their values.
        /// </summary>
        public void ClearPaymentScreen()
        {
            SelectedSaleOrder = new SaleOrderDto();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
            TotalAmount = 0;
            ProcessBtnEnable = false;
            InstructionText = "tap GO BACK Button";
            // Makes bound buttons re-query the command's can-execute state.
            ProcessPaymentCommand.ChangeCanExecute();
        }

        /// <summary>
        /// The parameter is a whole-number percentage of PaymentAmount parsed with int.Parse, so
        /// text such as 15.5 throws. Example: PaymentAmount 40.00 with 18 gives a tip of 7.20.
        /// Setting TipAmount also refreshes the total and enables the process button.
        /// </summary>
        private void OnAddTip(string tipRate)
        {
            TipAmount = Math.Round(PaymentAmount * int.Parse(tipRate) / 100M, 2);
        }

        /// <summary>
        /// A plain auto-property with no change notification, set once in the constructor.
        /// </summary>
        public int ScrollViewHeight { get; set; }

        private bool isSignaturePadVisible;
        public bool IsSignaturePadVisible
        {
            get => isSignaturePadVisible;
            set => SetProperty(ref isSignaturePadVisible, value);
        }

        private bool isNonSignaturePadVisible;
        public bool IsNonSignaturePadVisible
        {
            get => isNonSignaturePadVisible;
            set => SetProperty(ref isNonSignaturePadVisible, value);
        }

        private bool externalMode;
        public bool ExternalMode
        {
            get => externalMode;
            set => SetProperty(ref externalMode, value);
        }

        private bool isNotKIOSMode;
        public bool IsNotKIOSMode
        {
            get => isNotKIOSMode;
            set => SetProperty(ref isNotKIOSMode, value);
        }

        private bool isCashbackVisible;
        public bool IsCashbackVisible
        {
            get => isCashbackVisible;
            set => SetProperty(ref isCashbackVisible, value);
        }

        private bool enableNoTip;
        public bool EnableNoTip
        {
            get => enableNoTip;
            set => SetProperty(ref enableNoTip, value);
        }

        private bool isTipVisible;
        public bool IsTipVisible
        {
            get => isTipVisible;
            set => SetProperty(ref isTipVisible, value);
        }

        private bool isRefVisible;
        public bool IsRefVisible
        {
            get => isRefVisible;
            set => SetProperty(ref isRefVisible, value);
        }
        private bool processBtnEnable;

        /// <summary>
        /// The command's can-execute test. It is separate from ProcessBtnEnable, a bindable flag
        /// that the constructor and the tip and cashback setters toggle.
        /// </summary>
        private bool CanProcessPayment()
        {
            return PaymentAmount > 0;
        }

        public bool ProcessBtnEnable
        {
            get => processBtnEnable;
            set => SetProperty(ref processBtnEnable, value);
        }

        private bool isSubmitButtonEnabled;
        public bool IsSubmitButtonEnabled
        {
            get => isSubmitButtonEnabled;
            set => SetProperty(ref isSubmitButtonEnabled, value);
        }
        private string instructionText;
        public string InstructionText
        {
            get { return instructionText; }
            set { SetProperty(ref instructionText, value); }
        }

        public Command ProcessPaymentCommand { get; private set; }

        public Command<string> TipCommand { get; private set; }

        private decimal tipAmount;
        public decimal TipAmount
        {
            get => tipAmount;
            set
            {
                SetProperty(ref tipAmount, value);				
                // Each of the three amount setters recomputes TotalAmount from all three, so the
                // total stays their sum whichever one changes.
                TotalAmount = (PaymentAmount + TipAmount + CashbackAmount);
                // Any tip entry, even zero, enables the process button.
                ProcessBtnEnable = true;
            }
        }

        private decimal cashbackAmount;
        public decimal CashbackAmount
        {
            get => cashbackAmount;
            set
            {
                SetProperty(ref cashbackAmount, value);
                // Cashback counts toward TotalAmount, but the manual payment paths record it in
                // its own field and do not add it to payment.Amount.
                TotalAmount = (PaymentAmount + TipAmount + CashbackAmount);
                ProcessBtnEnable = true;
            }
        }

        

        private int transNo;
        /// <summary>
        /// A positive value marks a manual payment as BankCard; zero or below records it as
        /// External.
        /// </summary>
        public int TransNo
        {
            get => transNo;
            set => SetProperty(ref transNo, value);
        }

        private string cardNo;
        public string CardNo
        {
            get => cardNo;
            set => SetProperty(ref cardNo, value);
        }

        private string authCode;
        public string AuthCode
        {
            get => authCode;
            set => SetProperty(ref authCode, value);
        }

        private string refText;
        public string RefText
        {
            get => refText;
            set => SetProperty(ref refText, value);
        }
        /// <summary>
        /// Inverse of App.DueAmountReadOnly, fixed at construction and raised with no change
        /// notification.
        /// </summary>
        public bool dueAmountEditable { get; set; }
        
        private decimal paymentAmount;
        public decimal PaymentAmount
        {
            get => paymentAmount;
            set
            {
                SetProperty(ref paymentAmount, value);
                // Uses the backing field for the new value. The next line requires
                // ProcessPaymentCommand to exist before the first assignment.
                TotalAmount = (paymentAmount + TipAmount + CashbackAmount);
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }
      
        private decimal totalAmount;
        public decimal TotalAmount
        {
            get => totalAmount;
            set
            {
                SetProperty(ref totalAmount, value);
                // Every change is pushed to the Elo display as currency, without the
                // UseEloPaypoint check that ShowVFD makes.
                eloPaypoint.ShowCustomerDisplay("Total:", string.Format("{0:c}", TotalAmount));
            }
        }

        /// <summary>
        /// Fetches the order by id from saleorders/{id}. Any exception is swallowed: IsBusy is
        /// cleared, DisplayNotification is raised and null is returned, so callers read null as a
        /// failed reload and skip their follow-up steps.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                var api = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                
                var mySaleOrder = await api.GetAsync($"saleorders/{orderId}");
                IsBusy = false;

                // A null result from the API is returned as null as well.
                if (mySaleOrder != null)
                    return mySaleOrder;
                else
                    return null;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification.Invoke("Unable to load the specific sale order");
                return null;
            }
        }

        /// <summary>
        /// Works like the id overload but queries by order number. StandAlonePaymentAsync uses it
        /// after taking the number from the post reply. The number is appended to the query string
        /// unencoded.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(string orderNumber)
        {
            try
            {
                var api = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                
                var mySaleOrder = await api.GetAsync($"saleorders?orderNumber=" + orderNumber);
                IsBusy = false;

                if (mySaleOrder != null)
                    return mySaleOrder;
                else
                    return null;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification.Invoke("Unable to load the specific sale order");
                return null;
            }
        }

        /// <summary>
        /// Writes the total to the POSX display pair on every run, whatever UsePOSX is set to. It
        /// then picks the path by business type: a BusinessType containing STANDALONE in any letter
        /// case posts the whole order, and any other type posts only a payment record.
        /// </summary>
        private async Task OnProcessCardPayment()
        {
            VFDService.Print("Total:", string.Format("{0:c}", TotalAmount));
            var vfdData = new VFDdata();
            vfdData.type = "text";
            vfdData.title = "Credit/Debit payment";
            vfdData.content = string.Format("{0:c}", TotalAmount);
            VFDService.PrintViceLCD(vfdData);

            if (App.BusinessType.ToUpper().Contains("STANDALONE"))
                await  StandAlonePaymentAsync();
            else
                await NativePaymentAsync();
        }

        /// <summary>
        /// Records a card terminal sale: the EMV response is copied into a PaymentDto, the payment
        /// is posted, the slip is printed and the order is reloaded to see whether more is owed.
        /// req is used only for the Pax A series receipts, and signed is passed on to the receipt
        /// printers.
        /// </summary>
        internal async Task ProcessPaymentCompletion(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;

            IsBusy = true;
            var deviceInfo = DependencyService.Get<IDeviceInfo>();
            var payment = new PaymentDto
            {
                OrderId = SelectedSaleOrder.Id,
                LocalOrderId = SelectedSaleOrder.LocalId,
                PaymentMethod = "BankCard"
            };

            // A loopback terminal address is replaced with the device IP reported by IDeviceInfo.
            if (App.TerminalIpAddress.Contains("127.0.0.1"))
                payment.TerminalIPAddress = deviceInfo.GetIPAdrress();
            else
                payment.TerminalIPAddress = App.TerminalIpAddress;

            payment.TerminalPort = App.TerminalPort.ToString();

            #region analyse response for payment process
            // Each response field is copied only when present, so a missing field leaves the
            // PaymentDto default. CmdResponse and TranResponse are dereferenced directly, so both
            // must be non-null.
            if (response.CmdResponse.CmdStatus != null)
            {
                payment.ServerCmdStatus = response.CmdResponse.CmdStatus;
            }
            if (response.CmdResponse.TextResponse != null)
            {
                payment.ServerTextResponse = response.CmdResponse.TextResponse;
            }
            if (response.TranResponse.MerchantID != null)
            {
                payment.MerchantId = response.TranResponse.MerchantID;
            }
            if (response.TranResponse.CardType != null)
            {
                payment.CardType = response.TranResponse.CardType;
            }
            if (response.TranResponse.TranCode != null)
            {
                payment.TranCode = response.TranResponse.TranCode;
            }
            if (response.TranResponse.AuthCode != null)
            {
                payment.AuthCode = response.TranResponse.AuthCode;
            }
            // CardHolder is stored in ProcessData, but a non-null TranResponse.ProcessData further
            // down overwrites it.
            if (!String.IsNullOrEmpty(response.TranResponse.CardHolder))
            {
                payment.ProcessData = response.TranResponse.CardHolder;
            }
            if (response.TranResponse.TerminalID != null)
            {
                payment.TerminalId = response.TranResponse.TerminalID;
            }
            if (!string.IsNullOrEmpty(response.TranResponse.ApplicationLabel))
            {
                payment.ApplicationLabel = response.TranResponse.ApplicationLabel;
            }
            // Falls back to the logged-in terminal user when the terminal reports no operator.
            if (response.TranResponse.OperatorID != null)
            {
                payment.OperatorId = response.TranResponse.OperatorID;
            }
            else
                payment.OperatorId = App.TerminalUser.UserName;
            if (response.TranResponse.RefNo != null)
            {
                payment.Ref = response.TranResponse.RefNo;
            }
            if (response.TranResponse.InvoiceNo != null)
            {
                payment.InvoiceNo = response.TranResponse.InvoiceNo;
            }
            if (response.TranResponse.AcctNo != null)
            {
                payment.AcctNo = response.TranResponse.AcctNo;
            }
            
            // Amount, gratuity and cashback come from one nested object, so they are set together
            // or not at all.
            if (response.TranResponse.Amount != null)
            {
                payment.Amount = response.TranResponse.Amount.Authorize;
                payment.Gratuity = response.TranResponse.Amount.Gratuity;
                payment.Cashback = response.TranResponse.Amount.CashBack;
            }
            if (response.TranResponse.AcqRefData != null)
            {
                payment.AcqRefData = response.TranResponse.AcqRefData;
            }
            if (response.TranResponse.ProcessData != null)
            {
                payment.ProcessData = response.TranResponse.ProcessData;
            }
            if (response.TranResponse.RecordNo != null)
            {
                payment.RecordNo = response.TranResponse.RecordNo;
            }
            if (response.TranResponse.CaptureStatus != null)
            {
                payment.CaptureStatus = response.TranResponse.CaptureStatus;
            }
            if (response.TranResponse.EntryMethod != null)
            {
                payment.EntryMethod = response.TranResponse.EntryMethod;
            }
            if (response.TranResponse.Date != null)
            {
                payment.ServerDate = response.TranResponse.Date;
            }
            if (response.TranResponse.Time != null)
            {
                payment.ServerTime = response.TranResponse.Time;
            }

            // This second copy checks only for null, so an empty label is also stored here.
            if (response.TranResponse.ApplicationLabel != null)
            {
                payment.ApplicationLabel = response.TranResponse.ApplicationLabel;
            }

            if (response.PrintData != null)
            {
                payment.PrintData = response.PrintData;
            }
            if (response.SignatureImage != null)
            {
                payment.SignatureImage = response.SignatureImage;
            }

            #endregion
            payment.UserTrace = App.TerminalUser.UserName;
            // Joins the terminal's date and time text; when neither is reported, the result is a
            // single space.
            payment.Time = payment.ServerDate + " " + payment.ServerTime;

            // Without internet nothing is posted; the payment is saved locally as not posted for a
            // later post, the slip is printed and the method returns.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DisplayNotification.Invoke("Internet connection interrupted. Could not post reported payment to cloud server");
                sqliteDatabase.SavePayment(new SqlitePayment { IsPosted = false, JsonStringProperty = new JsonHelpers<PaymentDto>().JsonSerializer(payment) });
                await PrintPaymentReceipt(response, signed, 0);
                IsBusy = false;
                return;
            }

            var postPayment = new PrinozoApi<PaymentDto>();
            string apiResult = string.Empty;
            try
            {
                apiResult = await postPayment.PostAsync("payments", payment);
            }
            catch (Exception Ex)
            {
                // This uses the field resolved in the constructor, not the local of the same name;
                // both come from DependencyService. On failure apiResult holds the error text and
                // the payment is saved locally as not posted for a later post.
                apiResult = Ex.Message;
                sqliteDatabase.SavePayment(new SqlitePayment { IsPosted = false, JsonStringProperty = new JsonHelpers<PaymentDto>().JsonSerializer(payment) });
                this.deviceInfo.LongToast("Attempt to connect cloud server: " + Ex.Message);
                deviceInfo.PushNotification("",
                    App.BusinessName + "\n" + App.BusinessPhone +
                    "\nPost Payment Error: " + apiResult + " ", null);
            }

            // A reply containing four colons is shown to the operator as an admin-level error, and
            // processing still continues after it.
            if (apiResult.Contains("::::"))
            {
                deviceInfo.LongToast("Please contact admin : " + apiResult);
                deviceInfo.PushNotification("",
                    App.BusinessName + "\n" + App.BusinessPhone +
                    "\nPost Payment Error: " + apiResult + " ", null);
            }

            int paymentId = 0;
            // The reply is split on semicolons. The first part is checked for the order number,
            // and the second, with backslashes and quote marks removed, is parsed as the payment
            // id; for example, a second part of "881" with its quotes becomes 881. A reply with no
            // semicolon, or with an id that cannot be parsed, leaves paymentId at 0.
            var arrResponse = apiResult.Split(';').ToArray();
            if (arrResponse.Length > 1)
            {
                int.TryParse(arrResponse[1].Replace(@"\", "").Replace(@"""", ""), out paymentId);
            }

            string message = string.Empty;
            // The post counts as a success only when the order number appears before the first
            // semicolon. Any other reply, including a caught exception's message, is shown with
            // the order number and amount.
            if (arrResponse[0].Contains(SelectedSaleOrder.OrderNumber))
            {
                message = "Payment COMPLETED";
                ShowVFDThankYou();
            }
            else
            {
                message = apiResult;
                var msgStr = "Order #" + SelectedSaleOrder.OrderNumber +
                    $"{Environment.NewLine}Amount: {payment.Amount:c}" +
                    $"{Environment.NewLine}{message}";
                DisplayNotification.Invoke(msgStr);
            }

            // The slip is printed whatever the post returned, with paymentId 0 when none could be
            // parsed.
            await PrintPaymentReceipt(response, signed, paymentId);

            var saleOrder = await ExecuteLoadSingleOrder(SelectedSaleOrder.Id);
            // A remaining balance of at least 0.01 means the order is still open. A null reload
            // skips both branches.
            if (saleOrder != null && saleOrder.BalanceDue >= (1M / 100M))
            {
                // The order stays on screen for another payment. The tip is reset before the new
                // amount is set, and the total is then set to that amount alone.
                PaidSaleOrder = saleOrder;
                IsSubmitButtonEnabled = true;

                SelectedSaleOrder = saleOrder;
                TipAmount = 0;

                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);

                // Split shares are applied again as in the constructor, but here the last share
                // takes the full remaining balance with no separate tip.
                if (App.SplitBy > 1 && App.SplittedPaymentAmount > 0)
                {
                    if (SelectedSaleOrder.BalanceDue >= (App.SplittedPaymentAmount + 1M))
                        PaymentAmount = App.SplittedPaymentAmount;
                    else
                        PaymentAmount = Math.Round((SelectedSaleOrder.BalanceDue), 2);
                }
                else
                    PaymentAmount = Math.Round((SelectedSaleOrder.BalanceDue), 2);

                TotalAmount = PaymentAmount;
            }
            else if (saleOrder != null)
            {
                //check to see if due amount is zero and print customer receipt here..
                reportPaymentDto = new ReportPaymentDto();
                // Built from the posted payment; PaymentId falls back to the id parsed from the
                // server reply when the DTO still holds 0.
                reportPaymentDto.OrderId = payment.OrderId;
                reportPaymentDto.Amount = payment.Amount;
                reportPaymentDto.InvoiceNo = payment.InvoiceNo;
                reportPaymentDto.PaymentId = payment.PaymentId;
                if (reportPaymentDto.PaymentId == 0)
                {
                    reportPaymentDto.PaymentId = paymentId;
                }
                reportPaymentDto.RecordNo = payment.RecordNo;
                reportPaymentDto.AuthCode = payment.AuthCode;
                reportPaymentDto.TerminalIPAddress = payment.TerminalIPAddress;
                reportPaymentDto.TerminalPort = payment.TerminalPort;
                reportPaymentDto.Gratuity = payment.Gratuity;
                reportPaymentDto.Sales = payment.Amount;

                // This match is case-sensitive, unlike the STANDALONE and SALON checks. The
                // kitchen print returns an order that replaces saleOrder for the steps below.
                if (App.BusinessType.Contains("Restaurant"))
                {
                    if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                    {
                        //print kitchen order here
                        saleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, saleOrder, App.KitchenPrinterSmallFont);
                    }
                }

                // Pax_A_Series is also one of the types that PrintPaymentReceipt returns early
                // for, so on it these two calls print the card slips.
                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                        App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                {
                    //print merchant copy..
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    await paymentService.PrintCustomerReceipt(req, response);
                }

                // Resets the screen, then either activates gift cards or prompts for the receipt.
                // It works from saleOrder because the reset replaces SelectedSaleOrder.
                GiftCardActivationAndResetScreen(saleOrder);

                //now set initial all order payment info after payment completed
                App.SplitBy = 1;
                // The split settings are app-wide, so they return to no split once the order is
                // settled.
                App.SplittedPaymentAmount = 0;
            }

            // Reached on every online outcome, including a failed post and a null reload.
            IsBusy = false;
        }

        /// <summary>
        /// Prints the card payment slip on each configured printer. POSX, Elo and the network
        /// printer are independent checks, so more than one can print. The three Pax types listed
        /// first print nothing here. Only a failure of the network printer is caught, and it is
        /// shown as a toast.
        /// </summary>
        private async Task PrintPaymentReceipt(EMVSaleResponse response, bool signed, long paymentId)
        {
            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_S_Series_WP:
                case PaymentTerminalType.Pax_A_Series:
                case PaymentTerminalType.Pax_E_Series:
                    return;
            }

            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintPaymentReceipt(response, SelectedSaleOrder, signed, paymentId);
            }

            if (App.UseEloPaypoint)
            {
                PrintEloPaymentReceipt(response, SelectedSaleOrder);
            }

            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                try
                {
                    await PrinozoPrintService.PrintPaymentReceipt(
                        App.ReceiptPrinterIpAddress,
                        response,
                        SelectedSaleOrder,
                        signed, paymentId);
                }
                catch (Exception Ex)
                {
                    deviceInfo.LongToast("Network printer unable to print: " + Ex.Message);

                }
            }
        }

        public async Task PrintNetworkReceipt(SaleOrderDto saleOrder)
        {
            // Sends the paid receipt to the network printer at App.ReceiptPrinterIpAddress.
            await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder);
        }

        public async Task PrintPOSXReceipt(SaleOrderDto saleOrder)
        {
            await PrinozoPrintService.PosxPrintPaidReceiptAsync(saleOrder);
        }

        public void PrintEloReceipt(SaleOrderDto saleOrder)
        {
            // Uses eloPaypointService, so App.UseEloPaypoint must have been set when this instance
            // was built.
            eloPaypointService.PrintPaidReceipt(saleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
        }
        public void PrintEloPaymentReceipt(EMVSaleResponse response, SaleOrderDto saleOrderDto)
        {
            // Same Elo precondition as PrintEloReceipt; this prints the per-payment slip rather
            // than the paid order receipt.
            eloPaypointService.PrintPaymentReceipt(response, saleOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
        }

        /// <summary>
        /// Collects the order's gift card items before ClearPaymentScreen empties the screen, then
        /// shows a thank-you. It raises DisplaySendReceiptConfirm when there are no gift card
        /// items, or ActivateOrReloadGiftCard with only those items when there are. After the reset
        /// it works from the order passed in, whose item list must not be null.
        /// </summary>
        private void GiftCardActivationAndResetScreen(SaleOrderDto mySaleOrder)
        {
            bool hasGiftCardItem = false;
            var myGiftCardItems = new List<SaleOrderItemDto>();
            foreach (var item in mySaleOrder.SaleOrderItems)
            {
                if (item.IsGiftCard)
                {
                    hasGiftCardItem = true;
                    myGiftCardItems.Add(item);
                }
            }

            ClearPaymentScreen();

            if (!hasGiftCardItem)
            {
                // Written to eloPaypoint and the VFD service without checking UseEloPaypoint or
                // UsePOSX.
                eloPaypoint.ShowCustomerDisplay("Thank you", "send receipt options");
                VFDService.Print("Thank you", "");
                var vfdData = new VFDdata();
                vfdData.type = "text";
                vfdData.title = "** PRINOZO System **";
                vfdData.content = "THANK YOU";
                VFDService.PrintViceLCD(vfdData);

                DisplaySendReceiptConfirm(mySaleOrder, mySaleOrder.CustomerEmailAddress, mySaleOrder.CustomerPhone);
            }
            else
            {
                ActivateOrReloadGiftCard(mySaleOrder, myGiftCardItems);

                eloPaypoint.ShowCustomerDisplay("Thank you", "");
                VFDService.Print("Thank you", "");
                var vfdData = new VFDdata();
                vfdData.type = "text";
                vfdData.title = "** PRINOZO System **";
                vfdData.content = "THANK YOU";
                VFDService.PrintViceLCD(vfdData);
            }
        }

        /// <summary>
        /// Records a manually keyed payment by adding it to the order and posting the whole order,
        /// rather than posting the payment on its own.
        /// </summary>
        private async Task StandAlonePaymentAsync()
        {
            var payment = new PaymentDto
            {
                OrderId = SelectedSaleOrder.Id
            };

            if (TransNo > 0)
                payment.PaymentMethod = "BankCard";
            else
                payment.PaymentMethod = "External";

            payment.TerminalIPAddress = string.Empty;
            payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
            // The charged amount is payment plus tip, and cashback is stored only in its own
            // field. Example: 50.00 with a tip of 7.50 and cashback of 20.00 gives Amount 57.50,
            // Gratuity 7.50 and Cashback 20.00.
            payment.Amount = PaymentAmount + TipAmount;
            payment.RecordNo = TransNo.ToString();
            payment.AcctNo = CardNo;
            payment.AuthCode = AuthCode;
            payment.Gratuity = TipAmount;
            payment.Cashback = CashbackAmount;
            payment.Ref = RefText;
            payment.OperatorId = App.TerminalUser.UserName;
            payment.UserTrace = App.TerminalUser.UserName;
            // Local time as month/day/year with a 12-hour clock and an AM/PM marker.
            payment.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

            // The in-memory order takes the payment before the post, and its cashback total grows
            // by the payment's cashback.
            SelectedSaleOrder.Payments.Add(payment);
            SelectedSaleOrder.PaidAmount += payment.Amount;
            SelectedSaleOrder.Cashback += payment.Cashback;

            try
            {
                var api = new PrinozoApi<SaleOrderDto>();
                var postApi = await api.PostAsync("saleorders", SelectedSaleOrder);
                // The server's reply, with its quote marks stripped, becomes the order number, and
                // the local copy is saved with that number.
                SelectedSaleOrder.OrderNumber = postApi.Replace("\"", "");
                sqliteDatabase.UpdateSaleOrder(SelectedSaleOrder, true);
            }
            catch
            {
                // On any post failure the order is still saved locally with the new payment, so it
                // is not lost. The payment is then taken off the order in memory so that a retry
                // does not add it twice. The reload then uses the order number that was already set.
                sqliteDatabase.UpdateSaleOrder(SelectedSaleOrder, true);
                SelectedSaleOrder.Payments.Remove(payment);
                SelectedSaleOrder.PaidAmount -= payment.Amount;
                DisplayNotification.Invoke("Unable to post the sale order");
            }

            var mySaleOrder = await ExecuteLoadSingleOrder(SelectedSaleOrder.OrderNumber);
            // Unlike the card path, any balance above zero keeps the order open, and a null reload
            // ends with nothing printed.
            if (mySaleOrder != null && mySaleOrder.BalanceDue > 0)
            {
                SelectedSaleOrder = mySaleOrder;
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);
                TipAmount = 0;
                PaymentAmount = Math.Round((SelectedSaleOrder.BalanceDue), 2);
                TotalAmount = PaymentAmount;
            }
            else
            {
                // IsBusy stays true only while a settled order is printed; a null reload leaves it
                // false and the method ends with nothing printed.
                IsBusy = mySaleOrder != null;
                if (mySaleOrder != null)
                {
                    if (App.BusinessType.Contains("Restaurant"))
                    {
                        if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                        {
                            //print kitchen order here
                            mySaleOrder = await PrinozoPrintService.
                                PrintKitchenOrder(App.KitchenPrinterIpAddress, mySaleOrder,
                                App.KitchenPrinterSmallFont);
                        }
                    }

                    // Each printer check is independent, so every configured printer gets the paid
                    // receipt.
                    if (App.UsePOSX)
                    {
                        //print customer receipt
                        await PrinozoPrintService.PosxPrintPaidReceiptAsync(mySaleOrder);
                    }

                    if (App.UseEloPaypoint)
                    {
                        eloPaypointService.PrintPaidReceipt(mySaleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                    }

                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        //print customer receipt
                        await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, mySaleOrder);
                    }

                    // Pax A, E and A EX terminals also print the stand-alone receipt through the
                    // payment service.
                    if (App.TerminalType == PaymentTerminalType.Pax_A_Series
                        || App.TerminalType == PaymentTerminalType.Pax_E_Series
                        || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                    {
                        await paymentService.PrintStandAlonePaymentReceipt(mySaleOrder);
                    }

                    // Upper-cased match. Salons with tech receipts enabled also get a tech copy on
                    // the network printer and on Pax A, E or A EX terminals.
                    if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
                    {

                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            //print tech receipt
                            await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, mySaleOrder, true);
                        }

                        if (App.TerminalType == PaymentTerminalType.Pax_A_Series
                        || App.TerminalType == PaymentTerminalType.Pax_E_Series
                        || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                        {
                            await paymentService.PrintTechReceipt(mySaleOrder);
                        }
                    }

                    // Cleared before the gift card and receipt-prompt step runs.
                    IsBusy = false;

                    //check to see if got gift card sold in the sale order
                    GiftCardActivationAndResetScreen(mySaleOrder);
                }
            }
        }

        /// <summary>
        /// The same flow as the stand-alone path, except that only the payment record is posted and
        /// the order is reloaded by id. A failed post comes back from PrinozoApi as error text.
        /// </summary>
        private async Task NativePaymentAsync()
        {
            var payment = new PaymentDto
            {
                OrderId = SelectedSaleOrder.Id
            };

            if (TransNo > 0)
                payment.PaymentMethod = "BankCard";
            else
                payment.PaymentMethod = "External";

            payment.TerminalIPAddress = string.Empty;
            payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
            payment.Amount = PaymentAmount + TipAmount;
            payment.RecordNo = TransNo.ToString();
            payment.AcctNo = CardNo;
            payment.AuthCode = AuthCode;
            payment.Gratuity = TipAmount;
            payment.Cashback = CashbackAmount;
            payment.Ref = RefText;
            payment.OperatorId = App.TerminalUser.UserName;
            payment.UserTrace = App.TerminalUser.UserName;
            payment.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

            var postPayment = new PrinozoApi<PaymentDto>();
            // Not wrapped in a try block, unlike the other posts in this class.
            string apiResult = await postPayment.PostAsync("payments", payment);
            string message = string.Empty;
            // An empty order number always counts as a failed reply, and the operator is shown the
            // raw reply.
            if (!string.IsNullOrEmpty(SelectedSaleOrder.OrderNumber) && apiResult.Contains(SelectedSaleOrder.OrderNumber))
            {
                message = "Payment completed";
            }
            else
            {
                message = apiResult;
                var msgStr = "Order #" + SelectedSaleOrder.OrderNumber +
                    $"{Environment.NewLine}Amount: {payment.Amount:c}" +
                    $"{Environment.NewLine}{message}";
                DisplayNotification.Invoke(msgStr);
            }

            // The reload and everything after it match StandAlonePaymentAsync step for step.
            var mySaleOrder = await ExecuteLoadSingleOrder(SelectedSaleOrder.Id);
            if (mySaleOrder != null && mySaleOrder.BalanceDue > 0)
            {
                SelectedSaleOrder = mySaleOrder;
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);
                TipAmount = 0;
                PaymentAmount = Math.Round((SelectedSaleOrder.BalanceDue), 2);
                TotalAmount = PaymentAmount;
            }
            else
            {
                IsBusy = mySaleOrder != null;
                if (mySaleOrder != null)
                {
                    if (App.BusinessType.Contains("Restaurant"))
                    {
                        if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                        {
                            //print kitchen order here
                            mySaleOrder = await PrinozoPrintService.
                                PrintKitchenOrder(App.KitchenPrinterIpAddress, mySaleOrder,
                                App.KitchenPrinterSmallFont);
                        }
                    }

                    if (App.UsePOSX)
                    {
                        //print customer receipt
                        await PrinozoPrintService.PosxPrintPaidReceiptAsync(mySaleOrder);
                    }

                    if (App.UseEloPaypoint)
                    {
                        eloPaypointService.PrintPaidReceipt(mySaleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                    }

                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        //print customer receipt
                        await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, mySaleOrder);
                    }

                    if (App.TerminalType == PaymentTerminalType.Pax_A_Series
                        || App.TerminalType == PaymentTerminalType.Pax_E_Series
                        || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                    {
                        await paymentService.PrintStandAlonePaymentReceipt(mySaleOrder);
                    }

                    if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
                    {

                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            //print tech receipt
                            await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, mySaleOrder, true);
                        }

                        if (App.TerminalType == PaymentTerminalType.Pax_A_Series
                        || App.TerminalType == PaymentTerminalType.Pax_E_Series
                        || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                        {
                            await paymentService.PrintTechReceipt(mySaleOrder);
                        }
                    }

                    IsBusy = false;

                    //check to see if got gift card sold in the sale order
                    GiftCardActivationAndResetScreen(mySaleOrder);
                }
            }
        }

        /// <summary>
        /// Strips parentheses, spaces and hyphens from the phone, so (555) 123-4567 becomes
        /// 5551234567, while other characters such as a leading plus stay. The body carries only
        /// the business name, and the order number goes in the query string. customerPhone must not
        /// be null.
        /// </summary>
        public async Task SendSmsReceiptAsync(string orderNumber, string customerPhone)
        {
            IsBusy = true;

            var smsMsg = new SmsMessageDto();
            smsMsg.ToPhone = customerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            smsMsg.MessageBody = App.BusinessName;

            var postApi = new PrinozoApi<SmsMessageDto>();
            string apiResult = await postApi.PostAsync("SmsService?orderNumber=" + orderNumber, smsMsg);
            IsBusy = false;
            // The API reply is shown as a toast with every colon removed.
            deviceInfo.LongToast(apiResult.Replace(":", ""));
        }
        /// <summary>
        /// With no transaction number, Dejavoo Vega terminals look up by the order's LocalId as the
        /// reference, while other terminals send no reference. With a number, that number is the
        /// reference on any terminal. Every request asks for credit card transactions.
        /// </summary>
        public async Task ViewTransactions(string transno = "")
        {
            DisplayTransRequest request;

            if (String.IsNullOrEmpty(transno))
            {
                if(App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                    request = new DisplayTransRequest()
			    {
				    TransType = EDCTransType.Credit.ToInt(),//char 2 1~6
				    EDCType = EDCGeneralType.Credit.ToInt(),//char 1 1 2 3 4
				    CardType = 99,//char 2 
				    PaymentType = PaymentType.Card.ToInt(),//char 1 1 CASH 2 Credit :,;
                    RefNum = SelectedSaleOrder.LocalId.ToString(),//char 20
			    };
                else
                    request = new DisplayTransRequest()
                    {
                        TransType = EDCTransType.Credit.ToInt(),//char 2 1~6
				        EDCType = EDCGeneralType.Credit.ToInt(),//char 1 1 2 3 4
				        CardType = 99,//char 2 
				        PaymentType = PaymentType.Card.ToInt(),//char 1 1 CASH 2 Credit :,;
                    };
            }
            else
            {
                request = new DisplayTransRequest()
			    {
				    TransType = EDCTransType.Credit.ToInt(),//char 2 1~6
				    EDCType = EDCGeneralType.Credit.ToInt(),//char 1 1 2 3 4
				    CardType = 99,//char 2 
				    PaymentType = PaymentType.Card.ToInt(),//char 1 1 CASH 2 Credit :,;
                    RefNum = transno
			    };
            }

			// The reply is passed to DisplayTrans without being checked, so the view handles any
			// empty or failed result.
			var response = await paymentService.DisplayTransaction(request);

			DisplayTrans(response);

		}
    }
}
