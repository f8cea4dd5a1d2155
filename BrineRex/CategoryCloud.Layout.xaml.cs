/*
 * Builds the point-of-sale page in code as four columns: the ticket with its totals and payment
 * buttons, the tables, the products and the categories, with a busy overlay on top. Controls bind
 * by property name to the page's BindingContext. The cash, card and more buttons all run
 * SubmitOrderAndCheckoutCommand, with "CASH", "CARD" or "OTHERS" as the parameter.
 */
using Autofac;
using DLToolkit.Forms.Controls;
using BrineRex.Helpers;
using BrineRex.Models;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    public partial class CategoryCloud : ContentPage
    {
        private Entry CustomerPhoneEntry;
        private Entry OrderNotesEntry;
        /// <summary>
        /// carSelect and guestsSelect share grid cell (2,0), so their IsQuickService and IsDineIn
        /// bindings decide which icon shows.
        /// </summary>
        private CircleImage carSelect;
        private CircleImage guestsSelect;
        private CircleImage scrollUpTicket;
        private CircleImage resetTicket;
        private ScrollView ticketScrollView;
        private ListView ticketListView;
        private Button TaxExempBtn;
        private Button discountLblBtn;
        private Entry DiscountEntry;
        private Grid tableColumn;
        private Image phoneOrder;
        private FlowListView providerListView;
        private FlowListView listProductListView;
        private CircleImage refreshCategories;
        private FlowListView categoryListView;

        /// <summary>
        /// busyLayout is added to rootGrid after outerGrid, so it draws over the page whenever
        /// IsBusy is true.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, "Title");
            this.SetBinding(IconProperty, "Icon");
            this.SetBinding(IsBusyProperty, "IsBusy");

            Color headerColor = Color.FromHex("#1976D2");

            // customer phone, notes and order type
            CustomerPhoneEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Numeric,
                Placeholder = "customer's phone",
                VerticalOptions = LayoutOptions.End
            };
            CustomerPhoneEntry.Unfocused += CustomerPhoneEntry_Unfocused;
            CustomerPhoneEntry.Behaviors.Add(new MaskedBehavior { Mask = "(XXX) XXX-XXXX" });

            OrderNotesEntry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Placeholder = "Customer request",
                VerticalOptions = LayoutOptions.End
            };
            OrderNotesEntry.SetBinding(Entry.TextProperty, new Binding("OrderNotes", BindingMode.TwoWay));

            carSelect = new CircleImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "car.png"
            };
            carSelect.SetBinding(VisualElement.IsVisibleProperty, "IsQuickService");

            guestsSelect = new CircleImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Source = "customers.png"
            };
            guestsSelect.SetBinding(VisualElement.IsVisibleProperty, "IsDineIn");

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
            customerGrid.Children.Add(CustomerPhoneEntry, 0, 0);
            customerGrid.Children.Add(OrderNotesEntry, 1, 0);
            customerGrid.Children.Add(carSelect, 2, 0);
            customerGrid.Children.Add(guestsSelect, 2, 0);

            var customerLayout = new StackLayout();
            customerLayout.Children.Add(customerGrid);

            // ticket header
            scrollUpTicket = new CircleImage
            {
                BackgroundColor = headerColor,
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Source = "home.png"
            };

            var customerNameLabel = new Label
            {
                BackgroundColor = headerColor,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            customerNameLabel.SetBinding(Label.TextProperty, "CustomerName");

            resetTicket = new CircleImage
            {
                BackgroundColor = headerColor,
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Source = "power_btn.png"
            };

            var ticketHeaderGrid = new Grid
            {
                BackgroundColor = headerColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(50) }
                }
            };
            ticketHeaderGrid.Children.Add(scrollUpTicket, 0, 0);
            ticketHeaderGrid.Children.Add(customerNameLabel, 1, 0);
            ticketHeaderGrid.Children.Add(resetTicket, 2, 0);

            // ticket items
            ticketListView = new ListView
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.Black,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreateTicketItemCell)
            };
            AbsoluteLayout.SetLayoutBounds(ticketListView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ticketListView, AbsoluteLayoutFlags.All);
            ticketListView.SetBinding(VisualElement.HeightRequestProperty, "ScrollViewHeight");
            ticketListView.ItemTapped += ticketListView_ItemTapped;
            ticketListView.SetBinding(ListView.ItemsSourceProperty, "SaleOrderItems");
            ticketListView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedSaleOrderItem", BindingMode.TwoWay));

            var ticketLayout = new StackLayout();
            ticketLayout.Children.Add(ticketListView);

            ticketScrollView = new ScrollView
            {
                BackgroundColor = headerColor,
                Content = ticketLayout
            };

            // totals
            var totalsGrid = new Grid
            {
                Padding = new Thickness(3),
                BackgroundColor = Color.FromHex("#03A9F4"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = GridLength.Star },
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

            var quantityCaption = new Label { FontSize = 15, Text = "Quantity: ", TextColor = Color.White };
            totalsGrid.Children.Add(quantityCaption, 0, 0);

            var quantityLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            quantityLabel.SetBinding(Label.TextProperty, "SaleOrderQuantity");
            totalsGrid.Children.Add(quantityLabel, 1, 0);

            var subTotalCaption = new Label { FontSize = 15, Text = "SubTotal: ", TextColor = Color.White };
            totalsGrid.Children.Add(subTotalCaption, 3, 0);

            var subTotalLabel = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            subTotalLabel.SetBinding(Label.TextProperty, new Binding("SaleOrderSubTotal", stringFormat: "{0:c}"));
            totalsGrid.Children.Add(subTotalLabel, 4, 0);

            var salesTaxLayout = new StackLayout();
            salesTaxLayout.Children.Add(new Label { FontSize = 15, Text = "SalesTax: ", TextColor = Color.White });
            totalsGrid.Children.Add(salesTaxLayout, 0, 1);

            var salesTaxLabel = new Label
            {
                FontSize = 15,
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

            // tax exemption, discount and balance
            TaxExempBtn = new Button
            {
                Text = "Tax Exemp",
                BackgroundColor = Color.DarkRed,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            discountLblBtn = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Text = "Discount %",
                BackgroundColor = Color.DarkOliveGreen,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            discountLblBtn.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");
            discountLblBtn.Clicked += discountLblBtn_Clicked;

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
            DiscountEntry.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");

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

            var balanceLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            balanceLayout.Children.Add(grandTotalLabel);
            balanceLayout.Children.Add(balanceDueLabel);

            var discountLayout = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };
            discountLayout.Children.Add(TaxExempBtn);
            discountLayout.Children.Add(discountLblBtn);
            discountLayout.Children.Add(DiscountEntry);
            discountLayout.Children.Add(balanceLayout);

            var discountGrid = new Grid { BackgroundColor = headerColor };
            discountGrid.Children.Add(discountLayout);

            // payment buttons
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
            cashButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            cashButton.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");

            var cardButton = new Button
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.DarkOliveGreen,
                CommandParameter = "CARD",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            cardButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            cardButton.SetBinding(Button.TextProperty, "PayCardText");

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
            moreButton.SetBinding(Button.CommandProperty, "SubmitOrderAndCheckoutCommand");
            moreButton.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");

            var paymentGrid = new Grid
            {
                BackgroundColor = Color.WhiteSmoke,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            paymentGrid.Children.Add(cashButton, 0, 0);
            paymentGrid.Children.Add(cardButton, 1, 0);
            paymentGrid.Children.Add(moreButton, 2, 0);

            var ticketGrid = new Grid
            {
                Margin = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(70) },
                    new RowDefinition { Height = new GridLength(72) },
                    new RowDefinition { Height = new GridLength(50) }
                }
            };
            ticketGrid.Children.Add(customerLayout, 0, 0);
            ticketGrid.Children.Add(ticketHeaderGrid, 0, 1);
            ticketGrid.Children.Add(ticketScrollView, 0, 2);
            ticketGrid.Children.Add(totalsGrid, 0, 3);
            ticketGrid.Children.Add(discountGrid, 0, 4);
            ticketGrid.Children.Add(paymentGrid, 0, 5);

            // tables
            phoneOrder = new Image
            {
                WidthRequest = 100,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "submitbtn.png"
            };
            phoneOrder.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");

            var phoneOrderLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            phoneOrderLayout.Children.Add(phoneOrder);

            providerListView = new FlowListView
            {
                HasUnevenRows = false,
                IsPullToRefreshEnabled = false,
                RowHeight = 60,
                SeparatorVisibility = SeparatorVisibility.None
            };
            providerListView.SetBinding(VisualElement.IsEnabledProperty, "IsPOS");
            providerListView.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");
            providerListView.SetValue(FlowListView.FlowColumnCountProperty, 1);
            providerListView.SetBinding(FlowListView.FlowItemTappedCommandProperty, "SelectTableCommand");
            providerListView.SetBinding(FlowListView.FlowItemsSourceProperty, "TableList");
            providerListView.SetBinding(FlowListView.FlowLastTappedItemProperty, "SelectedTable");
            providerListView.SetValue(FlowListView.FlowColumnTemplateProperty, new DataTemplate(CreateNameTileView));

            var tableScrollView = new ScrollView
            {
                Margin = new Thickness(3),
                WidthRequest = 100,
                BackgroundColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = providerListView
            };

            tableColumn = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };
            tableColumn.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");
            tableColumn.SetBinding(VisualElement.BackgroundColorProperty, "PendingOrderColor");
            tableColumn.Children.Add(phoneOrderLayout, 0, 0);
            tableColumn.Children.Add(tableScrollView, 0, 1);

            // products
            listProductListView = new FlowListView
            {
                HasUnevenRows = false,
                IsPullToRefreshEnabled = false,
                RowHeight = 150,
                SeparatorVisibility = SeparatorVisibility.None
            };
            listProductListView.SetBinding(VisualElement.HeightRequestProperty, "ScrollViewHeight");
            listProductListView.SetBinding(FlowListView.FlowColumnCountProperty, "FlowListViewColumnCount");
            listProductListView.SetBinding(FlowListView.FlowItemTappedCommandProperty, "SelectListProductCommand");
            listProductListView.SetBinding(FlowListView.FlowItemsSourceProperty, "ListProducts");
            listProductListView.SetBinding(FlowListView.FlowLastTappedItemProperty, "SelectedListProduct");
            listProductListView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");
            listProductListView.SetValue(FlowListView.FlowColumnTemplateProperty, new DataTemplate(LoadItemTemplate));

            var productScrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = listProductListView
            };

            var productGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(3) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };
            productGrid.Children.Add(productScrollView, 0, 1);

            // categories
            refreshCategories = new CircleImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Source = "download.png"
            };
            refreshCategories.SetBinding(VisualElement.IsVisibleProperty, "IsPOS");

            var refreshLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            refreshLayout.Children.Add(refreshCategories);

            categoryListView = new FlowListView
            {
                HasUnevenRows = false,
                IsPullToRefreshEnabled = false,
                RowHeight = 100,
                SeparatorVisibility = SeparatorVisibility.None
            };
            categoryListView.SetValue(FlowListView.FlowColumnCountProperty, 2);
            categoryListView.SetBinding(FlowListView.FlowItemTappedCommandProperty, "GoToProductCommand");
            categoryListView.SetBinding(FlowListView.FlowItemsSourceProperty, "Categories");
            categoryListView.SetBinding(FlowListView.FlowLastTappedItemProperty, "SelectedCategory");
            categoryListView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");
            categoryListView.SetValue(FlowListView.FlowColumnTemplateProperty, new DataTemplate(CreateCategoryItemView));

            var categoryScrollView = new ScrollView
            {
                Margin = new Thickness(3),
                BackgroundColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = categoryListView
            };

            var categoryGrid = new Grid
            {
                BackgroundColor = Color.Gray,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };
            categoryGrid.Children.Add(refreshLayout, 0, 0);
            categoryGrid.Children.Add(categoryScrollView, 0, 1);

            // page layout
            var columnsGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#D6D6D6"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            columnsGrid.Children.Add(ticketGrid, 0, 0);
            columnsGrid.Children.Add(tableColumn, 1, 0);
            columnsGrid.Children.Add(productGrid, 2, 0);
            columnsGrid.Children.Add(categoryGrid, 3, 0);

            var outerGrid = new Grid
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
            outerGrid.Children.Add(columnsGrid, 1, 1);

            // busy overlay
            var busyLayout = new StackLayout
            {
                Padding = new Thickness(12),
                BackgroundColor = Color.FromHex("#80000000")
            };
            AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.PositionProportional);
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyLayout.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Working....Please wait.",
                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Label)),
                TextColor = Color.White
            });

            var rootGrid = new Grid();
            rootGrid.Children.Add(outerGrid);
            rootGrid.Children.Add(busyLayout);

            Content = rootGrid;
        }
    }
}
