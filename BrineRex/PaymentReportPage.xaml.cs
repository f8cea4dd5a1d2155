/*
 * Builds the payment report screen around a new PaymentReportViewModel and hands it page-level
 * callbacks for alerts, detail navigation, batch-close confirmation and transaction display. Each
 * callback is assigned only when the view model left it null, so any handler it set itself takes
 * precedence. The view model becomes the binding context before the XAML loads.
 */
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentReportPage
    {
        public PaymentReportPage()
        {
            var vm = new PaymentReportViewModel();

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    DisplayAlert("Payment Report", s, "Done");
                };
            }

            if (vm.DisplayShowDetailConfirm == null)
            {
                vm.DisplayShowDetailConfirm = async (s) =>
                {

                    if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    {
                        vm.deviceInfo.ShortToast(s);
                    }

                    // StartDate, EndDate and SelectedPayment are read when the callback runs, so a
                    // payment must be selected by then.
                    await Navigation.PushAsync(new PaymentReportDetailsPage(vm.StartDate, vm.EndDate, vm.SelectedPayment.PaymentMethod));
                };
            }

            if (vm.ConfirmBatching == null)
            {
                vm.ConfirmBatching = async (batchResult, batchNo, isGSeries) =>
                {
                    // Batching runs only if the user picks CLOSE BATCH, and the appointment
                    // reminders follow it only when cloud SMS is on.
                    if (await DisplayAlert("BATCH CLOSE", batchResult, "CLOSE BATCH", "CANCEL"))
                    {
                        await vm.Batching(batchNo, isGSeries);

                        if (App.UseCloudSms)
                        {
                            await vm.AppointmentRemindAsync();
                        }
                    }
                };
            }

            if (vm.DisplayTrans == null)
            {
                vm.DisplayTrans = async (trans) =>
                {
                    string DisplayDetail = string.Empty;
                    DisplayDetail += $"Trans No: {trans.RefNum}\n";
                    DisplayDetail += $"Card Type: {trans.CardType}\n";
                    DisplayDetail += $"Card No: ****{trans.BogusAccountNum}\n";

                    decimal amount = 0;
                    decimal.TryParse(trans.ApprovedAmount, out amount);
                    // ApprovedAmount is treated as cents: "1250" shows as 12.50 in the current
                    // culture's currency format, and an unparsable value shows as zero.
                    DisplayDetail += $"Approved Amount: {amount/100:c}\n";
                    DisplayDetail += $"Auth Code: {trans.AuthCode}\n";
                    DisplayDetail += $"Message: {trans.Message}\n";
                    DisplayDetail += $"Ticket No: {trans.ECRRefNum}\n";
                    DisplayDetail += $"Timestamp: {trans.Timestamp}\n";
                    if (await DisplayAlert("Transaction", DisplayDetail, "Previous", "DONE"))
                    {
                        int refNo = 0;
                        int.TryParse(trans.RefNum, out refNo);
                        // Previous requests the preceding reference, so "7" requests "6"; a
                        // non-numeric reference parses to 0 and nothing is requested.
                        if (refNo > 1)
                        {
                            await vm.OnTerminalFunction((refNo - 1).ToString());
                        }
                    }
                };
            }

            // Set before InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = vm;

            InitializeComponent();
        }

        PaymentReportViewModel vm => BindingContext as PaymentReportViewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
	}
}
