/*
 * Builds the end-of-day report screen. If the view model has no callbacks yet, it gets them here:
 * notifications show as a short toast, and email content opens a pushed ProcessEmailPage.
 */
using System;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EndOfDayReportPage : ContentPage
    {
        IDeviceInfo deviceInfo;

        public EndOfDayReportPage()
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            var viewModel = new EndOfDayReportViewModel();

            if (viewModel.DisplayNotification == null)
            {
                // The toast reads deviceInfo when it runs, so it relies on the lookup above having
                // found an implementation.
                viewModel.DisplayNotification = (s) => { deviceInfo.ShortToast(s); };
            }

            if (viewModel.SendEmail == null)
            {
                viewModel.SendEmail = async (content) =>
                {
                    await Navigation.PushAsync(new ProcessEmailPage(content));
                };
            }

            // Set before InitializeComponent, so bindings declared in the XAML start against this
            // view model.
            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
