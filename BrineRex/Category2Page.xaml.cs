/*
 * Runs the point-of-sale ticket screen. The constructor builds the toolbar from the app mode and
 * screen width, plugs page dialogs and navigation into the view model's callback delegates, and
 * attaches tap handlers; the rest react to ticket taps and entry events. State is shared through
 * static App members, chiefly App.SaleOrder, App.TerminalUser and App.TerminalAuthenticated.
 * Checkout passes through the VerifyCheckout delegate, which may add a service charge, demand or
 * confirm a customer, and then calls the view model's OnSubmitOrderAndCheckout. When a
 * non-supervisor touches a price, discount or quantity, their user is parked in _currentUser and
 * they are forced to the passcode page; the parked user is put back once a supervisor completes
 * the edit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Helpers;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Category2Page : ContentPage
    {
        IDeviceInfo deviceInfo;
        Category2ViewModel vm;
        /// <summary>
        /// Price read when a price entry gains focus, used as the base for a percentage entered in
        /// Price_Completed; zero means no price is saved.
        /// </summary>
        decimal _currentPrice;
        /// <summary>
        /// The price entry whose value is held in _currentPrice, so focusing a different row's
        /// price box takes a fresh reading.
        /// </summary>
        Entry _currentPriceEntry;
        /// <summary>
        /// Command passed to the last VerifyCheckout call, kept so GetCustomerAsync can resume
        /// checkout after a kiosk customer lookup.
        /// </summary>
        string _currentCommand;
        /// <summary>
        /// Terminal user displaced by a forced supervisor logout; restored and cleared when a
        /// supervisor completes a price or discount edit.
        /// </summary>
        DeviceUserDto _currentUser;

        public Category2Page()
        {
            InitializeComponent();

            // The view model and device service must exist before ActionCmdInit and GestureInit,
            // which assign to and call into them.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            vm = new Category2ViewModel();

            ActionCmdInit();

            // Kiosk mode gets only the Log out item; other modes add check-ins and tickets, and
            // wider screens add more below.
            if (!App.AppFunction.Contains("KIOSK"))
            {
                ToolbarItems.Add(new ToolbarItem("Checked-Ins ", null, () => { GoToCheckInListPage(); }, ToolbarItemOrder.Primary, 0));
                ToolbarItems.Add(new ToolbarItem("Tickets ", null, async () => { await GoToTicketPage(); }, ToolbarItemOrder.Primary, 0));

                // Table view needs a screen wider than 720; salon business types, compared in
                // lower case, also get the tech view and the scheduler.
                if (App.ScreenWidth > 720)
                {
                    ToolbarItems.Add(new ToolbarItem("View-Tables", null, () => { GoToTableLayoutPage(); }, ToolbarItemOrder.Primary, 0));

                    if (App.BusinessType.ToLower().Contains("salon"))
                    {
                        ToolbarItems.Add(new ToolbarItem("View-Tech", null, () => { GoToTechViewPage(); }, ToolbarItemOrder.Primary, 0));
                        ToolbarItems.Add(new ToolbarItem("Scheduler", null, async () => { await GoToSchedulerPage(); }, ToolbarItemOrder.Primary, 0));
                    }
                }
            }

            ToolbarItems.Add(new ToolbarItem("Log out ", null, () => { GotoLogout(); }, ToolbarItemOrder.Primary, 0));

            GestureInit();


            BindingContext = vm;

            // GetAuthenticated is async void, so the constructor returns before any passcode page
            // is pushed.
            this.GetAuthenticated();
        }

        /// <summary>
        /// Each delegate is assigned only when still null, so a handler the view model already
        /// holds is never replaced.
        /// </summary>
        protected void ActionCmdInit()
        {
            if (vm.DisplayNotification == null) {
                vm.DisplayNotification = (s) => {
                    deviceInfo.ShortToast(s);
                };
            }

            if (vm.VerifyCheckout == null) {
                // Called by the view model before checkout; every branch either returns early to
                // wait on the user or ends in OnSubmitOrderAndCheckout.
                vm.VerifyCheckout = async (command) => {
                    _currentCommand = command;

                    if (App.AutoGratuity)
                    {
                        // The service-charge prompt appears when either the view model's guest
                        // count or the order's GuestCount reaches the threshold.
                        if (vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            var response = await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO");

                            if (response)
                            {
                                // With SubtotalBeforeTax 123.45 and a rate of 0.18 the product
                                // 22.221 rounds to 22.22, and the toast reads "18% tip added:"
                                // followed by that amount in currency format.
                                var tipAmount = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(tipAmount);
                                deviceInfo.ShortToast(string.Format("{0}% tip added: {1:c}", App.AutoGratuityRate * 100, tipAmount));
                            }
                            else
                            {
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }
                    }

                    // In kiosk mode a phone number is mandatory; with a phone but no matched
                    // customer, the lookup runs and checkout resumes from GetCustomerAsync instead
                    // of here.
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                        {
                            await DisplayAlert("Customer request", "Please enter your phone #", "OK");

                            await Task.Delay(500);

                            CustomerPhoneEntry.Focus();
                            return;
                        }
                        else if (App.SaleOrder.CustomerId == 0)
                        {
                            await GetCustomerAsync();
                            return;
                        }
                    }
                    else
                    {
                        // Outside kiosk mode, checkout without a customer needs confirmation only
                        // when CustomerRequired is set and no first name is on the order.
                        if (App.CustomerRequired && string.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                        {
                            var answer = await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel");
                            if (answer)
                            {
                                await vm.OnSubmitOrderAndCheckout(command);
                            }
                            else
                            {
                                // Waits half a second after the alert closes before moving focus
                                // to the phone entry.
                                await Task.Delay(500);

                                CustomerPhoneEntry.Focus();
                            }
                            return;
                        }
                    }

                    // Reached only when no prompt above diverted the flow.
                    await vm.OnSubmitOrderAndCheckout(command);
                };
            }

            if (vm.GoToListProductPage == null) {
                vm.GoToListProductPage = async (BrineRex.DtoModels.CategoryDto cat) => {
                    await Navigation.PushAsync(new ListProductPage(cat));
                };
            }


            // After the user dismisses the ticket message, the navigation stack is unwound to the
            // root page.
            if (vm.DisplayTicketMessage == null) {
                vm.DisplayTicketMessage = async (s) => {
                    await DisplayAlert("Ticket Information", s, "DONE");

                    if (Navigation.NavigationStack.Count > 0) {
                        await Navigation.PopToRootAsync();
                    }
                };
            }

            if (vm.DisplayLocalSavedTicket == null) {
                vm.DisplayLocalSavedTicket = async (s) => {
                    await DisplayAlert("Ticket Information", s, "DONE");
                };
            }

            // Kiosk orders go straight to payment processing with the flag set to true; other
            // modes open the payment method picker with the order number.
            if (vm.PushToSelectPayment == null) {
                vm.PushToSelectPayment = async () => {

                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        await Navigation.PushAsync(new ProcessPaymentPage(vm._myOrderToCheckout, true));

                    }
                    else
                    {
                        await Navigation.PushAsync(new SelectPaymentMethod2Page(vm._myOrderToCheckout, vm._orderNumber));
                    }
                };
            }

            if (vm.OpenTableWebView == null)
            {
                // The push is not awaited, so the delegate returns before navigation finishes.
                vm.OpenTableWebView = () => {
                    Navigation.PushAsync(new TableLayoutWebViewPage("setTable"));
                };
            }

            if (vm.ClearCustomerPhoneBox == null)
            {
                vm.ClearCustomerPhoneBox = () =>
                {
                    // Lets the view model empty the phone entry, which is page-owned and not
                    // reached through bindings.
                    CustomerPhoneEntry.Text = string.Empty;
                };
            }
        }

        protected void GestureInit() {            
            // Tapping the cart icon opens the ticket page.
            shoppingCart.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    Navigation.PushAsync(new Ticket2Page());
                })
            });

            this.refreshCategories.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(async () => {
                    // Passes true when reloading categories from the refresh icon.
                    await vm.OnLoadCategoriesAsync(true);
                })
            });

            resetTicket.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The phone entry is cleared along with the order, so a stale number does not
                    // remain for the next ticket.
                    var answer = await DisplayAlert("CLEAR TICKET", "Are you sure to clear the ticket?", "OK","CANCEL");
                    if (answer)
                    {
                        CustomerPhoneEntry.Text = string.Empty;
                        await vm.ResetOrder();
                    }
                })
            });

            carSelect.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The chosen color label, including its trailing space as listed, is written
                    // to both the notes entry and the order's Notes.
                    var action = await DisplayActionSheet("Select Vehicle Color", "Cancel", null, "White vehicle ", "Black vehicle ", "Silver vehicle "
                        , "Grey vehicle ", "Blue vehicle ", "Beige vehicle ", "Brown vehicle", "Red vehicle ", "Green vehicle ", "Orange vehicle ", "Yellow vehicle ");

                    if (!string.IsNullOrEmpty(action) && action != "Cancel")
                    {
                        OrderNotesEntry.Text = action;
                        App.SaleOrder.Notes = action;
                    }
                })
            });
        }

        async Task GoToSchedulerPage()
        {
            await Navigation.PushAsync(new SalonAppointmentWebViewPage());
        }

        /// <summary>
        /// Supervisors can always delete; others can delete only items whose service ticket is not
        /// yet printed, else they are forced to the passcode page with the item kept.
        /// </summary>
        async Task RemoveItem(SaleOrderItemDto item)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                vm.DeleteSaleOrderItem(item);
            }
            else
            {
                if (item.ServicePrinted)
                {
                    deviceInfo.LongToast("SUPERVISOR's permission required");

                    // Unlike the price and discount handlers, no user is parked in _currentUser
                    // here, so nothing is restored later.
                    await Logout(true);
                }
                else
                {
                    vm.DeleteSaleOrderItem(item);
                }

            }
        }

        async Task GoToTicketPage()
        {
            await Navigation.PushAsync(new Checkout2Page());
        }

        /// <summary>
        /// Shows the passcode page modally when the terminal is not yet authenticated.
        /// </summary>
        async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                // small delay, to make sure pincode can be pushed back after App restart
                await Task.Delay(2000);

                await Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

        async void GotoLogout()
        {
            await Logout(false);
        }

        /// <summary>
        /// Does nothing when the terminal is not authenticated. Logout is allowed with an empty
        /// ticket, for a supervisor, or when autoLogout is true; the forced path skips the
        /// open-ticket check so the order survives the supervisor sign-in.
        /// </summary>
        async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                if (!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor || autoLogout)
                {
                    // Cleared before pushing the passcode page.
                    App.TerminalAuthenticated = false;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
                }
            }
        }

        void GoToCheckInListPage() {
            Navigation.PushAsync(new CheckinListPage(false));
        }

        void GoToTableLayoutPage()
        {
            Navigation.PushAsync(new TableLayoutWebViewPage(""));
        }

        void GoToTechViewPage()
        {
            Navigation.PushAsync(new Tech2Page(null, null, null));
        }

        /// <summary>
        /// Runs each time the page shows, including on return from other pages, and pulls current
        /// values from App into the view model; any exception is shown as a toast instead of being
        /// thrown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (App.TerminalUser != null && App.TerminalUser.UserName != null)
                vm.TerminalUserName = " login user: " + App.TerminalUser.UserName.ToUpper();

            if (App.Categories != null && App.Categories.Any()) {
                // An empty or null App.Categories leaves the view model's current categories in
                // place.
                vm.Categories = App.Categories;
            }

            try {
                vm.UpdateCart();

                vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

                vm.TableName = App.SaleOrder.TableName;

                vm.OrderNotes = App.SaleOrder.Notes;

                // In kiosk mode a table name set on App overrides the order's and is written back
                // to both the order and the view model.
                if (App.AppFunction.Contains("KIOSK") && !string.IsNullOrEmpty(App.TableName))
                    vm.TableName =  App.SaleOrder.TableName = App.TableName;

                // A pending order id is consumed once and reset to zero, so returning to the page
                // does not reload it.
                if(App.SaleOrderIdToOpen > 0)
                {
                    vm.LoadSingleOrder(App.SaleOrderIdToOpen);
                    App.SaleOrderIdToOpen = 0;
                }

                // Derives the discount percentage from the pre-discount total; for example,
                // subtotal 90 and discount 10 give 10 / 100 × 100 = 10. The guard prevents
                // dividing by zero.
                if (App.SaleOrder.SubtotalBeforeTax + App.SaleOrder.Discount > 0 && App.SaleOrder.Discount > 0)
                    vm.DiscountPercentage = Math.Round((App.SaleOrder.Discount
                    / (App.SaleOrder.SubtotalBeforeTax + App.SaleOrder.Discount)) * 100, 0);

            }
            catch (Exception ex) {
                deviceInfo.ShortToast(ex.Message);
            }
        }


        /// <summary>
        /// Opens the sale order page.
        /// </summary>
        async void CheckouBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SaleOrderPage());
        }

        /// <summary>
        /// Leaving the phone entry starts a customer lookup.
        /// </summary>
        async void CustomerPhone_Unfocused(object sender, FocusEventArgs e)
        {
            await GetCustomerAsync();
        }


        /// <summary>
        /// Looks up a customer by the phone entry. Unknown numbers lead to the new-customer page;
        /// found ones are attached to App.SaleOrder or offered for kiosk checkout.
        /// </summary>
        async Task GetCustomerAsync()
        {
            if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                return;

            // Strips parentheses, spaces and dashes, so "(555) 123-4567" becomes "5551234567";
            // fewer than ten characters after that means no lookup.
            var customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            if(customerPhone.Length < 10) {
                return;
            }

            vm.IsBusy = true;
            // StringHelpers.GetDigitOnly filters the stripped text again before it goes to the
            // view model.
            var customer = await vm.GetCustomerAsync(StringHelpers.GetDigitOnly(customerPhone));
            vm.IsBusy = false;

            // A match needs a non-null customer with a non-blank FullName; anything else counts as
            // a new customer.
            if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
            {
                var lastOrder = string.Empty;
                // Builds one " -- name" line per item of the customer's last order for the dialogs
                // below.
                foreach (var i in customer.LastSaleOrderItems)
                    lastOrder = lastOrder + " -- " + i.NameNotes + "\n";

                if (App.AppFunction.Contains("KIOSK"))
                {
                    // With items on the ticket the kiosk offers immediate checkout; with an empty
                    // ticket it only shows the customer's details.
                    if (App.SaleOrder.ItemCount > 0)
                    {
                        var answer = await DisplayAlert("Customer: " + customer.FullName,
                            $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{lastOrder}\n\nCheck out now?",
                            "CHECK OUT", "NOT NOW");

                        if (answer)
                        {
                            vm.CustomerName = customer.FullName;
                            App.SaleOrder.CustomerId = customer.Id;
                            App.SaleOrder.CustomerPhone = customer.Phone;
                            App.SaleOrder.CustomerFirstName = customer.FirstName;
                            App.SaleOrder.CustomerLastName = customer.LastName;
                            App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;

                            // Overwrites the phone stored on the customer record with the number
                            // typed into the entry.
                            App.SaleOrder.CustomerPhone = customerPhone;

                            // Resumes the checkout begun in VerifyCheckout with the command saved
                            // there.
                            await vm.OnSubmitOrderAndCheckout(_currentCommand);
                        }
                    }
                    else
                    {
                        await DisplayAlert("Customer: " + customer.FullName,
                            $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{lastOrder}", "OK");
                    }
                }
                else
                {
                    // Outside kiosk mode, ADD attaches the customer to the order, and CLEAR
                    // empties the entry and every customer field on the order.
                    var answer = await DisplayAlert("Customer: " + customer.FullName,
                            $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{lastOrder}",
                            "ADD", "CLEAR");

                    if (answer)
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
                        CustomerPhoneEntry.Text=string.Empty;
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
                // The typed number is kept on the order and handed to the page that creates the
                // customer.
                App.SaleOrder.CustomerPhone = customerPhone;
                await Navigation.PushAsync(new SaleOrderPage_Customer(customerPhone));
            }
        }



        /// <summary>
        /// Writes the chosen seat label, S1 through S30, into the selected item's Location and
        /// refreshes the ticket.
        /// </summary>
        async Task SelectSeat()
        {
            var seat = await DisplayActionSheet("Please select seat: ", "CANCEL", null, "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11", "S12", "S13", "S14", "S15", "S16", "S17", "S18", "S19", "S20", "S21", "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30");

            if (!string.IsNullOrEmpty(seat) && !seat.Equals("CANCEL"))
            {
                vm.SelectedSaleOrderItem.Location = seat;

                vm.OnRefreshTicket(null);
            }
        }

        /// <summary>
        /// Reloads providers each time so only currently checked-in technicians are offered.
        /// </summary>
        async Task SelectProvider()
        {
            await vm.ExecuteLoadProviders();

            var providerList = vm.GetProviderArray();

            if (!providerList.Any())
            {
                await DisplayAlert("No checked in technician found", "", "OK");
                return;
            }

            var providerStr = await DisplayActionSheet("Please select tech: ", "CANCEL", null, providerList);

            if (!string.IsNullOrEmpty(providerStr) && !providerStr.Equals("CANCEL"))
            {
                // Expects the chosen label to start with the provider id before the first dot; for
                // example "12.Name" gives id 12, which is then matched against ProviderList.
                var data = providerStr.Split('.').ToArray();
                vm.SelectedProvider = vm.ProviderList.Where(x => x.Id == long.Parse(data[0])).FirstOrDefault();

                if (vm.SelectedProvider != null)
                {
                    vm.SelectedSaleOrderItem.ProviderId = vm.SelectedProvider.Id;
                    vm.SelectedSaleOrderItem.ProviderName = vm.SelectedProvider.Name;
                }
            }

            // The ticket is refreshed even when the picker is cancelled.
            vm.OnRefreshTicket(null);
        }

        /// <summary>
        /// Non-supervisors are parked and forced to the passcode page. For supervisors, the dollar
        /// sign is removed so the text can be edited and parsed as a number.
        /// </summary>
        async void Price_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;

                await Logout(true);
            }
            else
            {
                var entryBox = (Entry)sender;

                if (!string.IsNullOrEmpty(entryBox.Text))
                {
                    entryBox.Text = entryBox.Text.Replace("$", "");
                    // The saved price is kept until Price_Completed resets it to zero or another
                    // price box is focused, so a second focus event on the same edit does not
                    // overwrite it with a price that was already edited.
                    if (_currentPrice == 0 || _currentPriceEntry != entryBox)
                    {
                        // A failed parse leaves _currentPrice at zero, so a later percentage entry
                        // yields zero.
                        decimal.TryParse(entryBox.Text, out _currentPrice);
                        _currentPriceEntry = entryBox;
                    }
                }
            }
        }

        /// <summary>
        /// The warning shows on every focus loss, because edits apply only through Price_Completed.
        /// </summary>
        async void Price_Unfocused(object sender, FocusEventArgs e)
        {
            await DisplayAlert("Warning", "You need to hit Enter to apply changes", "OK");
        }

        /// <summary>
        /// Runs when Enter is pressed in a price entry and applies the change only for a supervisor
        /// with non-empty text.
        /// </summary>
        void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                var entryBox = (Entry)sender;

                if (!string.IsNullOrEmpty(entryBox.Text))
                {
                    // A "%" entry is a discount off the saved price; with _currentPrice 20 and
                    // "25%" the text becomes 20 × (1 − 0.25) = 15.00.
                    if (entryBox.Text.Contains("%"))
                    {
                        decimal discount;
                        decimal.TryParse(entryBox.Text.Replace("%", ""), out discount);
                        entryBox.Text = (_currentPrice * (1 - discount / 100)).ToString();
                    }

                    vm.UpdateSaleOrderItems();
                    // Resetting the saved price lets the next focus take a fresh reading.
                    _currentPrice = 0;

                    // Puts back the user who was displaced when the edit began and refreshes the
                    // login label.
                    if (_currentUser != null)
                    {
                        App.TerminalUser = _currentUser;
                        if (App.TerminalUser.UserName != null)
                            vm.TerminalUserName = " login user: " + App.TerminalUser.UserName.ToUpper();
                        _currentUser = null;
                    }
                }
            }
        }

        /// <summary>
        /// Non-supervisors are parked and forced to the passcode page before they can type a
        /// discount.
        /// </summary>
        async void DiscountEntry_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;

                await Logout(true);
            }
        }

        void DiscountEntry_Completed(object sender, EventArgs e)
        {
            // An empty box is treated as zero before the discount is applied.
            if (string.IsNullOrEmpty(DiscountEntry.Text))
                DiscountEntry.Text = "0";

            // For non-supervisors the entry is left as it is and nothing is applied.
            if (App.TerminalUser.IsSupervisor)
            {
                vm.ApplyDiscount();

                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    if (App.TerminalUser.UserName != null)
                        vm.TerminalUserName = " login user: " + App.TerminalUser.UserName.ToUpper();
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// The menu depends on the business type. Restaurants get seat, modify, clone and remove,
        /// plus RELEASE HOLD for held items or ON HOLD for items whose kitchen notes lack the check
        /// mark; others get tech, modify and remove. Every path ends with a ticket refresh.
        /// </summary>
        async void TicketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (SaleOrderItemDto)e.Item;

            string action = string.Empty;
            if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
            {
                if (item.SOItemCustomField_1.OnHoldToKitchen)
                {
                    action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "RELEASE HOLD", "CLONE", "REMOVE");
                }
                else if (item.KitchenNameNotes.Contains("✓"))
                {
                    action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "CLONE", "REMOVE");
                }
                else
                {
                    action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "ON HOLD", "CLONE", "REMOVE");
                }
            }
            else
            {
                action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT TECH", "MODIFY", "REMOVE");
            }

            // Cancel or a dismissed sheet falls through to default and only refreshes.
            switch (action)
            {
                case "REMOVE":
                    await RemoveItem(item);
                    break;
                case "SELECT SEAT":
                    await SelectSeat();
                    break;
                case "SELECT TECH":
                    await SelectProvider();
                    break;
                case "MODIFY":
                    // Loads the product; modifiers come from its first category when that id is
                    // positive; the editor opens only when the product loaded.
                    await vm.ExecuteLoadProductById(item.ProductId);

                    List<ModifierDto> currentModifiers = new List<ModifierDto>();

                    if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
                    {
                        currentModifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
                    }

                    if (vm._productDto != null)
                    {
                        var modifierPage = new EditMultipleModifiers(currentModifiers, item, vm._productDto, item.Location, null)
                        {
                            Title = vm._productDto.Name ?? ""
                        };

                        await Navigation.PushAsync(modifierPage);
                    }
                    break;
                case "CLONE":
                    CloneItem(item);
                    break;
                case "ON HOLD":
                    // The custom field is replaced with a new object, so any other values it held
                    // are dropped.
                    item.SOItemCustomField_1 = new SOItemCustomField1 { OnHoldToKitchen = true };
                    break;
                case "RELEASE HOLD":
                    item.SOItemCustomField_1 = new SOItemCustomField1 { OnHoldToKitchen = false };
                    break;
                default:
                    break;
            }

            vm.OnRefreshTicket(null);
        }

        /// <summary>
        /// Copies the item's pricing, tax, provider and location fields into a new line. CreatedOn
        /// is the current time, and ServicePrinted is false, so the copy counts as unprinted for
        /// RemoveItem.
        /// </summary>
        void CloneItem(SaleOrderItemDto item)
        {
            var clonedItem = new SaleOrderItemDto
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
                UnitPriceBeforeDiscount = item.UnitPriceBeforeDiscount
            };

            // Modifiers are copied with only their Note and Price.
            foreach (var m in item.Modifiers)
            {
                var modifier = new ModifierDto
                {
                    Note = m.Note,
                    Price = m.Price
                };
                clonedItem.Modifiers.Add(modifier);
            }

            // The copy is added straight to App.SaleOrder, and UpdateSaleOrderItems then brings
            // the view model in line.
            App.SaleOrder.SaleOrderItems.Add(clonedItem);

            vm.UpdateSaleOrderItems();
        }

        /// <summary>
        /// Applies only to business types containing "CashRestrict". An item must be selected
        /// first; non-supervisors are forced out only for items whose kitchen notes carry the check
        /// mark.
        /// </summary>
        async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            if (App.BusinessType.Contains("CashRestrict"))
            {
                if (vm.SelectedSaleOrderItem != null)
                {
                    if (!App.TerminalUser.IsSupervisor)
                    {
                        if (vm.SelectedSaleOrderItem.KitchenNameNotes.Contains("✓"))
                        {
                            deviceInfo.LongToast("SUPERV ISOR's permission required");
                            _currentUser = App.TerminalUser;

                            await Logout(true);
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Please tap on item's name to confirm before edit quantity", "", "OK");
                }
            }
        }

        /// <summary>
        /// Both Enter and leaving the box push the quantity change through UpdateSaleOrderItems.
        /// </summary>
        void Quantity_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        void Quantity_Unfocused(object sender, FocusEventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }
    }
}
