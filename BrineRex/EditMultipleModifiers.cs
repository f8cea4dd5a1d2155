/*
 * Edits the modifiers on an existing sale order item. Each available modifier is wrapped with a
 * selection flag, and the flag starts on when its name matches one of the item's current
 * modifiers. The wrappers show as rows of labels and switches that the user flips by tapping a
 * row, by using the switches, or with the All and None toolbar items. An optional free-text entry
 * with a price adds one extra modifier. DONE collects the selection, replaces the item's
 * modifiers, reprices the item and pops to the root page.
 */
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace BrineRex
{
    class EditMultipleModifiers : BaseView
    {
        /// <summary>
        /// Raises PropertyChanged only when the flag really changes, so a row's switch follows
        /// changes made in code, such as SelectAll or a row tap.
        /// </summary>
        public class WrappedSelection<I> : INotifyPropertyChanged
        {
            public I Item { get; set; }
            bool isSelected = false;
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    if (isSelected != value)
                    {
                        isSelected = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }

                }
            }
            /// <summary>
            /// Starting with an empty delegate lets the setter raise the event even when nothing
            /// has subscribed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
        }

        /// <summary>
        /// One list row: the label binds to the wrapped item's Name and the switch binds to
        /// IsSelected, whose default two-way binding writes user toggles back to the wrapper.
        /// </summary>
        public class WrappedItemSelectionTemplate : ViewCell
        {
            public WrappedItemSelectionTemplate()
            {
                var label = new Label { FontSize = 20 };
                label.SetBinding(Label.TextProperty, "Item.Name");

                var aSwitch = new Switch { WidthRequest = 100 };
                if (Device.RuntimePlatform == "UWP")
                    aSwitch.HeightRequest = 20;
                else
                    aSwitch.HeightRequest = 50;
                aSwitch.SetBinding(Switch.IsToggledProperty, "IsSelected");

                var layout = new RelativeLayout();
                // The label and switch split the row width; on a 400-wide row the label spans 340
                // from x=5, and the switch starts at x=345 and is 50 wide.
                layout.Children.Add(label,
                   Constraint.Constant(5),
                   Constraint.Constant(10),
                   Constraint.RelativeToParent(p => p.Width - 60),
                   Constraint.RelativeToParent(p => p.Height));

                layout.Children.Add(aSwitch,
                  Constraint.RelativeToParent(p => p.Width - 55),
                  Constraint.Constant(5),
                  Constraint.Constant(50),
                  Constraint.RelativeToParent(p => p.Height));

                View = layout;
            }
        }

        public List<WrappedSelection<ModifierDto>> WrappedItems = new List<WrappedSelection<ModifierDto>>();
        Command AddProductToTicket { get; set; }
        ProductDto _product;
        SaleOrderItemDto _saleOrderItem;
        ProviderDto _provider;
        Switch _printSwitch;
        public IEloPaypointService eloPaypoint = DependencyService.Get<IEloPaypointService>();
        Entry xtraModifier;
        Entry xtraModifierPrice;
        readonly string _seatLocation;
        bool isKitchenPrint = false;

        public EditMultipleModifiers(List<ModifierDto> items, SaleOrderItemDto saleOrderItem, ProductDto product, string seat = null, ProviderDto providerDto = null)
        {
            _product = product;
            _saleOrderItem = saleOrderItem;
            _provider = providerDto;
            _seatLocation = seat;
            AddProductToTicket = new Command(OnUpdateSaleItemToTicket, CanAddProductToTicket);
            // The selection list is rebuilt from the given modifiers, so the caller's list of
            // ModifierDto objects is not changed by toggling.
            WrappedItems = items.Select(item => new WrappedSelection<ModifierDto>() { Item = item, IsSelected = false }).ToList();

            // Matching is by Name only; with duplicate names, only the first wrapper is switched
            // on. Current modifiers with no matching wrapper are not shown and are dropped on
            // save, because the save clears the item's modifiers.
            foreach (ModifierDto modifierSelectedItem in saleOrderItem.Modifiers)
            {
                var foundModifierItem = WrappedItems.Where(x => x.Item.Name == modifierSelectedItem.Name).FirstOrDefault();
                if (foundModifierItem != null)
                {
                    foundModifierItem.IsSelected = true;
                }
            }

            var listitems = new ListView() { ItemsSource = WrappedItems, ItemTemplate = new DataTemplate(typeof(WrappedItemSelectionTemplate)) };
            ListView list = listitems;

            list.RowHeight = 60;
            list.VerticalOptions = LayoutOptions.StartAndExpand;
            // A tap flips the row's flag and clears the selection so the same row can be tapped
            // again; clearing fires ItemSelected again with null, which the guard ignores.
            list.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                var item = (WrappedSelection<ModifierDto>)e.SelectedItem;
                item.IsSelected = !item.IsSelected;
                ((ListView)sender).SelectedItem = null;
            };

            var mainLayout = new StackLayout();
            _printSwitch = new Switch { HorizontalOptions = LayoutOptions.Start, Scale = 1.5 };
            _printSwitch.Toggled += _printSwitch_Toggled;
            var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };
            stackLayout.Children.Add(new Label { Text = "KITCHEN PRINT NOT REQUIRED: ", HorizontalOptions = LayoutOptions.End, VerticalTextAlignment = TextAlignment.Center });

            // The kitchen-print switch is added only for restaurant business types; elsewhere
            // isKitchenPrint stays false.
            if (App.BusinessType.Contains("Restaurant"))
            {
                stackLayout.Children.Add(_printSwitch);
                mainLayout.Children.Add(stackLayout);
            }

            mainLayout.Children.Add(new Button { Text = " DONE ", Command = AddProductToTicket, FontSize = 25, WidthRequest = 300, HorizontalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.LightSeaGreen, TextColor = Color.White });

            xtraModifier = new Entry
            {
                HeightRequest = 60,
                FontSize = 20,
                BackgroundColor = Color.LightYellow,
                TextColor = Color.Black,
                Placeholder = "Free text option                     ",
                HorizontalOptions = LayoutOptions.StartAndExpand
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

            var xtraLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            xtraLayout.Children.Add(xtraModifier);
            xtraLayout.Children.Add(xtraModifierPrice);
            mainLayout.Children.Add(xtraLayout);

            mainLayout.Children.Add(list);

            Frame frame = new Frame() { Content = mainLayout };
            this.Content = frame;

            ToolbarItems.Add(new ToolbarItem("All ", null, SelectAll, order: ToolbarItemOrder.Primary, priority: 0));
            ToolbarItems.Add(new ToolbarItem(" None", null, SelectNone, order: ToolbarItemOrder.Primary, priority: 0));
        }

        /// <summary>
        /// Mirrors the switch state into isKitchenPrint, which is read when the item is saved.
        /// </summary>
        void _printSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (_printSwitch.IsToggled)
            {
                isKitchenPrint = true;
                return;
            }

            isKitchenPrint = false;
        }
        void SelectAll()
        {
            foreach (var viewItem in WrappedItems)
            {
                viewItem.IsSelected = true;
            }
        }
        void SelectNone()
        {
            foreach (var viewItem in WrappedItems)
            {
                viewItem.IsSelected = false;
            }
        }

        /// <summary>
        /// Controls whether DONE can run: a nonzero pre-authorised amount caps the order. With a
        /// pre-auth of 50, a balance due of 45 and a product price of 10, the total of 55 exceeds
        /// the cap, so the command is disabled. A pre-auth of zero means no cap.
        /// </summary>
        bool CanAddProductToTicket(object arg)
        {
            if (App.SaleOrder.PreAuthAmount != 0 && App.SaleOrder.PreAuthAmount < (App.SaleOrder.BalanceDue + _product.Price))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the final selection, adding the free-text modifier when text was entered, and a
        /// display name with one " *" line per modifier before saving.
        /// </summary>
        void OnUpdateSaleItemToTicket(object arg)
        {
            string productName = _product.Name;
            var optionSelection = GetSelection();
            if (!string.IsNullOrEmpty(xtraModifier.Text))
            {
                decimal result = 0M;
                // An empty or unparseable price leaves result at 0, so the free-text option is
                // added free.
                decimal.TryParse(xtraModifierPrice.Text, out result);
                optionSelection.Add(new ModifierDto
                {
                    Note = xtraModifier.Text?.ToUpper(),
                    Price = result
                });
            }

            foreach (var modifier in optionSelection)
            {
                productName = productName + Environment.NewLine + " *" + modifier.Name;
            }

            AddProductToSaleOrder(productName, optionSelection);
        }

        /// <summary>
        /// Replaces the item's modifiers outright rather than merging them, so anything deselected
        /// is removed.
        /// </summary>
        internal async void AddProductToSaleOrder(string name, List<ModifierDto> optionSelection)
        {
            _saleOrderItem.Modifiers.Clear();
            foreach (var modifier in optionSelection)
            {
                _saleOrderItem.Modifiers.Add(modifier);
            }

            // The unit price is the product's base price plus every selected modifier price; for
            // example, 8.00 with modifiers of 1.50 and 0.50 gives 10.00. The undiscounted price is
            // set the same way.
            _saleOrderItem.UnitPrice = _product.Price + optionSelection.Sum(x=> x.Price);
            _saleOrderItem.UnitPriceBeforeDiscount = _product.Price + optionSelection.Sum(x => x.Price);
            // Runs after both prices are set, so the derived values use the new prices.
            _saleOrderItem.ComputeValues();
            // "Kitchen print not required" marks the item as printed; an item already printed stays so.
            _saleOrderItem.ServicePrinted |= isKitchenPrint;

            // Recounts the badge quantity over all items in the order, not just this one.
            App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);

            // pop the modifiers page now
            if (Navigation.NavigationStack.Count > 0)
            {
                // Returns to the root page rather than just the previous one.
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Returns a new list in wrapper order, so callers can append to it without touching
        /// WrappedItems.
        /// </summary>
        public List<ModifierDto> GetSelection()
        {
            var items = WrappedItems
                .Where(item => item.IsSelected)
                .Select(wrappedItem => wrappedItem.Item)
                .ToList();
            return items;
        }


    }
}
