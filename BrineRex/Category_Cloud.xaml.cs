/*
 * Builds, in code, the view for one category entry: a word-wrapped name label beside a narrow
 * color strip, bound to the item's Name and CatColor and nested in two grids that frame it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlFilePath("Pages\\CategoryCloud.xaml")]
    public partial class CategoryCloud : ContentPage
    {
        private static View CreateCategoryItemView()
        {
            var nameLabel = new Label
            {
                BackgroundColor = Color.FloralWhite,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.FromRgb(48, 48, 48),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // No binding source is set, so the text comes from whatever BindingContext the
            // returned view inherits.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);

            var colorBar = new Grid();
            // The strip is an empty grid, so all it shows is its bound background color.
            colorBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CatColor"));
            Grid.SetRow(colorBar, 0);
            Grid.SetColumn(colorBar, 1);

            var innerGrid = new Grid
            {
                Margin = new Thickness(1),
                BackgroundColor = Color.FloralWhite
            };
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Column 0 takes whatever width the fixed 15-unit strip leaves, so a wider cell widens
            // only the label.
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
            innerGrid.Children.Add(nameLabel);
            innerGrid.Children.Add(colorBar);

            // This dark gray shows only through the inner grid's 1-unit margin, forming a thin
            // border.
            var outerGrid = new Grid
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.DarkGray
            };
            outerGrid.Children.Add(innerGrid);

            return outerGrid;
        }
    }
}
