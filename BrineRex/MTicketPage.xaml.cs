/*
 * Runs the ticket screen of a point-of-sale app, where items are edited, customers are attached
 * and checkout is started on the shared App.SaleOrder. The constructor binds an MTicketViewModel
 * and then fills its delegate hooks, so that view-model logic can ask this page to show alerts and
 * prompts, scroll, or push payment, modifier and product pages. Price, quantity and discount edits
 * are gated on App.TerminalUser.IsSupervisor. For a non-supervisor, the focus handlers save the
 * current user in _currentUser before calling Logout(true). The Completed handlers for price and
 * discount later put that saved user back. Quantity and price changes recompute the item, refresh
 * the cart and echo the item to the configured customer display.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using BrineRex.Payment;
using BrineRex.Helpers;
using Newtonsoft.Json;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MTicketPage : ContentPage
    {
        /// <summary>
        /// Platform service from DependencyService, used here only for short and long toasts.
        /// </summary>
        IDeviceInfo deviceInfo;
        /// <summary>
        /// Price read from the focused price box before editing; Price_Completed uses it as the
        /// base for percentage input and then resets it to 0.
        /// </summary>
        private decimal _currentPrice;
        /// <summary>
        /// Price box that _currentPrice was read from, so a different box triggers a fresh read.
        /// </summary>
        private Entry _currentPriceEntry;
        /// <summary>
        /// Checkout command last passed to VerifyCheckout; GetCustomerAsync reuses it for kiosk
        /// checkout.
        /// </summary>
        private string _currentCommand;
        /// <summary>
        /// User who was logged in when a supervisor-only field was focused, held so the Completed
        /// handlers can restore App.TerminalUser afterwards.
        /// </summary>
        private DeviceUserDto _currentUser;
        private MTicketViewModel vm;

        public MTicketPage()
        {
            // Resolved before InitializeComponent so it is set before any handler can use it.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            vm = new MTicketViewModel();
            // The binding context is set before the XAML is loaded, so its bindings resolve
            // against vm from the start.
            BindingContext = vm;
            InitializeComponent();   

            ToolbarItems.Add(new ToolbarItem("Pending-Tickets ", null, async () => await GotoPendingTickets(), ToolbarItemOrder.Primary));
            ToolbarItems.Add(new ToolbarItem("Out ", null, async () => await Logout(false), ToolbarItemOrder.Primary));
            // Shows the passcode page modally if the terminal is not yet authenticated; async
            // void, so the constructor continues without waiting.
            GetAuthenticated();
            ActionCmdInit();
            // Needs to run after InitializeComponent, because it attaches recognizers to elements
            // named in the XAML.
            GestureInit();
        }

        private async Task ClearTerm()
        {
            // Clears whatever message the payment service is currently showing.
            await vm.paymentService.ClearMessage();
        }

        /// <summary>
        /// Sends the order to the kitchen without checkout, then resets the ticket. This needs a
        /// positive total and a kitchen printer IP. The business type must be "DineIn", or the
        /// table name, in any case, must contain PHONE or CURBSIDE; for example, "Curbside 2"
        /// upper-cases to "CURBSIDE 2" and qualifies.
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
                if (App.BusinessType == "DineIn" || (!string.IsNullOrEmpty(App.SaleOrder.TableName) && (App.SaleOrder.TableName.ToUpper().Contains("PHONE") || App.SaleOrder.TableName.ToUpper().Contains("CURBSIDE"))))
                {
                    await vm.OnSubmitOrderOnly(true);
                    await vm.ResetOrder();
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

        /// <summary>
        /// Wires each view-model delegate to page UI. A delegate is assigned only while it is null,
        /// so a handler already set on vm is kept.
        /// </summary>
        protected void ActionCmdInit()
        {
            if (vm.ScrollUpTicket == null)
            {
                vm.ScrollUpTicket = new Action(async () =>
                {
                    // Jumps to the top without animation; the tap gesture in GestureInit uses an
                    // animated scroll instead.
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
                vm.OpenModifier = new Action<SaleOrderItemDto>(async item =>
                {
                    await OpenItemModify(item);
                });
            }
            
            if (vm.OpenAddOnGroupAction == null)
            {
                vm.OpenAddOnGroupAction = new Action<SaleOrderItemDto>(async saleOrderItem =>
                {
                    await Navigation.PushModalAsync(new AddonPage(saleOrderItem));
                });
            }

            if (vm.DisplayTrans == null)
            {
                // Formats a payment transaction for an alert. ApprovedAmount arrives as a string
                // in cents, so "12345" parses to 12345 and shows as $123.45. A value that does not
                // parse shows as $0.00.
                vm.DisplayTrans = new Action<DisplayTransResponse>(async trans =>
                {
                    string transDetails = string.Empty;
                    transDetails += "Trans No: " + trans.RefNum + "\n";
                    transDetails += "Card Type: " + trans.CardType + "\n";
                    transDetails += "Card No: ****" + trans.BogusAccountNum + "\n";
                    decimal appAmt = 0;
                    decimal.TryParse(trans.ApprovedAmount, out appAmt);
                    transDetails += string.Format("Approved Amount: {0:c}\n", appAmt / 100);
                    transDetails += string.Format("Tip: {0:c}\n", trans.TipAmount);
                    transDetails += "Cash back: " + trans.CashBackAmount + "\n";
                    transDetails += "Non cash adj: " + trans.SurchargeAmount + "\n";
                    transDetails += "Auth Code: " + trans.AuthCode + "\n";
                    transDetails += "Message: " + trans.Message + "\n";
                    transDetails += "Ticket No: " + trans.ECRRefNum + "\n";
                    transDetails += "Timestamp: " + trans.Timestamp + "\n";
                    // The alert returns true for "VIEW MORE", which leads to a lookup of another
                    // transaction by number.
                    var c = await DisplayAlert("Transaction", transDetails, "VIEW MORE", "DONE");
                    if (c)
                    {
                        var n = 0;
                        // The prompt allows at most 3 numeric characters. Cancel, an empty entry
                        // or unparseable text leaves n at 0, and nothing is looked up.
                        int.TryParse(await
                            DisplayPromptAsync("TRANSACTION NUMBER", "Current transaction #: " + trans.RefNum, "OK",
                                "CANCEL", "enter transaction # here", 3, Keyboard.Numeric), out n);
                        if (n > 0)
                        {
                            await vm.ViewTransactions(n.ToString());
                        }
                    }
                });
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = new Action<string>(s =>
                {
                    deviceInfo.ShortToast(s);
                });
            }

            if (vm.VerifyCheckout == null)
            {
                // Runs before checkout. It can offer a service charge, then asks for confirmation
                // when a customer is required but missing. The command is stored first so that
                // GetCustomerAsync can use it later.
                vm.VerifyCheckout = new Action<string>(async command =>
                {
                    _currentCommand = command;

                    if (App.AutoGratuity)
                    {
                        // The service-charge offer appears when either the counted guests or the
                        // order's GuestCount reaches the configured threshold.
                        if (vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            var c = await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO");
                            if (c)
                            {
                                // Rate is applied to the pre-tax subtotal, rounded to cents with
                                // halves away from zero; a subtotal of 80.00 at a rate of 0.18
                                // gives 14.40, and the toast reads "18% tip added".
                                var tip = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(tip);
                                deviceInfo.ShortToast($"{App.AutoGratuityRate * 100}% tip added: {tip:c}");
                            }
                            else
                            {
                                // Declining removes any service charge already applied instead of
                                // leaving it in place.
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }
                    }

                    // The check uses only CustomerFirstName, so an order whose customer has just a
                    // last name still counts as having no customer.
                    if (App.CustomerRequired && string.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                    {
                        var c = await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel");
                        if (c)
                        {
                            await vm.OnSubmitOrderAndCheckout(command);
                        }
                        else
                        {
                            // On cancel, after a short pause, focus goes to the phone entry so a
                            // customer can be looked up.
                            await Task.Delay(500);
                            CustomerPhoneEntry.Focus();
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
                vm.GoToListProductPage = new Action<CategoryDto>(async cat =>
                {
                    await Navigation.PushAsync(new ListProductPage(cat));
                });
            }

            if (vm.DisplayTicketMessage == null)
            {
                // After the message is dismissed, the navigation stack is popped back to its root
                // page when it has any pages.
                vm.DisplayTicketMessage = new Action<string>(async s =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                    if (Navigation.NavigationStack.Count > 0)
                        await Navigation.PopToRootAsync();
                });
            }
            
            if (vm.DisplayLocalSavedTicket == null)
            {
                // Same alert as DisplayTicketMessage but with no navigation afterwards.
                vm.DisplayLocalSavedTicket = new Action<string>(async s =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                });
            }

            if (vm.PushToSelectPayment == null)
            {
                // Opens the payment page for the order being checked out. "CASH" and "CARD" open
                // fixed pages. "OTHERS" opens the method list, placed behind a supervisor passcode
                // page when SupervisedPaymentOptions is on. Any other string does nothing.
                vm.PushToSelectPayment = new Action<string>(async commandType =>
                {
                    switch (commandType)
                    {
                        case "CASH":
                            await Navigation.PushAsync(new ProcessCashPayment2Page(vm._myOrderToCheckout));
                            break;

                        case "CARD":
                            await Navigation.PushAsync(new ProcessPayment2Page(vm._myOrderToCheckout, true));
                            break;

                        case "OTHERS":
                            if (App.SupervisedPaymentOptions)
                            {
                                await Navigation.PushAsync(new RolePassCodePage(new SelectPaymentMethod2Page(vm._myOrderToCheckout,vm._orderNumber),"Supervisor"));
                            }
                            else
                            {
                                await Navigation.PushAsync(new SelectPaymentMethod2Page(vm._myOrderToCheckout, vm._orderNumber));
                            }
                            break;
                        default:
                            break;
                    }
                });
            }

            if (vm.OpenTableWebView == null)
            {
                vm.OpenTableWebView = new Action(() =>
                {
                    // The push is not awaited, so the action returns before navigation finishes.
                    Navigation.PushAsync(new TableLayoutWebViewPage("setTable"));
                });
            }

            if (vm.ClearCustomerPhoneBox == null)
            {
                vm.ClearCustomerPhoneBox = new Action(() =>
                {
                    CustomerPhoneEntry.Text = string.Empty;
                });
            }
        }

        private async Task CheckGiftCard()
        {
            await Navigation.PushAsync(new GiftCardBalancePage());
        }

        private async Task GotoPendingTickets()
        {
            await Navigation.PushAsync(new Checkout2Page());
        }

        private async Task GotoSaleReport()
        {
            // The report page is wrapped in a passcode page for the "Controller" role.
            await Navigation.PushAsync(new RolePassCodePage(new SaleReportPage(),"Controller"));
        }

        /// <summary>
        /// Turns an item into a single free unit: quantity 1, price 0, and " *FREE*" appended to
        /// its name. It then follows the same recompute, cart refresh and customer-display steps as
        /// the quantity and price prompts.
        /// </summary>
        private void SetItemAsFreeOfCharge(SaleOrderItemDto orderItem)
        {
            orderItem.Quantity = 1;
            orderItem.UnitPrice = 0;
            orderItem.Name += " *FREE*";
            orderItem.ComputeValues();

            // When a provider is selected on vm, it is stamped on the item; gift cards never get
            // one.
            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            // Cart item count is the sum of quantities over every item, so fractional quantities
            // count as fractions.
            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            // Lets the checkout button re-evaluate whether it can run now that the cart changed.
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            #region eloPayPoint or X Customer Display
            // Only one customer display is updated: Elo PayPoint first, then the POS X displays,
            // otherwise the HP display service.
            if (App.UseEloPaypoint)
            {
              vm.eloPaypoint.ShowCustomerDisplay(orderItem.Name ?? "", $"{orderItem.SubtotalBeforeTax:c}+");
            }
            else if (App.UsePOSX)
            {
                VFDService.Print(orderItem.Name, $"{orderItem.SubtotalBeforeTax:c}+");
                VFDService.PrintViceLCD(new VFDdata
                {
                    type = "text",
                    title = orderItem.Name ?? "",
                    content = $"{orderItem.SubtotalBeforeTax:c}"
                });
            }
            else
            {
                HPCFDService.PrintHPCDF(new HPCFDdata()
                {
                    Name = orderItem.NameNotes,
                    Amount = orderItem.SubtotalBeforeTax,
                    ImageUrl = CFDEnum.ShoppingCart.ToString()
                });
            }
            #endregion
        }

        /// <summary>
        /// Asks for a new quantity. Cancel or an empty reply returns before anything changes. Text
        /// that does not parse, or "0", becomes 1; any other parsed value, including a negative
        /// one, is stored as it stands.
        /// </summary>
        private async Task DisplayQuantityPrompt(SaleOrderItemDto orderItem)
        {
            var p = await DisplayPromptAsync(orderItem.Name ?? "", "Enter quantity as you wish. Leave empty for 1", "OK", "Cancel", null, -1, Keyboard.Numeric);
            if (!string.IsNullOrEmpty(p))
            {
                decimal qty = 1;
                decimal.TryParse(p, out qty);
                if (qty == 0)
                    qty = 1;

                orderItem.Quantity = qty;
            }
            else
            {
                return;
            }

            // Recomputes the item's totals from the new quantity before the cart total is
            // refreshed.
            orderItem.ComputeValues();

            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            #region eloPayPoint or X Customer Display
            if (App.UseEloPaypoint)
            {
                vm.eloPaypoint.ShowCustomerDisplay(orderItem.Name ?? "", $"{orderItem.SubtotalBeforeTax:c}+");
            }
            else if (App.UsePOSX)
            {
                VFDService.Print(orderItem.Name, $"{orderItem.SubtotalBeforeTax:c}+");
                VFDService.PrintViceLCD(new VFDdata
                {
                    type = "text",
                    title = orderItem.Name ?? "",
                    content = $"{orderItem.SubtotalBeforeTax:c}"
                });
            }
            else
            {
                HPCFDService.PrintHPCDF(new HPCFDdata()
                {
                    Name = orderItem.NameNotes,
                    Amount = orderItem.SubtotalBeforeTax,
                    ImageUrl = CFDEnum.ShoppingCart.ToString()
                });
            }
            #endregion
        }

        /// <summary>
        /// Asks for a new unit price and otherwise mirrors DisplayQuantityPrompt. Empty or
        /// cancelled input keeps the price. Text that does not parse, or "0", sets the unit price
        /// to 1.
        /// </summary>
        private async void DisplayPricePrompt(SaleOrderItemDto orderItem)
        {
            var p = await DisplayPromptAsync(orderItem.Name ?? "", "Enter new price. Leave empty for unchange", "OK", "Cancel", null, -1, Keyboard.Numeric);
            if (!string.IsNullOrEmpty(p))
            {
                decimal qty = 1;
                decimal.TryParse(p, out qty);
                if (qty == 0)
                    qty = 1;

                orderItem.UnitPrice = qty;
            }
            else
            {
                return;
            }

            // Totals must be recomputed from the new unit price before the display shows
            // SubtotalBeforeTax.
            orderItem.ComputeValues();

            if (vm._provider != null && !orderItem.IsGiftCard)
            {
                orderItem.ProviderId = vm._provider.Id;
                orderItem.ProviderName = vm._provider.Name;
            }

            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            #region eloPayPoint or X Customer Display
            if (App.UseEloPaypoint)
            {
                vm.eloPaypoint.ShowCustomerDisplay(orderItem.Name ?? "", $"{orderItem.SubtotalBeforeTax:c}+");
            }
            else if (App.UsePOSX)
            {
                VFDService.Print(orderItem.Name, $"{orderItem.SubtotalBeforeTax:c}+");
                VFDService.PrintViceLCD(new VFDdata
                {
                    type = "text",
                    title = orderItem.Name ?? "",
                    content = $"{orderItem.SubtotalBeforeTax:c}"
                });
            }
            else
            {
                HPCFDService.PrintHPCDF(new HPCFDdata()
                {
                    Name = orderItem.NameNotes,
                    Amount = orderItem.SubtotalBeforeTax,
                    ImageUrl = CFDEnum.ShoppingCart.ToString()
                });
            }
            #endregion
        }


        protected void GestureInit()
        {
            scrollUpTicket.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(async() => { await ticketScrollView.ScrollToAsync(0, 0, true); })
                });            
            
            // Clearing the ticket asks for confirmation; it also empties the phone box, which
            // ResetOrder does not touch here.
            resetTicket.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(async () => 
                    {
                        var confirm = await DisplayAlert("CLEAR TICKET", "Are you sure to clear the ticket?", "OK", "CANCEL");
                        if (confirm)
                        {
                            CustomerPhoneEntry.Text = string.Empty;
                            await vm.ResetOrder();
                        }
                    })
                });

            carSelect.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        // DisplayActionSheet returns "Cancel" when the cancel button is chosen, so
                        // both that value and null or empty are ignored.
                        var selection = await DisplayActionSheet("Select Vehicle Color", "Cancel", null, "White vehicle ", "Black vehicle ", "Silver vehicle ", "Grey vehicle ", "Blue vehicle ", "Beige vehicle ", "Brown vehicle", "Red vehicle ", "Green vehicle ", "Orange vehicle ", "Yellow vehicle " );
                        if (!string.IsNullOrEmpty(selection) && selection != "Cancel")
                        {
                            // The chosen color is written both to the notes box and directly to
                            // the order, so it holds even if the box is not edited further.
                            OrderNotesEntry.Text = selection;
                            App.SaleOrder.Notes = selection;
                        }
                    })
                });
        }

        private async Task GotoTechAccount(ProviderDto provider)
        {
            await Navigation.PushAsync(new ProviderReportPassCodePage(provider));
        }

        /// <summary>
        /// Refreshes the page from App.SaleOrder each time it appears, because other pages may have
        /// changed the order meanwhile.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
      
            // Only PAX AR series terminals get their message cleared here; the call is not
            // awaited.
            if (App.TerminalType == PaymentTerminalType.Pax_AR_Series)
            {
                vm.paymentService.ClearMessage();
            }
            vm.UpdateCart();
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            // The table name is shown only when a table in vm.TableList matches both the order's
            // TableId and TableName. For order 7, the label becomes "7 T5  " followed by the
            // customer name.
            if (vm.TableList.Where(x => x.Id == App.SaleOrder.TableId && x.Name == App.SaleOrder.TableName).FirstOrDefault() != null) {
                vm.CustomerName = $"{App.SaleOrder.ShortOrderNumber:#0} {App.SaleOrder.TableName}  {App.SaleOrder.CustomerFullName}";
            }
            else
            {
                vm.CustomerName = $"{App.SaleOrder.ShortOrderNumber:#0} {App.SaleOrder.CustomerFullName}";
            }

            OrderNotesEntry.Text = App.SaleOrder.Notes;

            // A positive LocalId marks an order that has been saved locally; otherwise the ticket
            // is new.
            if (App.SaleOrder.LocalId > 0)
            {
                vm.Title = $"Ticket #{App.SaleOrder.ShortOrderNumber} ({App.SaleOrder.LocalId})";
            }
            else
                vm.Title = "New Ticket";
        }

        /// <summary>
        /// async void, so callers cannot await it and cannot see failures from the modal push.
        /// </summary>
        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                await Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

        private async Task GotoTicketPage()
        { 
            // Pushes only when the navigation stack already holds a page.
            if (Navigation.NavigationStack.Any())
            {
                await Navigation.PushAsync(new Ticket3Page());
            }
        }

        /// <summary>
        /// A non-supervisor may delete only items not yet printed for service. Otherwise a toast is
        /// shown and Logout(true) is awaited. Unlike the price and discount paths, the current user
        /// is not saved first.
        /// </summary>
        private async Task RemoveItem(SaleOrderItemDto item)
        {
            if (App.TerminalUser.IsSupervisor || !item.ServicePrinted)
            {
                vm.DeleteSaleOrderItem(item);
            }
            else
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                await Logout(true);
            }
        }

        /// <summary>
        /// Duplicates an item into the order as a new, unprinted line stamped with the current
        /// time. Modifiers are rebuilt as new objects with only Note and Price copied, so the clone
        /// does not share modifier instances with the source.
        /// </summary>
        private void CloneItem(SaleOrderItemDto item)
        {
            var clone = new SaleOrderItemDto
            {
                CreatedOn = DateTime.Now,
                Discount = item.Discount,
                GrandTotal = item.GrandTotal,
                IsGiftCard = item.IsGiftCard,
                Location = item.Location,
                Name = item.Name,
                Notes = item.Notes,
                OrderNumber = item.OrderNumber,
                PrinterName = item.PrinterName,
                ProductId = item.ProductId,
                ListProductId = item.ListProductId,
                CategoryId = item.CategoryId,
                ProviderId = item.ProviderId,
                ProviderName = item.ProviderName,
                Quantity = item.Quantity,
                SaleTax = item.SaleTax,
                SaleTaxRate = item.SaleTaxRate,
                ServicePrinted = false,
                StandardCost = item.StandardCost,
                SubtotalBeforeTax = item.SubtotalBeforeTax,
                Tip = item.Tip,
                UnitPrice = item.UnitPrice,
                UnitPriceBeforeDiscount = item.UnitPriceBeforeDiscount,
        };

            foreach (var modifier in item.Modifiers)
            {
                var m = new ModifierDto()
                {
                    Note = modifier.Note,
                    Price = modifier.Price
                };
                clone.Modifiers.Add(m);
            }

            App.SaleOrder.SaleOrderItems.Add(clone);
            // Refreshes the view model's item list so the new line appears.
            vm.UpdateSaleOrderItems();
        }

        private void Quantity_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        /// <summary>
        /// Checks the selected item before a quantity edit. If a non-supervisor selects an item
        /// whose kitchen notes contain the check-mark character, a toast is shown, the user is
        /// saved and Logout(true) is awaited. With no item selected, the user is told to select one
        /// first.
        /// </summary>
        private async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            if (vm.SelectedSaleOrderItem != null)
            {
                if (!App.TerminalUser.IsSupervisor && vm.SelectedSaleOrderItem.KitchenNameNotes.Contains("✓"))
                {
                    deviceInfo.LongToast("SUPERVISOR's permission required");
                    _currentUser = App.TerminalUser;
                    await Logout(true);
                }
            }
            else
            {
                await DisplayAlert("Please tap on item's name to confirm before edit quantity", "", "OK");
            }
        }

        private void Quantity_Unfocused(object sender, FocusEventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        /// <summary>
        /// Applies a supervisor's price edit; for other users it does nothing. An entry such as
        /// "10%" is read as a markdown from the price saved on focus: with _currentPrice 20, the
        /// box becomes 20 * (1 - 10/100) = 18.0. The user saved by the focus handler is then
        /// restored.
        /// </summary>
        private void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                Entry txt = (Entry)sender;
                if (string.IsNullOrEmpty(txt.Text))
                    return;

                if (txt.Text.Contains("%"))
                {
                    decimal percent = 0;
                    // If the text without "%" does not parse, percent stays 0 and the box is set
                    // to the unchanged saved price.
                    decimal.TryParse(txt.Text.Replace("%", ""), out percent);
                    txt.Text = (_currentPrice * (1 - percent / 100)).ToString();
                }

                vm.UpdateSaleOrderItems();
                // Reset so the next focus reads a fresh base price.
                _currentPrice = 0;
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// Only supervisors may edit prices; anyone else goes through the save-user-and-logout
        /// path. For a supervisor, the "$" sign is stripped so the box holds a number
        /// decimal.TryParse can read.
        /// </summary>
        private async void Price_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
            else
            {
                Entry txt = (Entry)sender;
                txt.Text = txt.Text.Replace("$", "");
                // The original price is captured once per edit or when another price box is
                // focused, so focusing the same field again does not replace it with a value
                // already changed.
                if (_currentPrice == 0 || _currentPriceEntry != txt)
                {
                    decimal.TryParse(txt.Text, out _currentPrice);
                    _currentPriceEntry = txt;
                }
            }
        }

        /// <summary>
        /// Leaving the box does not apply the price; only Price_Completed does.
        /// </summary>
        private async void Price_Unfocused(object sender, FocusEventArgs e)
        {
            await DisplayAlert("Warning", "You need to hit Enter to apply changes", "OK");
        }

        /// <summary>
        /// Applies a supervisor's discount and restores any user saved in DiscountEntry_Focused,
        /// updating the login label to match. An empty box is set to "0" first, for any user.
        /// </summary>
        private void DiscountEntry_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(DiscountEntry.Text))
                DiscountEntry.Text = "0";

            if(App.TerminalUser.IsSupervisor)
            {
                vm.ApplyDiscount();

                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    if (App.TerminalUser.UserName != null) vm.TerminalUserName = " login user: " + App.TerminalUser.UserName?.ToUpper();
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// Same supervisor gate as Price_Focused: the current user is saved before Logout(true), so
        /// DiscountEntry_Completed can restore it.
        /// </summary>
        private async void DiscountEntry_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
        }

        /// <summary>
        /// Looks up a customer by phone number and, depending on the reply and the app mode,
        /// attaches the customer, checks out, clears the fields, or opens the new-customer page.
        /// </summary>
        private async Task GetCustomerAsync()
        {
            if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
            {
                return;
            }
            // Brackets, spaces and dashes are removed, and fewer than 10 characters ends the
            // lookup silently; "(234) 567-8901" becomes "2345678901", which has exactly 10.
            string customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            if (customerPhone.Length < 10)
            {
                return;
            }
            vm.IsBusy = true;
            // IsBusy is set around the lookup so the page can show progress; the digits-only
            // helper strips anything left, such as a leading "+".
            var customer = await vm.GetCustomerAsync(StringHelpers.GetDigitOnly(customerPhone));
            vm.IsBusy = false;
            // A customer without a non-blank FullName is handled as not found and goes to the
            // new-customer page.
            if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
            {
                string s = string.Empty;
                foreach (var item in customer.LastSaleOrderItems)
                {
                    s += " -- " + item.NameNotes + "\n";
                }
                // In kiosk mode with items on the ticket, accepting attaches the customer and
                // checks out at once with the command last given to VerifyCheckout. With an empty
                // ticket, only the details are shown.
                if (App.AppFunction.Contains("KIOSK"))
                {
                    if (App.SaleOrder.ItemCount > 0)
                    {
                        var c = await DisplayAlert("Customer: " + customer.FullName, $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{s}\n\nCheck out now?", "CHECK OUT", "NOT NOW");
                        if (c)
                        {
                            vm.CustomerName = customer.FullName;
                            App.SaleOrder.CustomerId = customer.Id;
                            App.SaleOrder.CustomerPhone = customer.Phone;
                            App.SaleOrder.CustomerFirstName = customer.FirstName;
                            App.SaleOrder.CustomerLastName = customer.LastName;
                            App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;
                            // Overwrites the stored phone with the digits typed, in place of the
                            // customer record's own phone assigned above.
                            App.SaleOrder.CustomerPhone = customerPhone;
                            await vm.OnSubmitOrderAndCheckout(_currentCommand);
                        }
                    }
                    else
                    {
                        await DisplayAlert("Customer: " + customer.FullName, $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{s}", "OK");
                    }                    
                }
                else
                {
                    // The alert returns true for "ADD", which copies the customer onto the order.
                    // "CLEAR" wipes the phone box and every customer field, setting CustomerId to
                    // 0.
                    var i = await DisplayAlert("Customer: " + customer.FullName, $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{s}", "ADD", "CLEAR");
                    if (i)
                    {
                        vm.CustomerName = customer.FullName;
                        App.SaleOrder.CustomerId = customer.Id;
                        App.SaleOrder.CustomerPhone = customer.Phone;
                        App.SaleOrder.CustomerFirstName = customer.FirstName;
                        App.SaleOrder.CustomerLastName = customer.LastName;
                        App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;  
                    }
                    else
                    {
                        CustomerPhoneEntry.Text = string.Empty;
                        vm.CustomerName = string.Empty;
                        App.SaleOrder.CustomerId = 0;
                        App.SaleOrder.CustomerPhone = string.Empty;
                        App.SaleOrder.CustomerFirstName = string.Empty;
                        App.SaleOrder.CustomerLastName = string.Empty;
                        App.SaleOrder.CustomerEmailAddress = string.Empty;

                    }
                }
            }
            else
            {
                // The typed phone is stored on the order before the new-customer page opens.
                App.SaleOrder.CustomerPhone = customerPhone;
                await Navigation.PushAsync(new SaleOrderPage_Customer(customerPhone));
            }
        }
    }
}
