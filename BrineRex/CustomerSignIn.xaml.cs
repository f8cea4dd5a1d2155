/*
 * Runs the customer sign-in page. The constructor adds a logout toolbar item, creates the view
 * model and gives it a callback that clears the phone entry and shows a modal notification. It
 * then binds the page and shows the passcode page if the terminal is not authenticated. The scan
 * button fills the phone entry from a scanned barcode, and another button opens a modal page.
 */
using System;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerSignIn : ContentPage
	{
	    private CustomerSignInViewModel vm;
		public CustomerSignIn()
		{
		    ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout, ToolbarItemOrder.Primary, 0));
		    vm = new CustomerSignInViewModel();
		    // The callback is installed only if the view model has not already set one.
		    if (vm.DisplayNotification == null)
		    {
		        vm.DisplayNotification = async s =>
		        {
		            phoneEntryBox.Text = string.Empty;
		            if (vm.IsWideScreen)
		            {
                        await Navigation.PushModalAsync(new NotificationPage(s));
                    }
		            else
		            {
                        await Navigation.PushModalAsync(new NotificationPage(s));
                    }
		        };
		    }
		    // The binding context is set before InitializeComponent, so the XAML bindings resolve
		    // against this view model.
		    BindingContext = vm;
            InitializeComponent();
		    GetAuthenticated();
		}

        async void scanButton_Clicked(object sender, EventArgs e)
         {
            
             var options = new MobileBarcodeScanningOptions();
             if (App.UseFrontCamera) options.UseFrontCameraIfAvailable = true;
             var scanPage = new ZXingScannerPage(options){Title = "PRINOZO® code scanning"};
             scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
             scanPage.DefaultOverlayShowFlashButton = true;
             scanPage.OnScanResult += (result) =>
             {
                 // Scanning stops first so no further results are raised. The pop and text update
                 // are marshalled to the main thread, where navigation and control updates belong.
                 scanPage.IsScanning = false;
                 Device.BeginInvokeOnMainThread(async () =>
                 {
                     await Navigation.PopAsync();
                     phoneEntryBox.Text = result.Text;
                 });
             };
             await Navigation.PushAsync(scanPage);
         }

        async void Logout()
        {
            // Clearing the app-wide flag makes GetAuthenticated require the passcode again.
            App.TerminalAuthenticated = false;
            await Navigation.PushModalAsync(new PassCodePage(), true);
        }

	    async void GetAuthenticated()
	    {
	        if (!App.TerminalAuthenticated)
	        {
	            await Navigation.PushModalAsync(new PassCodePage(),true);
	        }
	    }

	    void phoneEntryBox_Completed(object sender, EventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focusing on each appearance puts the cursor back in the phone entry after a modal
            // page closes.
            phoneEntryBox.Focus();
        }

	    async void covid19Btn_Clicked(object sender, EventArgs e)
	    {
	        await Navigation.PushModalAsync(new Covid19Page(),true);
	    }
    }
}
