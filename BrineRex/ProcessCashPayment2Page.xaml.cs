/*
 * Wires the cash-payment view model to this page's dialogs, navigation and barcode scanner, then
 * handles coupons typed or scanned at checkout. The constructor fills each view-model callback
 * only if it is still null, and it does so before setting the binding context and loading the
 * XAML. The receipt callback keeps asking for copies and prints each one to every configured
 * device, then returns to the root page. Coupon text is split on semicolons and checked against
 * the store key. The parts are then written into the tender or percent box, and a "Coupon" payment
 * is run.
 */
using System;
using System.Linq;
using BrineRex.DtoModels;
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessCashPayment2Page : ContentPage
    {
        /// <summary>
        /// Created in the constructor and shared by every callback below and by the coupon handler.
        /// </summary>
        protected ProcessCashPayment2ViewModel vm;

        public ProcessCashPayment2Page(SaleOrderDto selectedSaleOrder)
        {
            vm = new ProcessCashPayment2ViewModel(selectedSaleOrder);

            if (App.TerminalUser.UserName != null)
            {
                this.ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName ?? "", null, GoNoWhere, ToolbarItemOrder.Primary, 0));
            }

            // Each callback is assigned only when null, so a callback the view model already set
            // is kept; the same guard repeats for every callback below.
            if (vm.DisplaySendReceiptConfirm == null)
            {
                // With a null order it returns at once and does not navigate; otherwise it always
                // ends at the root page, whatever the answers.
                vm.DisplaySendReceiptConfirm = async (string title, SaleOrderDto order, string customerEmailAddress, string customerPhone) =>
                {
                    if (order == null)
                    {
                        return;
                    }

                    int count = 0;
                    var askAgain = false;

                    // A do-while, so the question is asked at least once even when ReceiptCopies
                    // is zero or less. With ReceiptCopies = 2: YES prints and sets count to 1, a
                    // second YES prints and sets count to 2, and the loop stops; any NO stops it
                    // at once.
                    do
                    {
                        // When change is due, the formatted change amount becomes the dialog
                        // title, so the cashier sees it while answering.
                        if (vm.ChangeAmount > decimal.Zero)
                        {
                            askAgain = await DisplayAlert(
                                $"CHANGE AMOUNT: {vm.ChangeAmount:c}",
                                "Does customer request a receipt copy?",
                                "YES", "NO");
                        }
                        else
                        {
                            askAgain = await DisplayAlert(
                                "Customer copy",
                                "Does customer request a receipt copy?",
                                "YES", "NO");
                        }


                        // The device checks are separate ifs, not else-ifs, so one YES can print
                        // on several configured targets in the same pass.
                        if (askAgain)
                        {
                            // ECR Device
                            if (App.UsePOSX)
                            {
                                //POS-X                                                        
                                await Helpers.PrinozoPrintService.PosxPrintPaidReceiptAsync(order);
                            }

                            if (App.UseEloPaypoint)
                            {
                                DependencyService.Get<Interfaces.IEloPaypointService>().PrintPaidReceipt(order, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                            }

                            // EMV device
                            if (App.TerminalType == Payment.PaymentTerminalType.Dejavoo_Vega)
                            {
                                await vm.paymentService.PrintCustomerReceipt(order);
                            }

                            // Regular printers

                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                            {
                                await Helpers.PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);
                            }

                            if (App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series ||
                                App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series_EX ||
                                App.TerminalType == Payment.PaymentTerminalType.Pax_E_Series) // PAX terminal
                            {
                                await vm.PrintCashReceiptOnTerminal(order);
                            }

                            // Counted once per YES, not once per device printed to.
                            count++;
                        }
                    } while ((count < App.ReceiptCopies) & askAgain);

                    // Reached only after the loop ends, so the page leaves only once the cashier
                    // declines or the copy limit is hit.
                    await Navigation.PopToRootAsync();

                    return;
                };
            }

            if (vm.DisplayPaymentConfirm == null)
            {
                vm.DisplayPaymentConfirm = async (s) =>
                {
                    await DisplayAlert("Process Payment", s, "OK", "Cancel");
                };
            }

            if (vm.DisplayChangeAmount == null)
            {
                vm.DisplayChangeAmount = async (s) => {
                    await DisplayAlert("Change Due: " + s, "", "DONE");
                };
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s) => {
                    await DisplayAlert("Payment", s, "Done");
                };
            }

            if (vm.DisplayRedeemPoints == null)
            {
                vm.DisplayRedeemPoints = async (s) => {
                    await DisplayAlert("Reward Points", s, "Done");
                };
            }

            if (vm.ReturnToCheckoutScreen == null)
            {
                vm.ReturnToCheckoutScreen = async () => {
                    await Navigation.PopModalAsync();
                };
            }

            if (vm.ActivateOrReloadGiftCard == null)
            {
                vm.ActivateOrReloadGiftCard = async (saleOrder, cardList) => {
                    await Navigation.PushAsync(new ActivateOrReloadGiftCardPage(saleOrder, cardList));
                };
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage = async () =>
                {
                    // The front camera is requested only when the app setting asks for it;
                    // otherwise the scanner's default camera choice applies.
                    var scanOptions = new ZXing.Mobile.MobileBarcodeScanningOptions();
                    if (App.UseFrontCamera) scanOptions.UseFrontCameraIfAvailable = true;
                    var scanPage = new ZXingScannerPage(scanOptions);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;

                    scanPage.OnScanResult += (result) =>
                    {
                        // Stops scanning at the first result, so the handler does not fire again
                        // for the same code while the page is being popped.
                        scanPage.IsScanning = false;
                        // Navigation and alerts are run on the main thread, because the scan
                        // result handler is not assumed to be on it.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            await System.Threading.Tasks.Task.Delay(500);
                            // Runs only after the scanner page has been popped and the delay has
                            // passed, so any coupon alert shows on this page.
                            await ProcessScannedCoupon(result.Text);
                        });
                    };
                    
                    await Navigation.PushAsync(scanPage);
                };
            }

            // Set before InitializeComponent, so the XAML bindings resolve against this view model
            // as soon as they are created.
            BindingContext = vm;

            InitializeComponent();
        }

        private void GoNoWhere() { } //this here just to make the toolbar button not disabled

        /// <summary>
        /// Typed coupons go through the same path as scanned ones.
        /// </summary>
        private async void CouponCodeEntry_Completed(object sender, EventArgs e)
        {
            await ProcessScannedCoupon(couponCodeEntry.Text);
        }
        
        private async System.Threading.Tasks.Task ProcessScannedCoupon(string scannedString)
        {
            string couponStore = string.Empty;
            string couponName = string.Empty;
            string couponType = string.Empty;
            string couponValue = string.Empty;
            // A null input becomes an empty string, which splits into a single empty part.
            var decodeArray = (scannedString ?? string.Empty).Split(';').ToArray();

            // Fewer than four parts make an index throw, which is caught as an invalid coupon; for
            // example "S;N;amt" fails at the fourth part. Parts after the fourth are ignored.
            try
            {
                couponStore = decodeArray[0];
                couponName = decodeArray[1];
                couponType = decodeArray[2];
                couponValue = decodeArray[3];
            }
            catch
            {
                await DisplayAlert("Invalid Coupon", "Please try again or use other coupon", "OK");
                return;
            }

            if (couponStore == App.StoreKey)
            {
                // The type match ignores case, so "AMT" also fills the tender box; every other
                // type value is treated as a percentage.
                if (couponType.ToLower() == "amt") tenderBox.Text = couponValue;
                else percentBox.Text = couponValue;

                // this to make sure that couponRef is recorded
                vm.CouponRef = couponName;

                await vm.ProcessPayment("Coupon");

                // Cleared only after a matching coupon's payment call completes; a rejected coupon
                // leaves its text in the entry.
                couponCodeEntry.Text = string.Empty;
            }
            else
            {
                await DisplayAlert("Invalid Coupon", "Please try again or use other coupon", "OK");
            }

        }
    }
}
