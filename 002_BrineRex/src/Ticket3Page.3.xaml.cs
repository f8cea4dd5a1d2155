using BrineRex.Services;
using BrineRex.Classes;
using BrineRex.Providers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using BrineRex.Models;
using Xamarin.Forms.Xaml;
using StarMicronics.InnerMobile.StarIO;
using ZXing.Net.Mobile.Forms;
using BrineRex.StarClasses;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Plugin.SimpleAudioPlayer;
using BrineRex.Localization;

namespace BrineRex
{
    public partial class Ticket3Page : ContentPage
    {
        /// <summary>
        /// Builds one ViewCell per ticket line, bound to that line's Quantity, UnitPrice and
        /// KitchenNameNotes; each call returns a fresh cell, so no controls are shared between
        /// rows.
        /// </summary>
        private object LoadTicketItemTemplate()
        {
            ColumnDefinition quantityColumn = new ColumnDefinition();

            ColumnDefinition priceColumn = new ColumnDefinition();

            ColumnDefinition notesColumn = new ColumnDefinition();

            Entry quantityEntry = new Entry();

            Entry priceEntry = new Entry();

            Label kitchenNotesLabel = new Label();

            StackLayout notesLayout = new StackLayout();

            Grid itemGrid = new Grid();

            ViewCell cell = new ViewCell();

            NameScope nameScope = new NameScope();

            // The scope is per cell, so every row can register the same names "Quantity" and
            // "Price" without a duplicate-name clash.
            NameScope.SetNameScope(cell, nameScope);

            ((INameScope)nameScope).RegisterName("Quantity", quantityEntry);

            // A StyleId already set is kept; only an unset one takes the registered name.
            if (quantityEntry.StyleId == null)
            {
                quantityEntry.StyleId = "Quantity";
            }

            ((INameScope)nameScope).RegisterName("Price", priceEntry);

            if (priceEntry.StyleId == null)
            {
                priceEntry.StyleId = "Price";
            }

            itemGrid.Padding = new Thickness(5.0);

            // Columns are added in order, so indexes 0, 1 and 2 below map to quantity, price and
            // notes; the notes column takes whatever width remains after the two fixed 60-unit
            // columns.
            quantityColumn.Width = new GridLength(60.0);

            itemGrid.ColumnDefinitions.Add(quantityColumn);

            priceColumn.Width = new GridLength(60.0);

            itemGrid.ColumnDefinitions.Add(priceColumn);

            notesColumn.Width = GridLength.Star;

            itemGrid.ColumnDefinitions.Add(notesColumn);

            Grid.SetColumn(quantityEntry, 0);

            quantityEntry.BackgroundColor = Color.Silver;

            quantityEntry.Completed += Quantity_Completed;

            quantityEntry.FontAttributes = FontAttributes.Bold;

            quantityEntry.FontSize = Device.GetNamedSize(NamedSize.Small, quantityEntry);

            quantityEntry.HorizontalOptions = LayoutOptions.StartAndExpand;

            quantityEntry.Keyboard = Keyboard.Numeric;

            // "#.#" shows at most one decimal and drops a zero integer part: 2 shows as "2", 2.25
            // as "2.3", 0.5 as ".5", and 0 as an empty box.
            quantityEntry.SetBinding(Entry.TextProperty, new Binding("Quantity", stringFormat: "{0:#.#}"));

            quantityEntry.VerticalOptions = LayoutOptions.CenterAndExpand;

            quantityEntry.WidthRequest = 60.0;

            itemGrid.Children.Add(quantityEntry);

            Grid.SetColumn(priceEntry, 1);

            priceEntry.BackgroundColor = Color.Silver;

            priceEntry.Completed += Price_Completed;

            priceEntry.Focused += Price_Focused;

            priceEntry.FontSize = Device.GetNamedSize(NamedSize.Small, priceEntry);

            priceEntry.HorizontalOptions = LayoutOptions.CenterAndExpand;

            // The text is shown in currency format ("{0:c}"), so the box can hold a currency
            // symbol and group separators that a numeric keyboard may not offer.
            priceEntry.Keyboard = Keyboard.Default;

            priceEntry.ReturnType = ReturnType.Done;

            priceEntry.SetBinding(Entry.TextProperty, new Binding("UnitPrice", stringFormat: "{0:c}"));

            priceEntry.TextColor = Color.DarkRed;

            priceEntry.VerticalOptions = LayoutOptions.CenterAndExpand;

            priceEntry.WidthRequest = 60.0;

            itemGrid.Children.Add(priceEntry);

            Grid.SetColumn(notesLayout, 2);

            notesLayout.Orientation = StackOrientation.Horizontal;

            notesLayout.Spacing = 4.0;

            notesLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

            kitchenNotesLabel.FontSize = Device.GetNamedSize(NamedSize.Small, kitchenNotesLabel);

            kitchenNotesLabel.LineBreakMode = LineBreakMode.WordWrap;

            kitchenNotesLabel.SetBinding(Label.TextProperty, new Binding("KitchenNameNotes"));

            kitchenNotesLabel.TextColor = Color.White;

            kitchenNotesLabel.VerticalOptions = LayoutOptions.CenterAndExpand;

            notesLayout.Children.Add(kitchenNotesLabel);

            // The notes stack is added only after its label, so the row is complete before it is
            // attached to the cell.
            itemGrid.Children.Add(notesLayout);

            cell.View = itemGrid;

            return cell;
        }
    }
}
