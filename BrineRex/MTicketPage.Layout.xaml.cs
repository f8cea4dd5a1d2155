/*
 * Builds the ticket screen in code as a framed pane holding a six-row grid: customer phone and
 * request entries, a header with the customer name, a scrollable item list, totals, discount with
 * total and amount due, and three checkout buttons. Every shown value comes from bindings to the
 * page's binding context. The three checkout buttons share one command and pass "CASH", "CARD" or
 * "OTHERS" as its parameter. A half-transparent "Please wait..." panel is layered over the pane
 * and is visible while IsBusy is true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Helpers;
using ImageCircle.Forms.Plugin.Abstractions;


namespace BrineRex
{
    public partial class MTicketPage : ContentPage
    {
        /// <summary>
        /// The mask behavior formats typed digits as "(XXX) XXX-XXXX", and losing focus calls
        /// CustomerPhoneEntry_Unfocused.
        /// </summary>
        private Entry CustomerPhoneEntry;
        private Entry OrderNotesEntry;
        private CircleImage carSelect;
        private CircleImage scrollUpTicket;
        private CircleImage resetTicket;
        private ScrollView ticketScrollView;
        private ListView ticketListView;
        /// <summary>
        /// Binds to DiscountPercentage; pressing Done calls DiscountEntry_Completed and gaining
        /// focus calls DiscountEntry_Focused.
        /// </summary>
        private Entry DiscountEntry;

        /// <summary>
        /// Assigns Content only at the end, so the page shows nothing until the whole tree is
        /// built; the busy panel is added after the pane so it draws on top.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(Page.TitleProperty, "Title");
            this.SetBinding(Page.IconProperty, "Icon");
            this.SetBinding(Page.IsBusyProperty, "IsBusy");

            var headerBlue = Color.FromHex("#1976D2");

            var rootGrid = new Grid();

            var frameGrid = new Grid();
            frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var paneGrid = new Grid { BackgroundColor = Color.FromHex("#D6D6D6") };
            Grid.SetRow(paneGrid, 1);
            Grid.SetColumn(paneGrid, 1);
            paneGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var ticketGrid = new Grid { Margin = new Thickness(5) };
            Grid.SetColumn(ticketGrid, 0);
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(72) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            // Customer phone, notes and car selection
            var customerStack = new StackLayout();
            Grid.SetColumn(customerStack, 0);

            var customerGrid = new Grid { Padding = new Thickness(0, 10, 0, 10) };
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            CustomerPhoneEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Numeric,
                Placeholder = "customer's phone",
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(CustomerPhoneEntry, 0);
            CustomerPhoneEntry.Unfocused += CustomerPhoneEntry_Unfocused;
            CustomerPhoneEntry.Behaviors.Add(new MaskedBehavior { Mask = "(XXX) XXX-XXXX" });
            customerGrid.Children.Add(CustomerPhoneEntry);

            OrderNotesEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Placeholder = "Customer request",
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(OrderNotesEntry, 1);
            OrderNotesEntry.SetBinding(Entry.TextProperty, "OrderNotes", BindingMode.TwoWay);
            customerGrid.Children.Add(OrderNotesEntry);

            carSelect = new CircleImage
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                Source = "car.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 40
            };
            Grid.SetColumn(carSelect, 2);
            customerGrid.Children.Add(carSelect);

            customerStack.Children.Add(customerGrid);
            ticketGrid.Children.Add(customerStack);

            // Header bar
            var headerGrid = new Grid { BackgroundColor = headerBlue };
            Grid.SetRow(headerGrid, 1);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            scrollUpTicket = new CircleImage
            {
                BackgroundColor = headerBlue,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "home.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 30
            };
            Grid.SetColumn(scrollUpTicket, 0);
            headerGrid.Children.Add(scrollUpTicket);

            var customerNameLabel = new Label
            {
                BackgroundColor = headerBlue,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(customerNameLabel, 1);
            customerNameLabel.SetBinding(Label.TextProperty, "CustomerName");
            headerGrid.Children.Add(customerNameLabel);

            resetTicket = new CircleImage
            {
                BackgroundColor = headerBlue,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "power_btn.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 30
            };
            Grid.SetColumn(resetTicket, 2);
            headerGrid.Children.Add(resetTicket);

            ticketGrid.Children.Add(headerGrid);

            // Order items
            ticketScrollView = new ScrollView { BackgroundColor = headerBlue };
            Grid.SetRow(ticketScrollView, 2);

            var ticketStack = new StackLayout();

            ticketListView = new ListView
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.Black,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.None
            };
            AbsoluteLayout.SetLayoutBounds(ticketListView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ticketListView, AbsoluteLayoutFlags.All);
            ticketListView.SetBinding(VisualElement.HeightRequestProperty, "ScrollViewHeight");
            ticketListView.ItemTapped += ticketListView_ItemTapped;
            ticketListView.SetBinding(ListView.ItemsSourceProperty, "SaleOrderItems");
            ticketListView.SetBinding(ListView.SelectedItemProperty, "SelectedSaleOrderItem", BindingMode.TwoWay);

            ticketListView.ItemTemplate = CreateTicketItemTemplate();

            ticketStack.Children.Add(ticketListView);
            ticketScrollView.Content = ticketStack;
            ticketGrid.Children.Add(ticketScrollView);

            // Totals
            var totalsGrid = new Grid
            {
                Padding = new Thickness(3),
                BackgroundColor = Color.FromHex("#03A9F4")
            };
            Grid.SetRow(totalsGrid, 3);
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var quantityCaption = new Label { FontSize = 15, Text = "Quantity: ", TextColor = Color.White };
            Grid.SetRow(quantityCaption, 0);
            Grid.SetColumn(quantityCaption, 0);
            totalsGrid.Children.Add(quantityCaption);

            var quantityLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            Grid.SetRow(quantityLabel, 0);
            Grid.SetColumn(quantityLabel, 1);
            quantityLabel.SetBinding(Label.TextProperty, "SaleOrderQuantity");
            totalsGrid.Children.Add(quantityLabel);

            var subTotalCaption = new Label { FontSize = 15, Text = "SubTotal: ", TextColor = Color.White };
            Grid.SetRow(subTotalCaption, 0);
            Grid.SetColumn(subTotalCaption, 3);
            totalsGrid.Children.Add(subTotalCaption);

            var subTotalLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            Grid.SetRow(subTotalLabel, 0);
            Grid.SetColumn(subTotalLabel, 4);
            subTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSubTotal", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(subTotalLabel);

            var salesTaxCaption = new Label { FontSize = 15, Text = "Sales Tax: ", TextColor = Color.White };
            Grid.SetRow(salesTaxCaption, 1);
            Grid.SetColumn(salesTaxCaption, 0);
            totalsGrid.Children.Add(salesTaxCaption);

            var salesTaxLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            Grid.SetRow(salesTaxLabel, 1);
            Grid.SetColumn(salesTaxLabel, 1);
            salesTaxLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSaleTax", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(salesTaxLabel);

            var gratuityCaption = new Label { FontSize = 16, Text = "Gratuity: ", TextColor = Color.White };
            Grid.SetRow(gratuityCaption, 1);
            Grid.SetColumn(gratuityCaption, 3);
            totalsGrid.Children.Add(gratuityCaption);

            var gratuityLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            Grid.SetRow(gratuityLabel, 1);
            Grid.SetColumn(gratuityLabel, 4);
            gratuityLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderServiceCharge", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(gratuityLabel);

            ticketGrid.Children.Add(totalsGrid);

            // Discount and amounts due
            var discountGrid = new Grid { BackgroundColor = headerBlue };
            Grid.SetRow(discountGrid, 4);

            var discountStack = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };

            var discountCaption = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Discount %",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            discountStack.Children.Add(discountCaption);

            DiscountEntry = new Entry
            {
                BackgroundColor = Color.Silver,
                FontAttributes = FontAttributes.Bold,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Keyboard = Keyboard.Numeric,
                ReturnType = ReturnType.Done,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 50
            };
            DiscountEntry.Completed += DiscountEntry_Completed;
            DiscountEntry.Focused += DiscountEntry_Focused;
            DiscountEntry.SetBinding(Entry.TextProperty, "DiscountPercentage");
            discountStack.Children.Add(DiscountEntry);

            var amountsStack = new StackLayout { Orientation = StackOrientation.Vertical };

            var grandTotalLabel = new Label
            {
                Margin = new Thickness(2),
                FontAttributes = FontAttributes.None,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Start,
                TextColor = Color.LightYellow
            };
            grandTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderGrandTotal", stringFormat: "Total: {0:c}"));
            amountsStack.Children.Add(grandTotalLabel);

            var balanceDueLabel = new Label
            {
                Margin = new Thickness(2),
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Yellow,
                VerticalTextAlignment = TextAlignment.Center
            };
            balanceDueLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderBalanceDue", stringFormat: "Due: {0:c}"));
            amountsStack.Children.Add(balanceDueLabel);

            discountStack.Children.Add(amountsStack);
            discountGrid.Children.Add(discountStack);
            ticketGrid.Children.Add(discountGrid);

            // Checkout buttons
            var checkoutGrid = new Grid { BackgroundColor = Color.WhiteSmoke };
            Grid.SetRow(checkoutGrid, 5);
            checkoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            checkoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            checkoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var cashButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.LightSeaGreen,
                CommandParameter = "CASH",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = " CASH ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(cashButton, 0);
            cashButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            checkoutGrid.Children.Add(cashButton);

            var cardButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.DarkOliveGreen,
                CommandParameter = "CARD",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = " CARD ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(cardButton, 1);
            cardButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            checkoutGrid.Children.Add(cardButton);

            var moreButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.DarkSlateBlue,
                CommandParameter = "OTHERS",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = " MORE ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(moreButton, 2);
            moreButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            checkoutGrid.Children.Add(moreButton);

            ticketGrid.Children.Add(checkoutGrid);

            paneGrid.Children.Add(ticketGrid);
            frameGrid.Children.Add(paneGrid);
            rootGrid.Children.Add(frameGrid);

            // Busy overlay
            var busyOverlay = new StackLayout
            {
                Padding = new Thickness(12),
                BackgroundColor = Color.FromHex("#80000000")
            };
            AbsoluteLayout.SetLayoutBounds(busyOverlay, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(busyOverlay, AbsoluteLayoutFlags.PositionProportional);
            busyOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var busyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Please wait...",
                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Label)),
                TextColor = Color.White
            };
            busyOverlay.Children.Add(busyLabel);

            rootGrid.Children.Add(busyOverlay);

            Content = rootGrid;
        }

        /// <summary>
        /// One ticket line: quantity and price entries wired to the page's Quantity_* and Price_*
        /// handlers, and the kitchen name and notes; StyleId tells the two entries apart.
        /// </summary>
        private DataTemplate CreateTicketItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // entries wired to the same page handlers.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(5) };
                // The 70 and 80 column widths match the entries' WidthRequest, leaving the rest of
                // the row to the name and notes.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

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
                // "{0:#.#}" shows 2 as "2" and 2.5 as "2.5", and shows 0 as an empty box.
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
                // On display, UnitPrice passes through the converter and is then formatted as
                // local currency, such as 4.5 shown as "$4.50" in a US culture; typed text goes
                // back through the converter.
                price.SetBinding(Entry.TextProperty, "UnitPrice", BindingMode.TwoWay, new CategoryPage.CurrencyConverter(), "{0:c}");
                grid.Children.Add(price);

                var nameNotesLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(nameNotesLabel, 2);
                nameNotesLabel.SetBinding(Label.TextProperty, "KitchenNameNotes");
                grid.Children.Add(nameNotesLabel);

                // HasUnevenRows on the list lets this cell grow when the wrapped notes need more
                // lines.
                return new ViewCell { View = grid };
            });
        }
    }

}
