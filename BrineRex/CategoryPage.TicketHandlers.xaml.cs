/*
 * Handles what the cashier does with lines on the category page's ticket. Tapping a sale-order
 * line opens an action sheet, and its options depend on the business type and on the line's
 * kitchen and hold state. The chosen action is sent to removal, seat or provider selection,
 * modifier editing, cloning or a kitchen-hold toggle, and the ticket is refreshed afterwards.
 * Quantity entry events keep non-supervisors from editing lines already marked with a check and
 * push edits back through the view model. A customer key entry opens checkout, and the key fob
 * color shows whether App.SaleOrder carries a customer key.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.SimpleAudioPlayer;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System.Linq;

namespace BrineRex
{
    public partial class CategoryPage : ContentPage
    {
        private async void TicketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (SaleOrderItemDto)e.Item;
            string result = string.Empty;
            // ToUpper makes the match case-insensitive, so any business type containing RESTAURANT
            // gets seat and hold options, while every other type gets only SELECT TECH, MODIFY and
            // REMOVE.
            if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
            {
                // The hold flag is checked before the check mark, so a held line always offers
                // RELEASE HOLD. A line with a check mark in its kitchen notes gets no hold option,
                // and any other line offers ON HOLD.
                if (item.SOItemCustomField_1.OnHoldToKitchen)
                {
                    result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "RELEASE HOLD", "CLONE", "REMOVE");
                }
                else if (item.KitchenNameNotes.Contains("✓"))
                {
                    result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "CLONE", "REMOVE");
                }
                else
                {
                    result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT SEAT", "MODIFY", "ON HOLD", "CLONE", "REMOVE");
                }
            }
            else
            {
                result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT TECH", "MODIFY", "REMOVE");
            }
            // CANCEL matches no case, so only the ticket refresh below runs.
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
                    // This loads the product into vm._productDto. Modifiers are fetched only when
                    // the product's first category id is positive, otherwise the editor gets an
                    // empty list. The editor page opens only if a product was loaded.
                    await vm.ExecuteLoadProductById(item.ProductId);
                    List<ModifierDto> modifiers = new List<ModifierDto>();
                    if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
                        modifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
                    if (vm._productDto != null)
                    {
                        EditMultipleModifiers page = new EditMultipleModifiers(modifiers, item, vm._productDto, item.Location)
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
                    // A new custom-field object replaces the old one, so no other values set on
                    // the previous object are carried over. RELEASE HOLD below does the same.
                    item.SOItemCustomField_1 = new SOItemCustomField1() { OnHoldToKitchen = true };
                    break;

                case "RELEASE HOLD":
                    item.SOItemCustomField_1 = new SOItemCustomField1() { OnHoldToKitchen = false };
                    break;
            }
            // The refresh runs after every outcome, including CANCEL.
            vm.OnRefreshTicket(null);


        }

        /// <summary>
        /// Builds a new line that copies the price, tax, product, provider and quantity fields,
        /// with a fresh CreatedOn and ServicePrinted reset to false. Fields not listed here, such
        /// as the hold custom field, are not copied. The copy is appended to App.SaleOrder and the
        /// view model is then told to update its items.
        /// </summary>
        private void CloneItem(SaleOrderItemDto item)
        {

            var saleorderitemDto = new SaleOrderItemDto()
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
            // Each modifier is copied with only its Note and Price.
            foreach (var modifier in item.Modifiers)
            {
                var modifierDto = new ModifierDto()
                {
                    Note = modifier.Note,
                    Price = modifier.Price
                };
                saleorderitemDto.Modifiers.Add(modifierDto);
            }
            App.SaleOrder.SaleOrderItems.Add(saleorderitemDto);
            vm.UpdateSaleOrderItems();

        }

        private async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            // A non-supervisor who focuses the quantity of a line already marked with a check gets
            // a toast. The current user is stored in _currentUser before Logout(true) is awaited.
            if (vm.SelectedSaleOrderItem != null && vm.SelectedSaleOrderItem.KitchenNameNotes.Contains("✓")
                && !App.TerminalUser.IsSupervisor)
            {
                deviceInfo.LongToast("SUPERVISOR's permission required");
                _currentUser = App.TerminalUser;
                await Logout(true);
            }
        }

        private void Quantity_Unfocused(object sender, FocusEventArgs e)
        {
            // The selection is cleared when focus leaves, so the supervisor check above depends on
            // a line being selected at the moment of focus.
            vm.SelectedSaleOrderItem = null;

        }

        private void Quantity_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        private async void SearchCustomerKey_Completed(object sender, EventArgs e)
        {
            string keytext = ((Entry)sender).Text;
            // Empty key text does not open checkout.
            if (!string.IsNullOrEmpty(keytext))
            {
                await Navigation.PushAsync(new CheckoutPage(keytext));
            }
        }

        private void UpdateKeyFobColor()
        {
            // Yellow means the sale order has a non-empty customer key, and white means it has
            // none.
            if (!string.IsNullOrEmpty(App.SaleOrder.CustomerKeyString))
            {
                vm.KeyFobColor = Color.Yellow;
            }
            else
            {
                vm.KeyFobColor = Color.White;
            }
        }

    }
}
