using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.IdentityModel.Tokens;
using Xamarin.Essentials;
using BrineRex.DtoModels;
using BrineRex.Models;
using System.Net.Http.Headers;
using ZXing.Net.Mobile.Forms;
using ZXing;
using ZXing.Common;

namespace BrineRex
{
    public partial class MTicketPage : ContentPage
    {
        /// <summary>
        /// Offers seats S1 to S30 and writes the chosen label into the view model's selected item's
        /// Location, not into a passed item, then redraws the ticket.
        /// </summary>
        async Task SelectSeat()
        {
            string action = await DisplayActionSheet("Please select seat: ", "CANCEL", null, "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11", "S12", "S13", "S14", "S15", "S16", "S17", "S18", "S19", "S20", "S21", "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30");

            // A dismissed sheet can yield null or empty, so both that and the explicit cancel
            // button leave the seat unchanged.
            if (!string.IsNullOrEmpty(action) && !action.Equals("CANCEL"))
            {
                vm.SelectedSaleOrderItem.Location = action;
                vm.OnRefreshTicket(null);
            }
        }

        /// <summary>
        /// Runs the customer lookup each time the phone entry loses focus; async void is the event
        /// handler signature.
        /// </summary>
        private async void CustomerPhoneEntry_Unfocused(object sender, FocusEventArgs e)
        {
            await GetCustomerAsync();
        }

        /// <summary>
        /// Acts only while the terminal is authenticated, and logs out when the ticket is empty,
        /// the user is a supervisor or the call is automatic; otherwise the open ticket blocks it.
        /// </summary>
        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                if (!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor || autoLogout)
                {

                    // The flag is cleared before the passcode page is pushed, so the terminal
                    // counts as locked while that page is showing.
                    App.TerminalAuthenticated = false;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
                }
            }
        }

        private async Task DisplayTrans(string transno = "")
        {
            await vm.ViewTransactions(transno);
        }

        /// <summary>
        /// The offered actions depend on the item's state: held items get RELEASE HOLD, items whose
        /// kitchen notes carry a check mark get only MODIFY, CLONE and REMOVE, and all others get
        /// the full list.
        /// </summary>
        private async void ticketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (SaleOrderItemDto)e.Item;

            var action = string.Empty;

            if (item.SOItemCustomField_1.OnHoldToKitchen)
            {
                action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "MODIFY", "RELEASE HOLD", "CLONE", "REMOVE");
            }
            else
            {
                if (item.KitchenNameNotes.Contains("✓"))
                {
                    action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "MODIFY", "CLONE", "REMOVE");
                }
                else
                {
                    action = await DisplayActionSheet("Please select an action:", "CANCEL", null, "QUANTITY", "PRICE", "SET FREE", "MODIFY", "ON HOLD", "CLONE", "REMOVE");
                }
            }

            switch (action)
            {
                case "QUANTITY":
                    await DisplayQuantityPrompt(item);
                    break;

                case "PRICE":
                    // Gift cards skip approval; every other price change needs a supervisor
                    // passcode first.
                    if (!item.IsGiftCard)
                    {
                        await Navigation.PushModalAsync(new RolePassCodeModal("Supervisor"));
                        // Polls every 500 ms until the passcode modal moves the shared elevation
                        // state off Unknown.
                        while (App.TerminalUserRoleElevated == RoleControlEnums.Unknown)
                        {
                            await Task.Delay(500);
                        }

                        // Any result but Approved leaves through break, so no price prompt opens.
                        if (App.TerminalUserRoleElevated != RoleControlEnums.Approved)
                            break;

                        // Resetting to Unknown after approval makes the next protected action ask
                        // for a passcode again.
                        App.TerminalUserRoleElevated = RoleControlEnums.Unknown;
                    }

                    DisplayPricePrompt(item);

                    break;

                case "SET FREE":
                    // Setting an item free always needs supervisor approval, using the same
                    // polling and reset as the price change.
                    await Navigation.PushModalAsync(new RolePassCodeModal("Supervisor"));
                    while (App.TerminalUserRoleElevated == RoleControlEnums.Unknown)
                    {
                        await Task.Delay(500);
                    }

                    if (App.TerminalUserRoleElevated != RoleControlEnums.Approved)
                        break;

                    App.TerminalUserRoleElevated = RoleControlEnums.Unknown;
                    SetItemAsFreeOfCharge(item);
                    break;

                case "REMOVE":
                    await RemoveItem(item);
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
                    // A new custom field object replaces the old one, so only OnHoldToKitchen is
                    // set on it and other values from the previous object are not copied.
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

            // Runs after every branch, including cancel and a refused approval, so the ticket is
            // redrawn either way.
            vm.OnRefreshTicket(null);
        }

        /// <summary>
        /// Loading the product fills either the list item or the product on the view model; the
        /// list item is checked first and opens the add-on page modally.
        /// </summary>
        private async Task OpenItemModify(SaleOrderItemDto item)
        {
            await vm.ExecuteLoadProductById(item.ProductId);

            var modifiers = new List<ModifierDto>();

            if (vm._listItemDto != null)
            {
                await Navigation.PushModalAsync(new AddonPage(item));
            }
            else if (vm._productDto != null)
            {
                // Modifiers are fetched only when the first category id is positive; with none
                // found, no page opens.
                if (vm._productDto.FirstCategoryId > 0)
                {
                    modifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
                }

                if (modifiers.Any())
                {
                    var page = new EditMultipleModifiers(modifiers, item, vm._productDto, item.Location)
                    {
                        Title = vm._productDto.Name ?? ""
                    };

                    await Navigation.PushAsync(page);
                }
            }
        }
    }
}
