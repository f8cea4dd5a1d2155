/*
 * Builds, in code, the views for two item templates of Category2Page: a category tile and an
 * editable ticket line. Each method creates new controls whose bindings name a property path, so
 * every returned view takes its values from the item set as its binding context. The tile is a
 * name label beside a colour strip, inside a dark grey frame. The ticket line holds two entries
 * bound two-way to Quantity and UnitPrice and a label for KitchenNameNotes, laid out in
 * fixed-width columns and returned in a ViewCell.
 */
using Xamarin.Forms;

namespace BrineRex
{
    public partial class Category2Page : ContentPage
    {
        /// <summary>
        /// Builds one category tile for the flow list.
        /// </summary>
        private object LoadCategoryTemplate()
        {
                // Centred, word-wrapped text lets a long category name wrap onto several lines
                // inside the tile instead of being cut off.
                Label nameLabel = new Label
                {
                    BackgroundColor = Color.FloralWhite,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.FromHex("#303030"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                // The strip has no children, so only its bound CatColor background shows, filling
                // the 15-unit column.
                Grid colorStrip = new Grid();
                colorStrip.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CatColor"));

                // The star column takes whatever the 15-unit strip leaves. For example, if
                // mainGrid is 120 wide, the 1-unit margin leaves 118, giving the name 103 less the
                // grid's column spacing.
                Grid grid = new Grid
                {
                    Margin = new Thickness(1),
                    BackgroundColor = Color.FloralWhite,
                    RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(15) }
                }
                };
                grid.Children.Add(nameLabel, 0, 0);
                grid.Children.Add(colorStrip, 1, 0);

                // The dark grey background shows through the inner grid's 1-unit margin as a thin
                // border, and the outer 2-unit margin separates neighbouring tiles.
                Grid mainGrid = new Grid
                {
                    Margin = new Thickness(2),
                    BackgroundColor = Color.DarkGray,
                    Children =
                {
                        grid
                }

                };

                return mainGrid;
        }

        /// <summary>
        /// Builds one editable ticket line; the handlers wired here (Quantity_Completed,
        /// Price_Completed and the Focused ones) are in the other part of this partial class.
        /// </summary>
        private object LoadTicketItemTemplate()
        {
                // WidthRequest 70 matches the width of the first grid column.
                Entry quantityLabel = new Entry
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    StyleId = "Quantity",
                    Keyboard = Keyboard.Numeric,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Silver,
                    ReturnType = ReturnType.Done,
                    FontAttributes = FontAttributes.Bold,
                    WidthRequest=70,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry))
                };
                // With "#.#", 2 shows as "2" and 2.26 as "2.3". Zero shows no digits because both
                // placeholders are optional.
                quantityLabel.SetBinding(Entry.TextProperty, new Binding("Quantity", BindingMode.TwoWay, stringFormat: "{0:#.#}"));
                quantityLabel.Completed += Quantity_Completed;
                quantityLabel.Focused += Quantity_Focused;


                // WidthRequest 80 matches the second grid column. The currency text is why this
                // entry uses the default keyboard and not the numeric one.
                Entry priceLabel = new Entry
                {
                    BackgroundColor = Color.Silver,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    StyleId = "Price",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                    ReturnType = ReturnType.Done,
                    Keyboard = Keyboard.Default,
                    WidthRequest=80,
                    TextColor = Color.DarkRed
                };
                // The "c" format adds the current culture's currency symbol, so 3.5 shows as a
                // currency string such as "£3.50". The text typed back is parsed as currency into
                // UnitPrice, which the default keyboard does not limit.
                priceLabel.SetBinding(Entry.TextProperty, new Binding("UnitPrice", BindingMode.TwoWay, new CategoryPage.CurrencyConverter(), stringFormat: "{0:c}"));
                priceLabel.Completed += Price_Completed;
                priceLabel.Focused += Price_Focused;


                // The notes are display-only here, in white text that wraps within the last
                // column.
                Label kitchenCommentLabel = new Label
                {
                    StyleId = "nameNotesLabel",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                kitchenCommentLabel.SetBinding(Label.TextProperty, new Binding("KitchenNameNotes", BindingMode.TwoWay));

                // With a 400-wide row, padding 5 leaves 390. After the 70 and 80 columns and two
                // default 6-unit column gaps, the notes column gets 228.
                Grid grid = new Grid
                {
                    Padding = new Thickness(5),
                    ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(70) },
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
                };
                grid.Children.Add(quantityLabel, 0, 0);
                grid.Children.Add(priceLabel, 1, 0);
                grid.Children.Add(new StackLayout { Children = { kitchenCommentLabel }, Orientation = StackOrientation.Horizontal, Spacing = 4, VerticalOptions = LayoutOptions.CenterAndExpand }, 2, 0);


                // The grid is wrapped in a ViewCell because list rows must be Cells, unlike the
                // tile, which returns its Grid directly.
                return new ViewCell { View = grid };
        }
    }
}
