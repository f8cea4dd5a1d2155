/*
 * Runs the point-of-sale ticket screen. The constructor creates a TicketViewModel and fills in its
 * callback delegates (toasts, alerts, navigation, checkout checks, barcode scanning) so the view
 * model can reach the UI, then wires the tap gestures and sets the binding context. Checkout goes
 * through VerifyCheckout, which may add or clear a service charge and may demand or look up a
 * customer before calling the view model's submit method; PushToSelectPayment then chooses the
 * payment page. Customer lookup writes into the shared App.SaleOrder. Supervisor-only edits log a
 * non-supervisor out to the pass-code page, and the completion handlers later put the saved user
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using System.Resources;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketPage : ContentPage
    {
        //  ViewModels
        TicketViewModel vm;
        IDeviceInfo deviceInfo;
        /// <summary>
        /// Price read when a price entry gains focus, used as the base when a percentage is typed
        /// on completion; 0 means no base has been captured yet.
        /// </summary>
        decimal _currentPrice;
        Entry _currentPriceEntry;
        /// <summary>
        /// Command from the latest VerifyCheckout, kept so that a kiosk checkout that stops for a
        /// customer lookup can resume in GetCustomerAsync with the same command.
        /// </summary>
        string _currentCommand;
        /// <summary>
        /// Terminal user saved just before a forced logout for a supervisor-only edit; the price
        /// and discount completion handlers write it back to App.TerminalUser and clear it.
        /// </summary>
        DeviceUserDto _currentUser;
        public TicketPage()
        {
            // Fetched before the view model is built, because every toast delegate below calls
            // through it.
            deviceInfo = DependencyService.Get<IDeviceInfo>(DependencyFetchTarget.GlobalInstance);
            InitializeComponent();
            vm = new TicketViewModel();
            // Uses the non-automatic logout, so it is refused while the ticket has items unless
            // the user is a supervisor.
            ToolbarItems.Add(new ToolbarItem("Log out ", null, GotoLogout, ToolbarItemOrder.Primary));

            // Each delegate is set only when it is null, so one the view model already carries is
            // kept.
            if (vm.DisplayNotification == null)
                vm.DisplayNotification = (s) => {
                    deviceInfo.ShortToast(s);
                };

            if (vm.GoToListProductPage == null)
                vm.GoToListProductPage = async (CategoryDto cat) => {
                    await Navigation.PushAsync(new ListProductPage(cat));
                };

            if (vm.DisplayTicketMessage == null)
                vm.DisplayTicketMessage = async (s) => {
                    await DisplayAlert("Ticket Information", s, "DONE");
                    // After the alert is dismissed, the page returns to the root of the navigation
                    // stack.
                    if (Navigation.NavigationStack.Count > 0)
                        await Navigation.PopToRootAsync();
                };

            if (vm.VerifyCheckout == null)
                vm.VerifyCheckout = async (string command) => {
                    _currentCommand = command;
                    // With no terminal user, checkout stops here, before any service charge or
                    // submission.
                    if (App.TerminalUser == null)
                    {
                        await DisplayAlert("Login user expired", "Please tap LOGOUT and login again to continue", "OK");
                        return;
                    }
                    if (App.AutoGratuity)
                    {
                        // The charge is offered when either the view model's guest count or the
                        // order's own GuestCount reaches the threshold.
                        if (vm.GetNumberOfGuest(App.SaleOrder) >= App.AutoGratuityStartingGuests || App.SaleOrder.GuestCount >= App.AutoGratuityStartingGuests)
                        {
                            if (await DisplayAlert("Service Charge", "Would you like to add service charge to this order?", "YES", "NO"))
                            {
                                // Rounded half away from zero: a subtotal of 84.25 at rate 0.18
                                // gives 15.165, which becomes 15.17, where banker's rounding would
                                // give 15.16.
                                decimal gratuity = Math.Round(App.SaleOrder.SubtotalBeforeTax * App.AutoGratuityRate, 2, MidpointRounding.AwayFromZero);
                                vm.ProcessAutoGratuity(gratuity);
                                deviceInfo.ShortToast(string.Format("{0}% tip added: {1:c}", App.AutoGratuityRate * 100, gratuity));
                            }
                            else
                            {
                                vm.ClearAutoGratuity();
                                deviceInfo.ShortToast("Tip amount cleared");
                            }
                        }

                    }
                    // Kiosk mode is detected by a case-insensitive substring test. A phone number
                    // is required, and an order with no customer id hands control to
                    // GetCustomerAsync, which resumes checkout itself after the customer confirms.
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                    {
                        if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                        {
                            await DisplayAlert("Customer request", "Please enter your phone #", "OK");
                            // Waits half a second after the alert before moving focus to the phone
                            // entry.
                            await Task.Delay(500);
                            CustomerPhoneEntry.Focus();
                            return;
                        }
                        else if (App.SaleOrder.CustomerId == 0)
                        {
                            // GetCustomerAsync is async void and is not awaited, so this delegate
                            // returns right away while the lookup runs on.
                            GetCustomerAsync();
                            return;
                        }
                    }
                    else if (App.CustomerRequired && string.IsNullOrEmpty(App.SaleOrder.CustomerFirstName))
                    {
                        // Outside kiosk mode, a required customer with no first name needs
                        // confirmation; declining sends focus back to the phone entry instead of
                        // submitting.
                        if (await DisplayAlert("No Customer", "Are you sure to checkout without a customer?", "YES, Continue", "NO, Cancel"))
                            await vm.OnSubmitOrderAndCheckout(command);
                        else
                        {
                            await Task.Delay(500);
                            CustomerPhoneEntry.Focus();
                        }
                    }
                    else
                        await vm.OnSubmitOrderAndCheckout(command);
                };

            if (vm.PushToSelectPayment == null)
                vm.PushToSelectPayment = async () =>
                {
                    // Kiosk orders go straight to payment processing, while other modes pick a
                    // payment method and pass along the order number.
                    if (App.AppFunction.ToUpper().Contains("KIOSK"))
                        await Navigation.PushAsync(new ProcessPaymentPage(vm._myOrderToCheckout, true));
                    else
                        await Navigation.PushAsync(new SelectPaymentMethodPage(vm._myOrderToCheckout, vm._orderNumber));
                };
            if (vm.ClearCustomerPhoneBox == null)
                vm.ClearCustomerPhoneBox = () =>
                {
                    CustomerPhoneEntry.Text = string.Empty;
                };
            if (vm.DiplayScanCodePage == null)
                vm.DiplayScanCodePage = async () =>
                {
                    // The front camera is requested only when the app setting asks for it.
                    var scannerOptions = new MobileBarcodeScanningOptions();
                    if (App.UseFrontCamera)
                    {
                        scannerOptions.UseFrontCameraIfAvailable = true;
                    }
                    var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(scannerOptions);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;
                    scanPage.OnScanResult += new ZXingScannerPage.ScanResultDelegate((result) =>
                    {
                        // Scanning stops first, so the scanner reports no further codes while the
                        // page is being closed.
                        scanPage.IsScanning = false;
                        // The scan result is handled on the main thread, because navigation and
                        // view updates must run there.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            await Task.Delay(500);
                            // The scanned text is stored as the customer phone before the lookup,
                            // which reads CustomerPhoneEntry.Text.
                            vm.CustomerPhone = result.Text;
                            GetCustomerAsync();
                        });
                    });
                    await Navigation.PushAsync(scanPage);
                };
            if (vm.ReturnToCategories == null)
                vm.ReturnToCategories = async () =>
                {
                    await Navigation.PopToRootAsync();
                };
            resetTicket.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Clearing needs confirmation, and it empties the phone entry as well as the
                    // order.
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
                    // The pick is written to both the notes entry and App.SaleOrder.Notes, with
                    // the option text kept exactly as listed, trailing spaces included. The cancel
                    // button returns "Cancel", so that value is filtered out.
                    string returnValue = await DisplayActionSheet("Select Vehicle Color", "Cancel", null, new string[]{"White vehicle ", "Black vehicle ", "Silver vehicle ", "Grey vehicle ","Blue vehicle ","Beige vehicle ","Brown vehicle","Red vehicle ","Green vehicle ","Orange vehicle ","Yellow vehicle "});
                    if(!string.IsNullOrEmpty(returnValue) && returnValue != "Cancel"){
                        OrderNotesEntry.Text = returnValue;
                        App.SaleOrder.Notes = returnValue;
                    }
                })
            });

            BindingContext = vm;
        }

        async void GotoLogout()
        {
            await Logout(false);
        }

        /// <summary>
        /// Does nothing when the terminal is not authenticated. Logout is allowed when the ticket
        /// is empty, when the user is a supervisor, or when autoLogout is true, which is how the
        /// supervisor-only handlers push a non-supervisor to the pass-code page even with items on
        /// the ticket.
        /// </summary>
        async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                if (!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor || autoLogout)
                {
                    App.TerminalAuthenticated = false;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                }
                else
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
            }
        }

        /// <summary>
        /// Other pages change App.SaleOrder, so the cart, the notes and the checkout command's
        /// CanExecute state are refreshed each time the page shows.
        /// </summary>
        protected override void OnAppearing()
        {
            vm.UpdateCart();
            vm.OrderNotes = App.SaleOrder.Notes;
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();
            base.OnAppearing();
        }
        /// <summary>
        /// A finished quantity edit makes the view model recompute the ticket items.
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
        /// Dropping focus raises Unfocused, so pressing Enter and leaving the field both end in the
        /// same lookup.
        /// </summary>
        private void CustomerPhone_Completed(object sender, EventArgs e)
        {
            CustomerPhoneEntry.Unfocus();
        }
        private void CustomerPhone_Unfocused(object sender, FocusEventArgs e)
        {
            GetCustomerAsync();
        }

        /// <summary>
        /// Strips parentheses, spaces and dashes: "(555) 010-2030" becomes "5551234567"-style ten
        /// characters and goes on, while anything under 10 characters returns without a message.
        /// GetDigitOnly is then applied before the view model's lookup.
        /// </summary>
        async void GetCustomerAsync()
        {
            if (string.IsNullOrEmpty(CustomerPhoneEntry.Text)) return;

            string customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            if (customerPhone.Length < 10) return;
            vm.IsBusy = true;

            var customer = await vm.GetCustomerAsync(customerPhone.GetDigitOnly());

            vm.IsBusy = false;
            // A customer counts as found only when FullName is not blank; otherwise the phone is
            // saved on the order and the new-customer page opens with it.
            if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
            {
                string lastOrder = string.Empty;
                // Each item of the customer's last order becomes one " -- name" line for the alert
                // text.
                foreach (var item in customer.LastSaleOrderItems)
                {
                    lastOrder += " -- " + item.NameNotes + "\n";
                }
                // Like VerifyCheckout, this check upper-cases AppFunction first.
                if (App.AppFunction.ToUpper().Contains("KIOSK"))
                {
                    // In kiosk mode with items on the order, confirming copies the customer into
                    // the order and resumes checkout with the command saved by VerifyCheckout;
                    // with no items the alert only shows information.
                    if (App.SaleOrder.ItemCount > 0)
                    {
                        if (await DisplayAlert("Customer: " + customer.FullName, string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}\n\nCheck out now?", customer.RewardPoints, customer.LastPurchase, lastOrder), "CHECK OUT", "NOT NOW"))
                        {
                            vm.CustomerName = customer.FullName;
                            App.SaleOrder.CustomerId = customer.Id;
                            App.SaleOrder.CustomerPhone = customer.Phone;
                            App.SaleOrder.CustomerFirstName = customer.FirstName;
                            App.SaleOrder.CustomerLastName = customer.LastName;
                            App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;

                            // Replaces the stored phone copied just above with the stripped number
                            // that was typed.
                            App.SaleOrder.CustomerPhone = customerPhone;
                            await vm.OnSubmitOrderAndCheckout(_currentCommand);
                        }
                    }
                    else
                        await DisplayAlert("Customer: " + customer.FullName, string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}", customer.RewardPoints, customer.LastPurchase, lastOrder), "OK");
                }
                else
                {
                    // ADD copies the customer onto the order. CLEAR empties the phone entry and
                    // every customer field and sets CustomerId back to 0, so the kiosk check in
                    // VerifyCheckout treats the order as having no customer.
                    if (await DisplayAlert("Customer: " + customer.FullName, string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}", customer.RewardPoints, customer.LastPurchase, lastOrder), "ADD", "CLEAR"))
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
        /// <summary>
        /// Offers seats S1 to S30 and applies the choice to vm.SelectedSaleOrderItem, not to any
        /// item passed in; the ticket is refreshed only when a seat is chosen.
        /// </summary>
        async Task SelectSeat()
        {
            string returnValue = await DisplayActionSheet("Please select seat: ", "CANCEL", null, "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11", "S12", "S13", "S14", "S15", "S16", "S17", "S18", "S19", "S20", "S21", "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30");
            if (!string.IsNullOrEmpty(returnValue))
                if (!returnValue.Equals("CANCEL"))
                {
                    vm.SelectedSaleOrderItem.Location = returnValue;
                    vm.OnRefreshTicket(null);
                }
        }

        /// <summary>
        /// Loads the checked-in providers and stops with an alert when there are none. The chosen
        /// label is split at '.' and its leading part is parsed as a provider Id, so "12.Tech"
        /// selects the provider with Id 12. The ticket is refreshed even when the choice is
        /// cancelled.
        /// </summary>
        async Task SelectProvider()
        {
            await vm.ExecuteLoadProviders();
            string[] providerList = vm.GetProviderArray();
            if (!providerList.Any())
            {
                await DisplayAlert("No checked in technician found", "", "OK");
                return;
            }
            string res = await DisplayActionSheet("Please select tech: ", "CANCEL", null, providerList);
            if (!string.IsNullOrEmpty(res))
                if (!res.Equals("CANCEL"))
                {
                    var pArray = res.Split('.').ToArray();
                    vm.SelectedProvider = vm.ProviderList.Where(x => x.Id == long.Parse(pArray[0])).FirstOrDefault();
                    if (vm.SelectedProvider != null)
                    {
                        vm.SelectedSaleOrderItem.ProviderId = vm.SelectedProvider.Id;
                        vm.SelectedSaleOrderItem.ProviderName = vm.SelectedProvider.Name;
                    }
                }
            vm.OnRefreshTicket(null);

        }
        async void Price_Focused(object sender, FocusEventArgs e)
        {
            // A non-supervisor is shown a toast and logged out automatically, with the current
            // user saved for the completion handlers to restore.
            if (!App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
            else
            {
                Entry temp = (Entry)sender;
                // The "$" is removed so that the text parses as a plain number.
                temp.Text = temp.Text.Replace("$", "");
                // The price from before the edit is captured once per edit, and again when another
                // price field is focused. It resets to 0 after completion, and a later percentage
                // is calculated from it.
                if (_currentPrice == 0 || _currentPriceEntry != temp)
                {
                    // A failed parse leaves 0, so the next focus tries again to capture a base
                    // price.
                    decimal.TryParse(temp.Text, out _currentPrice);
                    _currentPriceEntry = temp;
                }
            }
        }
        void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                Entry temp = (Entry)sender;
                // A percentage is taken off the captured base: a base of 20.00 with "10%" gives
                // 20.00 × 0.9 = 18.000. A plain number is left as typed for UpdateSaleOrderItems.
                if (temp.Text.Contains("%"))
                {
                    decimal discount;
                    decimal.TryParse(temp.Text.Replace("%", ""), out discount);
                    temp.Text = (_currentPrice * (1 - discount / 100)).ToString();
                }
                vm.UpdateSaleOrderItems();
                // Resetting to 0 makes the next focus capture a new base price. When the user is
                // not a supervisor at completion, none of this runs.
                _currentPrice = 0;
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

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
            // An empty discount becomes "0" before the supervisor check, so this happens for every
            // user.
            if (string.IsNullOrEmpty(DiscountEntry.Text))
                DiscountEntry.Text = "0";
            if (App.TerminalUser.IsSupervisor)
            {
                vm.ApplyDiscount();
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        async Task RemoveItem(SaleOrderItemDto item)
        {
            // Items not yet sent for service printing can be removed by anyone, but printed items
            // need a supervisor. Here the current user is not saved before the forced logout.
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
        private async void TicketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SaleOrderItemDto item = (SaleOrderItemDto)e.Item;
            string res = string.Empty;
            // Restaurant business types (case-insensitive match) get seat, hold and clone actions,
            // and the hold entry depends on the item's current OnHoldToKitchen; other types get
            // tech selection.
            if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
            {                
                if (item.SOItemCustomField_1.OnHoldToKitchen)
                    res = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "RELEASE HOLD", "QUANTITY", "CLONE", "REMOVE");
                else
                    res = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "ON HOLD", "QUANTITY", "CLONE", "REMOVE");
            }
            else
            {                
                res = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT TECH", "MODIFY", "QUANTITY", "REMOVE");
            }
            // Any result without a case, including CANCEL, only refreshes the ticket below.
            switch (res)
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
                    List<ModifierDto> modifiers = new List<ModifierDto>();
                    // Modifiers come from the product's first category when its id is positive,
                    // otherwise an empty list; the editor opens only when the product loaded.
                    if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
                        modifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);                    
                    if (vm._productDto != null)
                    {
                        var multipleModifierPage = new EditMultipleModifiers(modifiers, item, vm._productDto, item.Location)
                        {
                            Title = vm._productDto.Name ?? ""
                        };
                        await Navigation.PushAsync(multipleModifierPage);
                    }
                    break;
                case "CLONE":
                    CloneItem(item);
                    break;
                case "ON HOLD":
                    // Replaces the whole custom-field object, so no other values it held are
                    // carried over.
                    item.SOItemCustomField_1 = new SOItemCustomField1() { OnHoldToKitchen = true};
                    break;
                case "RELEASE HOLD":
                    item.SOItemCustomField_1 = new SOItemCustomField1() { OnHoldToKitchen = false };
                    break;
            }
            vm.OnRefreshTicket(null);
        }


        /// <summary>
        /// Copies the item's pricing, tax, provider and location fields, with a new CreatedOn and
        /// ServicePrinted false, so RemoveItem lets anyone remove the clone. Modifiers are rebuilt
        /// with only Note and Price. The copy is added straight to App.SaleOrder before the view
        /// model recomputes the items.
        /// </summary>
        private void CloneItem(SaleOrderItemDto item)
        {
            var so = new SaleOrderItemDto()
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
                var myMod = new ModifierDto()
                {
                    Note = m.Note,
                    Price = m.Price
                };
                so.Modifiers.Add(myMod);
            }
            App.SaleOrder.SaleOrderItems.Add(so);
            vm.UpdateSaleOrderItems();
        }

        private async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            // Applies only to business types containing "CashRestrict" (case-sensitive, unlike the
            // restaurant test). An item must be selected first, and items whose kitchen notes
            // contain "✓" need a supervisor to change their quantity.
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
                    await DisplayAlert("Please tap on item's name to confirm before edit quantity", "", "OK");
            }
        }
    }
}
