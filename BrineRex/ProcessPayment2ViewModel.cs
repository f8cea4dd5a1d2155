/*
 * Runs a credit/debit card payment screen for one sale order. The constructor reads App settings
 * to decide which tip, cashback and reference inputs show, then picks the amount to charge (a
 * split share or the full balance) and sends the total to the customer displays. A payment takes
 * one of three routes: an external payment posted to the server, an EMV sale through the resolved
 * ICardPayment service, or a customer-facing flow that asks for tip and cash back on the terminal
 * before the sale. An accepted terminal sale becomes a PaymentDto that is added to the order and
 * saved locally. While a balance remains the screen resets for the next payment; otherwise
 * receipts print, the order is posted to the server, and gift cards or receipt sending are handed
 * to the view through its Action callbacks. The PaymentAmount, TipAmount and CashbackAmount
 * setters keep TotalAmount equal to their sum.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.Http;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Models;
using BrineRex.Helpers;
using BrineRex.Payment;
using BrineRex.Interfaces;
using System.Linq;

namespace BrineRex
{
    public class ProcessPayment2ViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Set to true when SaleOrderItems is assigned a collection with more than one item;
        /// nothing in this class sets it back to false, so it stays true after a later assignment
        /// with fewer items.
        /// </summary>
        internal Boolean _multipleItems;
        /// <summary>
        /// Resolved from the Autofac container as a field initializer, so it exists before the
        /// constructor body runs; every terminal call here goes through it: EMV sale, prompts,
        /// dialog box, transaction lookups and terminal receipts.
        /// </summary>
        internal ICardPayment paymentService = App.IoCContainer.Resolve<ICardPayment>();

        private PrinozoDatabase sqliteDatabase;
        private readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Resolved in the constructor whatever the settings, and used for the customer display and
        /// EnablePeripherals; eloPaypointService below is resolved only when App.UseEloPaypoint is
        /// true and is used for Elo receipt printing.
        /// </summary>
        public IEloPaypointService eloPaypoint;
        private readonly IOpenAppService openApp;
        private IEloPaypointService eloPaypointService;
        public ReportPaymentDto reportPaymentDto { get; set; }
        /// <summary>
        /// Callbacks the view assigns. They are invoked without null checks, so each must be set
        /// before the path that raises it runs; DisplayNotification, for example, is raised from
        /// the failure branches of the terminal and customer-interface routes.
        /// </summary>
        public Action<SaleOrderDto, PaymentDto, String, String> DisplaySendReceiptConfirm;
        public Action<String, Boolean> DisplayNotification;
        public Action<String, Boolean> DisplayUserVerifyPayment;
        public Action<SaleOrderDto, List<SaleOrderItemDto>> ActivateOrReloadGiftCard;
        public Action TipBoxUnfocus;
        public Action AskCustomeInsertCard;
        public Action<PaymentDto> AdjustTip;
        public Action<DisplayTransResponse> DisplayTrans;


        /// <summary>
        /// The order being paid. The constructor takes it from the caller, the external route
        /// replaces it with the server's copy, and kitchen printing may replace it with the order
        /// that call returns; ClearPaymentScreen swaps in an empty order.
        /// </summary>
        private SaleOrderDto SelectedSaleOrder;
        private SaleOrderDto paidSaleOrder;

        public SaleOrderDto PaidSaleOrder
        {
            get { return paidSaleOrder; }
            set { SetProperty(ref paidSaleOrder, value); }
        }


        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); if (saleOrderItems.Count > 1) { _multipleItems = true; } }
        }

        /// <summary>
        /// The last terminal request and response, kept on the instance so they are still available
        /// for a later ProcessPaymentCompletion call after ProcessTerminalPaymentAsync returns with
        /// the signature pad showing.
        /// </summary>
        internal EMVSaleRequest req;
        internal EMVSaleResponse response;

        private Boolean isSignaturePadVisible;
        private Boolean isNonSignaturePadVisible;

        private Boolean externalMode;
        private Boolean isNotKIOSMode;
        private Boolean isCashbackVisible;
        private Boolean enableNoTip;
        private Boolean isTipVisible;
        private Boolean isTipRecommendationVisible;
        private String tip1;
        private String tip2;
        private String tip3;
        private String tip4;
        private Boolean isRefVisible;
        private Boolean processBtnEnable;
        private Boolean isSubmitButtonEnabled;
        private String instructionText;
        private decimal tipAmount;
        private decimal cashbackAmount;
        private string refText;
        /// <summary>
        /// A plain auto-property that does not go through SetProperty like the properties below; it
        /// is set once, from App.DueAmountReadOnly, in the constructor.
        /// </summary>
        public Boolean dueAmountEditable { get; set; }

        public ProcessPayment2ViewModel(SaleOrderDto selectedSaleOrder, Boolean isMoto)
        {
            sqliteDatabase = new PrinozoDatabase();

            // Only this service reference depends on the setting; eloPaypoint below is resolved
            // regardless, and its EnablePeripherals call runs on every construction.
            if (App.UseEloPaypoint)
            {
                eloPaypointService = DependencyService.Get<IEloPaypointService>();
            }

            ExternalMode = !App.IntegratedPaymentMode;

            // The test upper-cases App.AppFunction first, so any value containing "kiosk" in any
            // letter case counts as kiosk mode.
            if (App.AppFunction.ToUpper().Contains("KIOSK") == false)
            {
                IsNotKIOSMode = true;
            }
            else
            {
                IsNotKIOSMode = false;
            }

            if (App.AskCashBack)
            {
                IsCashbackVisible = true;
            }
            else
            {
                IsCashbackVisible = false;
            }

            if (App.AskTip)
            {
                IsTipVisible = true;

                if (App.ShowTipRecommendation)
                {
                    IsTipRecommendationVisible = true;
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


            if (App.IntegratedPaymentMode == false)
            {
                IsRefVisible = true;
            }
            else
            {
                IsRefVisible = false;
            }

            // The no-tip choice is disabled only when auto gratuity is on and the order already
            // has a positive Tips value; in every other case it is enabled.
            if (App.AutoGratuity && selectedSaleOrder.Tips > 0)
            {
                EnableNoTip = false;
            }
            else
            {
                EnableNoTip = true;
            }


            dueAmountEditable = !App.DueAmountReadOnly;



            deviceInfo = DependencyService.Get<IDeviceInfo>();
            // This must be resolved before PaymentAmount is first set below, because the
            // TotalAmount setter that PaymentAmount triggers calls ShowCustomerDisplay on it.
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            openApp = DependencyService.Get<IOpenAppService>();
            eloPaypoint.EnablePeripherals(true);

            Title = "* CREDIT/DEBIT PAYMENT";
            // CanProcessPayment enables the command only while PaymentAmount is above zero. The
            // command must exist before PaymentAmount is first set below, because that setter
            // calls ChangeCanExecute on it.
            ProcessPaymentCommand = new Command(async () => await OnProcessCardPayment(), () => { return CanProcessPayment(); });
            TipCommand = new Command<string>(OnAddTip);

            SelectedSaleOrder = selectedSaleOrder;
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);

            // With a split active, a full share is charged only while at least one unit more than
            // the share remains. Example: balance 30.00 and share 10.00 give 30.00 >= 11.00, so
            // 10.00 is charged; balance 10.50 gives 10.50 < 11.00, so the whole 10.50 is charged
            // and the last payment takes the remainder.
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
                PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
                TipAmount = 0;
            }

            // Sized from App.SaleOrder, not from the order passed in: 100 per item plus 300, so 4
            // items give 700. It is set only here.
            ScrollViewHeight = ((int)App.SaleOrder.ItemCount * 100) + 300;
            TotalAmount = PaymentAmount;
            ShowVFD();

            // This runs after the amount and tip assignments above, whose setters set
            // ProcessBtnEnable to true. So with tips on, the button starts disabled until a tip or
            // cashback value is assigned.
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

            // The customer-facing flow starts at once for every terminal type except the two Pax A
            // Series types named here. A constructor cannot await, so the task is stored in
            // ProcessPaymentCustomerInterfaceTask for the caller to observe.
            if (App.CustomerInterface && App.TerminalType != PaymentTerminalType.Pax_A_Series && App.TerminalType != PaymentTerminalType.Pax_A_Series_NP)
            {
                ProcessPaymentCustomerInterfaceTask = ProcessCustomerInterfacePayment(true);
            }
        }

        /// <summary>
        /// Sends the current total to whichever customer displays are configured. The Elo display
        /// is updated independently of the others, while POSX and the HPCFD screen are
        /// alternatives. With a positive paraTip, the HPCFD screen shows separate sales and tip
        /// lines and their sum: PaymentAmount 40.00 and tip 6.00 show 46.00. Otherwise it asks how
        /// much tip to add and shows TotalAmount.
        /// </summary>
        public void ShowVFD(decimal paraTip = 0)
        {
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Total:", String.Format("{0:c}", TotalAmount));
            }

            if (App.UsePOSX)
            {
                VFDService.Print("Total:", String.Format("{0:c}", TotalAmount));
                var data = new VFDdata();
                data.type = "text";
                data.title = "Credit/Debit payment";
                data.content = String.Format("{0:c}", TotalAmount);
                VFDService.PrintViceLCD(data);
            }
            else
            {
                if (paraTip > 0)
                {
                    var eData = new HPCFDdata();
                    eData.ScreenName = "Payment";
                    eData.CompanyName = App.BusinessName;
                    eData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                    eData.Name = string.Format("Sales: {0:c}.\nTip: {1:c}", PaymentAmount, paraTip);
                    eData.Amount = PaymentAmount + paraTip;
                    // The QR payload is the store key followed by today's date in its default
                    // string form, so it is the same for every payment made on one day.
                    eData.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                    HPCFDService.PrintHPCDF(eData);
                }
                else
                {
                    var eData = new HPCFDdata();
                    eData.ScreenName = "Payment";
                    eData.CompanyName = App.BusinessName;
                    eData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                    eData.Name = string.Format("Sales: {0:c}.\nHow much would you like to add as tip?", PaymentAmount);
                    eData.Amount = TotalAmount;
                    eData.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                    HPCFDService.PrintHPCDF(eData);
                }
            }
        }

        /// <summary>
        /// Uses the same display choice as ShowVFD, but shows a thank-you text and the check-mark
        /// image; it is called once a terminal payment has been added to the order.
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
                var eData = new HPCFDdata();
                eData.ScreenName = "Payment";
                eData.CompanyName = App.BusinessName;
                eData.ImageUrl = CFDEnum.CheckMark.ToString();
                eData.Name = string.Format("THANK YOU\n\n");
                eData.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                HPCFDService.PrintHPCDF(eData);
            }
        }

        /// <summary>
        /// Replaces the order with an empty one, empties the item list and zeroes the total.
        /// PaymentAmount, TipAmount and CashbackAmount keep their values, so TotalAmount no longer
        /// equals their sum until one of their setters runs again.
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
        /// The rate arrives as text from TipCommand, possibly with a percent sign. For "15%" the
        /// sign is removed, decimal.Parse reads 15 using the current culture, and with
        /// PaymentAmount 40.00 the tip is 40.00 * 15 / 100 = 6.00, rounded to cents. Text that is
        /// still not a number after the sign is removed makes decimal.Parse throw.
        /// </summary>
        private void OnAddTip(string tipRate)
        {
            tipRate = tipRate.Replace("%", "");
            TipAmount = Math.Round((PaymentAmount * decimal.Parse(tipRate) / 100), 2);

            ShowVFD(TipAmount);
        }

        public int ScrollViewHeight { get; set; }

        public bool IsSignaturePadVisible
        {
            get { return isSignaturePadVisible; }
            set { SetProperty(ref isSignaturePadVisible, value); }
        }

        public bool IsNonSignaturePadVisible
        {
            get { return isNonSignaturePadVisible; }
            set { SetProperty(ref isNonSignaturePadVisible, value); }
        }

        public bool ExternalMode
        {
            get { return externalMode; }
            set { SetProperty(ref externalMode, value); }
        }

        public bool IsNotKIOSMode
        {
            get { return isNotKIOSMode; }
            set { SetProperty(ref isNotKIOSMode, value); }
        }

        public bool IsCashbackVisible
        {
            get { return isCashbackVisible; }
            set { SetProperty(ref isCashbackVisible, value); }
        }

        public bool EnableNoTip
        {
            get { return enableNoTip; }
            set { SetProperty(ref enableNoTip, value); }
        }

        public bool IsTipVisible
        {
            get { return isTipVisible; }
            set { SetProperty(ref isTipVisible, value); }
        }

        public bool IsTipRecommendationVisible
        {
            get { return isTipRecommendationVisible; }
            set { SetProperty(ref isTipRecommendationVisible, value); }
        }

        public string Tip1
        {
            get { return tip1; }
            set { SetProperty(ref tip1, value); }
        }

        public string Tip2
        {
            get { return tip2; }
            set { SetProperty(ref tip2, value); }
        }

        public string Tip3
        {
            get { return tip3; }
            set { SetProperty(ref tip3, value); }
        }

        public string Tip4
        {
            get { return tip4; }
            set { SetProperty(ref tip4, value); }
        }

        /// <summary>
        /// Built from the raw App rate times 100, so its text can differ from Tip1, which uses the
        /// "P2" percent format. The four TipNText getters follow the same rule and raise no change
        /// notification of their own.
        /// </summary>
        public string Tip1Text
        {
            get
            {
                return App.Tip1 * 100 + " %";
            }
        }

        public string Tip2Text
        {
            get
            {
                return App.Tip2 * 100 + " %";
            }
        }

        public string Tip3Text
        {
            get
            {
                return App.Tip3 * 100 + " %";
            }
        }

        public string Tip4Text
        {
            get
            {
                return App.Tip4 * 100 + " %";
            }
        }

        public bool IsRefVisible
        {
            get { return isRefVisible; }
            set { SetProperty(ref isRefVisible, value); }
        }

        /// <summary>
        /// Predicate of ProcessPaymentCommand: a zero or negative amount keeps the command
        /// disabled.
        /// </summary>
        private bool CanProcessPayment()
        {
            return PaymentAmount > 0;
        }

        public bool ProcessBtnEnable
        {
            get { return processBtnEnable; }
            set { SetProperty(ref processBtnEnable, value); }
        }


        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }

        public string InstructionText
        {
            get { return instructionText; }
            set { SetProperty(ref instructionText, value); }
        }

        public Command ProcessPaymentCommand { get; private set; }

        public Command<string> TipCommand { get; private set; }

        /// <summary>
        /// Every change recomputes TotalAmount as the sum of the three amounts and enables the
        /// process button, even when the new tip is zero; this is what turns the button on when it
        /// starts disabled with tips on.
        /// </summary>
        public decimal TipAmount
        {
            get { return tipAmount; }
            set
            {
                SetProperty(ref tipAmount, value);
                TotalAmount = PaymentAmount + TipAmount + CashbackAmount;
                ProcessBtnEnable = true;
            }
        }

        /// <summary>
        /// Works like TipAmount: every change recomputes the total and enables the process button.
        /// </summary>
        public decimal CashbackAmount
        {
            get { return cashbackAmount; }
            set
            {
                SetProperty(ref cashbackAmount, value);
                TotalAmount = PaymentAmount + TipAmount + CashbackAmount;
                ProcessBtnEnable = true;
            }
        }

        public string RefText
        {
            get { return refText; }
            set
            {
                SetProperty(ref refText, value);
            }
        }

        private decimal paymentAmount;
        /// <summary>
        /// Also recomputes TotalAmount and asks ProcessPaymentCommand to re-check
        /// CanProcessPayment. Example: payment 40.00, tip 6.00 and cash back 20.00 give a total of
        /// 66.00.
        /// </summary>
        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set
            {
                SetProperty(ref paymentAmount, value);
                TotalAmount = paymentAmount + TipAmount + CashbackAmount;
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        private decimal totalAmount;
        /// <summary>
        /// Every assignment also sends the new total to the Elo customer display through
        /// eloPaypoint, with no check of App.UseEloPaypoint, so eloPaypoint must be resolved before
        /// any amount setter runs.
        /// </summary>
        public decimal TotalAmount
        {
            get { return totalAmount; }
            set
            {
                SetProperty(ref totalAmount, value);
                eloPaypoint.ShowCustomerDisplay("Total:", String.Format("{0:c}", TotalAmount));
            }
        }

        #region Async Methods 
        /// <summary>
        /// Fetches the server copy of an order from "saleorders/{id}". It returns null both when
        /// the server gives no order and when the call throws; only the throwing case shows a
        /// notification. IsBusy is cleared on both paths.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                PrinozoApi<SaleOrderDto> _apiClient = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                var saleOrder = await _apiClient.GetAsync(String.Format("saleorders/{0}", orderId));
                IsBusy = false;
                if (saleOrder != null)
                {
                    return saleOrder;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order", true);
                return null;
            }
        }

        /// <summary>
        /// When App.InsertCardWarning is on, the view is asked to prompt the customer and no charge
        /// starts here; the charge starts only when ProcessCardPayment is called.
        /// </summary>
        async Task OnProcessCardPayment()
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
        /// Sends the total to the POSX displays without checking App.UsePOSX, then picks the route.
        /// ExternalMode starts as the negation of App.IntegratedPaymentMode, so the two tests
        /// differ only after ExternalMode is changed through its public setter. Only Pax_E_Series
        /// ignores App.FrontScreenSignature and passes false for the terminal signature pad.
        /// </summary>
        internal async Task ProcessCardPayment()
        {
            TipBoxUnfocus();
            VFDService.Print("Total:", String.Format("{0:c}", TotalAmount));
            var data = new VFDdata();
            data.type = "text";
            data.title = "Credit/Debit payment";
            data.content = String.Format("{0:c}", TotalAmount);
            VFDService.PrintViceLCD(data);

            if (App.IntegratedPaymentMode == false || ExternalMode)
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
                        await ProcessTerminalPaymentAsync(false, App.OnScreenSignature);
                        break;
                    default:
                        await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                        break;
                }
            }
        }

        /// <summary>
        /// Being async void, it returns to its caller at the first await, and no caller can await
        /// its end or catch its exceptions.
        /// </summary>
        async void ProcessSmartConnectPaymentAsync()
        {
            var smartConnectTerminal = new ExadigmTerminalN5();
            await smartConnectTerminal.ProcessPayment(SelectedSaleOrder);
        }

        public Task ProcessPaymentCustomerInterfaceTask { get; private set; }

        /// <summary>
        /// Runs the customer-facing sequence on the terminal: an optional tip prompt, an optional
        /// cash-back prompt, then a confirmation dialog listing the amount due, tip, cash back and
        /// "Please confirm". Only a button value of exactly "OK" starts the sale; any other value
        /// shows Payment CANCELLED. Any exception from the prompts, the dialog or the sale ends in
        /// the catch, which shows a connection error and a toast with the exception message.
        /// </summary>
        async Task ProcessCustomerInterfacePayment(bool isGSeries)
        {
            IsBusy = true;
            // IsBusy stays set while the customer works the terminal. The cancel and error
            // branches here clear it; on the sale path, clearing it is left to
            // ProcessTerminalPaymentAsync.
            deviceInfo.LongToast("Please help customer on the payment terminal.\nThis screen waits until customer complete/cancel the payment");
            try
            {
                var message = new List<string>();
                message.Add(String.Format("Amount due: {0:c}", PaymentAmount));

                if (App.AskTip)
                {
                    // Text that does not parse as a decimal leaves TipAmount unchanged. A parsed
                    // value goes through the TipAmount setter, so the total shown in the cash-back
                    // prompt already includes it.
                    var result = await paymentService.DisplayUserInput(String.Format("Payment: {0:c}", PaymentAmount), "Add tip?", true);
                    if (result != null && result.packetData.text != null)
                    {
                        decimal d = 0;
                        if (Decimal.TryParse(result.packetData.text.output, out d)) { TipAmount = d; }
                        if (TipAmount > 0) { message.Add(String.Format("Tip: {0:c}", TipAmount)); }

                    }
                }

                if (App.AskCashBack)
                {
                    var result = await paymentService.DisplayUserInput(String.Format("Total: {0:c}", TotalAmount), "Cash back?", true);
                    if (result != null && result.packetData.text != null)
                    {
                        decimal d = 0;
                        if (Decimal.TryParse(result.packetData.text.output, out d)) { CashbackAmount = d; }
                        if (CashbackAmount > 0) { message.Add(String.Format("Cash back: {0:c}", CashbackAmount)); }
                    }
                }

                message.Add("Please confirm");
                var strAmount = String.Format("Total: {0:c}", TotalAmount);
                var confirmResponse = await paymentService.DisplayDialogBox(strAmount, message, true);

                // From the constructor the two Pax A Series cases are not reached, because that
                // call is made only for other terminal types. When they do run, the sale forces
                // on-screen signature and turns off the terminal signature pad.
                if (confirmResponse.packetData.button == "OK")
                {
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
            catch (Exception pe)
            {
                IsBusy = false;
                DisplayNotification("Unable to connect to payment Terminal", false);
                deviceInfo.LongToast("Payment terminal: " + pe.Message);
            }
        }

        /// <summary>
        /// Asks the terminal for its transactions with fixed filter codes and returns the result.
        /// ProcessTerminalPaymentAsync and GetLastPaymentAndApplyToOrder use it to find a sale
        /// whose ECR reference equals the invoice number.
        /// </summary>
        public async Task<DisplayTransResponse> ViewTransactions()
        {
            var request = new DisplayTransRequest();
            request.TransType = 2;
            request.EDCType = 1; //1=CreditOnly 2=AllType
            request.CardType = 99;
            request.PaymentType = 2; //0=GiftCard,1=CashOrCheck 2 =CreditOnly 4=AllType
            var response = await paymentService.DisplayTransaction(request);
            return response;
        }

        /// <summary>
        /// Builds and sends one EMV sale. IsSubmitButtonEnabled acts as a guard: when it is false,
        /// a call only re-enables it and asks for another tap. Every failure return below leaves it
        /// false, so two taps are needed to try again. When it is true, it is cleared before the
        /// sale starts.
        /// </summary>
        async Task ProcessTerminalPaymentAsync(bool usePaxSigPad, bool onScreenSig)
        {
            if (!IsSubmitButtonEnabled)
            {
                deviceInfo.ShortToast("Tap PROCESS again to confirm your action");
                IsSubmitButtonEnabled = true;
            }
            else
            {
                IsBusy = true;
                ShowVFD();
                IsSubmitButtonEnabled = false;

                req = new EMVSaleRequest(true);
                req.PrintReceiptOnPinPad = "YES";

                // The terminal prompts for a tip only when tips are on, none was entered here, and
                // AppFunction does not contain "KIOSK" in upper case; unlike the constructor, this
                // test is case-sensitive.
                if (App.AskTip && TipAmount == 0 && App.AppFunction.Contains("KIOSK") == false)
                {
                    req.RequestGratuity = true;
                }
                else
                {
                    req.RequestGratuity = false;
                }
                req.SignatureCapture = usePaxSigPad || onScreenSig;
                req.TerminalPromForInput = true;
                req.Station = App.TerminalType.ToString();

                // Tip and cash back are sent as separate amounts beside the purchase amount.
                req.Transaction.Amount.Purchase = PaymentAmount;
                req.Transaction.Amount.Gratuity = TipAmount;
                req.Transaction.Amount.CashBack = CashbackAmount;
                // The invoice and reference numbers use the server order number when present, else
                // the local id; both recovery lookups match this same value against ECRRefNum.
                if (String.IsNullOrEmpty(SelectedSaleOrder.OrderNumber) == false)
                {
                    req.Transaction.InvoiceNo = req.Transaction.RefNo = SelectedSaleOrder.OrderNumber;
                }
                else
                {
                    req.Transaction.InvoiceNo = req.Transaction.RefNo = SelectedSaleOrder.LocalId.ToString();
                }

                req.Transaction.TerminalID = App.TerminalSerialNo;
                req.Transaction.OperatorID = req.Transaction.UserTrace = App.TerminalUser.UserName;
                req.Transaction.PinPadIpAddress = App.TerminalIpAddress;
                req.Transaction.PinPadIpPort = App.TerminalPort.ToString();
                req.ManualEntry = onScreenSig; //This parameter is used to disable Paypoint built-in signature capture

                // A fresh response is assigned before the call, so if the call throws, the field
                // does not keep a previous sale's result.
                response = new EMVSaleResponse();
                try
                {
                    response = await paymentService.EMVSale(req);

                    // When a terminal serial number is configured, it overwrites the response's
                    // ApplicationLabel, which ProcessPaymentCompletion then copies into the
                    // payment.
                    if (!String.IsNullOrEmpty(App.TerminalSerialNo))
                    {
                        response.TranResponse.ApplicationLabel = App.TerminalSerialNo;
                    }
                }
                catch (Exception ex)
                {
                    // When the sale call throws, the terminal's transaction list is checked for a
                    // sale with this invoice number; a failure of that lookup is swallowed and
                    // treated as no match.
                    DisplayTransResponse lastTrans = null;
                    try
                    {
                        lastTrans = await ViewTransactions();
                    }
                    catch (Exception)
                    {
                    }
                    if (lastTrans != null && lastTrans.ECRRefNum == req.Transaction.InvoiceNo)
                    {
                        decimal amount = 0;
                        Decimal.TryParse(lastTrans.ApprovedAmount, out amount);
                        if (amount > 0)
                        {
                            // ApprovedAmount is read as cents, so "2500" becomes 25.00. The tip is
                            // whatever exceeds the requested purchase: with Purchase 20.00 it is
                            // 5.00, and Purchase is rebuilt as 25.00 - 5.00 = 20.00. CashBack is
                            // not set on the rebuilt amount.
                            amount = amount / 100;
                            decimal tip = amount - req.Transaction.Amount.Purchase;
                            response = new EMVSaleResponse()
                            {
                                CmdResponse = new CmdResponse()
                                {
                                    CmdStatus = lastTrans.ResultCode,
                                    TextResponse = lastTrans.ResultTxt,
                                },

                                TranResponse = new TranResponse()
                                {
                                    AcctNo = lastTrans.BogusAccountNum,
                                    RecordNo = lastTrans.RefNum,
                                    Amount = new Amount()
                                    {
                                        Authorize = amount,
                                        Gratuity = tip,
                                        Purchase = amount - tip,
                                    },
                                    AuthCode = lastTrans.AuthCode,
                                    InvoiceNo = lastTrans.ECRRefNum,
                                    CardType = lastTrans.CardType,
                                    CardHolder = lastTrans.CardHolder,
                                    EntryMethod = lastTrans.EntryMethod,
                                }
                            };
                        }
                        else
                        {
                            IsBusy = false;
                            DisplayNotification("Error: " + ex.Message + "\nPAYMENT WAS NOT APPROVED", false);
                            return;
                        }
                    }
                    else
                    {
                        // This branch runs only when no matching transaction was found. A match
                        // with a zero approved amount is also reported as not approved above.
                        IsBusy = false;
                        DisplayNotification("Error: " + ex.Message + "\nPAYMENT WAS NOT APPROVED", false);
                        return;
                    }
                }
                // An empty status skips every check below and goes straight on to signature or
                // completion.
                if (!String.IsNullOrEmpty(response.CmdResponse.CmdStatus))
                {
                    // A duplicate status means the terminal already holds this invoice, so the
                    // earlier approved transaction is loaded and applied instead of charging
                    // again. If none matches, the payment is reported as not approved.
                    if (response.CmdResponse.CmdStatus.ToUpper().Contains("DUPLICATE"))
                    {
                        response = await GetLastPaymentAndApplyToOrder(req);
                        if (String.IsNullOrEmpty(response.CmdResponse.CmdStatus))
                        {
                            IsBusy = false;
                            DisplayNotification("PAYMENT WAS NOT APPROVED.", false);
                            return;
                        }
                    }
                    else
                    {
                        // A status counts as approved when it contains "APPROV" in any letter case
                        // or the text "000000"; anything else stops here and shows the terminal's
                        // text response.
                        if (!(response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV") || response.CmdResponse.CmdStatus.Contains("000000")))
                        {
                            IsBusy = false;
                            DisplayNotification("PAYMENT WAS NOT APPROVED.\nReturn message: " + response.CmdResponse.TextResponse, false);
                            return;
                        }

                        if (response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV") || response.CmdResponse.CmdStatus.Contains("000000"))
                        {
                            // An approved status with a zero authorized amount is reported as
                            // pending and is not recorded as a payment.
                            if (response.TranResponse.Amount.Authorize == 0)
                            {
                                IsBusy = false;
                                DisplayNotification("PAYMENT APPROVED. But ticket still pending.\n" + response.CmdResponse.TextResponse, false);
                                return;
                            }
                        }
                    }
                }

                // With on-screen signature on, completion waits: the signature pad is shown, and
                // the stored req and response wait for ProcessPaymentCompletion to be called. The
                // test reads App.OnScreenSignature, not the onScreenSig argument, so the
                // customer-interface flow, which passes true, still completes at once when the
                // setting is off.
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
        }


        /// <summary>
        /// Rebuilds a sale response from the terminal's transaction list in the same way as the
        /// exception path above. When no transaction matches the invoice, or its approved amount is
        /// not positive, it returns the EMVSaleResponse created at the start unchanged. An
        /// exception from ViewTransactions is not caught here and passes to the caller.
        /// </summary>
        async Task<EMVSaleResponse> GetLastPaymentAndApplyToOrder(EMVSaleRequest req)
        {
            var response = new EMVSaleResponse();
            var lastTrans = await ViewTransactions();

            if (lastTrans != null && lastTrans.ECRRefNum == req.Transaction.InvoiceNo)
            {
                decimal amount = 0;
                Decimal.TryParse(lastTrans.ApprovedAmount, out amount);
                if (amount > 0)
                {
                    amount = amount / 100;
                    decimal tip = amount - req.Transaction.Amount.Purchase;
                    response = new EMVSaleResponse()
                    {
                        CmdResponse = new CmdResponse()
                        {
                            CmdStatus = lastTrans.ResultCode,
                            TextResponse = lastTrans.ResultTxt,
                        },

                        TranResponse = new TranResponse()
                        {
                            AcctNo = lastTrans.BogusAccountNum,
                            RecordNo = lastTrans.RefNum,
                            Amount = new Amount()
                            {
                                Authorize = amount,
                                Gratuity = tip,
                                Purchase = amount - tip,
                            },
                            AuthCode = lastTrans.AuthCode,
                            InvoiceNo = lastTrans.ECRRefNum,
                            CardType = lastTrans.CardType,
                            CardHolder = lastTrans.CardHolder,
                            EntryMethod = lastTrans.EntryMethod,
                        }
                    };

                }
            }
            return response;
        }

        /// <summary>
        /// Turns an accepted sale into a PaymentDto, adds it to the order, and then either prepares
        /// the next payment or finishes the order. Fields missing from the response keep the
        /// PaymentDto's own values, except OperatorId, which falls back to the current user.
        /// </summary>
        internal async Task ProcessPaymentCompletion(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
            IsBusy = true;


            var d = DependencyService.Get<IDeviceInfo>();

            var payment = new PaymentDto();
            payment.OrderId = SelectedSaleOrder.Id;
            payment.LocalOrderId = SelectedSaleOrder.LocalId;
            payment.PaymentMethod = "BankCard";
            // A loopback terminal address is replaced by the address the device reports for
            // itself.
            if (App.TerminalIpAddress.Contains("127.0.0.1"))
            {
                payment.TerminalIPAddress = d.GetIPAdrress();
            }
            else
            {
                payment.TerminalIPAddress = App.TerminalIpAddress;
            }

            payment.TerminalPort = App.TerminalPort.ToString();

            if (response.CmdResponse.CmdStatus != null) { payment.ServerCmdStatus = response.CmdResponse.CmdStatus; }
            if (response.CmdResponse.TextResponse != null) { payment.ServerTextResponse = response.CmdResponse.TextResponse; }
            if (response.TranResponse.MerchantID != null) { payment.MerchantId = response.TranResponse.MerchantID; }
            if (response.TranResponse.CardType != null) { payment.CardType = response.TranResponse.CardType; }
            if (response.TranResponse.TranCode != null) { payment.TranCode = response.TranResponse.TranCode; }
            if (response.TranResponse.AuthCode != null) { payment.AuthCode = response.TranResponse.AuthCode; }
            // CardHolder is written to ProcessData first and is overwritten below when the
            // response carries ProcessData.
            if (String.IsNullOrEmpty(response.TranResponse.CardHolder) == false) { payment.ProcessData = response.TranResponse.CardHolder; }
            if (response.TranResponse.TerminalID != null) { payment.TerminalId = response.TranResponse.TerminalID; }
            if (String.IsNullOrEmpty(response.TranResponse.ApplicationLabel) == false) { payment.ApplicationLabel = response.TranResponse.ApplicationLabel; }
            if (response.TranResponse.OperatorID != null) { payment.OperatorId = response.TranResponse.OperatorID; } else { payment.OperatorId = App.TerminalUser.UserName; }
            if (response.TranResponse.RefNo != null) { payment.Ref = response.TranResponse.RefNo; }
            if (response.TranResponse.InvoiceNo != null) { payment.InvoiceNo = response.TranResponse.InvoiceNo; }
            if (response.TranResponse.AcctNo != null) { payment.AcctNo = response.TranResponse.AcctNo; }
            if (response.TranResponse.Amount != null)
            {
                payment.Amount = response.TranResponse.Amount.Authorize;
                payment.Gratuity = response.TranResponse.Amount.Gratuity;
                payment.Cashback = response.TranResponse.Amount.CashBack;
            }
            if (response.TranResponse.AcqRefData != null) { payment.AcqRefData = response.TranResponse.AcqRefData; }
            if (response.TranResponse.ProcessData != null) { payment.ProcessData = response.TranResponse.ProcessData; }
            if (response.TranResponse.RecordNo != null) { payment.RecordNo = response.TranResponse.RecordNo; }
            if (response.TranResponse.CaptureStatus != null) { payment.CaptureStatus = response.TranResponse.CaptureStatus; }
            if (response.TranResponse.EntryMethod != null) { payment.EntryMethod = response.TranResponse.EntryMethod; }

            // Time gets DateTime.Today in the "g" format, which has no time part beyond midnight.
            // ServerDate set here is always replaced just below, by the terminal date or by
            // today's short date.
            payment.ServerDate = payment.Time = DateTime.Today.ToString("g");
            if (!String.IsNullOrEmpty(response.TranResponse.Date))
            {
                payment.ServerDate = response.TranResponse.Date;
            }
            else
            {
                payment.ServerDate = DateTime.Now.ToString("d");
            }

            if (!String.IsNullOrEmpty(response.TranResponse.Time))
            {
                payment.ServerTime = response.TranResponse.Time;
            }
            else
            {
                payment.ServerTime = DateTime.Now.ToString("t");
            }

            if (response.TranResponse.ApplicationLabel != null) { payment.ApplicationLabel = response.TranResponse.ApplicationLabel; }

            if (response.PrintData != null) { payment.PrintData = response.PrintData; }
            if (response.SignatureImage != null) { payment.SignatureImage = response.SignatureImage; }

            payment.UserTrace = App.TerminalUser.UserName;

            // PaidAmount grows by the authorized amount, which includes the tip, and the order is
            // saved locally with the false flag before the screen changes; BalanceDue is then read
            // to decide what comes next.
            SelectedSaleOrder.Payments.Add(payment);
            SelectedSaleOrder.PaidAmount += payment.Amount;
            SelectedSaleOrder.Cashback += payment.Cashback;

            sqliteDatabase.UpdateSaleOrder(SelectedSaleOrder, false);


            ShowVFDThankYou();

            // When one cent or more is still owed, tip and cash back are reset, the amount follows
            // the constructor's split rule, and the remaining balance is announced. Here a full
            // split share is charged without rounding, unlike in the constructor.
            if (SelectedSaleOrder.BalanceDue >= 0.01m)
            {
                IsSubmitButtonEnabled = true;
                TipAmount = 0;
                CashbackAmount = 0;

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

                DisplayNotification("BALANCE DUE: " + String.Format("{0:c}", SelectedSaleOrder.BalanceDue), false);
            }
            else
            {
                // When the order is paid in full, restaurant kitchen printing prefers the kitchen
                // printer and falls back to the receipt printer, and the order that call returns
                // replaces SelectedSaleOrder. Salon tech receipts go to the receipt printer and,
                // for three Pax terminal types, also to the terminal.
                if (App.BusinessType.Contains("Restaurant"))
                {
                    if (String.IsNullOrEmpty(App.KitchenPrinterIpAddress) == false)
                    {
                        SelectedSaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, SelectedSaleOrder, App.KitchenPrinterSmallFont);
                    }
                    else if (String.IsNullOrEmpty(App.ReceiptPrinterIpAddress) == false)
                    {
                        SelectedSaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.ReceiptPrinterIpAddress, SelectedSaleOrder, App.KitchenPrinterSmallFont);
                    }
                }

                if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
                {
                    if (String.IsNullOrEmpty(App.ReceiptPrinterIpAddress) == false)
                    {
                        await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, SelectedSaleOrder, true);
                    }

                    if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_E_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                    {
                        await paymentService.PrintTechReceipt(SelectedSaleOrder);
                    }
                }


                // GiftCardActivationAndResetScreen already clears the screen. The split settings
                // return to no split only after its server post, SMS and view hand-off have run.
                await GiftCardActivationAndResetScreen(SelectedSaleOrder, payment);
                ClearPaymentScreen();
                App.SplitBy = 1;
                App.SplittedPaymentAmount = 0;
            }

            IsBusy = false;
        }

        public void PrintPoslinkCustomer(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {

        }

        /// <summary>
        /// Returns without printing when no copies are configured or merchant receipts are off. Pax
        /// A, A EX and E terminals print through the payment service; S Series and every other type
        /// go to PrintPaymentReceiptOnNetworkPrinter.
        /// </summary>
        private async Task PrintPaymentReceipt(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {
            if (App.ReceiptCopies <= 0 || !App.PrintPRINOZOMerchantReceipt) { return; }

            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_A_Series:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                case PaymentTerminalType.Pax_A_Series_EX:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                case PaymentTerminalType.Pax_S_Series_WP:
                    await PrintPaymentReceiptOnNetworkPrinter(response, SelectedSaleOrder, signed);
                    break;
                case PaymentTerminalType.Pax_S_Series:
                    await PrintPaymentReceiptOnNetworkPrinter(response, SelectedSaleOrder, signed);
                    break;
                case PaymentTerminalType.Pax_E_Series:
                    await paymentService.PrintPaymentReceipt(req, response, signed, SelectedSaleOrder);
                    break;
                default:
                    await PrintPaymentReceiptOnNetworkPrinter(response, SelectedSaleOrder, signed);
                    break;
            }
        }

        /// <summary>
        /// The three outputs are independent, so more than one can print for the same payment. Only
        /// the network printer call is wrapped, and its failure becomes a toast instead of an
        /// exception.
        /// </summary>
        private async Task PrintPaymentReceiptOnNetworkPrinter(EMVSaleResponse response, SaleOrderDto saleOrder, bool signed)
        {
            if (App.UsePOSX)
            {
                PrinozoPrintService.PosxPrintPaymentReceipt(response, saleOrder, signed, 0);
            }
            if (App.UseEloPaypoint)
            {
                PrintEloPaymentReceipt(response, saleOrder);
            }
            if (!String.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                try
                {
                    await PrinozoPrintService.PrintPaymentReceipt(App.ReceiptPrinterIpAddress, response, saleOrder, signed, 0);
                }
                catch (Exception e)
                {
                    deviceInfo.LongToast("Network printer unable to print: " + e.Message);
                }
            }

        }

        public async Task PrintNetworkReceipt(SaleOrderDto saleOrder)
        {
            await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder);
        }

        public async Task PrintPOSXReceipt(SaleOrderDto saleOrder)
        {
            await PrinozoPrintService.PosxPrintPaidReceiptAsync(saleOrder);
        }

        /// <summary>
        /// Both Elo receipt methods use eloPaypointService, which the constructor sets only when
        /// App.UseEloPaypoint is true.
        /// </summary>
        public void PrintEloReceipt(SaleOrderDto saleOrder)
        {
            eloPaypointService.PrintPaidReceipt(saleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
        }
        public void PrintEloPaymentReceipt(EMVSaleResponse response, SaleOrderDto saleOrderDto)
        {
            eloPaypointService.PrintPaymentReceipt(response, saleOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
        }

        /// <summary>
        /// Posts the finished order to the server, sends the cloud SMS, then hands control to the
        /// view. myPayment is null when this is called from the external route and is passed on to
        /// DisplaySendReceiptConfirm as it is.
        /// </summary>
        private async Task GiftCardActivationAndResetScreen(SaleOrderDto mySaleOrder, PaymentDto myPayment = null)
        {
            {
                try
                {
                    PrinozoApi<SaleOrderDto> _apiClient = new PrinozoApi<SaleOrderDto>();
                    // A non-empty reply with its quote characters removed becomes the order
                    // number, so "\"A100\"" gives A100, and the local save then uses true. An
                    // empty reply or an exception saves with false and keeps the existing order
                    // number.
                    String response = await _apiClient.PostAsync("saleorders", mySaleOrder);

                    if (!String.IsNullOrEmpty(response))
                    {
                        mySaleOrder.OrderNumber = response.Replace("\"", "");
                        sqliteDatabase.UpdateSaleOrder(mySaleOrder, true);
                    }
                    else
                    {
                        sqliteDatabase.UpdateSaleOrder(mySaleOrder, false);
                    }
                }
                catch (Exception)
                {
                    sqliteDatabase.UpdateSaleOrder(mySaleOrder, false);
                }
            }

            await SendCloudSmsReceiptAsync(mySaleOrder);

            // Only items flagged IsGiftCard are passed to ActivateOrReloadGiftCard; when any
            // exist, the send-receipt dialog is not raised from here.
            bool activateGiftCard = false;
            List<SaleOrderItemDto> items = new List<SaleOrderItemDto>();
            foreach (var item in mySaleOrder.SaleOrderItems)
            {
                if (item.IsGiftCard)
                {
                    activateGiftCard = true;
                    items.Add(item);
                }
            }

            ClearPaymentScreen();

            if (!activateGiftCard)
            {
                // Without gift cards, the displays thank the customer and the view is asked about
                // sending a receipt to the order's email or phone.
                eloPaypoint.ShowCustomerDisplay("Thank you", "send receipt options");
                VFDService.Print("Thank you", "");
                VFDService.PrintViceLCD(new VFDdata() { type = "text", title = "** PRINOZO System **", content = "THANK YOU" });
                DisplaySendReceiptConfirm(mySaleOrder, myPayment, mySaleOrder.CustomerEmailAddress, mySaleOrder.CustomerPhone);
            }
            else
            {
                ActivateOrReloadGiftCard(mySaleOrder, items);
                eloPaypoint.ShowCustomerDisplay("Thank you", "");
                VFDService.Print("Thank you", "");
                VFDService.PrintViceLCD(new VFDdata() { type = "text", title = "** PRINOZO System **", content = "THANK YOU" });
            }
        }

        /// <summary>
        /// Records a payment taken outside the integrated terminal by posting a PaymentDto to the
        /// server, then reloads the order to learn what is still owed. Amount is PaymentAmount plus
        /// TipAmount; cash back is sent separately and is not added. A reply containing the order
        /// number shows nothing, any other non-empty reply is shown with the order number and
        /// amount, and an empty reply shows nothing.
        /// </summary>
        private async Task ExternalPaymentAsync()
        {
            var payment = new PaymentDto();
            payment.OrderId = SelectedSaleOrder.Id;
            payment.PaymentMethod = "BankCard";
            payment.TerminalIPAddress = "External";

            // TerminalId is the device's unique identifier in upper case, or null when the device
            // returns none.
            payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
            payment.Amount = PaymentAmount + TipAmount;
            payment.Gratuity = TipAmount;
            payment.Cashback = CashbackAmount;
            payment.Ref = RefText;
            payment.OperatorId = App.TerminalUser.UserName;
            payment.UserTrace = App.TerminalUser.UserName;
            payment.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

            PrinozoApi<PaymentDto> _apiClient = new PrinozoApi<PaymentDto>();
            string response = await _apiClient.PostAsync("payments", payment);

            string displayMessage = string.Empty;
            if (!String.IsNullOrEmpty(response))
            {
                if (!String.IsNullOrEmpty(SelectedSaleOrder.OrderNumber) && response.Contains(SelectedSaleOrder.OrderNumber))
                {
                    displayMessage = "Payment completed";
                }
                else
                {
                    displayMessage = response;
                    var displayNotify = "Order #" + SelectedSaleOrder.OrderNumber + string.Format("{0}Amount: {1:c}", Environment.NewLine, payment.Amount) + Environment.NewLine + displayMessage;
                    DisplayNotification(displayNotify, false);
                }
            }

            // Unlike the terminal route, the payment is not added to SelectedSaleOrder here; the
            // reloaded server copy supplies the new balance.
            SaleOrderDto saleOrder = await ExecuteLoadSingleOrder(SelectedSaleOrder.Id);


            // If the reload fails, it returns null, which leads to the else branch. There, nothing
            // is printed and the screen is not reset.
            if (saleOrder != null && saleOrder.BalanceDue > 0)
            {
                // While a balance remains, the server's copy replaces the order and the amount
                // resets to the full balance, without the split rule used elsewhere.
                SelectedSaleOrder = saleOrder;
                SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);
                TipAmount = 0;
                PaymentAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
                TotalAmount = PaymentAmount;
            }
            else
            {
                IsBusy = true;

                // When paid in full, the paid receipt prints on every configured output, then the
                // order goes through the same server post and view hand-off as the terminal route.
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
                    await GiftCardActivationAndResetScreen(saleOrder);
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Removes parentheses, spaces and dashes from the number, so "(555) 010-0199" is sent as
        /// "5550100199". It posts the number with the business name and shows the server reply with
        /// its colons removed.
        /// </summary>
        public async Task SendSmsReceiptAsync(string orderNumber, string customerPhone)
        {
            IsBusy = true;

            var sms = new SmsMessageDto();
            sms.ToPhone = customerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            sms.MessageBody = App.BusinessName;

            PrinozoApi<SmsMessageDto> _apiClient = new PrinozoApi<SmsMessageDto>();
            var response = await _apiClient.PostAsync("SmsService?orderNumber=" + orderNumber, sms);

            IsBusy = false;

            deviceInfo.LongToast(response.Replace(":", ""));
        }

        /// <summary>
        /// A call with no argument binds to the parameterless overload above, because C# prefers
        /// the candidate that needs no default arguments. So this overload is reached only with an
        /// explicit argument, and it passes the result to the DisplayTrans callback instead of
        /// returning it. A non-empty transno adds a RefNum filter; the other filter codes are the
        /// same in both branches.
        /// </summary>
        public async Task ViewTransactions(String transno = "")
        {
            var request = new DisplayTransRequest();

            if (String.IsNullOrEmpty(transno))
            {
                request.TransType = 2;
                request.EDCType = 1; //1=CreditOnly 2=AllType
                request.CardType = 99;
                request.PaymentType = 2; //0=GiftCard,1=CashOrCheck 2 =CreditOnly 4=AllType

            }
            else
            {
                request.TransType = 2;
                request.EDCType = 1; //1=CreditOnly 2=AllType
                request.CardType = 99;
                request.PaymentType = 2; //0=GiftCard,1=CashOrCheck 2 =CreditOnly 4=AllType
                request.RefNum = transno;
            }

            var response = await paymentService.DisplayTransaction(request);

            DisplayTrans(response);
        }

        /// <summary>
        /// Sends only when the order has a phone number and cloud SMS is on. The message is the
        /// business name with the promo message on a second line, and the server reply is shown as
        /// a toast. It runs after the server post in GiftCardActivationAndResetScreen, so it uses
        /// any order number that post has set.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!String.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                var sms = new SmsMessageDto();
                sms.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                sms.MessageBody = App.BusinessName + "\n* " + App.PromoMessage;

                PrinozoApi<SmsMessageDto> _apiClient = new PrinozoApi<SmsMessageDto>();
                var response = await _apiClient.PostAsync("SmsService?orderNumber=" + saleOrder.OrderNumber, sms);
                deviceInfo.LongToast(response);
            }
        }
        #endregion
    }
}
