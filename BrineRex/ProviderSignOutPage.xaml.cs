/*
 * Builds the page that lists signed-in providers for signing out, and wires its view model's
 * callbacks to alerts and navigation. The constructor adds the toolbar items, with sign-all-out
 * only for supervisor users. It then assigns each unset callback on ProviderSignOutViewModel and
 * sets the binding context before InitializeComponent. Each time the page appears it reloads the
 * provider list. Picking a provider leads through a confirmation alert to ProviderPassCodePage for
 * that provider.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using BrineRex.Helpers;

namespace BrineRex
{
    public partial class ProviderSignOutPage : ContentPage
    {
        ProviderSignOutViewModel vm;

        public ProviderSignOutPage()
        {
            if (App.TerminalUser.IsSupervisor)
            {
                this.ToolbarItems.Add(new ToolbarItem("Sign-all-out ", null, SignAllout, ToolbarItemOrder.Primary));
            }
            this.ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout, ToolbarItemOrder.Primary));

            vm = new ProviderSignOutViewModel();
            // The view model was just created, so each of these null checks succeeds and the page
            // supplies all three callbacks.
            if (vm.DisplaySignOutConfirm == null)
            {
                vm.DisplaySignOutConfirm = async (s) =>
                {
                    // DisplayAlert returns true only for the accept button, "SIGN OUT". The view
                    // model then pushes the passcode page for its SelectedProvider.
                    if (await DisplayAlert(s, "Hit SIGN OUT to sign yourself out", "SIGN OUT", "CANCEL"))
                        vm.OnSignProviderOutAsync();
                };
            }
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s) =>
                {
                    await DisplayAlert(s, "", "OK");
                };
            }
            if (vm.GoToPassCodePage == null)
            {
                vm.GoToPassCodePage = async (provider) =>
                {
                    await this.Navigation.PushAsync(new ProviderPassCodePage(provider, false));
                };
            }

            // Assigned before InitializeComponent so the XAML bindings find the view model as they
            // are created.
            this.BindingContext = vm;
            InitializeComponent();
        }

        private async void SignAllout()
        {
            if (await DisplayAlert("Are you sure to?", "You get all technicians signed out.", "YES", "NO,CANCEL"))
            {
                var api = new PrinozoApi<string>();
                // Sends the device's local time in the invariant sortable format. The server's
                // reply text (an error text when the call fails) becomes the alert title, and the
                // page closes afterwards.
                var txt = await api.PutAsync($"ProviderWorkRecords?logoutTime={DateTime.Now.ToString("s", CultureInfo.InvariantCulture)}");
                await DisplayAlert(txt, "", "DONE");
                await this.Navigation.PopAsync();
            }
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, including a return from the passcode page, so the list
            // shows the providers currently signed in.
            vm.LoadItemsCommand.Execute(null);
            base.OnAppearing();
        }

        private async void Logout()
        {
            // The flag is cleared before the modal PassCodePage is pushed, so the terminal counts
            // as unauthenticated while that page is shown.
            App.TerminalAuthenticated = false;
            await this.Navigation.PushModalAsync(new PassCodePage(), true);
        }

        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                await this.Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

    }
}
