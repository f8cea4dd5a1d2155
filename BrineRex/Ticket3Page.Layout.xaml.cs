/*
 * Builds the page in code: a ticket editor fills the left two-thirds, open orders the right, with
 * every control bound by property name to the binding context.
 */
using DLToolkit.Forms.Controls;
using ImageCircle.Forms.Plugin.Abstractions;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    public partial class Ticket3Page : ContentPage
    {
        private Entry CustomerPhoneEntry;
        private Entry OrderNotesEntry;
        private CircleImage checkInList;
        private Picker tablePicker;
        private CircleImage resetTicket;
        private ListView ticketListView;
        private Entry DiscountEntry;
        private FlowListView ordersListView;

        /// <summary>
        /// Submit and check-out run one shared command, told apart by their parameter.
        /// </summary>
        private void InitializeComponent()
        {
            var headerColor = Color.FromHex("#1976D2");
            var totalsColor = Color.FromHex("#03A9F4");

            SetBinding(TitleProperty, new Binding("Title"));
            SetBinding(IconProperty, new Binding("Icon"));
            SetBinding(IsBusyProperty, new Binding("IsBusy"));

            // customer phone, notes and customer list button
            CustomerPhoneEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Numeric,
                MaxLength = 10,
                Placeholder = "customer's phone",
                VerticalOptions = LayoutOptions.End
            };
            CustomerPhoneEntry.Unfocused += CustomerPhone_Unfocused;

            OrderNotesEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Placeholder = "Notes",
                VerticalOptions = LayoutOptions.End
            };
            OrderNotesEntry.SetBinding(Entry.TextProperty, new Binding("OrderNotes"));

            checkInList = new CircleImage
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                Source = "customers.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 30
            };

            var customerGrid = new Grid();
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            customerGrid.Children.Add(CustomerPhoneEntry, 0, 0);
            customerGrid.Children.Add(OrderNotesEntry, 1, 0);
            customerGrid.Children.Add(checkInList, 2, 0);

            // guests and table
            var guestPicker = new Picker
            {
                Title = "Number of guests",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Name")
            };
            guestPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("GroupPeopleList"));
            guestPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedGroupPeopleList"));

            tablePicker = new Picker
            {
                Title = "select table",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Name"),
                VerticalOptions = LayoutOptions.End
            };
            tablePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("TableList"));
            tablePicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedTable"));

            var tableGrid = new Grid();
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            tableGrid.Children.Add(guestPicker, 0, 0);
            tableGrid.Children.Add(tablePicker, 1, 0);

            // ticket header
            var customerNameLabel = new Label
            {
                BackgroundColor = headerColor,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            customerNameLabel.SetBinding(Label.TextProperty, new Binding("CustomerName"));

            resetTicket = new CircleImage
            {
                BackgroundColor = headerColor,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "power_btn.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 30
            };

            var ticketHeaderGrid = new Grid { BackgroundColor = headerColor };
            ticketHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ticketHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            ticketHeaderGrid.Children.Add(customerNameLabel, 0, 0);
            ticketHeaderGrid.Children.Add(resetTicket, 1, 0);

            // ticket items
            ticketListView = new ListView
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.Black,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadTicketItemTemplate)
            };
            AbsoluteLayout.SetLayoutBounds(ticketListView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ticketListView, AbsoluteLayoutFlags.All);
            ticketListView.SetBinding(HeightRequestProperty, new Binding("ScrollViewHeight"));
            ticketListView.ItemTapped += TicketListView_ItemTapped;
            ticketListView.SetBinding(ListView.ItemsSourceProperty, new Binding("SaleOrderItems"));
            ticketListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedSaleOrderItem", BindingMode.TwoWay));

            var ticketScrollView = new ScrollView
            {
                BackgroundColor = headerColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = ticketListView
            };

            // totals
            var totalsGrid = new Grid
            {
                Padding = new Thickness(3),
                BackgroundColor = totalsColor
            };
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            totalsGrid.Children.Add(new Label { FontSize = 16, Text = "Quantity: ", TextColor = Color.White }, 0, 0);

            var quantityLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            quantityLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderQuantity"));
            totalsGrid.Children.Add(quantityLabel, 1, 0);

            totalsGrid.Children.Add(new Label { FontSize = 16, Text = "SubTotal: ", TextColor = Color.White }, 3, 0);

            var subTotalLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            subTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSubTotal", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(subTotalLabel, 4, 0);

            totalsGrid.Children.Add(new Label { FontSize = 16, Text = "Sales Tax: ", TextColor = Color.White }, 0, 1);

            var saleTaxLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            saleTaxLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSaleTax", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(saleTaxLabel, 1, 1);

            totalsGrid.Children.Add(new Label { FontSize = 16, Text = "Gratuity: ", TextColor = Color.White }, 3, 1);

            var serviceChargeLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            serviceChargeLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderServiceCharge", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(serviceChargeLabel, 4, 1);

            // discount and grand total
            DiscountEntry = new Entry
            {
                BackgroundColor = Color.Silver,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Keyboard = Keyboard.Numeric,
                ReturnType = ReturnType.Done,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 50
            };
            DiscountEntry.Completed += DiscountEntry_Completed;
            DiscountEntry.Focused += DiscountEntry_Focused;
            DiscountEntry.SetBinding(Entry.TextProperty, new Binding("DiscountPercentage"));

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
            discountLayout.Children.Add(new Label { Text = "Discount: %", TextColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand });
            discountLayout.Children.Add(DiscountEntry);
            discountLayout.Children.Add(grandTotalLabel);

            var discountGrid = new Grid { BackgroundColor = headerColor };
            discountGrid.Children.Add(discountLayout);

            // submit and check-out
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
            submitButton.SetBinding(IsVisibleProperty, new Binding("DisplaySubmitButton"));
            submitButton.SetBinding(Button.CommandProperty, new Binding("SubmitOrderAndCheckoutCommand"));

            var checkOutButton = new Button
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
            checkOutButton.SetBinding(Button.CommandProperty, new Binding("SubmitOrderAndCheckoutCommand"));

            var buttonGrid = new Grid { BackgroundColor = Color.LightSeaGreen };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            buttonGrid.Children.Add(submitButton, 0, 0);
            buttonGrid.Children.Add(checkOutButton, 1, 0);

            var ticketGrid = new Grid();
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            ticketGrid.Children.Add(ticketHeaderGrid, 0, 0);
            ticketGrid.Children.Add(ticketScrollView, 0, 1);
            ticketGrid.Children.Add(totalsGrid, 0, 2);
            ticketGrid.Children.Add(discountGrid, 0, 3);
            ticketGrid.Children.Add(buttonGrid, 0, 4);

            var leftGrid = new Grid { Margin = new Thickness(5) };
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            leftGrid.Children.Add(customerGrid, 0, 0);
            leftGrid.Children.Add(tableGrid, 0, 1);
            leftGrid.Children.Add(ticketGrid, 0, 2);

            // open orders
            ordersListView = new FlowListView
            {
                FlowColumnCount = 1,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = false,
                FlowColumnTemplate = new DataTemplate(LoadSaleOrderTemplate)
            };
            ordersListView.SetBinding(ListView.RowHeightProperty, new Binding("FlowListViewRowHeight"));
            ordersListView.SetBinding(HeightRequestProperty, new Binding("ScrollViewHeight"));
            ordersListView.SetBinding(FlowListView.FlowItemsSourceProperty, new Binding("FilteredSaleOrders"));
            ordersListView.SetBinding(FlowListView.FlowItemTappedCommandProperty, new Binding("SelectSaleOrderCommand"));
            ordersListView.SetBinding(FlowListView.FlowLastTappedItemProperty, new Binding("SelectedSaleOrder"));

            var ordersScrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = ordersListView
            };

            var ordersGrid = new Grid
            {
                Margin = new Thickness(5),
                BackgroundColor = Color.WhiteSmoke
            };
            ordersGrid.SetBinding(IsVisibleProperty, new Binding("IsTicketVisible"));
            ordersGrid.Children.Add(ordersScrollView);

            // busy overlay
            var busyLayout = new StackLayout
            {
                Padding = new Thickness(12),
                BackgroundColor = Color.FromHex("#80000000")
            };
            AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.PositionProportional);
            busyLayout.SetBinding(IsVisibleProperty, new Binding("IsBusy"));
            busyLayout.Children.Add(new Label { HorizontalOptions = LayoutOptions.Center, Text = "Please wait...", TextColor = Color.White });

            var rootGrid = new Grid();
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.Children.Add(leftGrid, 0, 0);
            rootGrid.Children.Add(ordersGrid, 1, 0);
            rootGrid.Children.Add(busyLayout);

            Content = rootGrid;
        }
    }
}
