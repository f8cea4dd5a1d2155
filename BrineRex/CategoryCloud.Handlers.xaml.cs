/*
 * Runs the ticket (sale order) screen: on appearing it refreshes the cart, the title and the
 * customer label, asks kiosk users for dine-in or to-go, and can load an order passed in by id.
 * Tapping a ticket line opens an action sheet, and the choice goes to the quantity, discount,
 * price, free, seat, modify, clone, hold or remove handlers; several of these first wait on a
 * supervisor passcode modal through App.TerminalUserRoleElevated. The price and discount entries
 * share _currentPrice, _currentPriceEntry and _currentUser: a non-supervisor who focuses them is
 * logged out with the user saved, and a supervisor's completed edit restores that saved user.
 * State is held in the static App object and the view model vm.
 */
using BrineRex.Payment;
using BrineRex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Interfaces;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using Xamarin.Essentials;

namespace BrineRex
{
    public partial class CategoryCloud
    {
        /// <summary>
        /// On Pax AR terminals the terminal message is cleared before anything else is refreshed.
        /// After the cart refresh, ChangeCanExecute makes the submit-and-checkout command
        /// re-evaluate whether it is enabled.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (App.TerminalType == PaymentTerminalType.Pax_AR_Series)
            {
                await vm.paymentService.ClearMessage();
            }

            vm.UpdateCart();

            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();


            tableColumn.BackgroundColor = vm.PendingOrderColor;

            // A preset table uses App.TableName; otherwise the label is set only when TableList
            // holds a table matching both the order's TableId and TableName. For example, table
            // "T4", customer "Ann Lee" and 3 guests give "T4 Ann Lee x3" (the second format puts
            // two spaces after the table name).
            if (App.PresetTable)
            {
                vm.CustomerName = string.Format("{0} {1} x{2}", App.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
            }
            else if (vm.TableList.Where(x => x.Id == App.SaleOrder.TableId && x.Name == App.SaleOrder.TableName).FirstOrDefault() is not null)
            {
                vm.CustomerName = string.Format("{0}  {1} x{2}", App.SaleOrder.TableName, App.SaleOrder.CustomerFullName, App.SaleOrder.GuestCount);
            }

            // This waits until a terminal user with a user name exists, so the notes and kiosk
            // steps below do not run while nobody is signed in.
            await UpdateTerminalUserNameOnScreen();

            OrderNotesEntry.Text = App.SaleOrder.Notes;

            if (App.AppFunction.StartsWith("KIOSK") && App.TerminalAuthenticated)
            {
                // A null note is turned into an empty string so the Contains checks below cannot
                // throw.
                if (string.IsNullOrEmpty(vm.OrderNotes))
                {
                    vm.OrderNotes = string.Empty;
                }
                // The marker check stops the dine-in/to-go question from being asked, and a marker
                // appended, each time the page reappears. DisplayAlert returns true for the accept
                // button, which here is "DINE-IN".
                if (!vm.OrderNotes.Contains("DINE-IN") && !vm.OrderNotes.Contains("TO-GO"))
                {
                    if (await DisplayAlert("DINE-IN or TO-GO?", "Please select your checkout option", "DINE-IN", "TO-GO"))
                    {
                        vm.OrderNotes += " *DINE-IN* ";
                    }
                    else
                    {
                        vm.OrderNotes += " *TO-GO* ";
                    }
                }
            }

            //get single order from cloud if launch from other apps
            if (App.FullCloudConnection && App.BusinessType.Contains("DineIn") && App.SaleOrderIdToOpen > 0)
            {
                vm.LoadSingleOrder(App.SaleOrderIdToOpen);
                // The id is reset to zero so the same order is loaded only on this appearance.
                App.SaleOrderIdToOpen = 0;
            }
        }

        /// <summary>
        /// If the terminal is not authenticated, the passcode page is pushed first. The flag is
        /// then read again, and only when it is set are the title refreshed, the order reset and,
        /// if table mapping and a table are both required, the table map opened.
        /// </summary>
        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                await Navigation.PushModalAsync(new PassCodePage(), true);
            }

