/*
 * A Xamarin.Forms page for editing a sale order ticket. The constructor builds a
 * TicketEditViewModel from the given order, adds toolbar navigation, hooks the view model's
 * callbacks and binds it. The price, discount and (in some business types) quantity entries need a
 * supervisor. When a non-supervisor focuses one of them, the current user is saved in _currentUser
 * and a forced logout opens PassCodePage. The Completed handlers later put the saved user back
 * into App.TerminalUser. Tapping a ticket line lets the user assign a technician to it.
 */
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using BrineRex.Helpers;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketEditPage : ContentPage
    {
        #region Private variables: 

        /// <summary>
        /// Null when the page was given no order; the constructor and OnAppearing check for this
        /// before using it.
        /// </summary>
        private TicketEditViewModel vm;
        private IDeviceInfo deviceInfo;

        /// <summary>
        /// The price read when a supervisor focuses a price entry. A later percentage is applied to
        /// it, and it is reset to zero once editing completes.
        /// </summary>
        private decimal _currentPrice;

        private SaleOrderDto _saleOrder;
        /// <summary>
        /// The non-supervisor user who was active when a supervisor-only field was focused. The
        /// Completed handlers set App.TerminalUser back to this value and then clear it.
        /// </summary>
        private DeviceUserDto _currentUser;

        #endregion
        #region Page constructor
        public TicketEditPage(SaleOrderDto _saleOrder)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            InitializeComponent();

            var autoLogout = false;

            // A null order gives no view model; InitializeActions is then skipped, while the
            // binding still runs after this.
            if (_saleOrder == null)
            {
                // Without an order there is nothing to edit, so the page starts popping itself. A
                // constructor cannot await, so the task is stored instead.
                GoToPrevPageTask = GotoPrevPage();
            }
            else
            {
                vm = new TicketEditViewModel(_saleOrder, autoLogout);
            }

            // All three items go to the secondary (overflow) menu, and each one awaits its
            // navigation helper.
            ToolbarItems.Add(new ToolbarItem("Home ", null, async () =>
            {
                await GotoRootPage();
            }, ToolbarItemOrder.Secondary));

            ToolbarItems.Add(new ToolbarItem("Back ", null, async () =>
            {
                await GotoPrevPage();
            }, ToolbarItemOrder.Secondary));

            ToolbarItems.Add(new ToolbarItem("Log out ", null, async () =>
            {
                await GotoLogout();
            }, ToolbarItemOrder.Secondary));

            if (vm != null)
                InitializeActions();

            BindingContext = vm;
        }

        #endregion

        #region View Model Command Action Implementations: 

        /// <summary>
        /// Each callback is assigned only while it is still null, so a handler the view model
        /// already has is kept. Notifications become short toasts, a ticket message shows an alert
        /// and then returns to the root page, and ReturnToPrevPage pops this page.
        /// </summary>
        private void InitializeActions()
        {
            if (vm.DisplayNotification == null)
                vm.DisplayNotification = (s) =>
                {
                    deviceInfo.ShortToast(s);
                };

            if (vm.DisplayTicketMessage == null)
                vm.DisplayTicketMessage = async (s) =>
                {
                    await DisplayAlert("Ticket Information", s, "DONE");

                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync();
                    }
                };

            if (vm.ReturnToPrevPage == null)
                vm.ReturnToPrevPage = async () =>
                {
                    await Navigation.PopAsync();
                };
        }


        #endregion

        #region Private methods: 

        private Task GoToPrevPageTask { get; set; }
        private async Task GotoPrevPage()
        {
            await Navigation.PopAsync();
        }

        private async Task GotoRootPage()
        {
            if (Navigation.NavigationStack.Any())
            {
                await Navigation.PopToRootAsync();
            }
        }

        private async Task GotoLogout()
        {
            await Logout();
        }

        /// <summary>
        /// Does nothing unless the terminal is authenticated. Logout goes ahead when the cart is
        /// empty, the user is a supervisor, or autoLogout forces it. For example, a non-supervisor
        /// with two items and autoLogout false only sees the alert. The forced path is how
        /// supervisor-only fields switch users through the modal PassCodePage.
        /// </summary>
        private async Task Logout(bool autoLogout = false)
        {
            if (App.TerminalAuthenticated)
            {
                if ((!vm.SaleOrderItems.Any() || App.TerminalUser.IsSupervisor) || autoLogout)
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

        #endregion Private methods

        #region Private methods: 

        protected override void OnAppearing()
        {
            if (vm == null)
            {
                base.OnAppearing();
                return;
            }

            // Reloads the cart and the notes from the order. It then re-evaluates the submit
            // command so its enabled state matches the refreshed cart.
            vm.UpdateCart();
            vm.OrderNotes = vm._saleOrder.Notes;
            vm.SubmitOrderAndCheckoutCommand.ChangeCanExecute();

            base.OnAppearing();
        }

        #endregion Private methods

        /// <summary>
        /// Loads the providers and offers them in an action sheet. The text before the first '.' of
        /// the chosen entry is read as the provider id; for example, "12.Name" gives id 12. A
        /// provider that matches is copied onto the selected line. The ticket is refreshed whether
        /// or not anything was chosen.
        /// </summary>
        private async Task SelectProvider()
        {
            await vm.ExecuteLoadProviders();

            var menu = vm.GetProviderArray();

            if (!menu.Any())
            {
                await DisplayAlert("No checked in technician found", "", "OK");
                return;
            }

            var action = await DisplayActionSheet("Please select tech: ", "CANCEL", null, menu);

            if (!string.IsNullOrEmpty(action) && !action.Equals("CANCEL"))
            {
                var providerId = action.Split('.').ToArray();
                vm.SelectedProvider = vm.ProviderList.Where(x => x.Id == long.Parse(providerId[0])).FirstOrDefault();

                if (vm.SelectedProvider != null)
                {
                    vm.SelectedSaleOrderItem.ProviderId = vm.SelectedProvider.Id;
                    vm.SelectedSaleOrderItem.ProviderName = vm.SelectedProvider.Name;
                }
            }

            vm.OnRefreshTicket();
        }

        /// <summary>
        /// For a non-supervisor, shows a toast, remembers the user and forces logout. For a
        /// supervisor, strips "$" so the bare number can be edited and records it as the base
        /// price, unless the text already holds a percentage.
        /// </summary>
        async void Price_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                var msg = "SUPERVISOR's permission required";
                deviceInfo.LongToast(msg);

                _currentUser = App.TerminalUser;

                await Logout(true);
            }
            else
            {
                Entry entry = (Entry)sender;

                //1. Remove symbol $ to get the current entry number
                var finalResult = entry.Text.Replace("$", "");
                entry.Text = finalResult;

                //2. Assign current price
                if (!finalResult.Contains("%"))
                {
                    // If parsing fails, TryParse leaves _currentPrice at zero.
                    decimal.TryParse(finalResult, out _currentPrice);
                }
            }
        }

        void Price_Completed(object sender, EventArgs e)
        {
            // Non-supervisors leave without the items being updated, and any saved user stays
            // saved.
            if (!App.TerminalUser.IsSupervisor)
            {
                return;
            }
            else
            {
                Entry entry = (Entry)sender;

                // A trailing-percent entry is a discount off the price captured on focus. For
                // example, a price of 40 with "25%" gives 40 × (1 − 0.25) = 30.
                if (entry.Text.Contains("%"))
                {
                    var result = entry.Text.Replace("%", "");
                    decimal.TryParse(result, out decimal percentage);
                    var calcAmount = (_currentPrice * (1 - percentage / 100));
                    entry.Text = calcAmount.ToString();
                }

                // Pushes the edited value into the sale order items before the base price is
                // reset.
                vm.UpdateSaleOrderItems();

                //2. Reset and clear variable
                _currentPrice = new decimal();

                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }

            };
        }
        
        async void DiscountEntry_Focused(object sender, FocusEventArgs e)
        {
            if (!App.TerminalUser.IsSupervisor)
            {
                var msg = "SUPERVISOR's permission required";
                deviceInfo.LongToast(msg);

                _currentUser = App.TerminalUser;

                await Logout(true);
            }
        }

        void DiscountEntry_Completed(object sender, EventArgs e)
        {
            // An emptied discount field counts as "0", so applying it clears the discount.
            if (string.IsNullOrEmpty(DiscountEntry.Text))
            {
                DiscountEntry.Text = "0";
            }

            // Only a supervisor applies the discount. Otherwise the text stays but has no effect.
            if(App.TerminalUser.IsSupervisor)
            {
                vm.ApplyDiscount();

                if (_currentUser != null)
                {
                    App.TerminalUser = _currentUser;
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// The action sheet offers only "SELECT TECH". When it is picked, SelectProvider also
        /// refreshes, so the ticket refreshes twice.
        /// </summary>
        async void TicketListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var itemSelected = (SaleOrderItemDto)e.Item;

            string actionSheet_Result = await DisplayActionSheet("Please select an action:", "CANCEL", null, "SELECT TECH");

            if (actionSheet_Result == "SELECT TECH")
            {
                await SelectProvider();
            }

            vm.OnRefreshTicket();
        }

        async void Quantity_Focused(object sender, FocusEventArgs e)
        {
            // Quantity is gated only for business types containing "CashRestrict". A line whose
            // KitchenNameNotes contain "✓" needs a supervisor. With no selected line, the user is
            // told to tap the item's name first.
            if(App.BusinessType.Contains("CashRestrict"))
            {
                if (vm.SelectedSaleOrderItem != null)
                {
                    if (!App.TerminalUser.IsSupervisor && vm.SelectedSaleOrderItem.KitchenNameNotes.Contains("✓"))
                    {
                        var msg = "SUPERV ISOR's permission required";
                        deviceInfo.LongToast(msg);

                        _currentUser = App.TerminalUser;

                        await Logout(true);
                    }
                }
                else
                {
                     await DisplayAlert("Please tap on item's name to confirm before edit quantity", "", "OK");
                }

            }
        }

    }
}
