/*
 * Runs a cash or coupon payment screen for one sale order. It holds the balance due and the
 * cashier's tender, works out the change and the amount applied, and shows the balance and the
 * change on whichever customer displays the App flags enable. ProcessPayment is the core path. It
 * opens cash drawers for cash and appends a PaymentDto to the order. If the order is then settled,
 * it prints receipts, posts the order, hands off to gift-card activation or the send-receipt
 * prompt, and sends an SMS receipt; otherwise it saves the order locally and resets the screen for
 * the remaining balance. The owning page supplies the Action callbacks that show dialogs and
 * navigate.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using BrineRex.Peripherals;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    /// <summary>
    /// View model for the cash payment screen. Several property setters trigger each other:
    /// TenderPercentText sets TenderAmountText, which recomputes ChangeAmount and PaymentAmount,
    /// and the amount setters refresh ProcessPaymentCommand's enabled state.
    /// </summary>
    public class ProcessCashPayment2ViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Resolved from the same IDeviceInfo service as deviceInfo; it is used only by the outer
        /// catch in ProcessPayment to toast unexpected errors.
        /// </summary>
        IDeviceInfo toast;
        /// <summary>
        /// Invoked once an order with no gift-card items is settled, with the change or thank-you
        /// text, the order, and the customer's email address and phone. It is called directly, so
        /// the page must assign it before a payment completes.
        /// </summary>
        public Action<string, SaleOrderDto, string, string> DisplaySendReceiptConfirm;
        public Action<string> DisplayPaymentConfirm;
        /// <summary>
        /// Page-supplied callbacks; the page assigns them and this class invokes them.
        /// </summary>
        public Action<string> DisplayRedeemPoints;
        public Action<string> DisplayChangeAmount;
        public Action<string> DisplayNotification;
        /// <summary>
        /// Invoked by CameraScanCommand to open the scan page; it must be assigned before the
        /// command runs.
        /// </summary>
        public Action DiplayScanCodePage;
        /// <summary>
        /// Receives the settled order and its gift-card items so the page can activate or reload
        /// the cards. It replaces the send-receipt prompt for orders that contain gift cards.
        /// </summary>
        public Action<SaleOrderDto, List<SaleOrderItemDto>> ActivateOrReloadGiftCard;
        public Action ReturnToCheckoutScreen;
        public IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IStarMicronicService star;
        /// <summary>
        /// Card-terminal service resolved from the Autofac container. Here it opens the cash drawer
        /// for one terminal type and prints text receipts and tech receipts on the terminal.
        /// </summary>
        internal ICardPayment paymentService;
        /// <summary>
        /// Local SQLite store. Every payment ends with the order written to it: unsynced after a
        /// partial payment, or flagged by GiftCardActivationAndResetScreen according to whether the
        /// server post succeeded.
        /// </summary>
        PrinozoDatabase sqliteDatabase;
        SaleOrderDto selectedSaleOrder;
        ObservableCollection<SaleOrderItemDto> saleOrderItems;

        public ProcessCashPayment2ViewModel(SaleOrderDto saleOrder)
        {
            // All services are resolved before any property is assigned. The BalanceDueAmount
            // setter at the end of the constructor already calls eloPaypoint and
            // ProcessPaymentCommand, so neither may still be null at that point.
            sqliteDatabase = new PrinozoDatabase();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            star = DependencyService.Get<IStarMicronicService>();
            toast = DependencyService.Get<IDeviceInfo>();

            Title = "* CASH PAYMENT";
            // The command's string parameter names the payment method; CanProcessPayment keeps it
            // disabled until there is both a tender and a balance.
            ProcessPaymentCommand = new Command<string>(async (x) => await OnProcessPayment(x), CanProcessPayment);
            CameraScanCommand = new Command(OnCameraScan);
            ProcessCouponCommand = new Command(async () => await OnProcessCoupon());

            SelectedSaleOrder = saleOrder;
            IsSubmitButtonEnabled = true;
            // The item list is copied into a new ObservableCollection so the bound list does not
            // share the order's own collection object.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(SelectedSaleOrder.SaleOrderItems);
            // Rounded to cents. For example, a BalanceDue of 12.345 becomes 12.34 under
            // Math.Round's default to-even rounding. Assigning it also pushes the total to the
            // customer displays.
            BalanceDueAmount = Math.Round(SelectedSaleOrder.BalanceDue, 2);
            // The height grows by 100 per item in App.SaleOrder plus a fixed 300. For example, 3
            // items give 600. The count is read from App.SaleOrder, not from the saleOrder
            // parameter.
            ScrollViewHeight = ((int)App.SaleOrder.ItemCount * 100) + 300;
            // Re-evaluates CanProcessPayment. TenderAmount is still 0 here, so the command starts
            // out disabled.
            ProcessPaymentCommand.ChangeCanExecute();
        }

        void OnCameraScan(object obj)
        {
            DiplayScanCodePage();
        }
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
        /// <summary>
        /// Prepares the screen for the next tender. If at least one cent remains due, it keeps the
        /// order and clears the tender inputs. Otherwise it blanks the order and resets the global
        /// split-payment state. Errors are shown as a long toast instead of being thrown.
        /// </summary>
        public void ResetPaymentScreen(SaleOrderDto selectedSaleOrder)
        {
            var saleOrder = selectedSaleOrder;
            if (saleOrder != null && saleOrder.BalanceDue >= 0.01M)
            {
                try
                {
                    SelectedSaleOrder = saleOrder;
                    IsCouponUsed = false;
                    // TenderAmount is cleared directly because it is private and is otherwise set
                    // only through TenderAmountText.
                    TenderAmount = 0M;
                    // An empty percent string fails decimal.TryParse, so its setter pushes a
                    // tender of 0. That recomputes ChangeAmount to 0 and PaymentAmount to 0 before
                    // the explicit reset on the next line.
                    TenderPercentText = string.Empty;
                    TenderAmountText = 0M;
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(saleOrder.SaleOrderItems);
                    // Set after the tender is cleared, so the customer displays show the remaining
                    // balance and the command stays disabled until a new tender is entered.
                    BalanceDueAmount = Math.Round(saleOrder.BalanceDue, 2);
                    ProcessPaymentCommand.ChangeCanExecute();
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Reset order with balance due: " + ex.Message);
                }
            }
            else
            {
                try
                {
                    // Fully paid (or null) order: a blank SaleOrderDto replaces it so later
                    // bindings do not keep showing the finished order.
                    SelectedSaleOrder = new SaleOrderDto();
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
                    // Zero fails the setter's greater-than-zero check, so no display update is
                    // sent and CanProcessPayment becomes false.
                    BalanceDueAmount = 0M;
                    TenderAmountText = 0M;
                    // Split-payment state lives on App and is reset here, only once the order has
                    // nothing left due.
                    App.SplitBy = 1;
                    App.SplittedPaymentAmount = 0M;
                    ProcessPaymentCommand.ChangeCanExecute();
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Reset order: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Coupon path: reuses ProcessPayment with the method "Coupon", so the cash drawer is not
        /// opened and the coupon clamp in ProcessPayment applies.
        /// </summary>
        async Task OnProcessCoupon()
        {
            await ProcessPayment("Coupon");
        }

        /// <summary>
        /// Both values must be positive. For example, a tender of 20 against a balance of 0 stays
        /// disabled, as does a tender of 0 against a balance of 12.50.
        /// </summary>
        bool CanProcessPayment(object arg) => TenderAmount > 0M && BalanceDueAmount > 0M;

        async Task OnProcessPayment(string paymentMethod)
        {
            if (SelectedSaleOrder != null)
            {
                // The match on "CASH" is case-insensitive and goes through ProcessPayment with the
                // canonical "Cash". Any other parameter only toggles IsCouponUsed, which the view
                // can bind to show or hide the coupon entry.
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
                    else
                    {
                        IsCouponUsed = true;
                    }
                }
            }
        }
        public Command<string> ProcessPaymentCommand { get; private set; }
        public Command OpenAdminPasswordCommand { get; private set; }
        public Command ProcessCouponCommand { get; private set; }

        public Command CameraScanCommand { get; private set; }
        /// <summary>
        /// Guards ProcessPayment against running twice: it is cleared when a payment starts and set
        /// again here only after a partial payment. On the settled path it is left false.
        /// </summary>
        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }
        public int ScrollViewHeight { get; set; }
        public bool IsCouponUsed
        {
            get { return isCouponUsed; }
            set { SetProperty(ref isCouponUsed, value); }
        }
        public string CouponRef
        {
            get
            {
                return couponRef;
            }
            set
            {
                SetProperty(ref couponRef, value);
            }
        }

        bool isSubmitButtonEnabled;
        bool isCouponUsed;
        string couponRef;
        /// <summary>
        /// The balance shown on screen and used to derive the payment and change. Each assignment
        /// of a positive value also refreshes the customer-facing displays.
        /// </summary>
        public decimal BalanceDueAmount
        {
            get { return balanceDueAmount; }
            set
            {
                SetProperty(ref balanceDueAmount, value);
                if (balanceDueAmount > 0M)
                {
                    // The display targets are chosen independently: the paypoint display whenever
                    // its flag is set, then either the VFD service when App.UsePOSX is set or
                    // HPCFDService otherwise. One assignment can therefore reach two displays.
                    if (App.UseEloPaypoint)
                    {
                        eloPaypoint.ShowCustomerDisplay("Total:", $"{BalanceDueAmount:c}");
                    }

                    if (App.UsePOSX)
                    {
                        VFDService.Print("Total:", $"{BalanceDueAmount:c}");
                        var data = new VFDdata();
                        data.type = "text";
                        data.title = "Cash payment";
                        data.content = $"{BalanceDueAmount:c}";

                        VFDService.PrintViceLCD(data);
                    }
                    else
                    {
                        HPCFDdata hpioDisplayItem = new HPCFDdata();
                        hpioDisplayItem.ScreenName = "Payment";
                        hpioDisplayItem.CompanyName = App.BusinessName;
                        hpioDisplayItem.ImageUrl = CFDEnum.PrinozoQR.ToString();
                        hpioDisplayItem.Name = "CASH PAYMENT";
                        hpioDisplayItem.Amount = BalanceDueAmount;
                        // The QR payload is the store key followed by today's date in DateTime's
                        // default string form.
                        hpioDisplayItem.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                        HPCFDService.PrintHPCDF(hpioDisplayItem);
                    }
                }
                // Runs even for zero or negative balances, so clearing the balance disables the
                // command.
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        
        /// <summary>
        /// Private copy of the tender. ProcessPayment and PrintCashReceiptOnStarMPOP read it, and
        /// the coupon path may clamp it to PaymentAmount.
        /// </summary>
        decimal TenderAmount { get; set; }
        /// <summary>
        /// Cashier's tender. Setting it splits the tender into the part applied to the order
        /// (PaymentAmount) and the change.
        /// </summary>
        public decimal TenderAmountText
        {
            get { return tenderAmountText; }
            set
            {
                SetProperty(ref tenderAmountText, value);
                TenderAmount = tenderAmountText;
                // For example, with a balance of 12.50, a tender of 20 gives change 7.50 and a
                // payment of 12.50. A tender of 5 gives change 0 and a payment of 5, leaving the
                // rest due.
                if (TenderAmount > BalanceDueAmount)
                {
                    ChangeAmount = TenderAmount - BalanceDueAmount;
                    PaymentAmount = BalanceDueAmount;
                }
                else
                {
                    ChangeAmount = 0M;
                    PaymentAmount = TenderAmount;
                }
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Percent of the balance to tender, entered as text. For example, "25" against a balance
        /// of 80.00 sets TenderAmountText to 20.00.
        /// </summary>
        public string TenderPercentText
        {
            get { return tenderPercentText; }
            set
            {
                decimal result = 0M;
                SetProperty(ref tenderPercentText, value);
                // If parsing fails (empty or non-numeric text), result stays 0 and the tender
                // becomes 0. Negative values are not clamped here.
                decimal.TryParse(tenderPercentText, out result);
                if (result > 100M)
                {
                    // Caps the tender at the full balance; "150" behaves as "100".
                    result = 100M;
                }
                TenderAmountText = Math.Round((BalanceDueAmount * result) / 100M, 2);
            }
        }

        public decimal ChangeAmount
        {
            get { return changeAmount; }
            set { SetProperty(ref changeAmount, value); }
        }
        /// <summary>
        /// Part of the tender applied to the order; set only by the TenderAmountText setter. It
        /// becomes PaymentDto.Amount and is added to the order's PaidAmount.
        /// </summary>
        public decimal PaymentAmount { get; set; }

        decimal balanceDueAmount;
        decimal tenderAmountText;
        string tenderPercentText;
        decimal changeAmount;

        /// <summary>
        /// Records one tender against SelectedSaleOrder. For cash it first opens the drawers, then
        /// builds and appends a PaymentDto. If less than a cent remains due, it prints receipts as
        /// configured and finishes the order through GiftCardActivationAndResetScreen; otherwise it
        /// saves locally and resets the screen for the rest.
        /// </summary>
        internal async Task ProcessPayment(string paymentMethod)
        {
            IsBusy = true;
            try
            {
                // Prevents a second tap from adding a second payment while one is in progress.
                if (IsSubmitButtonEnabled)
                {
                    IsSubmitButtonEnabled = false;

                    try
                    {
                        IsBusy = true;
                        // Contains("Cash") is case-sensitive; OnProcessPayment always passes
                        // "Cash", and the coupon path passes "Coupon", which skips the drawers.
                        if (paymentMethod.Contains("Cash"))
                        {
                            // Drawer triggers are independent, so more than one may fire. The
                            // final if/else always tries one of two paths: the terminal drawer for
                            // one terminal type, or the BlueStarPrintService drawer for every
                            // other type.
                            if (App.UsePOSX)
                            {
                                PrinozoPrintService.PosxOpenCashDrawer();
                            }

                            if (App.UseEloPaypoint)
                            {
                                eloPaypoint.OpenCashDrawer();
                            }

                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                            {
                                await PrinozoPrintService.OpenCashDrawer(App.ReceiptPrinterIpAddress);
                            }
                            if (App.TerminalType == PaymentTerminalType.Pax_E_Series)
                            {
                                await paymentService.OpenCashDrawer();
                            }
                            else
                            {
                                var blueStarPrint = new BlueStarPrintService();
                                blueStarPrint.OpenCashDrawer();
                            }
                        }
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        // A drawer failure is reported but does not stop the payment from being
                        // recorded.
                        deviceInfo.LongToast("Unable to open cash drawer: " + ex.Message);
                    }
                    // building payment....
                    var payment = new PaymentDto();
                    // The payment is built from the values the TenderAmountText setter computed,
                    // so it reflects the last tender entered.
                    IsBusy = true;
                    // Overwritten below by the device's unique identifier, which is the value the
                    // payment keeps.
                    payment.TerminalId = App.UserName;
                    payment.UserTrace = App.TerminalUser.UserName;
                    payment.OperatorId = App.TerminalUser.UserName;
                    payment.OrderId = SelectedSaleOrder.LocalId;
                    if (paymentMethod == "Coupon")
                    {
                        // PaymentAmount never exceeds the balance, so this applies only when the
                        // coupon value is larger than what is due. For example, with a balance of
                        // 10 and a coupon of 15, the tender is clamped to 10 and the change
                        // becomes 10 − 10 = 0, so no change is given on a coupon.
                        if (TenderAmount > PaymentAmount)
                        {
                            TenderAmount = PaymentAmount;
                            ChangeAmount = TenderAmount - PaymentAmount;
                        }
                    }

                    payment.Amount = PaymentAmount;
                    payment.Tender = TenderAmount;
                    payment.Change = ChangeAmount;


                    payment.InvoiceNo = SelectedSaleOrder.LocalId.ToString();
                    payment.PaymentMethod = paymentMethod;
                    payment.PaymentType = "Sale";
                    payment.Ref = CouponRef;
                    // ServerDate uses month/day/year and ServerTime a 12-hour clock with AM/PM.
                    // Time uses the current culture's default DateTime string.
                    payment.ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
                    payment.ServerTime = DateTime.Now.ToString("hh:mm:ss tt");
                    payment.Time = DateTime.Now.ToString();
                    payment.TerminalId = deviceInfo.GetUniqueIdentifier().ToUpper(); ;
                    SelectedSaleOrder.Payments.Add(payment);

                    // The applied amount is accumulated here, not the tender, so a 20 tender on a
                    // 12.50 balance adds 12.50.
                    SelectedSaleOrder.PaidAmount += payment.Amount;
                    IsBusy = false;

                    ChangeAmount = payment.Change; // show reminding change to the cashier even if there is no change to give to customer
                    if (ChangeAmount > 0M)
                    {
                        // Change path: every display flagged on shows the change amount; the else
                        // branch below shows a thank-you instead.
                        ChangeAmount = payment.Change;
                        if (App.UseEloPaypoint)
                        {
                            eloPaypoint.ShowCustomerDisplay($"Change: {ChangeAmount:c}", "");
                        }

                        if (App.UsePOSX)
                        {
                            VFDService.Print("Change: ", $"{ChangeAmount:c}");
                            var data = new VFDdata();
                            data.type = "text";
                            data.title = "Change";
                            data.content = $"{ChangeAmount:c}";

                            VFDService.PrintViceLCD(data);
                        }
                        else
                        {
                            HPCFDdata hpioDisplayItem = new HPCFDdata();
                            hpioDisplayItem.ScreenName = "Payment";
                            hpioDisplayItem.CompanyName = App.BusinessName;
                            hpioDisplayItem.ImageUrl = CFDEnum.CheckMark.ToString();
                            hpioDisplayItem.Name = "Please take your receipt.\n\nChange:";
                            hpioDisplayItem.Amount = payment.Change;
                            hpioDisplayItem.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                            HPCFDService.PrintHPCDF(hpioDisplayItem);
                        }
                    }
                    else
                    {
                        if (App.UseEloPaypoint)
                        {
                            eloPaypoint.ShowCustomerDisplay($"Thank you", "");
                        }

                        if (App.UsePOSX)
                        {
                            VFDService.Print("Thank you", "");
                            var data = new VFDdata();
                            data.type = "text";
                            data.title = "Thank you";
                            data.content = "";

                            VFDService.PrintViceLCD(data);
                        }
                        else
                        {
                            HPCFDdata hpioDisplayItem = new HPCFDdata();
                            hpioDisplayItem.ScreenName = "Payment";
                            hpioDisplayItem.CompanyName = App.BusinessName;
                            hpioDisplayItem.ImageUrl = CFDEnum.CheckMark.ToString();
                            hpioDisplayItem.Name = "THANK YOU\n\n";
                            hpioDisplayItem.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                            HPCFDService.PrintHPCDF(hpioDisplayItem);
                        }
                    }
                    // The order counts as settled when its BalanceDue, read after this payment was
                    // added, is under one cent.
                    if (SelectedSaleOrder.BalanceDue < 0.01M)
                    {
                        // Receipts print here only when auto-print is on. Each printer has its own
                        // try/catch, so one failing printer does not stop the others or the order
                        // completion.
                        if (App.AutoPrintCashReceipt)
                        {
                            IsBusy = true;
                            if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                            {
                                try
                                {
                                    // The kitchen print returns an order that replaces
                                    // SelectedSaleOrder, so every later receipt and the server
                                    // post use that returned object.
                                    SelectedSaleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, SelectedSaleOrder, App.KitchenPrinterSmallFont);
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
                                    await PrinozoPrintService.PosxPrintPaidReceiptAsync(SelectedSaleOrder);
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
                                    eloPaypoint.PrintPaidReceipt(SelectedSaleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                                    // Runs inside the same try as the paypoint receipt, so a
                                    // paypoint print failure skips this Star mPOP receipt.
                                    await PrintCashReceiptOnStarMPOP(SelectedSaleOrder, payment);
                                }
                                catch (Exception ex)
                                {

                                    deviceInfo.ShortToast(ex.Message);
                                }
                            }

                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                            {
                                try
                                {
                                    await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, SelectedSaleOrder);
                                }
                                catch (Exception ex)
                                {
                                    deviceInfo.LongToast("Network printer unable to print: " + ex.Message);
                                }
                            }

                            if (App.UseInternalPrinter)
                            {
                                try
                                {
                                    await InternalPrintService.PrintPaidReceiptAsync(SelectedSaleOrder);
                                }
                                catch (Exception ex)
                                {
                                    deviceInfo.ShortToast(ex.Message);
                                }
                            }

                            // The terminal receipt method catches its own print errors, so it
                            // needs no try/catch here.
                            if (App.TerminalType == PaymentTerminalType.Pax_A_Series
                                || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX
                                 || App.TerminalType == PaymentTerminalType.Pax_E_Series)
                            {
                                await PrintCashReceiptOnTerminal(SelectedSaleOrder);
                            }

                            // The business type is matched case-insensitively on "SALON", and tech
                            // receipts also need App.PrintTechReceipt. They go to the network
                            // printer and/or the payment terminal.
                            if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt == true)
                            {
                                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                                {
                                    try
                                    {
                                        await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, SelectedSaleOrder, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        deviceInfo.LongToast("Network printer unable to print: " + ex.Message);
                                    }
                                }

                                if (App.TerminalType == PaymentTerminalType.Pax_A_Series
                               || App.TerminalType == PaymentTerminalType.Pax_E_Series
                               || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                                {
                                    try
                                    {
                                        await paymentService.PrintTechReceipt(SelectedSaleOrder);
                                    }
                                    catch (Exception ex)
                                    {
                                        deviceInfo.ShortToast(ex.Message);
                                    }
                                }
                            }

                            IsBusy = false;
                        }

                        // Runs whether or not receipts were printed; it posts the order and hands
                        // control to the send-receipt or gift-card flow.
                        await GiftCardActivationAndResetScreen(SelectedSaleOrder);
                    }
                    else
                    {
                        // save to local sql
                        sqliteDatabase.UpdateSaleOrder(SelectedSaleOrder, false);
                        // BalanceDue is at least a cent here, so ResetPaymentScreen takes its
                        // balance-due branch, keeping the order and clearing the tender.
                        // Re-enabling the submit button then allows the next tender.
                        ResetPaymentScreen(SelectedSaleOrder);
                        IsSubmitButtonEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled by the inner blocks, such as a null payment method
                // or a missing SelectedSaleOrder, and shows it as a long toast. IsBusy is still
                // cleared afterwards.
                toast.LongToast(ex.Message);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Finishes a settled order: posts it to the server and stores the returned order number,
        /// then records the result locally. Next it either prompts for receipt delivery or passes
        /// gift-card items to the page, and finally sends the SMS receipt.
        /// </summary>
        private async Task GiftCardActivationAndResetScreen(SaleOrderDto mySaleOrder)
        {
            try
            {
                var prinozoApi = new PrinozoApi<SaleOrderDto>();
                // The response body is used as the new order number after its quotes are removed.
                // For example, "\"1234\"" becomes "1234".
                var resultOrderId = await prinozoApi.PostAsync("saleorders", mySaleOrder);
                mySaleOrder.OrderNumber = resultOrderId.Replace("\"", ""); // remove the nasty quotes from server response
                // The second argument is true only after the post and the order-number assignment
                // succeeded; any exception falls through to the false write below.
                sqliteDatabase.UpdateSaleOrder(mySaleOrder, true);
            }
            catch (Exception)
            {
                sqliteDatabase.UpdateSaleOrder(mySaleOrder, false);
            }
            var isGiftCardExisted = false;
            var giftItems = new List<SaleOrderItemDto>();

            // Gift-card items are collected so the page can activate or reload just those; one
            // such item switches the flow away from the send-receipt prompt.
            foreach (var item in mySaleOrder.SaleOrderItems)
            {
                if (item.IsGiftCard)
                {
                    isGiftCardExisted = true;
                    giftItems.Add(item);
                }
            }

            var thenk_you = "";
            // ChangeAmount still holds the value from the just-recorded payment. For example,
            // change of 7.50 gives "CHANGE: $7.50" under a US culture, and no change gives "THANK
            // YOU".
            if (ChangeAmount > 0M) thenk_you = $"CHANGE: {ChangeAmount:c}";
            else thenk_you = "THANK YOU";

            if (!isGiftCardExisted)
            {
                eloPaypoint.ShowCustomerDisplay($"Thank you", "send receipt options");
                DisplaySendReceiptConfirm(thenk_you, mySaleOrder, mySaleOrder.CustomerEmailAddress, mySaleOrder.CustomerPhone);
            }
            else
            {
                ActivateOrReloadGiftCard(mySaleOrder, giftItems);
                eloPaypoint.ShowCustomerDisplay($"{thenk_you}", "PRINOZO System");
                VFDService.Print(thenk_you, "PRINOZO System");

                VFDService.PrintViceLCD(new VFDdata()
                {
                    type = "text",
                    title = "** PRINOZO Systen **",
                    content = thenk_you
                });
            }

            // Runs after either branch, including when the server post failed; in that case
            // OrderNumber may be empty in the SMS request.
            await SendCloudSmsReceiptAsync(mySaleOrder);
        }

        /// <summary>
        /// Prints a two-inch English cash receipt on the Star mPOP printer. The payment's tender
        /// and change are overwritten only with positive view-model values, so a zero tender or
        /// change keeps what the payment already holds.
        /// </summary>
        public async Task PrintCashReceiptOnStarMPOP(SaleOrderDto saleOrder, PaymentDto payment)
        {
            if (TenderAmount > 0M)
            {
                payment.Tender = TenderAmount;
            }
            if (ChangeAmount > 0M)
            {
                payment.Change = ChangeAmount;
            }
            var blueStarService = new BlueStarPrintService();
            await blueStarService.PrintCashReceiptAsync(saleOrder, "CASH RECEIPT", payment, LanguageIndex.English, PaperSizeIndex.TwoInch);         
        }

        /// <summary>
        /// Builds a full order receipt as text lines and sends it to the payment terminal's
        /// printer. Prefix codes such as \\C, \\L, \\R and \\3 are passed through as-is in each
        /// line's content.
        /// </summary>
        internal async Task PrintCashReceiptOnTerminal(SaleOrderDto orderDto)
        {
            var request = new PrintTextRequest();

            request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessName });
            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessAddress });
            }
            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessCityState });
            }
            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessPhone });
            }

            request.PrintData.PrintLines.Add(new PrintLine() { content = "" });

            // Prefers the server order number and falls back to LocalId when the order was never
            // posted; the ticket line below uses the same fallback with ShortOrderNumber.
            if (!string.IsNullOrEmpty(orderDto.OrderNumber))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\LOrder #:\\R" + orderDto.OrderNumber });
            }
            else
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LOrder #:\\R{orderDto.LocalId}" });
            }
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LDate:\\R{orderDto.OrderDate:d}" });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTime:\\R{orderDto.OrderDate:hh:mm tt}" });

            if (!string.IsNullOrEmpty(orderDto.OrderNumber))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\C\\3TICKET #: " + orderDto.ShortOrderNumber });
            }
            else
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\C\\3TICKET #: {orderDto.LocalId}" });
            }

            foreach (var item in orderDto.SaleOrderItems)
            {
                // Fractional quantities print as they are; for example, 1.5 prints "1.5x". Whole
                // quantities are truncated so trailing decimal places drop; for example, 2.00
                // prints "2x".
                if (item.Quantity - Math.Truncate(item.Quantity) > 0M)
                {
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L{item.Quantity}x {item.Name}\\R{item.SubtotalBeforeTax:c}" });
                }
                else
                {
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L{Math.Truncate(item.Quantity)}x {item.Name}\\R{item.SubtotalBeforeTax:c}" });
                }
                if (!string.IsNullOrEmpty(item.ProviderName))
                {
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L tech: " + item.ProviderName });
                }
                // Modifiers print by name only; the formatted price in amount is not added to the
                // line.
                foreach (var modi in item.Modifiers)
                {
                    var amount = modi.Price == 0M ? string.Empty : modi.Price.ToString("c");
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L * " + modi.Name });
                }
            }
            request.PrintData.PrintLines.Add(new PrintLine() { content = " " });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTotal:\\R{orderDto.SubtotalBeforeTax:c}" });
            if (orderDto.SaleTax > 0M)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTax:\\R{orderDto.SaleTax:c}" });
            }

            if (orderDto.Tips > 0M)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTips:\\R{orderDto.Tips:c}" });
            }

            // The grand total line appears only when it differs from the pre-tax subtotal, for
            // example when tax or tips apply.
            if (orderDto.SubtotalBeforeTax != orderDto.GrandTotal)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LGrand total:\\R{orderDto.GrandTotal:c}\n" });
            }

            // Coupons are recorded as payments, so their amounts are summed as a discount. For
            // example, a grand total of 30 with a 5 coupon prints "You pay $25.00" and "Coupon
            // saving $5.00".
            var discountByCoupon = orderDto.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);

            if (discountByCoupon > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\R** You pay {(orderDto.GrandTotal - discountByCoupon):c} **" });
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\R** Coupon saving {discountByCoupon:c} **" });
            }

            request.PrintData.PrintLines.Add(new PrintLine() { content = "\\LPAYMENTS " });

            foreach (var payment in orderDto.Payments)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = " " });
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\L" + payment.PaymentMethod.ToUpper() });

                // Methods are matched in upper case; anything not listed, including coupons, falls
                // to the default block.
                switch (payment.PaymentMethod.ToUpper())
                {
                    case "CASH":
                        // Cash payments with a zero or negative amount add only the method
                        // heading.
                        if (payment.Amount > 0M)
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Paid Amount: {payment.Amount:c}" });
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Tender: {payment.Tender:c}" });
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Change: {payment.Change:c}" });
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Cashier: {payment.UserTrace:c}" });
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "" });
                        }
                        break;
                    case "BANKCARD":
                        // Non-positive card amounts are labelled as voided or refunded.
                        if (payment.Amount > 0M)
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Paid Amount: {payment.Amount:c}" });
                        }
                        else
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"VOIDED/REFUNDED Amount: {payment.Amount:c}" });

                        }

                        if (!string.IsNullOrEmpty(payment.Ref))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Ref#: " + payment.Ref });
                        }

                        if (!string.IsNullOrEmpty(payment.AuthCode))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Authorization Code: " + payment.AuthCode });
                        }

                        if (!string.IsNullOrEmpty(payment.AcctNo))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Card Number: " + payment.AcctNo });
                        }

                        if (!string.IsNullOrEmpty(payment.CardType))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Card type: " + payment.CardType });
                        }

                        if (!string.IsNullOrEmpty(payment.EntryMethod))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Entry Type: " + payment.EntryMethod });
                        }


                        if (!string.IsNullOrEmpty(payment.ServerDate))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Time: " + payment.ServerDate + " " + payment.ServerTime });
                        }

                        request.PrintData.PrintLines.Add(new PrintLine() { content = $"Operator: " + payment.UserTrace });


                        if (!string.IsNullOrEmpty(payment.ApplicationLabel))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Terminal S/N: " + payment.ApplicationLabel });
                        }

                        if (!string.IsNullOrEmpty(payment.RecordNo))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = $"Trans ID: " + payment.RecordNo });
                        }
                        request.PrintData.PrintLines.Add(new PrintLine() { content = $"Payment ID: {payment.PaymentId}" });

                        break;
                    case "GIFTCARD":
                        request.PrintData.PrintLines.Add(new PrintLine() { content = $"Amount: {payment.Amount:c}" });
                        request.PrintData.PrintLines.Add(new PrintLine() { content = "Time: " + payment.Time });
                        if (!string.IsNullOrEmpty(payment.Ref))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Gift Card #: " + payment.Ref });
                        }
                        request.PrintData.PrintLines.Add(new PrintLine() { content = "Cashier: " + payment.UserTrace });
                        break;
                    default:
                        request.PrintData.PrintLines.Add(new PrintLine() { content = $"Amount: {payment.Amount:c}" });
                        if (!string.IsNullOrEmpty(payment.Ref))
                        {
                            request.PrintData.PrintLines.Add(new PrintLine() { content = "Ref #: " + payment.Ref });
                        }
                        request.PrintData.PrintLines.Add(new PrintLine() { content = "Cashier: " + payment.UserTrace });
                        break;
                }
            }


            request.PrintData.PrintLines.Add(new PrintLine() { content = App.TerminalName + "\n" });
            request.PrintData.PrintLines.Add(new PrintLine() { content = "\n\n\n" });

            try
            {
                // Any exception from the terminal print is discarded, so a failed print never
                // interrupts the caller's receipt sequence.
                await paymentService.PrintText(request);
            }
            catch { }
        }

        /// <summary>
        /// Prints a single-payment receipt for SelectedSaleOrder. It lists unit prices rather than
        /// line subtotals, tips from the payment's gratuity, and the view model's current
        /// TenderAmount and ChangeAmount.
        /// </summary>
        internal async Task PrintCashReceiptOnTerminal(PaymentDto payment)
        {
            var request = new PrintTextRequest();

            request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessName });
            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessAddress });
            }
            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessCityState });
            }
            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessPhone });
            }

            request.PrintData.PrintLines.Add(new PrintLine() { content = "" });
            // The heading is the upper-cased payment method followed by " RECEIPT"; for example,
            // "Cash" gives "CASH RECEIPT".
            request.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + payment.PaymentMethod.ToUpper() + " RECEIPT" });
            // Uses OrderNumber with no LocalId fallback, so an order that was never posted prints
            // an empty number.
            request.PrintData.PrintLines.Add(new PrintLine() { content = "\\LOrder #:\\R" + SelectedSaleOrder.OrderNumber });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LDate:\\R{SelectedSaleOrder.OrderDate:d}" });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTime:\\R{SelectedSaleOrder.OrderDate:hh:mm tt}" });

            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\C\\3TICKET #: " + selectedSaleOrder.ShortOrderNumber });

            foreach (var item in SelectedSaleOrder.SaleOrderItems)
            {
                if (item.Quantity - Math.Truncate(item.Quantity) > 0M)
                {
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L{item.Quantity}x {item.Name}\\R{item.UnitPrice:c}" });
                }
                else
                {
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L{Math.Truncate(item.Quantity)}x {item.Name}\\R{item.UnitPrice:c}" });
                }
                if (!string.IsNullOrEmpty(item.ProviderName))
                {
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L tech: " + item.ProviderName });
                }
                foreach (var modi in item.Modifiers)
                {
                    var amount = modi.Price == 0M ? string.Empty : modi.Price.ToString("c");
                    request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\L * " + modi.Name });
                }
            }
            request.PrintData.PrintLines.Add(new PrintLine() { content = " " });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTotal:\\R{SelectedSaleOrder.SubtotalBeforeTax:c}" });

            if (SelectedSaleOrder.SaleTax > 0M)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTax:\\R{SelectedSaleOrder.SaleTax:c}" });
            }

            if (payment.Gratuity > 0M)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTips:\\R{payment.Gratuity:c}" });
            }

            if (SelectedSaleOrder.SubtotalBeforeTax != SelectedSaleOrder.GrandTotal)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LGrand total:\\R{SelectedSaleOrder.GrandTotal:c}\n" });
            }

            var discountByCoupon = SelectedSaleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);

            if (discountByCoupon > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\R** You pay {(SelectedSaleOrder.GrandTotal - discountByCoupon):c} **" });
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\R** Coupon saving {discountByCoupon:c} **" });
            }

            request.PrintData.PrintLines.Add(new PrintLine() { content = " " });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LPaid:\\R{payment.Amount:c}" });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LTendered:\\R{TenderAmount:c}" });
            request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LChanged:\\R{ChangeAmount:c}" });
            // The balance line appears only when this payment leaves something unpaid. For
            // example, BalanceDue 20 and a payment of 15 print the line with 20.00.
            if (SelectedSaleOrder.BalanceDue - payment.Amount > 0M)
            {
                request.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LBalance due:\\R{SelectedSaleOrder.BalanceDue:c}" });
            }
            request.PrintData.PrintLines.Add(new PrintLine() { content = " " });
            request.PrintData.PrintLines.Add(new PrintLine() { content = "\n\n\n" });

            try
            {
                await paymentService.PrintText(request);
            }
            catch { }
        }

        /// <summary>
        /// Fetches one order from saleorders/{orderId} on the server. On any failure it clears
        /// IsBusy, invokes DisplayNotification and returns null, so callers must handle a null
        /// order.
        /// </summary>
        async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                var prinozoApi = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                var result = await prinozoApi.GetAsync($"saleorders/{orderId}");
                IsBusy = false;
                return result;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order");
                return null;
            }

        }

        /// <summary>
        /// Sends the SMS receipt only when the order has a customer phone and App.UseCloudSms is
        /// true; otherwise it does nothing.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms == true)
            {
                var data = new SmsMessageDto();
                // Strips parentheses, spaces and dashes; for example, "(123) 456-7890" becomes
                // "1234567890". Other characters, such as a leading "+", are kept.
                data.ToPhone = saleOrder.CustomerPhone.Replace("(", "")
                                                    .Replace(")", "")
                                                    .Replace(" ", "")
                                                    .Replace("-", "");
                data.MessageBody = $"{App.BusinessName}\n* {App.PromoMessage}";
                var prinozoApi = new PrinozoApi<SmsMessageDto>();
                // The order number travels in the query string. The server's response text is
                // shown to the cashier as a long toast.
                var result = await prinozoApi.PostAsync("SmsService?orderNumber=" + $"{ saleOrder.OrderNumber}", data);
                deviceInfo.LongToast(result);
            }
        }
    }
}
