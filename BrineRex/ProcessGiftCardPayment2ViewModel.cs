/*
 * Charges part or all of a sale order's balance to a gift card and records it as a payment on the
 * order. The card is redeemed either through a central gift card service or through the store's
 * own API. The view passes a card number and amount to ExecutePayment. That method redeems the
 * card, adjusts the tip by any gap between that amount and PaymentAmount, and calls
 * ApplyPaymentToOrderAsync, which appends the payment, saves the order locally, prints receipts,
 * updates customer displays and sends an SMS receipt. App settings pick the display, printer and
 * terminal paths at each step, and the BaseAmount and TipAmount setters keep PaymentAmount equal
 * to their sum.
 */
namespace BrineRex
{
    using Autofac;
    using DtoModels;
    using PrinozoGiftCard;
    using Helpers;
    using Interfaces;
    using Models;
    using Payment;
    using Peripherals;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class ProcessGiftCardPayment2ViewModel : BaseViewModel
    {
        public Action ReturnToPreviousPage;
        /// <summary>
        /// Invoked without a null check after every successful redeem, so the view must assign it
        /// before ExecutePayment runs.
        /// </summary>
        public Action ReturnToCheckoutScreen;
        public Action<decimal> ConfirmGiftcardBalance;
        /// <summary>
        /// Receives the order, the new payment and the customer's email and phone. It is called
        /// without a null check whenever PrintReceipt returns an order.
        /// </summary>
        public Action<SaleOrderDto, PaymentDto, string, string> DisplaySendReceiptConfirm;

        public IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IStarMicronicService star;
        /// <summary>
        /// Resolves the same IDeviceInfo dependency as deviceInfo; both are used here for toasts.
        /// </summary>
        private readonly IDeviceInfo toast;

        internal ICardPayment paymentService;
        PrinozoDatabase sqliteDatabase;
        PrinozoGiftCardService gcSrv;

        SaleOrderDto mySaleOrder;
        ObservableCollection<SaleOrderItemDto> saleOrderItems;
        bool isSubmitButtonEnabled;
        decimal paymentAmount;
        decimal baseAmount;
        decimal tipAmount;
        
        /// <summary>
        /// eloPaypoint is resolved before BaseAmount is set because the BaseAmount setter writes to
        /// the Elo display through it.
        /// </summary>
        public ProcessGiftCardPayment2ViewModel(SaleOrderDto saleOrder)
        {
            sqliteDatabase = new PrinozoDatabase();
            gcSrv = new PrinozoGiftCardService();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            star = DependencyService.Get<IStarMicronicService>();
            toast = DependencyService.Get<IDeviceInfo>();

            Title = "* GIFT CARD PAYMENT";
            MySaleOrder = saleOrder;
            IsSubmitButtonEnabled = true;
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(MySaleOrder.SaleOrderItems);
            // Decimal Math.Round uses banker's rounding by default, so 12.345 becomes 12.34 and
            // 12.355 becomes 12.36. The setter also recomputes PaymentAmount with the current tip,
            // which is zero at this point.
            BaseAmount = Math.Round(MySaleOrder.BalanceDue, 2);

            ShowVFD(saleOrder);
        }

        /// <summary>
        /// The Elo and POSX checks are independent, so both displays can show the total. The HP
        /// display is used whenever POSX is off, including on an Elo setup.
        /// </summary>
        private void ShowVFD(SaleOrderDto saleOrder)
        {
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Total:", string.Format("{0:c}", saleOrder.BalanceDue));
            }

            if (App.UsePOSX)
            {
                VFDService.Print("Total:", string.Format("{0:c}", saleOrder.BalanceDue));

                var vfdData = new VFDdata();
                vfdData.type = "text";
                vfdData.title = "Gift card payment";
                vfdData.content = string.Format("{0:c}", saleOrder.BalanceDue);
                VFDService.PrintViceLCD(vfdData);
            }
            else
            {
                var hpCFDVFDdata = new HPCFDdata();
                hpCFDVFDdata.ScreenName = "Payment";
                hpCFDVFDdata.CompanyName = App.BusinessName;
                hpCFDVFDdata.ImageUrl = CFDEnum.PrinozoQR.ToString();
                hpCFDVFDdata.Name = "GIFTCARD PAYMENT";
                hpCFDVFDdata.Amount = saleOrder.BalanceDue;
                // The QR payload is the store key followed by today's date in the current
                // culture's default format.
                hpCFDVFDdata.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                HPCFDService.PrintHPCDF(hpCFDVFDdata);
            }
        }

