/*
 * Builds the reward payment page by wrapping the sale order in a view model and resolving the card
 * payment service from the container. It then fills each still-unset view model callback with an
 * alert or navigation action on this page before binding. The receipt callback asks whether the
 * customer wants a copy and prints through every enabled printer path, including the Dejavoo Vega
 * terminal when selected. It then leaves the page in a way that depends on the remaining balance.
 */
using System;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessRewardPayment2Page : ContentPage
    {
        private ProcessRewardPayment2ViewModel vm;
        private ICardPayment paymentService;

        /// <summary>
        /// The view model is created first because the callback checks below read and set its
        /// properties.
        /// </summary>
        public ProcessRewardPayment2Page(SaleOrderDto saleOrder)
		{
		    vm = new ProcessRewardPayment2ViewModel(saleOrder);

		    paymentService = App.IoCContainer.Resolve<ICardPayment>();

            // The terminal user's name is shown as a toolbar item whose action does nothing.
            if (App.TerminalUser.UserName != null) ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName, null, GoNoWhere, ToolbarItemOrder.Primary, 0));

		    // Each callback is assigned only when it is still null, so one the view model already
		    // holds is kept.
		    if (vm.DisplaySendReceiptConfirm == null)
		        vm.DisplaySendReceiptConfirm = async (order, customerEmailAddress, customerPhone) =>
		        {
		            if (order == null) return;

		            int count = 0;
		            var askAgain = false;
		            // The do-while always asks at least once. With ReceiptCopies set to 2 and two
		            // YES answers, it prints twice and stops, while any NO answer ends the loop.
		            do
		            {
		                askAgain = await DisplayAlert("Customer copy", "Does customer request a receipt copy?", "YES", "NO");
                        if (askAgain)
                        {

                            // The printer paths are separate if blocks, so every enabled one
                            // prints the same order.
                            if (App.UsePOSX)
                            {
                                await Helpers.PrinozoPrintService.PosxPrintPaidReceiptAsync(order);
                            }

                            if (App.UseEloPaypoint)
                            {
                                DependencyService.Get<IEloPaypointService>().PrintPaidReceipt(order, App.BusinessName,
                                    App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                            }

                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                            {

                                await Helpers.PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);

                            }

                            //print on terminal?
                            if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                            {
                                var ok = false;
                                // On a failed print the user is told and may retry after 500 ms
                                // or skip, so the copy count and the navigation go on.
                                do
                                {
                                    try
                                    {
                                        await paymentService.PrintCustomerReceipt(saleOrder);
                                        ok = true;
                                    }
                                    catch (Exception e)
                                    {
                                        // DisplayAlert returns true for Retry, which makes ok
                                        // false so the loop repeats. Skip returns false, which
                                        // sets ok to true and ends the loop.
                                        ok = !await DisplayAlert("Customer copy", "Receipt could not be printed on the terminal: " + e.Message, "Retry", "Skip");
                                        if (!ok) await System.Threading.Tasks.Task.Delay(500);
                                    }
                                } while (!ok);
                            }

                            count++;
                        }
                    } while (count < App.ReceiptCopies & askAgain);

		            // A balance of at least one cent pops only this page so the rest can be paid,
		            // while a zero balance returns to the root page.
		            if (order.BalanceDue >= 0.01M)
		            {
		                await Navigation.PopAsync();
		            }
		            else
		            {
		                await Navigation.PopToRootAsync();
		            }
		        };

		    if (vm.DisplayPaymentConfirm == null)
		        vm.DisplayPaymentConfirm = async s => { await DisplayAlert("Process Payment", s, "OK", "Cancel"); };

		    if (vm.DisplayNotification == null)
		        vm.DisplayNotification = async s => { await DisplayAlert("Payment", s, "Done"); };

		    if (vm.DisplayRedeemPoints == null)
		        vm.DisplayRedeemPoints = async s => { await DisplayAlert("Reward Points", s, "Done"); };

            if (vm.ReturnToCheckoutScreen == null)
                vm.ReturnToCheckoutScreen = async () =>
                {
                    var result = await Navigation.PopModalAsync();
                };

            // The binding context is set before InitializeComponent so the XAML bindings find the
            // view model when they load.
            BindingContext = vm;
            InitializeComponent();

        }

        /// <summary>
        /// Used as the toolbar item's action, so tapping the user name label has no effect.
        /// </summary>
        private void GoNoWhere()
        {
        }
	}
}
