/*
 * Builds a sale order view model and fills each of its unset callbacks with alert dialogs and
 * navigation, so the view model can ask the user or report results, then binds it as the page's
 * context. Finishing a quantity entry re-runs the view model's item update. Leaving the phone
 * entry looks up a customer: a match copies its details into the shared App.SaleOrder and shows
 * reward points, otherwise a customer page opens for that phone number.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrineRex.DtoModels;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderPage : ContentPage
    {
        SaleOrderViewModel vm;

        public SaleOrderPage()
        {
            vm = new SaleOrderViewModel();
            // Each callback is assigned only when null, so one already set on the view model is
            // kept.
            if(vm.DisplayNotification == null)
            { vm.DisplayNotification = async (s) => 
            { 
                await DisplayAlert("Ticket", s, "DONE"); 
                // After the alert closes, the page returns to the navigation root.
                if(Navigation.NavigationStack.Count > 0) 
                {  
                    await Navigation.PopToRootAsync(); 
                }
            };}

            if(vm.DisplayOrderThankYou == null) 
            { vm.DisplayOrderThankYou = async (s) => 
            { 
                await DisplayAlert("Ticket Submitted", s, "DONE"); 
                if(Navigation.NavigationStack.Count > 0) 
                {  
                    await Navigation.PopToRootAsync(); 
                }
            };}

            // Submitting runs only when the user taps YES; CANCEL leaves the order untouched.
            if(vm.DisplayOrderConfirm == null) 
            { vm.DisplayOrderConfirm = async ()=>{ if(await DisplayAlert("Submit the ticket as Sitdown and Checkout later?", "", "YES", "CANCEL")) { vm.OnSubmitOrder(); } }; }
            if(vm.DisplayOrderAndCheckoutConfirm == null) 
            { vm.DisplayOrderAndCheckoutConfirm = async ()=>{ if(await DisplayAlert("Confirm CHECKOUT the ticket?", "", "YES", "CANCEL")) { vm.OnSubmitOrderAndCheckout(); } }; }
            if(vm.DisplayCheckoutConfirm == null) 
            { 
                // Checkout has no confirmation here; it opens payment selection for the view
                // model's order to check out.
                vm.DisplayCheckoutConfirm = async ()=>{ await Navigation.PushAsync(new SelectPaymentMethodPage(vm._myOrderToCheckout, "")); }; 
            }

            // The item passed in is not used; removal acts on whatever the view model has
            // selected.
            if(vm.ConfirmRemoveSelectedSaleOrderItem == null) 
            { vm.ConfirmRemoveSelectedSaleOrderItem = async (orderitem)=>{ if(await DisplayAlert("Remove the selected item?", "", "YES", "NO")) { vm.RemoveSaleOrderItem(); } }; }

            // BindingContext is set before InitializeComponent, so the bindings from XAML attach
            // to this view model as they are created.
            BindingContext = vm;
            InitializeComponent();
        }

        void QuantityEntry_Completed(object sender, EventArgs e)
        {
            vm.UpdateSaleOrderItems();
        }

        void QuantityEntry_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Completing and leaving the entry both run the same update, so an edit is applied
            // either way.
            vm.UpdateSaleOrderItems();
        }

        async void CustomerPhoneEntry_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            CustomerDto d = await vm.GetCustomerAsync(CustomerPhoneEntry.Text);
            if(d!=null)
            {
                vm.CustomerName = d.FullName;
                App.SaleOrder.CustomerPhone = d.Phone;
                App.SaleOrder.CustomerFirstName = d.FirstName;
                App.SaleOrder.CustomerLastName = d.LastName;
                App.SaleOrder.CustomerEmailAddress = d.EmailAddress;
                await DisplayAlert("Customer: " + d.FullName, $"Current reward points: {d.RewardPoints}", "OK");
                return;
            }

            // With no match, the shown name is cleared and the typed phone is handed to the
            // customer page.
            vm.CustomerName = string.Empty;
            await Navigation.PushAsync(new SaleOrderPage_Customer(CustomerPhoneEntry.Text));
        }
    }
}
