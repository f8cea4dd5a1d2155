/*
 * Runs the main point-of-sale ordering page. The constructor resolves device and app-launch
 * services and creates a CategoryCloudViewModel as the binding context. In POS mode it also adds
 * overflow toolbar entries before the XAML loads. ActionCmdInit fills each still-null view-model
 * callback with a lambda that shows alerts, prompts or toasts, or pushes pages, so the view model
 * can drive the UI without a reference to the page. GestureInit attaches tap handlers to named
 * XAML elements. Item edits change the shared App.SaleOrder, then refresh item totals,
 * App.SaleItemQuantity, the cart and the checkout command's enabled state, in that order.
 */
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
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryCloud : ContentPage
    {
        /// <summary>
        /// Platform service used for the short toasts shown after gratuity changes and for
        /// view-model notifications.
        /// </summary>
        private IDeviceInfo deviceInfo;
        decimal _currentPrice = 0;
        Entry _currentPriceEntry;
        /// <summary>
        /// Holds the command most recently passed to the VerifyCheckout callback; it is set before
        /// any prompt is shown.
        /// </summary>
        private string _currentCommand;
        private readonly IOpenAppService openAppService;

        private DeviceUserDto _currentUser;

        /// <summary>
        /// Created in the constructor and set as BindingContext; every callback, gesture handler
        /// and prompt reads and writes the order through it.
        /// </summary>
        CategoryCloudViewModel vm;
        public CategoryCloud()
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            openAppService = DependencyService.Get<IOpenAppService>();

            vm = new CategoryCloudViewModel();
            this.BindingContext = vm;

            // Toolbar entries exist only in POS mode. Each goes into the Secondary (overflow)
            // area, and each handler is an async lambda that awaits a page-level task.
            if (vm.IsPOS)
            {
                if (App.UseTableMapping)
                {
                    // The table map entry appears only when App.UseTableMapping is on.
                    ToolbarItems.Add(new ToolbarItem("Table Map ", null, async () => await GotoTableMap(), ToolbarItemOrder.Secondary, 0));
                }

                ToolbarItems.Add(new ToolbarItem("Pending-Tickets ", null, async () => await GotoPendingTickets(), ToolbarItemOrder.Secondary, 0));
                ToolbarItems.Add(new ToolbarItem("Online-Orders ", null, async () => await OnlineOrders(), ToolbarItemOrder.Secondary, 0));
                
                // The card payments entry is hidden for this one terminal type; otherwise it calls
                // DisplayTrans with an empty string.
                if (App.TerminalType != PaymentTerminalType.Bluebamboo_N910)
                {
                    ToolbarItems.Add(new ToolbarItem("Card Payments ", null, async () => await DisplayTrans(""), ToolbarItemOrder.Secondary, 0));
                }
                
                

                ToolbarItems.Add(new ToolbarItem("Gift Card ", null, async () => await CheckGiftCard(), ToolbarItemOrder.Secondary, 0));
                ToolbarItems.Add(new ToolbarItem("Logout ", null, async () => await Logout(false), ToolbarItemOrder.Secondary, 0));
            }

            // This must run before GestureInit, which adds recognizers directly to the XAML-named
            // elements phoneOrder, scrollUpTicket, resetTicket, carSelect and guestsSelect.
            InitializeComponent();

            ActionCmdInit();

            GestureInit();

            
            GetAuthenticated();

        }

        private async Task OnlineOrders()
        {
            // Opens another installed app through its URI scheme; this page is not involved beyond
            // launching it.
            await openAppService.LaunchUriScheme("com.prinozo.orderman");
        }

        private async Task ClearTerm()
        {
            // Asks the view model's payment service to clear its message.
            await vm.paymentService.ClearMessage();
        }

        /// <summary>
        /// Sends the current order to the kitchen without checking out, then resets the ticket. The
        /// checks run in order: a grand total above zero, a configured kitchen printer address, a
        /// table if one is required, and phone-order qualification. A DineIn business always
        /// qualifies. Any other business qualifies only when the table name contains PHONE,
        /// CURBSIDE or ONLINE in any case; for example, "Curbside 3" becomes "CURBSIDE 3" and
        /// qualifies.
        /// </summary>
        private async Task GotoPhoneOrderAsync()
        {
            if (App.SaleOrder.GrandTotal <= 0)
            {
                await DisplayAlert("Nothing to submit", "", "OK");
                return;
            }


            if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
            {
                var isPhoneOrder = App.BusinessType == OrderBusinessTypes.DineIn ? true : false;
                if (!isPhoneOrder)
                {
                    isPhoneOrder = string.IsNullOrEmpty(App.SaleOrder.TableName) == false && (App.SaleOrder.TableName.ToUpper().Contains("PHONE") || App.SaleOrder.TableName.ToUpper().Contains("CURBSIDE") || App.SaleOrder.TableName.ToUpper().Contains("ONLINE"));
                }

                // This check comes after qualification, so a missing table blocks submission for
                // dine-in orders as well.
                if (App.TableRequired && string.IsNullOrEmpty(App.SaleOrder.TableName))
                {
                    isPhoneOrder = false;
                    await DisplayAlert("Table required", "", "OK");
                    return;
                }
               

                if (isPhoneOrder)
                {
                    if (App.AutoGratuity)
                    {
                        // The service-charge question appears when either the view model's guest
                        // count or the order's GuestCount reaches App.AutoGratuityStartingGuests.
                        // For example, with a threshold of 6, an order with GuestCount 6 is asked.
                        if (vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            var gratuityResponse = await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO");
                            if (gratuityResponse)
                            {
                                // The charge is the pre-tax subtotal times the rate, rounded to
                                // cents with midpoints away from zero. For example, 52.37 × 0.18 =
                                // 9.4266 becomes 9.43, and a raw 0.125 becomes 0.13 rather than
                                // 0.12.
                                var serviceCharge = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(serviceCharge);
                                deviceInfo.ShortToast($"{App.AutoGratuityRate * 100}% tip added: {serviceCharge:c}");

                            }
                            else
                            {
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }
                    }

                    // The order is submitted first and reset only afterwards. The table column
                    // then shows the view model's pending-order colour.
                    await vm.OnSubmitOrderOnly(true);
                    await vm.ResetOrder();
                    tableColumn.BackgroundColor = vm.PendingOrderColor;
                }
                else
                {
                    await DisplayAlert("Not set as phone/curbside order", "", "OK");
                }
            }
            else
            {
                await DisplayAlert("Kitchen printer not configured", "Go to Settings/App Settings to configured kitchen printer", "OK");
            }
        }

        protected void GestureInit()
        {
            // Tapping the phone-order element runs the full submit-to-kitchen flow.
            phoneOrder.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await GotoPhoneOrderAsync();
                })
            });

            scrollUpTicket.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Scrolls the ticket back to the top with animation.
                    await ticketScrollView.ScrollToAsync(0, 0, true);
                })
            });

            resetTicket.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Only OK clears the ticket: it empties the phone entry, resets the order
                    // through the view model and refreshes the cart.
                    var response = await DisplayAlert("CLEAR TICKET", "Are you sure to clear the ticket?", "OK", "CANCEL");
                    if (response)
                    {
                        CustomerPhoneEntry.Text = string.Empty;
                        await vm.ResetOrder();
                        vm.UpdateCart();
                    }
                })
            });

            carSelect.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    var color = await DisplayActionSheet("Select Vehicle Color", "Cancel", null, "White vehicle ",
                        "Black vehicle ", "Silver vehicle ", "Gold vehicle ",
                        "Beige vehicle ", "Darkgray vehicle ", "Blue vehicle ",
                        "Brown vehicle", "Red vehicle ", "Green vehicle ");


                    // Cancel or a tap outside returns "Cancel" or null, and leaves the notes
                    // alone; the chosen colour replaces any existing order notes.
                    if (!string.IsNullOrEmpty(color) && color != "Cancel")
                    {
                        // The colour label is written both to the notes entry and to
                        // App.SaleOrder.Notes, so the page and the order agree. Most labels keep
                        // their trailing space.
                        OrderNotesEntry.Text = color;
                        App.SaleOrder.Notes = color;
                    }
                })
            });

            guestsSelect.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {

                    // The choices start at 2 guests; "12+" stands for twelve or more.
                    var guest = await DisplayActionSheet("Select Number Of Guests", "Cancel", null, "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12+");

                    if (!string.IsNullOrEmpty(guest) && guest != "Cancel")
                    {
                        var guestNum = 1;
                        // The parse result is ignored; TryParse overwrites the initial 1.
                        int.TryParse(guest.Replace("+", ""), out guestNum);

                        // For example, "12+" loses its "+" and parses to 12, so GuestCount is set
                        // to 12.
                        App.SaleOrder.GuestCount = guestNum;
                        vm.UpdateCart();
                    }
                })
            });
        }

        /// <summary>
        /// Each callback is assigned only when it is still null, so a handler already set on the
        /// view model is kept. The async lambdas become Action delegates, so they run as async
        /// void: the view model's call returns at the first await and cannot observe any exception.
        /// </summary>
        protected void ActionCmdInit()
        {
            if (vm.UpdateTitle == null)
            {
                // Refreshes the terminal user name shown on screen.
                vm.UpdateTitle = new Action(async () =>
                {
                    await UpdateTerminalUserNameOnScreen();
                });
            }

            if (vm.ScrollUpTicket == null)
            {
                vm.ScrollUpTicket = new Action(async () =>
                {
                    // Unlike the tap handler, this programmatic scroll to the top is not animated.
                    await ticketScrollView.ScrollToAsync(0, 0, false);
                });
            }

            if (vm.ShowQuantity == null)
            {
                vm.ShowQuantity = new Action<SaleOrderItemDto>(async (orderItem) =>
                {
                    await DisplayQuantityPrompt(orderItem);
                });
            }

            if (vm.OpenModifier == null)
            {
                vm.OpenModifier = new Action<SaleOrderItemDto>(async (item) =>
                {
                    await OpenItemModify(item);
                });
            }

            if (vm.OpenAddOnGroupAction == null)
            {
                // Finds the item's category in App.Categories by CategoryId, then the product
                // within it by ListProductId. The add-on page opens modally only when both are
                // found and either the product has add-on groups or the category has modifiers.
                vm.OpenAddOnGroupAction = new Action<SaleOrderItemDto>(async (saleOrderItem) =>
                {
                    ListProductDto listProduct = new ListProductDto();

                    var category = App.Categories.Where(x => x.Id == saleOrderItem.CategoryId).FirstOrDefault();
                    if (category != null)
                    {
                        listProduct = category.ListProducts.Where(x => x.Id == saleOrderItem.ListProductId).FirstOrDefault();
                    }

                    var addOns = listProduct?.AddonGroups.ToList();

                    if (listProduct != null && category != null)
                    {
                        var modifiers = category.Modifiers.ToList();
                        if (addOns.Any() || modifiers.Any())
                        {
                            await this.Navigation.PushModalAsync(new AddonPage(saleOrderItem));
                        }
                    }

                });
            }

            if (vm.DisplayTrans == null)
            {
                // Builds a multi-line summary of the transaction. Amount fields arrive as strings
                // in cents and are divided by 100, so "1250" shows as $12.50. A field that fails
                // to parse counts as 0.
                vm.DisplayTrans = new Action<DisplayTransResponse>(async (trans) =>
                {
                    var message = string.Empty;
                    message = message + "Trans No: " + trans.RefNum + "\n";
                    message = message + "Card Type: " + trans.CardType + "\n";
                    // Only the stored account-number fragment is shown, after a fixed mask prefix.
                    message = message + "Card #: ****" + trans.BogusAccountNum + "\n";
                    decimal approvedAmount = 0;
                    decimal.TryParse(trans.ApprovedAmount, out approvedAmount);
                    message = message + string.Format("Approved Amount: {0:c}\n", approvedAmount / 100);

                    decimal tipAmount = 0;
                    decimal.TryParse(trans.TipAmount, out tipAmount);
                    // Tip, cash back and surcharge lines appear only when their amount is above
                    // zero.
                    if (tipAmount > 0)
                    {
                        message += string.Format("Tip: {0:c}\n", tipAmount/100);
                    }

                    decimal cashBackAmount = 0;
                    decimal.TryParse(trans.CashBackAmount, out cashBackAmount);
                    if (cashBackAmount > 0)
                    {
                        message += string.Format("Cash back: {0:c}\n", cashBackAmount/100);
                    }

                    decimal surchargeAmount = 0;
                    decimal.TryParse(trans.SurchargeAmount, out surchargeAmount);
                    if (surchargeAmount > 0)
                    {
                        message += string.Format("Non cash adj: {0:c}\n", surchargeAmount/100);
                    }

                    message = message + "Auth Code: " + trans.AuthCode + "\n";
                    message = message + "Message: " + trans.Message + "\n";

                    message = message + "Order #: " + trans.ECRRefNum + "\n";
                    message = message + "Timestamp: " + trans.Timestamp + "\n";

                    var myTitle = "Transaction";
                    // The title changes from Transaction to Order for this terminal type, and both
                    // the alert and the follow-up prompt use it.
                    if (App.TerminalType == PaymentTerminalType.Bluebamboo_N910)
                    {
                        myTitle = "Order";
                    }
                    // VIEW MORE returns true and DONE returns false.
                    var viewMoreResponse = await DisplayAlert(myTitle, message, "VIEW MORE", "DONE");
                    if (viewMoreResponse)
                    {
                        int number = 0;
                        // The numeric prompt accepts at most three characters. Cancel, an empty
                        // entry or a non-numeric entry leaves number at 0, so no lookup happens.
                        // For example, "42" fetches transactions for "42".
                        var numberResult = await DisplayPromptAsync(myTitle.ToUpper() + " NUMBER",
                                                        "Current " + myTitle + " #: " + trans.RefNum,
                                                        "OK", "CANCEL", $"enter " + myTitle + " # here", 3, Keyboard.Numeric);
                        int.TryParse(numberResult, out number);
                        if (number > 0)
                        {
                            await vm.ViewTransactions(number.ToString());
                        }
                    }
                });
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = new Action<string>((s) =>
                {
                    deviceInfo.ShortToast(s);
                });
            }

            if (vm.VerifyCheckout == null)
            {
                // Runs before any checkout: first the same service-charge question as the
                // phone-order flow, then the customer check, and only then submission with the
                // given command.
                vm.VerifyCheckout = new Action<string>(async (command) =>
                {
                    _currentCommand = command;

                    if (App.AutoGratuity)
                    {
                        if (vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            var gratuityResponse = await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO");
                            if (gratuityResponse)
                            {
                                var serviceCharge = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(serviceCharge);
                                deviceInfo.ShortToast($"{App.AutoGratuityRate*100}% tip added: {serviceCharge:c}");
                                
                            }
                            else
                            {
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }
                    }

                    


                    // When a customer is required and the order has no customer first name, the
                    // user must confirm. Declining submits nothing, waits 500 ms and then focuses
                    // the customer phone entry.
                    if (App.CustomerRequired && string.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                    {
                        var yesToProceed = await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel");
                        if (yesToProceed)
                        {
                            await vm.OnSubmitOrderAndCheckout(command);
                        }
                        else
                        {
                            await Task.Delay(500);
                            this.CustomerPhoneEntry.Focus();
                        }
                    }
                    else
                    {
                        await vm.OnSubmitOrderAndCheckout(command);
                    }

                });
            }

            if (vm.GoToListProductPage == null)
            {
                vm.GoToListProductPage = new Action<CategoryDto>(async (cat) =>
                {
                    // Opens the product list for the chosen category on the navigation stack.
                    await this.Navigation.PushAsync(new ListProductPage(cat));
                });
            }

            if (vm.DisplayTicketMessage == null)
            {
                // After the alert is dismissed, the page pops back to the root of the navigation
                // stack if the stack has any pages.
                vm.DisplayTicketMessage = new Action<string>(async (s) =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                    if (this.Navigation.NavigationStack.Count > 0)
                    {
                        await this.Navigation.PopToRootAsync();
                    }
                });
            }

            // Unlike DisplayTicketMessage, this only shows the alert and leaves navigation alone.
            if (vm.DisplayLocalSavedTicket == null)
            {
                vm.DisplayLocalSavedTicket = new Action<string>(async (s) =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                   
                });
            }

            if (vm.PushToSelectPayment == null)
            {
                // Routes CASH, CARD and OTHERS to their payment pages, each given the view model's
                // order to check out; any other command does nothing. With supervised payment
                // options on, OTHERS first pushes a passcode page for the Supervisor role that
                // wraps the payment-method page.
                vm.PushToSelectPayment = new Action<string>(async (command) =>
                {
                    switch (command)
                    {
                        case "CASH":
                            await this.Navigation.PushAsync(new ProcessCashPayment2Page(vm._myOrderToCheckout));
                            break;
                        case "CARD":
                            await this.Navigation.PushAsync(new ProcessPayment2Page(vm._myOrderToCheckout, true));
                            break;
                        case "OTHERS":
                            if (App.SupervisedPaymentOptions)
                            {
                                await this.Navigation.PushAsync(new RolePassCodePage(new SelectPaymentMethod2Page(vm._myOrderToCheckout, vm._orderNumber), "Supervisor"));
                            }
                            else
                            {
                                await this.Navigation.PushAsync(new SelectPaymentMethod2Page(vm._myOrderToCheckout, vm._orderNumber));
                            }
                            break;
                    }
                });
            }

            if (vm.OpenTableWebView == null)
            {
                vm.OpenTableWebView = new Action(() =>
                {
                    // The push is started without being awaited.
                    this.Navigation.PushAsync(new TableLayoutWebViewPage("setTable"));
                });
            }

            if (vm.ClearCustomerPhoneBox == null)
            {
                vm.ClearCustomerPhoneBox = new Action(() =>
                {
                    CustomerPhoneEntry.Text = string.Empty;
                });
            }

            if (vm.DisplayPricePrompt == null)
            {
                vm.DisplayPricePrompt = new Action<SaleOrderItemDto>((item) =>
                {
                    // DisplayPricePrompt is async void, so this returns before the user answers.
                    DisplayPricePrompt(item);
                });
            }
        }

        
        private async Task CheckGiftCard()
        {
            await this.Navigation.PushAsync(new GiftCardBalancePage());
        }
        private async Task GotoTableMap()
        {
            // The first button, VIEW PENDING ORDERS, returns true and opens the table page with an
            // empty mode. SELECT TABLE opens it in setTable mode.
            var res = await DisplayAlert("SELECT TABLE or VIEW PENDING ORDERS?", "Please select an option", "VIEW PENDING ORDERS", "SELECT TABLE");
            if (res)
            {
                await this.Navigation.PushAsync(new TableLayoutWebViewPage(""));
            }
            else
            {
                await this.Navigation.PushAsync(new TableLayoutWebViewPage("setTable"));
            }

        }

        private async Task GotoPendingTickets()
        {
            await this.Navigation.PushAsync(new Checkout2Page());
        }

        /// <summary>
        /// Turns an item into a single free unit: quantity 1, unit price 0, and a name suffix. Each
        /// call adds another suffix to the name.
        /// </summary>
        private void SetItemAsFreeOfCharge(SaleOrderItemDto orderItem)
        {
            orderItem.Quantity = 1;
            orderItem.UnitPrice = 0;
            orderItem.Name = orderItem.Name + " *FREE*";
            orderItem.ComputeValues();

            // The current provider is stamped on the item unless it is a gift card; with no
            // provider the item's existing provider values stay.
            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            // The total item count is recomputed as the sum of every line's quantity, which may
            // include fractions, before the cart and the checkout button state refresh.
            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        /// <summary>
        /// An empty answer or Cancel returns without changing the item. Any other text that fails
        /// to parse, or parses to 0, gives quantity 1. For example, "abc" gives 1 and "2.5" gives
        /// 2.5, since quantities are decimal.
        /// </summary>
        private async Task DisplayQuantityPrompt(SaleOrderItemDto orderItem)
        {

            var result = await DisplayPromptAsync(orderItem.Name ?? "",
                                            "Enter quantity as you wish. Leave empty for 1",
                                             "OK", "Cancel", null, -1, Keyboard.Numeric);
            if (!string.IsNullOrEmpty(result))
            {
                decimal rslt = 1;
                decimal.TryParse(result, out rslt);
                if (rslt == 0) rslt = 1;
                orderItem.Quantity = rslt;
            }
            else
            {
                return;
            }

            // Totals are recomputed before the provider stamp and the cart refresh, so the cart
            // shows the new quantity.
            orderItem.ComputeValues();

            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Follows the quantity prompt's rules but sets the unit price. An empty answer or Cancel
        /// changes nothing, "4.75" sets 4.75, and "0" or unparsable text sets the price to 1.
        /// </summary>
        private async void DisplayPricePrompt(SaleOrderItemDto orderItem)
        {
            var result = await DisplayPromptAsync(orderItem.Name ?? "",
                                "Enter new price. Leave empty for unchange",
                                 "OK", "Cancel", null, -1, Keyboard.Numeric);
            if (!string.IsNullOrEmpty(result))
            {
                decimal rslt = 1;
                decimal.TryParse(result, out rslt);
                if (rslt == 0) rslt = 1;
                orderItem.UnitPrice = rslt;
            }
            else
            {
                return;
            }

            orderItem.ComputeValues();

            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        /// <summary>
        /// An empty answer, Cancel, "0" or unparsable text leaves the item unchanged. Otherwise the
        /// unit price drops by that percentage and a modifier note records it. For example, 10 on
        /// 20.00 gives 18.00 with note "Disc 10%"; a second 10 gives 16.20, because discounts
        /// compound and add another note.
        /// </summary>
        private async void DisplayIndividualDiscountPrompt(SaleOrderItemDto orderItem)
        {
            var result = await DisplayPromptAsync(orderItem.Name ?? "",
                                "Enter discount percentage. Leave empty for unchange",
                                 "OK", "Cancel", null, -1, Keyboard.Numeric);
            if (!string.IsNullOrEmpty(result))
            {
                decimal rslt = 0;
                decimal.TryParse(result, out rslt);
                if (rslt == 0) return;

                // The percentage is applied to the current unit price, not to an original price,
                // and no range is enforced on it.
                orderItem.UnitPrice = orderItem.UnitPrice - (orderItem.UnitPrice * rslt / 100);

                orderItem.Modifiers.Add(new ModifierDto() { Note = $"Disc {rslt}%" });
            }
            else
            {
                return;
            }

            orderItem.ComputeValues();

            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Opens the passcode page for the given provider's report.
        /// </summary>
        private async Task GotoTechAccount(ProviderDto provider)
        {
            await this.Navigation.PushAsync(new ProviderReportPassCodePage(provider));
        }
    }
}
