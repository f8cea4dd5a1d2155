/*
 * Shows a refund screen for one payment, bound to a RefundViewModel; if that view model has no
 * notification callback, one is supplied that shows an alert and then leaves the page.
 */
using BrineRex.DtoModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RefundPage : ContentPage
	{
        internal RefundViewModel vm;
		public RefundPage (ReportPaymentDto payment)
		{
            this.ToolbarItems.Add(new ToolbarItem("Log out ",null, Logout, ToolbarItemOrder.Primary, 0));

            vm = new RefundViewModel(payment);
            // The callback is set only when null, so one the view model already holds is not
            // replaced.
            if(this.vm.DisplayNotification==null)
            {
                this.vm.DisplayNotification = async (string s) =>
                {
                    await this.DisplayAlert("REFUND", s, "Done");
                    await Navigation.PopAsync();
                };
            }
            this.BindingContext = this.vm;
            InitializeComponent ();
		}
        private async void Logout()
        {
            App.TerminalAuthenticated = false;
            await Navigation.PushModalAsync(new PassCodePage());
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-checks whether the refund command can run each time the page appears.
            this.vm.ProcessRefundCommand.ChangeCanExecute();
        }

    }
}
