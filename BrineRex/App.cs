/*
 * Two screens of a point-of-sale app live here. SearchPaymentViewModel looks up a payment by
 * transaction number, card number and optional auth code through PrinozoApi. It passes a found
 * payment to the GoToAdustTipPage delegate, or shows a toast. SelectMultipleOptionPage<T> lists
 * items as rows with switches and adds a free-text option with a price. On DONE it turns the
 * selection into a SaleOrderItemDto, appends it to App.SaleOrder, sends it to one customer display
 * and navigates back. Both rely on shared static state on App, such as SaleOrder, BusinessType and
 * the display flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

using Xamarin.Essentials;
using Plugin.SimpleAudioPlayer;
using System.Xml.Serialization;
using Newtonsoft.Json;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System.Collections;
using Autofac;

namespace BrineRex
{
    internal class SearchPaymentViewModel : BaseViewModel
    {
        private IDeviceInfo deviceInfo;
        #region ctro
        public SearchPaymentViewModel()
        {
            Title = "ADJUST TIPS";
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            // The command's enabled state comes from CanSearchPayment and is re-checked each time
            // one of the three input properties changes.
            SearchPaymentCommand = new Command(OnSearchPayment, CanSearchPayment);
        }

        bool CanSearchPayment(object arg)
        {
            // Because && binds tighter than ||, this reads as (TransNo and CardNo both filled) or
            // AuthCode filled. For example, only AuthCode "123" enables the search, while TransNo
            // "55" alone does not.
            return !string.IsNullOrEmpty(TransNo) && !string.IsNullOrEmpty(CardNo) || !string.IsNullOrEmpty(AuthCode);
        }

        public Action<PaymentDto> GoToAdustTipPage;

        async void OnSearchPayment(object obj)
        {
            var p = await ExecuteGetPayment(TransNo, CardNo, AuthCode);
            // A PaymentId of zero or less counts as not found, so the caller only navigates for a
            // real payment id.
            if (p.PaymentId > 0)
            {
                GoToAdustTipPage(p);
            }
            else
            {
                deviceInfo.ShortToast("Payment not found");
            }
        }

        public Command SearchPaymentCommand { get; private set; }

        string transNo;
        public string TransNo
        {
            get { return transNo; }
            set
            {
                // Each setter calls ChangeCanExecute after storing the value, so bound buttons
                // enable or disable as the user types.
                SetProperty(ref transNo, value);
                SearchPaymentCommand.ChangeCanExecute();
            }
        }

        string cardNo;
        public string CardNo
        {
            get { return cardNo; }
            set
            {
                SetProperty(ref cardNo, value);
                SearchPaymentCommand.ChangeCanExecute();
            }
        }

        string authCode;
        public string AuthCode
        {
            get { return authCode; }
            set
            {
                SetProperty(ref authCode, value);
                SearchPaymentCommand.ChangeCanExecute();
            }
        }
        #endregion

        #region APICalls
        public async Task<PaymentDto> ExecuteGetPaymentById(long paymentId)
        {
            // IsBusy brackets the request so the UI can show progress while the call is awaited.
            IsBusy = true;
            var api = new PrinozoApi<PaymentDto>();
            var payment = await api.GetAsync($"Payments?paymentId={paymentId}");
            IsBusy = false;
            return payment;
        }

        public async Task<PaymentDto> ExecuteGetPayment(string transNo, string cardNo, string authCode)
        {
            IsBusy = true;
            var api = new PrinozoApi<PaymentDto>();
            PaymentDto payment = new PaymentDto();
            // The auth code is added to the query only when present; otherwise the search uses
            // only transno and cardno. The values are concatenated straight into the query string.
            if (!string.IsNullOrEmpty(authCode))
            {
                payment = await api.GetAsync("Payments?transno=" + transNo + "&cardno=" + cardNo + "&authcode=" + authCode);
            }
            else
            {
                payment = await api.GetAsync("Payments?transno=" + transNo + "&cardno=" + cardNo);
            }
            IsBusy = false;
            return payment;
        }


        #endregion
    }

    public class SelectMultipleOptionPage<T> : BaseView
    {
        #region AppMembers
        private ProductDto _product;
        private ProviderDto _provider;
        private Switch _printSwitch;
        public IEloPaypointService eloPaypoint;
        Entry xtraModifier;
        Entry xtraModifierPrice;
        public List<WrappedSelection<T>> WrappedItems = new List<WrappedSelection<T>>();
        readonly string _seatLocation;
        private IDeviceInfo deviceInfo;
        bool isKitchenPrint;
        #endregion

        #region Constructor
        public SelectMultipleOptionPage(List<T> items, ProductDto product, string seat = null, ProviderDto providerDto = null)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            _product = product;
            _provider = providerDto;
            _seatLocation = seat;
            AddProductToTicket = new Command(OnAddProductToTicket, CanAddProductToTicket);
            // Every item starts unselected; the wrapper carries the selection flag so T itself
            // needs no such property.
            WrappedItems = items.Select(item => new WrappedSelection<T> { Item = item, IsSelected = false }).ToList();
            var listView = new ListView
            {
                ItemsSource = WrappedItems,
                ItemTemplate = new DataTemplate(typeof(WrappedItemSelectionTemplate)),
                RowHeight = 60,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            listView.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem below fires ItemSelected again with null, which this early
                // return ignores.
                if (e.SelectedItem == null) return;

                var wrapped = (WrappedSelection<T>)e.SelectedItem;
                // A tap flips the row's flag instead of relying on the list's own selection.
                // Resetting SelectedItem lets the same row be tapped again to undo it.
                wrapped.IsSelected = !wrapped.IsSelected;
                ((ListView)sender).SelectedItem = null; // de-select listview item
            };

            StackLayout mainLayout = new StackLayout();     
            this._printSwitch = new Switch()
            {
                HorizontalOptions = LayoutOptions.Start,
                Scale = 1.5
            };
            this._printSwitch.Toggled += _printSwitch_Toggled;
            StackLayout swStack = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand };
            swStack.Children.Add(new Label { Text = "KITCHEN PRINT NOT REQUIRED: ", HorizontalOptions = LayoutOptions.End, VerticalTextAlignment = TextAlignment.Center });
            // The kitchen-print switch is shown only for restaurant business types; elsewhere
            // isKitchenPrint stays false.
            if (App.BusinessType.Contains("Restaurant"))
            {
                swStack.Children.Add(_printSwitch);
                mainLayout.Children.Add(swStack);               
            }
            mainLayout.Children.Add(new Button
            {
                Text = " DONE ",
                Command = AddProductToTicket,
                WidthRequest = 300,
                FontSize = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.LightSeaGreen,
                TextColor = Color.White
            });

            xtraModifier = new Entry
            {
                HeightRequest = 60,
                FontSize =20,
                BackgroundColor = Color.LightYellow,
                TextColor = Color.Black,
                Placeholder = "Free text option                     ",
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
           
            xtraModifierPrice = new Entry
            {
                HeightRequest = 60,
                BackgroundColor = Color.LightYellow,
                TextColor = Color.DarkRed,
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.End,
                Keyboard = Keyboard.Numeric,
                Placeholder = "$      ",
            };
            StackLayout XtraLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            XtraLayout.Children.Add(xtraModifier);
            XtraLayout.Children.Add(xtraModifierPrice);
            mainLayout.Children.Add(XtraLayout);
            // Build the page.
            mainLayout.Children.Add(listView);
            
            Content = new Frame { Content = mainLayout };

            // The secondary toolbar menu offers bulk selection through SelectAll and SelectNone.
            ToolbarItems.Add(new ToolbarItem("All ", null, SelectAll, ToolbarItemOrder.Secondary, 0));
            ToolbarItems.Add(new ToolbarItem(" None", null, SelectNone, ToolbarItemOrder.Secondary, 0));

            // This is started from the constructor without being awaited, so the page is built
            // before the quantity alert appears.
            GetCurrentProductQuantity(_product);
        }

        private async void GetCurrentProductQuantity(ProductDto p)
        {
            // Stock is only looked up for inventory products. The product is fetched again by id
            // so the alert shows the server's current QOH rather than the passed-in copy.
            if (p.NonInventory == false)
            {
                var api = new PrinozoApi<ProductDto>();
                var prod = await api.GetAsync($"Products/{p.Id}");
                if (prod != null)
                {
                    await DisplayAlert($"Current Qty: {prod.QOH}", "", "OK");
                }
            }
        }

        private void _printSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (_printSwitch.IsToggled)
            {
                // The switch state is copied into isKitchenPrint, which later becomes the new
                // item's ServicePrinted value.
                isKitchenPrint = true;
            }
            else
                isKitchenPrint = false;
        }

        void SelectAll()
        {
            foreach (var item in WrappedItems)
                item.IsSelected = true;
        }

        void SelectNone()
        {
            foreach (var item in WrappedItems)
                item.IsSelected = false;
        }
        #endregion

        #region wrapper classes   
        public class WrappedSelection<I> : INotifyPropertyChanged
        {
            private bool isSelected;

            public I Item { get; set; }

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    // PropertyChanged is raised only on an actual change, so SelectAll on
                    // already-selected rows raises no events.
                    if (isSelected != value)
                    {
                        isSelected = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }

            /// <summary>
            /// The empty delegate means PropertyChanged is never null, so the setter can invoke it
            /// without a check.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
        }

        public class WrappedItemSelectionTemplate : ViewCell
        {
            public WrappedItemSelectionTemplate()
            {
                var nameLabel = new Label { FontSize = 20 };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Item.Name"));

                var toggle = new Switch { WidthRequest = 100 };
                if (Device.RuntimePlatform == "UWP")
                  toggle.HeightRequest = 20;
                else
                  toggle.HeightRequest = 50;

                // Switch.IsToggled binds both ways by default, so flipping a row's switch also
                // updates IsSelected.
                toggle.SetBinding(Switch.IsToggledProperty, "IsSelected");
                var grid = new RelativeLayout();
                // The label fills the row except the last 60 units, and the switch sits 55 units
                // from the right edge with a width of 50. For a 400-wide row, the label spans x 5
                // to 345 and the switch spans 345 to 395.
                grid.Children.Add(nameLabel, Constraint.Constant(5), Constraint.Constant(10), Constraint.RelativeToParent(p => p.Width - 60), Constraint.RelativeToParent(p => p.Height));

                grid.Children.Add(toggle, Constraint.RelativeToParent(p => p.Width - 55), Constraint.Constant(5), Constraint.Constant(50), Constraint.RelativeToParent(p => p.Height));

                View = grid; 
            }
        }

        #endregion 
        private Command AddProductToTicket { get; set; }

        private bool CanAddProductToTicket(object arg)
        {
            // Adding is refused when a pre-authorized amount exists and the new item would push
            // the balance past it. For example, with PreAuth 50, balance 45 and price 8, the total
            // is 53, which exceeds 50, so it returns false. A PreAuthAmount of 0 means no limit.
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < (App.SaleOrder.BalanceDue + _product.Price))
            {
                return false;
            }
            return true;
        }

        private void OnAddProductToTicket(object arg)
        {
            var productname = _product.Name;
            var optionSelection = GetSelection() as List<ModifierDto>;

            if (!string.IsNullOrEmpty(xtraModifier.Text))
            {
                // If the price text is empty or not a number, TryParse leaves p at 0, so the
                // free-text option is added free.
                decimal.TryParse(xtraModifierPrice.Text, out decimal p);
                optionSelection.Add(new ModifierDto { Note = xtraModifier.Text?.ToUpper(), Price = p });
            }
            foreach (var item in optionSelection)
            {
                productname += Environment.NewLine + " *" + item.Name;
            }
            AddProductToSaleOrder(productname, optionSelection);
        }

        internal async void AddProductToSaleOrder(string name, List<ModifierDto> optionSelection)
        {
            
            // Unit price is the product price plus every chosen modifier's price. For example, 10
            // plus modifiers of 1.50 and 0.50 gives 12. The pre-discount price starts equal to it.
            SaleOrderItemDto soi = new SaleOrderItemDto
            {
                Id = 0,
                ProductId = _product.Id,
                CreatedOn = DateTime.Now,
                Name = _product.Name,
                Quantity = 1,
                UnitPrice = _product.Price + optionSelection.Sum(x => x.Price),
                UnitPriceBeforeDiscount = _product.Price + optionSelection.Sum(x => x.Price),
                SaleTaxRate = _product.SaleTaxRate,
                StandardCost = _product.StandardCost,
                PrinterName = _product.PrinterName,
                ServicePrinted = isKitchenPrint,
                IsGiftCard = _product.IsGiftCard
            };
            // The seat and provider are optional, so their fields are set only when they were
            // given to the constructor.
            if (!string.IsNullOrEmpty(_seatLocation))
            {
                soi.Location = _seatLocation;
            }
            if (_provider != null)
            {
                soi.ProviderId = _provider.Id;
                soi.ProviderName = _provider.Name;
            }
            foreach (var item in optionSelection)
            {
                soi.Modifiers.Add(item);
            }
            // ComputeValues runs after the modifiers are attached and before the item is added and
            // its SubtotalBeforeTax is read for the displays.
            soi.ComputeValues();
            App.SaleOrder.SaleOrderItems.Add(soi);
            // SaleItemQuantity is the sum of quantities over all lines, not the number of lines.
            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);

            // send to eloPaypoint customer display
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay(soi.Name ?? "", $"{soi.SubtotalBeforeTax:c}+");
            }
            // send to the POS X display
            else if (App.UsePOSX)
            {
                VFDService.Print(soi.Name, $"{soi.SubtotalBeforeTax:c}+");
                var vdata = new VFDdata
                {
                    type = "text",
                    title = soi.Name ?? "",
                    content = $"{soi.SubtotalBeforeTax:c}"
                };
                VFDService.PrintViceLCD(vdata);
            }
            // send to the second customer display
            else
            {
                HPCFDService.PrintHPCDF(new HPCFDdata
                {
                    Name = soi.NameNotes,
                    Amount = soi.SubtotalBeforeTax,
                    ImageUrl = CFDEnum.ShoppingCart.ToString(),
                });
            }
            if (Navigation.NavigationStack.Count > 0)
            {
                if (App.StayInCategoryWhenDone)
                {
                    deviceInfo.ShortToast("item added to ticket");
                    // If options are displayed the Navigation Stack : list of categories > list of products > options.
                    // When an item is added the page is removed from the stack.
                    if (Navigation.NavigationStack.Count > 3)
                    {
                        Navigation.RemovePage(this);
                    }
                    await Navigation.PopAsync();
                }
                else
                {
                    // Without StayInCategoryWhenDone the user returns straight to the root page.
                    await Navigation.PopToRootAsync();
                }
            }
        }
        #region public
        public List<T> GetSelection()
        {
            // Selected items are returned in their original list order, and the result is empty
            // when nothing is selected.
            return WrappedItems.Where(item => item.IsSelected).Select(wrappedItem => wrappedItem.Item).ToList();
        }

        #endregion

    }
}
