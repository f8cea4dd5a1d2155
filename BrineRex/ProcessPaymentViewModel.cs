/*
 * Runs a card-payment screen for one sale order. The constructor turns app settings into
 * visibility flags, seeds the payment, tip and total amounts, and may start tip and cash-back
 * prompts on the terminal at once. Processing takes one of two routes. In external mode it records
 * the payment on the server directly. Otherwise it sends an EMV sale through ICardPayment and,
 * when the call throws or reports a duplicate, rebuilds the result from the terminal's last
 * transaction. ProcessPaymentCompletion then posts a PaymentDto to the cloud (queuing it locally
 * on failure), prints receipts, and either re-seeds for the remaining balance or resets the
 * screen.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.SimpleAudioPlayer;
using Sockets.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    /// <summary>
    /// Per-screen payment state on top of CartBaseViewModel, which supplies IsBusy, Title and
    /// SetProperty. PaymentAmount, TipAmount and CashbackAmount each recompute TotalAmount in their
    /// setters, and TotalAmount mirrors itself to the customer display, so the four amounts stay
    /// linked whichever one callers set.
    /// </summary>
    public class ProcessPaymentViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Set to true by the SaleOrderItems setter when an assigned collection holds more than one
        /// item; no shown code sets it back to false, so it stays true after a later assignment of
        /// a shorter list.
        /// </summary>
        internal bool _multipleItems = false;
        /// <summary>
        /// Resolved from the Autofac container in the constructor. Every terminal call made here
        /// goes through it: the EMV sale, text prompts, the confirm dialog, signature capture, tip
        /// adjustment, transaction lookup and terminal receipt printing.
        /// </summary>
        internal ICardPayment paymentService;
        private readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Local store where a PaymentDto is kept as JSON with IsPosted false whenever the cloud
        /// post cannot be confirmed, and where sale orders are updated after a tip adjustment.
        /// </summary>
        private PrinozoDatabase sqliteDatabase = new PrinozoDatabase();
        /// <summary>
        /// Serialises a PaymentDto into the JsonStringProperty of the unposted local payment
        /// records.
        /// </summary>
        private JsonHelpers<PaymentDto> paymentJsonHelper = new JsonHelpers<PaymentDto>();
        public ReportPaymentDto reportPaymentDto { get; set; }
        
        /// <summary>
        /// Callbacks the view assigns. The shown code invokes them without null checks, so each one
        /// reached on a path must be set before that path runs. DisplaySendReceiptConfirm receives
        /// the order, the payment (null after an external payment), and the customer's email and
        /// phone.
        /// </summary>
        public Action<SaleOrderDto, PaymentDto, string, string> DisplaySendReceiptConfirm;
        /// <summary>
        /// The bool argument is passed to the view handler as it is; each caller picks it, and its
        /// meaning belongs to the handler.
        /// </summary>
        public Action<string, bool> DisplayNotification;
        public Action<string, bool> DisplayUserVerifyPayment;
        public Action<SaleOrderDto, List<SaleOrderItemDto>> ActivateOrReloadGiftCard;
        /// <summary>
        /// Invoked at the start of ProcessCardPayment, before any amount is read for the sale.
        /// </summary>
        public Action TipBoxUnfocus;
        /// <summary>
        /// Invoked instead of processing when App.InsertCardWarning is on; nothing else runs after
        /// it in OnProcessCardPayment.
        /// </summary>
        public Action AskCustomeInsertCard;
        /// <summary>
        /// Invoked on each retry while the terminal's signature call keeps answering REMOVE CARD.
        /// </summary>
        public Action DisplayRemoveCard;
        /// <summary>
        /// Receives the terminal's transaction list from the public ViewTransactions(string)
        /// overload.
        /// </summary>
        public Action<DisplayTransResponse> DisplayTrans;
        /// <summary>
        /// This field and eloPaypointService hold the same service type. eloPaypoint is resolved on
        /// every construction and drives the customer display. eloPaypointService is resolved only
        /// when App.UseEloPaypoint is true and is used for receipt printing.
        /// </summary>
        public IEloPaypointService eloPaypoint;
        private readonly IOpenAppService openApp;
        private IEloPaypointService eloPaypointService;
        /// <summary>
        /// The order being paid. After an external payment it is replaced by a fresh server copy.
        /// ClearPaymentScreen sets it to an empty order. After a terminal payment it is changed in
        /// place: the payment is appended and the paid amount and cash back are raised.
        /// </summary>
        private SaleOrderDto SelectedSaleOrder;
        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        /// <summary>
        /// The last EMV sale request and response. They are fields because PostPaymentRerrorHandler
        /// reads req and assigns response, and because the on-screen signature path returns before
        /// ProcessPaymentCompletion is called.
        /// </summary>
        internal EMVSaleRequest req;
        internal EMVSaleResponse response;

        /// <summary>
        /// Assigned only when a terminal payment leaves at least one cent still due; it then holds
        /// the partly paid order.
        /// </summary>
        public SaleOrderDto PaidSaleOrder
        {
            get { return paidSaleOrder; }
            set { SetProperty(ref paidSaleOrder, value); }
        }

        private SaleOrderDto paidSaleOrder;

        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get => saleOrderItems;
            set
            {
                SetProperty(ref saleOrderItems, value);
                // Count is read right after the store, so the value must not be null;
                // ClearPaymentScreen assigns an empty collection for that reason.
                if (saleOrderItems.Count > 1)
                {
                    _multipleItems = true;
                }
            }
        }

        /// <summary>
        /// Card Payment using magcard/manual entry constructor
        /// </summary>
        public ProcessPaymentViewModel(SaleOrderDto selectedSaleOrder, bool isMoto)
        {
            // Resolved first so the customer-interface task started at the end of the constructor
            // has a payment service to call.
            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            if (App.UseEloPaypoint)
            {
                eloPaypointService = DependencyService.Get<IEloPaypointService>();
            }

            // ExternalMode starts as the inverse of App.IntegratedPaymentMode. When true,
            // ProcessCardPayment records the payment on the server without driving a terminal.
            // IsRefVisible, set below from the same setting, shows the reference entry in that
            // mode.
            if (App.IntegratedPaymentMode)
            {
                ExternalMode = false;
            }
            else
            {
                ExternalMode = true;
            }

            // Any AppFunction containing KIOSK, in any letter case, clears IsNotKIOSMode.
            // ProcessTerminalPaymentAsync tests for the same word case-sensitively before asking
            // the terminal for a tip.
            if (App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                IsNotKIOSMode = false;
            }
            else
            {
                IsNotKIOSMode = true;
            }

            if (App.AskCashBack)
            {
                IsCashbackVisible = true;
            }
            else
            {
                IsCashbackVisible = false;
            }

            // When tips are asked, the four preset rates are exposed as formatted strings, and
            // ProcessBtnEnable starts false further down. Setting TipAmount or CashbackAmount
            // turns it back on, even to zero.
            if (App.AskTip)
            {
                IsTipVisible = true;
                if (App.ShowTipRecommendation)
                {
                    IsTipRecommendationVisible = true;
                    // P2 formats a rate as a percent with two decimals in the current culture, so
                    // a rate of 0.15 shows as 15.00 with the culture's percent sign.
                    Tip1 = App.Tip1.ToString("P2");
                    Tip2 = App.Tip2.ToString("P2");
                    Tip3 = App.Tip3.ToString("P2");
                    Tip4 = App.Tip4.ToString("P2");
                }
                else
                {
                    IsTipRecommendationVisible = false;
                }
            }
            else
            {
                IsTipVisible = false;
                IsTipRecommendationVisible = false;
            }

            if (App.IntegratedPaymentMode)
            {
                IsRefVisible = false;
            }
            else
            {
                IsRefVisible = true;
            }

            // Disables the no-tip choice only when auto gratuity is on and the order already
            // carries tips.
            if (App.AutoGratuity && selectedSaleOrder.Tips > 0)
            {
                EnableNoTip = false;
            }
            else
            {
                EnableNoTip = true;
            }

            // Plain auto-property with no SetProperty call; it is assigned only here.
            if (App.DueAmountReadOnly)
            {
                dueAmountEditable = false;
            }
            else
            {
                dueAmountEditable = true;
            }

            // eloPaypoint is resolved, and its peripherals enabled, whatever App.UseEloPaypoint
            // holds. No amount is assigned before this point, and that order matters because the
            // TotalAmount setter calls eloPaypoint.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            openApp = DependencyService.Get<IOpenAppService>();
            eloPaypoint.EnablePeripherals(true);

            Title = "CREDIT/DEBIT PAYMENT";
            // CanExecute follows CanProcessPayment, so the command is disabled while PaymentAmount
            // is zero or below. The PaymentAmount setter and ClearPaymentScreen call
            // ChangeCanExecute so that Xamarin.Forms queries it again.
            ProcessPaymentCommand = new Command(
                async x => await OnProcessCardPayment(), y => CanProcessPayment());

            // Takes a percent string such as "15%" from the view; OnAddTip turns it into an
            // amount.
            TipCommand = new Command<string>(OnAddTip);

            SelectedSaleOrder = selectedSaleOrder;
            // Copies the order's items into a new collection; an order with two or more items also
            // sets _multipleItems through the setter.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);

            // In a split payment each share is App.SplittedPaymentAmount unless the balance is
            // below one share plus 1. With 100.00 due and a 25.00 share, 25.00 is charged. With
            // 25.50 left, which is below 26.00, the whole 25.50 is charged and the tip is cleared.
            if (App.SplitBy > 1 && App.SplittedPaymentAmount > 0)
            {
                if (SelectedSaleOrder.BalanceDue >= App.SplittedPaymentAmount + 1)
                {
                    PaymentAmount = Math.Round(App.SplittedPaymentAmount, 2);
                }
                else
                {
                    PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
                    TipAmount = 0;
                }
            }
            else
            {
                // Outside a split, the order's stored tips are taken out of the payment and moved
                // into TipAmount: a balance of 55.00 with 5.00 of tips gives a PaymentAmount of
                // 50.00 and a TipAmount of 5.00.
                PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue - SelectedSaleOrder.Tips, 2);
                TipAmount = SelectedSaleOrder.Tips;
            }
            // The height grows by 100 per item on a 300 base: 3 items give 600. The item count is
            // read from App.SaleOrder.
            ScrollViewHeight = (int)App.SaleOrder.ItemCount * 100 + 300;
            TotalAmount = PaymentAmount;

            // Pushes the starting total to whichever customer displays are configured.
            ShowVFD();

            if (App.AskTip)
            {
                ProcessBtnEnable = false;
            }
            else
            {
                ProcessBtnEnable = true;
            }

            IsSubmitButtonEnabled = true;
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
            
            // Customer-interface setups, other than the two Pax_A_Series types, start the tip,
            // cash-back and confirm prompts on the terminal right away. A constructor cannot
            // await, so the task is kept in ProcessPaymentCustomerInterfaceTask. The method
            // catches its own exceptions.
            if (App.CustomerInterface && App.TerminalType != PaymentTerminalType.Pax_A_Series && App.TerminalType != PaymentTerminalType.Pax_A_Series_NP)
            {
                ProcessPaymentCustomerInterfaceTask = ProcessCustomerInterfacePayment(true);
            }
        }

        /// <summary>
        /// The eloPaypoint display is updated on its own when enabled. VFDService and HPCFDService
        /// are alternatives chosen by App.UsePOSX. The HPCFDService screen shows either the sale
        /// and the chosen tip (paraTip above zero) or a tip question with the current total.
        /// </summary>
        public void ShowVFD(decimal paraTip = 0)
        {
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Total:", $"{TotalAmount:c}");
            }

            if (App.UsePOSX )
            {
                VFDService.Print("Total:", $"{TotalAmount:c}");
                var d = new VFDdata();
                d.type = "text";
                d.title = "Credit/Debit payment";
                d.content = $"{TotalAmount:c}";
                VFDService.PrintViceLCD(d);
            }
            else if(paraTip > 0 )
            {
                HPCFDdata vfdData = new HPCFDdata();
                vfdData.ScreenName = "Payment";
                vfdData.CompanyName = App.BusinessName;
                vfdData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                // With a tip chosen, the amount shown is sale plus tip: 40.00 and 6.00 show 46.00.
                // Cash back is not included here.
                vfdData.Name = $"Sales: {PaymentAmount:c}.\nTip: {paraTip:c}";
                vfdData.Amount = PaymentAmount + paraTip;
                // The QR payload is the store key followed by today's date as DateTime formats it
                // in the current culture.
                vfdData.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                HPCFDService.PrintHPCDF(vfdData);
            }
            else
            {
                HPCFDdata vfdData = new HPCFDdata();
                vfdData.ScreenName = "Payment";
                vfdData.CompanyName = App.BusinessName;
                vfdData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                vfdData.Name = $"Sales: {PaymentAmount:c}.\nHow much would you like to add as tip?";
                vfdData.Amount = TotalAmount;
                vfdData.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                HPCFDService.PrintHPCDF(vfdData);
            }
        }
        /// <summary>
        /// Called from ProcessPaymentCompletion when the cloud reply names this order's number. It
        /// uses the same display choice as ShowVFD, with a check-mark image on the HPCFDService
        /// screen.
        /// </summary>
        private void ShowVFDThankYou()
        {
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Thank you", "");
            }

            if (App.UsePOSX)
            {
                VFDService.Print("Thank you", "");
                VFDService.PrintViceLCD(new VFDdata() { type = "text", title = "Thank you", content = "" });
            }
            else
            {
                HPCFDdata vfdData = new HPCFDdata();
                vfdData.ScreenName = "Payment";
                vfdData.CompanyName = App.BusinessName;
                vfdData.ImageUrl = CFDEnum.CheckMark.ToString();
                vfdData.Name = "THANK YOU\n\n";
                vfdData.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                HPCFDService.PrintHPCDF(vfdData);
            }
        }

        /// <summary>
        /// Resets the screen after an order is fully paid. The empty collection keeps the
        /// SaleOrderItems setter's Count check from failing. ProcessBtnEnable turns off, and
        /// ChangeCanExecute queries CanProcessPayment again; PaymentAmount itself is left
        /// unchanged.
        /// </summary>
        public void ClearPaymentScreen()
        {
            SelectedSaleOrder = new SaleOrderDto();
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
            TotalAmount = 0;
            ProcessBtnEnable = false;
            InstructionText = "tap GO BACK Button";

            ProcessPaymentCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Strips the percent sign and applies the rate to PaymentAmount, rounded to cents: "15%"
        /// on 40.00 gives 6.00. decimal.Parse throws if what remains is not a number. Setting
        /// TipAmount recomputes TotalAmount and enables processing, and the display then shows sale
        /// plus tip.
        /// </summary>
        private void OnAddTip(string tipRate)
        {
            tipRate = tipRate.Replace("%", "");
            TipAmount = Math.Round((PaymentAmount * decimal.Parse(tipRate) / 100), 2);

            ShowVFD(TipAmount);
        }

        #region VisualElement Properties
        /// <summary>
        /// Plain auto-property, set once in the constructor and not passed through SetProperty.
        /// </summary>
        public int ScrollViewHeight { get; set; }

        private bool isSignaturePadVisible;

        /// <summary>
        /// This flag and IsNonSignaturePadVisible are always set together to opposite values. The
        /// pad appears after a passed sale when App.OnScreenSignature is on, and
        /// ProcessPaymentCompletion hides it again.
        /// </summary>
        public bool IsSignaturePadVisible
        {
            get => isSignaturePadVisible;

            set 
            { 
                SetProperty(ref isSignaturePadVisible, value);
            }
        }

        private bool isNonSignaturePadVisible;

        public bool IsNonSignaturePadVisible
        {
            get => isNonSignaturePadVisible;

            set
            {
                SetProperty(ref isNonSignaturePadVisible, value);
            }
        }


        /// <summary>
        /// Seeded from App.IntegratedPaymentMode but bindable, so ProcessCardPayment checks this
        /// property as well as the app setting.
        /// </summary>
        private bool externalMode;

        public bool ExternalMode
        {
            get => externalMode;

            set
            {
                SetProperty(ref externalMode, value);
            }
        }

        private bool isNotKIOSMode;

        public bool IsNotKIOSMode
        {
            get => isNotKIOSMode;

            set
            {
                SetProperty(ref isNotKIOSMode, value);
            }
        }

        private bool isCashbackVisible;

        public bool IsCashbackVisible
        {
            get => isCashbackVisible;

            set
            {
                SetProperty(ref isCashbackVisible, value);
            }
        }

        private bool enableNoTip;

        public bool EnableNoTip
        {
            get => enableNoTip;

            set
            {
                SetProperty(ref enableNoTip, value);
            }
        }

        private bool isTipVisible;

        public bool IsTipVisible
        {
            get => isTipVisible;

            set
            {
                SetProperty(ref isTipVisible, value);
            }
        }

        private bool isTipRecommendationVisible;

        public bool IsTipRecommendationVisible
        {
            get => isTipRecommendationVisible;

            set
            {
                SetProperty(ref isTipRecommendationVisible, value);
            }
        }

        private string tip1;

        public string Tip1
        {
            get => tip1;

            set 
            { 
                SetProperty(ref tip1, value);
            }
        }

        private string tip2;

        public string Tip2
        {
            get => tip2;

            set
            {
                SetProperty(ref tip2, value);
            }
        }

        private string tip3;

        public string Tip3
        {
            get => tip3;

            set
            {
                SetProperty(ref tip3, value);
            }
        }

        private string tip4;

        public string Tip4
        {
            get => tip4;

            set
            {
                SetProperty(ref tip4, value);
            }
        }

        /// <summary>
        /// Computed on each read from the stored rate times 100 with " %" appended, instead of the
        /// culture percent format used for Tip1 to Tip4.
        /// </summary>
        public string Tip1Text     {   get { return ($"{(App.Tip1 * 100)} %"); }}
        public string Tip2Text { get { return ($"{(App.Tip2 * 100)} %"); } }
        public string Tip3Text { get { return ($"{(App.Tip3 * 100)} %"); } }
        public string Tip4Text { get { return ($"{(App.Tip4 * 100)} %"); } }

        private bool isRefVisible;

        public bool IsRefVisible
        {
            get => isRefVisible;

            set
            {
                SetProperty(ref isRefVisible, value);
            }
        }

        #endregion

        /// <summary>
        /// Only PaymentAmount is checked, so a payment made up only of tip or cash back cannot run
        /// through the command.
        /// </summary>
        private bool CanProcessPayment() { return PaymentAmount > 0; }

        private bool processBtnEnable;

        public bool ProcessBtnEnable
        {
            get => processBtnEnable;

            set
            {
                SetProperty(ref processBtnEnable, value);
            }
        }

        private bool isSubmitButtonEnabled;

        public bool IsSubmitButtonEnabled
        {
            get => isSubmitButtonEnabled;

            set
            {
                SetProperty(ref isSubmitButtonEnabled, value);
            }
        }

        private string instructionText;

        public string InstructionText
        {
            get => instructionText;

            set
            {
                SetProperty(ref instructionText, value);
            }
        }

        public Command ProcessPaymentCommand { get; private set; }
        public Command<string> TipCommand { get; private set; }

        private decimal tipAmount;

        public decimal TipAmount
        {
            get => tipAmount;

            // Every tip change recomputes TotalAmount from the three parts and enables processing,
            // even when the new tip is zero. Since each amount setter recomputes the sum, callers
            // may set the parts in any order.
            set
            {
                SetProperty(ref tipAmount, value);
                TotalAmount = PaymentAmount + TipAmount + CashbackAmount;
                ProcessBtnEnable = true;
            }
        }

        private decimal cashbackAmount;

        public decimal CashbackAmount
        {
            get => cashbackAmount;

            // Same rule as TipAmount: the total is rebuilt and processing is enabled on every
            // change.
            set
            {
                SetProperty(ref cashbackAmount, value);
                TotalAmount = PaymentAmount + TipAmount + CashbackAmount;
                ProcessBtnEnable = true;
            }
        }

        private string refText;

        public string RefText
        {
            get => refText;

            set
            {
                SetProperty(ref refText, value);
            }
        }

        public bool dueAmountEditable {get;set;}
        private decimal paymentAmount;

        public decimal PaymentAmount
        {
            get => paymentAmount;

            // Recomputes TotalAmount from the stored fields and refreshes the command, whose
            // enabled state depends on this value being above zero.
            set
            {
                SetProperty(ref paymentAmount, value);
                TotalAmount = paymentAmount + TipAmount + CashbackAmount;

                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        private decimal totalAmount;

        public decimal TotalAmount
        {
            get => totalAmount;

            // Every change is mirrored to the eloPaypoint customer display, so eloPaypoint must be
            // resolved before any amount is set. Setting TotalAmount directly does not change the
            // three parts, and the next change to any part overwrites it with their sum.
            set
            {
                SetProperty(ref totalAmount, value);
                eloPaypoint.ShowCustomerDisplay("Total:", $"{TotalAmount:c}");
            }
        }

        /// <summary>
        /// Null unless the constructor started the customer-interface flow; when set, it can be
        /// awaited to learn when that flow has ended.
        /// </summary>
        public Task ProcessPaymentCustomerInterfaceTask { get; private set; }

        #region private methods

        /// <summary>
        /// Fetches one order from the saleorders endpoint. It returns null both when the server
        /// returns nothing and when the call throws; only the throwing case tells the user. IsBusy
        /// is cleared on both paths.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                var dataStore = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                var saleOrder = await dataStore.GetAsync($"saleorders/{orderId}");
                IsBusy = false;
                if (saleOrder != null)
                {
                    return saleOrder;
                }
                return null;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification($"Unable to load the specific sale order", true);
                return null;
            }
        }

        /// <summary>
        /// With the insert-card warning on, only the view's prompt runs and no payment starts here;
        /// the internal ProcessCardPayment is what runs the payment.
        /// </summary>
        private async Task OnProcessCardPayment()
        {
            if (App.InsertCardWarning)
            {
                AskCustomeInsertCard();
            }
            else 
            {
                await ProcessCardPayment();
            }
        }

        /// <summary>
        /// TipBoxUnfocus is invoked before any amount is read. The total goes to VFDService
        /// whatever App.UsePOSX holds, unlike ShowVFD. All terminal case labels and the default
        /// make the same call with the configured signature settings.
        /// </summary>
        internal async Task ProcessCardPayment()
        {
            TipBoxUnfocus();
            VFDService.Print("Total:", $"{TotalAmount:c}");

            var d = new VFDdata();
            d.type = "text";
            d.title = "Credit/Debit payment";
            d.content = $"{TotalAmount:c}";
            VFDService.PrintViceLCD(d);


            #region Exadigm/DefaultPaymentIntegration
            // Either the app setting or the bindable ExternalMode property being in external form
            // sends the payment down the external route.
            if (!App.IntegratedPaymentMode || ExternalMode)
            {
                await ExternalPaymentAsync();
            }
            else
            {
                switch (App.TerminalType)
                {
                    case PaymentTerminalType.Pax_A_Series:
                        await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                        break;
                    case PaymentTerminalType.Pax_A_Series_NP:
                        await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                        break;
                    case PaymentTerminalType.Pax_A_Series_EX:
                        await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                        break;
                    case PaymentTerminalType.Pax_E_Series:
                        await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                        break;
                    default:
                        await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                        break;
                }
            }
            #endregion
        }

        /// <summary>
        /// Hands the selected order to a new ExadigmTerminalN5 instance, which processes the
        /// payment itself.
        /// </summary>
        private async Task ProcessSmartConnectPaymentAsync()
        {
            var exadigmPay = new ExadigmTerminalN5();
            await exadigmPay.ProcessPayment(SelectedSaleOrder);
        }

        /// <summary>
        /// Runs the customer-facing prompts in order: tip, then cash back, then a confirm dialog
        /// that lists each amount chosen. The sale follows. IsBusy stays on into the sale; the
        /// cancel and error branches here turn it off.
        /// </summary>
        private async Task ProcessCustomerInterfacePayment(bool isGSeries)
        {
            IsBusy = true;
            deviceInfo.LongToast("Please help customer on the payment terminal.\nThis screen waits until customer complete/cancel the payment");
            try
            {
                List<string> message = new List<string>();
                message.Add($"Amount due: {PaymentAmount:c}");
                if(App.AskTip)
                {
                    // A reply's typed text arrives in packetData.text.output. A numeric reply
                    // becomes the tip. A null reply or null text skips the tip and adds no line to
                    // the dialog.
                    var r = await paymentService.DisplayUserInput($"Payment: {PaymentAmount:c}", "Add tip?", false);
                    if (r != null)
                    {
                        if (r.packetData.text != null)
                        {
                            decimal tip = 0;
                            if (Decimal.TryParse(r.packetData.text.output, out tip))
                            {
                                TipAmount = tip;
                            }

                            // For Dejavoo_Vega, replies button2 to button4 set the tip to
                            // PaymentAmount times App.Tip1 to Tip3, unrounded: button2 with a 0.18
                            // rate on 50.00 gives 9.00. Any other reply uses the parsed number, or
                            // 0 when it did not parse.
                            if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                            {
                                switch (r.packetData.text.output)
                                {
                                    case "button2":
                                        TipAmount = PaymentAmount * App.Tip1;
                                        break;
                                    case "button3":
                                        TipAmount = PaymentAmount * App.Tip2;
                                        break;
                                    case "button4":
                                        TipAmount = PaymentAmount * App.Tip3;
                                        break;
                                    default:
                                        TipAmount = tip;
                                        break;
                                }
                            }
                            
                            // Each amount above zero becomes its own line in the confirm dialog,
                            // after the "Amount due" line.
                            if (TipAmount > 0)
                            {
                                message.Add($"Tip: {TipAmount:c}");
                            }
                        }
                    }
                }

                if (App.AskCashBack)
                {
                    // The cash-back prompt shows TotalAmount, which already includes any tip
                    // chosen above.
                    var r = await paymentService.DisplayUserInput($"Total: {TotalAmount:c}", "Cash back?", true);
                    if (r != null)
                    {
                        if (r.packetData.text != null)
                        {
                            decimal cback = 0;
                            if(Decimal.TryParse(r.packetData.text.output, out cback))
                            {
                                CashbackAmount = cback;
                            }

                             if (CashbackAmount > 0)
                            {
                                message.Add($"Cash back: {CashbackAmount:c}");
                            }
                        }
                    }
                }

                // Dejavoo_Vega skips the confirm dialog and goes straight to the sale with the
                // configured signature settings.
                if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                {
                    await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                    return;
                }                   

                message.Add($"Please confirm");
                var res = await paymentService.DisplayDialogBox($"Total: {TotalAmount:c}", message, true);

                // Only a reply whose button is "OK" goes on to the sale; any other button cancels
                // and tells the user.
                if (res.packetData.button == "OK")
                {
                    // Here the two Pax_A_Series types force front-screen signature off and
                    // on-screen signature on, while the other types keep the app settings.
                    switch (App.TerminalType)
                    {
                        case PaymentTerminalType.Pax_A_Series:
                            await ProcessTerminalPaymentAsync(false, true);
                            break;
                        case PaymentTerminalType.Pax_A_Series_NP:
                            await ProcessTerminalPaymentAsync(false, true);
                            break;
                        case PaymentTerminalType.Pax_A_Series_EX:
                            await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                            break;
                        case PaymentTerminalType.Pax_E_Series:
                            await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                            break;
                        default:
                            await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                            break;
                    }
                }
                else
                {
                    IsBusy = false;
                    DisplayNotification("Payment CANCELLED", false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the prompts, and any from ProcessTerminalPaymentAsync outside
                // its own try, end here as a connection failure, with the exception message in a
                // toast.
                IsBusy = false;
                DisplayNotification("Unable to connect to payment Terminal", false);
                deviceInfo.LongToast("Payment terminal: " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the terminal for a transaction list using fixed request codes. The callers treat
        /// the reply as the last transaction and match its ECRRefNum against the invoice number.
        /// </summary>
        public async Task<DisplayTransResponse> ViewTransactions()
        {
            DisplayTransRequest req = new DisplayTransRequest()
            {
                TransType = 2,
                EDCType = 1,
                CardType = 99,
                PaymentType = 2,
            };

            var resp = await paymentService.DisplayTransaction(req);
            return resp;
        }

        #region GSeries & EMV Payment
        /// <summary>
        /// Builds an EMV sale from the screen amounts and the order and sends it. Exceptions and
        /// duplicates are recovered by reading back the terminal's last transaction. The status is
        /// then checked, and the method either shows the on-screen signature pad or completes the
        /// payment.
        /// </summary>
        private async Task ProcessTerminalPaymentAsync(bool usePaxSigPad, bool onScreenSig)
        {
            IsBusy = true;
            ShowVFD();

            req = new EMVSaleRequest(true);
            req.PrintReceiptOnPinPad = "YES";
            req.RequestGratuity = false;
            // The terminal asks for a tip only when tips are asked, none is set yet, and
            // AppFunction does not contain KIOSK; this check is case-sensitive.
            if (App.AskTip && TipAmount == 0 && !App.AppFunction.Contains("KIOSK"))
            {
                req.RequestGratuity = true;
            }

            req.SignatureCapture = (usePaxSigPad || onScreenSig) ? true : false;
            req.TerminalPromForInput = true;
            req.Station = App.TerminalType.ToString();
            req.Transaction.Amount.Purchase = PaymentAmount;
            req.Transaction.Amount.Gratuity = TipAmount;
            req.Transaction.Amount.CashBack = CashbackAmount;
            // The order number serves as both invoice and reference when present, otherwise the
            // local id does (17 becomes "17"). Every recovery path matches the terminal's
            // ECRRefNum against this InvoiceNo.
            if (!string.IsNullOrEmpty(SelectedSaleOrder.OrderNumber))
            {
                req.Transaction.InvoiceNo = req.Transaction.RefNo = SelectedSaleOrder.OrderNumber;
            }
            else
            {
                req.Transaction.InvoiceNo = req.Transaction.RefNo = SelectedSaleOrder.LocalId.ToString();
            }
            // The device's unique identifier in upper case; null passes through when the device
            // service returns null.
            req.Transaction.TerminalID = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            req.Transaction.OperatorID = req.Transaction.UserTrace = App.TerminalUser.UserName;
            req.Transaction.PinPadIpAddress = App.TerminalIpAddress;
            req.Transaction.PinPadIpPort = App.TerminalPort.ToString();
            req.ManualEntry = onScreenSig;


            // Starts empty so the field is not null if EMVSale throws before assigning it.
            response = new EMVSaleResponse();

            try
            {
                response = await paymentService.EMVSale(req);
                // A configured terminal serial number replaces the response's ApplicationLabel,
                // which ProcessPaymentCompletion stores on the payment.
                if (!string.IsNullOrEmpty(App.TerminalSerialNo))
                {
                    response.TranResponse.ApplicationLabel = App.TerminalSerialNo;
                }
            }
            catch (Exception ex)
            {
                // When the sale call throws, the terminal may still have charged the card, so its
                // last transaction is read. A failure of that lookup is swallowed and treated as
                // no match.
                DisplayTransResponse resp = null;
                try
                {
                    resp = await ViewTransactions();
                }
                catch (Exception)
                {
                }
                if (resp != null && resp.ECRRefNum == req.Transaction.InvoiceNo)
                {
                    decimal amt = 0;
                    decimal.TryParse(resp.ApprovedAmount, out amt);

                    if (amt > 0)
                    {
                        // ApprovedAmount is parsed and divided by 100: "2500" becomes 25.00. With
                        // a purchase of 22.00, the 3.00 difference is booked as gratuity and
                        // Purchase becomes 25.00 minus 3.00, which is 22.00.
                        amt = amt / 100;

                        decimal tips = amt - req.Transaction.Amount.Purchase;
                        response = new EMVSaleResponse()
                        {
                            CmdResponse = new CmdResponse()
                            {
                                CmdStatus = resp.ResultCode,
                                TextResponse = resp.ResultTxt
                            },
                            TranResponse = new TranResponse()
                            {
                                AcctNo = resp.BogusAccountNum,
                                RecordNo = resp.RefNum,
                                Amount = new Amount()
                                {
                                    Authorize = (amt),
                                    Gratuity = tips,
                                    Purchase = (amt - tips)
                                },
                                AuthCode = resp.AuthCode,
                                InvoiceNo = resp.ECRRefNum,
                                CardType = resp.CardType,
                                CardHolder = resp.CardHolder,
                                EntryMethod = resp.EntryMethod
                            }
                        };
                    }
                    else
                    {
                        // No approved amount on the matching transaction, like no match at all,
                        // ends the flow with the exception message; nothing is posted or printed.
                        IsBusy = false;
                        DisplayNotification($"Error: {ex.Message}\nPAYMENT WAS NOT APPROVED", false);
                        return;
                    }
                }
                else
                {
                    IsBusy = false;
                    DisplayNotification($"Error: {ex.Message}\nPAYMENT WAS NOT APPROVED", false);
                    return;
                }
            }

            // An empty status skips all three checks, and the flow goes on to signature or
            // completion.
            if (!string.IsNullOrEmpty(response.CmdResponse.CmdStatus))
            {
                if (response.CmdResponse.CmdStatus.ToUpper().Contains("DUPLICATE"))
                {
                    // A duplicate means the terminal already holds this invoice, so the stored
                    // transaction is rebuilt from the terminal instead of charging again. If no
                    // match is found, the payment is reported as not approved.
                    response = await GetLastPaymentAndApplyToOrder(req);
                    if (response.TranResponse.Amount.Authorize <= 0)
                    {
                        IsBusy = false;
                        DisplayNotification("PAYMENT WAS NOT APPROVED.\nDuplicate transaction not found on terminal", false);
                        return;
                    }
                }
                else if (!response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV")
                    && !response.CmdResponse.CmdStatus.Contains("000000"))
                {
                    IsBusy = false;
                    DisplayNotification($"PAYMENT WAS NOT APPROVED.\nReturn message: {response.CmdResponse.TextResponse}", false);
                    return;
                }
                else if (response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV")
                   || response.CmdResponse.CmdStatus.Contains("000000")) //000000 Approved/Success 
                {
                    // An approval with a zero authorized amount shows a warning but does not
                    // return, so the payment is still completed and posted.
                    if (response.TranResponse.Amount.Authorize == 0)
                    {
                        IsBusy = false;
                        DisplayNotification($"PAYMENT APPROVED but authorized amount returned $0.00 \n{response.CmdResponse.TextResponse}", false);
                    }
                }
            }

            // With on-screen signature the flow stops here with IsBusy off. The internal
            // ProcessPaymentCompletion then has to be called with the req and response fields to
            // post and print the payment.
            if (App.OnScreenSignature)
            {
                IsBusy = false;
                IsSignaturePadVisible = true;
                IsNonSignaturePadVisible = false;
            }
            else
            {
                await ProcessPaymentCompletion(req, response, false);
            }
        }

        /// <summary>
        /// Reads the terminal's last transaction. If its ECRRefNum equals the request's invoice and
        /// its approved amount parses above zero, it is mapped into an EMVSaleResponse: the amount
        /// is divided by 100 and the excess over the purchase becomes gratuity. Otherwise a newly
        /// constructed response is returned. Exceptions from ViewTransactions are not caught here.
        /// </summary>
        private async Task<EMVSaleResponse> GetLastPaymentAndApplyToOrder(EMVSaleRequest req)
        {
            EMVSaleResponse resp = new EMVSaleResponse();
            var lastPaymentResp = await ViewTransactions();
            if (lastPaymentResp != null && lastPaymentResp.ECRRefNum == req.Transaction.InvoiceNo)
            {
                decimal amt = 0;
                decimal.TryParse(lastPaymentResp.ApprovedAmount, out amt);

                if (amt > 0)
                {
                    amt = amt / 100;

                    decimal tips = amt - req.Transaction.Amount.Purchase;
                    resp = new EMVSaleResponse()
                    {
                        CmdResponse = new CmdResponse()
                        {
                            CmdStatus = lastPaymentResp.ResultCode,
                            TextResponse = lastPaymentResp.ResultTxt
                        },
                        TranResponse = new TranResponse()
                        {
                            AcctNo = lastPaymentResp.BogusAccountNum,
                            RecordNo = lastPaymentResp.RefNum,
                            Amount = new Amount()
                            {
                                Authorize = (amt),
                                Gratuity = tips,
                                Purchase = (amt - tips)
                            },
                            AuthCode = lastPaymentResp.AuthCode,
                            InvoiceNo = lastPaymentResp.ECRRefNum,
                            CardType = lastPaymentResp.CardType,
                            CardHolder = lastPaymentResp.CardHolder,
                            EntryMethod = lastPaymentResp.EntryMethod
                        }
                    };
                }
            }

            return resp;
        }

        /// <summary>
        /// Completes a passed sale: front-screen signature if enabled, then a PaymentDto built from
        /// the response, a cloud post with fallbacks, receipts, and the order update. signed is
        /// passed to the receipt printers; a non-empty front-screen signature reply sets it to
        /// true. The caller must supply a response with non-null TranResponse, since signature and
        /// amount fields are read before the guarded try.
        /// </summary>
        internal async Task ProcessPaymentCompletion(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
            IsBusy = true;

            var deviceInfo = DependencyService.Get<IDeviceInfo>();
            PaymentDto payment = new PaymentDto();

            string sigData = string.Empty;
            if (App.FrontScreenSignature)
            {
                sigData = await paymentService.DoSignature(response.TranResponse.RefNo, response.TranResponse.Amount.Authorize);
                if (!string.IsNullOrEmpty(sigData))
                {
                    // While the terminal answers REMOVE CARD, the view shows its remove-card
                    // prompt, signature is requested again, and the loop waits 3 seconds before
                    // checking the reply. Any other non-empty reply counts as signed.
                    while (sigData == "REMOVE CARD")
                    {
                        DisplayRemoveCard();
                        sigData = await paymentService.DoSignature(response.TranResponse.RefNo, response.TranResponse.Amount.Authorize);
                        await Task.Delay(3000);
                    }

                    if (!string.IsNullOrEmpty(sigData))
                    {
                        signed = true;
                    }
                }
            }

            // OrderId and LocalOrderId link the payment to its order; both keep their defaults if
            // SelectedSaleOrder is null.
            if(SelectedSaleOrder != null)
            {
                payment.OrderId = SelectedSaleOrder.Id;
                payment.LocalOrderId = SelectedSaleOrder.LocalId;
            }
            
            payment.PaymentMethod = "BankCard";

            // Amount is the authorized total. The tip-adjust path later gets the base purchase
            // back as Amount minus gratuity, cash back and surcharge.
            if (response.TranResponse.Amount != null)
            {
                payment.Amount = response.TranResponse.Amount.Authorize;
                payment.Gratuity = response.TranResponse.Amount.Gratuity;
                payment.Cashback = response.TranResponse.Amount.CashBack;
                payment.Surcharge = response.TranResponse.Amount.Surcharge;
            }

            if (response.TranResponse.AuthCode != null)
            {
                payment.AuthCode = response.TranResponse.AuthCode;
            }

            // An exception while copying response fields, such as from a null CmdResponse, drops
            // into the catch. Fields already set are kept, and the invoice number is taken from
            // the request.
            try
            {
                if (App.TerminalIpAddress.Contains("127.0.0.1"))
                {
                    payment.TerminalIPAddress = deviceInfo.GetIPAdrress();
                }
                else
                {
                    payment.TerminalIPAddress = App.TerminalIpAddress;
                }

                payment.TerminalPort = App.TerminalPort.ToString();
                if(response.CmdResponse.CmdStatus != null)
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

                // CardHolder is stored in ProcessData first, but a non-null ProcessData from the
                // response replaces it further down.
                if (!string.IsNullOrEmpty(response.TranResponse.CardHolder))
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
                

                // The terminal's operator id wins; without one, the logged-in user's name is
                // recorded.
                if (response.TranResponse.OperatorID != null)
                {
                    payment.OperatorId = response.TranResponse.OperatorID;
                }
                else
                {
                    payment.OperatorId = App.TerminalUser.UserName;
                }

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

                // Time gets today's date at midnight in the general short pattern. ServerDate is
                // written twice and ends as today's short date, and ServerTime holds the current
                // short time.
                payment.ServerDate = payment.Time = DateTime.Today.ToString("g");
                payment.ServerDate = DateTime.Now.ToString("d");
                payment.ServerTime = DateTime.Now.ToString("t");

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

                payment.UserTrace = App.TerminalUser.UserName;
            }
            catch
            {
                //invalid response. use request details
                payment.InvoiceNo = req.Transaction.InvoiceNo;
                payment.ServerDate = payment.Time = DateTime.Today.ToString("g");
                payment.ServerDate = DateTime.Today.ToString("d");
                payment.ServerTime = DateTime.Now.ToString("t");
            }

            // The post's reply decides what follows. An exception calls PostPaymentRerrorHandler,
            // which returns "::::" when no matching terminal transaction exists.
            string apiResult = string.Empty;
            try
            {
                apiResult = await App.prinozoCloudService.PostPayment(payment);
            }
            catch (Exception)
            {
                apiResult = await PostPaymentRerrorHandler();
            }

            // A reply containing "::::", from the first post or from the handler, causes one more
            // handler call, and the payment is also queued locally with IsPosted false.
            if (!string.IsNullOrEmpty(apiResult) && apiResult.Contains("::::"))
            {
                apiResult = await PostPaymentRerrorHandler();
                var sqlitePayment = new SqlitePayment()
                {
                    IsPosted = false,
                    JsonStringProperty = paymentJsonHelper.JsonSerializer(payment)
                };
                sqliteDatabase.SavePayment(sqlitePayment);
            }

            int paymentId = 0;
            try
            {
                if (!string.IsNullOrEmpty(apiResult))
                {
                    // The reply is split on semicolons and the second part, stripped of
                    // backslashes and quotes, is the payment id: ORD1;"45" gives 45. A part that
                    // does not parse leaves paymentId at 0.
                    var stringSplit = apiResult.Split(new[] { ';' }).ToArray();
                    if (stringSplit != null && stringSplit.Length > 1)
                    {
                        int.TryParse(stringSplit[1].Replace("\\", "").Replace("\"", ""), out paymentId);
                        payment.PaymentId = paymentId;
                    }

                    if (!string.IsNullOrEmpty(stringSplit[0]) && stringSplit[0].Contains(SelectedSaleOrder.OrderNumber))
                    {
                        //display thankyou
                        ShowVFDThankYou();
                    }
                }
                else
                {
                    // An empty reply means the cloud did not confirm the payment. The user is
                    // warned, a push notification carries the business name and phone, and the
                    // payment is queued locally for a later post.
                    DisplayNotification("Payment transaction complete but cloud update failed. Ticket still pending", true);

                    deviceInfo.PushNotification("", App.BusinessName + "\n" + App.BusinessPhone
                        + "\nPost Payment Error: " + apiResult + " ");

                    var sqlitePayment = new SqlitePayment()
                    {
                        IsPosted = false,
                        JsonStringProperty = paymentJsonHelper.JsonSerializer(payment)
                    };
                    sqliteDatabase.SavePayment(sqlitePayment);
                }
            }
            catch (Exception)
            {
                // Any failure while reading the reply is handled like an empty reply: warning,
                // push notification, and a local queue entry.
                DisplayNotification("Payment transaction complete but cloud update failed. Ticket still pending", true);

                deviceInfo.PushNotification("", App.BusinessName + "\n" + App.BusinessPhone
                            + "\nPost Payment Error: " + apiResult + " ");

                var sqlitePayment = new SqlitePayment() 
                { 
                    IsPosted = false,
                    JsonStringProperty = paymentJsonHelper.JsonSerializer(payment) 
                };

                sqliteDatabase.SavePayment(sqlitePayment);
            }
            
            // Receipts print whatever the post outcome, with paymentId 0 when no id was parsed.
            await PrintPaymentReceipt(req, response, signed, paymentId);

            // The order is updated in memory instead of being reloaded; the balance check below
            // reads BalanceDue from this same object.
            SelectedSaleOrder.Payments.Add(payment);
            SelectedSaleOrder.PaidAmount += payment.Amount;
            SelectedSaleOrder.Cashback += payment.Cashback;

            var mySaleOrder = SelectedSaleOrder;
            // If one cent or more is still due, the screen stays open. The next amount follows the
            // same split rule as the constructor, though a split share is not rounded here. The
            // tip is cleared and the remaining balance is announced.
            if (mySaleOrder != null && mySaleOrder.BalanceDue >= 0.01M)
            {
                PaidSaleOrder = mySaleOrder;
                IsSubmitButtonEnabled = true;
                SelectedSaleOrder = mySaleOrder;
                TipAmount = 0;
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);

                if (App.SplitBy > 1 && App.SplittedPaymentAmount > 0)
                {
                    if (SelectedSaleOrder.BalanceDue >= App.SplittedPaymentAmount + 1)
                    {
                        PaymentAmount = App.SplittedPaymentAmount;
                    }
                    
                    else
                    {
                        PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
                    }
                }
                else
                {
                    PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
                }

                TotalAmount = PaymentAmount;
                DisplayNotification($"BALANCE DUE: {TotalAmount:c}", false);
                IsBusy = false;
            }
            else
            {
                //if app is serving restaurants
                if (App.BusinessType.Contains("Restaurant"))
                {
                    if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                    {
                        mySaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, mySaleOrder, App.KitchenPrinterSmallFont);
                    }
                    else if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        mySaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.ReceiptPrinterIpAddress, mySaleOrder, App.KitchenPrinterSmallFont);
                    }
                }

                // Gift-card handling and the receipt prompt run before the reset. The split
                // settings then return to one share and zero, so the next order starts unsplit.
                await GiftCardActivationAndResetScreen(mySaleOrder, payment);
                ClearPaymentScreen();
                App.SplitBy = 1;
                App.SplittedPaymentAmount = 0;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks for a tip on the terminal after a payment and adjusts that payment when a tip above
        /// zero results. "0" means no tip; button2 to button4 pick App.Tip1 to Tip3 of
        /// PaymentAmount; other numeric replies are used as the amount. Replies that do not parse
        /// leave TipAmount unchanged.
        /// </summary>
        internal async Task DejavooVegaAddTip(SaleOrderDto saleOrderDto, PaymentDto paymentDto)
        {
            IsBusy = true;
            try
            {
                var r = await paymentService.DisplayUserInput("TIP?", "PLS SELECT", false);
                if (r != null)
                {
                    if (r.packetData.text != null)
                    {
                        decimal tip = 0;

                        switch (r.packetData.text.output)
                        {
                            case "0"://no-tip
                                TipAmount = 0;
                                break;
                            case "button2":
                                TipAmount = PaymentAmount * App.Tip1;
                                break;
                            case "button3":
                                TipAmount = PaymentAmount * App.Tip2;
                                break;
                            case "button4":
                                TipAmount = PaymentAmount * App.Tip3;
                                break;
                            default:
                                if (decimal.TryParse(r.packetData.text.output, out tip))
                                {
                                    TipAmount = tip;
                                }
                                break;
                        }

                        if (TipAmount > 0)
                        {
                            await ProcessDejavooAdjustTipsAsync(saleOrderDto, paymentDto, TipAmount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayNotification("Unable to connect to payment Terminal", false);
                deviceInfo.LongToast("Payment terminal: " + ex.Message);
            }
            IsBusy = false;
        }


        /// <summary>
        /// Sends a tip adjustment for an existing payment, identified by its record number, invoice
        /// and auth code. On approval it records the result. With a server payment id, it is PUT to
        /// payments/{id}. Without one, the local order's payments are rebased, tips are spread over
        /// its items, and the whole order is posted.
        /// </summary>
        private async Task ProcessDejavooAdjustTipsAsync(SaleOrderDto _saleOrderDto, PaymentDto _paymentDto, decimal tipAmount)
        {
            AdjustByRecordNoResponse resp_ = new AdjustByRecordNoResponse();
            IsBusy = true;

            AdjustByRecordNoRequest req_ = new AdjustByRecordNoRequest();
            req_.Transaction.InvoiceNo = _paymentDto.InvoiceNo;
            req_.Transaction.RefNo = _paymentDto.InvoiceNo;
            req_.Transaction.AuthCode = _paymentDto.AuthCode;
            req_.Transaction.RecordNo = _paymentDto.RecordNo;
            // The base purchase is recovered from the stored total: an Amount of 56.00 with
            // Gratuity 4.00, Cashback 0 and Surcharge 2.00 gives 50.00.
            req_.Transaction.Amount.Purchase = _paymentDto.Amount - _paymentDto.Gratuity - _paymentDto.Cashback - _paymentDto.Surcharge;
            req_.Transaction.Account.AcctNo = _paymentDto.AcctNo;
            
            req_.Transaction.TerminalID = App.TerminalName;
            req_.Transaction.OperatorID = App.TerminalUser.UserName;
            // The address recorded with the original payment is used so the adjustment reaches the
            // terminal that took the sale. The app settings apply when either the address or the
            // port is missing.
            if (!string.IsNullOrEmpty(_paymentDto.TerminalIPAddress) && !string.IsNullOrEmpty(_paymentDto.TerminalPort))
            {
                req_.Transaction.PinPadIpAddress = _paymentDto.TerminalIPAddress;
                req_.Transaction.PinPadIpPort = _paymentDto.TerminalPort;
            }
            else
            {
                req_.Transaction.PinPadIpAddress = App.TerminalIpAddress;
                req_.Transaction.PinPadIpPort = App.TerminalPort.ToString();
            }
            req_.Transaction.ApplicationLabel = _paymentDto.ApplicationLabel;
            req_.Transaction.Amount.Gratuity = TipAmount;

            try
            {
                // The second argument is true only for the Pax_A_Series_EX terminal type.
                resp_ = await paymentService.AdjustTip(req_, App.TerminalType == PaymentTerminalType.Pax_A_Series_EX);

                if (!string.IsNullOrEmpty(resp_.CmdResponse.CmdStatus))
                {
                    // Unlike the sale checks, a status containing Success is also accepted here.
                    // An approval must also carry an authorized amount above zero, or the user is
                    // told the adjust was not confirmed.
                    if (resp_.CmdResponse.CmdStatus.ToUpper().Contains("APPROV")
                   || resp_.CmdResponse.CmdStatus.Contains("000000") || resp_.CmdResponse.CmdStatus.Contains("Success")) //000000 Approved/Success 
                    {
                        if (resp_.TranResponse.Amount.Authorize > 0)
                        {
                            var apiResponse = resp_;
                            // The adjustment points back to the original payment through
                            // BasePaymentId and copies each non-null field of the terminal reply.
                            var paymentAdjust = new PaymentAdjustDto()
                            {
                                BasePaymentId = _paymentDto.PaymentId,
                                AcctNo = apiResponse.TranResponse.AcctNo,
                                AcqRefData = apiResponse.TranResponse.AcqRefData,
                            };

                            if (apiResponse.CmdResponse.CmdStatus != null)
                            {
                                paymentAdjust.ServerCmdStatus = apiResponse.CmdResponse.CmdStatus;
                            }

                            if (apiResponse.CmdResponse.TextResponse != null)
                            {
                                paymentAdjust.ServerTextResponse = apiResponse.CmdResponse.TextResponse;
                            }

                            if (apiResponse.TranResponse.MerchantID != null)
                            {
                                paymentAdjust.MerchantId = apiResponse.TranResponse.MerchantID;
                            }

                            if (apiResponse.TranResponse.CardType != null)
                            {
                                paymentAdjust.CardType = apiResponse.TranResponse.CardType;
                            }

                            if (apiResponse.TranResponse.TranCode != null)
                            {
                                paymentAdjust.TranCode = apiResponse.TranResponse.TranCode;
                            }

                            if (apiResponse.TranResponse.AuthCode != null)
                            {
                                paymentAdjust.AuthCode = apiResponse.TranResponse.AuthCode;
                            }

                            if (apiResponse.TranResponse.TerminalID != null)
                            {
                                paymentAdjust.TerminalId = apiResponse.TranResponse.TerminalID;
                            }

                            if (apiResponse.TranResponse.OperatorID != null)
                            {
                                paymentAdjust.OperatorId = apiResponse.TranResponse.OperatorID;
                            }

                            if (apiResponse.TranResponse.RefNo != null)
                            {
                                paymentAdjust.Ref = apiResponse.TranResponse.RefNo;
                            }

                            if (apiResponse.TranResponse.InvoiceNo != null)
                            {
                                paymentAdjust.InvoiceNo = apiResponse.TranResponse.InvoiceNo;
                            }

                            if (apiResponse.TranResponse.AcctNo != null)
                            {
                                paymentAdjust.AcctNo = apiResponse.TranResponse.AcctNo;
                            }

                            if (apiResponse.TranResponse.Amount != null)
                            {
                                paymentAdjust.Amount = apiResponse.TranResponse.Amount.Authorize;
                            }

                            if (apiResponse.TranResponse.Amount != null)
                            {
                                paymentAdjust.Gratuity = apiResponse.TranResponse.Amount.Gratuity;
                            }

                            if (apiResponse.TranResponse.AcqRefData != null)
                            {
                                paymentAdjust.AcqRefData = apiResponse.TranResponse.AcqRefData;
                            }

                            if (apiResponse.TranResponse.ProcessData != null)
                            {
                                paymentAdjust.ProcessData = apiResponse.TranResponse.ProcessData;
                            }

                            if (apiResponse.TranResponse.RecordNo != null)
                            {
                                paymentAdjust.RecordNo = apiResponse.TranResponse.RecordNo;
                            }

                            if (apiResponse.TranResponse.CaptureStatus != null)
                            {
                                paymentAdjust.CaptureStatus = apiResponse.TranResponse.CaptureStatus;
                            }

                            if (apiResponse.TranResponse.EntryMethod != null)
                            {
                                paymentAdjust.EntryMethod = apiResponse.TranResponse.EntryMethod;
                            }

                            if (apiResponse.TranResponse.Date != null)
                            {
                                paymentAdjust.ServerDate = apiResponse.TranResponse.Date;
                            }

                            if (apiResponse.TranResponse.Time != null)
                            {
                                paymentAdjust.ServerTime = apiResponse.TranResponse.Time;
                            }

                            if (apiResponse.TranResponse.ApplicationLabel != null)
                            {
                                paymentAdjust.ApplicationLabel = apiResponse.TranResponse.ApplicationLabel;
                            }
                            try
                            {
                                // The terminal's date and time strings are joined and parsed. If
                                // they are missing or cannot be parsed, the current local time is
                                // used.
                                paymentAdjust.Time = Convert.ToDateTime(paymentAdjust.ServerDate + " " + paymentAdjust.ServerTime);
                            }
                            catch
                            {
                                paymentAdjust.Time = DateTime.Now;
                            }

                            var dataStore = new PrinozoApi<PaymentAdjustDto>();
                            // A non-empty reply to the PUT is shown to the user, and the local
                            // order is updated with true; an empty reply updates it with false.
                            if (_paymentDto.PaymentId > 0)
                            {
                                var apiResult = await dataStore.PutAsync($"payments/{_paymentDto.PaymentId}", paymentAdjust);
                                if (!string.IsNullOrEmpty(apiResult))
                                {
                                    DisplayNotification(apiResult.Replace("\"", ""), true);
                                    if (_saleOrderDto != null)
                                    {
                                        sqliteDatabase.UpdateSaleOrder(_saleOrderDto, true);
                                    }
                                }
                                else
                                {
                                    if (_saleOrderDto != null)
                                    {
                                        sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
                                    }
                                }
                            }
                            else
                            {
                                // This path only works when the order exists in the local
                                // database; otherwise just the confirmation below is shown.
                                if (_saleOrderDto != null && sqliteDatabase.GetSaleOrder(_saleOrderDto.LocalId) != null)
                                {
                                    //tips divided proportionally to items subtotal before tax
                                    foreach (var x in _saleOrderDto.Payments)
                                    {
                                        // The matching payment is rebased: 56.00 with an old
                                        // gratuity of 4.00 and a new one of 6.00 becomes 58.00,
                                        // with gratuity 6.00.
                                        if (x.RecordNo == _paymentDto.RecordNo)
                                        {
                                            x.Amount -= x.Gratuity;
                                            x.Amount += resp_.TranResponse.Amount.Gratuity;
                                            x.Gratuity = resp_.TranResponse.Amount.Gratuity;
                                        }
                                    }

                                    decimal tipsAmount = _saleOrderDto.Payments.Sum(x => x.Gratuity);

                                    var cloudStorageProvider = _saleOrderDto.SaleOrderItems.Where(x => x.ProviderId > 0).ToList();
                                    var notCloudStorageProvider = _saleOrderDto.SaleOrderItems.Where(x => x.ProviderId == 0).ToList();

                                    decimal tipsDistributed = 0;

                                    // Only items with a ProviderId above zero share the tips, in
                                    // proportion to their pre-tax subtotal. For example, the order
                                    // subtotal is 40.00 and an item without a provider is 10.00,
                                    // so the base is 30.00. Items of 20.00 and 10.00 then get 4.00
                                    // and 2.00 of 6.00 in tips.
                                    if (cloudStorageProvider.Any())
                                    {
                                        decimal totSubtotalBeforeTax = _saleOrderDto.SubtotalBeforeTax - notCloudStorageProvider.Sum(x => x.SubtotalBeforeTax);
                                        foreach (var cloudItem in cloudStorageProvider)
                                        {
                                            cloudItem.Tip = Math.Round(((cloudItem.SubtotalBeforeTax / totSubtotalBeforeTax) * tipsAmount), 2);
                                            tipsDistributed += cloudItem.Tip;
                                            cloudItem.ComputeValues();
                                        }

                                        // Rounding leftovers go to the first item of the whole
                                        // order, which need not be a provider item. Three 10.00
                                        // items sharing 1.00 get 0.33 each, and the first takes
                                        // the extra 0.01.
                                        decimal balTipsDistributed = tipsAmount - tipsDistributed;
                                        if (balTipsDistributed != 0)
                                        {
                                            _saleOrderDto.SaleOrderItems.First().Tip += balTipsDistributed;
                                        }
                                    }

                                    // PaidAmount is rebuilt from the payments so that it includes
                                    // the new gratuity.
                                    _saleOrderDto.PaidAmount = _saleOrderDto.Payments.Sum(x => x.Amount);

                                    try
                                    {
                                        //API CALL
                                        var apiSaleOrderPushService = new PrinozoApi<SaleOrderDto>();
                                        // The reply to the posted order is taken as its order
                                        // number with quotes stripped, and the local copy is
                                        // updated with true. An empty reply or an exception
                                        // updates it with false.
                                        var apiResultSaleOrder = await apiSaleOrderPushService.PostAsync("saleorders", _saleOrderDto);
                                        if (!string.IsNullOrEmpty(apiResultSaleOrder))
                                        {
                                            _saleOrderDto.OrderNumber = apiResultSaleOrder.Replace("\"", "");
                                            sqliteDatabase.UpdateSaleOrder(_saleOrderDto, true);
                                        }
                                        else
                                        {
                                            sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
                                        }
                                    }
                                    catch
                                    {
                                        sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
                                    }                                    
                                }

                                // This confirmation shows after the local path whether or not the
                                // order was found locally.
                                DisplayNotification($"{paymentAdjust.Gratuity:c} tip adjusted", true);
                            }
                        }
                        else
                        {
                            DisplayNotification($"Unable to confirm Tip Adjust :\nHost response:{resp_.CmdResponse.TextResponse}", true);
                        }
                    }
                    else
                    {
                        DisplayNotification($"Unable to confirm Tip Adjust :\nHost response:{resp_.CmdResponse.TextResponse}", true);
                    }
                }
                else
                {
                    DisplayNotification($"Unable to confirm Tip Adjust :\nHost response:{resp_.CmdResponse.TextResponse}", true);
                }
            }
            catch (Exception ex)
            {
                DisplayNotification(ex.Message, true);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Fallback for a failed cloud post. It reads the terminal's last transaction, and when the
        /// invoice matches it rebuilds the response field from it and posts a smaller PaymentDto. A
        /// push notification reports the reply to that second post. With no match it returns
        /// "::::", which ProcessPaymentCompletion treats as a failed post.
        /// </summary>
        private async Task<string> PostPaymentRerrorHandler()
        {
            var deviceInfo = DependencyService.Get<IDeviceInfo>();
            PaymentDto payment = new PaymentDto();

            var lastPaymentResp = await ViewTransactions();
            if (lastPaymentResp != null && lastPaymentResp.ECRRefNum == req.Transaction.InvoiceNo)
            {
                decimal amt = 0;
                decimal.TryParse(lastPaymentResp.ApprovedAmount, out amt);

                if (amt > 0)
                {
                    amt = amt / 100;

                    decimal tips = amt - req.Transaction.Amount.Purchase;
                    response = new EMVSaleResponse()
                    {
                        CmdResponse = new CmdResponse()
                        {
                            CmdStatus = lastPaymentResp.ResultCode,
                            TextResponse = lastPaymentResp.ResultTxt
                        },
                        TranResponse = new TranResponse()
                        {
                            AcctNo = lastPaymentResp.BogusAccountNum,
                            RecordNo = lastPaymentResp.RefNum,
                            Amount = new Amount()
                            {
                                Authorize = (amt),
                                Gratuity = tips,
                                Purchase = (amt - tips)
                            },
                            AuthCode = lastPaymentResp.AuthCode,
                            InvoiceNo = lastPaymentResp.ECRRefNum,
                            CardType = lastPaymentResp.CardType
                        }
                    };
                }


                payment.OrderId = SelectedSaleOrder.Id;
                payment.PaymentMethod = "BankCard";

                payment.TerminalId = App.TerminalIpAddress;
                payment.InvoiceNo = response.TranResponse.InvoiceNo;
                payment.Amount = response.TranResponse.Amount.Authorize;
                payment.RecordNo = response.TranResponse.RecordNo;
                payment.AcctNo = response.TranResponse.AcctNo;
                payment.AuthCode = response.TranResponse.AuthCode;
                payment.Gratuity = response.TranResponse.Amount.Gratuity;
                payment.Cashback = response.TranResponse.Amount.CashBack;
                payment.Ref = RefText;
                payment.OperatorId = App.TerminalUser.UserName;
                payment.UserTrace = App.TerminalUser.UserName;
                payment.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

                string apiResult = string.Empty;
                // Errors in this second post are swallowed and leave an empty reply, which
                // ProcessPaymentCompletion answers by queuing the payment locally.
                try
                {
                    apiResult = await App.prinozoCloudService.PostPayment(payment);
                }
                catch
                {

                }

                deviceInfo.PushNotification("", App.BusinessName + "\n" + App.BusinessPhone
                            + "\nRe-Post Payment Error: " + apiResult + " ");

                return apiResult;
            }

            return "::::";
        }

        /// <summary>
        /// Nothing prints when ReceiptCopies is zero or below. The network receipt prints first
        /// when the merchant-receipt setting and a printer address are both set.
        /// App.StopCreditCardTermPrint then skips terminal printing, which only four of the
        /// terminal types perform.
        /// </summary>
        private async Task PrintPaymentReceipt(EMVSaleRequest req, EMVSaleResponse response, bool signed, long paymentId)
        {
            if (App.ReceiptCopies <= 0)
            {
                return;
            }

            if (App.PrintPRINOZOMerchantReceipt && !string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await PrintPaymentReceiptOnNetworkPrinter(response, SelectedSaleOrder, signed, paymentId);
            }

            if (App.StopCreditCardTermPrint)
            {
                return;
            }

            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_A_Series:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                case PaymentTerminalType.Pax_A_Series_EX:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                case PaymentTerminalType.Pax_S_Series_WP:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                case PaymentTerminalType.Pax_E_Series:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                case PaymentTerminalType.Pax_AR_Series:
                    break;
                case PaymentTerminalType.Dejavoo_Vega:
                    break;
                case PaymentTerminalType.Dejavoo_P_Series:
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Each configured output prints on its own: VFDService's POSX receipt, the eloPaypoint
        /// receipt, and the network printer at ReceiptPrinterIpAddress. A network printer error
        /// shows as a toast instead of being thrown.
        /// </summary>
        private async Task PrintPaymentReceiptOnNetworkPrinter(EMVSaleResponse response, SaleOrderDto saleOrder, bool signed, long paymentId)
        {
            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintPaymentReceipt(response, saleOrder, signed, paymentId);
            }

            if (App.UseEloPaypoint)
            {
               PrintEloPaymentReceipt(response, saleOrder);
            }

            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                try
                {
                    await PrinozoPrintService.PrintPaymentReceipt(App.ReceiptPrinterIpAddress, response, saleOrder, signed, paymentId);
                }
                catch(Exception ex)
                {
                    deviceInfo.LongToast("Network printer unable to print: " + ex.Message);
                }
            }
            else
            {
                deviceInfo.LongToast("Require setup for receipt printer IpAddress");
            }
        }

        /// <summary>
        /// Uses eloPaypointService, which is resolved only when App.UseEloPaypoint was true at
        /// construction.
        /// </summary>
        public void PrintEloReceipt(SaleOrderDto saleOrder)
        {
            eloPaypointService.PrintPaidReceipt(saleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
        }

        public void PrintEloPaymentReceipt(EMVSaleResponse response, SaleOrderDto saleOrderDto)
        {
            eloPaypointService.PrintPaymentReceipt(response, saleOrderDto,
                App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
        }

        /// <summary>
        /// Sends the SMS receipt first, then collects gift-card items and clears the screen. Orders
        /// with gift cards go to activation or reload; the receipt options are offered only when
        /// there are none.
        /// </summary>
        private async Task GiftCardActivationAndResetScreen(SaleOrderDto mySaleOrder, PaymentDto payment)
        {
            await SendCloudSmsReceiptAsync(mySaleOrder);

            bool giftCardExists = false;
            List<SaleOrderItemDto> giftCardSku = new List<SaleOrderItemDto>();
            foreach(var soi in mySaleOrder.SaleOrderItems)
            {
                if (soi.IsGiftCard)
                {
                    giftCardExists = true;
                    giftCardSku.Add(soi);
                }
            }

            ClearPaymentScreen();

            if (!giftCardExists)
            {
                eloPaypoint.ShowCustomerDisplay("Thank you", "send receipt options");
                VFDService.Print("Thank you", "");
                VFDService.PrintViceLCD(new VFDdata() { type = "text", title = "** PRINOZO System **", content = "THANK YOU" });
                DisplaySendReceiptConfirm(mySaleOrder, payment, mySaleOrder.CustomerEmailAddress, mySaleOrder.CustomerPhone);
            }
            else
            {
                ActivateOrReloadGiftCard(mySaleOrder, giftCardSku);
                eloPaypoint.ShowCustomerDisplay("Thank you", "");
                VFDService.Print("Thank you", "");
                VFDService.PrintViceLCD(new VFDdata() { type = "text", title = "** PRINOZO System **", content = "THANK YOU" });
            }
        }
        #endregion
        #region ExternalPayment
        /// <summary>
        /// Records a card payment taken outside the app, with the order number as invoice and the
        /// operator's reference text. The order is then reloaded from the server. If a balance
        /// remains the screen re-seeds for it; otherwise paid receipts print and the screen resets.
        /// </summary>
        private async Task ExternalPaymentAsync()
        {
            PaymentDto payment = new PaymentDto();
            payment.OrderId = SelectedSaleOrder.Id;
            payment.PaymentMethod = "BankCard";
            payment.TerminalIPAddress = "External";
            payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
            // Amount is sale plus tip: 50.00 and 7.50 give 57.50. Cash back is stored in its own
            // field.
            payment.Amount = PaymentAmount + TipAmount;
            payment.Gratuity = TipAmount;
            payment.Cashback = CashbackAmount;
            payment.Ref = RefText;
            payment.OperatorId = App.TerminalUser.UserName;
            payment.UserTrace = App.TerminalUser.UserName;
            payment.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");


            //API Request
            var dataStore = new PrinozoApi<PaymentDto>();
            var apiResult = await dataStore.PostAsync("payments", payment);
            string resultMsg = string.Empty;
            // A reply that names the order number counts as success and is not shown. Any other
            // non-empty reply is shown with the order number and amount. An empty reply shows
            // nothing, and the order is reloaded in every case.
            if (!string.IsNullOrEmpty(apiResult))
            {
                if (!string.IsNullOrEmpty(SelectedSaleOrder.OrderNumber) && apiResult.Contains(SelectedSaleOrder.OrderNumber))
                {
                    resultMsg = "Payment completed";
                }
                else
                {
                    resultMsg = apiResult;
                    string infoMsg = $"Order #{SelectedSaleOrder.OrderNumber}" +
                    $"{Environment.NewLine}Amount: {payment.Amount:c}{Environment.NewLine}" +
                    $"{resultMsg}";
                    DisplayNotification(infoMsg, false);
                }
            }

            var saleOrder = await ExecuteLoadSingleOrder(SelectedSaleOrder.Id);
            // A null reload, which also covers a load failure, falls into the else branch; it then
            // only toggles IsBusy.
            if (saleOrder != null && saleOrder.BalanceDue > 0)
            {
                SelectedSaleOrder = saleOrder;
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);
                TipAmount = 0;
                PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
                TotalAmount = PaymentAmount;
            }
            else
            {
                IsBusy = true;

                if (saleOrder != null)
                {
                    if (App.UsePOSX)
                    {
                        await PrinozoPrintService.PosxPrintPaidReceiptAsync(saleOrder);
                    }

                    if (App.UseEloPaypoint)
                    {
                        eloPaypointService.PrintPaidReceipt(saleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);

                    }
                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder);
                    }


                    IsBusy = false;
                    // No PaymentDto exists on this route, so null is passed through to
                    // DisplaySendReceiptConfirm.
                    await GiftCardActivationAndResetScreen(saleOrder, null);

                }
                IsBusy = false;
            }
        }
        #endregion

        #endregion
        
        public async Task SendSmsReceiptAsync(string orderNumber, string customerPhone)
        {
            IsBusy = true;
            SmsMessageDto smsMessageDto = new SmsMessageDto();
            // Parentheses, spaces and hyphens are removed from the phone: "(555) 123-4567" becomes
            // "5551234567". The order number goes in the query string and the business name is the
            // body. The reply is shown with colons removed.
            smsMessageDto.ToPhone = customerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            smsMessageDto.MessageBody = App.BusinessName;
            var smsApiPushService = new PrinozoApi<SmsMessageDto>();
            var apiResult = await smsApiPushService.PostAsync("SmsService?orderNumber=" + orderNumber, smsMessageDto);
            IsBusy = false;
            deviceInfo.LongToast(apiResult.Replace(":", ""));
        }

        /// <summary>
        /// Overload for the view. A transaction number narrows the lookup through RefNum; otherwise
        /// it uses the same codes as the parameterless version. The reply goes to DisplayTrans
        /// instead of being returned.
        /// </summary>
        public async Task ViewTransactions(string transno = "")
        {
            DisplayTransRequest req;
            if (string.IsNullOrEmpty(transno))
            {
                req = new DisplayTransRequest()
                {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2,
                };
            }
            else
            {
                req = new DisplayTransRequest()
                {
                    TransType = 2,
                    EDCType = 1,
                    CardType = 99,
                    PaymentType = 2,
                    RefNum = transno
                };
            }
            var resp = await paymentService.DisplayTransaction(req);
            DisplayTrans(resp);
        }

        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            // Sent only when the order has a phone number and App.UseCloudSms is on. The phone is
            // cleaned the same way as in SendSmsReceiptAsync, and the body is the business name,
            // then a new line starting "* " and the promo message.
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                SmsMessageDto smsMessageDto = new SmsMessageDto();
                smsMessageDto.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                smsMessageDto.MessageBody = App.BusinessName + "\n* " + App.PromoMessage;
                var smsApiPushService = new PrinozoApi<SmsMessageDto>();
                var apiResult = await smsApiPushService.PostAsync("SmsService?orderNumber=" + saleOrder.OrderNumber, smsMessageDto);
                deviceInfo.LongToast(apiResult);
            }
        }

    }
}
