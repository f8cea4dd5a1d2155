/*
 * Builds the data template that draws each category item as a bordered row: the item's Name in a
 * label, with a narrow strip coloured by its CatColor. The bindings resolve against each item's
 * binding context.
 */
using Polly;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace BrineRex
{
	public partial class CategoryPage : ContentPage
	{
        private DataTemplate CreateCategoryTemplate()
        {
            // The factory runs once for each rendered item, so every item gets its own set of
            // controls.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    BackgroundColor = Color.FloralWhite,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.FromRgb(48, 48, 48),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The path is a plain string, so it must match the item's property name exactly.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);

                var colorStrip = new Grid();
                // The empty grid has no content and shows only its bound background colour.
                colorStrip.SetBinding(VisualElement.BackgroundColorProperty, "CatColor");
                Grid.SetRow(colorStrip, 0);
                Grid.SetColumn(colorStrip, 1);

                var innerGrid = new Grid
                {
                    Margin = new Thickness(1),
                    BackgroundColor = Color.FloralWhite
                };
                innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // The star column takes whatever width remains after the fixed 15-unit strip and
                // the column spacing.
                innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
                innerGrid.Children.Add(nameLabel);
                innerGrid.Children.Add(colorStrip);

                // The dark gray shows through the inner grid's 1-unit margin as a thin border.
                var outerGrid = new Grid
                {
                    Margin = new Thickness(2),
                    BackgroundColor = Color.DarkGray
                };
                outerGrid.Children.Add(innerGrid);

                return outerGrid;
            });
        }
    }
}
