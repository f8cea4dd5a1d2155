/*
 * Shows techs and open orders through a Tech3ViewModel and gives that view model callbacks into
 * this page so it can navigate, show alerts, offer actions on a selected order and offer tip
 * adjustment. The constructor fills only the callbacks the view model left null. It then sets the
 * binding context, builds the XAML and wires tap handlers on the XAML elements. Each time the page
 * appears it shows the login user and loads orders and techs. A terminal that is not yet
 * authenticated gets a passcode page shown modally shortly after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DLToolkit.Forms.Controls;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tech3Page : ContentPage
    {
        /// <summary>
        /// Created in the constructor and used as the BindingContext; every callback assigned below
        /// closes over this page's Navigation.
        /// </summary>
        private readonly Tech3ViewModel vm;
        private readonly IDeviceInfo deviceInfo;

        public Tech3Page()
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            vm = new Tech3ViewModel();

            // All three are primary items with priority 0, and each callback awaits a navigation
            // or the logout routine.
            ToolbarItems.Add(new ToolbarItem("Check-ins", null, async () => { await GotoCheckinListPage(); }, ToolbarItemOrder.Primary, 0));
            ToolbarItems.Add(new ToolbarItem("Scheduler", null, async () => { await GoToSchedulerPage(); }, ToolbarItemOrder.Primary, 0));
            ToolbarItems.Add(new ToolbarItem("Log out ", null, async () => { await GotoLogout(); }, ToolbarItemOrder.Primary, 0));

            // Each callback is assigned only when null, so a handler the view model already holds
            // is kept.
            if (vm.NavigateToServicePage == null)
            {
                // A non-null provider opens Category3Page for it; null returns to the root page,
                // and PopToRootAsync runs only when the stack holds pages.
                vm.NavigateToServicePage = async provider =>
                {
                    if (provider != null)
                    {
                        await Navigation.PushAsync(new Category3Page(provider));
                    }
                    else
                    {
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopToRootAsync();
                        }
                    }
                };
            }

            if (vm.DisplayNotification == null)
            {
                // DisplayAlert is started but not awaited, so the callback returns before the
                // alert is dismissed.
                vm.DisplayNotification = s => { DisplayAlert("Product List", s, "OK"); };
            }

            if (vm.DisplayCheckoutConfirm == null)
            {
                vm.DisplayCheckoutConfirm = async s =>
                {
                    var action = string.Empty;

                    // Matching is case-sensitive, so the sheet's "Cancel" button does not select
                    // the "CANCEL" case; it and any other unmatched text skip the switch and only
                    // toggle IsBusy.
                    action = await DisplayActionSheet("Please select ", "Cancel", null,
                        "EDIT",
                       "CHECKOUT",
                        "PRINT",
                        "CLOSE",
                        "CANCEL");

                    // App.SaleOrder is reset to an empty order before an action that will run, but
                    // not when the sheet is dismissed with Cancel or the user lacks supervisor
                    // rights for CLOSE or CANCEL. EDIT then replaces it with the selected order.
                    if (action == "EDIT" || action == "CHECKOUT" || action == "PRINT" ||
                        ((action == "CLOSE" || action == "CANCEL") && App.TerminalUser.IsSupervisor))
                    {
                        App.SaleOrder = new SaleOrderDto();
                    }
                    // This is the page's own IsBusy, reset after the switch; the refresh tap uses
                    // vm.IsBusy instead.
                    IsBusy = true;
                    switch (action)
                    {
                        case "PRINT":
                            // With POSX only the POSX receipt prints; otherwise the network
                            // receipt prints when an address is set, and the Poslink receipt also
                            // prints for the three Pax terminal types, so both can run.
                            if (App.UsePOSX)
                            {
                                PrinozoPrintService.PosxPrintUnpaidReceipt(vm.SelectedSaleOrder);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                                {
                                    await PrinozoPrintService.PrintUnpaidReceiptAsync(
                                        App.ReceiptPrinterIpAddress,
                                        vm.SelectedSaleOrder);
                                }

                                if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
                                    App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
                                    App.TerminalType == PaymentTerminalType.Pax_E_Series)
                                {
                                    PrinozoPrintService.PrintPoslinkCustomerReceipt(vm.SelectedSaleOrder);
                                }
                            }



                            break;
                        case "EDIT":
                            // Hybrid or StandAlone business types load the order and return to the
                            // root page, while any other type opens Ticket3Page. Both set
                            // SaleItemQuantity to the sum of item quantities, so items of 2 and 3
                            // give 5.
                            if (App.BusinessType.Contains("Hybrid") ||
                                App.BusinessType.Contains("StandAlone"))
                            {
                                App.SaleOrder = vm.SelectedSaleOrder;
                                App.SaleItemQuantity = vm.SelectedSaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                                if (Navigation.NavigationStack.Count > 0)
                                {
                                    await Navigation.PopToRootAsync();
                                }
                            }
                            else
                            {
                                App.SaleOrder = vm.SelectedSaleOrder;
                                App.SaleItemQuantity = vm.SelectedSaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                                await Navigation.PushAsync(new Ticket3Page());
                            }

                            break;

                        case "CHECKOUT":
                            // The payment page receives both the selected order and its order
                            // number.
                            await Navigation.PushAsync(new SelectPaymentMethodPage(vm.SelectedSaleOrder, vm.SelectedSaleOrder.OrderNumber));

                            break;
                        case "CLOSE":
                            // A non-supervisor only sees the alert, and App.SaleOrder was not
                            // reset for them above.
                            if (App.TerminalUser.IsSupervisor)
                            {
                                if (await DisplayAlert("Close the ticket?", "The ticket will be settled with coupon applied", "YES", "NO"))
                                {
                                    // After the coupon settlement the order list is reloaded so
                                    // the closed ticket's new state is shown.
                                    vm.ProcessCouponPayment(vm.SelectedSaleOrder);

                                    await vm.ExecuteLoadOrders();
                                }
                            }
                            else
                            {
                                await DisplayAlert("Unauthorized",
                                    "You MUST have supervisor's rights to process this command",
                                    "OK");
                            }
                            break;
                        case "CANCEL":

                            if (App.TerminalUser.IsSupervisor)
                            {
                                if (await DisplayAlert("ARE YOU SURE TO CANCEL THIS ORDER?",
                                    "All payment will be zero out and order cancelled",
                                    "YES, I AM SURE",
                                    "NO, ABORT COMMAND"))
                                {
                                    // The order is cancelled by Id first, and the items are
                                    // reloaded only after that completes.
                                    await vm.CancelPendingOrder(vm.SelectedSaleOrder.Id);
                                    await vm.OnLoadItems();
                                }
                            }
                            else
                            {
                                await DisplayAlert("Unauthorized",
                                    "You MUST have supervisor's rights to process this command",
                                    "OK");
                            }

                            break;
                    }

                    IsBusy = false;
                };
            }

            if (vm.DisplayAddTip == null)
            {
                vm.DisplayAddTip = async saleOrder =>
                {
                    if (await DisplayAlert("Add tips for this order? ", "", "YES", "NO"))
                    {
                        // Takes the first payment whose upper-cased method contains "BANK", so
                        // "Bank Card" matches. With no such payment, answering YES does nothing.
                        var bankPayment = saleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Contains("BANK"))
                            .FirstOrDefault();
                        if (bankPayment != null)
                        {
                            await Navigation.PushAsync(new AdjustTipsPage(bankPayment, saleOrder, ""));
                        }
                    }
                };
            }

            // Set before InitializeComponent so the XAML bindings resolve against vm as soon as
            // they are created.
            BindingContext = vm;

            InitializeComponent();

            // refreshTech exists only after InitializeComponent. The tap refreshes device users
            // and categories before techs and orders, and vm.IsBusy stays true across both.
            refreshTech.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
               {
                   vm.IsBusy = true;
                   await vm.RefreshDeviceUsersAndCategories();
                   await vm.RefreshTechsAndOrdersAsync();
                   vm.IsBusy = false;
               })
            });


            shoppingCart.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Ticket3Page());
                })
            });

            // GetAuthenticated is async void, so the constructor returns without waiting for its
            // delay or the passcode page.
            GetAuthenticated();
        }

        private async Task GotoCheckinListPage()
        {
            await Navigation.PushAsync(new CheckinListPage(false));
        }

        private async Task GotoTicketPage()
        {
            await Navigation.PushAsync(new Ticket3Page());
        }

        private async Task GoToSchedulerPage()
        {
            await Navigation.PushAsync(new SalonAppointmentWebViewPage());
        }

        private async Task GotoLogout()
        {
            // Acts only when authenticated, clearing the flag before the passcode page is shown
            // modally.
            if (App.TerminalAuthenticated)
            {
                App.TerminalAuthenticated = false;
                await Navigation.PushModalAsync(new PassCodePage());
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A null user or user name leaves the previous label text unchanged.
            if (App.TerminalUser != null)
            {
                if (App.TerminalUser.UserName != null)
                {
                    vm.TerminalUserName = " login user: " + App.TerminalUser.UserName?.ToUpper();
                }
            }



            // Runs on every appearance, including a return from a pushed page, so the lists are
            // reloaded each time.
            await vm.LoadOrdersAndTechsAsync();
        }


        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                // Waits 2000 ms before showing the passcode page modally; an authenticated
                // terminal skips both steps.
                await Task.Delay(2000);
                await Navigation.PushModalAsync(new PassCodePage());
            };
        }
    }
}