            if (App.TerminalAuthenticated)
            {
                await UpdateTerminalUserNameOnScreen();
                await vm.ResetOrder();
                if (App.UseTableMapping && App.TableRequired)
                {
                    await GotoTableMap();
                }
            }
        }

        /// <summary>
        /// Ticket3Page is pushed only when the navigation stack already holds a page.
        /// </summary>
        private async Task GotoTicketPage()
        {
            if (Navigation.NavigationStack.Any())
            {
                await Navigation.PushAsync(new Ticket3Page());
            }
        }

        /// <summary>
        /// Polls once a second with no time limit until App.TerminalUser has a non-empty user name.
        /// A user "maria" with order number "1042" gets the title "MARIA | #1042", and with no
        /// order number "MARIA | New Ticket".
        /// </summary>
        private async Task UpdateTerminalUserNameOnScreen()
        {
            while (App.TerminalUser is null || string.IsNullOrEmpty(App.TerminalUser.UserName))
            {
                await Task.Delay(1000);
            }
            if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber))
            {
                vm.Title = App.TerminalUser.UserName?.ToUpper() + " | #" + App.SaleOrder.OrderNumber;
            }
            else
            {
                vm.Title = App.TerminalUser.UserName?.ToUpper() + " | New Ticket";
            }
        }

        /// <summary>
        /// Supervisors can delete any line; other users only lines not yet service-printed.
        /// Otherwise the user is forced out so a supervisor can sign in.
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
        /// The copy gets ServicePrinted false and the current time, so it counts as a new line even
        /// when the source was already sent. Only Note and Price are carried over from each
        /// modifier.
        /// </summary>
        private void CloneItem(SaleOrderItemDto item)
        {
            var newItem = new SaleOrderItemDto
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
            foreach (var modifier in item.Modifiers)
            {
                var newModifier2 = new ModifierDto
                {
                    Note = modifier.Note,
                    Price = modifier.Price
                };
                newItem.Modifiers.Add(newModifier2);
            }

            App.SaleOrder.SaleOrderItems.Add(newItem);
            // The new line is added straight to the order, so the view model must rebuild its item
            // list to show it.
            vm.UpdateSaleOrderItems();
        }

        private void Quantity_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }
        
        /// <summary>
        /// Editing quantity needs a selected line. For a line whose kitchen notes contain the check
        /// mark, a non-supervisor is logged out and the current user is saved in _currentUser.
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
        /// Runs only for supervisors, and empty text is ignored. With a percent sign, the price
        /// taken on focus is discounted: "10%" on a captured 20 gives 20 * (1 - 0.10) = 18. Text
        /// that does not parse counts as 0%, so the price stays the same. _currentPrice is then
        /// zeroed so the next focus captures a fresh base, and any user saved during a permission
        /// logout is restored.
        /// </summary>
        private void Price_Completed(object sender, EventArgs e)
        {
            if (App.TerminalUser.IsSupervisor)
            {
                var entry = (Entry)sender;
                if (string.IsNullOrEmpty(entry.Text)) return;
                if (entry.Text.Contains("%"))
                {
                    decimal.TryParse(entry.Text.Replace("%", ""), out var convertedDiscount);
                    entry.Text = (_currentPrice * (1 - (convertedDiscount / 100))).ToString();
                }

                vm.UpdateSaleOrderItems();
                _currentPrice = 0;
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }
        
        /// <summary>
        /// Non-supervisors are logged out with the current user kept in _currentUser. For
        /// supervisors the "$" is removed so the text parses as a decimal; text that does not parse
        /// leaves _currentPrice at 0.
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
                var entry = (Entry)sender;
                entry.Text = entry.Text.Replace("$", "");
                // The price is captured while no earlier capture is pending or when another price
                // box is focused, so refocusing the field before Enter keeps the original base for
                // a percentage discount.
                if (_currentPrice == 0 || _currentPriceEntry != entry)
                {
                    decimal.TryParse(entry.Text, out _currentPrice);
                    _currentPriceEntry = entry;
                }
            }
        }

        /// <summary>
        /// This warning appears on every loss of focus, because the change is applied only in
        /// Price_Completed.
        /// </summary>
        private async void Price_Unfocused(object sender, FocusEventArgs e)
        {
            await DisplayAlert("Warning", "You need to hit Enter to apply changes", "OK");
        }

        /// <summary>
        /// Empty input is treated as 0. When the label button shows "$", the amount is turned into
        /// a percentage of the subtotal: $5 on a $40 subtotal gives 5 / 40 = 0.125, shown as
        /// "12.500", and the label switches to "%". A subtotal of zero or less gives 0. Only
        /// supervisors reach ApplyDiscount, and after it a user saved during a permission logout is
        /// restored.
        /// </summary>
        private void DiscountEntry_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(DiscountEntry.Text))
            {
                DiscountEntry.Text = "0";
            }

            if (App.TerminalUser.IsSupervisor)
            {
                if (discountLblBtn.Text.Contains("$"))
                {
                    var discountText = DiscountEntry.Text;
                    decimal.TryParse(discountText, out var discountPrice);
                    decimal discountPercent = 0;

                    if (vm.SaleOrderSubTotal > 0)
                    {
                        discountPercent = discountPrice / vm.SaleOrderSubTotal;
                    }

                    DiscountEntry.Text = (discountPercent * 100).ToString();
                    discountLblBtn.Text = discountLblBtn.Text.Replace("$", "%");
                }
                vm.ApplyDiscount();
                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }
        
        /// <summary>
        /// Focusing the discount entry as a non-supervisor saves the current user and forces a
        /// logout, so a supervisor can sign in and complete the edit.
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
        /// Parentheses, spaces and dashes are removed, so "(555) 123-4567" becomes "5551234567".
        /// Input shorter than 10 characters is ignored. IsBusy is set around the server lookup,
        /// which receives the digits only.
        /// </summary>
        private async Task GetCustomerAsync()
        {
            if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                return;

            var customerPhone = CustomerPhoneEntry.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            if (customerPhone.Length < 10)
            {
                return;
            }
            
            //Send data to server
            vm.IsBusy = true;
            var customer = await vm.GetCustomerAsync(StringHelpers.GetDigitOnly(customerPhone));
            vm.IsBusy = false;
            //If no customer found, register this phone number
            if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName))
            {
                // Each earlier item becomes a line starting with " -- ", and the lines are shown
                // under the last purchase date.
                var last4OrderItems = string.Empty;
                foreach (var soitem in customer.LastSaleOrderItems)
                {
                    last4OrderItems = last4OrderItems + " -- " + soitem.NameNotes + "\n";
                }

                // On a kiosk with items in the cart, accepting attaches the customer and submits
                // the order right away. With an empty cart the details are only shown.
                if (App.AppFunction.Contains("KIOSK"))
                {
                    if (App.SaleOrder.ItemCount > 0)
                    {
                        if (await DisplayAlert("Customer: " + customer.FullName,
                            string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}\n\nCheck out now?",
                                customer.RewardPoints,
                                customer.LastPurchase,
                                last4OrderItems),
                            "CHECK OUT",
                            "NOT NOW"))
                        {
                            vm.CustomerName = customer.FullName;
                            App.SaleOrder.CustomerId = customer.Id;
                            App.SaleOrder.CustomerPhone = customer.Phone;
                            App.SaleOrder.CustomerFirstName = customer.FirstName;
                            App.SaleOrder.CustomerLastName = customer.LastName;
                            App.SaleOrder.CustomerEmailAddress = customer.EmailAddress;
                            // This overwrites the phone taken from the customer record with the
                            // number as typed, minus the stripped characters.
                            App.SaleOrder.CustomerPhone = customerPhone;

                            await vm.OnSubmitOrderAndCheckout(_currentCommand);
                        }
                    }
                    else
                    {
                        await DisplayAlert("Customer: " + customer.FullName,
                            string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}",
                                customer.RewardPoints,
                                customer.LastPurchase,
                                last4OrderItems),
                            "OK");
                    }
                }
                else
                {
                    // On other terminals ADD attaches the customer to the order, and CLEAR empties
                    // the phone entry and every customer field on it.
                    if (await DisplayAlert("Customer: " + customer.FullName,
                        string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}",
                            customer.RewardPoints,
                            customer.LastPurchase,
                            last4OrderItems), 
                        "ADD", 
                        "CLEAR"))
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
                // When no customer with a name comes back, the number is stored on the order and
                // the customer page opens with it.
                App.SaleOrder.CustomerPhone = customerPhone;
                await Navigation.PushAsync(new SaleOrderPage_Customer(customerPhone));
            }
        }

        /// <summary>
        /// Offers seats S1 to S30 and writes the choice to the Location of
        /// vm.SelectedSaleOrderItem. A cancel or dismissed sheet changes nothing.
        /// </summary>
        private async Task SelectSeat()
        {
            var result = await DisplayActionSheet("Please select seat: ", "CANCEL", null, 
                "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11",
                "S12", "S13", "S14", "S15", "S16", "S17", "S18", "S19", "S20", "S21",
                "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30");
            if (!string.IsNullOrEmpty(result) && !result.Equals("CANCEL"))
            {
                vm.SelectedSaleOrderItem.Location = result;
                vm.OnRefreshTicket(null);
            }
        }

        private async void CustomerPhoneEntry_Unfocused(object sender, FocusEventArgs e)
        {
            await GetCustomerAsync();
        }

        /// <summary>
        /// Does nothing unless authenticated. Logout is allowed on an empty ticket, for
        /// supervisors, or when forced by a permission check. It clears the user, shows the
        /// passcode page, and then waits until a user is set again so the title can be updated.
        /// </summary>
        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                if ((!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor) || autoLogout)
                {
                    App.TerminalAuthenticated = false;
                    App.TerminalUser = null;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                    await UpdateTerminalUserNameOnScreen();
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");                    
                }
            }
        }

        /// <summary>
        /// The busy flag covers the transaction lookup; with the default empty number, "" is passed
        /// on.
        /// </summary>
        private async Task DisplayTrans(string transno = "")
        {
            vm.IsBusy = true;
            await vm.ViewTransactions(transno);
            vm.IsBusy = false;
        }

        /// <summary>
        /// The actions offered depend on the line: kiosk business type gets quantity, modify and
        /// remove; a line held from the kitchen gets release; a line with the check mark gets only
        /// discount, seat, clone and remove; any other line gets the full list.
        /// </summary>
        private async void ticketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (SaleOrderItemDto)e.Item;
            string action = string.Empty;
            if (App.BusinessType == "Kiosk")
            {
                action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "QUANTITY", "MODIFY", "REMOVE");
            }
            else if (item.SOItemCustomField_1.OnHoldToKitchen)
            {
                action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "MODIFY", "RELEASE HOLD", "CLONE", "REMOVE");
            }
            else if (item.KitchenNameNotes.Contains("✓"))
            {
                action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "DISCOUNT", "SELECT SEAT", "CLONE", "REMOVE");
            }
            else
            {
                action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "QUANTITY", "DISCOUNT", "PRICE", "SET FREE", "MODIFY", "SELECT SEAT", "ON HOLD", "CLONE", "REMOVE");
            }

            switch (action)
            {
                case "QUANTITY":
                    await DisplayQuantityPrompt(item);
                    break;
                case "DISCOUNT":
                    // Gift cards cannot be discounted. Otherwise the supervisor modal is shown and
                    // the flag is polled every 500 ms while it is NA; only Approved runs the
                    // prompt, and the flag is then reset to Unknown.
                    if (!item.IsGiftCard)
                    {
                        await Navigation.PushModalAsync(new RolePassCodeModal("Supervisor"));
                        while (App.TerminalUserRoleElevated == RoleControlEnums.NA)
                        {
                            await Task.Delay(500);
                        }

                        if (App.TerminalUserRoleElevated == RoleControlEnums.Approved)
                        {
                            App.TerminalUserRoleElevated = RoleControlEnums.Unknown;
                            DisplayIndividualDiscountPrompt(item);
                        }
                    }
                    break;
                case "PRICE":
                    // Price changes need supervisor approval only when SupervisedPaymentOptions is
                    // on and the line is not a gift card; in every other case the prompt opens
                    // directly.
                    if (!item.IsGiftCard && App.SupervisedPaymentOptions)
                    {
                        await Navigation.PushModalAsync(new RolePassCodeModal("Supervisor"));
                        while (App.TerminalUserRoleElevated == RoleControlEnums.NA)
                        {
                            await Task.Delay(500);
                        }

                        if (App.TerminalUserRoleElevated == RoleControlEnums.Approved)
                        {
                            App.TerminalUserRoleElevated = RoleControlEnums.Unknown;
                            DisplayPricePrompt(item);
                        }
                    }
                    else
                    {
                        DisplayPricePrompt(item);
                    }
                    break;
                case "REMOVE":
                    await RemoveItem(item);
                    break;
                case "SET FREE":
                    // Setting a line free always needs supervisor approval, using the same poll
                    // and reset of the elevation flag.
                    await Navigation.PushModalAsync(new RolePassCodeModal("Supervisor"));
                    while (App.TerminalUserRoleElevated == RoleControlEnums.NA)
                    {
                        await Task.Delay(500);
                    }

                    if (App.TerminalUserRoleElevated == RoleControlEnums.Approved)
                    {
                        App.TerminalUserRoleElevated = RoleControlEnums.Unknown;
                        SetItemAsFreeOfCharge(item);
                    }
                    break;
                case "SELECT SEAT":
                    await SelectSeat();
                    break;
                case "MODIFY":
                    await OpenItemModify(item);
                    break;
                case "CLONE":
                    CloneItem(item);
                    break;
                case "ON HOLD":
                    // Holding or releasing replaces the custom field object with a new one that
                    // has only OnHoldToKitchen set.
                    item.SOItemCustomField_1 = new SOItemCustomField1 { OnHoldToKitchen = true };
                    break;
                case "RELEASE HOLD":
                    item.SOItemCustomField_1 = new SOItemCustomField1 { OnHoldToKitchen = false };
                    break;
            }
            // The ticket is refreshed after every choice, including cancel.
            vm.OnRefreshTicket(null);
        }

        /// <summary>
        /// The product is loaded by id first. If that fills a list item, the add-on page opens as a
        /// modal. Otherwise modifiers come from the product's first category, and the edit page
        /// opens only when there is at least one.
        /// </summary>
        private async Task OpenItemModify(SaleOrderItemDto item)
        {
            await vm.ExecuteLoadProductById(item.ProductId);

            var modifiers = new List<ModifierDto>();
            if (vm._listItemDto != null)
            {
                await Navigation.PushModalAsync(new AddonPage(item));
            }
            else
            {
                if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
                {
                    modifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
                }

                if (modifiers.Any())
                {
                    var modifierPage = new EditMultipleModifiers(modifiers, item, vm._productDto, item.Location)
                    {
                        Title = vm._productDto.Name ?? ""
                    };
                    await Navigation.PushAsync(modifierPage);
                }
            }
        }

        /// <summary>
        /// Switches the discount label between percent and dollar mode. DiscountEntry_Completed
        /// reads this label to decide whether to convert an amount to a percentage.
        /// </summary>
        private void discountLblBtn_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            if (button.Text.Contains("%"))
            {
                button.Text = button.Text.Replace("%", "$");
            }
            else
            {
                button.Text = button.Text.Replace("$", "%");
            }
        }
    }
}
