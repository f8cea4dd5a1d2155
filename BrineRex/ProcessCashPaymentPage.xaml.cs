/*
 * Connects a cash-payment view model to the page's dialogs, navigation, printing and coupon entry.
 * The constructor fills each view-model callback only while it is still null, so a delegate the
 * view model already holds is kept. It then binds the view model and builds the XAML. The receipt
 * callback asks about a customer copy, prints through every enabled printer path, and repeats up
 * to App.ReceiptCopies times before popping to the root page. Typed and scanned coupons both end
 * in ProcessScannedCoupon, which fills a tender or percent box and asks the view model to process
 * a "Coupon" payment.
 */
using BrineRex.DtoModels;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using System;
using BrineRex.Helpers;
using System.Threading.Tasks;
using System.Linq;
using Plugin.SimpleAudioPlayer;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessCashPaymentPage : ContentPage
	{
        /// <summary>
        /// Created once in the constructor, then used as the binding context and by the coupon
        /// handling.
        /// </summary>
        protected ProcessCashPaymentViewModel vm;
        public ProcessCashPaymentPage(SaleOrderDto selectedSaleOrder)
		{
            vm = new ProcessCashPaymentViewModel(selectedSaleOrder);
            // Tapping the item calls GoNoWhere, whose body is empty, so the item only displays the
            // user name.
            if (App.TerminalUser.UserName != null) 
                this.ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName, null, () => { GoNoWhere(); }, ToolbarItemOrder.Primary, 0));

            if (vm.DisplaySendReceiptConfirm == null)
            {
                vm.DisplaySendReceiptConfirm = async (title, order, customerEmailAddress, customerPhone) =>
                {
                    // A null order returns before the navigation at the end, so the page stays
                    // open.
                    if (order == null) return;
                    int count = 0;
                    bool askAgain = false;

                    // The answer is checked after each pass. With ReceiptCopies = 2, two YES
                    // answers print twice and the loop stops at count 2. Any NO ends it at once. A
                    // first YES always prints once, even when ReceiptCopies is 0.
                    do
                    { 
                        // When change is due, the dialog title shows the amount in currency
                        // format, so the cashier sees it while answering.
                        if (vm.ChangeAmount > 0)
                        {
                            askAgain = await DisplayAlert($"CHANGE AMOUNT: {vm.ChangeAmount:c}", "Does customer request a receipt copy?", "YES", "NO");
                        }
                        else
                        {
                            askAgain = await DisplayAlert("Customer copy", "Does customer request a receipt copy?", "YES", "NO");
                        }
                        if (askAgain) // print customer receipt
                        {
                            if (App.UsePOSX) await PrinozoPrintService.PosxPrintPaidReceiptAsync(order);
                            if (App.UseEloPaypoint) // Elo Paypoint
                                DependencyService.Get<Interfaces.IEloPaypointService>().PrintPaidReceipt(order, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);

                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                                await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);

                            // Printing on the payment terminal happens only for these PAX and
                            // Dejavoo types, and not at all when StopCreditCardTermPrint is set.
                            if (App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series || App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series_EX ||
                                App.TerminalType == Payment.PaymentTerminalType.Pax_E_Series || App.TerminalType == Payment.PaymentTerminalType.Dejavoo_Vega ||
                                App.TerminalType == Payment.PaymentTerminalType.Dejavoo_P_Series)
                            {
                                if (!App.StopCreditCardTermPrint)
                                    await vm.PrintCashReceiptOnTerminal(order);
                            }

                            count++;
                        }
                    } while (count < App.ReceiptCopies && askAgain == true);
                    // Runs whatever the answers were, taking the user back to the root of the
                    // navigation stack.
                    await Navigation.PopToRootAsync(true);
                };
            }

            if (vm.DisplayPaymentConfirm == null)
            {
                vm.DisplayPaymentConfirm = async (s) =>
                {
                    var result = await DisplayAlert("Process Payment", s, "OK", "Cancel");
                };
            }

            if (vm.DisplayChangeAmount == null)
            {
                vm.DisplayChangeAmount = async (s) => await DisplayAlert($"Change Due: {s}", "" , "DONE");
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s) => await DisplayAlert("Payment", s, "Done");
            }

            if (vm.DisplayRedeemPoints == null)
            {
                vm.DisplayRedeemPoints = async (s) =>  await DisplayAlert("Reward Points", s, "Done");
            }

            if (vm.ReturnToCheckoutScreen == null)
            {
                // Closes this page as a modal. The receipt path instead pops the ordinary stack to
                // its root.
                vm.ReturnToCheckoutScreen = async () => await Navigation.PopModalAsync(true);
            }

            if (vm.ActivateOrReloadGiftCard == null)
            {
                vm.ActivateOrReloadGiftCard = async (saleOrder, cardList) =>
                {
                    await Navigation.PushAsync(new ActivateOrReloadGiftCardPage(saleOrder, cardList));
                };
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage = async () =>
                {
                    var scanOptions = new MobileBarcodeScanningOptions();
                    if (App.UseFrontCamera) scanOptions.UseFrontCameraIfAvailable = true;
                    var scanPage = new ZXingScannerPage(scanOptions);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;
                    // IsScanning is cleared first so that no further results arrive. The
                    // navigation and coupon handling are then posted to the main thread. There the
                    // scanner is popped, a 500 ms pause follows, and only then is the scanned text
                    // processed.
                    scanPage.OnScanResult += (result) =>
                    {
                        scanPage.IsScanning = false;

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            await Task.Delay(500);
                            await ProcessScannedCoupon(result.Text);
                        });
                    };
                    await Navigation.PushAsync(scanPage);
                };
            }

            BindingContext = vm;

			InitializeComponent();
		}

        void GoNoWhere() 
        {
        }

        /// <summary>
        /// Handles the Completed event of the typed coupon entry and sends its text through the
        /// same path as a scanned code.
        /// </summary>
        async void CouponCodeEntry_Completed(object sender, EventArgs e)
        {
             await ProcessScannedCoupon(couponCodeEntry.Text);
        }

        async Task ProcessScannedCoupon(string scannedString)
        {
            string couponStore = string.Empty;
            string couponName = string.Empty;
            string couponType = string.Empty;
            string couponValue = string.Empty;

            // Null input becomes an empty string. "S1;SPRING;amt;5" gives store S1, name SPRING,
            // type amt and value 5. Extra fields are ignored.
            string[] couponData = (scannedString ?? string.Empty).Split(';').ToArray();
            
            // With fewer than four fields, indexing throws, and the catch shows the invalid-coupon
            // alert.
            try // try to set couponData
            {
                couponStore = couponData[0];
                couponName = couponData[1];
                couponType = couponData[2];
                couponValue = couponData[3];
            }
            catch
            {
                await DisplayAlert("Invalid Coupon", "Please try again or use other coupon", "OK");
                return;
            }

            // A coupon is applied only when its first field matches App.StoreKey exactly.
            if (couponStore == App.StoreKey)
            {
                // The type check ignores case. "amt" puts the value into tenderBox, and any other
                // type puts it into percentBox.
                if (couponType.ToLower() == "amt")
                {
                    tenderBox.Text = couponValue;
                }
                else
                {
                    percentBox.Text = couponValue;
                }
                // CouponRef is set before the payment runs. The entry is cleared only after
                // ProcessPayment completes.
                vm.CouponRef = couponName;
                await vm.ProcessPayment("Coupon");
                couponCodeEntry.Text = string.Empty;
            }
            else
            {
                await DisplayAlert("Invalid Coupon", "Please try again or use other coupon", "OK");
            }
        }
	}
}
