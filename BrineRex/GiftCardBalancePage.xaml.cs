using BrineRex.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftCardBalancePage : ContentPage
    {
        private GiftCardBalanceViewModel vm;

        public GiftCardBalancePage()
        {
            vm = new GiftCardBalanceViewModel();
            BindingContext = vm;
            InitializeComponent();
        }
        
        /// <summary>
        /// Opens the camera scanner, using the front camera when the app is set to prefer it.
        /// </summary>
        async void scanButton_Clicked(object sender, EventArgs e)
        {
            var options = new MobileBarcodeScanningOptions();
            if (App.UseFrontCamera)
                options.UseFrontCameraIfAvailable = true;

            var scanPage = new ZXingScannerPage(options)
            {
                Title = "PRINOZO® code scanning",
                DefaultOverlayTopText = "Align red line across the scanned code",
                DefaultOverlayShowFlashButton = true,
            };
            scanPage.OnScanResult += (result) =>
            {
                // Stop analysis until we navigate away so we don't keep reading barcodes
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    // Non-digit characters from the barcode are stripped before the lookup.
                    var numberOnly = result.Text.GetDigitOnly();
                    GetBalance(numberOnly);
                });
            };
            await Navigation.PushAsync(scanPage);
        }

        /// <summary>
        /// Looks up a card by its number. The lookup is treated as not found when it returns a card
        /// with a null CardNumber, or the "Unauthorized" placeholder of a failed sign-in.
        /// </summary>
        async void GetBalance(string text)
        {
            var giftcard = await vm.GetGiftCardDetails(text);

            if (giftcard.CardNumber != null && giftcard.CardNumber != "Unauthorized")
            {
                var message = new System.Text.StringBuilder();
                message.Append($"Gift card #: {giftcard.CardNumber}\n");
                // .Value throws when a found card has no activation time; a missing last-use time prints blank.
                message.Append($"Activated: {giftcard.ActivationTime.Value}\n");
                message.Append($"Last used: {giftcard.LastUseTime}\n");
                message.Append($"Balance: {giftcard.CurrentBalance:c}\n");
                message.Append($"Transactions: {giftcard.Transactions.Count}\n");
                await DisplayAlert("Giftcard Balance", message.ToString(), "OK");
            }
            else
            {
                await DisplayAlert("Gift card not found", "Please try again", "OK");
            }

        }

        private async void ScannerButton_OnClicked(object sender, EventArgs e)
        {

            // The prompt allows at most 15 numeric characters; a cancelled or empty prompt skips
            // the lookup.
            var result = await DisplayPromptAsync("Gift Card Number", "Please scan/enter gift card number below", placeholder: "Gift Card Number", maxLength: 15, keyboard: Keyboard.Numeric);

            if (!String.IsNullOrEmpty(result))
            {
                var numberOnly = result.GetDigitOnly();
                GetBalance(numberOnly);
            }
        }
    }
}
