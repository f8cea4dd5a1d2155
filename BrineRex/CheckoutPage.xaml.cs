/*
 * Code-behind for a Xamarin.Forms page that lists sale orders held by a CheckoutViewModel and acts
 * on the one the user selects. The constructor builds the view model and fills in its UI
 * callbacks: an action sheet of order actions, alerts and a barcode scanner. It only fills a
 * callback that is still null, then sets the view model as BindingContext before
 * InitializeComponent. On POS terminals it adds overflow menu items for tips, tip allocation and
 * logout. OnAppearing pushes the passcode page when the terminal is not authenticated, then
 * reloads orders. The helper methods reach the view model through the vm property, so
 * BindingContext must stay a CheckoutViewModel.
 */
using System;
using System.Threading.Tasks;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using BrineRex.Interfaces;
using BrineRex.Models;
using System.Net.Http;
using Plugin.SimpleAudioPlayer;
using BrineRex.DtoModels;
using System.Linq;
using System.Collections.ObjectModel;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckoutPage : ContentPage
	{
        /// <summary>
        /// Resolved through DependencyService in the constructor; used for toast messages in
        /// OnAppearing's error path and after a waiter switch.
        /// </summary>
        IDeviceInfo deviceInfo;
		public CheckoutPage (string customerKey = "")
		{
            {
                deviceInfo = DependencyService.Get<IDeviceInfo>();
                // The toolbar items are added only when AppFunction begins with "POS", ignoring
                // case. The same test in GetAuthenticated decides whether a passcode is demanded.
                if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Secondary order places these items in the overflow menu rather than on the
                    // bar itself.
                    ToolbarItems.Add(new ToolbarItem("Adj Tips ", null, async () =>
                    {
                        await AdjustTips();
                    })
                    { Order = ToolbarItemOrder.Secondary, Priority = 0 });

                    ToolbarItems.Add(new ToolbarItem("Tip Allocation ", null, async () =>
                    {
                        await TipAllocation();

                    })
                    { Order = ToolbarItemOrder.Secondary, Priority = 0 });
                  

                    ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout)
                    { Order = ToolbarItemOrder.Secondary, Priority = 0 });
                }



                // customerKey defaults to an empty string and is passed unchanged to the view
                // model.
                var vm = new CheckoutViewModel(customerKey);

                // Each callback is assigned only when the view model has none yet, so a callback
                // it already set is kept.
                if (vm.DisplayCheckoutConfirm == null)
                {
                    // The choices offered depend on the order and the user. A mobile order with a
                    // balance under one cent (for example 0.00 or 0.005) gets only PRINT, READY
                    // FOR PICKUP and DELIVERED. Other mobile orders get the longer list. In-house
                    // orders add VIEW, COMBINE and SPLIT, and SWITCH WAITER only when the terminal
                    // user is a controller.
                    vm.DisplayCheckoutConfirm = async (s) =>
                    {
                        string actionsheet = string.Empty;
                        if (vm.SelectedSaleOrder.IsMobile)
                        {
                            if (vm.SelectedSaleOrder.BalanceDue < (decimal)0.01)
                            {
                                actionsheet = await DisplayActionSheet("Please select ", "Cancel", null, "PRINT", "READY FOR PICKUP", "DELIVERED");
                            }
                            else
                            {
                                actionsheet = await DisplayActionSheet("Please select ", "Cancel", null, "PRINT", "EDIT", "CHECKOUT", "READY FOR PICKUP", "CLOSE", "CANCEL");
                            }
                        }
                        else if (App.TerminalUser.IsController)
                        {
                            actionsheet = await DisplayActionSheet("Please select ", "Cancel", null, "VIEW", "PRINT", "EDIT", "CHECKOUT", "COMBINE", "SPLIT", "SWITCH WAITER", "CLOSE", "CANCEL");
                        }
                        else
                        {
                            actionsheet = await DisplayActionSheet("Please select ", "Cancel", null, "VIEW", "PRINT", "EDIT", "CHECKOUT", "COMBINE", "SPLIT", "CLOSE", "CANCEL");
                        }

                        // App.SaleOrder is reset to an empty DTO before any action runs, even when
                        // the sheet is dismissed. EDIT below is the only branch that puts a real
                        // order back into it.
                        App.SaleOrder = new SaleOrderDto();
                        this.IsBusy = true;

                        // The switch is case-sensitive, so the sheet's "Cancel" button matches no
                        // case and does nothing. The uppercase "CANCEL" choice cancels the order.
                        switch (actionsheet)
                        {
                            case "VIEW":
                                {
                                    // Builds the message body from the notes (if any) followed by
                                    // one line per item. For example, quantity 2.0 and name
                                    // "Fries" give "2x Fries". The int cast truncates, so 1.5
                                    // shows as 1.
                                    var soItems = "";
                                    if (!string.IsNullOrEmpty(vm.SelectedSaleOrder.Notes))
                                    {

                                        soItems += "Notes: " + vm.SelectedSaleOrder.Notes + "\n\n";

                                    }
                                    foreach (var so in vm.SelectedSaleOrder.SaleOrderItems)
                                    {
                                        soItems += string.Format("{0}x {1}\n", (int)so.Quantity, so.NameNotes);
                                    }
                                    // A prompt is used only to show text. The title is "#" plus
                                    // the short order number and table name, and the entered value
                                    // is discarded.
                                    await DisplayPromptAsync(
                                        "#" + vm.SelectedSaleOrder.ShortOrderNumber +" "+ vm.SelectedSaleOrder.TableName,
                                        soItems,
                                        "OK",
                                        "");
                                    break;
                                }
                            case "PRINT":
                                {
                                    // POSX printing needs no address. Otherwise printing happens
                                    // only when a receipt printer IP is set, and a mobile order's
                                    // items also go to the kitchen printer routine at that same
                                    // receipt IP.
                                    if (App.UsePOSX)
                                    {
                                        Helpers.PrinozoPrintService.PosxPrintUnpaidReceipt(vm.SelectedSaleOrder);
                                    }
                                    else 
                                    {
                                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                                        {
                                            await Helpers.PrinozoPrintService.PrintUnpaidReceiptAsync(App.ReceiptPrinterIpAddress, vm.SelectedSaleOrder);

                                            if (vm.SelectedSaleOrder.IsMobile)
                                            {
                                                await Helpers.WebOrderService.SendToKitchenPrinter(App.ReceiptPrinterIpAddress, vm.SelectedSaleOrder, vm.SelectedSaleOrder.SaleOrderItems);
                                            }
                                               
                                        }
                                    }


                                    // This check is separate from the one above, so on a PAX
                                    // terminal both blocks can run for one PRINT. The PAX block
                                    // prints a PosLink customer receipt and, for mobile orders,
                                    // sends items to the kitchen printer IP if one is set.
                                    if (App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series ||
                                    App.TerminalType == Payment.PaymentTerminalType.Pax_A_Series_EX ||
                                    App.TerminalType == Payment.PaymentTerminalType.Pax_E_Series)
                                    {
                                        Helpers.PrinozoPrintService.PrintPoslinkCustomerReceipt(vm.SelectedSaleOrder);

                                        if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress) && vm.SelectedSaleOrder.IsMobile)
                                        {
                                            await Helpers.WebOrderService.SendToKitchenPrinter(App.KitchenPrinterIpAddress, vm.SelectedSaleOrder, vm.SelectedSaleOrder.SaleOrderItems);
                                        }

                                    }
                                    break;
                                }
                            case "EDIT":
                                {
                                    // For a BusinessType containing "Native", the selected order
                                    // becomes App.SaleOrder and the page returns to the root. Any
                                    // other business type opens a web view page with the order
                                    // number and id instead.
                                    if (App.BusinessType.Contains("Native"))
                                    {
                                        App.SaleOrder = vm.SelectedSaleOrder;
                                        // Total item count across lines; for example, quantities 2
                                        // and 3 give 5.
                                        App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                                        if (Navigation.NavigationStack.Count > 0)
                                        {
                                            await Navigation.PopToRootAsync();
                                        }
                                    }
                                    else
                                    {
                                        await Navigation.PushAsync(new SalonSelectProviderWebViewPage(vm.SelectedSaleOrder.OrderNumber, vm.SelectedSaleOrder.Id));
                                    }
                                    break;
                                }
                            case "CHECKOUT":
                                {
                                    await Navigation.PushAsync(new SelectPaymentMethodPage(vm.SelectedSaleOrder, vm.SelectedSaleOrder.OrderNumber));
                                    break;
                                }
                            case "COMBINE":
                                {

                                    // The first COMBINE calls SetSO(1) while so1 is null; a later
                                    // COMBINE, with so1 already set, calls SetSO(2).
                                    if (vm.so1 == null)
                                    {
                                        vm.SetSO(1);
                                    }
                                    else
                                    {
                                        vm.SetSO(2);
                                    }
                                    break;
                                }
                            case "SPLIT":
                                {
                                    await SplitOrder();
                                    break;
                                }
                            case "READY FOR PICKUP":
                                {
                                    // The status is sent as the code "RFP", not the label shown in
                                    // the sheet.
                                    await vm.ExecuteUpdateOrderStatus(vm.SelectedSaleOrder.Id, "RFP");
                                    break;
                                }
                            case "DELIVERED":
                                {
                                    // DELIVERED is only offered for mobile orders; the check
                                    // repeats that condition here.
                                    if (vm.SelectedSaleOrder.IsMobile)
                                    {
                                        await vm.ExecuteUpdateOrderStatus(vm.SelectedSaleOrder.Id, "DELIVERED");
                                    }
                                    break;
                                }
                            case "CLOSE":
                                {
                                    // CLOSE and CANCEL both require a supervisor. Anyone else gets
                                    // an "Unauthorized" alert, and the order is left untouched.
                                    if (App.TerminalUser.IsSupervisor)
                                    {
                                        if (await DisplayAlert("Close the ticket?", "The ticket will be close with coupon applied", "YES", "NO"))
                                        {

                                            vm.ProcessCouponPayment(vm.SelectedSaleOrder);
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("Unauthorized", "You MUST have supervisor's rights to process this command", "OK");
                                    }
                                    break;
                                }
                            case "CANCEL":
                                {
                                    if (App.TerminalUser.IsSupervisor)
                                    {
                                        if (await DisplayAlert("ARE YOU SURE TO CANCEL THIS ORDER?", "All payment will be zero out and order cancelled", "YES, I AM SURE", "NO, ABORT COMMAND"))
                                        {

                                            await vm.CancelPendingOrder(vm.SelectedSaleOrder.Id);
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("Unauthorized", "You MUST have supervisor's rights to process this command", "OK");
                                    }
                                    break;
                                }
                            case "SWITCH WAITER":
                                {
                                    await SwitchWaiterAsync();
                                    break;
                                }
                        }
                        this.IsBusy = false;
                    };
                }

                if (vm.DisplayNotification == null)
                {
                    vm.DisplayNotification = async (s1, s2) =>
                      await DisplayAlert(s1, s2, "OK");
                }

                // The scanner page is built fresh on each call, so every scan starts with new
                // options and handlers.
                if (vm.DiplayScanCodePage == null)
                {

                    vm.DiplayScanCodePage = async () =>
                    {
                        var options = new MobileBarcodeScanningOptions();
                        if (App.UseFrontCamera)
                        {
                            options.UseFrontCameraIfAvailable = true;
                        }
                        var scanPage = new ZXingScannerPage(options);

                        scanPage.Title = "PRINOZO® code scanning";
                        scanPage.DefaultOverlayTopText = ("Align red line across the scanned code");
                        scanPage.DefaultOverlayShowFlashButton = true;

                        // Scanning is switched off first so further frames do not raise more
                        // results. The rest is marshalled to the main thread, because navigation
                        // and view model updates must run there.
                        scanPage.OnScanResult += (result) =>
                        {
                            scanPage.IsScanning = false;

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PopAsync();
                                await Task.Delay(500);   // let pop and also allow native scanner library to release camera


                                // The scanned text becomes the search term before GetSaleOrder
                                // runs, the same lookup the order number entry uses when it loses
                                // focus.
                                vm.SearchTerm = result.Text;
                                vm.GetSaleOrder();
                            });
                        };

                        await Navigation.PushAsync(scanPage);

                    };
                }

                // The view model is bound before InitializeComponent so XAML bindings resolve
                // against it.
                BindingContext = vm;

                InitializeComponent();


                // keyfobInput is declared in XAML and exists only after InitializeComponent, so
                // this wiring must come after that call.
                keyfobInput.GestureRecognizers.Add(new TapGestureRecognizer

                {
                    Command = new Command(async () =>
                    {
                    var answer = await DisplayPromptAsync(
                        
                        "Enter Key Fob  ",
                        "Please scan your key fob",
                        "ACCEPT",
                        "CANCEL",
                        "key fob number",
                        -1,
                        Keyboard.Numeric);
                        // An empty entry or a cancelled prompt leaves FilteredSaleOrders as it
                        // was.
                        if (!string.IsNullOrEmpty(answer))
                        {
                            // Orders without a key string are dropped first so Contains is never
                            // called on null. The match is a substring test, so "123" matches
                            // "00123".
                            var filteredOrders = vm.SaleOrders.Where(x => x.CustomerKeyString != null);
                            vm.FilteredSaleOrders = new ObservableCollection<SaleOrderDto>(filteredOrders.Where(x => x.CustomerKeyString.Contains(answer)));
                    }
                })
            });
            }

        }

        /// <summary>
        /// Reads the view model back from BindingContext and yields null if BindingContext is
        /// anything else.
        /// </summary>
        private CheckoutViewModel vm => this.BindingContext as CheckoutViewModel;

        private async Task TipAllocation()
        {
            await Navigation.PushAsync(new SearchOrder());
        }
