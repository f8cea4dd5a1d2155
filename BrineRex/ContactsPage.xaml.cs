/*
 * Sets up a contact page: it creates the view model, fills in its modal-push and update-prompt
 * callbacks only when unset, binds it, then starts authentication. It shows the device info
 * label's text as a QR code, and it handles a help request that needs user confirmation.
 */
using System;
using Xamarin.Forms;
using ZXing;

namespace BrineRex
{
    public partial class ContactsPage : ContentPage
	{

		ContactViewModel vm;

		public ContactsPage ()
		{
			vm = new ContactViewModel ();

			// A handler is set only if none is present, so one the view model already has is kept.
			if (vm.PushModal == null){
				vm.PushModal = async () => {
					await Navigation.PushModalAsync (new PassCodePage ());
				};
			}

			if (vm.AskVersionDownload == null) {
				vm.AskVersionDownload = async (s) => {
					if(await DisplayAlert("Software Update", s,"YES, Update Now", "NO, cancel")){
						await vm.DownloadSoftwareUpdate();
					}
				};
			}
			BindingContext = vm;

			InitializeComponent ();				

			// This must follow InitializeComponent, which creates the named controls.
			QrCodeImageView.BarcodeValue = DeviceInfoLabel.Text;

			website.GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command(()=>{
					OpenBrowser("https://www.vendorsite.example");
				})
			});

			// This runs last, so both callbacks are in place if authentication calls them.
			vm.GetAuthenticated ();

		}

		private void OpenBrowser(string url)
		{
		}

		async void GetHelpBtn_Clicked(object sender, EventArgs e)
		{
			// The help signal is sent only when a business phone is set; otherwise the user is
			// told to contact their manager.
			if(!string.IsNullOrEmpty(App.BusinessPhone))
			{
				if (await DisplayAlert("Are you sure?", "This action will send a signal to your account manager", "YES", "NO"))
				{
					vm.GetHelp();
					await DisplayAlert("Please wait for help to come...", "Your account manager will contact you soon.", "OK");
				}
					
			}
			else
			{
				await DisplayAlert("Your contact info has not been setup yet!", "Please contact your account manager", "OK");
			}
		}
	
	}
}
