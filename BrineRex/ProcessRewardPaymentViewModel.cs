/*
 * Drives a point-of-sale screen that pays off an order's balance with customer reward points, at
 * 100 points per currency unit. Typed point text becomes a redeem amount, capped at the balance
 * due, and that amount gates the payment command. Processing fetches the customer's live point
 * balance, posts a "Reward" payment and adds it to the order when the reply names the order
 * number. If under one cent remains, it prints kitchen, merchant, customer, terminal and salon
 * tech receipts and may text the customer. ResetPaymentScreen then either keeps the order for
 * another payment or clears the screen and asks about sending a receipt.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrineRex.Helpers;
using BrineRex.DtoModels;
using BrineRex.Payment;
using BrineRex.Interfaces;
using Xamarin.Forms;
using BrineRex.Peripherals;

namespace BrineRex
{
    /// <summary>
    /// Keeps one order (_SaleOrder) plus the redeem state derived from RedeemPointsText, and
    /// mirrors the balance onto the customer-facing displays each time it changes.
    /// </summary>
    class ProcessRewardPaymentViewModel : CartBaseViewModel
    {
        /// <summary>
        /// These callbacks are invoked with no null check, so the page has to assign them before
        /// any call that raises them.
        /// </summary>
        public Action<SaleOrderDto, string, string> DisplaySendReceiptConfirm;

        public Action<string> DisplayPaymentConfirm;

        public Action<string> DisplayRedeemPoints;

        public Action<string> DisplayNotification;

        public Action ReturnToCheckoutScreen;

        /// <summary>
        /// Resolved from the Autofac container rather than DependencyService; used here only for
        /// the Dejavoo tech receipt and for terminal text printing.
        /// </summary>
        readonly ICardPayment paymentService;

        SaleOrderDto _saleOrder;
        public SaleOrderDto _SaleOrder
        {
            get { return _saleOrder; }
            set { SetProperty(ref _saleOrder, value); }
        }

        ObservableCollection<SaleOrderItemDto> saleOrderItems;
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); }
        }

        /// <summary>
        /// The device services are resolved once in the constructor and used directly afterwards;
        /// deviceInfo carries every toast shown by this class.
        /// </summary>
        public IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IStarMicronicService star;
        readonly IDeviceInfo toast;

        public ProcessRewardPaymentViewModel(SaleOrderDto saleOrder)
        {
            // Replaces the app-wide order with an empty one; it is set back to a real order only
            // in ResetPaymentScreen when a balance remains.
            App.SaleOrder = new SaleOrderDto();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            star = DependencyService.Get<IStarMicronicService>();
            toast = DependencyService.Get<IDeviceInfo>();

            Title = "REDEEM REWARDS";

            // The command must exist before BalanceDueAmount is assigned below, because that
            // setter calls ProcessPaymentCommand.ChangeCanExecute.
            ProcessPaymentCommand = new Command<string>(async (x) => await OnProcessPayment(x),
                                                        (x) => CanProcessPayment(_SaleOrder));

            // Set before the balance is assigned, so that CanProcessPayment can read CustomerId
            // whenever the balance setter re-evaluates the command.
            _SaleOrder = saleOrder;

            IsSubmitButtonEnabled = true;
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(_SaleOrder.SaleOrderItems);
            // Rounded to cents, so a balance of 12.345 shows as 12.35 (decimal Math.Round defaults
            // to banker's rounding on exact halves).
            BalanceDueAmount = Math.Round(_SaleOrder.BalanceDue, 2);

            ProcessPaymentCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Shows the live point balance from the server; with no valid order or customer the helper
        /// returns 0, so the message reads "0".
        /// </summary>
        public async Task CheckRewardPoints()
        {
            var point = await OnCheckRewardPoints();
            // The "0" format drops the fraction and rounds, so 1234.6 points is shown as 1235.
            DisplayNotification(string.Format("Customer's current point: {0:0}", point));
        }

        /// <summary>
        /// Called after each payment attempt; the order's remaining balance decides whether the
        /// screen stays on this order or clears for the next one.
        /// </summary>
        public void ResetPaymentScreen(SaleOrderDto selectedSaleOrder)
        {
            var saleOrder = selectedSaleOrder;
            // A balance of at least one cent keeps the order open for another payment; null or
            // anything smaller takes the completion branch.
            if (saleOrder != null && saleOrder.BalanceDue >= 0.01m)
            {
                try
                {
                    // The screen order and the app-wide order become the same object, so later
                    // payments added here are visible through App.SaleOrder as well.
                    App.SaleOrder = _SaleOrder = saleOrder;
                    // Clearing the text also goes through its setter, which recomputes
                    // RedeemAmount and PaymentAmount as 0 and disables the command.
                    RedeemAmount = 0;
                    RedeemPointsText = string.Empty;
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(saleOrder.SaleOrderItems);
                    BalanceDueAmount = Math.Round(saleOrder.BalanceDue, 2);
                    IsSubmitButtonEnabled = true;
                    ProcessPaymentCommand.ChangeCanExecute();

                    #region Rear Facing
                    if (App.UseEloPaypoint)
                        eloPaypoint.ShowCustomerDisplay("Balance Due:", $"{BalanceDueAmount:c}");

                    // POSX terminals get both VFD outputs; otherwise the order summary and a QR
                    // payload go to the HP customer display.
                    if (App.UsePOSX)
                    {
                        VFDService.Print("Balance Due:", $"{BalanceDueAmount:c}");
            
                        VFDdata hpcfd = new VFDdata();
                        hpcfd.type = "text";
                        hpcfd.title = "Reward redeem";
                        hpcfd.content = $"Due: {BalanceDueAmount:c}";
                        VFDService.PrintViceLCD(hpcfd);
                    }
                    else
                    {
                        var hpcfd = new HPCFDdata();
                        hpcfd.ScreenName = "Payment";
                        hpcfd.CompanyName = App.BusinessName;
                        hpcfd.ImageUrl = CFDEnum.PrinozoQR.ToString();
                        hpcfd.Name = "REWARD REDEEM";
                        hpcfd.Amount = BalanceDueAmount;
                        // The QR payload is the store key followed by today's date in the device's
                        // default format.
                        hpcfd.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                        HPCFDService.PrintHPCDF(hpcfd);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Reset payment with balance due: " + ex.Message);
                }
            }
            else
            {
                // Completion path: the screen state is cleared, but the receipt prompt below still
                // receives the order that was passed in.
                try
                {
                    _SaleOrder = new SaleOrderDto();
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
                    BalanceDueAmount = 0.0m;
                    RedeemPointsText = string.Empty;
                    // Split settings on App are put back to a single whole payment, ready for the
                    // next order.
                    App.SplitBy = 1;
                    App.SplittedPaymentAmount = 0.0m;
                    ProcessPaymentCommand.ChangeCanExecute();

                    #region Rear Facing
                    eloPaypoint.ShowCustomerDisplay("Thank you", "Email/Text options");
                    VFDService.Print("Thank you", "Email/Text options");
                    VFDdata hpcfd = new VFDdata();
                    hpcfd.type = "text";
                    hpcfd.title = "Payment complete";
                    hpcfd.content = "Email/Text options";
                    VFDService.PrintViceLCD(hpcfd);
                    #endregion

                    // When saleOrder is null, reading its email throws; the catch below turns that
                    // into a toast.
                    DisplaySendReceiptConfirm(saleOrder, saleOrder.CustomerEmailAddress, saleOrder.CustomerPhone);
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Reset payment: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The argument is ignored; the check reads the current order, redeem amount and balance.
        /// All three must be positive, so an order with no customer (id 0) can never be paid with
        /// points.
        /// </summary>
        private bool CanProcessPayment(object arg)
        {
            return _SaleOrder.CustomerId > 0 && RedeemAmount > 0.0m && BalanceDueAmount > 0.0m;
        }

        /// <summary>
        /// The server balance is checked again here because the typed amount may exceed what the
        /// customer actually holds.
        /// </summary>
        private async Task OnProcessPayment(string paymentMethod)
        {
            if (_SaleOrder != null && _SaleOrder.CustomerId > 0)
            {
                IsBusy = true;

                deviceInfo.ShortToast("Checking current reward balance...");
                PrinozoApi<CustomerDto> api = new PrinozoApi<CustomerDto>();
                var customer = await api.GetAsync($"customers?cid={_SaleOrder.CustomerId}");

                // Converts the redeem amount back into points: a redeem amount of 2.50 needs at
                // least 250 points.
                if (RedeemAmount * 100 <= customer.RewardPoints)
                {
                    deviceInfo.LongToast($"Redeem {RedeemAmount * 100} points");
                    await ProcessPayment("Reward");
                }
                else
                {
                    deviceInfo.LongToast($"Insufficient!. The customer currently has {Math.Truncate(customer.RewardPoints)} points.");
                }

                IsBusy = false;
                return;
            }

            deviceInfo.LongToast("Invalid order and/or customer");
        }

        /// <summary>
        /// Shares the customer lookup used by OnProcessPayment, but only reads the balance and
        /// returns it without posting anything.
        /// </summary>
        private async Task<decimal> OnCheckRewardPoints()
        {
            if (_SaleOrder != null && _SaleOrder.CustomerId > 0)
            {
                IsBusy = true;

                deviceInfo.ShortToast("Checking current reward balance...");
                PrinozoApi<CustomerDto> api = new PrinozoApi<CustomerDto>();
                var customer = await api.GetAsync($"customers?cid={_SaleOrder.CustomerId}");

                IsBusy = false;
                return customer.RewardPoints;
            }

            deviceInfo.LongToast("Invalid order and/or customer");

            // Returned both when the order is missing and when it has no customer, so a caller
            // cannot tell that case apart from a real zero balance.
            return 0.0m;
        }

        public Command<string> ProcessPaymentCommand { get; private set; }

        private bool isSubmitButtonEnabled;
        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }

        private decimal balanceDueAmount;
        /// <summary>
        /// Every assignment, including the initial one in the constructor, pushes the new balance
        /// to the Elo display and both VFD outputs and re-evaluates the command.
        /// </summary>
        public decimal BalanceDueAmount
        {
            get { return balanceDueAmount; }
            set
            {
                SetProperty(ref balanceDueAmount, value);
                #region Rear Facing
                eloPaypoint.ShowCustomerDisplay("Balance due:", $"{BalanceDueAmount:c}");

                VFDService.Print("Balance due:", $"{BalanceDueAmount:c}");

                VFDdata hpcfd = new VFDdata();
                hpcfd.type = "text";
                hpcfd.title = "Reward redeem";
                hpcfd.content = $"Due: {BalanceDueAmount:c}";
                VFDService.PrintViceLCD(hpcfd);
                #endregion
                // Runs last so the command sees the balance just stored.
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Always equals PaymentAmount after RedeemPointsText is set; both are in currency units,
        /// not points.
        /// </summary>
        private decimal RedeemAmount { get; set; }

        private string redeemPointsText;
        /// <summary>
        /// Holds the typed point count; every set recomputes the redeem and payment amounts and
        /// refreshes the command.
        /// </summary>
        public string RedeemPointsText
        {
            get { return redeemPointsText; }
            set
            {
                SetProperty(ref redeemPointsText, value);
                decimal userValue = 0;
                // Unparseable or empty text leaves userValue at 0, which disables the command.
                decimal.TryParse(value, out userValue);

                // Points become currency at 100 to 1: "250" gives 2.50.
                RedeemAmount = userValue / 100;

                // Caps the redeem at the balance: with 12.35 due, "5000" (50.00) is reduced to
                // 12.35.
                if (RedeemAmount > BalanceDueAmount)
                {
                    RedeemAmount = BalanceDueAmount;
                    PaymentAmount = BalanceDueAmount;
                }
                else
                {
                    PaymentAmount = RedeemAmount;
                }

                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Sent as the payment Amount and used on receipts; it is set only by the RedeemPointsText
        /// setter.
        /// </summary>
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// Guarded by IsSubmitButtonEnabled so a second tap while a post is in flight does nothing.
        /// The flag comes back on when the reply does not echo the order number, and in
        /// ResetPaymentScreen when a balance is left for another payment.
        /// </summary>
        internal async Task ProcessPayment(string paymentMethod)
        {
            // The flag is cleared before the first await, so a second call made while the post is
            // pending skips the whole method.
            if (IsSubmitButtonEnabled)
            {
                IsSubmitButtonEnabled = false;

                #region Payment
                // The terminal id is the app user name, while the trace and operator come from the
                // signed-in terminal user; the times use a 12-hour clock with AM/PM.
                var payment = new PaymentDto
                {
                    TerminalId = App.UserName,
                    UserTrace = App.TerminalUser.UserName,
                    OperatorId = App.TerminalUser.UserName,
                    OrderId = _SaleOrder.Id,
                    LocalOrderId = _SaleOrder.LocalId,
                    Amount = PaymentAmount,
                    Tender = RedeemAmount,
                    InvoiceNo = _SaleOrder.OrderNumber,
                    PaymentMethod = paymentMethod,
                    PaymentType = "Sale",
                    ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy"),
                    ServerTime = DateTime.Now.ToString("hh:mm:ss tt"),
                    Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"),
                };

                // Execute api
                PrinozoApi<PaymentDto> api = new PrinozoApi<PaymentDto>();
                string apiResult = string.Empty;

                // A failed post leaves apiResult without the order number. That sends the flow into
                // the notification branch below, which re-enables the button. The payment is added
                // to the order only when the reply names the order.
                try
                {
                    // Execute payment
                    apiResult = await api.PostAsync("payments", payment);
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast("Redeem error: " + ex.Message);
                }

                var paidOrderNum = string.Empty;
                // Success is recognised only by the reply containing this order number as a
                // substring.
                if (apiResult.Contains(_SaleOrder.OrderNumber))
                {
                    paidOrderNum = "Payment completed";

                    // Add payment info to order
                    _SaleOrder.Payments.Add(payment);
                    // PaidAmount grows by the payment; the balance checked below is read from the
                    // order after this addition.
                    _SaleOrder.PaidAmount = _SaleOrder.PaidAmount + payment.Amount;
                }
                else
                {
                    // On a failed or unrecognised reply, the reply text itself becomes the last
                    // line of the notification.
                    paidOrderNum = apiResult;
                    IsSubmitButtonEnabled = true;
                    var feedbackMsg = "Order #" + _SaleOrder.OrderNumber + $"{Environment.NewLine}" +
                                      $"Amount: {payment.Amount:c}" + Environment.NewLine +
                                      paidOrderNum;
                    DisplayNotification(feedbackMsg);
                }
                #endregion

                // Reached on success and failure alike, so the screen is reset after every
                // attempt.
                var paidOrderDto = _SaleOrder;

                if (paidOrderDto != null)
                {
                    // Under one cent still due counts as fully paid, so receipts are printed.
                    // Either way the screen then resets: for another payment on the same order,
                    // or cleared with the send-receipt prompt.
                    if (paidOrderDto.BalanceDue < 0.01m)
                    {
                        #region Kitchen Receipt
                        // The kitchen print returns an order, and that returned order is the one
                        // used by all later receipts and the reset.
                        if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                            paidOrderDto = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, paidOrderDto, App.KitchenPrinterSmallFont);
                        #endregion

                        #region Merchant Copy
                        // The merchant copy is printed only on POSX setups.
                        if (App.UsePOSX && App.UsePOSX)
                            await PrinozoPrintService.PosxPrintPaidReceiptAsync(paidOrderDto);
                        #endregion

                        #region Customer Copy
                        // Elo setups print a customer copy on the Elo printer and then on the Star
                        // mPOP; any exception from either is ignored.
                        if (App.UseEloPaypoint)
                        {
                            try
                            {
                                eloPaypoint.PrintPaidReceipt(paidOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                                // This also overwrites payment.Tender with the current redeem
                                // amount when it is positive.
                                await PrintReceiptOnStarMPOP(paidOrderDto, payment);
                            }
                            catch { }
                        }

                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            try
                            {
                                await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, paidOrderDto);
                            }
                            catch (Exception ex)
                            {
                                deviceInfo.LongToast("Network print: " + ex.Message);
                            }
                        }

                        // The PAX A-Series, A-Series EX and E-Series terminals get a text receipt
                        // built from the order and this payment.
                        if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                            App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                            App.TerminalType == PaymentTerminalType.Pax_E_Series)
                        {
                            try
                            {
                                await PrintReceiptOnTerminal(payment);
                            }
                            catch (Exception ex)
                            {
                                deviceInfo.LongToast("Terminal print: " + ex.Message);
                            }
                        }
                        #endregion

                        #region Tech Reciept
                        // Matches a business type containing "salon" in any letter case; the
                        // network printer is preferred, and the Dejavoo terminal is used only when
                        // that printer path is unavailable.
                        if (App.BusinessType.ToUpper().Contains("SALON"))
                        {
                            if (App.PrintTechReceipt)
                            {
                                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                                    await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, paidOrderDto, true);
                                else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                                    await paymentService.PrintTechReceipt(paidOrderDto);
                            }
                        }
                        #endregion

                        #region Send receipt through automated cloud sms service
                        // Sends only when the order has a customer phone and cloud SMS is turned
                        // on.
                        await SendCloudSmsReceiptAsync(paidOrderDto);
                        #endregion
                    }

                    // After a full payment the balance is under one cent, so the reset takes the
                    // completion branch and prompts for the receipt.
                    ResetPaymentScreen(paidOrderDto);
                }
            }
        }

        /// <summary>
        /// Prints the kitchen ticket, then saves the order returned by the print back to the server
        /// with a fresh LastUpdate; a failed save only shows a toast.
        /// </summary>
        async Task PrintKitchen(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
            {
                saleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, saleOrder, App.KitchenPrinterSmallFont);

                try
                {
                    saleOrder.LastUpdate = DateTime.Now;
                    PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
                    await api.PutAsync("saleorders", saleOrder);
                }
                catch
                {
                    deviceInfo.LongToast("Order #" + saleOrder.OrderNumber + " has an updating issue");
                }
            }
        }

        /// <summary>
        /// Prints a two-inch English receipt on the Star mPOP through the cash-receipt layout.
        /// </summary>
        public async Task PrintReceiptOnStarMPOP(SaleOrderDto saleOrder, PaymentDto payment)
        {
            if (RedeemAmount > 0)
            {
                // Changes the caller's payment object, so anything reading Tender afterwards sees
                // the redeem amount.
                payment.Tender = RedeemAmount;
            }

            BlueStarPrintService posPrint = new BlueStarPrintService();
            await posPrint.PrintCashReceiptAsync(saleOrder, "REDEEMTION RECEIPT", payment, LanguageIndex.English, PaperSizeIndex.TwoInch);
        }

        /// <summary>
        /// Builds a line-by-line receipt from the current order and this payment and sends it to
        /// the payment terminal. The backslash-letter prefixes are passed through to the terminal
        /// as written.
        /// </summary>
        private async Task PrintReceiptOnTerminal(PaymentDto payment)
        {
            PrintTextRequest request = new PrintTextRequest();
            // The business name line is always added; address, city/state and phone are added only
            // when set.
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\C{App.BusinessName}" });

            if (!string.IsNullOrEmpty(App.BusinessAddress))
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\C{App.BusinessAddress}" });

            if (!string.IsNullOrEmpty(App.BusinessCityState))
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\C{App.BusinessCityState}" });

            if (!string.IsNullOrEmpty(App.BusinessPhone))
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\C{App.BusinessPhone}" });

            request.PrintData.PrintLines.Add(new PrintLine { content = $"{Environment.NewLine}" });

            request.PrintData.PrintLines.Add(new PrintLine { content = "\\CREDEEMTION RECEIPT\n" });

            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LOrder #:\\R{_SaleOrder.ShortOrderNumber}" });

            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LDate:\\R{_SaleOrder.OrderDate:d}" });

            request.PrintData.PrintLines.Add(new PrintLine { content = "\\C------------------------" });

            foreach (var item in _SaleOrder.SaleOrderItems)
            {
                // Item names are cut to 15 characters: "Chicken Sandwich Deluxe" prints as
                // "Chicken Sandwic".
                int parts = 0;

                if (item.Name.Length >= 15)
                    parts = 15;
                else
                    parts = item.Name.Length;

                // Fractional quantities print as stored, such as 1.5; whole ones are truncated, so
                // 2.000 prints as 2.
                if ((item.Quantity - Math.Truncate(item.Quantity)) > 0)
                {
                    request.PrintData.PrintLines.Add(new PrintLine
                    {
                        content = $"\\L{item.Quantity} x {item.Name.Substring(0, parts)}\\R{item.SubtotalBeforeTax:c}"
                    });
                }
                else
                {
                    request.PrintData.PrintLines.Add(new PrintLine
                    {
                        content = $"\\L{Math.Truncate(item.Quantity)} x {item.Name.Substring(0, parts)}\\R{item.SubtotalBeforeTax:c}"
                    });
                }

                // Each modifier gets its own bulleted line under its item, followed by a blank
                // line.
                foreach (var item1 in item.Modifiers)
                {
                    request.PrintData.PrintLines.Add(new PrintLine
                    {
                        content = $"\\L * {item1.Name}"
                    });
                }

                request.PrintData.PrintLines.Add(new PrintLine { content = $"{Environment.NewLine}" });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = $"{Environment.NewLine}" });

            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSALES:\\R{_SaleOrder.SubtotalBeforeTax:c}" });

            // Tax and tips lines are added only when positive.
            if (_SaleOrder.SaleTax > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTAX:\\R{_SaleOrder.SaleTax:c}" });
            }

            if(payment.Gratuity > 0)
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTIPS:\\R{payment.Gratuity:c}" });


            // The grand total line is skipped when it equals the pre-tax subtotal, as it does when
            // no tax or other charges apply.
            if (_SaleOrder.SubtotalBeforeTax != _SaleOrder.GrandTotal)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LGRAND TOTAL:\\R{_SaleOrder.GrandTotal:c}" });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LPAYMENT AMOUNT:\\R{payment.Amount:c}" });
            // Both payment and redeem amounts are printed; after the capping in RedeemPointsText
            // they are equal unless PaymentAmount is set elsewhere.
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LREDEEM AMOUNT:\\R{RedeemAmount:c}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LPAID:\\R{_SaleOrder.PaidAmount:c}" });

            // PaidAmount and the balance already include this payment. The amount-due line
            // appears only when the balance is still positive.
            if (_SaleOrder.BalanceDue > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine
                {
                    content = $"AMOUNT DUE: {_SaleOrder.BalanceDue:c}"
                });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

            #region Rev: was hanging 
            // Any exception from the terminal print is swallowed, so a failed print does not stop
            // the payment flow.
            try
            {
                await paymentService.PrintText(request);
            }
            catch { }
            #endregion
        }

        /// <summary>
        /// Loads one order by id; it returns null both when the server returns nothing and when the
        /// call throws, and only the exception path shows a notification.
        /// </summary>
        async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                SaleOrderDto singleorder = await api.GetAsync($"saleorders/{orderId}");

                IsBusy = false;

                if (singleorder != null)
                {
                    return singleorder;
                }

                return null;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order");
                return null;
            }
        }

        /// <summary>
        /// Sends the business name and promo message as a text to the customer, with the order
        /// number passed in the query string.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                SmsMessageDto sms = new SmsMessageDto();
                // Strips parentheses, spaces and hyphens: "(555) 123-4567" becomes "5551234567".
                // Other characters, such as a leading plus, are kept.
                sms.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                sms.MessageBody = $"{App.BusinessName}\n* {App.PromoMessage}";

                PrinozoApi<SmsMessageDto> api = new PrinozoApi<SmsMessageDto>();
                var result = await api.PostAsync($"SmsService?orderNumber={saleOrder.OrderNumber}", sms);
                // Whatever text the SMS endpoint returns is shown to the operator as is.
                deviceInfo.LongToast(result);
            }
        }
    }
}
