/*
 * Runs a point-of-sale ticket screen. The constructor creates one Ticket2ViewModel, attaches
 * page-side handlers to its delegate hooks (toasts, navigation, alerts, checkout checks, barcode
 * scanning), wires two tap gestures and binds the view model. Checkout goes through
 * VerifyCheckout, which may offer a service charge and may require or look up a customer before
 * OnSubmitOrderAndCheckout runs. PushToSelectPayment then opens a kiosk or regular payment page.
 * Order and user state sit in App (SaleOrder, TerminalUser, feature flags), which both this page
 * and the view model read and write. Price, discount, quantity and removal edits by
 * non-supervisors stash the user in _currentUser and log out to the passcode screen.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ticket2Page : ContentPage
    {
        /// <summary>
        /// The single view model instance, created in the constructor and set as BindingContext;
        /// every handler and hook below works through it.
        /// </summary>
        Ticket2ViewModel vm;
        IDeviceInfo deviceInfo;
        /// <summary>
        /// Base price captured when a supervisor focuses a price entry. Price_Completed uses it for
        /// percent discounts and resets it to 0 after each completion.
        /// </summary>
        decimal _currentPrice;
        /// <summary>
        /// The price entry that _currentPrice was read from. Focusing a different entry makes
        /// Price_Focused capture a fresh base price.
        /// </summary>
        Entry _currentPriceEntry;
        /// <summary>
        /// Command last passed to VerifyCheckout. GetCustomerAsync reuses it when a kiosk customer
        /// confirms CHECK OUT, because that lookup can start the submit itself.
        /// </summary>
        string _currentCommand;
        /// <summary>
        /// User stashed before a forced supervisor logout. While it is non-null a supervisor
        /// override is pending, and the completion handlers put it back into App.TerminalUser.
        /// </summary>
        DeviceUserDto _currentUser = null;

        public Ticket2Page()
        {
            // Resolved through DependencyService so the handlers below can show platform toasts.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            InitializeComponent();
            vm = new Ticket2ViewModel();
            ToolbarItems.Add(new ToolbarItem("Log out ", null, new Action(GotoLogout), ToolbarItemOrder.Primary));

            // Each hook is attached only when it has no handler yet, so a view model that already
            // carries one keeps it and does not get a second subscriber.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification += (s) =>
                {
                    deviceInfo.ShortToast(s);
                };
            }

            if (vm.GoToListProductPage == null)
            {
                vm.GoToListProductPage += async (cat) =>
                {
                    await Navigation.PushAsync(new ListProductPage(cat));
                };
            }

            if (vm.DisplayTicketMessage == null)
            {
                vm.DisplayTicketMessage += async (s) =>
                {
                    // Once the ticket message is dismissed, the page returns to the root of the
                    // navigation stack whenever the stack is not empty.
                    await DisplayAlert("Ticket Information", s , "DONE");
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                };
            }

            if (vm.VerifyCheckout == null)
            {
                vm.VerifyCheckout += async (command) =>
                {
                    // The command is stored first because the kiosk path may submit later from
                    // GetCustomerAsync instead of from here.
                    _currentCommand = command;

                    // With no terminal user nothing is submitted; the operator has to log out and
                    // back in.
                    if (App.TerminalUser == null)
                    {
                        await DisplayAlert("Login user expired", "Please tap LOGOUT and login again to continue", "OK");
                    }
                    else
                    {
                        //determine if the auto gratuity would need to prompt the customer
                        if (App.AutoGratuity)
                        {
                            // Either count can trigger the prompt. Example: with a threshold of 6,
                            // GetNumberOfGuest returning 4 and GuestCount 6, the second test
                            // passes and the prompt is shown.
                            if ((vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests) || (App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests))
                            {
                                var answer = await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO");
                                if (answer)
                                {
                                    // Rounded to cents, with midpoints rounded away from zero.
                                    // Example: subtotal 123.45 at rate 0.18 gives 22.221, stored
                                    // as 22.22. The toast shows the rate times 100 and the amount
                                    // in the current culture's currency format.
                                    var glatuityTip = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                    vm.ProcessAutoGratuity(glatuityTip);
                                    deviceInfo.ShortToast(string.Format("{0}% tip added: {1:c}", (App.AutoGratuityRate * 100), glatuityTip));
                                }
                                else
                                {
                                    // Answering NO clears any service charge already applied, so
                                    // repeated checkouts do not keep an old one.
                                    vm.ClearAutoGratuity();
                                    deviceInfo.ShortToast("Tip amount cleared");
                                }
                            }
                        }

                        //Only for Kiosk
                        if (App.AppFunction.ToUpper().Contains("KIOSK"))
                        {
                            // Kiosk checkout cannot continue without a phone number. After the
                            // alert, a 500 ms delay passes before focus returns to the phone
                            // entry.
                            if (String.IsNullOrEmpty(CustomerPhoneEntry.Text))
                            {
                                await DisplayAlert("Customer request", "Please enter your phone #", "OK");
                                await Task.Delay(500);
                                CustomerPhoneEntry.Focus();
                            }
                            else
                            {
                                //need to populate details before checkout
                                if (App.SaleOrder.CustomerId == 0)
                                {
                                    // A lookup runs only when no customer is attached yet
                                    // (CustomerId 0); if one is already attached, the order is
                                    // submitted directly.
                                    await GetCustomerAsync();
                                }
                                else
                                {
                                    await vm.OnSubmitOrderAndCheckout(command);
                                }
                            }
                        }
                        else if (App.CustomerRequired && String.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                        {
                            var answer = await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel");
                            if (answer)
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
                };
            }

            if (vm.PushToSelectPayment == null)
            {
                vm.PushToSelectPayment += async () =>
                {
                    // Kiosk mode goes straight to ProcessPayment2Page. Other modes choose a
                    // payment method and also pass the order number. Both use
                    // vm._myOrderToCheckout as prepared by the view model.
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        await Navigation.PushAsync(new ProcessPayment2Page(vm._myOrderToCheckout, true));
                    }
                    else
                    {
                        await Navigation.PushAsync(new SelectPaymentMethod2Page(vm._myOrderToCheckout, vm._orderNumber));
                    }
                };
            }

            if (vm.ClearCustomerPhoneBox == null)
            {
                // Lets the view model clear the phone entry, which it cannot reach directly.
                vm.ClearCustomerPhoneBox += () =>
                {
                    CustomerPhoneEntry.Text = string.Empty;
                };
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage += async () => 
                {
                    MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions();

                    // The front camera is requested only when App.UseFrontCamera is set; otherwise
                    // the library default applies.
                    if (App.UseFrontCamera)
                    {
                        options.UseFrontCameraIfAvailable = true;
                    }
                    
                    var scanPage = new ZXingScannerPage(options)
                    {
                        Title = "PRINOZO® code scanning",
                        DefaultOverlayTopText = "Align red line across the scanned code",
                        DefaultOverlayShowFlashButton = true
                    };
                    
                    // Scanning is switched off first so later frames do not raise more results.
                    // The page work is then moved to the main thread with BeginInvokeOnMainThread,
                    // because it navigates and changes the UI.
                    scanPage.OnScanResult += (result) =>
                        {
                            scanPage.IsScanning = false;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PopAsync();
                                await Task.Delay(500);
                                // GetCustomerAsync reads CustomerPhoneEntry.Text, not this
                                // property, so the scanned text reaches the lookup only once it
                                // shows up in that entry.
                                vm.CustomerPhone = result.Text;
                                
                                await GetCustomerAsync();
                            });
                            
                        };
                    await Navigation.PushAsync(scanPage);
                };
            }
            
            if (vm.ReturnToCategories == null)
            {
                vm.ReturnToCategories += async () =>
                {
                    await Navigation.PopToRootAsync();
                };
            }

            // Clearing the ticket needs a confirmation. It empties the phone entry here and leaves
            // the order reset to vm.ResetOrder.
            resetTicket.GestureRecognizers.Add(new TapGestureRecognizer()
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

            carSelect.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    var color = await DisplayActionSheet("Select Vehicle Color", "Cancel", null, new[]
                        {"White vehicle ", "Black vehicle ", "Silver vehicle ", "Grey vehicle ", "Blue vehicle ",
                        "Beige vehicle ", "Brown vehicle", "Red vehicle ", "Green vehicle ", "Orange vehicle ", "Yellow vehicle " });
                    // The chosen color goes both to the notes entry and straight into
                    // App.SaleOrder.Notes. OnAppearing later copies Notes back into vm.OrderNotes.
                    if (!string.IsNullOrEmpty(color) && color != "Cancel")
                    {
                        OrderNotesEntry.Text = color;
                        App.SaleOrder.Notes = color;
                    }
                })
            });

            BindingContext = vm;
        }

        /// <summary>
        /// ToolbarItem takes a plain Action, so this async void wrapper calls Logout(false), which
        /// applies the open-ticket check.
        /// </summary>
        private async void GotoLogout()
        {
            await Logout(false);
        }

        /// <summary>
        /// Nothing happens unless the terminal is authenticated. A manual logout is refused while
        /// the ticket has items, unless the user is a supervisor. autoLogout (the
        /// supervisor-override path) skips that check. TerminalAuthenticated is cleared before the
        /// passcode page is pushed modally.
        /// </summary>
        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                if ((!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor)|| autoLogout)
                {
                    App.TerminalAuthenticated = false;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
                }
            }
        }

        protected override void OnAppearing()
        {
            // Runs every time the page comes back, for example from the product, modifier or
            // customer pages. It rebuilds the cart, reloads the notes and re-evaluates whether the
            // checkout command can run.
            vm.UpdateCart();
            vm.OrderNotes = App.SaleOrder.Notes;
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            base.OnAppearing();
        }

        /// <summary>
        /// Committing a quantity recalculates the ticket lines from the current values.
        /// </summary>
        private void Quantity_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        private async void CheckouBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SaleOrderPage());
        }

        /// <summary>
        /// The Completed and Unfocused handlers both run the same lookup, so the lookup can start
        /// from either event.
        /// </summary>
        private async void CustomerPhone_Completed(object sender, EventArgs e)
        {
            await GetCustomerAsync();
        }

        private async void CustomerPhone_Unfocused(object sender, FocusEventArgs e)
        {
            await GetCustomerAsync();
        }

        /// <summary>
        /// Strips parentheses, spaces and dashes, then requires at least 10 characters; shorter
        /// input returns silently. Example: "(555) 010-1234" becomes "5550101234", 10 characters,
        /// which passes. GetDigitOnly further cleans it, and IsBusy brackets the remote call.
        /// </summary>
        private async Task GetCustomerAsync()
        {
            if (String.IsNullOrEmpty(CustomerPhoneEntry.Text)) { return; }
            var customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            if (customerPhone.Length < 10) { return; }

            vm.IsBusy = true;
            var customer = await vm.GetCustomerAsync(customerPhone.GetDigitOnly());
            vm.IsBusy = false;

            // A customer counts as found only when it is non-null with a non-blank FullName.
            // Anything else opens SaleOrderPage_Customer for the typed number.
            if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
            {
                string notesName = string.Empty;
                // Builds the last-order summary, one " -- " prefixed line per previous item.
                foreach (SaleOrderItemDto orderItem in customer.LastSaleOrderItems)
                {
                    notesName += " -- " + orderItem.NameNotes + "\n";
                }

                if (App.AppFunction.ToUpper().Contains("KIOSK"))
                {
                    // A kiosk with items offers an immediate checkout. Confirming attaches the
                    // customer and submits with the stored _currentCommand. CustomerPhone is set
                    // twice, so the value kept is the normalized typed number.
                    if (App.SaleOrder.ItemCount > 0) //ready to checkout, maybe?
                    {
                        bool answer = await DisplayAlert("Customer: " + customer.FullName, String.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}\n\nCheck out now?", customer.RewardPoints, customer.LastPurchase, notesName), "CHECK OUT", "NOT NOW");
                        if (answer)
                        {
                            vm.CustomerName = customer.FullName;
                            App.SaleOrder.CustomerId = customer.Id;
                            App.SaleOrder.CustomerPhone = customer.Phone;
                            App.SaleOrder.CustomerFirstName = customer.FirstName;
                            App.SaleOrder.CustomerLastName = customer.LastName;
                            App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;
                            App.SaleOrder.CustomerPhone = customerPhone;
                            
                            await vm.OnSubmitOrderAndCheckout(_currentCommand);
                        }
                    }
                    else
                    {
                        // A kiosk with an empty ticket only shows the customer's details; no
                        // customer is attached.
                        await DisplayAlert("Customer: " + customer.FullName, String.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}", customer.RewardPoints, customer.LastPurchase, notesName), "OK");
                    }
                }
                else
                {
                    // ADD copies the customer's identity into App.SaleOrder. CLEAR empties the
                    // entry and all customer fields, with CustomerId 0 meaning no customer, as the
                    // kiosk checkout branch tests.
                    bool answer = await DisplayAlert("Customer: " + customer.FullName, String.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}", customer.RewardPoints, customer.LastPurchase, notesName), "ADD", "CLEAR");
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
                        CustomerPhoneEntry.Text = String.Empty;
                        vm.CustomerName = String.Empty;

                        App.SaleOrder.CustomerId = 0;
                        App.SaleOrder.CustomerPhone = String.Empty;
                        App.SaleOrder.CustomerFirstName = String.Empty;
                        App.SaleOrder.CustomerLastName = String.Empty;
                        App.SaleOrder.CustomerEmailAddress = String.Empty;
                    }
                }
            }
            else
            {
                // The typed number is stored on the order before the customer page opens with it.
                App.SaleOrder.CustomerPhone = customerPhone;
                await Navigation.PushAsync(new SaleOrderPage_Customer(customerPhone));
            }
        }
    
        /// <summary>
        /// Offers seats S1 to S30 and writes the choice to vm.SelectedSaleOrderItem, not to a
        /// passed item. The ticket is refreshed only when a seat is actually chosen.
        /// </summary>
        private async Task SelectSeat()
        {
            var seat = await DisplayActionSheet("Please select seat: ", "CANCEL", null, new[] {"S1","S2","S3","S4","S5","S6","S7","S8","S9","S10",
                "S11","S12","S13","S14","S15","S16","S17","S18","S19","S20",
                "S21","S22","S23","S24","S25","S26","S27","S28","S29","S30"});
            if(!string.IsNullOrEmpty(seat) && !seat.Equals("CANCEL"))
            {
                vm.SelectedSaleOrderItem.Location = seat;
                vm.OnRefreshTicket(null);
            }
        }

        private async Task SelectProvider()
        {
            await vm.ExecuteLoadProviders();
            var provideArr = vm.GetProviderArray();
            // With no providers loaded, an alert is shown and the method returns without
            // refreshing the ticket.
            if (!provideArr.Any())
            {
                await DisplayAlert("No checked in technician found", "", "OK");
                return;
            }

            var providerOption = await DisplayActionSheet("Please select tech: ", "CANCEL", null, provideArr);
            if (!string.IsNullOrEmpty(providerOption) && !providerOption.Equals("CANCEL"))
            {
                // The text before the first '.' is read as the provider id; for example, "12.Name"
                // gives 12. The provider is assigned only when that id is in ProviderList. The
                // ticket is refreshed whether or not a choice was made.
                var idArr = providerOption.Split('.').ToArray();
                vm.SelectedProvider = vm.ProviderList.Where(x => x.Id == long.Parse(idArr[0])).FirstOrDefault();
                if(vm.SelectedProvider != null)
                {
                    vm.SelectedSaleOrderItem.ProviderId = vm.SelectedProvider.Id;
                    vm.SelectedSaleOrderItem.ProviderName = vm.SelectedProvider.Name;
                }
            }
            vm.OnRefreshTicket(null);
        }

        private async void Price_Focused(object sender, FocusEventArgs e)
        {
            // A non-supervisor focusing the price starts the override: the current user is stashed
            // and a forced logout shows the passcode screen.
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
            else
            {
                //save current price in case the user will apply the discount 
                var input = (Entry)sender;
                
                // The "$" is stripped so the text can be parsed. A base price is captured only
                // when none is held or the entry has changed, so refocusing the same entry keeps
                // the original base.
                input.Text = input.Text.Replace("$", "");

                if (_currentPrice == 0 || _currentPriceEntry != input)
                {
                    decimal.TryParse(input.Text, out _currentPrice);
                    _currentPriceEntry = input;
                }
            }
        }

        private void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                var input = (Entry)sender;
                // A "%" in the text means a discount off the captured base. Example: base 40 and
                // input "25%" give 40 * (1 - 25/100) = 30.
                if (input.Text.Contains("%"))
                {
                    decimal percent;
                    decimal.TryParse(input.Text.Replace("%", ""), out percent);
                    input.Text = (_currentPrice * (1 - percent / 100)).ToString();
                }
                vm.UpdateSaleOrderItems();

                // The base is reset after every completed edit, and a stashed user is restored
                // once a supervisor has finished.
                _currentPrice = 0;
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        private async void DiscountEntry_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                // Same override as for price: the current user is stashed, then the forced logout
                // runs.
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
        }

        private void DiscountEntry_Completed(object sender, EventArgs e)
        {
            // An empty discount becomes "0" before the supervisor check, whoever the current user
            // is.
            if (string.IsNullOrEmpty(DiscountEntry.Text)) { DiscountEntry.Text = "0"; }

            if (App.TerminalUser.IsSupervisor)
            {
                vm.ApplyDiscount();
                if(_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        private async Task RemoveItem(SaleOrderItemDto item)
        {
            // Items not yet printed to service can be removed by anyone; printed ones need a
            // supervisor. The stashed user is restored only after a supervisor removal.
            if (App.TerminalUser.IsSupervisor || !item.ServicePrinted)
            {
                vm.DeleteSaleOrderItem(item);
                if (App.TerminalUser.IsSupervisor && _currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
            else 
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
        }

        private async void TicketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (SaleOrderItemDto)e.Item;

            string command = string.Empty;
            // Restaurants get seat, hold and clone actions, where the hold entry toggles between
            // ON HOLD and RELEASE HOLD. Other business types get SELECT TECH. Cancel or dismissal
            // matches no case, but the ticket is still refreshed afterward.
            if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
            {
                if (item.SOItemCustomField_1.OnHoldToKitchen)
                {
                    command = await DisplayActionSheet("Please select an action:", "CANCEL", null, new[] { "SELECT SEAT", "MODIFY", "RELEASE HOLD", "QUANTITY", "CLONE", "REMOVE" });
                }
                else
                {
                    command = await DisplayActionSheet("Please select an action:", "CANCEL", null, new[] { "SELECT SEAT", "MODIFY", "ON HOLD", "QUANTITY", "CLONE", "REMOVE" });
                }
            }
            else
            {
                command = await DisplayActionSheet("Please select an action:", "CANCEL", null, new[] { "SELECT TECH", "MODIFY", "QUANTITY", "REMOVE" });
            }

            switch (command)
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
                    await vm.ExecuteLoadProductById(item.ProductId);

                    //load modifiers by category
                    List<ModifierDto> modifiers = new List<ModifierDto>();
                    // Modifiers are loaded only when the product has a first category id above 0;
                    // otherwise the editor gets an empty list. The editor opens only when the
                    // product loaded.
                    if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
                    {
                        modifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
                    }

                    if(vm._productDto != null)
                    {
                        var page = new EditMultipleModifiers(modifiers, item, vm._productDto, item.Location)
                        {
                            Title = vm._productDto.Name ?? ""
                        };
                        await Navigation.PushAsync(page);
                    }
                    break;

                case "CLONE":
                    CloneItem(item);
                    break;

                case "ON HOLD":
                    // A new custom-field object is assigned, so only OnHoldToKitchen is set on the
                    // item afterward.
                    item.SOItemCustomField_1 = new SOItemCustomField1 { OnHoldToKitchen = true };
                    break;

                case "RELEASE HOLD":
                    item.SOItemCustomField_1 = new SOItemCustomField1 { OnHoldToKitchen = false };
                    break;
            }
            vm.OnRefreshTicket(null);
        }

        /// <summary>
        /// Copies the listed fields into a new line with CreatedOn set to now and ServicePrinted
        /// false. The copy therefore counts as unprinted, and RemoveItem lets any user remove it.
        /// Each modifier is copied as a new ModifierDto with only Note and Price. The line is
        /// appended to App.SaleOrder and the view model recalculates.
        /// </summary>
        private void CloneItem(SaleOrderItemDto item)
        {
            var cloned = new SaleOrderItemDto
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

            foreach (var m in item.Modifiers)
            {
                var modifierDto = new ModifierDto { Note = m.Note, Price = m.Price };
                cloned.Modifiers.Add(modifierDto);
            }

            App.SaleOrder.SaleOrderItems.Add(cloned);
            vm.UpdateSaleOrderItems();
        }

        private async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            // Applies only when BusinessType contains "CashRestrict", compared case-sensitively,
            // unlike the upper-cased checks elsewhere. A selected item is required. A
            // non-supervisor editing an item whose KitchenNameNotes contains "✓" triggers the
            // forced supervisor logout.
            if (App.BusinessType.Contains("CashRestrict"))
            {
                if (vm.SelectedSaleOrderItem != null)
                {
                    if (!App.TerminalUser.IsSupervisor && vm.SelectedSaleOrderItem.KitchenNameNotes.Contains("✓"))
                    {
                        deviceInfo.LongToast("SUPERV ISOR's permission required");
                        _currentUser = App.TerminalUser;
                        await Logout(true);
                    }
                }
                else
                {
                    await DisplayAlert("Please tap on item's name to confirm before edit quantity", "", "OK");
                }
            }
        }
    }
}
