/*
 * Sets up the screen for paying a sale order with rewards: it builds a view model from the order,
 * fills in the callbacks the view model uses for prompts, receipt printing and navigation, and
 * makes it the binding context. The view model triggers these callbacks, so the page only supplies
 * how each prompt is shown. A toolbar item shows the signed-in user's name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessRewardPaymentPage : ContentPage
    {
        ProcessRewardPaymentViewModel vm;
        public ProcessRewardPaymentPage(SaleOrderDto saleOrder)
        {
            vm = new ProcessRewardPaymentViewModel(saleOrder);

            if (App.TerminalUser.UserName != null)
                ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName ?? "", null, GoNoWhere, ToolbarItemOrder.Primary, 0));

            // Each callback is set only while still null, so one the view model already has is
            // kept.
            if (vm.DisplaySendReceiptConfirm == null)
            {
                vm.DisplaySendReceiptConfirm = async (order, customerEmailAddress, customerPhone) =>
                {
                    if (order == null)
                        return;

                    // Copies printed so far in this prompt loop.
                    int count = 0;
                    var askAgain = false;

                    // With ReceiptCopies 2, YES then YES prints two copies and stops; NO at any
                    // prompt ends the loop. With ReceiptCopies 0, one YES still prints one copy,
                    // because the check runs after printing.
                    do
                    {
                        askAgain = await DisplayAlert("Customer copy", "Does customer request a"
                            + " receipt copy?", "YES", "NO");
                        if (askAgain)
                        {
                            // Each enabled output prints on its own, so one copy can come out on
                            // more than one device.
                            if (App.UsePOSX)
                                await PrinozoPrintService
                                    .PosxPrintPaidReceiptAsync(order);
                            if (App.UseEloPaypoint)
                                DependencyService.Get<IEloPaypointService>()
                                    .PrintPaidReceipt(order, App.BusinessName,
                                        App.BusinessAddress,
                                        App.BusinessCityState,
                                        App.BusinessPhone);
                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                                await PrinozoPrintService
                                    .PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);
                            count++;
                        }
                    } while (count < App.ReceiptCopies & askAgain);

                    // Runs after the loop whether or not anything printed.
                    await Navigation.PopToRootAsync();
                };
            }

            if (vm.DisplayPaymentConfirm == null)
            {
                // Gives true for OK and false for Cancel.
                vm.DisplayPaymentConfirm = async s => await DisplayAlert("Process Payment", s, "OK", "Cancel");
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async s => await DisplayAlert("Payment", s, "Done");
            }
            if (vm.DisplayRedeemPoints == null)
            {
                vm.DisplayRedeemPoints = async s => await DisplayAlert("Reward Points", s, "Done");
            }
            if (vm.ReturnToCheckoutScreen == null)
            {
                vm.ReturnToCheckoutScreen = async () => await Navigation.PopModalAsync();
            }

            BindingContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Tap handler for the user-name item; tapping it does nothing.
        /// </summary>
        void GoNoWhere()
        {
        }
    }
}
