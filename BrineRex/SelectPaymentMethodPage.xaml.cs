/*
 * Drives the screen where a sale order's payment method is chosen, and its toolbar actions for
 * editing, printing, splitting the payment and splitting the order by seat. The constructor wires
 * the view model's two callbacks to page alerts and navigation, so the view model decides when to
 * show an error or move on, and the page decides where to go. Each toolbar handler reads the order
 * from vm._SaleOrderDto. Results are passed on through static App members (SaleOrder,
 * SaleItemQuantity, SplitBy, SplittedPaymentAmount) that other pages read later. Terminal printing
 * builds a PrintTextRequest line by line and sends it through the resolved ICardPayment service.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPaymentMethodPage : ContentPage
    {
        #region Fields

        readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Resolved from the Autofac container at construction; used only to send the ticket and
        /// kitchen print requests to Pax terminals.
        /// </summary>
        readonly ICardPayment paymentService;

        /// <summary>
        /// Built from the constructor arguments; it is the page's BindingContext and the source of
        /// vm._SaleOrderDto for every handler below.
        /// </summary>
        SelectPaymentMethodViewModel vm;

        #endregion

        #region Constructors

        public SelectPaymentMethodPage(SaleOrderDto saleOrderDto, string orderNumber = "")
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            vm = new SelectPaymentMethodViewModel(saleOrderDto, orderNumber);

            // ToUpper makes the match case-insensitive, so any AppFunction containing "kiosk" in
            // any case gets no toolbar actions at all.
            if (!App.AppFunction.ToUpper().Contains("KIOSK"))
            {
                // The handler lambdas are async void wrappers around the Task methods below, so
                // nothing awaits them and the toolbar does not wait for them to finish.
                ToolbarItems.Add(new ToolbarItem("Edit ", null, async () => { await EditTicket(); }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Print ", null, async () => { await PrintTicket(); }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Kitchen ", null, async () => { await PrintKitchenCopy(); }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Split Payment ", null, async () => { await SplitPayment(); }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Split Order ", null, async () => { await SplitOrder(); }, ToolbarItemOrder.Primary, 0));
            }



            // Assigned only when the view model has not already set it; the handler shows the
            // message and then pops this page.
            if (vm.DisplayErrorMessage == null)
            {
                vm.DisplayErrorMessage = new Action<string>(async (s) =>
                {
                    await DisplayAlert(s, "Please check and try again", "OK");
                    await Navigation.PopAsync(true);

                });
            }

            // The view model calls this with a method key. A null order is treated as a lost
            // connection, and the alert text depends on whether the device still has internet
            // access. In both cases the page pops.
            if (vm.NavigateToPaymentMethod == null)
            {
                vm.NavigateToPaymentMethod = new Action<string>(async (s) =>
                {

                    if (vm._SaleOrderDto == null)
                    {
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            await DisplayAlert("internet connection lost", "Please check try again", "OK");
                        }
                        else
                        {
                            await DisplayAlert("connection lost", "Tap OK to go back and try again", "OK");
                        }

                        await Navigation.PopAsync(true);
                    }
                    else if (vm._SaleOrderDto.BalanceDue > 0)
                    {
                        switch (s)
                        {
                            case "BANKCARD":
                                await Navigation.PushAsync(new ProcessPaymentPage(vm._SaleOrderDto, true));
                                break;
                            case "CASH/COUPON":
                                await Navigation.PushAsync(new ProcessCashPaymentPage(vm._SaleOrderDto));
                                break;
                            case "GIFTCARD":
                                await Navigation.PushAsync(new ProcessGiftCardPaymentPage(vm._SaleOrderDto));
                                break;
                            case "REWARD":
                                await Navigation.PushAsync(new ProcessRewardPaymentPage(vm._SaleOrderDto));
                                break;
                            case "PREAUTH":
                                await Navigation.PushAsync(new ProcessPreAuthPage(vm._SaleOrderDto));
                                break;
                            case "POSTAUTH":
                                await Navigation.PushAsync(new ProcessPostAuthPage(vm._SaleOrderDto));
                                break;
                            case "STANDALONE":
                                // Stand-alone processing is pushed behind RolePassCodePage with
                                // the "Supervisor" role, so the passcode page comes first and is
                                // given the target page to open.
                                await Navigation.PushAsync(new RolePassCodePage(new ProcessStandAlonePage(vm._SaleOrderDto), "Supervisor"));
                                break;
                        }
                    }
                });
            }

            // The binding context is set before InitializeComponent, so bindings created while the
            // XAML loads resolve against vm from the start.
            BindingContext = vm;

            InitializeComponent();

            // Clears the app-wide order as soon as this page is built. EditTicket copies the order
            // back into App.SaleOrder when the user returns to editing.
            App.SaleOrder = new SaleOrderDto();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the order to editing by a route that depends on the business type. Hybrid opens
        /// a web view keyed by order number and id. Otherwise App.SaleOrder and
        /// App.SaleItemQuantity are restored from this order before navigating. TraditionalSalon
        /// replaces this page with Ticket3Page, and any other type pops to the root page.
        /// </summary>
        async System.Threading.Tasks.Task EditTicket()
        {
            if (App.BusinessType.Contains("Hybrid"))
            {
                await Navigation.PushAsync(new SalonSelectProviderWebViewPage(vm._SaleOrderDto.OrderNumber, vm._SaleOrderDto.Id));
            }
            else
            {
                App.SaleOrder = vm._SaleOrderDto;
                // Sums the quantities of all items, e.g. quantities 2, 1 and 0.5 give 3.5.
                App.SaleItemQuantity = (from x in vm._SaleOrderDto.SaleOrderItems select x.Quantity).Sum();

                if (App.BusinessType.Contains("TraditionalSalon"))
                {
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        // This page is removed before the push, so Back from Ticket3Page does not
                        // return to payment selection.
                        Navigation.RemovePage(this);
                        await Navigation.PushAsync(new Ticket3Page());
                    }
                }
                else
                {
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Splits the order by seat, but only when every item has a Location and at least two
        /// distinct locations exist. The view model performs the split and returns the new order
        /// number, which is shown before popping to the root page.
        /// </summary>
        async System.Threading.Tasks.Task SplitOrder()
        {
            // Any item with a null or empty Location blocks the split with an alert before any
            // other check runs.
            var emptyTiems = from x in vm._SaleOrderDto.SaleOrderItems where string.IsNullOrEmpty(x.Location) select x;
            if (emptyTiems.FirstOrDefault() != null)
            {
                await DisplayAlert("All item must be seat assigned", "Please replace unseated item with new seated item", "OK");
                return;
            }

            // An order with zero or one item falls to "Nothing to split".
            if (vm._SaleOrderDto.SaleOrderItems.Count() > 1)
            {
                var firstSeat = vm._SaleOrderDto.SaleOrderItems.FirstOrDefault().Location;
                var haveDifferentSeat = false;

                // Compares every item with the first item's seat. For example, seats "1","1","2"
                // set the flag, and seats "1","1","1" lead to "No different seat to split".
                foreach (var itm in vm._SaleOrderDto.SaleOrderItems)
                {
                    if (itm.Location != firstSeat)
                    {
                        haveDifferentSeat = true;
                    }
                }

                if (haveDifferentSeat)
                {
                    // DisplayAlert returns true only for "YES"; CANCEL leaves the order unchanged
                    // and the page in place.
                    if (await DisplayAlert("Split Order By Seat#", "Are you sure to split this order?", "YES", "CANCEL"))
                    {
                        var newNo = await vm.SplitOrderByBySeat();


                        await DisplayAlert("Split Order " + newNo, "", "OK");

                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopToRootAsync();
                        }
                    }
                }
                else
                {
                    await DisplayAlert("No different seat to split", "", "OK");
                }
            }
            else
            {
                await DisplayAlert("Nothing to split", "", "OK");
            }
        }

        /// <summary>
        /// Offers splits from 2 to 16 and stores the choice in App.SplitBy and
        /// App.SplittedPaymentAmount for later payment pages. Cancel or dismissing the sheet sets
        /// the amount to 0 and leaves App.SplitBy as it was. The action sheet title shows the
        /// current balance due.
        /// </summary>
        async System.Threading.Tasks.Task SplitPayment()
        {
            var splitBy = string.Empty;

            splitBy = await DisplayActionSheet(string.Format("Balance due: {0:c}", vm._SaleOrderDto.BalanceDue), "Cancel", null,
                "Split 2",
                "Split 3",
                "Split 4",
                "Split 5",
                "Split 6",
                "Split 7",
                "Split 8",
                "Split 9",
                "Split 10",
                "Split 11",
                "Split 12",
                "Split 13",
                "Split 14",
                "Split 15",
                "Split 16"
                );

            switch (splitBy)
            {
                case "Split 2":
                    App.SplitBy = 2;
                    // Each part is rounded to two decimals with Math.Round's default
                    // midpoint-to-even rule, e.g. a balance of 100 split 3 gives 33.33, and 10.25
                    // split 2 gives 5.125, which becomes 5.12.
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 2), 2);
                    break;
                case "Split 3":
                    App.SplitBy = 3;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 3), 2);
                    break;
                case "Split 4":
                    App.SplitBy = 4;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 4), 2);
                    break;
                case "Split 5":
                    App.SplitBy = 5;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 5), 2);
                    break;
                case "Split 6":
                    App.SplitBy = 6;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 6), 2);
                    break;
                case "Split 7":
                    App.SplitBy = 7;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 7), 2);
                    break;
                case "Split 8":
                    App.SplitBy = 8;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 8), 2);
                    break;
                case "Split 9":
                    App.SplitBy = 9;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 9), 2);
                    break;
                case "Split 10":
                    App.SplitBy = 10;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 10), 2);
                    break;
                case "Split 11":
                    App.SplitBy = 11;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 11), 2);
                    break;
                case "Split 12":
                    App.SplitBy = 12;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 12), 2);
                    break;
                case "Split 13":
                    App.SplitBy = 13;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 13), 2);
                    break;
                case "Split 14":
                    App.SplitBy = 14;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 14), 2);
                    break;
                case "Split 15":
                    App.SplitBy = 15;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 15), 2);
                    break;
                case "Split 16":
                    App.SplitBy = 16;
                    App.SplittedPaymentAmount = Math.Round((vm._SaleOrderDto.BalanceDue / 16), 2);
                    break;
                default:
                    App.SplittedPaymentAmount = 0;
                    break;
            }

            // A zero amount, from Cancel or from a zero balance, skips the confirmation entirely.
            if (App.SplittedPaymentAmount > 0)
            {
                if (!await DisplayAlert(
                    string.Format("Each payment will be : {0:c}", App.SplittedPaymentAmount),
                    "Hit OK to continue", "OK", "Cancel"))
                {
                    // Declining the per-payment amount reverts to a single payment of the full
                    // balance rather than clearing the values.
                    App.SplitBy = 1;
                    App.SplittedPaymentAmount = vm._SaleOrderDto.BalanceDue;
                }
            }


        }

        /// <summary>
        /// Sends the unpaid ticket to every configured output in turn. The checks are independent,
        /// so a device with POSX, a Pax terminal and a receipt printer IP prints on all three.
        /// </summary>
        async System.Threading.Tasks.Task PrintTicket()
        {
            if (App.UsePOSX)
            {
                // This call is not awaited, so the later outputs start without waiting for it.
                vm.PrintUnpaidReceiptOnPosx();
            }

            if (App.UseEloPaypoint)
            {
                vm.PrintUnpaidReceiptOnElo();
            }

            // Only the three listed Pax series types print through paymentService; other terminal
            // types skip this step.
            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                App.TerminalType == PaymentTerminalType.Pax_E_Series)
            {
                await PrintUnpaidReceiptOnTerminal();
            }

            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await vm.PrintUnpaidReceiptOnNetworkPrinter();
            }
        }

        /// <summary>
        /// Same sequence as PrintTicket, but with the kitchen variants where they exist. The Elo
        /// step calls the same unpaid-receipt method as PrintTicket.
        /// </summary>
        async System.Threading.Tasks.Task PrintKitchenCopy()
        {
            if (App.UsePOSX)
            {
                await vm.PrintKitchenCopyOnPosxPrinter();
            }

            if (App.UseEloPaypoint)
            {
                vm.PrintUnpaidReceiptOnElo();
            }

            if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                App.TerminalType == PaymentTerminalType.Pax_E_Series)
            {
                await PrintKitchenOnTerminal();
            }

            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
            {
                await vm.PrintKitchenCopyOnReceiptPrinter();
            }
        }

        /// <summary>
        /// Builds the customer-facing unpaid ticket. The lines are, in order: the business header,
        /// the order details, the items with provider and modifier names, then the totals and a
        /// print timestamp. The backslash prefixes on each line are sent to the terminal unchanged.
        /// Header lines whose App values are null or empty are left out.
        /// </summary>
        private async System.Threading.Tasks.Task PrintUnpaidReceiptOnTerminal()
        {
            PrintTextRequest request = new PrintTextRequest();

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

            request.PrintData.PrintLines.Add(new PrintLine { content = "" });

            request.PrintData.PrintLines.Add(new PrintLine { content = @"\CORDER TICKET" });
            request.PrintData.PrintLines.Add(new PrintLine { content = @"\LOrder #: " + vm._SaleOrderDto.OrderNumber });
            // {0:d} uses the current culture's short date, and hh mm tt gives 12-hour time, e.g.
            // 14:05 prints as "02 05 PM".
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LDate: {0:d}", vm._SaleOrderDto.OrderDate) });
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LTime: {0:hh mm tt}", vm._SaleOrderDto.OrderDate) });

            if (!string.IsNullOrEmpty(vm._SaleOrderDto.TableName))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\LTable: " + vm._SaleOrderDto.TableName });
            }

            if (!string.IsNullOrWhiteSpace(vm._SaleOrderDto.CustomerFullName))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\LCustomer: " + vm._SaleOrderDto.CustomerFullName });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = " " });

            foreach (var item in vm._SaleOrderDto.SaleOrderItems)
            {
                // A fractional quantity such as 2.5 prints as is. A whole quantity goes through
                // Math.Truncate before formatting.
                if ((item.Quantity - Math.Truncate(item.Quantity)) > 0)
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\L{0}x {1}\R{2:c}", item.Quantity, item.Name, item.UnitPrice) });
                }
                else
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\L{0}x {1}\R{2:c}", Math.Truncate(item.Quantity), item.Name, item.UnitPrice) });
                }

                if (!string.IsNullOrEmpty(item.ProviderName))
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = @"\L tech: " + item.ProviderName });
                }

                // Each modifier prints by name only under its item.
                foreach (var mot in item.Modifiers)
                {
                    var modifierPrice = mot.Price == 0 ? string.Empty : mot.Price.ToString("c");

                    request.PrintData.PrintLines.Add(new PrintLine { content = @"\L * " + mot.Name });
                }
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = " " });

            // The "Total" label carries SubtotalBeforeTax. Tax and service charge lines appear
            // only when positive.
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LTotal:\R{0:c}", vm._SaleOrderDto.SubtotalBeforeTax) });

            if (vm._SaleOrderDto.SaleTax > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LTax:\R{0:c}", vm._SaleOrderDto.SaleTax) });
            }

            if (vm._SaleOrderDto.Tips > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LService charge:\R{0:c}", vm._SaleOrderDto.Tips) });
            }

            // The grand total line appears only when it exceeds the pre-tax subtotal, e.g.
            // subtotal 20 and grand total 21.60 prints both. Balance due prints only when
            // positive.
            if (vm._SaleOrderDto.SubtotalBeforeTax < vm._SaleOrderDto.GrandTotal)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LGrand total:\R{0:c}", vm._SaleOrderDto.GrandTotal) });
            }

            if (vm._SaleOrderDto.BalanceDue > 0)
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LBalance due:\R{0:c}", vm._SaleOrderDto.BalanceDue) });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = " " });

            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\CPrinted on {0}", DateTime.Now) });
            // Three newlines end the request, after the timestamp line.
            request.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

            // Any exception from PrintText is caught and dropped, so the toolbar action ends with
            // no alert either way.
            try
            {
                await paymentService.PrintText(request);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the kitchen ticket. It has only the business name, the short order number, the
        /// table and customer, the same item, provider and modifier lines as the unpaid ticket, and
        /// an item count. No totals are printed.
        /// </summary>
        private async System.Threading.Tasks.Task PrintKitchenOnTerminal()
        {
            PrintTextRequest request = new PrintTextRequest();

            request.PrintData.PrintLines.Add(new PrintLine { content = @"\C" + App.BusinessName });
            request.PrintData.PrintLines.Add(new PrintLine { content = "" });

            request.PrintData.PrintLines.Add(new PrintLine { content = @"\CORDER TICKET" + "\n" });
            // The kitchen copy uses ShortOrderNumber rather than OrderNumber, with an extra \3
            // prefix that is also used on the table line.
            request.PrintData.PrintLines.Add(new PrintLine { content = @"\LOrder #: \3" + vm._SaleOrderDto.ShortOrderNumber });
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LDate: {0:d}", vm._SaleOrderDto.OrderDate) });
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LTime: {0:hh mm tt}", vm._SaleOrderDto.OrderDate) });

            if (!string.IsNullOrEmpty(vm._SaleOrderDto.TableName))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\LTable: \3" + vm._SaleOrderDto.TableName });
            }

            if (!string.IsNullOrWhiteSpace(vm._SaleOrderDto.CustomerFullName))
            {
                request.PrintData.PrintLines.Add(new PrintLine { content = @"\LCustomer: " + vm._SaleOrderDto.CustomerFullName });
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = " " });

            foreach (var item in vm._SaleOrderDto.SaleOrderItems)
            {
                if ((item.Quantity - Math.Truncate(item.Quantity)) > 0)
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\L{0}x {1}\R{2:c}", item.Quantity, item.Name, item.UnitPrice) });
                }
                else
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\L{0}x {1}\R{2:c}", Math.Truncate(item.Quantity), item.Name, item.UnitPrice) });
                }

                if (!string.IsNullOrEmpty(item.ProviderName))
                {
                    request.PrintData.PrintLines.Add(new PrintLine { content = @"\L tech: " + item.ProviderName });
                }

                foreach (var mot in item.Modifiers)
                {
                    var modifierPrice = mot.Price == 0 ? string.Empty : mot.Price.ToString("c");

                    request.PrintData.PrintLines.Add(new PrintLine { content = @"\L * " + mot.Name });
                }
            }

            request.PrintData.PrintLines.Add(new PrintLine { content = " " });

            // ItemCount comes from the order as stored and is not computed from the lines printed
            // above.
            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\LITEM COUNT: \I{0}" + "\n", vm._SaleOrderDto.ItemCount) });

            request.PrintData.PrintLines.Add(new PrintLine { content = string.Format(@"\CPrinted on {0}", DateTime.Now) });
            request.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

            // As with the unpaid ticket, failures from the terminal print call are caught and
            // dropped.
            try
            {
                await paymentService.PrintText(request);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both lifecycle overrides only call the base class, so nothing on this page is refreshed
        /// when it reappears after a payment page is popped.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #endregion
    }
}
