/*
 * Shows a payment report for a date range and payment method, and supplies the view model with its
 * UI callbacks: alerts, an action sheet that leads to adjust, void or refund pages, a barcode
 * scanner, and a card-type summary. The constructor fills each callback the view model leaves
 * null, then sets the binding context and builds the XAML. Payments reload on every appearance. A
 * search runs when the search box loses focus or after a code is scanned. Tapping a payment id
 * button passes the parsed id to OnOpenOption, and sorting replaces Payments with a newly ordered
 * copy.
 */
using BrineRex.DtoModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentReportDetailsPage : ContentPage
    {
        PaymentReportDetailsViewModel vm;

        public PaymentReportDetailsPage(DateTime startDate, DateTime endDate, string paymentMethod)
        {
            vm = new PaymentReportDetailsViewModel(startDate, endDate, paymentMethod);

            // Each callback is assigned only when it is null, so one the view model already holds
            // is kept.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (message) => { DisplayAlert("Payment Report", message, "Done"); };
            }

            if (vm.DisplayPaymentAdjustOptions == null)
            {
                vm.DisplayPaymentAdjustOptions = async (s) =>
                {
                    // With no scanned payment it returns before any sheet is shown, and focus is
                    // not moved back to the search box.
                    if (vm.ScannedPayment == null)
                        return;

                    // BankCard payments get three choices, each opening a page for the scanned
                    // payment; any other method gets only Void Payment, which the view model
                    // carries out without leaving this page.
                    if (vm.ScannedPayment.PaymentMethod == "BankCard")
                    {
                        var result = await DisplayActionSheet(s, "Cancel", null, "Adjust Tips", "Void Sale", "Refund");
                        switch (result)
                        {
                            case "Adjust Tips":
                                await Navigation.PushAsync(new AdjustTipsPage(vm.ScannedPayment, ""));
                                break;
                            case "Void Sale":
                                await Navigation.PushAsync(new VoidSalePage(vm.ScannedPayment));
                                break;
                            case "Refund":
                                await Navigation.PushAsync(new RefundPage(vm.ScannedPayment));
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        var result = await DisplayActionSheet(s, "Cancel", null, "Void Payment");
                        if (result == "Void Payment")
                        {
                            await vm.VoidPayment(vm.ScannedPayment);
                        }
                    }

                    // Focus returns to the search box after any choice, Cancel included, so
                    // leaving the box again fires searchPayment_Unfocused and reruns the search.
                    searchPayment.Focus();
                };
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage = async () =>
                {
                    ZXing.Mobile.MobileBarcodeScanningOptions options = new ZXing.Mobile.MobileBarcodeScanningOptions();
                    if (App.UseFrontCamera)
                    {
                        options.UseFrontCameraIfAvailable = true;
                    }

                    ZXingScannerPage scanPage = new ZXingScannerPage(options);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;
                    scanPage.AutoFocus();
                    scanPage.OnScanResult += (result) =>
                    {
                        // Scanning stops at the first result, so later frames do not raise further
                        // results and pop the page more than once.
                        scanPage.IsScanning = false;

                        // Navigation and the bound search term are touched on the main thread,
                        // because the scan handler may run elsewhere.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            await Task.Delay(500);

                            // The scanned text is set as the search term only after the scanner
                            // page is popped, so the search runs through the same path as a typed
                            // one.
                            vm.SearchTerm = result.Text;
                            vm.SearchPayment();
                        });
                    };
                    await Navigation.PushAsync(scanPage);
                };
            }

            if (vm.DisplayPaymentTypeValue == null)
            {
                vm.DisplayPaymentTypeValue = async () =>
                {
                    string content = string.Empty;
                    // Each card type becomes one line with its total in currency format, e.g. a
                    // "Visa" key with 12.5 gives "Visa: $12.50" under a US culture; an empty
                    // record shows no alert.
                    foreach (var item in vm.CardTypeRecord)
                    {
                        content += $"{item.Key}: {item.Value:c}\n";
                    }
                    if (!string.IsNullOrEmpty(content))
                    {
                        await DisplayAlert("Summary:", content, "OK");
                    }
                };
            }

            // The binding context is set before InitializeComponent, so bindings resolve against
            // the view model as the XAML is built.
            BindingContext = vm;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Reloading on every appearance refreshes the list after returning from the adjust,
            // void or refund pages.
            await vm.LoadPayments();

            base.OnAppearing();
        }

        private void searchPayment_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                vm.SearchPayment();
            }
            catch (Exception) { }
        }

        private void PaymentIdBtn_Clicked(object sender, EventArgs e)
        {
            var paymentBtn = (Button)sender;
            long paymentId = 0;
            // A button text that is not a number leaves paymentId at 0, and 0 is still passed on.
            long.TryParse(paymentBtn.Text, out paymentId);
            vm.OnOpenOption(paymentId);
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection, and any label not matched below, sorts by PaymentId.
            var sortBy = ((Picker)sender).SelectedItem as string;
            if (sortBy != null)
            {
                switch (sortBy)
                {
                    case "Order Number":
                        // OrderBy is stable, so payments with equal keys keep their current
                        // relative order in the new collection.
                        vm.Payments = new System.Collections.ObjectModel.ObservableCollection<ReportPaymentDto>(vm.Payments.OrderBy(x => x.ShortInvoiceNo));
                        break;
                    case "Transaction Number":
                        vm.Payments = new System.Collections.ObjectModel.ObservableCollection<ReportPaymentDto>(vm.Payments.OrderBy(x => x.RecordNo));
                        break;
                    case "Card Number":
                        vm.Payments = new System.Collections.ObjectModel.ObservableCollection<ReportPaymentDto>(vm.Payments.OrderBy(x => x.AcctNo));
                        break;
                    case "Amount":
                        vm.Payments = new System.Collections.ObjectModel.ObservableCollection<ReportPaymentDto>(vm.Payments.OrderBy(x => x.Amount));
                        break;
                    default:
                        vm.Payments = new System.Collections.ObjectModel.ObservableCollection<ReportPaymentDto>(vm.Payments.OrderBy(x => x.PaymentId));
                        break;
                }
            }
            else
            {
                vm.Payments = new System.Collections.ObjectModel.ObservableCollection<ReportPaymentDto>(vm.Payments.OrderBy(x => x.PaymentId));
            }
        }
    }
}
