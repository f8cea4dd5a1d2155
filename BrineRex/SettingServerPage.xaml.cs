/*
 * Settings page that hands its view model alert and navigation callbacks, adds a toolbar action
 * that reloads settings from the cloud, and offers a confirmed reset that deletes settings and
 * then closes the app.
 */
using BrineRex.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingServerPage : ContentPage
    {
        SettingServerViewModel vm;
        IDeviceInfo deviceInfo;

        public SettingServerPage()
        {
            this.ToolbarItems.Add(new ToolbarItem(
                "Load from cloud ", null, async () => await LoadFromCloud()
            , ToolbarItemOrder.Primary, 0));

            vm = new SettingServerViewModel();

            // Callbacks are assigned only when the view model has none, so any handler it already
            // holds is kept.
            if (vm.DoneLogin == null)
            {
                vm.DoneLogin = async () =>
                {
                    await DisplayAlert(
                        "Setting updated",
                        "Click OK to go back to setting menu",
                        "OK");
                    await Navigation.PopAsync();
                };
            }
            if (vm.DisplayMessage == null)
            {
                vm.DisplayMessage = (message) =>
                {
                    // The alert is not awaited, so the caller continues before the user dismisses
                    // it.
                    DisplayAlert("Settings", message, "Continue");
                };
            }
            BindingContext = vm;
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            InitializeComponent();
        }
        async Task LoadFromCloud()
        {
            await vm.ReadCloudSettings();
        }
        async void ResetBtn_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for the accept button, so deletion needs explicit
            // confirmation.
            if (await DisplayAlert("You are deleting all settings. Are you sure?", "Once reset you will no longer have access to the app.", "YES. Delete all.", "NO, Cancel action"))
            {
                vm.DeleteSettings();
                deviceInfo.CloseApp();
            }
        }
    }
}