        #region [ CENTRALIZED GIFT CARD / DIRECT POST TO SERVER ]

        /// <summary>
        /// Returns zero when the lookup finds no card, so callers cannot tell an unknown card from
        /// an empty one. The CentralizedGiftCardSystem switch matches the one used for redeems, so
        /// the balance comes from the same system that was charged.
        /// </summary>
        public async Task<decimal> GetGiftCardBalanceAsync(string giftCardNumber)
        {
            if (App.CentralizedGiftCardSystem)
            {
                IsBusy = true;
                var giftCard = await gcSrv.GetGiftCardBalanceAsync(giftCardNumber);
                IsBusy = false;

                if (giftCard != null)
                {
                    return giftCard.Balance;
                }
                else
                {
                    return default(decimal);
                }
               
            }
            else
            {
                var prinozoApi = new PrinozoApi<GiftCardDto>();
                IsBusy = true;
                var giftCard = await prinozoApi.GetAsync("GiftCards/" + giftCardNumber);
                IsBusy = false;

                // A result with no CardNumber counts as card not found.
                if (giftCard.CardNumber != null)
                {
                    return giftCard.CurrentBalance;
                }
                else
                {
                    return default(decimal);
                }
            }
           
        }


        /// <summary>
        /// Returns true only when the chosen system reports the redeem as accepted. Callers treat
        /// false as no charge and leave the order unchanged.
        /// </summary>
        public async Task<bool> ExecuteGiftCardPaymentAsync(string giftCardNumber, decimal amount, long orderId, string orderNumber,
            long customerId = 0, string customerFullName="")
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

