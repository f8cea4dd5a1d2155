/*
 * Runs a settings screen that fills the business, server, store and credential entries from a
 * semicolon-separated code, either scanned with the camera or typed, and then asks the view model
 * to save. The constructor gives the view model callbacks for showing alerts, closing the app and
 * opening the scanner before binding it. Scanned codes carry business;server;store, while typed
 * codes carry server;store;username;password.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using BrineRex.Interfaces;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        SettingViewModel vm;
        IFileOperation FileService;
        public SettingPage()
        {
            InitializeComponent();
            Title = "SETTINGS";
            FileService = DependencyService.Get<IFileOperation>();
            vm = new SettingViewModel();
            // Each callback is set only when null, so one the view model already has is kept.
            if (vm.DoneSettings == null)
            {
                // The given text becomes the alert title, and the app closes once the user taps
                // OK.
                vm.DoneSettings = async (s) =>
                 {
                     await DisplayAlert(s, "Click OK to close application and re-run it again", "OK");
                     DependencyService.Get<IDeviceInfo>().CloseApp();
                 };

            }

            if (vm.DisplayMessage == null)
            {
                vm.DisplayMessage = (message) =>
               {
                   DisplayAlert("Settings", message, "Continue");
               };
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage = async () =>
                {
                    var options = new MobileBarcodeScanningOptions();
                    options.UseFrontCameraIfAvailable = true; // Update camera using for scanning
                    var scanPage = new ZXingScannerPage(options);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;
                    scanPage.AutoFocus();
                    // Scanning stops first, then the pop and the entry updates run on the main
                    // thread because they change the UI.
                    scanPage.OnScanResult += (result) =>
                    {
                        // Stop scanning
                        scanPage.IsScanning = false;

                        // Pop the page and show the result
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();

                            // For "Acme;srv;Shop", parts 0 to 2 fill business, server and store,
                            // and extra parts are ignored. A code with fewer parts fails on its
                            // index and shows Invalid Code, but any entries already filled keep
                            // their new text.
                            var ss = result.Text.Split(';');
                            try
                            {
                                businessNameEntry.Text = ss[0];
                                serverEntry.Text = ss[1];
                                storeNameEntry.Text = ss[2];
                                vm.SaveSettings();
                            }catch
                            {
                                await  DisplayAlert("Invalid Code", "You can try again", "Continue");
                            }
                        });
                    };

                    await Navigation.PushAsync(scanPage);
                };
            }

            // The binding is set only after all callbacks are in place.
            BindingContext = vm;
        }
        async void QrCodeEntry_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(qrCodeEntry.Text))
            {
                // For "a;b", server and store are filled, then index 2 throws and its message is
                // shown without saving.
                var settingsParts = qrCodeEntry.Text.Split(';');
                try
                {
                    serverEntry.Text = settingsParts[0];
                    storeNameEntry.Text = settingsParts[1];
                    usernameEntry.Text = settingsParts[2];
                    passwordEntry.Text = settingsParts[3];
                    vm.SaveSettings();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Invalid Code", ex.Message, "Try again");
                }
            }
        }
    }
}
