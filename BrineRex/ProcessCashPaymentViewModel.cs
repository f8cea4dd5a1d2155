/*
 * Runs a cash and coupon payment screen for one sale order. The cashier's tender is turned into a
 * payment amount and change, a PaymentDto is posted to the store server, and cash drawers,
 * customer displays, printers and page callbacks are driven from the result. The constructor loads
 * the order and its balance. TenderAmountText or TenderPercentText then set TenderAmount,
 * PaymentAmount and ChangeAmount, and the commands pass a method name to ProcessPayment. On
 * acceptance, a balance under one cent leads to receipts and the gift-card or send-receipt
 * hand-off; a remaining balance reloads the screen through ResetPaymentScreen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using Xamarin.Forms;
using BrineRex.Peripherals;
using BrineRex.Payment;

namespace BrineRex
{

    /// <summary>
    /// Uses the inherited SetProperty, Title and IsBusy members. Much of its behaviour is picked at
    /// call time from static App settings such as UsePOSX, UseEloPaypoint, TerminalType and the
    /// printer addresses.
    /// </summary>
    public class ProcessCashPaymentViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Resolved from the same DependencyService type as deviceInfo. In the shown code it is
        /// used only by the outermost catch in ProcessPayment, to toast an unexpected error.
        /// </summary>
        IDeviceInfo toast;
        /// <summary>
        /// Callbacks that the page assigns and this class invokes directly.
        /// DisplaySendReceiptConfirm, DisplayNotification, DiplayScanCodePage and
        /// ActivateOrReloadGiftCard must be set before the paths that call them run.
        /// DisplaySendReceiptConfirm receives the message, the order, and the customer's email and
        /// phone.
        /// </summary>
        public Action<string, SaleOrderDto, string, string> DisplaySendReceiptConfirm;
        public Action<string> DisplayPaymentConfirm;
        public Action<string> DisplayRedeemPoints;
        public Action<string> DisplayChangeAmount;
        public Action<string> DisplayNotification;
        public Action DiplayScanCodePage;
        public Action<SaleOrderDto, List<SaleOrderItemDto>> ActivateOrReloadGiftCard;
        public Action ReturnToCheckoutScreen;
        /// <summary>
        /// Shows the toasts for recoverable failures. It also supplies the device identifier that
        /// becomes the payment's TerminalId.
        /// </summary>
        public IDeviceInfo deviceInfo;
        /// <summary>
        /// Must be resolved before BalanceDueAmount is first set, because that setter calls it when
        /// App.UseEloPaypoint is on. GiftCardActivationAndResetScreen calls it whatever that flag
        /// says.
        /// </summary>
        public IEloPaypointService eloPaypoint;
        /// <summary>
        /// ProcessPayment declares a local also named star, of type BlueStarPrintService, which
        /// hides this field inside that block.
        /// </summary>
        public IStarMicronicService star;
        /// <summary>
        /// Resolved from the Autofac container. It opens the drawer for a Pax_E_Series terminal and
        /// sends the text and tech receipts to the payment terminal.
        /// </summary>
        internal Payment.ICardPayment paymentService;

        SaleOrderDto selectedSaleOrder;
        ObservableCollection<SaleOrderItemDto> saleOrderItems;
        bool isSubmitButtonEnabled;
        bool isCouponUsed;
        string couponRef;
        decimal balanceDueAmount;
        /// <summary>
        /// Holds the tender as a decimal despite the property name. Its setter copies the value
        /// into TenderAmount and derives PaymentAmount and ChangeAmount from it.
        /// </summary>
        decimal tenderAmountText;
        /// <summary>
        /// Raw percentage text as typed. Only its parsed value feeds TenderAmountText.
        /// </summary>
        string tenderPercentText;
        decimal changeAmount;

        /// <summary>
        /// Resolves the services before setting any property, since the BalanceDueAmount setter
        /// calls eloPaypoint and ProcessPaymentCommand. A null saleOrder throws when its items are
        /// copied.
        /// </summary>
        public ProcessCashPaymentViewModel(SaleOrderDto saleOrder)
        {             
            paymentService = App.IoCContainer.Resolve<Payment.ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            star = DependencyService.Get<IStarMicronicService>();
            toast = DependencyService.Get<IDeviceInfo>();

            Title = "CASH PAYMENT";
            // The commands must exist before BalanceDueAmount is assigned below, because its
            // setter calls ProcessPaymentCommand.ChangeCanExecute. ProcessCouponCommand has no
            // CanExecute, so the coupon path is not gated by tender or balance.
            ProcessPaymentCommand = new Command<string>(async (x) => await OnProcessPayment(x), CanProcessPayment);
            CameraScanCommand = new Command(OnCameraScan);
            ProcessCouponCommand = new Command(async () => await OnProcessCoupon());

            SelectedSaleOrder = saleOrder;
            IsSubmitButtonEnabled = true;
            // The ObservableCollection constructor copies the items into a new list. Adding to or
            // removing from SaleOrderItems therefore does not change the order's own list.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);
            // Rounded to cents with to-even rounding, so 12.345 becomes 12.34. The setter also
            // pushes the total to the customer displays.
            BalanceDueAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
            // Height grows by 100 per item on a 300 base, so 3 items give 600. The count comes
            // from App.SaleOrder, not from the order passed in.
            ScrollViewHeight = ((int)App.SaleOrder.ItemCount * 100) + 300;
            // With no tender entered yet, CanProcessPayment returns false, so the pay button
            // starts disabled.
            ProcessPaymentCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Only forwards to the page's DiplayScanCodePage callback, which must already be assigned.
        /// </summary>
        void OnCameraScan(object obj)
        {
            DiplayScanCodePage();
        }                    

        /// <summary>
        /// ProcessPayment calls this after a partial payment. An order with at least 0.01 still due
        /// is reloaded for another tender. A null or settled order clears the screen and App's
        /// split settings. Exceptions in either branch are toasted, not rethrown.
        /// </summary>
        public void ResetPaymentScreen(SaleOrderDto selectedSaleOrder)
        {
            if (selectedSaleOrder != null && selectedSaleOrder.BalanceDue >= 0.01m)
            {
                try
                {
                    SelectedSaleOrder = selectedSaleOrder;
                    IsCouponUsed = false;
                    CouponRef = null;
                    TenderAmount = 0;
                    // Empty text parses to 0. Through the setter chain this sets TenderAmountText,
                    // TenderAmount, PaymentAmount and ChangeAmount to 0 before the explicit reset
                    // on the next line.
                    TenderPercentText = String.Empty;
                    TenderAmountText = 0;
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(selectedSaleOrder.SaleOrderItems);
                    // Assigned after the tender is zeroed. The setter then shows the new balance
                    // on the customer displays and re-evaluates the pay command.
                    BalanceDueAmount = Math.Round(selectedSaleOrder.BalanceDue, 2);
                    // Re-enables submission, which ProcessPayment cleared when it started the
                    // payment that left this balance.
                    IsSubmitButtonEnabled = true;
                    ProcessPaymentCommand.ChangeCanExecute();
                }
                catch (System.Exception e) { deviceInfo.LongToast("Reset order with balance due: " + e.Message); }
            }
            else
            {
                try
                {
                    // Uses an empty SaleOrderDto rather than null. This branch leaves
                    // IsSubmitButtonEnabled, IsCouponUsed and CouponRef as they were.
                    SelectedSaleOrder = new SaleOrderDto();
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
                    // A zero balance skips the display update in the setter. With the tender also
                    // 0, CanProcessPayment returns false.
                    BalanceDueAmount = 0;
                    TenderAmountText = 0;
                    // App's split settings are reset only in this branch, not when a balance
                    // remains.
                    App.SplitBy = 1;
                    App.SplittedPaymentAmount = 0;
                    ProcessPaymentCommand.ChangeCanExecute();
                }
                catch (System.Exception e) { deviceInfo.LongToast("Reset order: " + e.Message); }
            }
        }

        /// <summary>
        /// Posts with method "Coupon". No drawer opens on this path, because the drawer step only
        /// runs for names containing "Cash". ProcessPayment clamps a coupon tender to the payment
        /// amount.
        /// </summary>
        async Task OnProcessCoupon()
        {
            await ProcessPayment("Coupon");
        }

        /// <summary>
        /// Both values must be positive. Tender 20.00 against 15.50 due enables the command. Tender
        /// 0, or a balance of 0, disables it.
        /// </summary>
        bool CanProcessPayment(object arg)
        {
            return TenderAmount > 0 && BalanceDueAmount > 0;
        }

        /// <summary>
        /// Only "CASH", in any letter case, posts a payment. Any other parameter flips IsCouponUsed
        /// and posts nothing. A null SelectedSaleOrder makes the command do nothing.
        /// </summary>
        async Task OnProcessPayment(string paymentMethod)
        {
            if (SelectedSaleOrder != null)
            {
                if (paymentMethod.ToUpper().Equals("CASH"))
                {
                    await ProcessPayment("Cash");
                }
                else
                {
                    if (IsCouponUsed)
                    {
                        IsCouponUsed = false;
                    }
                    else { IsCouponUsed = true; }
                }
            }    
        }

        /// <summary>
        /// Takes the payment method as its parameter. CanExecute is re-evaluated whenever the
        /// balance or the tender changes.
        /// </summary>
        public Command<string> ProcessPaymentCommand { get; private set; }
        public Command OpenAdminPasswordCommand { get; private set; }
        public Command ProcessCouponCommand { get; private set; }
        public Command CameraScanCommand { get; private set; }

        public SaleOrderDto SelectedSaleOrder
        {
            get { return selectedSaleOrder; }
            set { SetProperty(ref selectedSaleOrder, value); }
        }

        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); }
        }

        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }

        /// <summary>
        /// Unlike the SetProperty-backed properties, this one raises no change notification.
        /// </summary>
        public int ScrollViewHeight { get; set; }

        public bool IsCouponUsed
        {
            get { return isCouponUsed; }
            set { SetProperty(ref isCouponUsed, value);}
        }

        public String CouponRef
        {
            get { return couponRef; }
            set { SetProperty(ref couponRef, value); }
        }

        /// <summary>
        /// Besides storing the balance, a positive value is pushed to the customer-facing displays,
        /// and the pay command is refreshed for every value.
        /// </summary>
        public decimal BalanceDueAmount
        {
            get { return balanceDueAmount; }
            set
            {
                SetProperty(ref balanceDueAmount, value);

                // A zero or negative balance updates no display, as happens when the screen is
                // cleared.
                if (balanceDueAmount > 0)
                {
                    // The eloPaypoint display is independent of the other two. VFDService and
                    // HPCFDService are alternatives, so whenever UsePOSX is off the HPCFDService
                    // display also gets the total, even with eloPaypoint on.
                    if (App.UseEloPaypoint)
                    {
                        eloPaypoint.ShowCustomerDisplay("Total:", String.Format("{0:c}", BalanceDueAmount));
                    }
                    if (App.UsePOSX)
                    {
                        VFDService.Print("Total:", String.Format("{0:c}", BalanceDueAmount));

                        // With UsePOSX, the main VFD and the secondary LCD both receive the same
                        // formatted amount.
                        VFDdata customerVFDdata = new VFDdata();
                        customerVFDdata.type = "text";
                        customerVFDdata.title = "Cash payment";
                        customerVFDdata.content = String.Format("{0:c}", BalanceDueAmount);
                        VFDService.PrintViceLCD(customerVFDdata);
                    }
                    else
                    {
                        HPCFDdata cFD = new HPCFDdata();
                        cFD.ScreenName = "Payment";
                        cFD.CompanyName = App.BusinessName;
                        cFD.ImageUrl = BrineRex.Helpers.CFDEnum.PrinozoQR.ToString();
                        cFD.Name = "CASH PAYMENT";
                        cFD.Amount = BalanceDueAmount;
                        // The QR payload is App.StoreKey followed by today's date, in the current
                        // culture's default DateTime format.
                        cFD.QRCodeData = String.Format("{0}{1}", App.StoreKey, DateTime.Today);
                        HPCFDService.PrintHPCDF(cFD);
                    }

                }
                // Runs even when the balance is 0, so the pay button always follows the balance.
                ProcessPaymentCommand.ChangeCanExecute();
            } 
        }

        /// <summary>
        /// Private working copy of the tender, read by CanProcessPayment and ProcessPayment.
        /// ProcessPayment may lower it for coupons without touching TenderAmountText.
        /// </summary>
        decimal TenderAmount { get; set; }

        public decimal TenderAmountText
        {
            get { return tenderAmountText; }
            set
            {
                SetProperty(ref tenderAmountText, value);
                TenderAmount = tenderAmountText;
                // Splits the tender into the part applied to the order and the change. With 15.50
                // due, 20.00 gives PaymentAmount 15.50 and ChangeAmount 4.50. A tender of 10.00
                // gives PaymentAmount 10.00 and change 0. An exact 15.50 takes the else branch
                // with change 0.
                if (TenderAmount > BalanceDueAmount)
                {
                    ChangeAmount = TenderAmount - BalanceDueAmount;
                    PaymentAmount = BalanceDueAmount;
                }
                else
                {
                    ChangeAmount = 0.0M;
                    PaymentAmount = TenderAmount;
                }
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        public string TenderPercentText
        {
            get { return tenderPercentText; }
            set
            {
                decimal percentage = 0.0M;
                SetProperty(ref tenderPercentText, value);
                // A non-numeric or empty entry leaves percentage at 0, so the tender becomes 0.
                decimal.TryParse(tenderPercentText, out percentage);
                // Only values above 100 are capped. A negative percentage passes through, yields a
                // negative tender, and CanProcessPayment then rejects it.
                if (percentage > 100)
                {
                    percentage = 100;
                }
                // Rounded to cents with to-even rounding: 50 percent of 80.25 is 40.125, which
                // becomes 40.12. An entry of 150 is capped at 100 and gives 80.25. The result goes
                // through the TenderAmountText setter, which recomputes payment and change.
                TenderAmountText = Math.Round((BalanceDueAmount * percentage) / 100, 2);
            }
        }

        public decimal ChangeAmount
        {
            get { return changeAmount; }
            set { SetProperty(ref changeAmount, value); }
        }

        /// <summary>
        /// Amount applied to the order from the current tender, set by the TenderAmountText setter.
        /// It raises no change notification.
        /// </summary>
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// Runs one payment end to end. It opens drawers for cash, builds and posts a PaymentDto,
        /// and records it on success. It then shows the change, and either finishes the order or
        /// reloads the screen for the remaining balance. An exception that no inner handler catches
        /// is toasted here, and IsSubmitButtonEnabled and IsBusy keep whatever values they had at
        /// that point.
        /// </summary>
        internal async Task ProcessPayment(string paymentMethod)
        {
            try
            {
                // IsSubmitButtonEnabled doubles as a guard against reentry. Once cleared, it is
                // set back when the server reply is not recognised as a success, or when a balance
                // is left for another payment (ResetPaymentScreen), so a second tap during a post
                // does nothing.
                if (IsSubmitButtonEnabled)
                {
                    IsSubmitButtonEnabled = false;

                    try
                    {
                        IsBusy = true;
                        // Drawers open only when the method name contains "Cash", and they open
                        // before the server post, so they also open when the post is then
                        // rejected. Several drawers can open for one payment: POSX, eloPaypoint
                        // and the network printer each by their own setting. On top of these,
                        // either the Pax_E_Series terminal or BlueStarPrintService opens one.
                        if (paymentMethod.Contains("Cash"))
                        {
                            if (App.UsePOSX)
                            {
                                PrinozoPrintService.PosxOpenCashDrawer();
                            }
                            if (App.UseEloPaypoint)
                            {
                                eloPaypoint.OpenCashDrawer();
                            }
                            if (!String.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                            {
                                await PrinozoPrintService.OpenCashDrawer(App.ReceiptPrinterIpAddress);
                            }
                            if (App.TerminalType == PaymentTerminalType.Pax_E_Series)
                            {
                                await paymentService.OpenCashDrawer();
                            }
                            else
                            {
                                BlueStarPrintService star = new BlueStarPrintService();
                                star.OpenCashDrawer();
                            }
                        }
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        // A drawer failure is only reported, and the payment continues. The busy
                        // flag is set again on the following lines either way.
                        deviceInfo.LongToast("Unable to open cash drawer: " + ex.Message);
                    }

                    var payment = new PaymentDto();
                    IsBusy = true;
                    // TerminalId is assigned again below from the device's unique identifier. That
                    // later value is the one posted.
                    payment.TerminalId = App.UserName;
                    payment.UserTrace = App.TerminalUser.UserName;
                    payment.OperatorId = App.TerminalUser.UserName;
                    payment.OrderId = SelectedSaleOrder.Id;
                    // A coupon tender above the payment is clamped. For example, 30.00 tendered on
                    // 25.00 due leaves PaymentAmount at 25.00, sets TenderAmount to 25.00 and
                    // recomputes ChangeAmount as 0. A cash payment keeps the change computed by
                    // the TenderAmountText setter.
                    if (paymentMethod == "Coupon")
                    {
                        if (TenderAmount > PaymentAmount)
                        {
                            TenderAmount = PaymentAmount;
                            ChangeAmount = TenderAmount - PaymentAmount;
                        }
                    }
                    payment.Amount = PaymentAmount;
                    payment.Tender = TenderAmount;
                    payment.Change = ChangeAmount;
                    payment.InvoiceNo = SelectedSaleOrder.OrderNumber;
                    payment.PaymentMethod = paymentMethod;
                    payment.PaymentType = "Sale";
                    payment.Ref = CouponRef;
                    // ServerDate uses a fixed month, day, year layout and ServerTime a 12-hour
                    // clock with AM/PM. Time uses the device culture's default format.
                    payment.ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
                    payment.ServerTime = DateTime.Now.ToString("hh:mm:ss tt");
                    payment.Time = DateTime.Now.ToString();
                    payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
                    var paymentApi = new PrinozoApi<PaymentDto>();
                    string apiResult = String.Empty;
                    try
                    {
                        IsBusy = true;
                        // A connection failure is only toasted. apiResult then stays empty, so the
                        // failure branch below reports the payment with an empty reason.
                        apiResult = await paymentApi.PostAsync("payments", payment);

                    }
                    catch (Exception e) { deviceInfo.LongToast("Unable to connect store server: " + e.Message); }
                    IsBusy = false;

                    string messageToCustomer = String.Empty;
                    // The payment is added to the local order and its amount to PaidAmount only
                    // when the server accepted it.
                    string orderStatusMsg;

                    // Success is judged by the reply text containing the order number. Any other
                    // reply, including an empty one, counts as a failure.
                    if (!String.IsNullOrEmpty(apiResult) && apiResult.Contains(SelectedSaleOrder.OrderNumber))
                    {
                        messageToCustomer = "Payment completed";
                        SelectedSaleOrder.Payments.Add(payment);
                        SelectedSaleOrder.PaidAmount += payment.Amount;
                    }
                    else
                    {
                        // The server's reply is shown as the reason. Submission is re-enabled so
                        // the cashier can retry, and the order's Payments and PaidAmount stay
                        // unchanged.
                        messageToCustomer = apiResult;
                        IsSubmitButtonEnabled = true;
                        orderStatusMsg = "Order #" + SelectedSaleOrder.OrderNumber + String.Format("{0}Amount: {1:c}", Environment.NewLine, payment.Amount) + Environment.NewLine + messageToCustomer;
                        DisplayNotification(orderStatusMsg);
                        return;
                    }

                    // Change comes from the posted payment, which is 0 after a coupon has been
                    // clamped.
                    ChangeAmount = payment.Change;

                    // Shows the change if there is any and a thanks message otherwise. It uses the
                    // same eloPaypoint choice, and the same VFDService-or-HPCFDService choice, as
                    // the BalanceDueAmount setter.
                    if (ChangeAmount > 0)
                    {
                        ChangeAmount = payment.Change;
                        if (App.UseEloPaypoint)
                        {
                            eloPaypoint.ShowCustomerDisplay(String.Format("Change: {0:c}", ChangeAmount), "");
                        }
                        if (App.UsePOSX)
                        {
                            VFDService.Print("Change: ", String.Format("{0:c}", ChangeAmount));

                            VFDdata customerVFDdata = new VFDdata();
                            customerVFDdata.type = "text";
                            customerVFDdata.title = "Change";
                            customerVFDdata.content = String.Format("{0:c}", ChangeAmount);
                            VFDService.PrintViceLCD(customerVFDdata);
                        }
                        else
                        {
                            HPCFDdata cFD = new HPCFDdata();
                            cFD.ScreenName = "Payment";
                            cFD.CompanyName = App.BusinessName;
                            cFD.ImageUrl = CFDEnum.CheckMark.ToString();
                            cFD.Name = "Please take your receipt.\n\nChange:";
                            cFD.Amount = payment.Change;
                            cFD.QRCodeData = String.Format("{0}{1}", App.StoreKey, DateTime.Today);
                            HPCFDService.PrintHPCDF(cFD);
                        }
                    }
                    else
                    {
                        if (App.UseEloPaypoint)
                        {
                            eloPaypoint.ShowCustomerDisplay("Thank you", "");
                        }
                        if (App.UsePOSX)
                        {
                            VFDService.Print("Thank you", "");

                            var vfdObj = new VFDdata();
                            vfdObj.type = "text";
                            vfdObj.title = "Thank you";
                            vfdObj.content = "";
                            VFDService.PrintViceLCD(vfdObj);
                        }
                        else
                        {
                            HPCFDdata cFD = new HPCFDdata();
                            cFD.ScreenName = "Payment";
                            cFD.CompanyName = App.BusinessName;
                            cFD.ImageUrl = CFDEnum.CheckMark.ToString();
                            cFD.Name = "THANK YOU\n\n";
                            cFD.QRCodeData = String.Format("{0}{1}", App.StoreKey, DateTime.Today);
                            HPCFDService.PrintHPCDF(cFD);
                        }
                    }

                    // The order counts as fully paid when its BalanceDue, read after the payment
                    // was recorded above, is under one cent. This matches ResetPaymentScreen's
                    // 0.01 test, so a partly paid order reaches it with at least a cent due.
                    var paidOrderDto = SelectedSaleOrder;
                    if (paidOrderDto != null && paidOrderDto.OrderNumber != null)
                    {
                        if (paidOrderDto.BalanceDue < 0.01m)
                        {

                            // Each printer runs inside its own try, so one failure does not stop
                            // the rest. Every receipt print also needs App.AutoPrintCashReceipt;
                            // the kitchen and tech tickets do not.
                            IsBusy = true;

                            if (!String.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                            {
                                try
                                {
                                    // The kitchen print returns an order that replaces
                                    // paidOrderDto for all later prints and the hand-off. On
                                    // failure the previous order is kept.
                                    paidOrderDto = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, paidOrderDto, App.KitchenPrinterSmallFont);
                                }
                                catch (Exception ex)
                                {
                                    deviceInfo.LongToast("Kitchen printer unable to print: " + ex.Message);
                                }
                            }

                            if (App.UsePOSX)
                            {
                                try
                                {
                                    if (App.AutoPrintCashReceipt)
                                        await PrinozoPrintService.PosxPrintPaidReceiptAsync(paidOrderDto);
                                }
                                catch (Exception ex)
                                {
                                    deviceInfo.ShortToast(ex.Message);
                                }
                            }

                            if (App.UseEloPaypoint)
                            {
                                try
                                {
                                    if (App.AutoPrintCashReceipt)
                                    {
                                        // PrintCashReceiptOnStarMPOP shares this try with the
                                        // eloPaypoint print, so an exception from that print skips
                                        // it. It also writes the current tender and change onto
                                        // this payment object.
                                        eloPaypoint.PrintPaidReceipt(paidOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);

                                        await PrintCashReceiptOnStarMPOP(paidOrderDto, payment);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    deviceInfo.ShortToast(ex.Message);
                                }
                            }

                            // The network receipt needs both a printer address and
                            // App.PrintPRINOZOMerchantReceipt to be set.
                            if (!String.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                            {
                                if (App.AutoPrintCashReceipt)
                                {
                                    try
                                    {
                                        await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, paidOrderDto);
                                    }
                                    catch (Exception ex)
                                    {
                                        deviceInfo.LongToast("Network printer unable to print: " + ex.Message);
                                    }
                                }
                            }

                            if (App.UseInternalPrinter)
                            {
                                try
                                {
                                    if (App.AutoPrintCashReceipt)
                                        await InternalPrintService.PrintPaidReceiptAsync(paidOrderDto);
                                }
                                catch (Exception ex)
                                {
                                    deviceInfo.ShortToast(ex.Message);
                                }
                            }

                            // For these terminal types the receipt is also printed on the
                            // terminal, unless StopCreditCardTermPrint is set. The call binds to
                            // the SaleOrderDto overload, which swallows its own print errors.
                            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                                App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                                App.TerminalType == PaymentTerminalType.Pax_E_Series ||
                                App.TerminalType == PaymentTerminalType.Dejavoo_P_Series ||
                                App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                            {
                                if (!App.StopCreditCardTermPrint)
                                {
                                    if (App.AutoPrintCashReceipt)
                                    {
                                        await PrintCashReceiptOnTerminal(paidOrderDto);
                                    }
                                }
                            }
                            // Tech receipts print for businesses whose BusinessType contains
                            // "SALON" in any case. They go to the network printer and to the same
                            // terminal types, whatever the auto-print setting.
                            if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
                            {
                                if (!String.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                                {
                                    try
                                    {
                                        await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, paidOrderDto, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        deviceInfo.LongToast("Network printer unable to print: " + ex.Message);
                                    }
                                }
                                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                                    App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                                    App.TerminalType == PaymentTerminalType.Pax_E_Series ||
                                    App.TerminalType == PaymentTerminalType.Dejavoo_P_Series ||
                                    App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                                {
                                    if (!App.StopCreditCardTermPrint)
                                    {
                                        try
                                        {
                                            await paymentService.PrintTechReceipt(paidOrderDto);
                                        }
                                        catch (Exception ex)
                                        {
                                            deviceInfo.ShortToast(ex.Message);
                                        }
                                    }
                                }
                            }


                            IsBusy = false;
                            // App.SaleOrder is replaced with an empty order before the hand-off.
                            // paidOrderDto still holds the paid order for the gift-card and
                            // receipt steps.
                            App.SaleOrder = new SaleOrderDto();

                            await GiftCardActivationAndResetScreen(paidOrderDto);
                        }
                        else
                        {
                            // A remaining balance reloads the screen with the same order for
                            // another tender, and re-enables submission there.
                            ResetPaymentScreen(paidOrderDto);
                        }
                    }
                }
            }
            catch (Exception e) { toast.LongToast(e.Message); }
        }

        /// <summary>
        /// Collects the gift-card items and builds a change or thanks message from ChangeAmount. It
        /// then either passes the gift cards to ActivateOrReloadGiftCard or asks the page to offer
        /// a receipt, and tries an SMS receipt in both cases. The eloPaypoint and VFDService calls
        /// here are not gated by App.UseEloPaypoint or App.UsePOSX.
        /// </summary>
        async Task GiftCardActivationAndResetScreen(SaleOrderDto mySaleOrder)
        {
            bool haveGiftCard = false;
            var giftCards = new List<SaleOrderItemDto>();
            foreach (var item in mySaleOrder.SaleOrderItems)
            {
                if (item.IsGiftCard)
                {
                    haveGiftCard = true;
                    giftCards.Add(item);
                }
            }
            var messageToCustomer = "";
            // ChangeAmount 4.50 gives "CHANGE: " followed by 4.50 in the current culture's
            // currency format. Zero or less gives "THANK YOU".
            if (ChangeAmount > 0)
            {
                messageToCustomer = String.Format("CHANGE: {0:c}", ChangeAmount);
            }
            else
            {
                messageToCustomer = "THANK YOU";
            }
            if (!haveGiftCard)
            {
                eloPaypoint.ShowCustomerDisplay("Thank you", "send receipt options");

                DisplaySendReceiptConfirm(messageToCustomer, mySaleOrder, mySaleOrder.CustomerEmailAddress, mySaleOrder.CustomerPhone);
            }
            else
            {
                // Orders holding gift cards go to the page callback, and this method then does not
                // show the send-receipt prompt for them.
                ActivateOrReloadGiftCard(mySaleOrder, giftCards);
                eloPaypoint.ShowCustomerDisplay(messageToCustomer, "PRINOZO System");

                VFDService.Print(messageToCustomer, "PRINOZO System");

                var vfdObj = new VFDdata();
                vfdObj.type = "text";
                vfdObj.title = "** PRINOZO Systen **";
                vfdObj.content = messageToCustomer;
                VFDService.PrintViceLCD(vfdObj);
            }

            await SendCloudSmsReceiptAsync(mySaleOrder);
        }

        /// <summary>
        /// Copies this view model's tender and change onto the payment only when they are positive,
        /// so zero values keep what the payment holds. It then prints a two-inch English receipt
        /// titled "CASH RECEIPT". The payment passed from ProcessPayment is the object already
        /// added to the order's Payments, so that entry is changed too.
        /// </summary>
        public async Task PrintCashReceiptOnStarMPOP(SaleOrderDto saleOrder, PaymentDto payment)
        {
            if (TenderAmount > 0)
            {
                payment.Tender = TenderAmount;
            }
            if (ChangeAmount > 0)
            {
                payment.Change = ChangeAmount;
            }
            var receipt = new BlueStarPrintService();
            await receipt.PrintCashReceiptAsync(saleOrder, "CASH RECEIPT", payment, LanguageIndex.English, PaperSizeIndex.TwoInch);
        }

        /// <summary>
        /// Builds a text receipt for the whole order, with header, items, totals, coupon savings
        /// and one block per payment, and sends it to the payment terminal. The backslash sequences
        /// at the start of lines are formatting codes passed through to the terminal. Print errors
        /// are swallowed, so callers never see a failed terminal print.
        /// </summary>
        internal async Task PrintCashReceiptOnTerminal(SaleOrderDto orderDto)
        {
            var printTextRequest = new PrintTextRequest();
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessName });

            // Address, city and phone lines are added only when set; the business name line is
            // always printed.
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessAddress });
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessCityState });
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessPhone });
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "" });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\LOrder #:\\R" + orderDto.OrderNumber });
            // Date and time both come from OrderDate; the time is printed in hh:mm tt form.
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LDate:\\R{0:d}", orderDto.OrderDate) });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTime:\\R{0:hh:mm tt}", orderDto.OrderDate) });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C\\3TICKET #: " + orderDto.ShortOrderNumber });

            foreach (var item in orderDto.SaleOrderItems)
            {
                // Whole quantities print without their decimals, so 2.00 becomes "2x" after
                // truncation. A fractional quantity such as 1.5 keeps its fraction and prints
                // "1.5x".
                if (item.Quantity - Math.Truncate(item.Quantity) > 0.0M)
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\L{0}x {1}\\R{2:c}", item.Quantity, item.Name, item.SubtotalBeforeTax) });
                }
                else
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\L{0}x {1}\\R{2:c}", Math.Truncate(item.Quantity), item.Name, item.SubtotalBeforeTax) });
                }

                if (!String.IsNullOrEmpty(item.ProviderName))
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L tech: " + item.ProviderName });
                }
                foreach (var modifier in item.Modifiers)
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L * " + modifier.Name });
                }
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            // The Total line is the pre-tax subtotal. Tax and tips appear only when positive, and
            // the grand total only when it differs from the subtotal.
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTotal:\\R{0:c}", orderDto.SubtotalBeforeTax) });
            if (orderDto.SaleTax > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTax:\\R{0:c}", orderDto.SaleTax) });
            }
            if (orderDto.Tips > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTips:\\R{0:c}", orderDto.Tips) });
            }
            if (orderDto.SubtotalBeforeTax != orderDto.GrandTotal)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LGrand total:\\R{0:c}\n", orderDto.GrandTotal) });
            }
            // Sums coupon payments matched in any letter case. A 50.00 grand total with a 10.00
            // coupon prints a "You pay" line of 40.00 and a "Coupon saving" line of 10.00.
            var couponAmount = orderDto.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
            if (couponAmount > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\R** You pay {0:c} **", (orderDto.GrandTotal - couponAmount)) });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\R** Coupon saving {0:c} **", couponAmount) });
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\LPAYMENTS " });
            foreach (var item in orderDto.Payments)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L" + item.PaymentMethod?.ToUpper() });
                // The layout depends on the upper-cased method. Cash prints paid, tender and
                // change only for a positive amount. Bank card labels a non-positive amount as
                // voided or refunded and adds whichever card fields are present. Gift card adds
                // the time and card number. Any other method, including COUPON, prints the amount,
                // reference and cashier.
                switch (item.PaymentMethod.ToUpper())
                {
                    case "CASH":
                        if (item.Amount > 0)
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Paid Amount: {0:c}", item.Amount) });
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Tender: {0:c}", item.Tender) });
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Change: {0:c}", item.Change) });
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Cashier: {0:c}", item.UserTrace) });
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "" });
                        }

                        break;
                    case "BANKCARD":
                        if (item.Amount > 0)
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Paid Amount: {0:c}", item.Amount) });
                        }
                        else
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("VOIDED/REFUNDED Amount: {0:c}", item.Amount) });
                        }
                        if (!String.IsNullOrEmpty(item.Ref))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Ref#: " + item.Ref });
                        }
                        if (!String.IsNullOrEmpty(item.AuthCode))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Authorization Code: " + item.AuthCode });
                        }
                        if (!String.IsNullOrEmpty(item.AcctNo))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Card Number: " + item.AcctNo });
                        }
                        if (!String.IsNullOrEmpty(item.CardType))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Card type: " + item.CardType });
                        }
                        if (!String.IsNullOrEmpty(item.EntryMethod))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Entry Type: " + item.EntryMethod });
                        }
                        if (!String.IsNullOrEmpty(item.ServerDate))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Time: " + item.ServerDate + " " + item.ServerTime });
                        }
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Operator: " + item.UserTrace });
                        if (!String.IsNullOrEmpty(item.ApplicationLabel))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Terminal S/N: " + item.ApplicationLabel });
                        }
                        if (!String.IsNullOrEmpty(item.RecordNo))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Trans ID: " + item.RecordNo });
                        }
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Payment ID: {0}", item.PaymentId) });
                        break;

                    case "GIFTCARD":
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Amount: {0:c}", item.Amount) });
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Time: " + item.Time });
                        if (!String.IsNullOrEmpty(item.Ref))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Gift Card #: " + item.Ref });
                        }
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Cashier: " + item.UserTrace });
                        break;
                    default:
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("Amount: {0:c}", item.Amount) });
                        if (!String.IsNullOrEmpty(item.Ref))
                        {
                            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Ref #: " + item.Ref });
                        }
                        printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Cashier: " + item.UserTrace });
                        break;
                }
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

            try
            {
                await paymentService.PrintText(printTextRequest);
            }
            catch { }
        }

        /// <summary>
        /// Prints one payment's receipt for SelectedSaleOrder instead of a passed order. Items use
        /// the unit price instead of the subtotal, and tips come from the payment's Gratuity. Paid,
        /// Tendered and Changed come from the payment amount and this view model's TenderAmount and
        /// ChangeAmount. Like the other overload, it swallows print errors.
        /// </summary>
        internal async Task PrintCashReceiptOnTerminal(PaymentDto payment)
        {
            var printTextRequest = new PrintTextRequest();
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessName });

            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessAddress });
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessCityState });
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessPhone });
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "" });

            // The title names the upper-cased payment method, so a cash payment prints "CASH
            // RECEIPT". A null method leaves only " RECEIPT".
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + payment.PaymentMethod?.ToUpper() + " RECEIPT" });

            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\LOrder #:\\R" + SelectedSaleOrder.OrderNumber });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LDate:\\R{0:d}", SelectedSaleOrder.OrderDate) });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTime:\\R{0:hh:mm tt}", SelectedSaleOrder.OrderDate) });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C\\3TICKET #: " + selectedSaleOrder.ShortOrderNumber });


            foreach (var item in SelectedSaleOrder.SaleOrderItems)
            {
                if (item.Quantity - Math.Truncate(item.Quantity) > 0.0M)
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\L{0}x {1}\\R{2:c}", item.Quantity, item.Name, item.UnitPrice) });
                }
                else
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\L{0}x {1}\\R{2:c}", Math.Truncate(item.Quantity), item.Name, item.UnitPrice) });
                }
                if (!String.IsNullOrEmpty(item.ProviderName))
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L tech: " + item.ProviderName });
                }
                foreach (var modifier in item.Modifiers)
                {
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\L * " + modifier.Name });
                }
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTotal:\\R{0:c}", SelectedSaleOrder.SubtotalBeforeTax) });
            if (SelectedSaleOrder.SaleTax > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTax:\\R{0:c}", SelectedSaleOrder.SaleTax) });
            }
            if (payment.Gratuity > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTips:\\R{0:c}", payment.Gratuity) });
            }
            if (SelectedSaleOrder.SubtotalBeforeTax != SelectedSaleOrder.GrandTotal)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LGrand total:\\R{0:c}\n", SelectedSaleOrder.GrandTotal) });
            }
            var couponAmount = SelectedSaleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
            if (couponAmount > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\R** You pay {0:c} **", (SelectedSaleOrder.GrandTotal - couponAmount)) });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\R** Coupon saving {0:c} **", couponAmount) });
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LPaid:\\R{0:c}", payment.Amount) });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LTendered:\\R{0:c}", TenderAmount) });
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LChanged:\\R{0:c}", ChangeAmount) });
            // The balance line appears only when BalanceDue exceeds this payment's amount, such as
            // 30.00 due with 20.00 paid. The line then shows BalanceDue itself, 30.00.
            if (SelectedSaleOrder.BalanceDue - payment.Amount > 0)
            {
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = String.Format("\\LBalance due:\\R{0:c}", SelectedSaleOrder.BalanceDue) });
            }
            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });

            printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });
            try
            {
                await paymentService.PrintText(printTextRequest);
            }
            catch { }
        }

        /// <summary>
        /// Fetches one order from the store server by id. On any exception it clears IsBusy, tells
        /// the page through DisplayNotification and returns null, so callers must handle a null
        /// result.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            SaleOrderDto orderDto;

            try
            {
                var saleOrderSingleLoadApi = new PrinozoApi<SaleOrderDto>();

                IsBusy = true;
                orderDto = await saleOrderSingleLoadApi.GetAsync($"saleorders/{orderId}");
                IsBusy = false;

                return orderDto;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order");
                return null;
            }
        }

        /// <summary>
        /// Sends an SMS through the store server only when the order has a phone number and
        /// App.UseCloudSms is on, and toasts the server's reply. Exceptions are not caught here.
        /// When called from ProcessPayment they end in its outer catch.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!String.IsNullOrEmpty(saleOrder.CustomerPhone))
            {
                if (App.UseCloudSms)
                {
                    var sms = new SmsMessageDto();
                    // Strips parentheses, spaces and dashes, so "(555) 010-2030" becomes
                    // "5550102030". Other characters, such as a leading plus, stay.
                    sms.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                    // The body is the business name, a newline, then "* " and App.PromoMessage.
                    // The order number travels in the query string.
                    sms.MessageBody = App.BusinessName + "\n* " + App.PromoMessage;
                    var smsApi = new PrinozoApi<SmsMessageDto>();
                    var result = await smsApi.PostAsync("SmsService?orderNumber=" + saleOrder.OrderNumber, sms);
                    deviceInfo.LongToast(result);
                }
            }
        }
    }
}
