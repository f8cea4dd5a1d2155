/*
 * Runs a passcode login screen that checks a typed or scanned code against the view model's user
 * list, and lets the user leave only after authenticating. The constructor connects the view-model
 * callbacks to an alert and a modal pop, makes a tap on the padlock image start a camera scan, and
 * allows three attempts. Pressing Completed on the entry and a finished scan both lead to
 * ExecuteLogin. A match sets App.TerminalAuthenticated and App.TerminalUser and pops the modal.
 * Each miss goes through RegisterFailedAttempt, which decrements the shared tryTime counter.
 */
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PassCodePage : ContentPage
    {
        /// <summary>
        /// Remaining attempts, set to 3 in the constructor; once it reaches 0, the next login
        /// attempt closes the app instead of checking the code.
        /// </summary>
        private int tryTime;
        private PassCodeViewModel vm;
        private IDeviceInfo deviceInfo;

        public PassCodePage()
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            vm = new PassCodeViewModel();
            InitializeComponent();

            // Callbacks are assigned only when the view model has none, so any existing handler is
            // kept.
            if (vm.DisplayAppDisconnectedMessage == null)
            {
                vm.DisplayAppDisconnectedMessage = async (msg) =>
                {
                    await DisplayAlert("WE ENCOUNTER AN ERROR", msg, "OK");
                };
            }
            if (vm.GoBackToParentPage == null)
            {
                vm.GoBackToParentPage = async () =>
                {
                    await Navigation.PopModalAsync(true);

                };
            }

            padLockImg.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ScanPassCode();
                })
            });

            BindingContext = vm;
            tryTime = 3;

            passCodeEntry.Focus();
        }
        protected async void ScanPassCode()
        {
            var scanOption = new ZXing.Mobile.MobileBarcodeScanningOptions();
            scanOption.UseFrontCameraIfAvailable = true;

            var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(scanOption)
            {
                Title = "PRINOZO® pass code scanning",
                DefaultOverlayTopText = "Align red line across the scanned code",
                DefaultOverlayShowFlashButton = true
            };
            scanPage.AutoFocus();
            scanPage.OnScanResult += (result) =>
            {
                // Stops scanning so that no further results arrive while the scanner page is being
                // dismissed.
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The scanner modal is popped before the code is written into the entry, and
                    // the delays space out the pop, the text update and the login call.
                    await Navigation.PopModalAsync();
                    await System.Threading.Tasks.Task.Delay(500);
                    passCodeEntry.Text = result.Text;
                    passCodeEntry.Unfocus();
                    await System.Threading.Tasks.Task.Delay(500);
                    ExecuteLogin();
                });
            };
            await Navigation.PushModalAsync(scanPage);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            passCodeEntry.Text = string.Empty;
            passCodeEntry.Focus();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so hardware back does nothing until the
            // terminal is authenticated.
            return !App.TerminalAuthenticated;
        }

        private void PassCodeEntry_Completed(object sender, System.EventArgs e)
        {
            ExecuteLogin();
        }

        private async void ExecuteLogin()
        {
            var deviceService = DependencyService.Get<IDeviceInfo>();
            // Codes shorter than four characters are ignored without using up an attempt.
            if (vm.PassCodeText.Length >= 4)
            {
                if (tryTime > 0)
                {
                    try
                    {
                        if (vm.UserList != null)
                        {
                            foreach (var dt in vm.UserList)
                            {
                                // Strips %, ; and ? from the entry before an exact, case-sensitive
                                // comparison, so ";1234?" matches a stored "1234"; users with an
                                // empty passcode never match, and the first match wins.
                                if (!string.IsNullOrEmpty(dt.PassCode) && dt.PassCode.Equals(vm.PassCodeText.Replace("%","").Replace(";","").Replace("?", "")))
                                {
                                    App.TerminalAuthenticated = true;
                                    App.TerminalUser = dt;
                                    deviceService.ShortToast(App.TerminalUser.UserName?.ToUpper()+" logged in.");
                                    await Navigation.PopModalAsync(true);
                                    return;
                                }
                            }
                            // Reached only when no user in the list matched.
                            RegisterFailedAttempt(deviceService);
                        }
                        else
                        {
                            deviceService.ShortToast("Unable loading data from server");
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any exception during matching or navigation also counts as a failed
                        // attempt.
                        RegisterFailedAttempt(deviceService);
                    }

                }
                else
                {
                    DependencyService.Get<IDeviceInfo>().CloseApp();
                }
            }
        }

        private void RegisterFailedAttempt(IDeviceInfo deviceService)
        {
            passCodeEntry.Text = string.Empty;
            tryTime--;
            // Example: going from 3 to 2 shows "2 times left", and going from 1 to 0 shows the
            // last-try message.
            if (tryTime >= 1)
                deviceService.ShortToast($"Invalid. You have {tryTime} times left");
            else
            {
                deviceService.ShortToast("Invalid. This is your last try");
            }
        }
    }
}
