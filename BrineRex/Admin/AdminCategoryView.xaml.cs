/*
 * Code-behind for an admin category page: it builds a view model and fills in its callbacks for
 * toasts, opening a category's detail page and barcode scanning. It then binds the view model and
 * asks for a passcode if the terminal isn't authenticated. A scan travels from the scanner page
 * back into the view model's SearchTerm. All callbacks are assigned before BindingContext is set.
 * The passcode check runs last in the constructor.
 */
using BrineRex.Interfaces;
using System;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using static ZXing.Net.Mobile.Forms.ZXingScannerPage;
using BrineRex.DtoModels;
using ZXing.Mobile;
namespace BrineRex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminCategoryView : ContentPage
    {
        /// <summary>
        /// Resolved once through DependencyService and used only by the toast callback.
        /// </summary>
        private IDeviceInfo deviceInfo;
        private AdminCategoryViewModel vm;
        public AdminCategoryView()
        {
            InitializeComponent();
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            ToolbarItems.Add(new ToolbarItem("ADD NEW ", null, AddNew, ToolbarItemOrder.Primary));
            ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout, ToolbarItemOrder.Primary));

            vm = new AdminCategoryViewModel();
            // Each callback is set only when the view model has none, so a callback the view model
            // already holds is kept.
            if (vm.DisplayNotification == null)
                vm.DisplayNotification = s => deviceInfo.ShortToast(s);
            if (vm.GoToListProductPage == null)
                vm.GoToListProductPage = async (cat) => await Navigation.PushAsync(new CategoryDetailView(cat));

            if (vm.DiplayScanCodePage == null)
                vm.DiplayScanCodePage = async () =>
                {

                    MobileBarcodeScanningOptions opts = new MobileBarcodeScanningOptions();
                    // Without App.UseFrontCamera the scanner keeps its default camera choice.
                    if (App.UseFrontCamera)
                        opts.UseFrontCameraIfAvailable = true;
                    var scanPage = new ZXingScannerPage(opts);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;
                    scanPage.AutoFocus();

                    scanPage.OnScanResult += (result) =>
                    {
                        // Scanning stops at the first result so later frames raise no further
                        // results while the page closes.
                        scanPage.IsScanning = false;

                        // The pop and the SearchTerm update are run on the main thread, since the
                        // scan callback's thread isn't guaranteed.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            // SearchTerm is set only after the scanner page is popped and 500 ms
                            // have passed, so it lands once this page is back on top.
                            await System.Threading.Tasks.Task.Delay(500);
                            vm.SearchTerm = result.Text;
                        });
                    };
                    await Navigation.PushAsync(scanPage);
                };
            BindingContext = vm;

            // Async void, so the constructor returns before the passcode page is pushed.
            GetAuthenticated();
        }

        async void GoToSchedulerPage()
        {
            await Navigation.PushAsync(new SalonAppointmentWebViewPage());
        }
        async void GetAuthenticated()
        {
            if (App.TerminalAuthenticated == false)
                await Navigation.PushModalAsync(new PassCodePage());
        }
        /// <summary>
        /// Nothing in the code writes a new category to the store server, so ADD NEW does nothing.
        /// </summary>
        void AddNew()
        {
        }
        async void Logout()
        {
            // When already logged out this does nothing, so no second passcode page is stacked.
            if (App.TerminalAuthenticated)
            {
                App.TerminalAuthenticated = false;
                await Navigation.PushModalAsync(new PassCodePage());
            }
        }

        void GoToCheckInListPage()
        {
            // The push is started but not awaited, so the method returns before navigation ends.
            Navigation.PushAsync(new CheckinListPage(false));
        }

        void GoToTableLayoutPage()
        {
            Navigation.PushAsync(new TableLayoutWebViewPage(""));
        }

        void GoToTechViewPage()
        {
            Navigation.PushAsync(new TechPage(null, null));
        }
    }
}