        private async Task<bool> ExecuteCenttralizedGiftCardPaymentAsync(string giftCardNumber, decimal amount, long orderId, string orderNumber,
            long customerId, string customerFullName)
        {
            // Nothing is posted unless authentication succeeds.
            var authenticated = await gcSrv.AuthenticateAsync();
            if (!authenticated)
            {
                return false;
            }

            // The central transaction carries the amount as a positive value of type Redeem, while
            // the private path posts the same redeem as a negative amount. Only the order id is
            // sent as the reference; orderNumber is not used on this path.
            var giftCardTran = new GiftCardTran()
            {
                CardNumber = giftCardNumber,
                Amount = amount,
                GiftCardTransType = "Redeem",
                GiftCardRefType = "SaleOrder",
                Ref = orderId.ToString(),
                CustomerName = customerFullName,
                CustomerId = (int)customerId,
                Time = DateTime.UtcNow
            };

            try
            {
                var postResult = await gcSrv.PostGiftCardTransactiondAsync(giftCardTran);
                if (postResult != null)
                {
                    // Shows the balance the service returns after the redeem.
                    toast.ShortToast(string.Format("card #{0} balance {1:c}", postResult.CardNumber, postResult.Balance));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Service errors are shown to the user and reported as a failed redeem.
                toast.ShortToast(ex.Message);
                return false;
            }
        }

        private async Task<bool> ExecutePrivateGiftCardPaymentAsync(string giftCardNumber, decimal amount, long orderId, string orderNumber,
            long customerId = 0, string customerFullName = "")
        {
            var prinozoApi = new PrinozoApi<List<GiftCardDto>>();
            var updatingGcList = new List<GiftCardDto>();

            // Posts a one-card list holding one Redeem transaction. For example, redeeming 15.00
            // posts an amount of -15.00, with the order number as the note.
            var updatingGC = new GiftCardDto()
            {
                CardNumber = giftCardNumber,
                LastUseTime = DateTime.Now
            };

            updatingGC.Transactions.Add(new GiftCardTranDto()
            {
                CardNumber = updatingGC.CardNumber,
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
            updatingGcList.Add(updatingGC);

            try
            {
                IsBusy = true;
                var postResult = await prinozoApi.PostAsync("GiftCards", updatingGcList);
                IsBusy = false;

                // Success is judged only by the reply text. Any reply containing "complete" in any
                // letter case counts as success.
                if (postResult.ToLower().Contains("complete"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception becomes a plain false, and its message is not shown.
                return false;
            }

        }
        #endregion

        /// <summary>
        /// Redeems the card, records the payment, and posts the order once its balance is settled.
        /// </summary>
        public async Task ExecutePayment(string cardNumber, decimal amount)
        {
            IsBusy = true;

            var success = await ExecuteGiftCardPaymentAsync(cardNumber, amount, mySaleOrder.Id, mySaleOrder.OrderNumber, mySaleOrder.CustomerId, mySaleOrder.CustomerFullName);
            if (success)
            {
                // The gap between what the customer was asked to pay and what was redeemed comes
                // out of the tip. For example, BaseAmount 20 and TipAmount 5 give PaymentAmount
                // 25; redeeming 22 gives a gap of 3 and a tip of 2.
                var changeAmount = PaymentAmount - amount;
               
                if (changeAmount !=0)
                {
                    // The tip is floored at zero. With a 5.00 tip and a redeem of 18 against 25,
                    // the gap is 7, so 5 - 7 = -2 and the tip becomes 0. A redeem above
                    // PaymentAmount makes the gap negative and raises the tip, so 27 against 25
                    // gives a tip of 7.
                    TipAmount = TipAmount - changeAmount > 0 ? TipAmount - changeAmount : 0;
                }

                await ApplyPaymentToOrderAsync(cardNumber, amount, TipAmount);

                toast.LongToast(string.Format(" Card#: {0} redeem {1:c}", cardNumber, amount));
                // Zeroing BaseAmount recomputes PaymentAmount as the tip alone.
                BaseAmount = 0;
                ReturnToCheckoutScreen();
            }
            else
            {
                toast.LongToast("Card redeem failed. Please try again");
            }

            // Runs whether or not the redeem succeeded. Once less than one cent is due, the order
            // is posted to the server and saved locally.
            if (MySaleOrder.BalanceDue < 0.01M)
            {
                // Kitchen tickets are sent here only for kiosk or quick-service setups when this
                // redeem did not go through; a successful redeem prints them from the receipt path.
                if (!success && (App.AppFunction.Equals("KIOSK") ||
                  App.BusinessType.Contains("QuickService"))
                  )
                {
                    await PrintKitchen(MySaleOrder);
                }

                var postApi = new PrinozoApi<SaleOrderDto>();
                var postOrderNumber = await postApi.PostAsync("saleorders", MySaleOrder);
                // The server's reply is used as the order number with quote characters removed, so
                // "\"A1001\"" becomes A1001.
                MySaleOrder.OrderNumber = postOrderNumber.Replace("\"", "");
                sqliteDatabase.UpdateSaleOrder(MySaleOrder, true);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Adds the payment to the order, saves it, then prints, prompts for a receipt, thanks the
        /// customer and sends the SMS, in that order.
        /// </summary>
        private async Task ApplyPaymentToOrderAsync(string giftCardNumber, decimal paymentAmount, decimal tipAmount=0)
        {
            IsBusy = true;

            var payment = new PaymentDto();
            payment.TerminalId = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            payment.UserTrace = App.TerminalUser.UserName;
            payment.OperatorId = App.TerminalUser.UserName;
            payment.OrderId = MySaleOrder.Id;
            payment.LocalOrderId = MySaleOrder.LocalId;
            // Amount is the redeemed sum and Gratuity records the tip part of it separately.
            // PaidAmount grows by Amount only.
            payment.Amount = paymentAmount;
            payment.Gratuity = tipAmount;
            // Tender equals the amount and Change is zero because the card is charged exactly the
            // amount.
            payment.Tender = paymentAmount;
            payment.Change = 0;
            payment.InvoiceNo = MySaleOrder.OrderNumber;
            payment.PaymentMethod = "GiftCard";
            payment.PaymentType = "Sale";
            payment.Ref = giftCardNumber;
            // ServerDate is month/day/year, and ServerTime uses a 12-hour clock with an AM/PM
            // marker. Time uses the current culture's default format.
            payment.ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy");
            payment.ServerTime = DateTime.Now.ToString("hh:mm:ss tt");
            payment.Time = DateTime.Now.ToString();

            // If adding or saving throws, the error is toasted and printing still goes ahead.
            try
            {
                MySaleOrder.Payments.Add(payment);
                MySaleOrder.PaidAmount += payment.Amount;

                sqliteDatabase.UpdateSaleOrder(MySaleOrder, false);
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Unable to apply payment: " + ex.Message);
            }

            toast.ShortToast(string.Format(" received payment {0:c}", payment.Amount));
            // PrintReceipt returns the order it was given, or the one returned by kitchen
            // printing. The send-receipt prompt therefore appears after partial payments as well
            // as full ones.
            var paidOrder = await PrintReceipt(MySaleOrder, payment);
            if (paidOrder != null)
            {
                DisplaySendReceiptConfirm(paidOrder, payment, paidOrder.CustomerEmailAddress, paidOrder.CustomerPhone);
            }

            // Waits half a second before clearing IsBusy and switching the displays to the
            // thank-you screen.
            await Task.Delay(500);
            IsBusy = false;

            ShowVFDThankYou();
            await SendCloudSmsReceiptAsync(paidOrder);
        }

        /// <summary>
        /// Uses the same display choices as ShowVFD: Elo and POSX independently, and the HP display
        /// whenever POSX is off.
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
                var vfdData = new VFDdata()
                {
                    type = "text",
                    title = "Thank you",
                    content = ""
                };
                VFDService.PrintViceLCD(vfdData);
            }
            else
            {
                var hpCFDVFDdata = new HPCFDdata();
                hpCFDVFDdata.ScreenName = "Payment";
                hpCFDVFDdata.CompanyName = App.BusinessName;
                hpCFDVFDdata.ImageUrl = CFDEnum.CheckMark.ToString();
                hpCFDVFDdata.Name = "THANK YOU\n\n";
                hpCFDVFDdata.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);
                HPCFDService.PrintHPCDF(hpCFDVFDdata);
            }
        }

        /// <summary>
        /// Prints only when a kitchen printer address is configured.
        /// </summary>
        private async Task PrintKitchen(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
            {
                saleOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, saleOrder, App.KitchenPrinterSmallFont);
            }
        }

        /// <summary>
        /// Prints only when less than one cent is still due; otherwise it returns the order
        /// unprinted. Each enabled printer runs in turn, so one order can print on several devices.
        /// </summary>
        private async Task<SaleOrderDto> PrintReceipt(SaleOrderDto saleOrder, PaymentDto payment)
        {
            var paidOrderDto = saleOrder;
            if (paidOrderDto != null && paidOrderDto.BalanceDue < 0.01M)
            {
                if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    // Later printers receive the order returned by kitchen printing.
                    paidOrderDto = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, paidOrderDto, App.KitchenPrinterSmallFont);
                }

                if (App.UsePOSX)
                {
                    try
                    {
                        // POSX and Elo failures are ignored so the remaining printers still run.
                        await PrinozoPrintService.PosxPrintPaidReceiptAsync(paidOrderDto);
                    }
                    catch
                    {

                    }
                }

                if (App.UseEloPaypoint)
                {
                    try
                    {
                        var eloService = DependencyService.Get<IEloPaypointService>();
                        eloService.PrintPaidReceipt(paidOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);

                        // On an Elo setup the Star mPOP cash receipt is printed after the Elo
                        // receipt, inside the same ignored-error block.
                        await this.PrintCashReceiptOnStarMPOP(paidOrderDto, payment);
                    }
                    catch
                    {

                    }
                }

                if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                {
                    await paymentService.PrintCustomerReceipt(paidOrderDto);
                }


                // The network receipt printer needs both an address and the merchant-receipt
                // setting.
                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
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

                // Pax terminals print a redeem slip that includes a fresh balance lookup. Failures
                // are toasted rather than stopping the flow.
                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                    App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                    App.TerminalType == PaymentTerminalType.Pax_E_Series
                    )
                {
                    try
                    {
                        await this.PrintGiftCardReceiptOnTerminal(saleOrder, payment);
                    }
                    catch (Exception ex)
                    {
                        deviceInfo.LongToast("Terminal unable to print: " + ex.Message);
                    }
                }

                // Salon technician receipts go to the network printer when it is enabled, and
                // otherwise to a Dejavoo Vega terminal.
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
        /// Returns null both when the server sends an order without an OrderNumber and when the
        /// call throws; in the second case the user also sees a toast.
        /// </summary>
        async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                var prinozoApi = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                var order = await prinozoApi.GetAsync(string.Format("saleorders/{0}", orderId));
                IsBusy = false;

                if (order.OrderNumber != null)
                {
                    return order;
                }
                else
                {
                    return null;
                }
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
            // This local instance hides the star field, so printing uses a new
            // BlueStarPrintService on two-inch paper in English.
            var star = new BlueStarPrintService();
            await star.PrintCashReceiptAsync(saleOrder, "RECEIPT", payment, LanguageIndex.English, PaperSizeIndex.TwoInch);
        }

        internal async Task PrintGiftCardReceiptOnTerminal(SaleOrderDto saleOrder, PaymentDto paymentDto)
        {
            // The balance is looked up after the redeem has been posted, so the slip shows
            // whatever balance the gift card system reports at that moment.
            var cardBalance = await GetGiftCardBalanceAsync(paymentDto.Ref);

            // Lines carry the escape markers the terminal's text printing takes. Amount lines pair
            // a \L label segment with a \R value segment.
            var printRequest = new PrintTextRequest();
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessName });
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessAddress });
            }

            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessCityState });
            }

            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.BusinessPhone });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\CREDEEM RECEIPT\n" });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\LOrder#: " + saleOrder.ShortOrderNumber });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LDate: {0:d}", saleOrder.OrderDate) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "" });

            foreach (var item in saleOrder.SaleOrderItems)
            {
                // Each item prints its quantity, name and pre-tax subtotal, then one line per
                // modifier, then a blank line.
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\L{0} {1}\\R{2:c}", item.Quantity, item.Name, item.SubtotalBeforeTax) });

                foreach (var modifier in item.Modifiers)
                {
                    printRequest.PrintData.PrintLines.Add(new PrintLine { content = " * " + modifier.Name });
                }

                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("{0}", Environment.NewLine) });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LSubtotal:\\R{0:c}", saleOrder.SubtotalBeforeTax) });

            // Tax and tip lines appear only when they are above zero.
            if (saleOrder.SaleTax > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LSales Tax:\\R{0:c}", saleOrder.SaleTax) });
            }

            if (paymentDto.Gratuity > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LTips:\\R{0:c}", paymentDto.Gratuity) });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LGRAND TOTAL:\\R{0:c}", saleOrder.GrandTotal) });

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LGIFT CARD REDEEM:\\R{0:c}", paymentDto.Amount) });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LYour card balance:\\R{0:c}", cardBalance) });

            if ((saleOrder.BalanceDue - paymentDto.Amount) > 0)
            {
                printRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("\\LAMOUNT DUE:\\R{0}", saleOrder.BalanceDue) });
            }

            printRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\\C" + App.TerminalName });
         


            printRequest.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });
            
            try
            {
                // Terminal print errors are ignored.
                await paymentService.PrintText(printRequest);
            }
            catch
            {

            }
        }

        #region [ PROPERTIES ]

        public SaleOrderDto MySaleOrder
        {
            get { return mySaleOrder; }
            set { SetProperty(ref mySaleOrder, value); }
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
        /// Setting this directly also updates the Elo display. The next change to BaseAmount or
        /// TipAmount overwrites the value.
        /// </summary>
        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set
            {

                SetProperty(ref paymentAmount, value);
                eloPaypoint.ShowCustomerDisplay("Payment amount:", string.Format("{0:c}", PaymentAmount));
            }
        }

        public decimal BaseAmount
        {
            get { return baseAmount; }
            set
            {
                SetProperty(ref baseAmount, value);
                // Keeps PaymentAmount equal to base plus tip, so a base of 20 with a tip of 3
                // gives 23. The display is written twice, once here and once in the PaymentAmount
                // setter.
                PaymentAmount = this.BaseAmount + this.TipAmount;
                eloPaypoint.ShowCustomerDisplay("Payment amount:", string.Format("{0:c}", PaymentAmount));
            }
        }

        public decimal TipAmount
        {
            get { return tipAmount; }
            set
            {
                SetProperty(ref tipAmount, value);
                // Setting the tip, as ExecutePayment does, recomputes PaymentAmount in the same
                // way.
                PaymentAmount = this.BaseAmount + this.TipAmount;
                eloPaypoint.ShowCustomerDisplay("Payment amount:", string.Format("{0:c}", PaymentAmount));
            }
        }


        #endregion

        /// <summary>
        /// Sends only when the order has a phone number and cloud SMS is enabled.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                var message = new SmsMessageDto();
                // Strips parentheses, spaces and dashes, so "(555) 010-2000" becomes 5550102000.
                message.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                // The body holds the business name and the promo message. The order number goes in
                // the query string so the server can link the message to the order.
                message.MessageBody = $"{App.BusinessName}" + $"\n* {App.PromoMessage}";

                var prinozoApi = new PrinozoApi<SmsMessageDto>();
                var result = await prinozoApi.PostAsync("SmsService?orderNumber=" + saleOrder.OrderNumber, message);
                // The server's reply text is shown to the user as is.
                deviceInfo.LongToast(result);
            }

        }
    }
}
