/*
 * Takes a gift-card payment for a sale order, with the card number typed into a field or scanned
 * as a barcode with the camera. Both input paths strip the text to digits and pass it to
 * CallPaymentProcess, which gets the card balance from the view model and asks the user to confirm
 * a full or partial charge before the view model runs the payment. The constructor fills in any
 * view-model callbacks that are still unset: a low-balance alert, the return to checkout, and the
 * receipt-copy prompt. This lets the view model drive these dialogs and the navigation. The view
 * model is set as BindingContext before InitializeComponent runs.
 */
using BrineRex.DtoModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing;
using BrineRex.Helpers;
using BrineRex.Interfaces;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessGiftCardPaymentPage : ContentPage
    {
        /// <summary>
        /// Created once per page from the sale order; it supplies PaymentAmount, the services used
        /// below and the callbacks this page fills in.
        /// </summary>
        ProcessGiftCardPaymentViewModel vm;

        public ProcessGiftCardPaymentPage(SaleOrderDto saleOrder)
        {
            vm = new ProcessGiftCardPaymentViewModel(saleOrder);

            // The toolbar item only shows the signed-in user's name; its command, GoNoWhere, does
            // nothing.
            if (App.TerminalUser.UserName != null)
            {
                this.ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName, null, GoNoWhere, ToolbarItemOrder.Primary));
            }

            // Each callback is assigned only when null, so one the view model already set is kept.
            if (vm.ConfirmGiftcardBalance == null)
            {
                vm.ConfirmGiftcardBalance = async (balance) =>
                {
                    await DisplayAlert("Insuffient fund", $"Card balance is {balance:c}.", "OK");
                };
            }

            if (vm.ReturnToCheckoutScreen == null)
            {
                vm.ReturnToCheckoutScreen = async () =>
                {
                    // A one-cent threshold treats any remainder below a cent as paid, e.g. a
                    // balance due of 0.004 counts as paid.
                    if (App.SaleOrder.BalanceDue < 0.01M)  // Means this order is already PAID, then initialize App.SaleOrder with an empty one
                    {
                        App.SaleOrder = new SaleOrderDto(); //This allows same session of PRINOZO Client to sell another sale order
                    }

                    await Navigation.PopAsync();
                };
            }

            if (vm.DisplaySendReceiptConfirm == null)
            {
                vm.DisplaySendReceiptConfirm = async (order, payment, customerEmailAddress, customerPhone) =>
                {

                    if (order == null)
                    {
                        return;
                    }

                    // Each YES prints one copy and adds one to count, and a NO ends the loop. With
                    // ReceiptCopies = 2 the user is asked at most twice. Because this is a
                    // do-while loop, a ReceiptCopies of 0 still asks once.
                    int count = 0;
                    bool askAgain;
                    do
                    {
                        //Ask if Customer copy is needed.
                        askAgain = await DisplayAlert("Customer copy", "Does customer request a receipt copy?", "YES", "NO");
                        // The print targets below are independent checks, so one copy may print on
                        // several enabled outputs.
                        if (askAgain)
                        {
                            if (App.UsePOSX)
                            {
                                await Helpers.PrinozoPrintService.PosxPrintPaidReceiptAsync(order);
                            }
                            if (App.UseEloPaypoint)
                            {
                                DependencyService.Get<IEloPaypointService>().PrintPaidReceipt(order, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                            }
                            if (App.TerminalType == Payment.PaymentTerminalType.Dejavoo_Vega)
                            {
                                //Try to print receipt on terminal
                                await vm.paymentService.PrintCustomerReceipt(order);
                            }
                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                            {
                                await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);
                            }

                            if (App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series || App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series_EX
                                || App.TerminalType == Payment.PaymentTerminalType.Pax_E_Series)
                            {
                                // A terminal print failure is shown as a toast rather than thrown,
                                // so the prompt loop and the navigation after it still run.
                                try
                                {
                                    await vm.PrintGiftCardReceiptOnTerminal(saleOrder, payment);
                                }
                                catch (Exception printEx)
                                {
                                    vm.deviceInfo.LongToast("Terminal unable to print: " + printEx.Message);
                                }
                            }


                            count++;
                        }
                    } while (count < App.ReceiptCopies && askAgain);

                    // The page returns to the root only when the order is paid; otherwise the user
                    // stays in the current navigation.
                    if (order.BalanceDue < 0.01M)
                    {
                        await Navigation.PopToRootAsync();
                    }
                };
            }

            BindingContext = vm;
            InitializeComponent();

        }


        void GoNoWhere()
        {
            //just a fake event 
        }

        private async void giftCardEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // Only the digits are kept, so spaces or dashes in the typed number do not matter. The
            // lookup runs every time the field loses focus.
            var cardNo = giftCardEntry.Text.GetDigitOnly();
            await CallPaymentProcess(cardNo);
        }

        private async void scanButton_Clicked(object sender, EventArgs e)
        {
            var opts = new MobileBarcodeScanningOptions();
            if (App.UseFrontCamera)
            {
                opts.UseFrontCameraIfAvailable = true;
            }

            var scanPage = new ZXingScannerPage(opts, null);
            scanPage.Title = "PRINOZO® code scanning";
            scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
            scanPage.DefaultOverlayShowFlashButton = true;

            scanPage.OnScanResult += (result) =>
            {
                // Scanning is stopped right away, so later frames do not raise more results for
                // the same code.
                scanPage.IsScanning = false;

                // The work is sent to the main thread because it navigates and shows dialogs. The
                // scanner page is popped first so the dialogs appear over this page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    var cardNo = result.Text.GetDigitOnly();
                    await CallPaymentProcess(cardNo);

                });
            };

            await Navigation.PushAsync(scanPage);
        }

        private async Task CallPaymentProcess(string cardNo)
        {
            // An input with no digits does nothing.
            if (!string.IsNullOrEmpty(cardNo))
            {
                decimal cardBalanceAmount = await vm.GetGiftCardBalanceAsync(cardNo);
                // For example, with PaymentAmount 50: a balance of 80 offers the full 50, a
                // balance of 30 offers a partial charge of 30, and a balance of 0 shows a refusal.
                if (cardBalanceAmount >= vm.PaymentAmount)
                {
                    if (await DisplayAlert($"Payment amount: {vm.PaymentAmount:c}?", $"Your current amount on card is {cardBalanceAmount:c}", "Agree", "Cancel"))
                    {
                        await vm.ExecutePayment(cardNo, vm.PaymentAmount);
                    }
                }
                else if (cardBalanceAmount > 0)
                {
                    if (await DisplayAlert($"Insufficent fund. Only {cardBalanceAmount:c} is available on card", $"Do you want to continue paying {cardBalanceAmount:c} ?", "Agree", "Cancel"))
                    {
                        await vm.ExecutePayment(cardNo, cardBalanceAmount);

                        // After a partial charge this page is popped if the stack is not empty,
                        // leaving the rest of the balance due unpaid here.
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopAsync();
                        }
                    }
                }

                else //decimal.Zero
                {
                    await DisplayAlert($"Insufficent fund. Only {cardBalanceAmount:c} is available on card", "Please try other card", "OK");

                }
            }
        }
    }
}
