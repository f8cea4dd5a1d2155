/*
 * A Xamarin.Forms sign-in page that gives its view model alert and navigation callbacks, binds to
 * it, and reloads its items whenever the page appears. Logging out clears the app-wide terminal
 * authentication flag and opens the passcode page modally.
 */
using System;

using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProviderSignInPage : ContentPage
	{
        ProviderSignInViewModel vm;
		public ProviderSignInPage ()
		{
            ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout));

            vm = new ProviderSignInViewModel();

            // Each callback is assigned only when still null, so one already set inside the view
            // model is kept.
            if (vm.DisplaySignInConfirm == null)
            {

                vm.DisplaySignInConfirm = async s => {
                    // The provider is signed in only when the user taps SIGN IN; CANCEL makes the
                    // alert return false.
                    if (await DisplayAlert(s, "Hit SIGN IN to sign yourself in", "SIGN IN", "CANCEL"))
                    {
                        vm.OnSignProviderIn();
                    }
                };
            }

            if (vm.DisplayNotification== null)
            {

                vm.DisplayNotification = async s => {
                    await DisplayAlert(s, "", "OK");
                };
            }

            if (vm.GoToPassCodePage == null)
            {
                vm.GoToPassCodePage = provider => {
                    Navigation.PushAsync(new ProviderPassCodePage(provider,true));
                };
            }
            BindingContext =vm;
			InitializeComponent ();
		}
        protected override void OnAppearing()
        {
            // This runs on every appearance, including a return from a pushed page, so the items
            // are reloaded each time.
            vm.LoadItemsCommand.Execute(null);

            base.OnAppearing();
        }

        async void Logout()
        {
          
            App.TerminalAuthenticated = false;
            await Navigation.PushModalAsync(new PassCodePage());
              

        }

        async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated) {
                await Navigation.PushModalAsync(new PassCodePage());
            }


        }

      
        }
    }
