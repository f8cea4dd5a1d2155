/*
 * Takes payment for a sale order from a gift card, through either a central gift card service or
 * the store's own API, depending on App.CentralizedGiftCardSystem. The constructor resolves device
 * and payment services, copies the order's items and puts the rounded balance due into BaseAmount.
 * It also shows that total on whichever customer display is configured. ExecutePayment redeems the
 * card, adjusts the tip, then hands off to ApplyPaymentToOrderAsync. That method posts a payment
 * record, adds it to the order, prints receipts on every configured device and reports back to the
 * page through the Action fields. BaseAmount and TipAmount keep PaymentAmount equal to their sum.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class ProcessGiftCardPaymentViewModel : BaseViewModel
    {
        public Action ReturnToPreviousPage;
        /// <summary>
        /// Invoked with no null check after a successful redeem and when the payment post does not
        /// confirm the order, so the page must assign it before any payment runs.
        /// </summary>
        public Action ReturnToCheckoutScreen;
        public Action<decimal> ConfirmGiftcardBalance;
        // To display dialog awaiting user's response:
        public Action<SaleOrderDto, PaymentDto, string, string> DisplaySendReceiptConfirm;

        public IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IStarMicronicService star;

        /// <summary>
        /// Resolved from the same IDeviceInfo dependency as deviceInfo and used here only for toast
        /// messages.
        /// </summary>
        readonly IDeviceInfo toast;

        /// <summary>
        /// Comes from the Autofac container rather than DependencyService; used for Dejavoo receipt
        /// printing and for the text receipt sent to PAX terminals.
        /// </summary>
        internal ICardPayment paymentService;

        public ProcessGiftCardPaymentViewModel(SaleOrderDto saleOrder)
        {
            // Services are resolved before BaseAmount is set below, because the BaseAmount setter
            // calls eloPaypoint.ShowCustomerDisplay.
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            star = DependencyService.Get<IStarMicronicService>();
            toast = DependencyService.Get<IDeviceInfo>();
            Title = "GIFT CARD PAYMENT";

            MySaleOrder = saleOrder;

            IsSubmitButtonEnabled = true;
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(MySaleOrder.SaleOrderItems);
            // Math.Round on a decimal rounds midpoints to even, so a balance of 12.345 becomes
            // 12.34 and 12.355 becomes 12.36. The setter also makes PaymentAmount equal this
            // value, since TipAmount is still 0.
            BaseAmount = Math.Round(MySaleOrder.BalanceDue, 2);
            ShowVFD(saleOrder);
        }

        /// <summary>
        /// The Elo check stands on its own, while the POSX and HPCFD branches exclude each other.
        /// On an Elo setup without POSX, both the Elo display and the HPCFD screen are updated.
        /// </summary>
        private void ShowVFD(SaleOrderDto saleOrder)
        {
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Total:", $"{saleOrder.BalanceDue:c}");
            }

            if (App.UsePOSX)
            {
                VFDService.Print("Total:", $"{saleOrder.BalanceDue:c}");
                var VFDdata = new VFDdata() { type = "text", title = "Gift card payment", content = $"{saleOrder.BalanceDue:c}" };
                VFDService.PrintViceLCD(VFDdata);
            }
            else
            {
                var HPCFDdata = new HPCFDdata();
                HPCFDdata.ScreenName = "Payment";
                HPCFDdata.CompanyName = App.BusinessName;
                HPCFDdata.ImageUrl = CFDEnum.PrinozoQR.ToString();
                HPCFDdata.Name = $"GIFTCARD PAYMENT";
                HPCFDdata.Amount = saleOrder.BalanceDue;
                // Joins the store key with DateTime.Today's default string form, which includes
                // the midnight time part.
                HPCFDdata.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                HPCFDService.PrintHPCDF(HPCFDdata);
            }
        }

        /// <summary>
        /// Returns 0 when authentication fails, when the card is not found or when the reply has no
        /// card number. A 0 therefore does not tell an empty card from a failed lookup, and
        /// exceptions from either back end reach the caller.
        /// </summary>
        public async Task<decimal> GetGiftCardBalanceAsync(string giftCardNumber)
        {
            if (App.CentralizedGiftCardSystem)
            {
                using (var gcSrv = new PrinozoGiftCard.PrinozoGiftCardService())
                {
                    IsBusy = true;
                    if (await gcSrv.AuthenticateAsync() == false)
                    {
                        return 0;
                    }
                    var g = await gcSrv.GetGiftCardBalanceAsync(giftCardNumber);
                    IsBusy = false;
                    if (g != null)
                    {
                        return g.Balance;
                    }
                    return 0;
                }
            }
            else
            {
                var api = new PrinozoApi<GiftCardDto>();
                IsBusy = true;
                var card = await api.GetAsync($"GiftCards/{giftCardNumber}");
                IsBusy = false;
                // A null reply, or a card record without a number, counts as not found.
                if (card?.CardNumber != null)
                {
                    return card.CurrentBalance;
                }
                return 0;
            }
        }

        /// <summary>
        /// Picks the redeem back end with the same flag that GetGiftCardBalanceAsync uses, so
        /// balance checks and redemptions go to the same system.
        /// </summary>
        public async Task<bool> ExecuteGiftCardPaymentAsync(string giftCardNumber, decimal amount, long orderId, string orderNumber, long customerId = 0, string customerFullName = "")
        {
            if (App.CentralizedGiftCardSystem)
            {
                return await ExecuteCenttralizedGiftCardPaymentAsync(giftCardNumber, amount, orderId, orderNumber, customerId, customerFullName);
            }
            else
            {
                return await ExecutePrivateGiftCardPaymentAsync(giftCardNumber, amount, orderId, orderNumber, customerId, customerFullName);
            }
        }

        /// <summary>
        /// Redeems first and touches the order only if the redeem reports success; on failure the
        /// order and amounts stay unchanged so the cashier can try again.
        /// </summary>
        public async Task ExecutePayment(string cardNumber, decimal amount)
        {
            IsBusy = true;
            var redeemSuccess = await ExecuteGiftCardPaymentAsync(cardNumber, amount, MySaleOrder.Id, MySaleOrder.OrderNumber, MySaleOrder.CustomerId, MySaleOrder.CustomerFullName);
            if (redeemSuccess)
            {
                // The difference between the displayed PaymentAmount and the amount actually
                // redeemed is taken out of the tip, with a floor of 0. With base 20 and tip 5,
                // PaymentAmount is 25. Redeeming 22 gives tipChange 3 and tip 2, redeeming 18
                // gives tip 0, and redeeming 27 gives tipChange -2 and tip 7.
                var tipChange = PaymentAmount - amount;
                if (tipChange != 0)
                {
                    TipAmount = TipAmount - tipChange > 0 ? TipAmount - tipChange : 0;
                }
                await ApplyPaymentToOrderAsync(MySaleOrder, cardNumber, amount, TipAmount);
                toast.LongToast(string.Format(" Card#: {0} redeem {1:c}", cardNumber, amount));
                // Through the BaseAmount setter, this makes PaymentAmount equal to the remaining
                // TipAmount.
                BaseAmount = 0;
                ReturnToCheckoutScreen.Invoke();
            }
            else
            {
                toast.LongToast("Card redeem failed. Please try again");
            }
            IsBusy = false;
        }

        /// <summary>
        /// Builds a gift card Sale payment where the tender equals the amount and change is 0, with
        /// the card number as its reference. A failed post is only toasted and leaves apiResult
        /// empty, which sends the flow into the unconfirmed branch below.
        /// </summary>
        private async Task ApplyPaymentToOrderAsync(SaleOrderDto saleOrder, string giftCardNumber, decimal paymentAmount, decimal tipAmount = 0)
        {
            IsBusy = true;
            var payment = new PaymentDto();
            payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            payment.UserTrace = App.TerminalUser.UserName;
            payment.OperatorId = App.TerminalUser.UserName;
            payment.OrderId = saleOrder.Id;
            payment.LocalOrderId = saleOrder.LocalId;
            payment.Amount = paymentAmount;
            payment.Gratuity = tipAmount;
            payment.Tender = paymentAmount;
            payment.Change = 0;
            payment.InvoiceNo = saleOrder.OrderNumber;
            payment.PaymentMethod = "GiftCard";
            payment.PaymentType = "Sale";
            payment.Ref = giftCardNumber;
            payment.ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
            payment.ServerTime = DateTime.Now.ToString("hh:mm:ss tt");
            payment.Time = DateTime.Now.ToString();
            var api = new PrinozoApi<PaymentDto>();
            var apiResult = string.Empty;
            try
            {
                apiResult = await api.PostAsync("payments", payment);
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Unable to connect store server: " + ex.Message);
            }

            var message = string.Empty;
            // The payment is added to the local order and PaidAmount is increased whether or not
            // the server accepted it.
            saleOrder.Payments.Add(payment);
            saleOrder.PaidAmount += payment.Amount;
            // The server is taken to have accepted the payment only when its reply text contains
            // the order number. The quotes are stripped from that reply before it is shown in the
            // toast.
            if (!string.IsNullOrEmpty(apiResult) && apiResult.Contains(saleOrder.OrderNumber))
            {
                toast.ShortToast(string.Format(" Order {0} received payment {1:c}", apiResult.Replace("\"", ""), payment.Amount));
                var paidOrderDto = await PrintReceipt(saleOrder, payment);

                if (paidOrderDto != null)
                {
                    DisplaySendReceiptConfirm.Invoke(paidOrderDto, payment, paidOrderDto.CustomerEmailAddress, paidOrderDto.CustomerPhone);
                }

                // Printing kitchen after payment received in quick service / Kiosk mode
                if (App.AppFunction.Equals("KIOSK") || App.BusinessType.Contains("QuickService"))
                {
                    await PrintKitchen(saleOrder);
                }
            }
            else
            {
                // Even without server confirmation a receipt is printed, the submit button is
                // re-enabled and the page goes back to checkout, with the server's reply appended
                // to the toast.
                await PrintReceipt(saleOrder, payment);
                message = apiResult != null ? apiResult : string.Empty;
                IsSubmitButtonEnabled = true;
                var msg = "Order #" + saleOrder.OrderNumber + $"{Environment.NewLine}Amount: {payment.Amount:c}" + Environment.NewLine + message;
                toast.ShortToast(msg);
                ReturnToCheckoutScreen.Invoke();
            }
            // The 1.5 second pause lets the toasts and printing settle before IsBusy clears and
            // the display switches to the thank-you screen.
            await Task.Delay(1500);
            IsBusy = false;
            ShowVFDThankYou();
            // The SMS receipt is sent only when the order's BalanceDue is below one cent.
            if (saleOrder.BalanceDue < 0.01m)
            {
                await SendCloudSmsReceiptAsync(saleOrder);
            }
        }

        /// <summary>
        /// Follows the same display rules as ShowVFD: Elo on its own, then POSX or else HPCFD, this
        /// time with a check-mark image and no amount.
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
                var HPCFDdata = new HPCFDdata();
                HPCFDdata.ScreenName = "Payment";
                HPCFDdata.CompanyName = App.BusinessName;
                HPCFDdata.ImageUrl = CFDEnum.CheckMark.ToString();
                HPCFDdata.Name = "THANK YOU\n\n";
                HPCFDdata.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                HPCFDService.PrintHPCDF(HPCFDdata);
            }
        }

        /// <summary>
        /// Does nothing when no kitchen printer address is set. The order returned by the print
        /// call replaces the local reference before being stamped and put to the server, and a
        /// failed put only produces a toast.
        /// </summary>
        private async Task PrintKitchen(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
            {
                saleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, saleOrder, App.KitchenPrinterSmallFont);
                try
                {
                    saleOrder.LastUpdate = DateTime.Now;
                    var api1 = new PrinozoApi<SaleOrderDto>();
                    await api1.PutAsync("saleorders", saleOrder);
                }
                catch
                {
                    deviceInfo.LongToast("Order #" + saleOrder.OrderNumber + " has an updating issue");
                }
            }
        }

        /// <summary>
        /// Sends the order to every configured output in turn, so several printers can fire for one
        /// payment. Returns the order as returned by the kitchen print when a kitchen printer is
        /// set, otherwise the same order passed in.
        /// </summary>
        private async Task<SaleOrderDto> PrintReceipt(SaleOrderDto saleOrder, PaymentDto payment)
        {
            var paidOrderDto = saleOrder;

            if (paidOrderDto != null)
            {
                if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    paidOrderDto = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, paidOrderDto, App.KitchenPrinterSmallFont);
                }

                if (App.UsePOSX)
                {
                    await PrinozoPrintService.PosxPrintPaidReceiptAsync(paidOrderDto);
                }

                if (App.UseEloPaypoint)
                {
                    // Elo receipt errors, including those from the Star mPOP print, are swallowed
                    // so the other printers still run.
                    try
                    {
                        DependencyService.Get<IEloPaypointService>().PrintPaidReceipt(paidOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                        await PrintCashReceiptOnStarMPOP(paidOrderDto, payment);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                {
                    await paymentService.PrintCustomerReceipt(paidOrderDto);
                }

                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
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

                if (App.UseInternalPrinter)
                {
                    await InternalPrintService.PrintPaidReceiptAsync(paidOrderDto);
                }
                // On PAX terminals a redeem receipt is built and printed on the terminal itself.
                // Its errors, including a failed balance lookup, are shown as a toast.
                if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX
                    || App.TerminalType == PaymentTerminalType.Pax_E_Series)
                {
                    try
                    {
                        await PrintGiftCardReceiptOnTerminal(saleOrder, payment);
                    }
                    catch (Exception ex)
                    {
                        deviceInfo.LongToast("Terminal unable to print: " + ex.Message);
                    }
                }
                // PRINOZO merchant receipt for salon
                if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
                {
                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                    {
                        await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, paidOrderDto, true);
                    }
                    else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                    {
                        await paymentService.PrintTechReceipt(paidOrderDto);
                    }
                }
            }
            return paidOrderDto;
        }

        /// <summary>
        /// A reply without an order number gives null. A null reply throws on the property access
        /// and falls into the catch, which clears IsBusy, shows a toast and also returns null.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                var api = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                var order = await api.GetAsync(string.Format("saleorders/{0}", orderId));
                IsBusy = false;

                if (order.OrderNumber != null)
                {
                    return order;
                }
                return null;
            }
            catch
            {
                IsBusy = false;
                toast.ShortToast("Unable to load the specific sale order");
                return null;
            }
        }

        public async Task PrintCashReceiptOnStarMPOP(SaleOrderDto saleOrder, PaymentDto payment)
        {
            var blueStarService = new BlueStarPrintService();
            // Always prints in English on two-inch paper, titled RECEIPT.
            await blueStarService.PrintCashReceiptAsync(saleOrder, "RECEIPT", payment, Peripherals.LanguageIndex.English, Peripherals.PaperSizeIndex.TwoInch);
        }

        internal async Task PrintGiftCardReceiptOnTerminal(SaleOrderDto saleOrder, PaymentDto payment)
        {
            // The balance is read after the redeem has run, so it shows what is left on the card.
            var balance = await GetGiftCardBalanceAsync(payment.Ref);
            var printRequest = new PrintTextRequest();
            // Each line's text starts with a \C or \L marker, and item and total lines carry a \R
            // marker before the amount. The markers are passed to paymentService.PrintText as part
            // of the text.
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessName });
            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessAddress });
            }
            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessCityState });
            }
            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessPhone });
            }
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\CREDEEM RECEIPT\n" });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\LOrder#: " + saleOrder.ShortOrderNumber });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = $"\\LDate: {saleOrder.OrderDate:d}" });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "" });
            foreach (var item in saleOrder.SaleOrderItems)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\L{item.Quantity} {item.Name}\\R{item.SubtotalBeforeTax:c}" });

                // Null modifiers still print as a bullet with an empty name.
                foreach (var m in item.Modifiers)
                {
                    printRequest.PrintData.PrintLines.Add(new PrintLine { content = " * " + m?.Name });
                }
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = Environment.NewLine ?? "" });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSubtotal:\\R{saleOrder.SubtotalBeforeTax:c}" });
            if (saleOrder.SaleTax > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSales Tax:\\R{saleOrder.SaleTax:c}" });
            }
            if (payment.Gratuity > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTips:\\R{payment.Gratuity:c}" });
            }
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LGRAND TOTAL:\\R{saleOrder.GrandTotal:c}" });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LGIFT CARD REDEEM:\\R{payment.Amount:c}" });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LYour card balance:\\R{balance:c}" });
            // The amount due line appears only when the balance due is larger than this payment.
            if (saleOrder.BalanceDue - payment.Amount > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = $"\\LAMOUNT DUE:\\R{saleOrder.BalanceDue:c}" });
            }
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\CThank you for your business" });
            printRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\n\n\n" });
            // Terminal print errors are ignored here, so only a failed balance lookup reaches the
            // caller's catch.
            try
            {
                await paymentService.PrintText(printRequest);
            }
            catch { }
        }

        #region Properties
        public SaleOrderDto MySaleOrder
        {
            get { return mySaleOrder; }
            set { SetProperty(ref mySaleOrder, value, nameof(MySaleOrder)); }
        }

        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value, nameof(SaleOrderItems)); }
        }

        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value, nameof(IsSubmitButtonEnabled)); }
        }

        /// <summary>
        /// Every change is echoed to the Elo customer display, even when App.UseEloPaypoint is off.
        /// </summary>
        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set
            {
                SetProperty(ref paymentAmount, value, nameof(PaymentAmount));
                eloPaypoint.ShowCustomerDisplay("Payment amount:", $"{PaymentAmount:c}");
            }
        }

        /// <summary>
        /// Setting the base recomputes PaymentAmount as base plus tip; for example, a base of 20
        /// with a tip of 3 gives 23.
        /// </summary>
        public decimal BaseAmount
        {
            get { return baseAmount; }
            set
            {
                SetProperty(ref baseAmount, value, nameof(BaseAmount));
                PaymentAmount = BaseAmount + TipAmount;
                eloPaypoint.ShowCustomerDisplay("Payment amount:", $"{PaymentAmount:c}");
            }
        }

        /// <summary>
        /// Works like BaseAmount, so setting either field keeps PaymentAmount equal to the sum of
        /// the two.
        /// </summary>
        public decimal TipAmount
        {
            get { return tipAmount; }
            set
            {
                SetProperty(ref tipAmount, value, nameof(TipAmount));
                PaymentAmount = BaseAmount + TipAmount;
                eloPaypoint.ShowCustomerDisplay("Payment amount:", $"{PaymentAmount:c}");
            }
        }

        private SaleOrderDto mySaleOrder;
        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        private bool isSubmitButtonEnabled;
        private decimal paymentAmount;
        private decimal baseAmount;
        private decimal tipAmount;
        #endregion

        /// <summary>
        /// Runs only when the order has a phone number and cloud SMS is on. Brackets, spaces and
        /// dashes are removed, so "(555) 123-4567" becomes "5551234567". The order number travels
        /// in the query string, and the server's reply is shown as a toast.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                var smsDto = new SmsMessageDto();
                smsDto.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                smsDto.MessageBody = $"{App.BusinessName}\n* {App.PromoMessage}";
                var api = new PrinozoApi<SmsMessageDto>();
                var result = await api.PostAsync($"SmsService?orderNumber={saleOrder.OrderNumber}", smsDto);
                deviceInfo.LongToast(result);
            }
        }

        /// <summary>
        /// Returns false without posting when authentication fails. The transaction stores the
        /// amount as a negative Redeem against the order number, and the customer id is cast to
        /// int.
        /// </summary>
        private async Task<bool> ExecuteCenttralizedGiftCardPaymentAsync(string giftCardNumber, decimal amount, long orderId, string orderNumber, long customerId, string customerFullName)
        {
            using (var gcSrv = new PrinozoGiftCard.PrinozoGiftCardService())
            {
                if (await gcSrv.AuthenticateAsync() == false)
                {
                    return false;
                }
                var gt = new PrinozoGiftCard.GiftCardTran();
                gt.CardNumber = giftCardNumber;
                // The stored amount is negative, so the toast negates it again; a redeem of 10
                // shows as -$10.00 beside the card's new balance.
                gt.Amount = -amount;
                gt.GiftCardTransType = "Redeem";
                gt.GiftCardRefType = "SaleOrder";
                gt.Ref = orderNumber;
                gt.CustomerName = customerFullName;
                gt.CustomerId = (int)customerId;
                gt.Time = DateTime.UtcNow;
                try
                {
                    var g = await gcSrv.PostGiftCardTransactiondAsync(gt);
                    if (g != null)
                    {
                        toast.ShortToast($"card #{g.CardNumber} redeemed {-amount:c}; balance {g.Balance:c}");
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    toast.ShortToast(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Posts a list holding one card with a single negative Redeem transaction that refers to
        /// the order by id, with the order number kept in the note.
        /// </summary>
        private async Task<bool> ExecutePrivateGiftCardPaymentAsync(string giftCardNumber, decimal amount, long orderId, string orderNumber, long customerId = 0, string customerFullName = "")
        {
            var api = new PrinozoApi<List<GiftCardDto>>();
            var newGiftCards = new List<GiftCardDto>();
            var newGiftCard = new GiftCardDto() { CardNumber = giftCardNumber, LastUseTime = DateTime.Now };
            newGiftCard.Transactions.Add(new GiftCardTranDto()
            {
                CardNumber = newGiftCard.CardNumber,
                Amount = -amount,
                GiftCardTransType = "Redeem",
                GiftCardRefType = "SaleOrder",
                RefId = orderId,
                Ref = orderId.ToString(),
                CustomerId = customerId,
                CustomerName = customerFullName,
                Note = orderNumber,
                Time = DateTime.Now
            });
            newGiftCards.Add(newGiftCard);

            try
            {
                IsBusy = true;
                var returnValue = await api.PostAsync("GiftCards", newGiftCards);
                IsBusy = false;
                // Success is judged by the reply containing "complete" in any letter case; any
                // other reply or an exception gives false.
                if (returnValue.ToLower().Contains("complete"))//contain ApiComplete string
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
