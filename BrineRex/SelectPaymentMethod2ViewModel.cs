/*
 * A view model for the screen where the cashier picks how an order is paid. On construction it
 * shows a "how would you like to pay?" prompt on the customer-facing displays and builds a
 * string-keyed payment command whose enabled state depends on the order and the terminal's role.
 * Running the command hands the chosen key to the NavigateToPaymentMethod delegate, which the
 * caller supplies. Every method reads the current order through _SaleOrderDto. The other methods
 * print an unpaid receipt or kitchen copy on one of several printer kinds, split the order by
 * seat, or reload an order from the API, and several of them set IsBusy while they work.
 */
using Autofac;
using BrineRex.Admin;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Peripherals;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class SelectPaymentMethod2ViewModel : CartBaseViewModel
    {

        /// <summary>
        /// OnSelectPayment calls this without a null check, so it must be assigned before any
        /// payment button can run.
        /// </summary>
        public Action<string> NavigateToPaymentMethod;
        /// <summary>
        /// Called only by ExecuteLoadSingleOrderByOrderNumber when its request throws, so it must
        /// be assigned before that method runs.
        /// </summary>
        public Action<string> DisplayErrorMessage;
        private IEloPaypointService eloSrv;
        private IDeviceInfo deviceInfo;

        private SaleOrderDto _saleOrderDto;

        /// <summary>
        /// Both services are resolved before ShowVFD and the reward toast run, because those steps
        /// use them.
        /// </summary>
        public SelectPaymentMethod2ViewModel(SaleOrderDto saleOrderDto, string orderNumber = "")
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloSrv = DependencyService.Get<IEloPaypointService>();

            Title = "* Select Payment Method";
            _SaleOrderDto = saleOrderDto;

            // Each payment button passes its own key as the command parameter, so CanSelectPayment
            // is evaluated once per button whenever ChangeCanExecute is raised.
            PaymentCommand = new Command<string>(OnSelectPayment, CanSelectPayment);
            PaymentCommand.ChangeCanExecute();

            this.ShowVFD(_SaleOrderDto);

            // The test is strict: 1000 points shows no toast, and 1001 points does.
            if (saleOrderDto.CustomerRewardPoints > 1000)
            {
                deviceInfo.LongToast($"Customer has {saleOrderDto.CustomerRewardPoints} reward points. Consider redemption");
            }
        }

        /// <summary>
        /// The Elo display is driven on its own test, while POSX and the HP customer display
        /// exclude each other. With Elo on and POSX off, the prompt appears on both the Elo display
        /// and the HP display.
        /// </summary>
        private void ShowVFD(SaleOrderDto saleOrderDto)
        {
            if (App.UseEloPaypoint)
            {
                eloSrv.EnablePeripherals(true);
                eloSrv.ShowCustomerDisplay("How would you", "like to pay?");
            }

            if (App.UsePOSX == true)
            {
                VFDService.Print("How would you", "like to pay?");
                VFDService.PrintViceLCD(new VFDdata
                {
                    type = "text",
                    title = "Payment",
                    content = "How would you like to pay?"
                });
            }
            else
            {
                HPCFDdata cdfData = new HPCFDdata();
                cdfData.ScreenName = "Payment";
                cdfData.CompanyName = App.BusinessName;
                cdfData.ImageUrl = CFDEnum.QuestionMark.ToString();
                cdfData.Name = "HOW WOULD YOU LIKE TO PAY?.";
                // This reads the property, not the parameter. The constructor assigns the property
                // before calling this method, so both refer to the same order.
                cdfData.Amount = _SaleOrderDto.BalanceDue;
                // The QR payload is the store key followed by today's date at midnight, in the
                // current culture's default format, so it changes once a day.
                cdfData.QRCodeData = $"{App.StoreKey}{DateTime.Today.ToString()}";

                HPCFDService.PrintHPCDF(cdfData);
            }
        }

        /// <summary>
        /// Any key not listed below, such as a card key, is always enabled. Kiosk mode is detected
        /// by a substring match on App.AppFunction.
        /// </summary>
        private bool CanSelectPayment(string paymentMethod)
        {
            switch (paymentMethod)
            {
                case "REWARD":
                    return this._SaleOrderDto.CustomerId > 0;

                case "PREAUTH":
                    // PREAUTH and POSTAUTH are complementary. With PreAuthAmount 0, PREAUTH is
                    // enabled and POSTAUTH is not; with 25.00, the reverse holds. A negative
                    // amount enables neither, and in kiosk mode both are disabled.
                    if (this._SaleOrderDto.PreAuthAmount == 0 && !(App.AppFunction.Contains("KIOSK")))
                    {
                        return true;
                    }
                    return false;

                case "POSTAUTH":
                    if (this._SaleOrderDto.PreAuthAmount > 0 && !(App.AppFunction.Contains("KIOSK")))
                    {
                        return true;
                    }
                    return false;

                case "CASH/COUPON":
                    if (App.AppFunction.Contains("KIOSK"))
                    {
                        return false;
                    }

                    // In a cash-restricted business, only a manager, controller or supervisor may
                    // take cash or coupons. Any other user sees the button disabled.
                    if (App.BusinessType.Contains("CashRestrict"))
                    {
                        if (App.TerminalUser.IsManager ||
                            App.TerminalUser.IsController ||
                            App.TerminalUser.IsSupervisor)
                        {
                            return true;
                        }

                        return false;
                    }
                    return true;

                default:
                    return true;
            }
        }
        public SaleOrderDto _SaleOrderDto
        {
            get { return _saleOrderDto; }
            set
            {
                SetProperty(ref _saleOrderDto, value);
            }
        }

        private void OnSelectPayment(string paymentMethod)
        {
            NavigateToPaymentMethod(paymentMethod);
        }

        // Command Items
        public Command<string> PaymentCommand { get; private set; }

        /// <summary>
        /// Sends the whole order by PUT to SaleOrderOptions. Any reply that contains "Success" (a
        /// case-sensitive substring) maps to "Completed"; every other reply maps to "Submitted".
        /// </summary>
        public async Task<string> SplitOrderByBySeat()
        {
            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            string result = await api.PutAsync($"SaleOrderOptions", _SaleOrderDto);

            if (result.Contains("Success"))
            {
                return "Completed";
            }
            return "Submitted";
        }

        public async Task PrintKitchenCopyOnReceiptPrinter()
        {
            await PrinozoPrintService.RePrintKitchenCopy(App.ReceiptPrinterIpAddress, _SaleOrderDto, App.KitchenPrinterSmallFont);
            return;
        }

        public async Task PrintKitchenCopyOnPosxPrinter()
        {
            // The same call as the receipt-printer variant, but with the extra true argument that
            // selects the POSX path.
            await PrinozoPrintService.RePrintKitchenCopy(App.ReceiptPrinterIpAddress, _SaleOrderDto, App.KitchenPrinterSmallFont, true);
            return;
        }

        public void PrintUnpaidReceiptOnPosx()
        {
            PrinozoPrintService.PosxPrintUnpaidReceipt(_SaleOrderDto);
        }

        public void PrintUnpaidReceiptOnElo()
        {
            eloSrv.PrintUnpaidReceipt(_SaleOrderDto,
                App.BusinessName,
                App.BusinessAddress,
                App.BusinessCityState,
                App.BusinessPhone);

            return;
        }

        /// <summary>
        /// A print failure is shown to the user as a long toast with the exception message instead
        /// of being passed to the caller.
        /// </summary>
        public async Task PrintUnpaidReceiptOnNetworkPrinter()
        {

            try
            {
                await PrinozoPrintService.PrintUnpaidReceiptAsync(
                                                            App.ReceiptPrinterIpAddress,
                                                            _SaleOrderDto
                                                            );
                return;

            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Exception: " + ex.Message);
                return;
            }

        }

        public async Task PrintUnpaidReceiptOnStarMPOP()
        {
            // A new Star service is created on each call and prints on two-inch paper in English.
            var starPrint = new BlueStarPrintService();

            await starPrint.PrintSaleOrderAsync(
                                                     _SaleOrderDto, 
                                                    "ORDER DETAILS (UNPAID)",
                                                    LanguageIndex.English,
                                                    PaperSizeIndex.TwoInch);
            return;

        }

        /// <summary>
        /// Builds the receipt as a list of text lines and sends it to the Exadigm payment terminal,
        /// with IsBusy set while this runs.
        /// </summary>
        public async Task PrintUnpaidReceiptOnTerminal()
        {
            IsBusy = true;
            Payment.Exadigm exadigm = new Payment.Exadigm();
            Payment.PrintTextRequest printTextRequest = new Payment.PrintTextRequest();

            // A null business field becomes an empty string, so the header always keeps its four
            // lines.
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = App.BusinessName ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = App.BusinessAddress ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = App.BusinessCityState ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = App.BusinessPhone ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = Environment.NewLine ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = "      ORDER TICKET (UNPAID)" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = Environment.NewLine ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = "Order#: " + _SaleOrderDto.ShortOrderNumber });
            
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = $"Date: {_SaleOrderDto.OrderDate:d}" });                 
            
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = "Server: " + _SaleOrderDto.CreatedBy });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = "Table: " + _SaleOrderDto.TableName });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = Environment.NewLine ?? "" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = "Notes: " + _SaleOrderDto.Notes });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = "-----------------------------" });
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = " " });

            foreach (var item in _SaleOrderDto.SaleOrderItems)
            {
                var textSpace = 0;
                // The item name is cut to at most 18 characters. "Chicken Caesar Salad" (20)
                // prints as "Chicken Caesar Sal", while "Soda" prints whole.
                if (item.Name.Length >= 18)
                {
                    textSpace = 18;
                }
                else
                {
                    textSpace = item.Name.Length;
                }

                // A fractional quantity such as 1.5 prints as it is; a whole quantity is first
                // passed through Math.Truncate.
                if ((item.Quantity - Math.Truncate(item.Quantity)) > 0)
                {
                    // decimal has a decimal...
                    printTextRequest.PrintData.PrintLines.Add(
                      new PrintLine { content = $"{item.Quantity}x {item.Name.Substring(0, textSpace)} {item.UnitPrice:c}" });
                }
                else
                {
                    printTextRequest.PrintData.PrintLines.Add(
                   new PrintLine { content = $"{Math.Truncate(item.Quantity)}x {item.Name.Substring(0, textSpace)} {item.UnitPrice:c}" });       
                }                

                foreach (var modifier in item.Modifiers)
                {
                    //inner modifiers...
                    printTextRequest.PrintData.PrintLines.Add(
                        new PrintLine { content = " * " + modifier.Name });
                }

                // A seat line is added only when the item has a non-empty location, and it comes
                // after the item's modifiers.
                if (!string.IsNullOrEmpty(item.Location))
                {
                    printTextRequest.PrintData.PrintLines.Add(
                     new PrintLine { content = "Seat " + item.Location });
                }

                printTextRequest.PrintData.PrintLines.Add(
                    new PrintLine { content = Environment.NewLine ?? "" });        
            }
            printTextRequest.PrintData.PrintLines.Add(
              new PrintLine { content = Environment.NewLine + Environment.NewLine });         
            printTextRequest.PrintData.PrintLines.Add(
                new PrintLine { content = $"SALES: {_SaleOrderDto.SubtotalBeforeTax:c}" });            
            printTextRequest.PrintData.PrintLines.Add(
                new PrintLine { content = $"TAX: {_SaleOrderDto.SaleTax:c}" });           
            printTextRequest.PrintData.PrintLines.Add(
                new PrintLine { content = $"GRAND TOTAL: {_SaleOrderDto.GrandTotal:c}" });                 
            printTextRequest.PrintData.PrintLines.Add(
               new PrintLine { content = "-----------------------------" });
            printTextRequest.PrintData.PrintLines.Add(
               new PrintLine { content = " Thank you for your business" });

            // Any exception from the terminal print is discarded, so execution always reaches the
            // reset of IsBusy below.
            try
            {
                await exadigm.PrintText(printTextRequest);
            }
            catch
            {
            }
            IsBusy = false;
        }


        /// <summary>
        /// Fetches one order by its numeric id from saleorders/{id}, with no exception handling.
        /// </summary>
        public async Task<SaleOrderDto> ExecuteLoadSingleOrderByID(long orderId)
        {
            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            SaleOrderDto SaleOrder;

            IsBusy = true;

            SaleOrder = await api.GetAsync($"saleorders/{orderId.ToString()}");

            IsBusy = false;
            return SaleOrder;
        }

        /// <summary>
        /// If the request throws, the full exception text goes to DisplayErrorMessage and the empty
        /// SaleOrderDto created below is returned, so the caller always gets an object.
        /// </summary>
        public async Task<SaleOrderDto> ExecuteLoadSingleOrderByOrderNumber(string orderNumber)
        {
            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            SaleOrderDto order = new SaleOrderDto();

            IsBusy = true;

            try
            {
                order = await api.GetAsync("saleorders/orderNumber=" + orderNumber);
            }
            catch (Exception ex)
            {
                DisplayErrorMessage($"Connection error: {ex}");
            }

            IsBusy = false;
            return order;
        }

    }
}
