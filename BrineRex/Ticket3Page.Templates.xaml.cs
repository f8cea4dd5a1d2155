/*
 * Builds in code the two row layouts of Ticket3Page: a ViewCell for one ticket item, with editable
 * quantity and price entries and a notes label, and a grid tile for one open sale order, with its
 * details, balance and totals. Both methods create their controls and then fill them through
 * bindings to properties of whatever object becomes their binding context, so neither holds data
 * itself. The item cell also routes its entries' Completed and Focused events to handlers on this
 * page. The tile takes its height and balance colour from the bound object.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    public partial class Ticket3Page : ContentPage
    {
        /// <summary>
        /// Creates every control first and only then configures and nests them; the returned cell
        /// is typed as object and has its own name scope, so the names Quantity and Price are
        /// registered per cell, not on the page.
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

            // The scope is attached before any name is registered in it, and a fresh scope on each
            // call lets every cell register the same two names.
            NameScope.SetNameScope(cell, nameScope);

            ((INameScope)nameScope).RegisterName("Quantity", quantityEntry);

            // StyleId takes the registered name only when nothing has set one yet, so an existing
            // identifier is kept.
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

            // Quantity and price get fixed 60-unit columns, and the star column takes whatever
            // width is left for the notes.
            quantityColumn.Width = new GridLength(60.0);

            itemGrid.ColumnDefinitions.Add(quantityColumn);

            priceColumn.Width = new GridLength(60.0);

            itemGrid.ColumnDefinitions.Add(priceColumn);

            notesColumn.Width = GridLength.Star;

            itemGrid.ColumnDefinitions.Add(notesColumn);

            Grid.SetColumn(quantityEntry, 0);

            quantityEntry.BackgroundColor = Color.Silver;

            // Every generated quantity entry attaches the same page handler, so the sender is what
            // identifies which row's entry fired.
            quantityEntry.Completed += Quantity_Completed;

            quantityEntry.FontAttributes = FontAttributes.Bold;

            quantityEntry.FontSize = Device.GetNamedSize(NamedSize.Small, quantityEntry);

            quantityEntry.HorizontalOptions = LayoutOptions.StartAndExpand;

            quantityEntry.Keyboard = Keyboard.Numeric;

            // The custom format #.# drops trailing zeros and shows at most one decimal: 3 displays
            // as 3, 1.5 as 1.5, and 0 as an empty entry, because # never forces a digit.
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

            priceEntry.Keyboard = Keyboard.Default;

            priceEntry.ReturnType = ReturnType.Done;

            // The price passes through CategoryPage.CurrencyConverter and the current culture's
            // currency format; Entry.Text binds two-way by default, so typed text flows back to
            // UnitPrice through that converter.
            priceEntry.SetBinding(Entry.TextProperty, new Binding("UnitPrice", converter: new CategoryPage.CurrencyConverter(), stringFormat: "{0:c}"));

            priceEntry.TextColor = Color.DarkRed;

            priceEntry.VerticalOptions = LayoutOptions.CenterAndExpand;

            priceEntry.WidthRequest = 60.0;

            itemGrid.Children.Add(priceEntry);

            // The notes stack sits in the star column, so the word-wrapped label wraps within the
            // width left after the two entries.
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

            itemGrid.Children.Add(notesLayout);

            // The view is set last, on the fully built grid, and the cell is returned, not the
            // grid, so the name scope registered on the cell stays with these controls.
            cell.View = itemGrid;

            return cell;
        }

        /// <summary>
        /// Builds one open-order tile for the orders list, bound to that order's SaleOrderDto:
        /// notes, number, creator, date, table, customer and balance on the grey area, the totals
        /// beside it and a green bookmark strip on the right (the layout of Ticket3Page.xaml).
        /// </summary>
        private object LoadSaleOrderTemplate()
        {
            // Font sizes are looked up once per call and shared by every label the tile creates;
            // TotalLabel captures small from here.
            var small = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            var medium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            // Binds Text to one property path with an optional format; a null format shows the
            // bound value without added text.
            Label WhiteLabel(string path, string format, double fontSize, FontAttributes fontAttributes, TextAlignment alignment)
            {
                var label = new Label { FontAttributes = fontAttributes, FontSize = fontSize, HorizontalTextAlignment = alignment, LineBreakMode = LineBreakMode.WordWrap, TextColor = Color.White };
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
                return label;
            }

            // Keeps the default text colour, unlike the white labels on the grey area, and lets
            // the caller choose wrapping so Grand Total stays on one line.
            Label TotalLabel(string path, string format, LineBreakMode lineBreakMode)
            {
                var label = new Label { FontSize = small, LineBreakMode = lineBreakMode };
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
                return label;
            }

            var orderLayout = new StackLayout();
            orderLayout.Children.Add(WhiteLabel("PreAuthCustomerNameNotes", null, medium, FontAttributes.Bold, TextAlignment.Center));
            orderLayout.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    WhiteLabel("OrderNumber", "#{0}", small, FontAttributes.Bold, TextAlignment.Center),
                    WhiteLabel("CreatedBy", " {0}", small, FontAttributes.Bold, TextAlignment.Center)
                }
            });
            orderLayout.Children.Add(WhiteLabel("OrderDate", null, small, FontAttributes.None, TextAlignment.Center));

            var nameLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    WhiteLabel("TableName", "{0}", small, FontAttributes.Bold, TextAlignment.Start),
                    WhiteLabel("CustomerOrProviderName", null, small, FontAttributes.None, TextAlignment.Start)
                }
            };

            // The background binds to the order's BackgroundColor, so the band's colour varies per
            // order, and the fixed 50-unit height keeps the vertically centred text in a band of
            // constant size.
            var balanceLabel = WhiteLabel("BalanceDue", "Balance Due: {0:c}", medium, FontAttributes.Bold, TextAlignment.Center);
            balanceLabel.HeightRequest = 50;
            balanceLabel.VerticalTextAlignment = TextAlignment.Center;
            balanceLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));

            var containerGrid = new Grid { BackgroundColor = Color.Gray, Padding = new Thickness(10) };
            // Three auto rows size to their content: header details, table and customer names,
            // then the balance band.
            containerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            containerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            containerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Children.Add(view, column, row) places each part; all three share column 0 of a grid
            // with no column definitions.
            containerGrid.Children.Add(orderLayout, 0, 0);
            containerGrid.Children.Add(nameLayout, 0, 1);
            containerGrid.Children.Add(balanceLabel, 0, 2);

            var totalsLayout = new StackLayout { Spacing = 4, VerticalOptions = LayoutOptions.Center };
            totalsLayout.Children.Add(TotalLabel("SubtotalBeforeTax", "SubTotal: {0:c}", LineBreakMode.WordWrap));
            totalsLayout.Children.Add(TotalLabel("SaleTax", "SaleTax: {0:c}", LineBreakMode.WordWrap));
            totalsLayout.Children.Add(TotalLabel("Tips", "Tips: {0:c}", LineBreakMode.WordWrap));
            totalsLayout.Children.Add(TotalLabel("GrandTotal", "Grand Total: {0:c}", LineBreakMode.NoWrap));
            totalsLayout.Children.Add(TotalLabel("PaidAmount", "Paid: {0:c}", LineBreakMode.WordWrap));
            totalsLayout.Children.Add(TotalLabel("PreAuthAmount", "Pre-Auth: {0:c}", LineBreakMode.WordWrap));

            var tileGrid = new Grid { Padding = new Thickness(5) };
            // The tile height comes from FlowListViewRowHeight on the bound order, not from the
            // height of its content.
            tileGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("FlowListViewRowHeight"));
            // After the 10-unit strip and column spacing, the rest splits 2 to 1: of 150 units,
            // the grey area gets 100 and the totals 50.
            tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            tileGrid.Children.Add(containerGrid, 0, 0);
            tileGrid.Children.Add(totalsLayout, 1, 0);
            // The strip is an empty grid that shows only its colour.
            tileGrid.Children.Add(new Grid { BackgroundColor = Color.LightSeaGreen }, 2, 0);

            return tileGrid;
        }
    }
}
