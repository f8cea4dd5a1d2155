/*
 * Builds, in code, the Xamarin.Forms views this page uses to show data: a three-column list row
 * for a ticket line item and a single-label tile that shows a name. Neither method holds any data.
 * Each returns a new view tree whose labels read their text through bindings, so the text appears
 * only once a binding context with the matching properties is set. The static flags are shared
 * state at class level, not per page instance.
 */
using DLToolkit.Forms.Controls;
using BrineRex.Helpers;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    public partial class CategoryCloud : ContentPage
    {
        /// <summary>
        /// Static, so every CategoryCloud instance reads and writes the same five flags, and they
        /// keep their values across instances for the life of the process.
        /// </summary>
        public static bool isSelectedCar = false,isSelectedGuests=false, isSelectedCategory = false,userSelNotes=false,userSelOrderNotes=false;

        /// <summary>
        /// Lays out one ticket row: name and notes in a star column that takes the remaining width,
        /// then fixed 60- and 40-unit columns for price and quantity. It returns a fresh cell on
        /// each call, so rows never share views.
        /// </summary>
        private ViewCell CreateTicketItemCell()
        {
            var itemGrid = new Grid
            {
                Padding = new Thickness(5)
            };
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var nameStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Placed in the first, flexible column so long text wraps instead of pushing the price
            // and quantity columns out of view.
            Grid.SetColumn(nameStack, 0);

            var nameNotesLabel = new Label
            {
                StyleId = "nameNotesLabel",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            nameNotesLabel.SetBinding(Label.TextProperty, "POSNameNotes", BindingMode.TwoWay);
            nameStack.Children.Add(nameNotesLabel);
            itemGrid.Children.Add(nameStack);

            var priceLabel = new Label
            {
                StyleId = "Price",
                BackgroundColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Yellow,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 60
            };
            Grid.SetColumn(priceLabel, 1);
            // The "c" format uses the current culture, so a UnitPrice of 3.5 shows as "$3.50"
            // under en-US.
            priceLabel.SetBinding(Label.TextProperty, "UnitPrice", stringFormat: "{0:c}");
            itemGrid.Children.Add(priceLabel);

            var quantityLabel = new Label
            {
                StyleId = "Quantity",
                BackgroundColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Yellow,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 60
            };
            Grid.SetColumn(quantityLabel, 2);
            // In this custom format the leading x is literal text and #.# gives at most one
            // decimal digit, so 2 shows as "x2", 1.5 as "x1.5", and 0 as just "x".
            quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "{0:x#.#}");
            itemGrid.Children.Add(quantityLabel);

            return new ViewCell { View = itemGrid };
        }

        /// <summary>
        /// Builds a tile with one star row and one star column, so the bold, word-wrapped Name
        /// label fills the tile and stays centred both ways.
        /// </summary>
        private Grid CreateNameTileView()
        {
            var outerGrid = new Grid
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.DarkGray
            };

            var innerGrid = new Grid
            {
                Margin = new Thickness(1)
            };
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.WhiteSmoke,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            innerGrid.Children.Add(nameLabel);

            outerGrid.Children.Add(innerGrid);
            return outerGrid;
        }
    }
}
