/*
 * Shows a payment search page whose view model gets a callback that pushes a tip-adjustment page
 * for a chosen payment. Each time the page appears, the three search entries are cleared.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPayment : ContentPage
    {
        SearchPaymentViewModel vm;
        public SearchPayment()
        {
            vm = new SearchPaymentViewModel();
            // The callback is set only when the view model has none, so one it already assigns is
            // kept.
            if (vm.GoToAdustTipPage == null)
            {
                vm.GoToAdustTipPage = async (PaymentDto p) =>
                {
                    await this.Navigation.PushAsync(new AdjustTipsPage(p, null, ""));
                };
            }

            BindingContext = vm;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing runs on every appearance, so values from an earlier visit are gone when the
            // user navigates back here.
            this.transIdEntry.Text = string.Empty;
            this.cardNoEntry.Text = string.Empty;
            this.authCodeEntry.Text = string.Empty;
            transIdEntry.Focus();
        }
    }
}
