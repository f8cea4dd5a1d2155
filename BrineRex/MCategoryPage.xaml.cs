/*
 * Code-behind for a Xamarin.Forms page that shows menu categories for the current sale order and
 * turns requests raised by its view model into navigation, alerts and toasts. The constructor
 * binds a new view model, loads the XAML and adds three toolbar items: pending tickets, reload
 * menu and log out. It then asks for a passcode if the terminal is not authenticated, fills the
 * view model's callback properties, and attaches a tap handler to the ticket button. Each time the
 * page appears, OnAppearing refreshes the cart, customer label, title and quantity from the shared
 * App.SaleOrder state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DLToolkit.Forms.Controls;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MCategoryPage : ContentPage
    {
        private IDeviceInfo deviceInfo;
        private MCategoryViewModel vm;

        public MCategoryPage()
        {

            deviceInfo = DependencyService.Get<IDeviceInfo>();
            vm = new MCategoryViewModel();
            // The view model is bound before InitializeComponent, so XAML bindings resolve against
            // it as soon as they are created.
            this.BindingContext = vm;


            InitializeComponent();

            this.ToolbarItems.Add(new ToolbarItem("Pending ", null, async () =>
            {
                await GotoPendingTickets();
            }, ToolbarItemOrder.Primary));

            this.ToolbarItems.Add(new ToolbarItem("Menu ", null, async () =>
            {
                await GotoReloadMenu();
            }, ToolbarItemOrder.Primary));

            this.ToolbarItems.Add(new ToolbarItem("Out ", null, async () =>
            {
                await Logout();
            }, ToolbarItemOrder.Primary));


            // GetAuthenticated is async void and not awaited, so the constructor carries on while
            // the passcode modal is being pushed.
            GetAuthenticated();
            ActionCmdInit();
            // GestureInit must run after InitializeComponent because it uses ticketBtn, which
            // exists only once the XAML is loaded.
            GestureInit();
        }


        private async Task GotoReloadMenu()
        {
            // reload makes the categories reload even when they are already loaded.
            await vm.OnLoadCategoriesAsync(reload: true);
        }

        private async Task ClearTerm()
        {
            await vm.paymentService.ClearMessage();
        }

        /// <summary>
        /// Each callback is assigned only when the view model's property is still null, so a
        /// handler that is already set is kept.
        /// </summary>
        protected void ActionCmdInit()
        {
            if (vm.ShowQuantity == null)
            {
                // ShowQuantity is given a handler that does nothing.
                vm.ShowQuantity = qty =>
                {
                };
            }

            if (vm.OpenModifier == null)
            {
                vm.OpenModifier = async (item) =>
                {
                    await OpenItemModify(item);
                };
            }

            if (vm.OpenAddOnGroupAction == null)
            {
                vm.OpenAddOnGroupAction = async (saleOrderItem) =>
                {
                    await Navigation.PushModalAsync(new AddonPage(saleOrderItem));
                };
            }

            if (vm.DisplayTrans == null)
            {
                vm.DisplayTrans = async (trans) =>
                {
                    var sb1 = string.Empty;
                    sb1 += "Trans No: " + trans.RefNum + "\n";
                    sb1 += "Card Type: " + trans.CardType + "\n";
                    // The card line shows BogusAccountNum after four asterisks.
                    sb1 += "Card No: ****" + trans.BogusAccountNum + "\n";

                    decimal dd = 0;
                    // ApprovedAmount is a string in cents, and a failed parse leaves it at 0; for
                    // example "1250" becomes 12.50 and is shown in the current culture's currency
                    // format. TipAmount is formatted as currency without dividing by 100.
                    decimal.TryParse(trans.ApprovedAmount, out dd);
                    sb1 += string.Format("Approved Amount: {0:c}\n", dd / 100);
                    sb1 += string.Format("Tip: {0:c}\n", trans.TipAmount);
                    sb1 += string.Format("Cash back: {0}\n", trans.CashBackAmount);
                    sb1 += string.Format("Non cash adj: {0}\n", trans.SurchargeAmount);
                    sb1 += string.Format("Auth Code: {0}\n", trans.AuthCode);
                    sb1 += string.Format("Message: {0}\n", trans.Message);
                    sb1 += string.Format("Ticket No: {0}\n", trans.ECRRefNum);
                    sb1 += string.Format("Timestamp: {0}\n", trans.Timestamp);


                    // DisplayAlert returns true when "VIEW MORE" is chosen and false for "DONE".
                    var yesno = await DisplayAlert("Transaction", sb1, "VIEW MORE", "DONE");
                    if (yesno)
                    {
                        int i = 0;
                        // The prompt allows at most 3 characters with a numeric keyboard. If it is
                        // cancelled or the input does not parse, i stays 0 and no transaction is
                        // loaded.
                        var result = await DisplayPromptAsync("TRANSACTION NUMBER", "Current transaction #: " + trans.RefNum, "OK", "CANCEL", "enter transaction # here", 3, Keyboard.Numeric);
                        int.TryParse(result, out i);
                        if (i > 0)
                        {
                            await vm.ViewTransactions(i.ToString());
                        }
                    }
                };
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (t) =>
                {
                    deviceInfo.ShortToast(t);
                };
            }

            if (vm.GoToListProductPage == null)
            {
                vm.GoToListProductPage = async (c) =>
                {
                    await Navigation.PushAsync(new ListProductPage(c));
                };
            }

            if (vm.DisplayLocalSavedTicket == null)
            {
                vm.DisplayLocalSavedTicket = async (d) =>
                {
                    await DisplayAlert("Ticket Information", d, "DONE");
                };
            }
        }


        private async Task CheckGiftCard()
        {
            await Navigation.PushAsync(new GiftCardBalancePage());
        }


        private async Task GotoPendingTickets()
        {
            await Navigation.PushAsync(new Checkout2Page());
        }


        private async Task GotoSaleReport()
        {
            // The sale report page is wrapped in a passcode page and given the role string
            // "Controller".
            await Navigation.PushAsync(new RolePassCodePage(new SaleReportPage(), "Controller"));
        }


        protected void GestureInit()
        {
            ticketBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // IsBusy stays true until the push of the ticket page completes.
                    IsBusy = true;
                    await Navigation.PushAsync(new MTicketPage());
                    IsBusy = false;

                })
            });
        }



        private async Task GotoTechAccount(ProviderDto provider)
        {
            await Navigation.PushAsync(new ProviderReportPassCodePage(provider));
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The payment message is cleared only for the Pax AR series terminal type, and the
            // call is not awaited.
            if (App.TerminalType == BrineRex.Payment.PaymentTerminalType.Pax_AR_Series)
            {
                vm.paymentService.ClearMessage();
            }


            vm.UpdateCart();
            var tbl = new TableDto();
            if (App.SaleOrder != null && !string.IsNullOrEmpty(App.SaleOrder.TableName))
            {
                // FirstOrDefault returns null when no table matches both the Id and the Name.
                tbl = vm.TableList.Where(x => x.Id == App.SaleOrder.TableId && x.Name == App.SaleOrder.TableName).FirstOrDefault();
            }
            // The "#0" format always prints at least one digit. For example, a short order number
            // of 7 with table "T4" and an empty customer name gives "7 T4  ".
            vm.CustomerName = string.Format("{0:#0} {1}  {2}", App.SaleOrder.ShortOrderNumber, App.SaleOrder.TableName, App.SaleOrder.CustomerFullName);

            // The title takes the server order number first, then a positive local id, and
            // otherwise "New Ticket".
            if (!string.IsNullOrEmpty(App.SaleOrder.OrderNumber))
            {
                vm.Title = "#" + App.SaleOrder.OrderNumber;
            }
            else if (App.SaleOrder.LocalId > 0)
            {
                vm.Title = string.Format("#{0}", App.SaleOrder.LocalId);
            }
            else
            {
                vm.Title = "New Ticket";
            }

            vm.TicketQnty = App.SaleItemQuantity;
        }


        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                await Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }


        private async Task GotoTicketPage()
        {
            // The ticket page is pushed only when the navigation stack already holds at least one
            // page.
            if (Navigation.NavigationStack.Any())
                await Navigation.PushAsync(new Ticket3Page());
        }


        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                // Logout goes ahead when the cart is empty, when the user is a supervisor, or when
                // autoLogout is set. It clears the authenticated flag and then shows the passcode
                // modal. Nothing happens if the terminal is not authenticated.
                if (!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor || autoLogout)
                {
                    App.TerminalAuthenticated = false;
                    await Navigation.PushModalAsync(new PassCodePage(), true);
                }
                else
                {
                    await DisplayAlert("Unable To Logout", "Please submit or clear the ticket/order.", "OK");
                }
            }
        }



        private async Task DisplayTrans(string transno = "")
        {
            await vm.ViewTransactions(transno);


        }

        private async Task OpenItemModify(SaleOrderItemDto item)
        {

            // Loading the product fills vm._listItemDto and vm._productDto, which the checks below
            // read.
            await vm.ExecuteLoadProductById(item.ProductId);

            var modifiers = new List<ModifierDto>();
            // When a list item was loaded, the add-on page opens modally and the modifier lookup
            // is skipped.
            if (vm._listItemDto != null)
            {
                await Navigation.PushModalAsync(new AddonPage(item));
                return;
            }

            // Modifiers are fetched only when the product has a positive first category id.
            // Otherwise the list stays empty and no page opens.
            if (vm._productDto != null && vm._productDto.FirstCategoryId > 0)
            {

                modifiers = await vm.GetModifiersByCategoryById(vm._productDto.FirstCategoryId);
            }

            if (modifiers.Any())
            {

                // The title falls back to an empty string when the product name is null.
                var page = new EditMultipleModifiers(modifiers, item, vm._productDto, item.Location, null) { Title = vm._productDto.Name ?? "" };
                await Navigation.PushAsync(page);
            }
        }



    }
}
