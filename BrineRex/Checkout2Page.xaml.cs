/*
 * Lists the pending tickets saved on this device and lets staff act on one. The constructor fills
 * each unset view-model delegate with page UI: an action sheet to view, check out or cancel the
 * selected order, a plain alert, and a barcode scanner whose result becomes the search term. The
 * action sheet reads vm.SelectedSaleOrder, so the view model must have set it before calling
 * DisplayCheckoutConfirm. OnAppearing reloads the list each time the page shows unless the view
 * model is busy. Leaving the order entry runs the same search that a scan does.
 */
using System;
using System.Threading.Tasks;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using BrineRex.DtoModels;

namespace BrineRex
{
    /// <summary>
    /// The pending tickets saved on this device (stand-alone flow), from Category2Page "Tickets".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Checkout2Page : ContentPage
    {
        Checkout2ViewModel vm;

        public Checkout2Page()
        {
            vm = new Checkout2ViewModel();

            // Each delegate is only set when the view model has none, so one provided by the
            // view model is kept.
            if (vm.DisplayCheckoutConfirm == null)
            {
                vm.DisplayCheckoutConfirm = async (s) =>
                {
                    // DisplayActionSheet returns the text of the tapped button. The "Cancel"
                    // button differs in case from "CANCEL", so it matches no case below and only
                    // closes the sheet.
                    var action = await DisplayActionSheet(s, "Cancel", null, "VIEW", "CHECKOUT", "CANCEL");

                    App.SaleOrder = new SaleOrderDto();
                    // This is the page's own IsBusy, not vm.IsBusy, so it does not stop the reload
                    // that OnAppearing starts.
                    IsBusy = true;

                    switch (action)
                    {
                        case "VIEW":
                            {
                                var soItems = "";
                                if (!string.IsNullOrEmpty(vm.SelectedSaleOrder.Notes))
                                {
                                    soItems += "Notes: " + vm.SelectedSaleOrder.Notes + "\n\n";
                                }
                                foreach (var so in vm.SelectedSaleOrder.SaleOrderItems)
                                {
                                    // Quantity is cast to int, which truncates it: 2.5 shows as
                                    // "2x". With notes "No ice", the text starts with "Notes: No
                                    // ice" followed by a blank line, then one line per item.
                                    soItems += string.Format("{0}x {1}\n", (int)so.Quantity, so.NameNotes);
                                }
                                // The prompt is used only to show the text; anything typed into it
                                // is discarded.
                                await DisplayPromptAsync("#" + vm.SelectedSaleOrder.LocalId + " " + vm.SelectedSaleOrder.TableName, soItems, "OK", "");
                                break;
                            }
                        case "CHECKOUT":
                            {
                                // Coming back from this page fires OnAppearing, which reloads the
                                // list.
                                await Navigation.PushAsync(new SelectPaymentMethod2Page(vm.SelectedSaleOrder, vm.SelectedSaleOrder.OrderNumber));
                                break;
                            }
                        case "CANCEL":
                            {
                                // Only a supervisor may cancel, and only after confirming the
                                // alert below.
                                if (App.TerminalUser.IsSupervisor)
                                {
                                    if (await DisplayAlert("ARE YOU SURE TO CANCEL THIS ORDER?", "All payment will be zero out and order cancelled", "YES, I AM SURE", "NO, ABORT COMMAND"))
                                    {
                                        await vm.CancelPendingOrder(vm.SelectedSaleOrder.LocalId);
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("Unauthorized", "You MUST have supervisor's rights to process this command", "OK");
                                }
                                break;
                            }
                    }
                    IsBusy = false;
                };
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s1, s2) => await DisplayAlert(s1, s2, "OK");
            }

            if (vm.DiplayScanCodePage == null)
            {
                vm.DiplayScanCodePage = async () =>
                {
                    var options = new MobileBarcodeScanningOptions();
                    // The front camera is requested only when App.UseFrontCamera is set; otherwise
                    // the scanner's default camera is used.
                    if (App.UseFrontCamera)
                    {
                        options.UseFrontCameraIfAvailable = true;
                    }
                    var scanPage = new ZXingScannerPage(options);
                    scanPage.Title = "PRINOZO® code scanning";
                    scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
                    scanPage.DefaultOverlayShowFlashButton = true;

                    scanPage.OnScanResult += (result) =>
                    {
                        // Stop scanning first so one code does not pop the page twice.
                        scanPage.IsScanning = false;

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                            await Task.Delay(500);   // let pop and also allow native scanner library to release camera

                            // Same search path as OrderNumberEntry_Unfocused: set SearchTerm, then
                            // call GetSaleOrder.
                            vm.SearchTerm = result.Text;
                            vm.GetSaleOrder();
                        });
                    };

                    await Navigation.PushAsync(scanPage);
                };
            }

            // BindingContext is set before InitializeComponent so the XAML bindings resolve
            // against this view model on first load.
            BindingContext = vm;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reload when coming back (from payment, for example); none while a load runs.
            if (vm == null || vm.IsBusy)
            {
                return;
            }

            // This runs on every showing, including the first one and each return from a pushed
            // page.
            vm.LoadOrdersCommand.Execute(null);
        }

        private void OrderNumberEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // Leaving the order/table entry runs the search on whatever SearchTerm the binding
            // holds.
            vm.GetSaleOrder();
        }
    }
}
