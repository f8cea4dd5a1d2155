/*
 * Pays part or all of a sale order's balance with customer reward points, at 100 points per
 * currency unit. The points the user types set RedeemAmount and PaymentAmount; these, with the
 * customer id and the balance due, decide whether ProcessPaymentCommand can run. When the command
 * runs, it checks the customer's current points through the API, and ProcessPayment then records
 * the payment and saves the order locally. Once under a cent remains, the order is posted if it
 * has no number, and receipts go to each configured printer or terminal. ResetPaymentScreen then
 * either shows the remaining balance again or clears the screen and asks about sending a receipt.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Models;
using BrineRex.DtoModels;
using BrineRex.Helpers;

namespace BrineRex
{
    internal class ProcessRewardPayment2ViewModel : CartBaseViewModel
    {

        private readonly Interfaces.IDeviceInfo toast;


        /// <summary>
        /// Invoked by ResetPaymentScreen once the order is fully paid, with the finished order, its
        /// customer email and its customer phone.
        /// </summary>
        public Action<SaleOrderDto, string, string> DisplaySendReceiptConfirm;
        public Action<string> DisplayPaymentConfirm;
        public Action<string> DisplayRedeemPoints;
        public Action<string> DisplayNotification;
        public Action ReturnToCheckoutScreen;
        /// <summary>
        /// Platform services resolved in the constructor; the customer display and printing calls
        /// below go through them.
        /// </summary>
        public Interfaces.IDeviceInfo deviceInfo;
        public Interfaces.IEloPaypointService eloPaypoint;
        public Interfaces.IStarMicronicService star;

        /// <summary>
        /// Resolved from the container; used for printing on the payment terminal and for tech
        /// receipts.
        /// </summary>
        private Payment.ICardPayment paymentService;
        /// <summary>
        /// Local store where the order is saved after each payment and again after it receives an
        /// order number.
        /// </summary>
        private PrinozoDatabase sqliteDatabase;

        private SaleOrderDto mySaleOrder;
        public SaleOrderDto MySaleOrder
        {
            get { return mySaleOrder; }
            set { SetProperty(ref mySaleOrder, value); }
        }

        private ObservableCollection<SaleOrderItemDto> saleOrderItems;
        public ObservableCollection<SaleOrderItemDto> SaleOrderItems
        {
            get { return saleOrderItems; }
            set { SetProperty(ref saleOrderItems, value); }
        }

        /// <summary>
        /// The order passed in must not be null, because its items and BalanceDue are read right
        /// away.
        /// </summary>
        public ProcessRewardPayment2ViewModel(SaleOrderDto saleOrder)
        {
            sqliteDatabase = new PrinozoDatabase();
            paymentService = App.IoCContainer.Resolve<Payment.ICardPayment>();
            deviceInfo = DependencyService.Get<Interfaces.IDeviceInfo>();
            eloPaypoint = DependencyService.Get<Interfaces.IEloPaypointService>();
            star = DependencyService.Get<Interfaces.IStarMicronicService>();
            toast = DependencyService.Get<Interfaces.IDeviceInfo>();

            Title = "* REDEEM REWARDS";
            // The command and the display services must exist before BalanceDueAmount is assigned
            // below, because that setter calls ShowCustomerDisplay and ChangeCanExecute.
            ProcessPaymentCommand = new Command<string>(async (x) => await OnProcessPayment(x), CanProcessPayment);

            MySaleOrder = saleOrder;
            IsSubmitButtonEnabled = true;

            // Copies the order's items into a new collection, so adding to or removing from
            // SaleOrderItems does not change the order's own list.
            SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(MySaleOrder.SaleOrderItems);
            // Math.Round uses banker's rounding by default, so a balance of 12.345 is shown as
            // 12.34.
            BalanceDueAmount = Math.Round(MySaleOrder.BalanceDue, 2);
            ProcessPaymentCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Chooses between two cases: the order still owes money, or it is paid and the screen
        /// should be cleared.
        /// </summary>
        public void ResetPaymentScreen()
        {
            // The current order is captured first because the paid branch replaces MySaleOrder
            // with an empty order but still needs the finished order for the receipt prompt.
            var saleOrder = MySaleOrder;
            // A balance under one cent counts as paid, so a leftover of 0.004 goes to the
            // clear-and-prompt branch.
            if (saleOrder != null && saleOrder.BalanceDue >= 0.01M)
            {
                try
                {
                    MySaleOrder = saleOrder;
                    // Clears the entered amount so the next redemption starts from zero; setting
                    // RedeemPointsText to empty also sets PaymentAmount to zero.
                    RedeemAmount = decimal.Zero;
                    RedeemPointsText = string.Empty;
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(MySaleOrder.SaleOrderItems);
                    BalanceDueAmount = Math.Round(saleOrder.BalanceDue, 2);
                    ProcessPaymentCommand.ChangeCanExecute();
                    if (App.UseEloPaypoint)
                    {
                        eloPaypoint.ShowCustomerDisplay("Balance Due:", $"{BalanceDueAmount:c}");
                    }
                    if (App.UsePOSX)
                    {
                        VFDService.Print("Balance Due:", $"{BalanceDueAmount:c}");

                        var vfdData = new Helpers.VFDdata();
                        vfdData.type = "text";
                        vfdData.title = "Reward redeem";
                        vfdData.content = $"Due: {BalanceDueAmount:c}";
                        VFDService.PrintViceLCD(vfdData);
                    }
                    else
                    {
                        var hpcfdData = new Helpers.HPCFDdata();
                        hpcfdData.ScreenName = "Payment";
                        hpcfdData.CompanyName = App.BusinessName;
                        hpcfdData.ImageUrl = CFDEnum.PrinozoQR.ToString();
                        hpcfdData.Name = "REWARD REDEEM";
                        hpcfdData.Amount = BalanceDueAmount;
                        // The QR data is the store key followed by today's date in the current
                        // culture's default text form.
                        hpcfdData.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                        HPCFDService.PrintHPCDF(hpcfdData);
                    }
                }
                catch (Exception ex)
                {
                    // Errors while refreshing the displays are shown as a toast rather than
                    // thrown, so the screen stays usable.
                    deviceInfo.LongToast($"Reset payment with balance due: {ex.Message}");
                }
            } else
            {
                try
                {
                    // Starts a fresh empty order so that no command or display can act on the
                    // order that was just paid.
                    MySaleOrder = new SaleOrderDto();
                    SaleOrderItems = new ObservableCollection<SaleOrderItemDto>();
                    BalanceDueAmount = decimal.Zero;
                    RedeemPointsText = string.Empty;
                    // Resets the shared split-payment settings so the next order is not split.
                    App.SplitBy = 1;
                    App.SplittedPaymentAmount = default;
                    ProcessPaymentCommand.ChangeCanExecute();
                    eloPaypoint.ShowCustomerDisplay("Thank you", "Email/Text options");


                    VFDService.Print("Thank you", "Email/Text options");
                    VFDService.PrintViceLCD(new Helpers.VFDdata { type = "text", title = "Payment complete", content = "Email/Text options" });
                    // Passes the captured order, not MySaleOrder, because MySaleOrder now holds
                    // the empty replacement.
                    DisplaySendReceiptConfirm(saleOrder, saleOrder.CustomerEmailAddress, saleOrder.CustomerPhone);
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast($"Reset payment: {ex.Message}");
                }
            } 
        }

        /// <summary>
        /// All three conditions must hold: a known customer, a positive redeem amount and a
        /// positive balance due.
        /// </summary>
        private bool CanProcessPayment(object arg)
        {
            return MySaleOrder.CustomerId > 0 &&
                RedeemAmount > decimal.Zero &&
                BalanceDueAmount > decimal.Zero;
        }

        /// <summary>
        /// The paymentMethod argument is not passed on; ProcessPayment is always called with
        /// "Reward".
        /// </summary>
        private async Task OnProcessPayment(string paymentMethod)
        {
            if (MySaleOrder != null && MySaleOrder.CustomerId > 0)
            {
                IsBusy = true;
                deviceInfo.ShortToast("Checking current reward balance...");

                var api = new PrinozoApi<CustomerDto>();
                // Reads the customer's current points from the API instead of trusting a cached
                // value, because the balance may have changed elsewhere.
                var apiResult = await api.GetAsync($"customers?cid={MySaleOrder.CustomerId}");
                // Points needed are the redeem amount times 100; for example, a redeem amount of
                // 12.34 needs at least 1234 points.
                if (RedeemAmount * 100M <= apiResult.RewardPoints)
                {
                    deviceInfo.LongToast($"Redeem {RedeemAmount * 100M} points");
                    await ProcessPayment("Reward");
                } else
                {
                    // Math.Truncate drops any fractional points from the message, so 1233.7 is
                    // shown as 1233.
                    deviceInfo.LongToast($"Insufficient!. The customer currently has {Math.Truncate(apiResult.RewardPoints)} points.");
                }
                IsBusy = false;
            } else
            {
                deviceInfo.LongToast("Invalid order and/or customer");
            }
        }

        public Command<string> ProcessPaymentCommand { get; private set; }

        private bool isSubmitButtonEnabled;

        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }


        /// <summary>
        /// Each assignment also updates both customer-facing displays and re-checks whether the
        /// command can run, so the visible balance and the button state stay in step.
        /// </summary>
        private decimal balanceDueAmount;
        public decimal BalanceDueAmount
        {
            get { return balanceDueAmount; }
            set
            {
                SetProperty(ref balanceDueAmount, value);
                eloPaypoint.ShowCustomerDisplay("Balance due:", $"{BalanceDueAmount:c}");

                VFDService.Print("Balance due:", $"{BalanceDueAmount:c}");
                var vfdData = new Helpers.VFDdata();
                vfdData.type = "text";
                vfdData.title = "Reward redeem";
                vfdData.content = $"Due: {BalanceDueAmount:c}";
                VFDService.PrintViceLCD(vfdData);

                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Holds a currency amount, not points: the points text divided by 100, capped at the
        /// balance due.
        /// </summary>
        private decimal RedeemAmount { get; set; }

        private string redeemPointsText;
        public string RedeemPointsText
        {
            get { return redeemPointsText; }
            set
            {
                SetProperty(ref redeemPointsText, value);

                // If the text does not parse (for example an empty string), TryParse leaves
                // userValue at zero, so RedeemAmount becomes zero and the command is disabled.
                decimal.TryParse(value, out var userValue);
                // Converts points to currency: "1500" gives 15.00.
                RedeemAmount = userValue / 100M;
                // Caps the redemption at what is owed: with 1500 points entered and 12.34 due,
                // both RedeemAmount and PaymentAmount become 12.34.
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
        /// After each change to RedeemPointsText this equals RedeemAmount; it becomes the payment's
        /// Amount.
        /// </summary>
        public decimal PaymentAmount { get; set; }


        internal async Task ProcessPayment(string paymentMethod)
        {
            // IsSubmitButtonEnabled acts as a one-shot guard so that a double tap cannot record
            // the payment twice. It is set to false before the first await, and set back to true
            // once the payment has been processed.
            if (IsSubmitButtonEnabled)
            {
                IsSubmitButtonEnabled = false;
                // Both Amount and Tender carry the redeemed currency amount. The date and time
                // strings use 12-hour time with AM/PM; for example, 3:05 PM is written as
                // "03:05:00 PM".
                var payment = new PaymentDto
                {
                    TerminalId = App.UserName,
                    UserTrace = App.TerminalUser.UserName,
                    OperatorId = App.TerminalUser.UserName,
                    OrderId = MySaleOrder.Id,
                    LocalOrderId = MySaleOrder.LocalId,
                    Amount = PaymentAmount,
                    Tender = RedeemAmount,
                    InvoiceNo = MySaleOrder.OrderNumber,
                    PaymentMethod = paymentMethod,
                    PaymentType = "Sale",
                    ServerDate = DateTime.Now.Date.ToString("MM/dd/yyyy"),
                    ServerTime = DateTime.Now.ToString("hh:mm:ss tt"),
                    Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt")
                };
                var api = new PrinozoApi<PaymentDto>();
                try
                {
                    // The payment is added and PaidAmount increased before the paid check below,
                    // so that check reads BalanceDue after this payment has been counted.
                    MySaleOrder.Payments.Add(payment);
                    MySaleOrder.PaidAmount += payment.Amount;
                    sqliteDatabase.UpdateSaleOrder(MySaleOrder, false);
                }
                catch (Exception ex)
                {
                    // A failed local save is only reported; the flow continues to the paid check
                    // and the printing.
                    deviceInfo.LongToast($"Error saving order: {ex.Message}");
                }

                // Receipts print from this variable, which the kitchen print below may replace
                // with the order it returns.
                var paidOrderDto = MySaleOrder;

                // CHECK FOR PAID ORDER
                if (paidOrderDto != null && paidOrderDto.BalanceDue < 0.01M)
                {
                    // An order with no number is posted to the server first, so the receipts that
                    // follow can show a number.
                    if (string.IsNullOrEmpty(MySaleOrder.OrderNumber))
                    {
                        var orderApi = new PrinozoApi<SaleOrderDto>();
                        var orderApiResult = await orderApi.PostAsync("saleorders", MySaleOrder);
                        // The returned number is stripped of double quotes, so a response of
                        // "\"A100\"" is stored as A100.
                        MySaleOrder.OrderNumber = orderApiResult.Replace("\"", "");
                        sqliteDatabase.UpdateSaleOrder(MySaleOrder, true);
                    }
                                             
                    // PRINT KITCHEN ORDER
                    if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                    {
                        // Later receipts use the order returned here instead of the one that was
                        // passed in.
                        paidOrderDto = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, paidOrderDto, App.KitchenPrinterSmallFont);
                    }

                    // PRINT POS-X RECEIPT
                    if (App.UsePOSX)
                    {
                        if(App.UsePOSX)
                        {
                            await PrinozoPrintService.PosxPrintPaidReceiptAsync(paidOrderDto);
                        }
                       
                    }
                    // Both calls share one catch, so if the first print throws, the second print
                    // is skipped and nothing is reported.
                    if (App.UseEloPaypoint)
                    {
                        try
                        {
                            eloPaypoint.PrintPaidReceipt(paidOrderDto, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                            await PrintReceiptOnStarMPOP(paidOrderDto, payment);
                        }
                        catch
                        {
                        }
                    }


                    // PRINT NETWORK RECEIPT
                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        try
                        {
                            await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, paidOrderDto);
                        }
                        catch (Exception ex)
                        {
                            deviceInfo.LongToast($"Network print: {ex.Message}");
                        }
                    }

                    // PRINT TERMINAL RECEIPT
                    if (App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series ||
                        App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series_EX ||
                        App.TerminalType == Payment.PaymentTerminalType.Pax_E_Series)
                    {
                        try
                        {
                            await PrintReceiptOnTerminal(payment);
                        }
                        catch (Exception ex)
                        {
                            deviceInfo.LongToast($"Terminal print: {ex.Message}");
                        }
                    }

                    // PRINT TECH RECEIPT
                    if (App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
                    {
                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                        {
                            await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, paidOrderDto, true);
                        } else
                        {
                            if (App.TerminalType == Payment.PaymentTerminalType.Dejavoo_Vega)
                            {
                                await paymentService.PrintTechReceipt(paidOrderDto);
                            }
                        }
                    }                    
                }
                
                // Runs whether or not the order is fully paid, so a partial redemption can also
                // send a message.
                await SendCloudSmsReceiptAsync(paidOrderDto);

                // Must run before the guard is re-enabled, so the screen has either cleared or
                // shown the new balance before another tap is accepted.
                ResetPaymentScreen();
                IsSubmitButtonEnabled = true;
            }
        }

        /// <summary>
        /// Overwrites the payment's Tender with the current redeem amount when it is positive, then
        /// prints a two-inch English receipt.
        /// </summary>
        public async Task PrintReceiptOnStarMPOP(SaleOrderDto saleOrder, PaymentDto payment)
        {
            if (RedeemAmount > decimal.Zero)
            {
                payment.Tender = RedeemAmount;
            }
            var blueStarPrintService = new BlueStarPrintService();
            await blueStarPrintService.PrintCashReceiptAsync(saleOrder, "REDEEMTION RECEIPT", payment, Peripherals.LanguageIndex.English, Peripherals.PaperSizeIndex.TwoInch);
        }

        /// <summary>
        /// Builds the receipt line by line. The backslash markers are literal text in each line,
        /// and @"\C" and "\\C" produce the same two characters.
        /// </summary>
        private async Task PrintReceiptOnTerminal(PaymentDto payment)
        {
            var request = new Payment.PrintTextRequest();
            request.PrintData.PrintLines.Add(new PrintLine { content = @"\C" + App.BusinessName });
            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\C" + App.BusinessAddress });
            }
            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\C" + App.BusinessCityState });
            }
            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\C" + App.BusinessPhone });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = Environment.NewLine });

            request.PrintData.PrintLines.Add(new PrintLine { content = "\\CREDEEMTION RECEIPT\n" });
            request.PrintData.PrintLines.Add(new PrintLine { content = "\\LOrder #:\\R" + MySaleOrder.ShortOrderNumber });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LDate:\\R{MySaleOrder.OrderDate:d}" });
            request.PrintData.PrintLines.Add(new PrintLine { content = @"\C------------------------" });
            foreach (var item in MySaleOrder.SaleOrderItems)
            {
                // Item names are cut to at most 15 characters; for example, "Large Pepperoni
                // Pizza" prints as "Large Pepperoni", and shorter names print whole.
                var partialText = 0;
                if (item.Name.Length >= 15)
                {
                    partialText = 15;
                } else
                {
                    partialText = item.Name.Length;
                }
                // A quantity with a fractional part, such as 1.50, is printed as it is; a whole
                // quantity such as 2.00 is truncated and printed as 2.
                if (item.Quantity - Math.Truncate(item.Quantity) > decimal.Zero) // Contains decimal value, test for weighted item
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = $"\\L{item.Quantity} x {item.Name.Substring(0, partialText)}\\R{item.SubtotalBeforeTax:c}" });
                }
                else
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = $"\\L{Math.Truncate(item.Quantity)} x {item.Name.Substring(0, partialText)}\\R{item.SubtotalBeforeTax:c}" });
                }

                foreach (var modifier in item.Modifiers)
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = @"\L * " + modifier.Name });
                }
                request.PrintData.PrintLines.Add(new PrintLine { content = Environment.NewLine });
            }
            request.PrintData.PrintLines.Add(new PrintLine { content = Environment.NewLine });
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LSALES:\\R{MySaleOrder.SubtotalBeforeTax:c}" });
            if (MySaleOrder.SaleTax > decimal.Zero)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTAX:\\R{MySaleOrder.SaleTax:c}" });
            }
            if (payment.Gratuity > decimal.Zero)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LTIPS:\\R{payment.Gratuity:c}" });
            }
            // The grand total line is printed only when it differs from the subtotal, which
            // happens when tax or another amount is added.
            if (MySaleOrder.SubtotalBeforeTax != MySaleOrder.GrandTotal)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LGRAND TOTAL:\\R{MySaleOrder.GrandTotal:c}" });
            }
            // Display Payment Amount
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LPAYMENT AMOUNT:\\R{payment.Amount:c}" });
            // Display Redeem Amount
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LREDEEM AMOUNT:\\R{RedeemAmount:c}" });
            // PaidAmount already includes this payment, because it was added in ProcessPayment
            // before printing. So this total and the amount due below are printed as they are.
            request.PrintData.PrintLines.Add(new PrintLine { content = $"\\LPAID:\\R{MySaleOrder.PaidAmount:c}" });
            // The amount-due line is printed only when something is still owed, so it does not
            // appear on the receipt for a fully paid order.
            if (MySaleOrder.BalanceDue > decimal.Zero)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = $"AMOUNT DUE: {MySaleOrder.BalanceDue:c}" });
            }
            request.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });
            try
            {
                // Print failures are swallowed here, so the ProcessPayment flow continues even if
                // the terminal cannot print.
                await paymentService.PrintText(request);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing unless the customer has a phone number and cloud SMS is turned on.
        /// </summary>
        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                var smsMessageDto = new SmsMessageDto
                {
                    ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", ""),
                    MessageBody = App.BusinessName + "\n* " + App.PromoMessage
                };
                // PUT SMS ON CLOUD QUEUE IS NEWER (DEJAVOO TERMINAL NOT REQUIRED)
                var api = new PrinozoApi<SmsMessageDto>();
                // The order number goes in the query string, so an order that was never numbered
                // sends an empty value; the server's reply text is shown as a toast.
                var apiResult = await api.PostAsync("SmsService?orderNumber=" + saleOrder.OrderNumber, smsMessageDto);
                deviceInfo.LongToast(apiResult);
            }
        }
    }
}
