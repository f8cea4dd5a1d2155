/*
 * Builds, in code, the view for one item in a list: a colored grid with an image and a price on
 * the left, and the item's name and available quantity on the right. Every value is bound by
 * property name, so the view shows whatever object becomes its binding context. Columns 1 and 3
 * hold nothing and act only as fixed gaps.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;

using BrineRex.Models;
using ImageCircle.Forms.Plugin.Abstractions;
using BrineRex.Helpers;
using Autofac;

namespace BrineRex
{
    public partial class CategoryCloud : ContentPage
    {
        /// <summary>
        /// Creates a new, separate view tree on each call and keeps no state between calls, so each
        /// list row can get its own copy.
        /// </summary>
        private View LoadItemTemplate()
        {
            // The grid has 5 units of padding and a 10-unit margin on each side. Its background
            // color has alpha 1.0, so it is fully opaque.
            var grid_1 = new global::Xamarin.Forms.Grid {
                Padding = new global::Xamarin.Forms.Thickness(5.0, 5.0, 5.0, 5.0),
                Margin = new global::Xamarin.Forms.Thickness(10.0, 10.0, 10.0, 10.0),
                BackgroundColor = new global::Xamarin.Forms.Color(0.20000000298023224, 0.4000000059604645, 0.6000000238418579, 1.0),
            };
            grid_1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {
                // "80" gives a fixed 80-unit column, the same as the image's width request, so the
                // image fills column 0.
                Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("80"),
            });
            grid_1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {
                // This 2-unit empty column keeps the text in column 2 from touching the image.
                Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2"),
            });
            grid_1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {
                // The star column takes whatever width is left. For example, a 300-unit grid minus
                // 10 units of padding, 80, 2 and 5 leaves 203 units for the name and quantity.
                Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"),
            });
            grid_1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {
                Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("5"),
            });

            var itemImage = new global::Xamarin.Forms.Image {
                // AspectFill crops the picture to fill the whole 80 by 80 box. The light gray
                // background shows while no image is loaded.
                HeightRequest = 80,
                WidthRequest = 80,
                BackgroundColor = global::Xamarin.Forms.Color.LightGray,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand,
                Aspect = global::Xamarin.Forms.Aspect.AspectFill,
            };
            itemImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ImageUri");
            global::Xamarin.Forms.Grid.SetColumn(itemImage, 0);

            var itemPrice = new global::Xamarin.Forms.Label {
                VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.End,
                TextColor = global::Xamarin.Forms.Color.Yellow,
                FontSize = 18,
                LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap,
            };
            // The "{0:c}" format shows the price as currency in the current culture. For example,
            // 4.5 becomes "$4.50" under en-US.
            itemPrice.SetBinding(global::Xamarin.Forms.Label.TextProperty, "LowestPrice", stringFormat: "{0:c}");

            var stackLayout_2 = new global::Xamarin.Forms.StackLayout {
                Orientation = global::Xamarin.Forms.StackOrientation.Vertical,
                Children = {
                    itemImage,
                    new global::Xamarin.Forms.StackLayout {
                        Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
                        HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand,
                        Children = {
                            itemPrice
                        }
                    }
                },
            };
            // With no row definitions, the grid has one implicit row, so (0, 0) puts the image and
            // price stack in the first column.
            grid_1.Children.Add(stackLayout_2, 0, 0);

            var itemName = new global::Xamarin.Forms.Label {
                TextColor = global::Xamarin.Forms.Color.White,
                FontSize = 16,
                LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap,
            };
            itemName.SetBinding(global::Xamarin.Forms.Label.TextProperty, "NameOnPOS");

            var itemAvailable = new global::Xamarin.Forms.Label {
                FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Small, typeof(global::Xamarin.Forms.Label)),
                TextColor = global::Xamarin.Forms.Color.LightBlue,
                LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap,
            };
            // AvailableQty is shown without any format string.
            itemAvailable.SetBinding(global::Xamarin.Forms.Label.TextProperty, "AvailableQty");

            var stackLayout_3 = new global::Xamarin.Forms.StackLayout {
                Spacing = 4.0,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand,
                Children = {
                    itemName,
                    new global::Xamarin.Forms.StackLayout {
                        Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
                        Children = {
                            itemAvailable
                        }
                    }
                },
            };
            // Column 2 is the star column, so long names wrap within the remaining width instead
            // of pushing the layout wider.
            grid_1.Children.Add(stackLayout_3, 2, 0);
            return grid_1;
        }
    }
}
