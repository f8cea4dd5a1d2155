/*
 * Shows a modal options page for one sale-order item and applies the chosen add-ons to that item.
 * The constructor finds the item's product in App.Categories and gathers the product's add-on
 * groups and the modifiers of its categories; initActions then builds pickers, switches and two
 * entry boxes into mainStackLayout. Picker and switch handlers add or remove ModifierDto entries
 * on the item right away and keep a running price delta in _saleOrderItemAddOn. Submit folds that
 * delta and the typed note and price into the item; cancel clears every modifier and restores the
 * pre-discount unit price.
 */
using System;
using System.Collections.Generic;
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.Essentials;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddonPage : ContentPage
    {
        /// <summary>
        /// Add-on groups of the matched product; each one becomes a section in initActions.
        /// </summary>
        List<AddOnGroupDto> _addonGroupList;
        /// <summary>
        /// The order item being edited; handlers change its Modifiers list directly while the page
        /// is open.
        /// </summary>
        private readonly SaleOrderItemDto _saleOrderItem;
        /// <summary>
        /// Running price change from this visit, added to the item's UnitPrice only when submit is
        /// clicked.
        /// </summary>
        private SaleOrderItemAddOn _saleOrderItemAddOn;

        /// <summary>
        /// Modifiers from every category attached to the product, shown together under "Common
        /// options".
        /// </summary>
        List<ModifierDto> _modifierList;

        public int FlowListViewColumnCount { get; set; }
        public int ScrollViewHeight { get; set; }

        /// <summary>
        /// Created in code, not in XAML, so they are read directly in submitBtn_Clicked.
        /// </summary>
        Entry noteEntry = new Entry();
        Entry priceEntry = new Entry();

        public AddonPage(SaleOrderItemDto saleOrderItem)
        {
            var listProductDto = new ListProductDto();
            // If no category matches, listProductDto stays a fresh ListProductDto and the product
            // search is skipped.
            var categoryDto = App.Categories.Where(x => x.Id == saleOrderItem.CategoryId).FirstOrDefault();
            if(categoryDto != null)
            {
                listProductDto = categoryDto.ListProducts.Where(x => x.Id == saleOrderItem.ListProductId).FirstOrDefault();
                // Adds the matched category to the product's own Categories list so the modifier
                // loop below reads it.
                listProductDto.Categories.Add(categoryDto);
            }

            _addonGroupList = listProductDto.AddonGroups.ToList();

            _saleOrderItem = saleOrderItem;
            _saleOrderItemAddOn = new SaleOrderItemAddOn();

            _modifierList = new List<ModifierDto>();
            foreach (var cat in listProductDto.Categories)
            {
                foreach (var modifier in cat.Modifiers)
                {
                    _modifierList.Add(modifier);
                }

            }
            Title = saleOrderItem.Name?.ToUpper() + "'s OPTIONS";

            // Screens up to 720 wide get one column and wider ones get two; ScrollViewHeight
            // leaves 180 units for other content, e.g. 800 gives 620.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else
            {
                FlowListViewColumnCount = 2;
            }
            ScrollViewHeight = App.ScreenHeight - 180;
            // Must run before initActions, which adds children to mainStackLayout, a control the
            // XAML creates.
            InitializeComponent();
            
            initActions();
        }

        void initActions()
        {

            StackLayout stackListLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand

            };
            foreach (var addOnGroup in _addonGroupList)
            {
                Label label = new Label
                {
                    Text = addOnGroup.Name
                };

                StackLayout layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Set inside the loop, so the outer layout only gets these settings when there is
                // at least one group.
                stackListLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                stackListLayout.Margin = new Thickness(10, 0, 10, 0);

                layout.Children.Add(new Label { Text = Environment.NewLine + " ", FontSize = 20 });
                // Required groups get "(required)" in their heading, but the page does not check
                // that a choice was made.
                var isRequired = addOnGroup.IsRequired ? "(required)" : "";
                layout.Children.Add(new Label { Text = "Select " + addOnGroup.Name + " " + isRequired + " ", FontSize = 18, TextColor = Color.DarkRed, TextDecorations = TextDecorations.Underline });


                // Only "RadioButton" and "CheckBox" groups get input controls; any other type
                // shows just its heading.
                switch (addOnGroup.AddOnType)
                {
                    case "RadioButton":
                        var myPickerControl = new Picker
                        {
                            Title = (addOnGroup.Name ?? "")
                        };
                        myPickerControl.HorizontalOptions = LayoutOptions.FillAndExpand;
                        myPickerControl.VerticalOptions = LayoutOptions.StartAndExpand;
                        List<string> addOnItemDropdownList = new List<string>();
                        foreach (var addOnItem in addOnGroup.AddOnItems)
                        {
                            string varDisplayPrice = addOnItem.Price > 0 ? String.Format("+{0:c}", addOnItem.Price) : "";
                            addOnItemDropdownList.Add(String.Format("{0} {1} {2}", addOnItem.Name, '\u001e', varDisplayPrice));
                        }
                        myPickerControl.ItemsSource = addOnItemDropdownList;
                        myPickerControl.SelectedIndexChanged += MyPicker_SelectedIndexChanged;
                        layout.Children.Add(myPickerControl);

                        break;
                    case "CheckBox":
                        foreach (var addOnItem in addOnGroup.AddOnItems)
                        {
                            // Stored on the item so SwitchControl_Toggled can rebuild the same
                            // note from the BindingContext alone.
                            addOnItem.AddOnGroupName = addOnGroup.Name;
                            StackLayout layoutAddOn = new StackLayout {
                                Orientation = StackOrientation.Horizontal
                            };
                            layoutAddOn.HorizontalOptions = LayoutOptions.FillAndExpand;
                            layoutAddOn.VerticalOptions = LayoutOptions.StartAndExpand;

                            string varDisplayPrice = addOnItem.Price > 0 ? String.Format("+{0:c}", addOnItem.Price) : "";
                            
  
                            layoutAddOn.Children.Add(new Label
                            {
                                Text = addOnItem.Name + " " + varDisplayPrice,
                                WidthRequest = 300
                            });
                            var switchControl = new Switch
                            {
                                Margin = new Thickness(50, 0, 0, 0),
                                BindingContext = addOnItem
                            };

                            // Turns the switch on if the item already has a modifier with this
                            // exact note, e.g. "SIZE: Large +$1.50".
                            if (_saleOrderItem.Modifiers
                                .Where(x => x.Note == addOnGroup.Name?.ToUpper() + ": " + addOnItem.Name + " " + varDisplayPrice)
                                .FirstOrDefault() != null)
                            {
                                switchControl.IsToggled = true;
                            }

                            // Subscribed after IsToggled is set, so switching a control on here
                            // does not fire the handler and add a second modifier or the price
                            // again.
                            switchControl.Toggled += SwitchControl_Toggled;
                            layoutAddOn.Children.Add(switchControl);

                            layout.Children.Add(layoutAddOn);
                        }

                        break;
                };

                stackListLayout.Children.Add(layout);
            }
            mainStackLayout.Children.Add(stackListLayout);


            // Add on to any order in the menu
            if (_modifierList != null && _modifierList.Any())
            {
                StackLayout layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                layout.VerticalOptions = LayoutOptions.StartAndExpand;
                layout.Margin = new Thickness(10, 0, 10, 0);
                layout.Children.Add(new Label { Text = Environment.NewLine + " ", FontSize = 20 });
                layout.Children.Add(new Label { Text = "Common options ", FontSize = 18, TextColor = Color.DarkRed, TextDecorations = TextDecorations.Underline });

                foreach (var modifierItem in _modifierList)
                {
                    StackLayout layoutModifier = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };
                    layoutModifier.HorizontalOptions = LayoutOptions.FillAndExpand;
                    layoutModifier.VerticalOptions = LayoutOptions.StartAndExpand;

                    string varDisplayPrice = modifierItem.Price > 0 ? String.Format("+{0:c}", modifierItem.Price) : "";

                    layoutModifier.Children.Add(new Label
                    {
                        Text = modifierItem.Note + " " + varDisplayPrice,
                        WidthRequest = 300
                    });
                    var switchControl = new Switch
                    {
                        Margin = new Thickness(50, 0, 0, 0),
                        BindingContext = modifierItem
                    };

                    if (_saleOrderItem.Modifiers
                                .Where(x => x.Note == modifierItem.Note?.ToUpper() + " " + varDisplayPrice)
                                .FirstOrDefault() != null)
                    {
                        switchControl.IsToggled = true;
                    }

                    switchControl.Toggled += GenericSwitchControl_Toggled;
                    layoutModifier.Children.Add(switchControl);

                    layout.Children.Add(layoutModifier);
                }

                mainStackLayout.Children.Add(layout);
            }

            // note text box 
            // User notes to product
            StackLayout noteStackListLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Free-text note and price go side by side; submitBtn_Clicked reads both.
            noteEntry.Margin = new Thickness(10, 0, 10, 0);
            noteEntry.HorizontalOptions = LayoutOptions.StartAndExpand;
            noteEntry.Placeholder = "enter custom notes here ...";
            noteStackListLayout.Children.Add(noteEntry);

            priceEntry.Margin = new Thickness(10, 0, 10, 0);
            priceEntry.HorizontalOptions = LayoutOptions.StartAndExpand;
            priceEntry.Placeholder = "price $ ...";
            noteStackListLayout.Children.Add(priceEntry);

            mainStackLayout.Children.Add(noteStackListLayout);
        }

        /// <summary>
        /// Parse failure leaves price at 0, and negative values are clamped to 0, so this can only
        /// raise AddOnValue.
        /// </summary>
        private void PriceEntry_Completed(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;
            decimal price;
            Decimal.TryParse(entry.Text, out price);
            if (price < 0) price = 0;

            _saleOrderItemAddOn.AddOnValue += price;
        }

        /// <summary>
        /// Each call adds one more "NOTES: " entry to AddOnNameList.
        /// </summary>
        private void NoteEntry_Completed(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;
            _saleOrderItemAddOn.AddOnNameList.Add("NOTES: " + entry.Text);
        }

        /// <summary>
        /// Add Picker SelectedIndexChanged event and remove the previous added addon 
        /// because the user is changing the value of the picker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            decimal price;

            var pickerControl = (Picker)sender;
            if (pickerControl != null && pickerControl.SelectedItem != null )
            {
                Decimal.TryParse(pickerControl.SelectedItem.ToString().Split('\u001e').ToArray()[1].Trim()
                    .Replace("$","").Replace("+",""), out price);
                // Finds the earlier choice from this picker by the "TITLE:" prefix, so its price
                // is taken off before the new choice is added.
                var modifierDto = _saleOrderItem.Modifiers
                                .Where(x => x.Note.Contains(pickerControl.Title?.ToUpper() + ":"))
                                .FirstOrDefault();
                if(modifierDto != null)
                {
                    _saleOrderItemAddOn.AddOnValue -= modifierDto.Price;

                    _saleOrderItem.Modifiers.Remove(modifierDto);
                }



                _saleOrderItemAddOn.AddOnValue += price;
                // The note keeps the whole picker text, separator included, under the uppercased
                // group title.
                _saleOrderItem.Modifiers.Add(new ModifierDto { 
                    Note = string.Format("{0}: {1}", pickerControl.Title?.ToUpper(), pickerControl.SelectedItem),
                    Price = price
                });
                // Disabling the picker allows only one choice per visit; a later page for the same
                // item replaces this entry by its title prefix.
                pickerControl.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds or removes a checkbox add-on modifier and its price. Switches turned on in
        /// initActions never added their price, so turning one off subtracts it anyway and can make
        /// AddOnValue negative.
        /// </summary>
        private void SwitchControl_Toggled(object sender, ToggledEventArgs e)
        {
            Switch s = (Switch)sender;
            if (s != null)
            {
                var addOnItem = (AddOnItemDto)s.BindingContext;
                string varDisplayPrice;
                
                // The note format must match the one in initActions and in the removal query
                // below, or the modifier could not be found again.
                if (e.Value == true)
                {
                    varDisplayPrice = addOnItem.Price > 0 ? String.Format("+{0:c}", addOnItem.Price) : "";
                    _saleOrderItemAddOn.AddOnValue += addOnItem.Price;
                    _saleOrderItem.Modifiers.Add(new ModifierDto {
                        Note = addOnItem.AddOnGroupName?.ToUpper() + ": " + addOnItem.Name + " " + varDisplayPrice,
                        Price = addOnItem.Price
                    });
                }
                else
                {
                    varDisplayPrice = addOnItem.Price > 0 ? String.Format("+{0:c}", addOnItem.Price) : "";
                    _saleOrderItemAddOn.AddOnValue -= addOnItem.Price;

                    // Matches on both note and price and removes only the first match.
                    var modifierDto = _saleOrderItem.Modifiers
                                .Where(x => x.Note == addOnItem.AddOnGroupName?.ToUpper() + ": " + addOnItem.Name + " " + varDisplayPrice &&
                                            x.Price == addOnItem.Price )
                                .FirstOrDefault();
                    if(modifierDto != null)
                        _saleOrderItem.Modifiers.Remove(modifierDto);
                }
            }
        }

        /// <summary>
        /// Same add and remove logic as SwitchControl_Toggled for the common modifiers, with the
        /// note built from the modifier's own uppercased Note and no group prefix.
        /// </summary>
        private void GenericSwitchControl_Toggled(object sender, ToggledEventArgs e)
        {
            Switch s = (Switch)sender;
            if (s != null)
            {
                // The BindingContext is the shared ModifierDto from the category, so a new
                // ModifierDto is added rather than the shared one.
                var modifierObj = (ModifierDto)s.BindingContext;
                string varDisplayPrice;

                if (e.Value == true)
                {
                    varDisplayPrice = modifierObj.Price > 0 ? String.Format("+{0:c}", modifierObj.Price) : "";
                    _saleOrderItemAddOn.AddOnValue += modifierObj.Price;

                    _saleOrderItem.Modifiers.Add(
                        new ModifierDto
                        {
                            Note = modifierObj.Note?.ToUpper() + " " + varDisplayPrice,
                            Price = modifierObj.Price
                        }
                    );


                }
                else
                {
                    varDisplayPrice = modifierObj.Price > 0 ? String.Format("+{0:c}", modifierObj.Price) : "";
                    _saleOrderItemAddOn.AddOnValue -= modifierObj.Price;

                    var modifierDto = _saleOrderItem.Modifiers
                                .Where(x => x.Note == modifierObj.Note?.ToUpper() + " " + varDisplayPrice &&
                                            x.Price == modifierObj.Price)
                                .FirstOrDefault();
                    if (modifierDto != null)
                        _saleOrderItem.Modifiers.Remove(modifierDto);
                }
            }
        }

        /// <summary>
        /// Applies everything at once: the note, a manual extra price and the accumulated add-on
        /// delta. For example, unit price 10, a switch at 1.50 and price entry "2" give AddOnValue
        /// 3.50 and a new UnitPrice of 13.50.
        /// </summary>
        async void submitBtn_Clicked(object sender, EventArgs e)
        {

            if (!String.IsNullOrEmpty(noteEntry.Text))
            {
                // The note goes on a new line in the item name, uppercased and after "  * ".
                _saleOrderItem.Name += ("\n  * " + noteEntry.Text?.ToUpper());
            }

            if (!String.IsNullOrEmpty(priceEntry.Text))
            {
                decimal price;
                // Unparsable text gives 0 and negatives are clamped to 0, so only a positive price
                // changes the total or the name.
                Decimal.TryParse(priceEntry.Text, out price);
                if (price < 0) price = 0;
                _saleOrderItemAddOn.AddOnValue += price;
                if (price > 0)
                {
                    _saleOrderItem.Name += " +" + price.ToString("c");
                }
            }

            // Must run before ComputeValues so the derived values use the new unit price.
            _saleOrderItem.UnitPrice += _saleOrderItemAddOn.AddOnValue;
            _saleOrderItem.ComputeValues();

            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Drops every modifier on the item, including ones from earlier visits, and resets
        /// UnitPrice to UnitPriceBeforeDiscount. AddOnValue is discarded, not applied.
        /// </summary>
        async void cancelBtn_Clicked(object sender, EventArgs e)
        {
            _saleOrderItem.Modifiers.Clear();
            _saleOrderItem.UnitPrice = _saleOrderItem.UnitPriceBeforeDiscount;

            await Navigation.PopModalAsync();
        }
    }
}
