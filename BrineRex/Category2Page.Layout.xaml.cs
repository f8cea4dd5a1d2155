/*
 * Builds the whole page in code: a header with search, cart, customer and table controls sits over
 * the category grid and the order ticket, and these bind to BindingContext properties.
 */
using BrineRex.Models;
using DLToolkit.Forms.Controls;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace BrineRex
{
    public partial class Category2Page : ContentPage
    {
        private CircleImage refreshCategories;
        private CircleImage shoppingCart;
        private Entry CustomerPhoneEntry;
        private Entry OrderNotesEntry;
        private CircleImage carSelect;
        private Picker tablePicker;
        private FlowListView listView;
        private CircleImage resetTicket;
        private ListView ticketListView;
        private Entry DiscountEntry;

        /// <summary>
        /// Header and body ticket columns both bind to TicketWidth, so they stay aligned. The busy
        /// overlay is added after mainGrid, so it draws on top.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(Page.TitleProperty, "Title");
            this.SetBinding(Page.IconProperty, "Icon");
            this.SetBinding(Page.IsBusyProperty, "IsBusy");
            AutomationProperties.SetIsInAccessibleTree(this, false);

            Color ticketBlue = Color.FromHex("#1976D2");

            // Header: category search
            refreshCategories = new CircleImage
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Start,
                Source = "refresh.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 50
            };

            var searchEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Placeholder = " search by category name ",
                VerticalOptions = LayoutOptions.End
            };
            searchEntry.SetBinding(Entry.TextProperty, "SearchTerm");

            var searchLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(searchLayout, 0);
            searchLayout.Children.Add(refreshCategories);
            searchLayout.Children.Add(searchEntry);

            // Header: cart
            var cartGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = new GridLength(60) } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetColumn(cartGrid, 1);
            cartGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCartIconVisible");

            shoppingCart = new CircleImage
            {
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.End,
                Source = "shopping_cart.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 60
            };
            cartGrid.Children.Add(shoppingCart, 0, 0);

            var cartQuantityLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center
            };
            cartQuantityLabel.SetBinding(Label.TextProperty, new Binding("CartQuantity", stringFormat: "{0}"));
            cartGrid.Children.Add(cartQuantityLabel, 1, 0);

            // Header: customer and table
            var customerGrid = new Grid
            {
                Padding = new Thickness(0, 10, 0, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                }
            };

            CustomerPhoneEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Numeric,
                Placeholder = "customer's phone",
                VerticalOptions = LayoutOptions.End
            };
            CustomerPhoneEntry.SetBinding(VisualElement.IsVisibleProperty, "IsTicketVisible");
            CustomerPhoneEntry.Unfocused += CustomerPhone_Unfocused;
            CustomerPhoneEntry.Behaviors.Add(new Helpers.MaskedBehavior { Mask = "(XXX) XXX-XXXX" });
            customerGrid.Children.Add(CustomerPhoneEntry, 0, 0);

            OrderNotesEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Placeholder = "Customer request",
                VerticalOptions = LayoutOptions.End
            };
            OrderNotesEntry.SetBinding(VisualElement.IsVisibleProperty, "IsTicketVisible");
            OrderNotesEntry.SetBinding(Entry.TextProperty, "OrderNotes");
            customerGrid.Children.Add(OrderNotesEntry, 1, 0);

            carSelect = new CircleImage
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                Source = "car.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 40
            };
            customerGrid.Children.Add(carSelect, 2, 0);

            var tableGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                }
            };

            var guestsPicker = new Picker
            {
                Title = "Number of guests",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Name"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            guestsPicker.SetBinding(Picker.ItemsSourceProperty, "GroupPeopleList");
            guestsPicker.SetBinding(Picker.SelectedItemProperty, "SelectedGroupPeopleList");
            tableGrid.Children.Add(guestsPicker, 0, 0);

            var tableButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.LightSeaGreen,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            tableButton.SetBinding(Button.CommandProperty, "SelectTableCommand");
            tableButton.SetBinding(VisualElement.IsVisibleProperty, "UseTableMapping");
            tableButton.SetBinding(Button.TextProperty, "TableName");
            tableGrid.Children.Add(tableButton, 1, 0);

            tablePicker = new Picker
            {
                Title = "select table",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Name"),
                VerticalOptions = LayoutOptions.End
            };
            tablePicker.SetBinding(VisualElement.IsVisibleProperty, "UseTableDropdown");
            tablePicker.SetBinding(Picker.ItemsSourceProperty, "TableList");
            tablePicker.SetBinding(Picker.SelectedItemProperty, "SelectedTable");
            tableGrid.Children.Add(tablePicker, 1, 0);

            var orderOptionsLayout = new StackLayout();
            Grid.SetColumn(orderOptionsLayout, 2);
            orderOptionsLayout.Children.Add(customerGrid);
            orderOptionsLayout.Children.Add(tableGrid);

            var headerTicketColumn = new ColumnDefinition();
            headerTicketColumn.SetBinding(ColumnDefinition.WidthProperty, "TicketWidth");

            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    headerTicketColumn
                }
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 1);
            headerGrid.Children.Add(searchLayout);
            headerGrid.Children.Add(cartGrid);
            headerGrid.Children.Add(orderOptionsLayout);

            // Body: categories
            listView = new FlowListView
            {
                HasUnevenRows = false,
                IsPullToRefreshEnabled = false,
                RowHeight = 130,
                SeparatorVisibility = SeparatorVisibility.None,
                FlowColumnTemplate = new DataTemplate(LoadCategoryTemplate)
            };
            listView.SetBinding(FlowListView.FlowColumnCountProperty, "FlowListViewColumnCount");
            listView.SetBinding(FlowListView.FlowItemTappedCommandProperty, "GoToProductCommand");
            listView.SetBinding(FlowListView.FlowItemsSourceProperty, "Categories");
            listView.SetBinding(FlowListView.FlowLastTappedItemProperty, "SelectedCategory");
            listView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");

            var categoryScroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = listView
            };
            Grid.SetRow(categoryScroll, 0);

            var terminalUserLabel = new Label { TextColor = Color.White };
            terminalUserLabel.SetBinding(Label.TextProperty, "TerminalUserName");

            var terminalUserBar = new Grid { BackgroundColor = ticketBlue };
            Grid.SetRow(terminalUserBar, 1);
            terminalUserBar.Children.Add(terminalUserLabel);

            var categoryGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };
            Grid.SetColumn(categoryGrid, 0);
            categoryGrid.Children.Add(categoryScroll);
            categoryGrid.Children.Add(terminalUserBar);

            // Body: ticket
            var customerNameLabel = new Label
            {
                BackgroundColor = ticketBlue,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            customerNameLabel.SetBinding(Label.TextProperty, "CustomerName");

            resetTicket = new CircleImage
            {
                BackgroundColor = ticketBlue,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "power_btn.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 30
            };

            var customerBar = new Grid
            {
                BackgroundColor = ticketBlue,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(50) }
                }
            };
            Grid.SetRow(customerBar, 0);
            customerBar.Children.Add(customerNameLabel, 0, 0);
            customerBar.Children.Add(resetTicket, 1, 0);

            ticketListView = new ListView
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.Black,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadTicketItemTemplate)
            };
            AbsoluteLayout.SetLayoutBounds(ticketListView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ticketListView, AbsoluteLayoutFlags.All);
            ticketListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.Default));
            ticketListView.ItemTapped += TicketListView_ItemTapped;
            ticketListView.SetBinding(ListView.ItemsSourceProperty, "SaleOrderItems");
            ticketListView.SetBinding(ListView.RefreshCommandProperty, "RefreshTicketCommand");
            ticketListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedSaleOrderItem", BindingMode.TwoWay));

            var ticketItemsLayout = new StackLayout();
            ticketItemsLayout.Children.Add(ticketListView);

            var ticketScroll = new ScrollView
            {
                BackgroundColor = ticketBlue,
                Content = ticketItemsLayout
            };
            Grid.SetRow(ticketScroll, 1);

            // Ticket totals
            var totalsGrid = new Grid
            {
                Padding = new Thickness(3),
                BackgroundColor = Color.FromHex("#03A9F4"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(totalsGrid, 2);

            var quantityCaption = new Label { FontSize = 16, Text = "Quantity: ", TextColor = Color.White };
            totalsGrid.Children.Add(quantityCaption, 0, 0);

            var quantityLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            quantityLabel.SetBinding(Label.TextProperty, "SaleOrderQuantity");
            totalsGrid.Children.Add(quantityLabel, 1, 0);

            var subTotalCaption = new Label { FontSize = 16, Text = "SubTotal: ", TextColor = Color.White };
            totalsGrid.Children.Add(subTotalCaption, 3, 0);

            var subTotalLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            subTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSubTotal", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(subTotalLabel, 4, 0);

            var salesTaxCaption = new Label { FontSize = 16, Text = "Sales Tax: ", TextColor = Color.White };
            totalsGrid.Children.Add(salesTaxCaption, 0, 1);

            var salesTaxLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            salesTaxLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSaleTax", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(salesTaxLabel, 1, 1);

            var gratuityCaption = new Label { FontSize = 16, Text = "Gratuity: ", TextColor = Color.White };
            totalsGrid.Children.Add(gratuityCaption, 3, 1);

            var gratuityLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            gratuityLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderServiceCharge", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(gratuityLabel, 4, 1);

            // Discount and grand total
            var discountCaption = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Discount: %",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            DiscountEntry = new Entry
            {
                BackgroundColor = Color.Silver,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Keyboard = Keyboard.Numeric,
                ReturnType = ReturnType.Done,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 50
            };
            DiscountEntry.Completed += DiscountEntry_Completed;
            DiscountEntry.Focused += DiscountEntry_Focused;
            DiscountEntry.SetBinding(Entry.TextProperty, "DiscountPercentage");

            var grandTotalLabel = new Label
            {
                Margin = new Thickness(2),
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            grandTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderGrandTotal", stringFormat: "Total: {0:c}"));

            var discountLayout = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };
            discountLayout.Children.Add(discountCaption);
            discountLayout.Children.Add(DiscountEntry);
            discountLayout.Children.Add(grandTotalLabel);

            var discountGrid = new Grid { BackgroundColor = ticketBlue };
            Grid.SetRow(discountGrid, 3);
            discountGrid.Children.Add(discountLayout);

            // Submit and check-out
            var submitButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.LightSeaGreen,
                CommandParameter = "SUBMIT",
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = " SUBMIT ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            submitButton.SetBinding(VisualElement.IsVisibleProperty, "DisplaySubmitButton");
            submitButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");

            var checkoutButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.DarkOliveGreen,
                CommandParameter = "CHECKOUT",
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = " CHECK-OUT ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            checkoutButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");

            var actionsGrid = new Grid
            {
                BackgroundColor = Color.LightSeaGreen,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            Grid.SetRow(actionsGrid, 4);
            actionsGrid.Children.Add(submitButton, 0, 0);
            actionsGrid.Children.Add(checkoutButton, 1, 0);

            var ticketGrid = new Grid
            {
                Margin = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(65) },
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(50) }
                }
            };
            Grid.SetColumn(ticketGrid, 1);
            ticketGrid.SetBinding(VisualElement.IsVisibleProperty, "IsTicketVisible");
            ticketGrid.Children.Add(customerBar);
            ticketGrid.Children.Add(ticketScroll);
            ticketGrid.Children.Add(totalsGrid);
            ticketGrid.Children.Add(discountGrid);
            ticketGrid.Children.Add(actionsGrid);

            var bodyTicketColumn = new ColumnDefinition();
            bodyTicketColumn.SetBinding(ColumnDefinition.WidthProperty, "TicketWidth");

            var bodyGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#D6D6D6"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    bodyTicketColumn
                }
            };
            Grid.SetRow(bodyGrid, 1);
            Grid.SetColumn(bodyGrid, 1);
            bodyGrid.Children.Add(categoryGrid);
            bodyGrid.Children.Add(ticketGrid);

            var mainGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(5) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            mainGrid.Children.Add(headerGrid);
            mainGrid.Children.Add(bodyGrid);

            // Busy overlay
            var busyLayout = new StackLayout
            {
                Padding = new Thickness(12),
                BackgroundColor = Color.FromHex("#80000000")
            };
            AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.PositionProportional);
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyLayout.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Please wait...",
                TextColor = Color.White
            });

            var pageGrid = new Grid();
            pageGrid.Children.Add(mainGrid);
            pageGrid.Children.Add(busyLayout);

            Content = pageGrid;
        }
    }
}
