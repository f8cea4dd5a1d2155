/*
 * Sets up a cash-payment page for a given amount by creating its view model and filling in any of
 * its unset UI callbacks with alert dialogs and navigation, then binding it. Callbacks that the
 * view model's constructor has already set are left in place.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessServerlessCashPaymentPage : ContentPage
    {
        public ProcessServerlessCashPaymentPage(decimal paymentAmount)
        {
            InitializeComponent();
            var vm = new ProcessServerlessCashPaymentViewModel(paymentAmount);
            if (vm.DisplayPaymentConfirm == null)
            {
                vm.DisplayPaymentConfirm = async s =>
                    await DisplayAlert("Process Payment", s, "OK", "Cancel");
            }
            if (vm.DisplayChangeAmount == null)
            {
                // ProcessCashPayment runs only after the user dismisses the change-due alert, so
                // the payment is processed after the change is shown.
                vm.DisplayChangeAmount = async s =>
                {
                    await DisplayAlert("Change Due: " + s, "", "DONE");
                    vm.ProcessCashPayment();
                };
            }
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async s =>
                    await DisplayAlert("Payment", s, "Done");
            }
            if (vm.ReturnToCheckoutScreen == null)
            {
                vm.ReturnToCheckoutScreen = async () =>
                {
                    // The pop to the root page is skipped when the navigation stack is empty.
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync(true);
                    }
                };
            }
            BindingContext = vm;
        }
    }
}
