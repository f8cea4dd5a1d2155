/*
 * Builds the category page's whole view tree in code and binds each control by property name to
 * the page's binding context, which supplies the categories, ticket, totals and commands. Header
 * and body ticket columns both bind to TicketWidth, so they stay the same width. The busy overlay
 * sits in the root grid's only cell over the main layout and shows while IsBusy is true.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Models;
using BrineRex.Helpers;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using ImageCircle.Forms.Plugin.Abstractions;
using DLToolkit.Forms.Controls;

namespace BrineRex
{
    public partial class CategoryPage : ContentPage
	{
        void tablePicker_Focused(object sender, FocusEventArgs e)
        {
        }

        private CircleImage keyfobInput;
        private Entry SearchCustomerKey;
        private CircleImage refreshCategories;
        private CircleImage shoppingCart;
        private Entry CustomerPhoneEntry;
        private Entry OrderNotesEntry;
        private CircleImage carSelect;
        private Button tableBtn;
        private Picker tablePicker;
        private FlowListView listView;
        private CircleImage resetTicket;
        private ListView ticketListView;
        private Entry DiscountEntry;

        /// <summary>
        /// Assigns every control field; those fields stay null until this runs.
        /// </summary>
        private void InitializeComponent()
        {
            var headerBlue = Color.FromHex("#1976D2");

            this.SetBinding(Page.TitleProperty, "Title");
            this.SetBinding(Page.IconProperty, "Icon");
            this.SetBinding(Page.IsBusyProperty, "IsBusy");

            var rootGrid = new Grid();

            var mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header row: key fob search, cart and ticket inputs
            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 1);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var headerTicketColumn = new ColumnDefinition();
            headerTicketColumn.SetBinding(ColumnDefinition.WidthProperty, "TicketWidth");
            headerGrid.ColumnDefinitions.Add(headerTicketColumn);

            var searchStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(searchStack, 0);

            keyfobInput = new CircleImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Source = "keyfob.png"
            };
            keyfobInput.SetBinding(VisualElement.BackgroundColorProperty, "KeyFobColor");
            searchStack.Children.Add(keyfobInput);

            SearchCustomerKey = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Placeholder = " search order/ticket by key fob",
                IsPassword = true,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.End
            };
            SearchCustomerKey.Completed += SearchCustomerKey_Completed;
            searchStack.Children.Add(SearchCustomerKey);

            refreshCategories = new CircleImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "download.png"
            };
            searchStack.Children.Add(refreshCategories);
            headerGrid.Children.Add(searchStack);

            var cartGrid = new Grid();
            Grid.SetColumn(cartGrid, 1);
            cartGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCartIconVisible");
            cartGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            cartGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cartGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            shoppingCart = new CircleImage
            {
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "shopping_cart.png"
            };
            Grid.SetRow(shoppingCart, 0);
            Grid.SetColumn(shoppingCart, 0);
            cartGrid.Children.Add(shoppingCart);

            var cartQuantityLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(cartQuantityLabel, 0);
            Grid.SetColumn(cartQuantityLabel, 1);
            cartQuantityLabel.SetBinding(Label.TextProperty, new Binding("CartQuantity", stringFormat: "{0}"));
            cartGrid.Children.Add(cartQuantityLabel);
            headerGrid.Children.Add(cartGrid);

            var ticketInputStack = new StackLayout();
            Grid.SetColumn(ticketInputStack, 2);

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
            CustomerPhoneEntry.SetBinding(VisualElement.IsVisibleProperty, "IsTicketVisible");
            CustomerPhoneEntry.Unfocused += CustomerPhone_Unfocused;
            CustomerPhoneEntry.Behaviors.Add(new MaskedBehavior { Mask = "(XXX) XXX-XXXX" });
            customerGrid.Children.Add(CustomerPhoneEntry);

            OrderNotesEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Placeholder = "Customer request",
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(OrderNotesEntry, 1);
            OrderNotesEntry.SetBinding(VisualElement.IsVisibleProperty, "IsTicketVisible");
            OrderNotesEntry.SetBinding(Entry.TextProperty, "OrderNotes");
            customerGrid.Children.Add(OrderNotesEntry);

            carSelect = new CircleImage
            {
                IsVisible = false,
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "car.png"
            };
            Grid.SetColumn(carSelect, 2);
            customerGrid.Children.Add(carSelect);
            ticketInputStack.Children.Add(customerGrid);

            var tableGrid = new Grid();
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var guestsPicker = new Picker
            {
                Title = "Number of guests",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                ItemDisplayBinding = new Binding("Name")
            };
            Grid.SetColumn(guestsPicker, 0);
            guestsPicker.SetBinding(VisualElement.IsVisibleProperty, "DisplaySubmitButton");
            guestsPicker.SetBinding(Picker.ItemsSourceProperty, "GroupPeopleList");
            guestsPicker.SetBinding(Picker.SelectedItemProperty, "SelectedGroupPeopleList");
            tableGrid.Children.Add(guestsPicker);

            tableBtn = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.LightSeaGreen,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(tableBtn, 1);
            tableBtn.SetBinding(Button.CommandProperty, "SelectTableCommand");
            tableBtn.SetBinding(VisualElement.IsVisibleProperty, "UseTableMapping");
            tableBtn.SetBinding(Button.TextProperty, "TableName");
            tableGrid.Children.Add(tableBtn);

            tablePicker = new Picker
            {
                Title = "select table",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                ItemDisplayBinding = new Binding("Name")
            };
            Grid.SetColumn(tablePicker, 1);
            tablePicker.SetBinding(VisualElement.IsVisibleProperty, "UseTableDropdown");
            tablePicker.SetBinding(Picker.ItemsSourceProperty, "TableList");
            tablePicker.SetBinding(Picker.SelectedItemProperty, "SelectedTable");
            tableGrid.Children.Add(tablePicker);
            ticketInputStack.Children.Add(tableGrid);
            headerGrid.Children.Add(ticketInputStack);
            mainGrid.Children.Add(headerGrid);

            // Body: categories on the left, ticket on the right
            var bodyGrid = new Grid { BackgroundColor = Color.FromHex("#D6D6D6") };
            Grid.SetRow(bodyGrid, 1);
            Grid.SetColumn(bodyGrid, 1);
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var bodyTicketColumn = new ColumnDefinition();
            bodyTicketColumn.SetBinding(ColumnDefinition.WidthProperty, "TicketWidth");
            bodyGrid.ColumnDefinitions.Add(bodyTicketColumn);

            var categoriesGrid = new Grid();
            Grid.SetColumn(categoriesGrid, 0);
            categoriesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            categoriesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            categoriesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var categoriesScroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(categoriesScroll, 0);

            listView = new FlowListView
            {
                HasUnevenRows = false,
                IsPullToRefreshEnabled = false,
                RowHeight = 130,
                SeparatorVisibility = SeparatorVisibility.None
            };
            listView.SetBinding(FlowListView.FlowColumnCountProperty, "FlowListViewColumnCount");
            listView.SetBinding(FlowListView.FlowItemTappedCommandProperty, "GoToProductCommand");
            listView.SetBinding(FlowListView.FlowItemsSourceProperty, "Categories");
            listView.SetBinding(FlowListView.FlowLastTappedItemProperty, "SelectedCategory");
            listView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");
            listView.SetValue(FlowListView.FlowColumnTemplateProperty, CreateCategoryTemplate());
            categoriesScroll.Content = listView;
            categoriesGrid.Children.Add(categoriesScroll);

            var userGrid = new Grid { BackgroundColor = headerBlue };
            Grid.SetRow(userGrid, 1);
            var userNameLabel = new Label { TextColor = Color.White };
            userNameLabel.SetBinding(Label.TextProperty, "TerminalUserName");
            userGrid.Children.Add(userNameLabel);
            categoriesGrid.Children.Add(userGrid);
            bodyGrid.Children.Add(categoriesGrid);

            var ticketGrid = new Grid { Margin = new Thickness(5) };
            Grid.SetColumn(ticketGrid, 1);
            ticketGrid.SetBinding(VisualElement.IsVisibleProperty, "IsTicketVisible");
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var customerHeaderGrid = new Grid { BackgroundColor = headerBlue };
            Grid.SetRow(customerHeaderGrid, 0);
            customerHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            customerHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            var customerNameLabel = new Label
            {
                BackgroundColor = headerBlue,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(customerNameLabel, 0);
            customerNameLabel.SetBinding(Label.TextProperty, "CustomerName");
            customerHeaderGrid.Children.Add(customerNameLabel);

            resetTicket = new CircleImage
            {
                BackgroundColor = headerBlue,
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Source = "power_btn.png"
            };
            Grid.SetColumn(resetTicket, 1);
            customerHeaderGrid.Children.Add(resetTicket);
            ticketGrid.Children.Add(customerHeaderGrid);

            var ticketScroll = new ScrollView { BackgroundColor = headerBlue };
            Grid.SetRow(ticketScroll, 1);
            var ticketStack = new StackLayout();

            ticketListView = new ListView
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.Black,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = CreateCartItemTemplate()
            };
            AbsoluteLayout.SetLayoutBounds(ticketListView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ticketListView, AbsoluteLayoutFlags.All);
            ticketListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.Default));
            ticketListView.ItemTapped += TicketListView_ItemTapped;
            ticketListView.SetBinding(ListView.ItemsSourceProperty, "SaleOrderItems");
            ticketListView.SetBinding(ListView.RefreshCommandProperty, "RefreshTicketCommand");
            ticketListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedSaleOrderItem", BindingMode.TwoWay));
            ticketStack.Children.Add(ticketListView);
            ticketScroll.Content = ticketStack;
            ticketGrid.Children.Add(ticketScroll);

            var totalsGrid = new Grid
            {
                Padding = new Thickness(3),
                BackgroundColor = Color.FromHex("#03A9F4")
            };
            Grid.SetRow(totalsGrid, 2);
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            AddTotalsCaption(totalsGrid, 0, 0, "Quantity: ");
            AddTotalsValue(totalsGrid, 0, 1, new Binding("SaleOrderQuantity"));
            AddTotalsCaption(totalsGrid, 0, 3, "SubTotal: ");
            AddTotalsValue(totalsGrid, 0, 4, new Binding("SaleOrderSubTotal", stringFormat: "{0:c}"));
            AddTotalsCaption(totalsGrid, 1, 0, "Sales Tax: ");
            AddTotalsValue(totalsGrid, 1, 1, new Binding("SaleOrderSaleTax", stringFormat: "{0:c}"));
            AddTotalsCaption(totalsGrid, 1, 3, "Gratuity: ");
            AddTotalsValue(totalsGrid, 1, 4, new Binding("SaleOrderServiceCharge", stringFormat: "{0:c}"));
            ticketGrid.Children.Add(totalsGrid);

            var discountGrid = new Grid { BackgroundColor = headerBlue };
            Grid.SetRow(discountGrid, 3);
            var discountStack = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };

            var discountLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Discount: %",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            discountLabel.SetBinding(VisualElement.IsVisibleProperty, "DisplaySubmitButton");
            discountStack.Children.Add(discountLabel);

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
            DiscountEntry.SetBinding(VisualElement.IsVisibleProperty, "DisplaySubmitButton");
            discountStack.Children.Add(DiscountEntry);

            var grandTotalLabel = new Label
            {
                Margin = new Thickness(2),
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            grandTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderGrandTotal", stringFormat: "Total: {0:c}"));
            discountStack.Children.Add(grandTotalLabel);
            discountGrid.Children.Add(discountStack);
            ticketGrid.Children.Add(discountGrid);

            var actionGrid = new Grid { BackgroundColor = Color.LightSeaGreen };
            Grid.SetRow(actionGrid, 4);
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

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
            Grid.SetColumn(submitButton, 0);
            submitButton.SetBinding(VisualElement.IsVisibleProperty, "DisplaySubmitButton");
            submitButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            actionGrid.Children.Add(submitButton);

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
            Grid.SetColumn(checkoutButton, 1);
            checkoutButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            actionGrid.Children.Add(checkoutButton);
            ticketGrid.Children.Add(actionGrid);

            bodyGrid.Children.Add(ticketGrid);
            mainGrid.Children.Add(bodyGrid);
            rootGrid.Children.Add(mainGrid);

            // Busy overlay
            var busyStack = new StackLayout
            {
                Padding = new Thickness(12),
                BackgroundColor = Color.FromRgba(0, 0, 0, 128)
            };
            AbsoluteLayout.SetLayoutBounds(busyStack, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(busyStack, AbsoluteLayoutFlags.PositionProportional);
            busyStack.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var busyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Working... Please wait",
                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Label)),
                TextColor = Color.White
            };
            busyStack.Children.Add(busyLabel);
            rootGrid.Children.Add(busyStack);

            Content = rootGrid;
        }

        private static void AddTotalsCaption(Grid grid, int row, int column, string text)
        {
            var label = new Label
            {
                FontSize = 16,
                Text = text,
                TextColor = Color.White
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        /// <summary>
        /// Values go in columns 1 and 4, right-aligned beside the captions in columns 0 and 3;
        /// column 2 is a fixed 20-unit gap between the two pairs.
        /// </summary>
        private static void AddTotalsValue(Grid grid, int row, int column, Binding binding)
        {
            var label = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, binding);
            grid.Children.Add(label);
        }
	}
}
