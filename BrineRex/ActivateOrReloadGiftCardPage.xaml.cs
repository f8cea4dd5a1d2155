/*
 * Lets the user give a gift card number either by camera scan or by a typed prompt, and sends it
 * to the view model's ActivateOrReload, which is built from the sale order and its item list. Both
 * paths run the number through GetDigitOnly first. They show the second element of the returned
 * result with double quotes removed. When the first element is null or empty, they pop back to the
 * root page.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateOrReloadGiftCardPage : ContentPage
    {
        private ActivateOrReloadGiftCardViewModel vm;
        public ActivateOrReloadGiftCardPage(SaleOrderDto saleOrder, List<SaleOrderItemDto> saleOrderItemList)
        {
            // The view model is assigned as BindingContext before InitializeComponent, so the XAML
            // bindings find it as soon as the elements are created.
            vm = new ActivateOrReloadGiftCardViewModel(saleOrder, saleOrderItemList);
            BindingContext = vm;
            InitializeComponent();
        }

        private async void scanButton_Clicked(object sender, EventArgs e)
        {
            MobileBarcodeScanningOptions scanningOptions = new MobileBarcodeScanningOptions();
            // The front camera is only requested when the app-wide UseFrontCamera setting is on;
            // otherwise the scanner keeps its default camera.
            if (BrineRex.App.UseFrontCamera)
            {
                scanningOptions.UseFrontCameraIfAvailable = true;
            }
            var scanPage = new ZXingScannerPage(scanningOptions) { Title = "PRINOZO® code scanning" };
            scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
            scanPage.DefaultOverlayShowFlashButton = true;
            scanPage.AutoFocus();

            scanPage.OnScanResult += (result) =>
            {
                // Turning scanning off first stops further reads of the same code from raising
                // OnScanResult again while the page is being dismissed.
                scanPage.IsScanning = false;

                // Page navigation and alerts are marshalled onto the main thread, because the scan
                // result handler is not guaranteed to run there.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The scanner page is removed before the transaction, so the alert and any
                    // PopToRootAsync act on this page's stack rather than on the scanner.
                    await Navigation.PopAsync();
                    await Task.Delay(500);

                    string giftCardNumber = result.Text.GetDigitOnly();
                    var loadedResult = await vm.ActivateOrReload(giftCardNumber);
                    await DisplayAlert("Gift Card Transaction", loadedResult[1].Replace("\"", ""), "OK");
                    // An empty first element leads back to the root page; a non-empty one keeps
                    // the user here after the alert.
                    if (string.IsNullOrEmpty(loadedResult[0]) && Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                });
            };

            await Navigation.PushAsync(scanPage);
        }

        private async void ScannerButton_OnClicked(object sender, EventArgs e)
        {
            // The prompt limits input to 15 characters with a numeric keyboard; Cancel returns
            // null, which the check below treats as nothing to process.
            string giftCardNumber = await DisplayPromptAsync("Gift Card Number", "Please scan/enter gift card number", "OK", "Cancel", "Gift Card Number", 15, Keyboard.Numeric);
            if (!string.IsNullOrEmpty(giftCardNumber))
            {
                giftCardNumber = giftCardNumber.GetDigitOnly();
                var loadedResult = await vm.ActivateOrReload(giftCardNumber);
                await DisplayAlert("Gift Card Transaction", loadedResult[1].Replace("\"", ""), "OK");
                if (string.IsNullOrEmpty(loadedResult[0]) && Navigation.NavigationStack.Count > 0)
                {
                    await Navigation.PopToRootAsync();
                }
            }
        }
    }
}
