/*
 * Runs the ticket (cart) screen: it builds a Ticket3ViewModel, fills that view model's callback
 * properties with page-side actions (alerts, toasts, navigation, barcode scanning) and handles the
 * page's tap, focus and completion events. The order being edited lives in the shared
 * App.SaleOrder, which both this page and the view model read and change. Checkout goes through
 * the VerifyCheckout hook, which may add a service charge and, in kiosk mode, requires a customer
 * phone before calling the view model's OnSubmitOrderAndCheckout. Price, discount, quantity and
 * removal edits by a non-supervisor push the passcode page and save the current terminal user, who
 * is put back once a supervisor completes a price or discount edit.
 */
using DLToolkit.Forms.Controls;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ticket3Page : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so the XAML bindings and
        /// every handler below share this one instance.
        /// </summary>
        private Ticket3ViewModel vm;
        /// <summary>
        /// Resolved through DependencyService before InitializeComponent; used here only for short
        /// and long toast messages.
        /// </summary>
        private IDeviceInfo deviceInfo;

        /// <summary>
        /// Price of the line being edited, captured when a price entry gains focus; it is the base
        /// for percentage entries in Price_Completed and is reset to 0 after each completed edit.
        /// </summary>
        private decimal _currentPrice;
        /// <summary>
        /// Checkout command last passed to VerifyCheckout, kept so a kiosk customer lookup that
        /// finishes later can submit the order with the same command.
        /// </summary>
        private string _currentCommand;
        /// <summary>
        /// Terminal user saved just before a supervisor passcode prompt; a completed price or
        /// discount edit copies it back into App.TerminalUser and clears it.
        /// </summary>
        private DeviceUserDto _currentUser;
        /// <summary>
        /// Entry whose price was captured into _currentPrice; focusing a different entry captures a
        /// new base price.
        /// </summary>
        private Entry _currentPriceEntry;
        /// <summary>
        /// Set while a customer lookup is awaiting its result, so Completed, Unfocused, scan and
        /// checkout triggers firing together start only one lookup.
        /// </summary>
        private bool _customerLookupRunning;

        public Ticket3Page()
        {
            // load the current device
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            InitializeComponent();

            vm = new Ticket3ViewModel();

            // toolbars
            ToolbarItems.Add(new ToolbarItem("Home ", null, async () => { await GotoRootPage(); }, ToolbarItemOrder.Secondary));
            ToolbarItems.Add(new ToolbarItem("Back ", null, async () => { await GotoPrevPage(); }, ToolbarItemOrder.Secondary));
            ToolbarItems.Add(new ToolbarItem("Log out ", null, async () => { await GotoLogout(); }, ToolbarItemOrder.Secondary));

            // change order in cart
            if (vm.ChangeOrderInCart == null)
            {
                // Called by the view model with a chosen sale order; the current cart is replaced
                // only if the user confirms.
                vm.ChangeOrderInCart = async (saleOrder) =>
                {
                    if (await DisplayAlert("Change Order", "Are you sure to replace current ticket with selected one?", "OK", "Cancel"))
                    {
                        vm.ChangeCart(saleOrder);
                    }
                };
            }

            // set the display notification action
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    deviceInfo.ShortToast(s);
                };
            }

            // set the product page action
            if (vm.GoToListProductPage == null)
            {
                vm.GoToListProductPage = async (cat) =>
                {
                    await Navigation.PushAsync(new ListProductPage(cat));
                };
            }

            // Display ticket message
            if (vm.DisplayTicketMessage == null)
            {
                // After the user dismisses the message, the page pops back to the root page
                // whenever the navigation stack holds any page.
                vm.DisplayTicketMessage = async (s) =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                };
            }

            // Verify checkout
            if (vm.VerifyCheckout == null)
            {
                // Entry point for checkout; it checks the login, offers the service charge, then
                // picks the kiosk, customer-required or plain path before submitting.
                vm.VerifyCheckout = async (command) =>
                {
                    // Stored first so that GetCustomerAsync, reached from the kiosk branch, can
                    // submit with the same command.
                    _currentCommand = command;

                    // Prevent logged out accounts from submit
                    if (App.TerminalUser == null)
                    {
                        await DisplayAlert("Login user expired", "Please tap LOGOUT and login again to continue", "OK");
                        return;
                    }

                    // If AutoGratuity is enabled from Setting
                    if (App.AutoGratuity)
                    {
                        // Either the guest count the view model derives from the order or the
                        // order's own GuestCount may reach the threshold; for example with a
                        // threshold of 6, five derived guests and a GuestCount of 6 still qualify.
                        if (vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            if (await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO"))
                            {
                                // Service charge is the pre-tax subtotal times the rate, rounded
                                // to cents with halves going up; a subtotal of 85.25 at a rate of
                                // 0.18 gives 15.345, which becomes 15.35.
                                var tip = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(tip);
                                deviceInfo.ShortToast($"{App.AutoGratuityRate * 100}% tip added: {tip:c}");
                            }
                            else
                            {
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }
                    }

                    // Kiosk mode is detected by a case-insensitive substring test on
                    // App.AppFunction, the same test used in PushToSelectPayment and
                    // GetCustomerAsync.
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                        {
                            await DisplayAlert("Customer request", "Please enter your phone #", "OK");
                            await System.Threading.Tasks.Task.Delay(500);
                            CustomerPhoneEntry.Focus();
                            return;
                        }

                        // This lookup runs only when no customer is attached yet. If a customer is
                        // already attached, the order is submitted directly.
                        if (App.SaleOrder.CustomerId == 0)
                        {
                            // Not awaited: the lookup runs on its own and submits the order itself
                            // with _currentCommand if the customer confirms checkout and the cart
                            // has items.
                            GetCustomerAsync();
                        }
                        else
                        {
                            await vm.OnSubmitOrderAndCheckout(command);
                        }
                    }
                    else if (App.CustomerRequired &&
                        string.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                    {
                        // Only reached outside kiosk mode when a customer is required and none has
                        // a first name; declining returns focus to the phone box instead of
                        // submitting.
                        if (await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel"))
                        {
                            await vm.OnSubmitOrderAndCheckout(command);
                        }
                        else
                        {
                            await System.Threading.Tasks.Task.Delay(500);
                            CustomerPhoneEntry.Focus();
                        }
                    }
                    else
                    {
                        await vm.OnSubmitOrderAndCheckout(command);
                    }
                };
            }

            // push to select payment page
            if (vm.PushToSelectPayment == null)
            {
                // Kiosk terminals go straight to ProcessPaymentPage with the order to check out;
                // other terminals open SelectPaymentMethodPage, which also receives the order
                // number.
                vm.PushToSelectPayment = async () =>
                {
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        await Navigation.PushAsync(new ProcessPaymentPage(vm._myOrderToCheckout, true));
                    }
                    else
                    {
                        await Navigation.PushAsync(new SelectPaymentMethodPage(vm._myOrderToCheckout, vm._orderNumber));
                    }
                };
            }

            if (vm.ClearCustomerPhoneBox == null)
            {
                // Lets the view model empty the phone box, since the entry is a page control it
                // cannot reach directly.
                vm.ClearCustomerPhoneBox = () =>
                {
                    CustomerPhoneEntry.Text = string.Empty;
                };
            }

            if (vm.DiplayScanCodePage == null)
            {
                // Opens a ZXing scanner page, using the front camera when the app setting asks for
                // it, and feeds the scanned text into the customer lookup.
                vm.DiplayScanCodePage = async () =>
                {
                    var options = new ZXing.Mobile.MobileBarcodeScanningOptions();
                    if (App.UseFrontCamera)
                    {
                        options.UseFrontCameraIfAvailable = true;
                    }

                    var scanPage = new ZXingScannerPage(options);

                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;

                    scanPage.OnScanResult += (result) =>
                    {
                        // Scanning is stopped first so further frames do not raise more results
                        // while the page is being closed.
                        scanPage.IsScanning = false;

                        // The scan result arrives off the UI thread, so closing the scanner and
                        // starting the lookup are marshalled to the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            await Task.Delay(500);

                            // The scanned text goes into the view model's CustomerPhone;
                            // GetCustomerAsync itself reads CustomerPhoneEntry.Text and returns
                            // early when that text is empty or shorter than ten characters after
                            // stripping.
                            vm.CustomerPhone = result.Text;
                            GetCustomerAsync();
                        });
                    };
                    await Navigation.PushAsync(scanPage);
                };
            }

            // Redirect to ticket page
            if (vm.ReturnToRootPage == null)
            {
                // Lets the view model return the user to the root page, for example after an order
                // is finished.
                vm.ReturnToRootPage = async () =>
                {
                    await Navigation.PopToRootAsync();
                };
            }

            // REMOVE ITEMS
            {
                // Tapping the reset control asks for confirmation, then empties the phone box and
                // has the view model reset the order.
                resetTicket.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (await DisplayAlert("CLEAR TICKET", "Are you sure to clear the ticket?", "OK", "CANCEL"))
                        {
                            CustomerPhoneEntry.Text = string.Empty;
                            vm.ResetOrder();
                        }
                    })
                });
            }

            // CHECKIN LIST
            {
                // Opens the check-in list, passing false to its constructor.
                checkInList.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        await Navigation.PushAsync(new CheckinListPage(false));
                    })
                });
            }

            // Set last, after every view model hook and gesture has been wired.
            BindingContext = vm;
        }
        /// <summary>
        /// Does nothing when the navigation stack is empty.
        /// </summary>
        private async Task GotoPrevPage()
        {
            // Move to previous page
            if (Navigation.NavigationStack.Any())
            {
                await Navigation.PopAsync();
            }
        }
        private async Task GotoRootPage()
        {
            // Move to root page
            if (Navigation.NavigationStack.Any())
            {
                await Navigation.PopToRootAsync();
            }
        }

        private async Task GotoLogout()
        {
            await Logout(false);
        }
        /// <summary>
        /// Only acts while the terminal is authenticated; it then clears that flag and shows the
        /// passcode page modally.
        /// </summary>
        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                // Logout is allowed when the cart is empty, when the current user is a supervisor,
                // or when autoLogout is true (the supervisor prompts pass true so an open ticket
                // does not block them).
                if ((!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor) || autoLogout)
                {
                    App.TerminalAuthenticated = false;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                    return;
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
                }
            }
        }
        /// <summary>
        /// Called each time the page shows again, including after returning from payment, modifier
        /// or customer pages, so the cart and notes are re-read from App.SaleOrder.
        /// </summary>
        protected override void OnAppearing()
        {
            vm.UpdateCart();

            vm.OrderNotes = App.SaleOrder.Notes;

            // Re-evaluates whether the checkout command can run, since the cart may have changed
            // while another page was open.
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            base.OnAppearing();
            if (vm != null && vm.CanLoadMore)
            {
                var isBusy = vm.IsBusy;
            }
        }

        /// <summary>
        /// After a quantity is typed, the view model recomputes the sale order items.
        /// </summary>
        private void Quantity_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        /// <summary>
        /// Opens the SaleOrderPage instead of checking out directly.
        /// </summary>
        private async void CheckouBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SaleOrderPage());
        }

        /// <summary>
        /// Pressing enter in the phone box starts a customer lookup.
        /// </summary>
        private void CustomerPhone_Completed(object sender, EventArgs e)
        {
            GetCustomerAsync();
        }

        /// <summary>
        /// Leaving the phone box also starts a lookup; _customerLookupRunning keeps this and the
        /// Completed event from running two at once.
        /// </summary>
        private void CustomerPhone_Unfocused(object sender, FocusEventArgs e)
        {
            GetCustomerAsync();
        }

        /// <summary>
        /// Looks up a customer by the typed phone and either offers to attach them to App.SaleOrder
        /// (and, in kiosk mode, to check out) or opens the new-customer page when none is found.
        /// </summary>
        private async void GetCustomerAsync()
        {
            if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
            {
                return;
            }

            // Strips brackets, spaces and dashes, so "(123) 456-7890" becomes "1234567890", ten
            // characters, which passes the length check below.
            var customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            // Not a valid phone number
            if (customerPhone.Length < 10)
            {
                return;
            }

            // These guards all return before the flag is set, so the flag only needs to be cleared
            // at the end of the method.
            if (_customerLookupRunning)
            {
                return;
            }
            _customerLookupRunning = true;

            vm.IsBusy = true;
            // IsBusy is raised only for the awaited call; the stripped text is passed through
            // GetDigitOnly first.
            var customer = await vm.GetCustomerAsync(customerPhone.GetDigitOnly());
            vm.IsBusy = false;

            // A customer counts as found only if one is returned and has a non-blank full name;
            // anything else goes to the new-customer branch.
            if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
            {
                var itemList = string.Empty;
                // Builds one " -- name" line per item of the customer's last order for the dialogs
                // below; an empty last order leaves the list empty.
                foreach (var saleItem in customer.LastSaleOrderItems)
                {
                    itemList += $" -- {saleItem.NameNotes}\n";
                }

                // In kiosk mode with items in the cart, accepting attaches the customer and checks
                // out at once; with an empty cart the dialog is informational only.
                if (App.AppFunction.ToUpper().Contains("KIOSK"))
                {
                    if (App.SaleOrder.ItemCount > 0)
                    {
                        if (await DisplayAlert($"Customer: {customer.FullName}", $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{itemList}\n\nCheck out now?", "CHECK OUT", "NOT NOW"))
                        {
                            vm.CustomerName = customer.FullName;
                            App.SaleOrder.CustomerId = customer.Id;
                            App.SaleOrder.CustomerPhone = customer.Phone;
                            App.SaleOrder.CustomerFirstName = customer.FirstName;
                            App.SaleOrder.CustomerLastName = customer.LastName;
                            App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;
                            // Replaces the stored phone from the customer record with the stripped
                            // phone the user typed.
                            App.SaleOrder.CustomerPhone = customerPhone;

                            await vm.OnSubmitOrderAndCheckout(_currentCommand);
                        }
                    }
                    else
                    {
                        await DisplayAlert($"Customer: {customer.FullName}", $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{itemList}", "OK");
                    }
                }
                else
                {
                    // Outside kiosk mode, ADD attaches the customer's details to the order; CLEAR
                    // empties the phone box and resets every customer field, with CustomerId set
                    // back to 0.
                    if (await DisplayAlert($"Customer: {customer.FullName}", $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{itemList}", "ADD", "CLEAR"))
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
                // No matching customer: the typed phone is kept on the order and the new-customer
                // page opens prefilled with it.
                App.SaleOrder.CustomerPhone = customerPhone;

                await Navigation.PushAsync(new SaleOrderPage_Customer(customerPhone));
            }

            // Cleared after every path that got past the guards, including after the awaited
            // dialogs and navigation.
            _customerLookupRunning = false;
        }

        /// <summary>
        /// Offers seats S1 to S30 and writes the choice to the selected item's Location; cancelling
        /// or dismissing leaves the item unchanged and skips the refresh.
        /// </summary>
        private async Task SelectSeat()
        {
            var result = await DisplayActionSheet("Please select seat: ", "CANCEL", null, 
                "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11", "S12", "S13", "S14", "S15",
                "S16", "S17", "S18", "S19", "S20", "S21", "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30");
            // A dismissed sheet gives null or empty text and the cancel button gives "CANCEL";
            // neither changes the item.
            if (!string.IsNullOrEmpty(result) && !result.Equals("CANCEL"))
            {
                vm.SelectedSaleOrderItem.Location = result;

                vm.OnRefreshTicket();
            }
        }

        /// <summary>
        /// Reloads the providers, lists them in an action sheet and assigns the chosen one to the
        /// selected item.
        /// </summary>
        private async Task SelectProvider()
        {
            // Providers are reloaded on every call so the sheet reflects the current list.
            await vm.ExecuteLoadProviders();

            var providers = vm.GetProviderArray();
            if (!providers.Any())
            {
                await DisplayAlert("No checked in technician found", "", "OK");

                return;
            }

            // Each option is expected to start with the provider Id followed by a period, which
            // the parsing below relies on.
            var result = await DisplayActionSheet("Please select tech: ", "CANCEL", null, providers);
            if (!string.IsNullOrEmpty(result) && !result.Equals("CANCEL"))
            {
                // For an option such as "12.Tech", the first segment "12" is parsed as the Id;
                // long.Parse throws if that segment is not a number.
                var arr = result.Split('.').ToArray();

                // If no provider has the parsed Id, SelectedProvider becomes null and the item
                // keeps its current provider.
                vm.SelectedProvider = vm.ProviderList.Where(x=>x.Id == long.Parse(arr[0])).FirstOrDefault();

                if (vm.SelectedProvider != null)
                {
                    vm.SelectedSaleOrderItem.ProviderId = vm.SelectedProvider.Id;
                    vm.SelectedSaleOrderItem.ProviderName = vm.SelectedProvider.Name;
                }
            }

            // Runs on every path past the empty-list check, including cancel.
            vm.OnRefreshTicket();
        }

        
        /// <summary>
        /// A non-supervisor is sent to the passcode prompt with the current user saved; a
        /// supervisor gets the "$" removed and the base price captured for percentage edits.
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
                // The sender is the price Entry that raised the event.
                var entry = (Entry)sender;
                entry.Text = entry.Text.Replace("$", "");

                // The base price is captured only on the first focus after a completed edit or
                // when another entry is focused, so refocusing the same entry keeps the original
                // base; a failed parse leaves it at 0.
                if (_currentPrice == 0 || entry != _currentPriceEntry)
                {
                    decimal.TryParse(entry.Text, out _currentPrice);
                    _currentPriceEntry = entry;
                }
            }
        }
        /// <summary>
        /// Applies the edited price when a supervisor is at the terminal, then clears the base
        /// price and puts back any user saved by Price_Focused.
        /// </summary>
        private void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                var entry = (Entry)sender;

                // Text with "%" is read as a discount off the captured base price; "10%" on a base
                // of 20 gives 20 × (1 − 0.10) = 18.
                if (entry.Text.Contains("%"))
                {
                    decimal.TryParse(entry.Text.Replace("%", ""), out var percentage);

                    // An unparsable percentage leaves percentage at 0, so the entry gets the
                    // unchanged base price.
                    entry.Text = (_currentPrice * (1 - (percentage / 100)))
                        .ToString();
                }

                vm.UpdateSaleOrderItems();
                // Reset so the next focus captures a fresh base price.
                _currentPrice = 0;

                // Only set when a passcode prompt was triggered from a focus handler; restoring it
                // hands the terminal back to the user who started the edit.
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// Non-supervisors are sent to the passcode prompt and the current user is saved;
        /// supervisors can edit the discount right away.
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
        /// An empty discount box is turned into "0" before anything else, even when the user is not
        /// a supervisor.
        /// </summary>
        private void DiscountEntry_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(DiscountEntry.Text))
            {
                DiscountEntry.Text = "0";
            }

            if (App.TerminalUser.IsSupervisor)
            {
                // The view model applies the discount; the user saved in DiscountEntry_Focused is
                // then put back.
                vm.ApplyDiscount();

                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// An item can be deleted by a supervisor at any time, or by anyone while ServicePrinted is
        /// false; otherwise the passcode prompt opens and the item stays.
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
        /// Offers per-item actions; restaurant businesses get seat, hold and quantity options,
        /// others get tech selection, and the chosen action is dispatched in the switch below.
        /// </summary>
        private async void TicketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (SaleOrderItemDto)e.Item;

            var result = string.Empty;

            // Check for restaurant options
            if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
            {
                // The hold option toggles: an item already on hold to the kitchen offers RELEASE
                // HOLD, others offer ON HOLD.
                if (item.SOItemCustomField_1.OnHoldToKitchen)
                {
                    result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "RELEASE HOLD", "QUANTITY", "CLONE", "REMOVE");
                }
                else
                {
                    result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "ON HOLD", "QUANTITY", "CLONE", "REMOVE");
                }
            }
            else
            {
                result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT TECH", "MODIFY", "CLONE", "REMOVE");
            }

            // Any choice without a case below, including cancel or a dismissed sheet, leads
            // straight to the refresh after the switch.
            switch (result)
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
                    // The product is loaded into vm._productDto first; modifiers come from its
                    // first category only when that Id is above 0, otherwise the list stays empty.
                    await vm.ExecuteLoadProductById(item.ProductId);
                    List<ModifierDto> listModifiers = new List<ModifierDto>();
                    if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
                    {
                        listModifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
                    }
                    // Without a loaded product, no editor page opens.
                    if (vm._productDto != null)
                    {
                        var editModifierPage = new EditMultipleModifiers(listModifiers, item, vm._productDto, item.Location)
                        {
                            Title = vm._productDto.Name ?? ""
                        };

                        await Navigation.PushAsync(editModifierPage);
                    }
                    break;

                case "CLONE":
                    CloneItem(item);
                    break;

                case "ON HOLD":
                    // A new custom-field object replaces the old one, so any other values it held
                    // go back to their defaults.
                    item.SOItemCustomField_1 = new SOItemCustomField1
                    {
                        OnHoldToKitchen = true
                    };

                    break;

                case "RELEASE HOLD":
                    item.SOItemCustomField_1 = new SOItemCustomField1
                    {
                        OnHoldToKitchen = false
                    };
                    break;

                default:
                    break;
            }

            // Runs after every action, so the ticket view reflects edits made directly on the
            // item.
            vm.OnRefreshTicket();
        }

        /// <summary>
        /// Copies the tapped item into a new line of App.SaleOrder with CreatedOn set to now and
        /// ServicePrinted false, so the copy counts as not yet sent.
        /// </summary>
        private void CloneItem(SaleOrderItemDto item)
        {
            var newItem = new SaleOrderItemDto()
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

            // Modifiers are copied one by one with only Note and Price set on each new
            // ModifierDto.
            foreach (var modifier in item.Modifiers)
            {
                var newModifier = new ModifierDto()
                {
                    Note = modifier.Note,
                    Price = modifier.Price
                };
                newItem.Modifiers.Add(newModifier);
            }

            // The copy is added straight to the shared order, then the view model recomputes the
            // items from it.
            App.SaleOrder.SaleOrderItems.Add(newItem);

            vm.UpdateSaleOrderItems();
        }

        /// <summary>
        /// Only applies when BusinessType contains "CashRestrict", a case-sensitive test unlike the
        /// other business checks; other business types can edit quantity freely.
        /// </summary>
        private async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            // check and challenge when user using Cash only restriction for service order.
            if (App.BusinessType.Contains("CashRestrict"))
            {
                // An item must be selected first; with none selected the user is told to tap the
                // item's name before editing quantity.
                if (vm.SelectedSaleOrderItem != null)
                {
                    // print service -> allow change quantity by admin
                    if (!App.TerminalUser.IsSupervisor &&
                        vm.SelectedSaleOrderItem.KitchenNameNotes.Contains("✓"))
                    {
                        // A selected item whose KitchenNameNotes contains "✓" needs a supervisor,
                        // so the current user is saved and the passcode prompt opens.
                        deviceInfo.LongToast("SUPERV ISOR's permission required");

                        _currentUser = App.TerminalUser;

                        await Logout(true);
                    }
                }
                else // not select a item
                {
                    await DisplayAlert("Please tap on item's name to confirm before edit quantity", "", "OK");
                    return;
                }
            }
        }
    }
}
