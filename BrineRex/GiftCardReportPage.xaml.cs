/*
 * Lets the user search gift cards in a report by typing a card number or scanning its barcode,
 * with either route setting the view model's search term to the digits only. The view model is
 * built first and given a navigation callback that opens a details page for a card. It is then set
 * as the binding context. Tapping a list item passes the card to the view model as its selection.
 */
using BrineRex.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftCardReportPage : ContentPage
    {
        GiftCardReportViewModel vm;
        public GiftCardReportPage()
        {
            vm = new GiftCardReportViewModel();
            // The callback is only assigned if the view model has none, so pushes go onto this
            // page's navigation stack.
            if (vm.GoToDetailsPage == null)
                vm.GoToDetailsPage = async gc =>
                {
                    await Navigation.PushAsync(new GiftCardReportDetailsPage(gc));
                };
            BindingContext = vm;
            InitializeComponent();
        }

        // scan barcode of gift card to search
        private async void scanCardBtn_Clicked(object sender, EventArgs e)
        {
            MobileBarcodeScanningOptions option = new MobileBarcodeScanningOptions();
            if (App.UseFrontCamera)
                option.UseFrontCameraIfAvailable = true;
            var scanPage = new ZXingScannerPage(option);
            scanPage.Title = "PRINOZO® code scanning";
            scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
            scanPage.DefaultOverlayShowFlashButton = true;

            scanPage.OnScanResult += (result) =>
            {
                // Stops the scanner first so it sends no more results while the page is being
                // popped.
                scanPage.IsScanning = false;
#pragma warning disable 4014    // not waiting for the Task
                Device.BeginInvokeOnMainThread(async () =>    // ensures using main thread UI manipulation
                {
                    await Navigation.PopAsync();
                    // strip down non-number characters in the barcode
                    vm.SearchTerm = result.Text.GetDigitOnly();
                });
#pragma warning restore 4014
            };

            await Navigation.PushAsync(scanPage);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var gc = (DtoModels.GiftCardDto)e.Item;
            if (gc != null)
            {
                vm.SelectedGiftCard = gc;
            }
        }

        // hit the enter or "go" key on the on screen keyboard
        private void searchCardEntry_Completed(object sender, EventArgs e)
        {
            var entry = (Xamarin.Forms.Entry)sender;
            // Length is checked on the raw text before non-digits are stripped, so "ab12" passes
            // the check but searches for "12".
            if (entry.Text != null && entry.Text.Length >= 4)
                vm.SearchTerm = entry.Text.GetDigitOnly();
        }
    }
}
