/*
 * Shows a pass-code entry for a provider and hands the work to ProviderPassCodeViewModel: the page
 * gives it navigation and alert callbacks, and completing the entry runs its sign step.
 */
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProviderPassCodePage : ContentPage
    {
        ProviderPassCodeViewModel vm;

        public ProviderPassCodePage(ProviderDto provider, bool signIn)
        {
            vm = new ProviderPassCodeViewModel(provider, signIn);
            // ??= keeps any callback already present after construction, so the page's own is only
            // a fallback.
            vm.GoToBackToPreviousPage ??= () => Navigation.PopAsync();
            vm.DisplayNotification ??= async (string s) => await DisplayAlert(s, "Tap OK to continue", "OK");
            BindingContext = vm;
            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            passCodeEntry.Focus();
            base.OnAppearing();
        }

        async void passCodeEntry_Completed(object sender, EventArgs e)
        {
            await vm.OnSignProviderAsync();
        }
    }
}
