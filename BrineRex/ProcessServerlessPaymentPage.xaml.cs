/*
 * Builds the view model for a payment amount and turns its two string callbacks into alert
 * dialogs: one asks to confirm the payment, the other reports the outcome and then returns to the
 * root page. The binding context is set before the XAML is loaded. Each time the page appears, the
 * balance entry takes focus, and the "other" tip button clears the tip field for typed input.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessServerlessPaymentPage : ContentPage
    {
        #region Public Methods and Operators

        public ProcessServerlessPaymentPage(decimal paymentAmount)
        {
            var viewModel = new ProcessServerlessPaymentViewModel(paymentAmount);

            // A handler is attached only when the view model left this callback unset.
            if (viewModel.DisplayPaymentConfirm == null)
            {
                viewModel.DisplayPaymentConfirm +=
                    async s =>
                        {
                            await
                                this.DisplayAlert(
                                    "Process Payment",
                                    s,
                                    "OK",
                                    "Cancel");
                        };
            }

            if (viewModel.DisplayNotification == null)
            {
                viewModel.DisplayNotification += async s =>
                    {
                        await this.DisplayAlert("Payment", s, "Done");
                        // Awaiting the alert first means navigation waits until the user dismisses
                        // it.
                        if (this.Navigation.NavigationStack.Count > 0)
                        {
                            await this.Navigation.PopToRootAsync();
                        }
                    };

            }

            // The view model is assigned before InitializeComponent, so bindings declared in the
            // XAML have it as their source when they are created.
            this.BindingContext = viewModel;

            this.InitializeComponent();
        }


        #endregion
        #region Events Handlers

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.balanceDueEntryBox.Focus();
        }

        private void tipOther_Clicked(object sender, EventArgs e)
        {
            // The tip field is emptied before it takes focus, so a custom tip is typed from a
            // blank field.
            this.TipBox.Text = string.Empty;
            this.TipBox.Focus();
        }

        #endregion
    }
}
