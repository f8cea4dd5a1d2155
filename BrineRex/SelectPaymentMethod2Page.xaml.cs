/*
 * Shows the payment-method choice for one sale order, with a SelectPaymentMethod2ViewModel holding
 * that order and driving the screen. The constructor adds toolbar actions when not in kiosk mode.
 * It also supplies the view model's error and navigation callbacks, so the view model decides when
 * to alert or open a payment page, and this page does the UI work. The toolbar handlers edit the
 * order, split the payment amount into App statics, split the order by seat, or send a receipt or
 * kitchen copy to every configured printer. Terminal printing builds a PrintTextRequest line by
 * line and sends it through ICardPayment. The constructor ends by replacing App.SaleOrder with a
 * new empty order, so only the view model keeps the order being paid.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectPaymentMethod2Page : ContentPage
	{
        readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Resolved from the Autofac container in App.IoCContainer; in this page it is used only to
        /// send PrintTextRequest objects to a payment terminal.
        /// </summary>
        readonly ICardPayment paymentService;
        SelectPaymentMethod2ViewModel vm;
        /// <summary>
        /// orderNumber defaults to an empty string and is passed unchanged to the view model along
        /// with the order DTO.
        /// </summary>
        public SelectPaymentMethod2Page(SaleOrderDto saleOrderDto, string orderNumber = "")
		{
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            vm = new SelectPaymentMethod2ViewModel(saleOrderDto,orderNumber);

            // The test upper-cases App.AppFunction and looks for "KIOSK" anywhere in it, so values
            // such as "Kiosk" or "SelfKiosk" both hide all five toolbar items.
            if (!App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                // Each toolbar callback only awaits one handler method on this page. The trailing
                // spaces are part of the displayed labels.
                ToolbarItems.Add(new ToolbarItem("Edit ", null, 
                    async () => 
                    { 
                        await EditTicket();
                    }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Print ", null, 
                    async () => {
                        await PrintTicket();
                    }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Kitchen ", null,
                    async () => {
                        await PrintKitchenCopy();
                    }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Split Payment ", null,
                    async () => {
                        await SplitPayment();
                    }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Split Order ", null,
                    async () => {
                        await SplitOrder();
                    }, ToolbarItemOrder.Primary, 0));
            }


            // Only filled when the view model has no handler yet, so one set elsewhere is kept.
            // The message becomes the alert title, and this page is popped after the user taps OK.
            if (vm.DisplayErrorMessage == null)
            {
                vm.DisplayErrorMessage = async (s) =>
                {
                    await DisplayAlert(s, "Please check and try again", "OK");
                    await Navigation.PopAsync(animated:true);
                };
            }

            if (vm.NavigateToPaymentMethod == null)
            {
                // Receives a payment-method key from the view model and opens the matching payment
                // page for the view model's order.
                vm.NavigateToPaymentMethod = async (s) =>
                {
                    // A null order means the order data did not arrive. The alert text depends on
                    // whether Essentials reports Internet access, and the page is then popped so
                    // no payment page opens.
                    if (vm._SaleOrderDto == null)
                    {
                        if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                        {
                            await DisplayAlert("internet connection lost", "Please check try again", "OK");
                        }
                        else
                        {
                            await DisplayAlert("connection lost", "Tap OK to go back and try again", "OK");
                        }
                        await Navigation.PopAsync(animated: true);
                        return;
                    }
                    // Payment pages open only while the balance is positive. On a zero or negative
                    // balance, or a key not listed below, the callback does nothing.
                    if (vm._SaleOrderDto.BalanceDue > 0)
                    {
                        // Keys are compared exactly, so case and the slash in "CASH/COUPON" must
                        // match what the view model sends.
                        switch (s)
                        {
                            case "BANKCARD":
                                await Navigation.PushAsync(new ProcessPayment2Page(vm._SaleOrderDto, true));
                                break;
                            case "CASH/COUPON":
                                await Navigation.PushAsync(new ProcessCashPayment2Page(vm._SaleOrderDto));
                                break;
                            case "GIFTCARD":
                                await Navigation.PushAsync(new ProcessGiftCardPayment2Page(vm._SaleOrderDto));
                                break;
                            case "REWARD":
                                await Navigation.PushAsync(new ProcessRewardPayment2Page(vm._SaleOrderDto));
                                break;
                            case "STANDALONE":
                                // The standalone page is not pushed directly. It is handed to
                                // RolePassCodePage with the role "Supervisor", and that passcode
                                // page is what appears first.
                                await Navigation.PushAsync(new RolePassCodePage(new ProcessStandAlonePage(vm._SaleOrderDto), "Supervisor"));
                                break;
                        }
                    }
                };
            }
            // The view model and both callbacks are ready before InitializeComponent builds the
            // XAML bound to it.
            BindingContext = vm;
			InitializeComponent ();
            // clear the current sale order
            App.SaleOrder = new SaleOrderDto();
        }

        /// <summary>
        /// For a business type containing "Native", the order becomes current again in
        /// App.SaleOrder, undoing the constructor's reset, and navigation pops to the root page.
        /// Any other business type opens a web view for the order's number and id instead.
        /// </summary>
        async Task EditTicket()
        {
            if (App.BusinessType.Contains("Native"))
            {
                App.SaleOrder = vm._SaleOrderDto;
                // Sums item quantities. For example, items with quantities 2 and 1.5 set
                // SaleItemQuantity to 3.5.
                App.SaleItemQuantity = vm._SaleOrderDto.SaleOrderItems.Sum(x => x.Quantity);
                 if (Navigation.NavigationStack.Count > 0)
                {
                    await Navigation.PopToRootAsync();
                }
            }
            else
            {
                await Navigation.PushAsync(new SalonSelectProviderWebViewPage(vm._SaleOrderDto.OrderNumber,vm._SaleOrderDto.Id));
            }
        }

        async  Task SplitOrder()
        {
            // Any item with a null or empty Location blocks the split, before counts or seats are
            // checked.
            if (vm._SaleOrderDto.SaleOrderItems.Where(x=>String.IsNullOrEmpty(x.Location)).FirstOrDefault() != null)
            {
                await DisplayAlert("All item must be seat assigned", "Please replace unseated item with new seated item","OK");
                return;
            }
            // A split needs more than one item and at least two different Location values. For
            // example, seats "1","1","2" can split; "1","1" shows the no-different-seat alert; a
            // single item shows "Nothing to split".
            if (vm._SaleOrderDto.SaleOrderItems.Count > 1)
            {
                var firstSeatNumber = vm._SaleOrderDto.SaleOrderItems.FirstOrDefault().Location;
                var hasDifferentSeat = false;
                // Every item is compared with the first item's seat, and the loop keeps running
                // after a difference is found; only the flag matters.
                foreach (var item in vm._SaleOrderDto.SaleOrderItems)
                {
                    if (item.Location != firstSeatNumber)
                    {
                        hasDifferentSeat = true;
                    }
                }

                if (hasDifferentSeat)
                {
                    if (await DisplayAlert("Split Order By Seat#", "Are you sure to split this order?", "YES", "CANCEL"))
                    {
                        // Whatever the view model returns is shown in the alert title. The page
                        // then pops to root, so the split orders are not reopened here.
                        var newOrder = await vm.SplitOrderByBySeat();
                        await DisplayAlert($"Split Order {newOrder}", "", "OK");

                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopToRootAsync();
                        }
                    }
                }
                else
                {
                    await DisplayAlert($"No different seat to split", "", "OK");

                }
            }
            else
            {
                await DisplayAlert($"Nothing to split", "", "OK");

            }
        }

        async Task SplitPayment()
        {
            // Offers 2 to 16 equal shares, with the current balance shown as currency in the sheet
            // title. The result is the tapped button text, or "Cancel", or null if the sheet is
            // dismissed.
            var splitBy = await DisplayActionSheet($"Balance due: {vm._SaleOrderDto.BalanceDue:c}", "Cancel", null, "Split 2", "Split 3", "Split 4", "Split 5", "Split 6","Split 7", "Split 8", "Split 9", "Split 10", "Split 11", "Split 12", "Split 13", "Split 14", "Split 15", "Split 16");
                    switch (splitBy)
            {
                case "Split 2":
                    App.SplitBy = 2;
                    // Each case stores the share count in App.SplitBy and the share as BalanceDue
                    // / n, rounded to two places by Math.Round's default round-half-to-even. For
                    // example, 100.00 split 3 gives 33.33 per share.
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 2, 2);
                    break;
                case "Split 3":
                    App.SplitBy = 3;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 3, 2);
                    break;
                case "Split 4":
                    App.SplitBy = 4;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 4, 2);
                    break;
                case "Split 5":
                    App.SplitBy = 5;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 5, 2);
                    break;
                case "Split 6":
                    App.SplitBy = 6;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 6, 2);
                    break;
                case "Split 7":
                    App.SplitBy = 7;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 7, 2);
                    break;
                case "Split 8":
                    App.SplitBy = 8;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 8, 2);
                    break;
                case "Split 9":
                    App.SplitBy = 9;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 9, 2);
                    break;
                case "Split 10":
                    App.SplitBy = 10;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 10, 2);
                    break;
                case "Split 11":
                    App.SplitBy = 11;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 11, 2);
                    break;
                case "Split 12":
                    App.SplitBy = 12;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 12, 2);
                    break;
                case "Split 13":
                    App.SplitBy = 13;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 13, 2);
                    break;
                case "Split 14":
                    App.SplitBy = 14;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 14, 2);
                    break;
                case "Split 15":
                    App.SplitBy = 15;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 15, 2);
                    break;
                case "Split 16":
                    App.SplitBy = 16;
                    App.SplittedPaymentAmount = Math.Round(vm._SaleOrderDto.BalanceDue / 16, 2);
                    break;

                // Cancel or dismissal zeroes the share amount but leaves App.SplitBy as it was.
                default:
                    App.SplittedPaymentAmount = 0;
                    break;
            }
            // The confirmation only appears for a positive share, so a zero balance never prompts.
            // Declining restores a single payment of the full balance.
            if (App.SplittedPaymentAmount > 0)
            {
                if (!await DisplayAlert($"Each payment will be : {App.SplittedPaymentAmount:c}", "Hit OK to continue", "OK", "Cancel"))
                {
                    App.SplitBy = 1;
                    App.SplittedPaymentAmount = vm._SaleOrderDto.BalanceDue;
                }
            }
        }

        /// <summary>
        /// The checks are independent, not else-if, so the unpaid receipt goes to every configured
        /// output: POSX, Elo, a PAX terminal and a network printer can all print in one tap.
        /// </summary>
        async Task PrintTicket()
        {
            if (App.UsePOSX)
            {
                vm.PrintUnpaidReceiptOnPosx();              
            }

            if (App.UseEloPaypoint)
            {
                vm.PrintUnpaidReceiptOnElo();
            }

            // Only the three PAX terminal types print through the terminal; any other TerminalType
            // skips this branch.
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
            {
                await PrintUnpaidReceiptOnTerminal();
            }

            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await vm.PrintUnpaidReceiptOnNetworkPrinter();
            }
        }

        /// <summary>
        /// Follows the same independent checks as PrintTicket, so each configured output receives a
        /// copy.
        /// </summary>
        async Task PrintKitchenCopy()
        {
            if (App.UsePOSX)
            {
                await vm.PrintKitchenCopyOnPosxPrinter();
            }

            if (App.UseEloPaypoint)
            {
                vm.PrintUnpaidReceiptOnElo();
            }

            if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
            {
                await PrintKitchenOnTerminal();
            }
            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await vm.PrintKitchenCopyOnReceiptPrinter();
            }
        }

        /// <summary>
        /// Builds the receipt as prefixed text lines. The business name is always printed, while
        /// address, city/state and phone lines are skipped when empty.
        /// </summary>
        async Task PrintUnpaidReceiptOnTerminal()
        {
            var txt = new PrintTextRequest();
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\C" + App.BusinessName });

            if (!string.IsNullOrEmpty(App.BusinessAddress))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\C" + App.BusinessAddress });
            }

            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\C" + App.BusinessCityState });
            }

            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\C" + App.BusinessPhone });
            }

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "" });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\CORDER TICKET" });

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\LOrder #: " + vm._SaleOrderDto.OrderNumber });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\LDate: {vm._SaleOrderDto.OrderDate:d}" });
            // The "hh mm tt" format uses spaces, not colons, so 2:05 PM prints as "02 05 PM".
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\LTime: {vm._SaleOrderDto.OrderDate:hh mm tt}" });

            if (!string.IsNullOrEmpty(vm._SaleOrderDto.TableName))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\LTable: " + vm._SaleOrderDto.TableName });
            }

            // Whitespace-only customer names are skipped as well as null or empty ones.
            if (!string.IsNullOrWhiteSpace(vm._SaleOrderDto.CustomerFullName))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\LCustomer: " + vm._SaleOrderDto.CustomerFullName });
            }

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " " });
            foreach (var item in vm._SaleOrderDto.SaleOrderItems)
            {
                // A quantity with a fractional part, such as 1.5 (1.5 - 1 = 0.5), prints as is. A
                // whole quantity such as 2 prints through Math.Truncate. Either way the amount
                // after \\R is the unit price, not a line total.
                if (item.Quantity - Math.Truncate(item.Quantity) > 0) //check if Quantity is decimal or int
                {
                     txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\L{item.Quantity}x {item.Name}\\R{item.UnitPrice:c}" });
                }
                else
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\L{Math.Truncate(item.Quantity)}x {item.Name}\\R{item.UnitPrice:c}" });
                }
                
                 
                 if (!string.IsNullOrEmpty(item.ProviderName))
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\L tech: " + item.ProviderName });
                }
                // Each modifier gets its own line under its item, after the optional provider
                // line.
                foreach (var modifier in item.Modifiers)
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\L * " + modifier.Name});
                }
            }
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " " });
            // The line labelled Total holds SubtotalBeforeTax. Tax and service charge, taken from
            // Tips, print only when positive; grand total only when it exceeds the subtotal;
            // balance due only when positive.
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\LTotal:\\R{vm._SaleOrderDto.SubtotalBeforeTax:c}" });
            if (vm._SaleOrderDto.SaleTax > 0)
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\LTax:\\R{vm._SaleOrderDto.SaleTax:c}" });
            }
            if (vm._SaleOrderDto.Tips > 0)
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\LService charge:\\R{vm._SaleOrderDto.Tips:c}" });
            }
            if (vm._SaleOrderDto.SubtotalBeforeTax < vm._SaleOrderDto.GrandTotal)
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\LGrand total:\\R{vm._SaleOrderDto.GrandTotal:c}" });
            }
            if (vm._SaleOrderDto.BalanceDue > 0)
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\LBalance due:\\R{vm._SaleOrderDto.BalanceDue:c}" });
            }

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " " });
            // Uses local DateTime.Now in the default format of the current culture.
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\CPrinted on {DateTime.Now}" });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\n\n\n" });

            // Any failure from the terminal is caught and dropped, so the user sees no message and
            // the toolbar action finishes normally.
            try
            {
                await paymentService.PrintText(txt);
            }
            catch
            {
            }
        }


        /// <summary>
        /// The kitchen copy prints only the business name as header, uses ShortOrderNumber instead
        /// of OrderNumber, and ends with the item count instead of tax and totals. Item lines match
        /// the receipt, including unit prices.
        /// </summary>
        async Task PrintKitchenOnTerminal()
        {
            var txt = new PrintTextRequest();
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\C" + App.BusinessName});

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "" });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\CORDER TICKET\n" });

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\LOrder #: \\3" + vm._SaleOrderDto.ShortOrderNumber });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\LDate: {vm._SaleOrderDto.OrderDate:d}" });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\LTime: {vm._SaleOrderDto.OrderDate:hh mm tt}" });

            if (!string.IsNullOrEmpty(vm._SaleOrderDto.TableName))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\LTable: \\3" + vm._SaleOrderDto.TableName });
            }

            if (!string.IsNullOrWhiteSpace(vm._SaleOrderDto.CustomerFullName))
            {
                txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\LCustomer: " + vm._SaleOrderDto.CustomerFullName });
            }

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " " });
            foreach (var item in vm._SaleOrderDto.SaleOrderItems)
            {
                if (item.Quantity - Math.Truncate(item.Quantity) > 0) //check if Quantity is decimal or int
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\L{item.Quantity}x {item.Name}\\R{item.UnitPrice:c}" });
                }
                else
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = $"\\L{Math.Truncate(item.Quantity)}x {item.Name}\\R{item.UnitPrice:c}" });
                }
                if (!string.IsNullOrEmpty(item.ProviderName))
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\L tech: " + item.ProviderName });
                }
                foreach (var modifier in item.Modifiers)
                {
                    txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\\L * " + modifier.Name});
                }
            }
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = " " });

            txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\LITEM COUNT: \\I{vm._SaleOrderDto.ItemCount}\n" });
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine() { content = $"\\CPrinted on {DateTime.Now}" });

      
            txt.PrintData.PrintLines.Add(new Helpers.PrintLine { content = "\n\n\n" });

            // As with the receipt, a printing error from the terminal is swallowed without
            // feedback.
            try
            {
                await paymentService.PrintText(txt);
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Only calls the base class, so nothing is reloaded when this page reappears after a
        /// payment page is popped.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
