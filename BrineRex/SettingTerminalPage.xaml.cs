/*
 * Builds the terminal settings page, giving a new view model callbacks that show alerts and leave
 * the page after a save, then binds it before loading the XAML.
 */
using System;
using BrineRex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingTerminalPage : ContentPage
    {
        public SettingTerminalPage()
        {
            var vm = new SettingTerminalViewModel();
            if (vm.SaveSettingsDone == null)
            {
                // The page is popped only after the user dismisses the alert, so the
                // saved-settings message stays visible until then.
                vm.SaveSettingsDone = async s =>
                {
                    await DisplayAlert("Terminal Settings", "Click OK to go back to previous menu\n" + s, "OK");
                    var deviceInfo = DependencyService.Get<BrineRex.Interfaces.IDeviceInfo>();
                    await Navigation.PopAsync();
                };
            }

            if (vm.DisplayMessage == null)
            {
                vm.DisplayMessage = (message =>
                {
                    // The alert is not awaited, so this callback returns before the user taps
                    // Continue.
                    DisplayAlert("Settings", message, "Continue");
                });
            }

            // Setting the context before InitializeComponent lets XAML bindings resolve against
            // the view model as they load.
            BindingContext = vm;

            InitializeComponent();
        }
    }
}
