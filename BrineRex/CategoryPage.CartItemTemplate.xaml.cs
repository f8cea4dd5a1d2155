/*
 * Builds the cart row template for the category page's list. Each row is a three-column grid
 * holding an editable quantity, an editable unit price and a label with the kitchen name and
 * notes. Both entries bind two-way to the row's item. They route their Completed, Focused and
 * Unfocused events to the page's handlers. A nested converter turns currency text typed into the
 * price entry back into the bound property's numeric type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BrineRex.Helpers;
using BrineRex.Models;
using Xamarin.Forms;


namespace BrineRex
{
    public partial class CategoryPage : ContentPage
    {
        private DataTemplate CreateCartItemTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // controls and its own event subscriptions.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(5) };
                // Widths 70 and 80 match the WidthRequest of the quantity and price entries, and
                // the star column takes whatever width remains for the name and notes.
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
                // The "#.#" format shows at most one decimal digit and drops zeros: 1.5 shows
                // "1.5", 3 shows "3", 0.5 shows ".5" and 0 shows an empty entry.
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
                // On display the converter passes the value through so that "{0:c}" renders it as
                // currency; on write-back, ConvertBack parses the edited text.
                price.SetBinding(Entry.TextProperty, "UnitPrice", BindingMode.TwoWay, new CurrencyConverter(), "{0:c}");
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
                nameNotesLabel.SetBinding(Label.TextProperty, "KitchenNameNotes", BindingMode.TwoWay);
                notesLayout.Children.Add(nameNotesLabel);
                grid.Children.Add(notesLayout);

                return new ViewCell { View = grid };
            });
        }

        internal class CurrencyConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                decimal result;
                // NumberStyles.Currency accepts the current culture's symbol, group separators and
                // decimal point, so "$1,234.50" under en-US parses to 1234.50.
                if (decimal.TryParse(value as string, NumberStyles.Currency, CultureInfo.CurrentCulture, out result))
                    return System.Convert.ChangeType(result, Nullable.GetUnderlyingType(targetType) ?? targetType, CultureInfo.CurrentCulture);
                // Text that fails to parse, or a value that is not a string, is returned
                // unchanged.
                return value;
            }
        }
    }
}