#region
        private async Task SwitchWaiterAsync()
        {
            vm.ExecuteLoadUsersAsync();

            if (vm.UserList != null)
            {
                // The names in UserList become the sheet's buttons; picking "CANCEL" or dismissing
                // the sheet changes nothing.
                var employee = await DisplayActionSheet("SWITCH WAITER", "CANCEL", null, vm.UserList);

                if (!string.IsNullOrEmpty(employee) && !employee.Equals("CANCEL"))
                {
                    // The chosen name is written into CreatedBy, then the whole order is posted
                    // back with the false flag.
                    vm.SelectedSaleOrder.CreatedBy = employee;

                    var result = string.Empty;
                    
                    result = await new PrinozoCloudService().PostSaleOrder(vm.SelectedSaleOrder, false);
                    // Success is judged by the response text containing the order number; only
                    // then is a "Waiter updated" toast shown.
                    if (!string.IsNullOrEmpty(result) && result.Contains(vm.SelectedSaleOrder.OrderNumber))
                    {
                        deviceInfo.ShortToast("Waiter updated");
                    }
                }
            }

        }
        private async Task AdjustTips()
        {
            await Navigation.PushAsync(new SearchPayment());
        }
#endregion
        /// <summary>
        /// async void because ToolbarItem takes a plain Action. It clears the authenticated flag
        /// and shows the passcode page modally.
        /// </summary>
        private async void Logout()
        {
            App.TerminalAuthenticated = false;
            await Navigation.PushModalAsync(new PassCodePage(), true);
        }

        /// <summary>
        /// Splitting needs more than one item and at least two different Location values. For
        /// example, seats 1, 1, 2 can be split, seats 1, 1 show "No different seat to split", and a
        /// single item shows "Nothing to split". After confirmation, the split result is shown in
        /// the alert title and the page returns to the root.
        /// </summary>
        public async Task SplitOrder()
        {
            // check order by seat first
            if (vm.SelectedSaleOrder.SaleOrderItems.Count > 1)
            {
                // FirstOrDefault cannot be null here because the count check above guarantees at
                // least two items.
                var seat = vm.SelectedSaleOrder.SaleOrderItems.FirstOrDefault().Location;

                var different = false;
                // Compares every item with the first item's seat; one mismatch is enough to allow
                // a split.
                foreach (var item in vm.SelectedSaleOrder.SaleOrderItems)
                {
                    if (item.Location != seat)
                    {
                        different = true;
                        
                    }
                }
                if (different)
                {
                    if (await DisplayAlert("Split Order By Seat#", "Are you sure to split this order?", "YES", "CANCEL"))
                    {
                        var res = await vm.SplitOrderByBySeat();
                        await DisplayAlert("Split Order " + res, "", "OK");
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopToRootAsync();
                        }
                    }
                    
                }
                else
                {
                    await DisplayAlert("No different seat to split","","OK");
                }
            }
            else
            {
                await DisplayAlert("Nothing to split", "", "OK");
            }
        }

        protected override void OnAppearing()
        {
            // Exceptions raised synchronously here are shown as a toast instead of crashing the
            // page.
            try
            {
                // GetAuthenticated is not awaited, so orders start loading while the passcode page
                // is being pushed.
                GetAuthenticated();
                // When the view model is missing or busy, the method returns before the reload and
                // before base.OnAppearing.
                if (vm == null || vm.IsBusy)
                {
                    return;
                }

                vm.LoadOrdersCommand.Execute(null);

                base.OnAppearing();
            }
            catch (Exception ex)
            {
                deviceInfo.ShortToast(ex.Message);
            }
        }

        /// <summary>
        /// Shown modally on POS terminals whenever TerminalAuthenticated is false; Logout sets that
        /// flag false before pushing the same page.
        /// </summary>
        private async void GetAuthenticated()
        {
            if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase) && !App.TerminalAuthenticated)
            {
                await Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }
        /// <summary>
        /// Runs the same order lookup the scanner triggers, using whatever search term the entry
        /// holds when it loses focus.
        /// </summary>
        private void OrderNumberEntry_Unfocused(object sender, FocusEventArgs e)
        {
            vm.GetSaleOrder();
        }

    }
}
