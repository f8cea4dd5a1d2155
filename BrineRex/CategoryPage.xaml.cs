/*
 * Runs the main order-entry screen. The constructor hooks the view model's UI callbacks (toasts,
 * alerts, navigation and checkout checks), adds toolbar items and tap handlers based on App
 * settings, and then binds the view model. Most state lives in the shared App.SaleOrder and
 * App.TerminalUser: the page reads them when it appears and writes to them from customer lookup,
 * key fobs, notes and discounts. Checkout goes through VerifyCheckout, which can add a service
 * charge and then either submit through the view model or hand off to GetCustomerAsync. Price and
 * discount edits need a supervisor; a non-supervisor is logged out to the pass-code page, and the
 * saved user is put back once a supervisor completes the edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPage : ContentPage
    {
        /// <summary>
        /// Fetched once as the global instance in the constructor; every toast on this page goes
        /// through it.
        /// </summary>
        private IDeviceInfo deviceInfo;
        private CategoryViewModel vm;
        /// <summary>
        /// The base price for a percentage entry in the price field. Price_Focused captures it and
        /// Price_Completed resets it to 0, so 0 means "capture on the next focus".
        /// </summary>
        private decimal _currentPrice = 0;
        /// <summary>
        /// The price Entry whose value is held in _currentPrice, so focusing a different price
        /// field recaptures the base price.
        /// </summary>
        private Entry _currentPriceEntry = null;
        /// <summary>
        /// Set by VerifyCheckout so that a later kiosk customer lookup can submit the order with
        /// the same checkout command.
        /// </summary>
        private string _currentCommand = null;
        /// <summary>
        /// Holds the user who was auto-logged out when trying a supervisor-only edit; it is written
        /// back to App.TerminalUser after a supervisor completes the price or discount edit.
        /// </summary>
        private DeviceUserDto _currentUser;

        public CategoryPage()
        {
            InitializeComponent();

            // Each delegate below is assigned only if the view model has not already set it; the
            // view model calls these to reach the UI.
            deviceInfo = DependencyService.Get<IDeviceInfo>(DependencyFetchTarget.GlobalInstance);

            vm = new CategoryViewModel();

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    deviceInfo.ShortToast(s);
                };
            }

            if (vm.VerifyCheckout == null)
            {
                vm.VerifyCheckout = async (command) =>
                {
                    // Saved before any await, so GetCustomerAsync can reuse this command if the
                    // kiosk path submits after a lookup.
                    _currentCommand = command;

                    if (App.TerminalUser == null)
                    {
                        await DisplayAlert("Login user expired", "Please tap LOGOUT and login again to continue", "OK");
                        return;
                    }

                    if (App.AutoGratuity)
                    {
                        // Service charge is offered when either count reaches the threshold: the
                        // guest count the view model computes from the order, or the order's own
                        // GuestCount.
                        var guestCount = vm.GetNumberOfGuest(App.SaleOrder);
                        if (guestCount >= App.AutoGratuityStartingGuests
                            || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            var ok = await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO");
                            if (ok)
                            {
                                // Tip is the pre-tax subtotal times the rate, rounded to cents
                                // with halves away from zero. For example, 85.37 × 0.18 = 15.3666
                                // becomes 15.37.
                                var autoTip = decimal.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(autoTip);
                                deviceInfo.ShortToast(string.Format("{0}% tip added: {1:c}", App.AutoGratuityRate * 100, autoTip));
                            }
                            else
                            {
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }
                    }

                    // Kiosk mode never submits directly here. An empty phone box prompts the user
                    // and refocuses it, and a missing customer id triggers a lookup that can
                    // submit. If a customer is already attached, this branch does nothing further.
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                        {
                            await DisplayAlert("Customer request", "Please enter your phone #", "OK");
                            // The short delay comes between closing the alert and moving focus to
                            // the phone entry.
                            await Task.Delay(500);
                            CustomerPhoneEntry.Focus();
                        }
                        else if (App.SaleOrder.CustomerId == 0)
                        {
                            await GetCustomerAsync();
                        }
                    }
                    else if (App.CustomerRequired)
                    {
                        // When a customer is required, a missing first name asks for confirmation
                        // before submitting. Declining sends focus back to the phone box instead.
                        if (string.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                        {
                            var ok = await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel");
                            if (ok)
                            {
                                await vm.OnSubmitOrderAndCheckout(command);
                            }
                            else
                            {
                                await Task.Delay(500);
                                CustomerPhoneEntry.Focus();
                            }
                        }
                        else
                        {
                            await vm.OnSubmitOrderAndCheckout(command);
                        }
                    }
                    else
                    {
                        await vm.OnSubmitOrderAndCheckout(command);
                    }
                };
            }

            if (vm.GoToListProductPage == null)
            {
                vm.GoToListProductPage = async (cat) =>
                {
                    await Navigation.PushAsync(new ListProductPage(cat));
                };
            }

            if (vm.DisplayTicketMessage == null)
            {
                vm.DisplayTicketMessage = async (s) =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                    // After the ticket message the page returns to the navigation root, whereas
                    // DisplayLocalSavedTicket below leaves navigation as it is.
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                };
            }

            if (vm.DisplayLocalSavedTicket == null)
            {
                vm.DisplayLocalSavedTicket = async (s) =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");
                };
            }

            if (vm.PushToSelectPayment == null)
            {
                vm.PushToSelectPayment = async () =>
                {
                    // Kiosk terminals go straight to payment processing with the order. Other
                    // terminals choose a payment method and also pass the order number.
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

            if (vm.OpenTableWebView == null)
            {
                vm.OpenTableWebView = () =>
                {
                    // The push is not awaited, because this delegate is synchronous.
                    Navigation.PushAsync(new TableLayoutWebViewPage("setTable"));
                };
            }

            if (vm.ClearCustomerPhoneBox == null)
            {
                vm.ClearCustomerPhoneBox = () =>
                {
                    CustomerPhoneEntry.Text = string.Empty;
                };
            }

            if (vm.DisplayTrans == null)
            {
                vm.DisplayTrans = async (trans) =>
                {
                    var displayMessage = string.Empty;
                    displayMessage += "Trans No: " + trans.RefNum + "\n";
                    displayMessage += "Card Type: " + trans.CardType + "\n";
                    displayMessage += "Card No: ****" + trans.BogusAccountNum + "\n";
                    decimal approvedAmount = 0;
                    // If parsing fails, approvedAmount stays 0. The value is divided by 100 for
                    // display, so "1250" shows as 12.50 in the current currency format.
                    decimal.TryParse(trans.ApprovedAmount, out approvedAmount);
                    displayMessage += string.Format("Approved Amount: {0:c}\n", approvedAmount / 100);
                    displayMessage += "Auth Code: " + trans.AuthCode + "\n";
                    displayMessage += "Message: " + trans.Message + "\n";
                    displayMessage += "Ticket No: " + trans.ECRRefNum + "\n";
                    displayMessage += "Timestamp: " + trans.Timestamp + "\n";
                    // DisplayAlert returns true for the "Previous" button, which steps back one
                    // transaction.
                    var confirm = await DisplayAlert("Transaction", displayMessage, "Previous", "DONE");
                    if (confirm == true)
                    {
                        var transno = 0;
                        int.TryParse(trans.RefNum, out transno);
                        // Only a reference number that parses to more than 1 has an earlier one.
                        // For example, "42" requests "41", while "1" or a non-numeric value stops
                        // here.
                        if (transno > 1)
                        {
                            await vm.ViewTransactions((transno - 1).ToString());
                        }
                    }
                };
            }

            // Toolbar items are built once, from App settings as they stand at construction. This
            // kiosk test is case-sensitive, unlike the upper-cased test in VerifyCheckout.
            if (!App.AppFunction.Contains("KIOSK"))
            {
                this.ToolbarItems.Add(new ToolbarItem("Waiting List ", null, async () =>
                   {
                       await GoToCheckInListPage();
                   }, ToolbarItemOrder.Primary, 0));
                this.ToolbarItems.Add(new ToolbarItem("Pending Tickets ", null, async () =>
                   {
                       await GoToTicketPage();
                   }, ToolbarItemOrder.Primary, 0));

                // The wider-screen items only appear when App.ScreenWidth is above 720.
                if (App.ScreenWidth > 720)
                {
                    if (App.UseWebOrder)
                    {
                        this.ToolbarItems.Add(new ToolbarItem("Print Web-Orders ", null, async () =>
                         {
                             await PrintWebOrders();
                         }, ToolbarItemOrder.Primary, 0));
                    }

                    this.ToolbarItems.Add(new ToolbarItem("Card Payments ", null, async () =>
                    {
                        await DisplayTrans();
                    }, ToolbarItemOrder.Primary, 0));

                    if (App.UseTableMapping)
                    {
                        this.ToolbarItems.Add(new ToolbarItem("View-Tables ", null, async () =>
                         {
                             await GoToTableLayoutPage();
                         }, ToolbarItemOrder.Primary, 0));
                    }

                    if (App.BusinessType.ToLower().Contains("salon"))
                    {
                        this.ToolbarItems.Add(new ToolbarItem("View-Tech", null, async () =>
                         {
                             await GoToTechViewPage();
                         }, ToolbarItemOrder.Primary, 0));
                        this.ToolbarItems.Add(new ToolbarItem("Scheduler", null, async () =>
                         {
                             await GoToSchedulerPage();
                         }, ToolbarItemOrder.Primary, 0));
                    }
                }
            }

            // Log out is added in every mode, including kiosk.
            this.ToolbarItems.Add(new ToolbarItem("Log out ", null, async () =>
            {
                await GotoLogout();
            }, ToolbarItemOrder.Primary, 0));

            shoppingCart.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The push is not awaited; the tap command is synchronous.
                    Navigation.PushAsync(new TicketPage());
                })
            });

            keyfobInput.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                    {
                        // CustomerKeyString holds key numbers separated by '|', each with a
                        // trailing '|', so the split produces an empty last element that shows as
                        // a blank line.
                        if (!string.IsNullOrEmpty(App.SaleOrder.CustomerKeyString))
                        {
                            var keys = App.SaleOrder.CustomerKeyString.Split('|').ToList();
                            var keystring = string.Empty;
                            foreach (var key in keys)
                            {
                                keystring += key + "\n";
                            }

                            // Choosing DONE closes the dialog; ADD KEY FOB continues to the scan
                            // prompt.
                            var ok = await DisplayAlert("KEYS", keystring, "ADD KEY FOB", "DONE");
                            if (!ok)
                            {
                                return;
                            }
                        }

                        var keyfobNumber = await DisplayPromptAsync("Add Key Fob  ", "Please scan your key fob", "ACCEPT", "CANCEL", "key fob number", -1, Keyboard.Numeric);
                        // A cancelled or empty prompt leaves the key string as it is.
                        if (!string.IsNullOrEmpty(keyfobNumber))
                        {
                            if (string.IsNullOrEmpty(App.SaleOrder.CustomerKeyString))
                            {
                                App.SaleOrder.CustomerKeyString += keyfobNumber + "|";
                            }
                            else if (!App.SaleOrder.CustomerKeyString.Contains(keyfobNumber))
                            {
                                App.SaleOrder.CustomerKeyString += keyfobNumber + "|";
                            }
                            // The key-fob indicator is refreshed whenever a number is accepted,
                            // even if it was a duplicate.
                            UpdateKeyFobColor();
                        }
                    })
                });

            refreshCategories.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () => {
                    await vm.OnLoadCategoriesAsync(true);
                })
            });

            resetTicket.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    var ok = await DisplayAlert("CLEAR TICKET", "Are you sure to clear the ticket?", "OK", "CANCEL");
                    if (ok)
                    {
                        // The phone box is cleared before the view model resets the order, and the
                        // key-fob indicator is refreshed afterwards.
                        CustomerPhoneEntry.Text = string.Empty; await vm.ResetOrder();

                        UpdateKeyFobColor();
                    }
                })
            });

            carSelect.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    var confirm = await DisplayActionSheet("Select Vehicle Color", "Cancel", null, "White vehicle ", "Black vehicle ", "Silver vehicle ", "Grey vehicle ", "Blue vehicle ", "Beige vehicle ", "Brown vehicle", "Red vehicle ", "Green vehicle ", "Orange vehicle ", "Yellow vehicle ");
                    // DisplayActionSheet returns the cancel text or null when nothing is chosen,
                    // and both are ignored. A chosen color replaces the notes text and
                    // App.SaleOrder.Notes outright.
                    if (!string.IsNullOrEmpty(confirm) && confirm != "Cancel")
                    {
                        OrderNotesEntry.Text = confirm;
                        App.SaleOrder.Notes = confirm;
                    }
                })
            });

            BindingContext = vm;
            // GetAuthenticated is async void, so the constructor returns without waiting for the
            // pass-code check.
            GetAuthenticated();
        }

        private async Task PrintWebOrders()
        {
            try
            {
                // IsBusy stays set for the whole print call.
                vm.IsBusy = true;

                await WebOrderService.PrintWebOrders();
                // IsBusy is reset on success, and also after an exception once the toast is shown.
                vm.IsBusy = false;
            }
            catch (Exception ex)
            {
                vm.IsBusy = false;
                deviceInfo.LongToast(ex.Message);
            }
        }

        private async Task DisplayTrans(string transno = "")
        {
            // An empty transno is passed through to the view model as is.
            await vm.ViewTransactions(transno);
        }

        private async Task GoToSchedulerPage()
        {
            await this.Navigation.PushAsync(new SalonAppointmentWebViewPage());
        }

        private async Task RemoveItem(SaleOrderItemDto item)
        {
            // Deleting is allowed for a supervisor, or for an item whose service has not been
            // printed. Otherwise the user is auto-logged out to the pass-code page.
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

        private async Task GoToTicketPage()
        {
            await this.Navigation.PushAsync(new CheckoutPage(""));
        }

        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                // Waits two seconds before showing the pass-code page modally when the terminal is
                // not authenticated.
                await Task.Delay(2000);
                await this.Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

        private async Task GotoLogout()
        {
            await Logout();
        }

        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                // Logout needs an empty cart or a supervisor, unless it is automatic. Automatic
                // logout always goes ahead, so the pass-code page can open over a cart with items.
                if ((vm.SaleOrderItems.Any() == false || App.TerminalUser.IsSupervisor) || autoLogout)
                {
                    // The flag is cleared before the modal push, so anything that reads
                    // TerminalAuthenticated sees the logged-out state.
                    App.TerminalAuthenticated = false;
                    await this.Navigation.PushModalAsync(new PassCodePage(), true);
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
                }
            }
        }

        private async Task GoToCheckInListPage()
        {
            await this.Navigation.PushAsync(new CheckinListPage(false));
        }

        private async Task GoToTableLayoutPage()
        {
            await this.Navigation.PushAsync(new TableLayoutWebViewPage(""));
        }

        private async Task GoToTechViewPage()
        {
            await this.Navigation.PushAsync(new TechPage(null, null, null));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            this.SearchCustomerKey.Text = string.Empty;

            if (App.TerminalUser != null && App.TerminalUser.UserName != null)
            {
                // The same prefix and upper-casing are used when a saved user is restored after a
                // supervisor edit.
                vm.TerminalUserName = " login user: " + App.TerminalUser.UserName?.ToUpper();
            }

            // Cached categories are reused only when the list is non-empty; otherwise the view
            // model's list is left as it is.
            if (App.Categories != null && App.Categories.Any())
            {
                vm.Categories = App.Categories;
            }

            // Errors while syncing the cart, phone box, table or discount are shown as a short
            // toast. The DINE-IN/TO-GO prompt and key-fob refresh still run afterwards.
            try
            {
                vm.UpdateCart();
                CustomerPhoneEntry.Text = App.SaleOrder.CustomerPhone;
                // The checkout command's enabled state is re-evaluated, because the cart may have
                // changed on another page.
                vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();
                if (App.AppFunction.Contains("KIOSK"))
                {
                    if (!string.IsNullOrEmpty(App.TableName))
                    {
                        vm.TableName = App.SaleOrder.TableName = App.TableName;
                    }
                }

                if (App.SaleOrderIdToOpen > 0)
                {
                    // The load task is stored on the view model rather than awaited. The id is
                    // reset to 0, so the order is opened only on this appearance.
                    vm.LoadSingleOrderTask = vm.LoadSingleOrder(App.SaleOrderIdToOpen);
                    App.SaleOrderIdToOpen = 0;
                }

                // The percentage treats SubtotalBeforeTax + Discount as the undiscounted base. For
                // example, discount 10 on subtotal 90 gives 10 / 100 × 100 = 10%. It is
                // recalculated only when a positive discount exists.
                if (App.SaleOrder.SubtotalBeforeTax + App.SaleOrder.Discount > 0 && App.SaleOrder.Discount > 0)
                {
                    vm.DiscountPercentage = Math.Round((App.SaleOrder.Discount / (App.SaleOrder.SubtotalBeforeTax + App.SaleOrder.Discount)) * 100, 0);
                }
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }

            // Once the app is authenticated and terminal mode is kiosk, AND DINE-IN or TO-GO is not selected, prompt customer to select dine-in or to-go
            if (App.AppFunction.StartsWith("KIOSK") && App.TerminalAuthenticated)
            {
                // Null notes become empty so the Contains checks below cannot throw.
                if (string.IsNullOrEmpty(vm.OrderNotes)) { vm.OrderNotes = string.Empty; }

                // The tag is appended only when neither tag is already in the notes, so each
                // appearance adds at most one.
                if (!vm.OrderNotes.Contains("DINE-IN") && !vm.OrderNotes.Contains("TO-GO"))
                {
                    var ok = await DisplayAlert("DINE-IN or TO-GO?", "Please select your checkout option", "DINE-IN", "TO-GO");
                    if (ok) { vm.OrderNotes += " *DINE-IN* "; }
                    else { vm.OrderNotes += " *TO-GO* "; }
                }
            }

            UpdateKeyFobColor();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The notes text from the view model is copied back into the shared order whenever the
            // page is left.
            App.SaleOrder.Notes = vm.OrderNotes;
        }

        private async void CheckouBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SaleOrderPage());
        }

        private async void CustomerPhone_Unfocused(object sender, FocusEventArgs e)
        {
            await GetCustomerAsync();
        }

        private async Task GetCustomerAsync()
        {
            if (!string.IsNullOrEmpty(CustomerPhoneEntry.Text))
            {
                // Parentheses, spaces and dashes are removed. "(555) 123-4567" becomes
                // "5551234567", and anything shorter than 10 characters returns without a lookup.
                var customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

                if (customerPhone.Length < 10)
                {
                    return;
                }
                vm.IsBusy = true;

                // IsBusy is cleared after the call returns normally. The lookup's result decides
                // every branch below.
                var customer = await vm.GetCustomerAsync(customerPhone.GetDigitOnly());

                vm.IsBusy = false;

                // A customer counts as found only when one is returned with a non-blank FullName.
                // Otherwise the phone is stored and the new-customer page opens.
                if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
                {
                    App.SaleOrder.CustomerPhone = customerPhone;
                    // present customer information
                    var previousOrders = string.Empty;
                    foreach (var item in customer.LastSaleOrderItems)
                    {
                        previousOrders += " -- " + item.NameNotes + "\n";
                    }

                    if (App.AppFunction.Contains("KIOSK"))
                    {
                        // In kiosk mode with items on the order, the customer is attached only if
                        // checkout is confirmed, and the order is then submitted with the command
                        // saved by VerifyCheckout. With no items, the customer's details are only
                        // shown and nothing is attached.
                        if (App.SaleOrder.ItemCount > 0)
                        {
                            var ok = await DisplayAlert("Customer: " + customer.FullName, $"Order:{App.SaleOrder.Notes}\n\nTotal Amount: {App.SaleOrder.BalanceDue:c}\n\nCheck out now?", "CHECK OUT", "NOT NOW");

                            if (ok)
                            {
                                vm.CustomerName = customer.FullName;
                                App.SaleOrder.CustomerId = customer.Id;
                                App.SaleOrder.CustomerFirstName = customer.FirstName;
                                App.SaleOrder.CustomerLastName = customer.LastName;
                                App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;
                                await this.vm.OnSubmitOrderAndCheckout(_currentCommand);
                            }
                        }
                        else
                        {
                            await DisplayAlert("Customer: " + customer.FullName, $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{previousOrders}", "OK");
                        }
                    }
                    else
                    {
                        // ADD attaches the customer using the phone from their record. CLEAR
                        // empties the phone box and every customer field on the order.
                        var ok = await DisplayAlert("Customer: " + customer.FullName, $"Current reward points: {customer.RewardPoints}\n\nLast order ({customer.LastPurchase:d}):\n{previousOrders}", "ADD", "CLEAR");

                        if (ok)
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
                    App.SaleOrder.CustomerPhone = customerPhone;
                    await Navigation.PushAsync(new SaleOrderPage_Customer(customerPhone));
                }
            }
        }

        private async Task SelectSeat()
        {
            // Offers seats S1 to S30. The choice is written to the selected item's Location.
            string action = await DisplayActionSheet("Please select seat: ", "CANCEL", null, "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11", "S12", "S13", "S14", "S15", "S16", "S17", "S18", "S19", "S20", "S21", "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30");

            // Cancel or no choice leaves the item unchanged and skips the refresh.
            if (!string.IsNullOrEmpty(action) && !action.Equals("CANCEL"))
            {
                vm.SelectedSaleOrderItem.Location = action;
                this.vm.OnRefreshTicket(null);
            }
        }

        private async Task SelectProvider()
        {
            await vm.ExecuteLoadProviders();
            var providers = vm.GetProviderArray();

            if (providers.Any() == false)
            {
                await DisplayAlert("No checked in technician found", "", "OK");
                return;
            }

            // Each choice is expected to start with the provider id followed by '.'. The part
            // before the first '.' is parsed with long.Parse and matched against ProviderList.
            string action = await DisplayActionSheet("Please select tech: ", "CANCEL", null, providers);

            if (!string.IsNullOrEmpty(action) && !action.Equals("CANCEL"))
            {
                var arr = action.Split('.');
                // long.Parse throws if the text before the first '.' is not numeric.
                vm.SelectedProvider = vm.ProviderList.Where(x => x.Id == long.Parse(arr[0])).FirstOrDefault();

                if (vm.SelectedProvider != null)
                {
                    vm.SelectedSaleOrderItem.ProviderId = vm.SelectedProvider.Id;
                    vm.SelectedSaleOrderItem.ProviderName = vm.SelectedProvider.Name;
                }
            }

            // The ticket is refreshed whether or not a provider was picked.
            vm.OnRefreshTicket(null);
        }

        private async void Price_Focused(object sender, FocusEventArgs e)
        {
            // A non-supervisor gets a toast, is remembered in _currentUser, and is auto-logged out
            // to the pass-code page.
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
            else
            {
                var entry = (Entry)sender;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    // The "$" is removed so the text parses as a number and can be edited
                    // directly.
                    entry.Text = entry.Text.Replace("$", "");
                    // The price is captured on the first focus after a completed edit or when a
                    // different price field is focused, so refocusing the same field keeps the
                    // original price as the base for a later percentage entry.
                    if (_currentPrice == 0 || _currentPriceEntry != entry)
                    {
                        decimal.TryParse(entry.Text, out _currentPrice);
                        _currentPriceEntry = entry;
                    }
                }
            }
        }

        private void Price_Unfocused(object sender, FocusEventArgs e)
        {
            // Leaving any price field clears the selected item in the view model.
            vm.SelectedSaleOrderItem = null;
        }

        private void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                var entry = (Entry)sender;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    // A value with "%" is taken as a discount off the captured price. For a base
                    // of 40, "25%" gives 40 × (1 − 0.25) = 30. If the percentage does not parse,
                    // it counts as 0 and the base price is kept.
                    if (entry.Text.Contains("%"))
                    {
                        decimal dpercent = 0;
                        decimal.TryParse(entry.Text.Replace("%", ""), out dpercent);
                        entry.Text = (_currentPrice * (1 - dpercent / 100)).ToString();
                    }

                    // The view model applies the edited prices, then the base is reset so the next
                    // focus captures a fresh one.
                    vm.UpdateSaleOrderItems();
                    _currentPrice = 0;
                    // After a supervisor edit, the user who was auto-logged out becomes the
                    // terminal user again and the login label is updated.
                    if (_currentUser != null)
                    {
                        App.TerminalUser = _currentUser;
                        if (App.TerminalUser.UserName != null)
                        {
                            vm.TerminalUserName = " login user: " + App.TerminalUser.UserName?.ToUpper();
                        }
                        _currentUser = null;
                    }
                }
            }
        }

        private async void DiscountEntry_Focused(object sender, FocusEventArgs e)
        {
            // The same supervisor check and auto-logout as Price_Focused apply here.
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
        }

        private void DiscountEntry_Completed(object sender, EventArgs e)
        {
            // An empty discount becomes "0" for every user, before the supervisor check.
            if (string.IsNullOrEmpty(this.DiscountEntry.Text))
            {
                this.DiscountEntry.Text = "0";
            }

            if (App.TerminalUser.IsSupervisor)
            {
                // The discount is applied only if the current terminal user is a supervisor when
                // editing completes. The saved user is then put back, as in Price_Completed.
                vm.ApplyDiscount();
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    if (App.TerminalUser.UserName != null)
                    {
                        vm.TerminalUserName = " login user: " + App.TerminalUser.UserName?.ToUpper();
                    }
                    _currentUser = null;
                }
            }
        }
    }
}
