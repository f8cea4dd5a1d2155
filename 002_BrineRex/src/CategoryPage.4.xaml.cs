using System;
using System.Collections.Generic;
using BrineRex.Assets;
using BrineRex.Data;
using BrineRex.Helpers;
using BrineRex.Helpers.Printing;
using BrineRex.Models;
using Xamarin.Forms;


namespace BrineRex
{
    public partial class CategoryPage : ContentPage
    {
        private readonly GRestClient_OfflineBackOffice _client;

        private EventHandler receiptUpdateEventHandler;
        private Action<IList<CartItem>> cartUpdatedAction;
        private EventHandler<CartItem> cartItemDeletedHandler;
        private EventHandler lineItemsChangedHandler;
        private EventHandler cartSaveHandler;

        private EventHandler pinEventHandler;

        private IList<CartItem> _cartItem;

        public CategoryPage(int catId, GRestClient_OfflineBackOffice client)
        {
            _client = client;
            InitializeComponent();
            LoadItemsByCategory(catId);
            InitializeHandlers();

            // Handlers are created by InitializeHandlers before this point; subscribing first
            // would attach null delegates and the receipt would never notify this page.
            Receipt.ItemAdded += receiptUpdateEventHandler;
            Receipt.ItemUpdated += receiptUpdateEventHandler;
            Receipt.ItemDeleted += cartItemDeletedHandler;
            Receipt.ChangeLineItems += lineItemsChangedHandler;
            Receipt.ItemsSaved += cartSaveHandler;
            Receipt.ItemListUpdated += cartUpdatedAction;
            Receipt.PinEntered += pinEventHandler;
            Receipt.Client = _client;
        }

        /// <summary>
        /// One template builds every receipt row, so each row's entries share the same page-level
        /// event handlers.
        /// </summary>
        private DataTemplate CreateCartItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(5) };
                // Column widths of 70 and 80 match each entry's WidthRequest so the name and notes
                // column takes the rest.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // StyleId values let the shared Completed, Focused and Unfocused handlers tell the
                // quantity and price entries apart.
                var quantity = new Entry
                {
                    StyleId = "Quantity",
                    BackgroundColor = Color.Silver,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Keyboard = Keyboard.Numeric,
                    ReturnType = ReturnType.Done,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 70
                };
                Grid.SetColumn(quantity, 0);
                quantity.Completed += Quantity_Completed;
                quantity.Focused += Quantity_Focused;
                quantity.Unfocused += Quantity_Unfocused;
                // The "#.#" format renders a quantity of 0 as an empty string and 2.5 as "2.5";
                // with TwoWay binding, whatever text the user leaves is converted back into
                // Quantity.
                quantity.SetBinding(Entry.TextProperty, "Quantity", BindingMode.TwoWay, stringFormat: "{0:#.#}");
                grid.Children.Add(quantity);

                var price = new Entry
                {
                    StyleId = "Price",
                    BackgroundColor = Color.Silver,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Keyboard = Keyboard.Default,
                    ReturnType = ReturnType.Done,
                    TextColor = Color.DarkRed,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 80
                };
                Grid.SetColumn(price, 1);
                price.Completed += Price_Completed;
                price.Focused += Price_Focused;
                price.Unfocused += Price_Unfocused;
                // The "c" format shows 3.5 as a currency string such as "$3.50" under a US
                // culture, so the text written back includes the currency symbol and must parse as
                // currency for UnitPrice to update.
                price.SetBinding(Entry.TextProperty, "UnitPrice", BindingMode.TwoWay, stringFormat: "{0:c}");
                grid.Children.Add(price);

                var notesLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(notesLayout, 2);

                var nameNotesLabel = new Label
                {
                    StyleId = "nameNotesLabel",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // KitchenNameNotes is shown in a read-only label, so the TwoWay mode never writes
                // anything back.
                nameNotesLabel.SetBinding(Label.TextProperty, "KitchenNameNotes", BindingMode.TwoWay);
                notesLayout.Children.Add(nameNotesLabel);
                grid.Children.Add(notesLayout);

                return new ViewCell { View = grid };
            });
        }
    }
}
