/*
 * Drives the payment-method choice screen for one sale order. The constructor takes the order, or
 * loads it by order number, and shows a prompt on whichever customer display is configured. It
 * then builds PaymentCommand, whose can-execute rules gate each method by kiosk mode, pre-auth
 * state, customer and terminal role. Choosing a method either reports lost internet for credit or
 * hands the method string to the view through NavigateToPaymentMethod, so the view must set that
 * delegate and DisplayErrorMessage. The other public methods refresh, split or print the shared
 * _SaleOrderDto through the API client and the various printer services.
 */
using BrineRex;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    public class SelectPaymentMethodViewModel : CartBaseViewModel
    {
        IEloPaypointService eloSrv;
        IDeviceInfo deviceInfo;

        /// <summary>
        /// Both delegates are assigned by the view after construction, so they are null while the
        /// constructor runs.
        /// </summary>
        public Action<string> NavigateToPaymentMethod;
        public Action<string> DisplayErrorMessage;

        SaleOrderDto _saleOrderDto;
        public SaleOrderDto _SaleOrderDto
        {
            get { return _saleOrderDto; }
            set { SetProperty(ref _saleOrderDto, value); }
        }

        /// <summary>
        /// Callers pass either a loaded order or an order number; the order is dereferenced at the
        /// end of the constructor, so one of the two must yield an order.
        /// </summary>
        public SelectPaymentMethodViewModel(SaleOrderDto saleOrderDto, string orderNumber="")
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloSrv = DependencyService.Get<IEloPaypointService>();
            Title = "Select Payment Method";
            _SaleOrderDto = saleOrderDto;
            if (_SaleOrderDto == null && !string.IsNullOrEmpty(orderNumber))
            {
                // Runs the async load on the thread pool and blocks on Result, so the constructor
                // returns only after the load finishes; DisplayErrorMessage is still null here, so
                // a load error yields the empty order with no message.
                _SaleOrderDto = Task.Run(() => ExecuteLoadSingleOrderByOrderNumber(orderNumber)).Result;
            }
            PaymentCommand = new Command<string>(OnSelectPayment, CanSelectPayment);
            // Asks bound buttons to query CanSelectPayment again now that the order is set.
            PaymentCommand.ChangeCanExecute();
            ShowVFD(_SaleOrderDto);
            
            // Only a balance above 1000 points triggers the long toast: 1001 does, 1000 does not.
            if (_SaleOrderDto.CustomerRewardPoints > 1000)
                deviceInfo.LongToast($"Customer has {_SaleOrderDto.CustomerRewardPoints} reward points. Consider redemption");
        }

        /// <summary>
        /// Elo and POSX are checked independently, but the HP display is the else branch of POSX,
        /// so an Elo setup without POSX also gets the HP screen.
        /// </summary>
        void ShowVFD(SaleOrderDto saleOrderDto)
        {
            if (App.UseEloPaypoint)
            {
                eloSrv.EnablePeripherals(true);
                eloSrv.ShowCustomerDisplay("How would you", "like to pay?");
            }

            if (App.UsePOSX)
            {
                Helpers.VFDService.Print("How would you", "like to pay?");
                Helpers.VFDService.PrintViceLCD(new Helpers.VFDdata()
                {
                    type = "text",
                    title = "Payment",
                    content = "How would you like to pay?"
                });
            }
            else
            {
                var pageData = new Helpers.HPCFDdata();
                pageData.ScreenName = "Payment";
                pageData.CompanyName = App.BusinessName;
                pageData.ImageUrl = Helpers.CFDEnum.QuestionMark.ToString();
                pageData.Name = "HOW WOULD YOU LIKE TO PAY?.";
                pageData.Amount = _SaleOrderDto.BalanceDue;
                // The QR payload is the store key followed by today's date, converted to text by
                // string concatenation.
                pageData.QRCodeData = App.StoreKey + DateTime.Today;

                Helpers.HPCFDService.PrintHPCDF(pageData);
            }
        }

        /// <summary>
        /// Called by the command with each button's parameter; an unlisted string such as "CREDIT"
        /// falls to default and is always enabled.
        /// </summary>
        bool CanSelectPayment(string paymentMethod)
        {
            switch (paymentMethod)
            {
                case "REWARD":
                    return (_SaleOrderDto.CustomerId > 0);
                // Pre-auth and post-auth are exclusive on PreAuthAmount: 0 enables only PREAUTH, a
                // positive amount only POSTAUTH, and kiosk mode disables both.
                case "PREAUTH":
                    // can only prepaid once
                    if (_SaleOrderDto.PreAuthAmount == 0 && !App.AppFunction.Contains("KIOSK"))
                        return true;
                    else
                        return false;
                case "POSTAUTH":
                    // cannot postpaid unless prepaid
                    if (_SaleOrderDto.PreAuthAmount > 0 && !App.AppFunction.Contains("KIOSK"))
                        return true;
                    else
                        return false;
                case "CASH/COUPON":
                    if (App.AppFunction.Contains("KIOSK"))
                        return false;
                    // Under CashRestrict, cash needs a manager, controller or supervisor at the
                    // terminal; otherwise any non-kiosk user may take cash.
                    if (App.BusinessType.Contains("CashRestrict"))
                    {
                        if (App.TerminalUser.IsManager ||
                            App.TerminalUser.IsController ||
                            App.TerminalUser.IsSupervisor)
                            return true;
                        else
                            return false;
                    }
                    else
                        return true;
                default:
                    return true;
            }
        }

        void OnSelectPayment(string paymentMethod)
        {
            // Only methods whose name contains CREDIT require internet access; any other method
            // navigates even when offline.
            if (paymentMethod.Contains("CREDIT") &&
                Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                DisplayErrorMessage("Internet disconnected");
            }
            else
            {
                NavigateToPaymentMethod(paymentMethod);
            }
        }

        /// <summary>
        /// Re-fetches the order by its number and tries once more on a null result; if both
        /// attempts return null, the error is shown and the previous order is kept.
        /// </summary>
        public async Task GetUpdatedSaleOrder()
        {
            var api = new Helpers.PrinozoApi<SaleOrderDto>();

            IsBusy = true;

            var result = await api.GetAsync("SaleOrders?orderNumber=" + _SaleOrderDto.OrderNumber);

            if (result != null)
            {
                _SaleOrderDto = result;
            }
            else
            {
                result = await api.GetAsync("SaleOrders?orderNumber=" + _SaleOrderDto.OrderNumber);
                if (result != null)
                {
                    _SaleOrderDto = result;
                }
                else
                {
                    DisplayErrorMessage("Network connection failed! Please try to make payment again.");
                }
            }

            IsBusy = false;
        }

        public Command<string> PaymentCommand { get; private set; }

        /// <summary>
        /// PUTs the current order to SaleOrderOptions and maps the reply text: a response
        /// containing Success gives "Completed", any other response gives "Submitted".
        /// </summary>
        public async Task<string> SplitOrderByBySeat()
        {
            var api = new Helpers.PrinozoApi<SaleOrderDto>();
            var result = await api.PutAsync("SaleOrderOptions", _SaleOrderDto);
            if (result.Contains("Success"))
                return "Completed";
            else
                return "Submitted";
        }
        /// <summary>
        /// Both kitchen-copy methods send the same order and font setting to the receipt printer
        /// address; they differ only in the final flag, false here and true in the POSX variant.
        /// </summary>
        public async Task PrintKitchenCopyOnReceiptPrinter()
        {
            await Helpers.PrinozoPrintService.RePrintKitchenCopy(
                    App.ReceiptPrinterIpAddress,
                    _SaleOrderDto,
                    App.KitchenPrinterSmallFont,
                    false);
        }

        public async Task PrintKitchenCopyOnPosxPrinter()
        {
            await Helpers.PrinozoPrintService.RePrintKitchenCopy(
                    App.ReceiptPrinterIpAddress,
                    _SaleOrderDto,
                    App.KitchenPrinterSmallFont,
                    true);
        }

        public void PrintUnpaidReceiptOnPosx()
        {
            Helpers.PrinozoPrintService.PosxPrintUnpaidReceipt(_SaleOrderDto);
        }

        public void PrintUnpaidReceiptOnElo()
        {
            eloSrv.PrintUnpaidReceipt(_SaleOrderDto, 
                                      App.BusinessName,
                                      App.BusinessAddress, 
                                      App.BusinessCityState, 
                                      App.BusinessPhone);
        }

        /// <summary>
        /// Print exceptions become a long toast and are not rethrown, so the caller's await
        /// completes normally.
        /// </summary>
        public async Task PrintUnpaidReceiptOnNetworkPrinter()
        {
            try
            {
                await Helpers.PrinozoPrintService.PrintUnpaidReceiptAsync(
                                                        App.ReceiptPrinterIpAddress,
                                                        _SaleOrderDto);
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast("Exception: " + ex.Message);
            }
        }

        public async Task PrintUnpaidReceiptOnStarMPOP()
        {
            var bsSrv = new Helpers.BlueStarPrintService();
            // The receipt is fixed to English text on two-inch paper, and the last argument is
            // passed as null.
            await bsSrv.PrintSaleOrderAsync(_SaleOrderDto, "ORDER DETAILS (UNPAID)",
                                            Peripherals.LanguageIndex.English,
                                            Peripherals.PaperSizeIndex.TwoInch,
                                            null);
        }

        /// <summary>
        /// Builds a fixed-layout ticket line by line (header, order details, items with modifiers
        /// and seats, then totals) and sends it to the Exadigm terminal printer.
        /// </summary>
        public async Task PrintUnpaidReceiptOnTerminal()
        {
            IsBusy = true;

            var exa = new Exadigm();
            var printLines = new PrintTextRequest();

            // The ?? keeps each header line non-null, so a missing business field prints as an
            // empty line.
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = App.BusinessName ?? "" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = App.BusinessAddress ?? "" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = App.BusinessCityState ?? "" });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = App.BusinessPhone ?? "" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = Environment.NewLine ?? "" });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "      ORDER TICKET (UNPAID)" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = Environment.NewLine ?? "" });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "Order#: " + _SaleOrderDto.ShortOrderNumber });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"Date: {_SaleOrderDto.OrderDate:d}" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "Server: " + _SaleOrderDto.CreatedBy });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "Table: " + _SaleOrderDto.TableName });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = Environment.NewLine ?? "" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "Notes: " + _SaleOrderDto.Notes });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "-----------------------------" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " " });

            foreach (var item in _SaleOrderDto.SaleOrderItems)
            {
                int nameSize = 0;
                // Item names are cut to their first 18 characters, so a 24-character name prints
                // its first 18; shorter names print whole.
                if (item.Name.Length >= 18)
                    nameSize = 18;
                else
                    nameSize = item.Name.Length;

                // A fractional quantity such as 1.5 leaves a positive remainder and prints
                // unchanged; a whole quantity goes through Math.Truncate before printing.
                if (item.Quantity - Math.Truncate(item.Quantity) > 0)
                    printLines.PrintData.PrintLines.Add(new Helpers.PrintLine
                    {
                        content = $"{item.Quantity}x {item.Name.Substring(0, nameSize)} {item.UnitPrice:c}"
                    });
                else
                    printLines.PrintData.PrintLines.Add(new Helpers.PrintLine
                    {
                        content = $"{Math.Truncate(item.Quantity)}x {item.Name.Substring(0, nameSize)} {item.UnitPrice:c}"
                    });


                foreach (var mod in item.Modifiers)
                {
                    printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " * " + mod.Name });
                }

                if (!string.IsNullOrEmpty(item.Location))
                {
                    printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "Seat " + item.Location });
                }
                printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = Environment.NewLine ?? "" });
            }

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = Environment.NewLine + Environment.NewLine });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"SALES: {_SaleOrderDto.SubtotalBeforeTax:c}" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"TAX: {_SaleOrderDto.SaleTax:c}" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"GRAND TOTAL: {_SaleOrderDto.GrandTotal:c}" });

            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "-----------------------------" });
            printLines.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " Thank you for your business" });

            // Any print error is swallowed, so IsBusy is still cleared afterwards.
            try
            {
                await exa.PrintText(printLines);
            }
            catch
            {
            }

            IsBusy = false;
        }

        /// <summary>
        /// Fetches one order through saleorders/{id}, with IsBusy raised for the duration of the
        /// call.
        /// </summary>
        public async Task<SaleOrderDto> ExecuteLoadSingleOrderByID(long orderId)
        {
            var api = new Helpers.PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            var order = await api.GetAsync(string.Format("saleorders/{0}", orderId));
            IsBusy = false;
            return order;
        }

        public async Task<SaleOrderDto> ExecuteLoadSingleOrderByOrderNumber(string orderNumber)
        {
            var api = new Helpers.PrinozoApi<SaleOrderDto>();
            // Starts from an empty order, so a request that throws returns that empty order rather
            // than null.
            SaleOrderDto order = new SaleOrderDto();

            IsBusy = true;

            try
            {
                order = await api.GetAsync("saleorders/orderNumber=" + orderNumber);
            }
            catch (Exception ex)
            {
                // The ?. skips the message when no view has assigned the delegate yet, as during
                // the constructor's call.
                DisplayErrorMessage?.Invoke(string.Format("Connection error: {0}", ex.ToString()));
            }

            IsBusy = false;
            return order;
        }
    }
}
