/*
 * Code-behind for a sale report screen. It connects the view model's notification, order-options
 * and scan callbacks to alerts, action sheets and navigation, then binds the view model. When the
 * view model raises DisplayOrderOptions with a message and an order id, the chosen action
 * reprints, opens the customer page, loads the order for tip allocation or cancels it after a
 * confirmation. The scan callback opens a ZXing scanner page, and a scan result closes it and
 * searches with the scanned text.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReportPage : ContentPage
    {
        /// <summary>
        /// One view model instance is shared by every handler below and serves as the page's
        /// BindingContext.
        /// </summary>
        SaleReportViewModel vm = new SaleReportViewModel();
        public SaleReportPage()
        {

            // Each callback is attached only when it has no subscriber yet, so it is never wired
            // twice on the same view model.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification += (s) => { DisplayAlert("Sale Report", s, "Done"); };
            }

            if (vm.DisplayOrderOptions == null)
            {
                vm.DisplayOrderOptions += async (s, id) =>
                {
                    // The return value is the text of the tapped button. Any other result, such as
                    // null when the sheet is dismissed, falls through to the default branch.
                    var action = await DisplayActionSheet(s, "DO NOTHING", null, "REPRINT RECEIPTS","ADD/CHANGE CUSTOMER","CUSTOM TIP ALLOCATION", "CANCEL ORDER");

                    switch (action)
                    {
                        case "DO NOTHING": vm.RefreshSaleOrderList();
                            break;

                        case "REPRINT RECEIPTS":
                            await vm.ReprintReceiptAsync(id);
                            break;

                        case "ADD/CHANGE CUSTOMER":
                            await Navigation.PushAsync(new SaleReport_ChangeCustomer(id));
                            break;

                        case "CUSTOM TIP ALLOCATION":
                            // TipAllocation is async void and is not awaited, so this branch
                            // finishes before the order fetch completes.
                            TipAllocation(id);
                            break;

                        case "CANCEL ORDER":
                            // Returns true only for the "YES, I AM SURE" button. Any other answer
                            // leaves the order untouched.
                            bool sureToCancel = await DisplayAlert("ARE YOU SURE TO CANCEL THIS ORDER?", "All payment will be zero out and order cancelled", "YES, I AM SURE", "NO, ABORT COMMAND");
                            if (sureToCancel)
                                await vm.CancelPendingOrder(id);
                            break;

                        //close action sheet
                        default: vm.RefreshSaleOrderList();
                            break;
                    }
                };
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage += async () =>
                {
                    var options = new MobileBarcodeScanningOptions();
                    // The front camera is requested only when the app-wide setting is on.
                    if (App.UseFrontCamera)
                    {
                        options.UseFrontCameraIfAvailable = true;
                    }

                    var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(options);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;

                    scanPage.OnScanResult += (result) =>
                    {
                        // Stop scanning
                        scanPage.IsScanning = false;

                        // Pop the page and search with the scanned code
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            // SearchTerm is set before SearchSaleOrder runs so the search uses the
                            // scanned text.
                            vm.SearchTerm = result.Text;
                            vm.SearchSaleOrder();
                        });
                    };
                    await Navigation.PushAsync(scanPage);
                };
            }

            // The handlers and BindingContext are in place before InitializeComponent, so bindings
            // in the XAML resolve against vm as the page loads.
            BindingContext = vm;
            InitializeComponent();
        }     

        private async void TipAllocation(long id)
        {
            var api = new PrinozoApi<SaleOrderDto>();
            IsBusy = true;
            var saleOrder = await api.GetAsync($"saleorders/{id}");
            IsBusy = false;

            // When the fetch returns null, no page is pushed and the user stays here.
            if (saleOrder != null)
            {
                await Navigation.PushAsync(new TipAllocationPage(saleOrder, false));
            }
            
        }

        private void searchSaleOrder_Unfocused(object sender, FocusEventArgs e)
        {
            // The search runs whenever the search field loses focus.
            vm.SearchSaleOrder();
        }

        //remember the tapped order as the selected one
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast throws if the tapped item is not a ReportSaleOrderDto, while a null item is
            // skipped below.
            var item = (ReportSaleOrderDto)e.Item;


            if (item != null)
            {
                vm.SelectedSaleOrder = item;
            }
        }

        //assign the sort by text/value
        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each sort rebuilds SaleOrders in ascending order from vm.SaleReport.SaleOrders.
            // "Order Number" sorts by OrderDate, and any other picker value leaves the list as it
            // is.
            switch ((sender as Picker).SelectedItem as string)
            {
                case "Order Number":
                    vm.SaleOrders = new System.Collections.ObjectModel.ObservableCollection<ReportSaleOrderDto>(vm.SaleReport.SaleOrders.OrderBy(x => x.OrderDate));
                    break;

                case "Total Amount":
                    vm.SaleOrders = new System.Collections.ObjectModel.ObservableCollection<ReportSaleOrderDto>(vm.SaleReport.SaleOrders.OrderBy(x => x.GrandTotal));
                    break;

                default:
                    break;
            }
        }
    }
}
