/*
 * Connects a report view model to this page's dialogs and navigation, then runs its two load
 * commands each time the page appears.
 */
using BrineRex.DtoModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProviderReportPage : ContentPage
    {
        private ProviderReportViewModel vm;
        public ProviderReportPage()
        {
            vm = new ProviderReportViewModel();
            // Callbacks are set only when the view model left them null, so a handler it already
            // has is kept.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (string s) => { this.DisplayAlert("Tech/Server Report", s, "Done"); };
            }
            if (vm.DisplayEditOption == null)
            {
                vm.DisplayEditOption = async (ProviderWorkRecordDto r) =>
                {
                    // A default DateTime (year 1) fails this check, so such records get only the
                    // LOGOUT choice, while later end times get EDIT.
                    if (r.EndTime > new DateTime(1900, 1, 1))
                    {
                        var result = await this.DisplayActionSheet("Please select option", "CANCEL", null, "EDIT");
                        if (result == "EDIT")
                        {
                            await Navigation.PushAsync(new WorkRecordEditPage(r));
                            return;
                        }
                        return;
                    }

                    var result1 = await this.DisplayActionSheet("Please select option", "CANCEL", null, "LOGOUT");
                    if (result1 == "LOGOUT")
                    {
                        await vm.Signout();
                        return;
                    }
                    return;
                };
            }

            // Set before InitializeComponent so XAML bindings resolve against this view model as
            // they are created.
            BindingContext = vm;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including returning from the edit page, so data is
            // reloaded after edits.
            vm.LoadWorkRecordCommand.Execute(null);
            vm.LoadOrdersCommand.Execute(null);
        }
    }
}
