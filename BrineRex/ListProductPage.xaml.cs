/*
 * Lists the product groups of one category and routes a tapped group to the next step of building
 * a sale order. The constructor creates the view model, gives it a navigation handler and an alert
 * callback unless it already has them, and makes the cart icon open the ticket. The handler reads
 * the selected group, app-wide flags and the stored seat to pick a product, tech or modifier page,
 * or to add the item at once. Each time the page appears, the view model's load command runs
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListProductPage : ContentPage {
        private ListProductViewModel vm;
        /// <summary>
        /// Stays null until SelectSeat stores a choice, and is passed to every page this one
        /// pushes.
        /// </summary>
        private string _seatLocation;
        private readonly IDeviceInfo deviceInfo;

        public ListProductPage(CategoryDto cat) {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            InitializeComponent();
            vm = new ListProductViewModel(cat);

            // Wired once per page instance; the null check keeps any handler the view model already
            // set, so this one runs only if none was assigned.
            if (vm.NavigateToNextStep == null) vm.NavigateToNextStep = async () => {
                var modifiers = vm._cat.Modifiers.ToList();
                // A group with more than one product goes to a page for choosing among them; this
                // page's title changes as well.
                if (vm.SelectedListProduct.Products.Count > 1) {
                    ProductPage productPage = new ProductPage(vm.SelectedListProduct, modifiers, _seatLocation);
                    Title = vm.SelectedListProduct.Name + ": Products";
                    await Navigation.PushAsync(productPage);
                }
                else {
                    // A group with exactly one product skips that choice; with none,
                    // FirstOrDefault gives null and nothing happens.
                    var product = vm.SelectedListProduct.Products.FirstOrDefault();
                    if (product != null) {
                        if (App.TechRequired && product.NonInventory && !product.IsGiftCard) {
                            // RealtimeTechInfo picks between the two tech pages, and the second is
                            // marked by a leading asterisk in its title.
                            if (App.RealtimeTechInfo) {
                                TechPage mainPage = new TechPage(modifiers, product, _seatLocation);
                                mainPage.Title = "Select Tech: " + product.Name;
                                await Navigation.PushAsync(mainPage);
                            }
                            else {
                                Tech2Page mainPage = new Tech2Page(modifiers, product, _seatLocation);
                                mainPage.Title = "* Select Tech: " + product.Name;
                                await Navigation.PushAsync(mainPage);
                            }
                        }
                        else if (App.ModifierRequired && cat.Modifiers.Any()) {
                            var multipleOptionsPage = new SelectMultipleOptionPage<ModifierDto>(modifiers, product, _seatLocation) { Title = product.Name ?? "" };
                            await Navigation.PushAsync(multipleOptionsPage);
                        }
                        else {
                            // With no tech or modifier step, the item is added directly; then the
                            // page either stays with a toast or returns to the previous page.
                            vm.AddProductToSaleOrder();
                            if (App.StayInCategoryWhenDone) {
                                deviceInfo.ShortToast("item added to ticket");
                            }
                            else {
                                await Navigation.PopAsync();
                            }
                        }
                    }
                }
            };

            // ??= keeps a callback the view model already has.
            vm.DisplayNotification ??= s => DisplayAlert("Product List", s, "OK");

            shoppingCart.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Navigation.PushAsync(new TicketPage())) });

            BindingContext = vm;
        }

        async void SelectSeat() {
            if (App.TableRequired) {
                // The cancel button is labelled "NOT REQUIRED", and seats S1 to S30 are offered.
                var action = await DisplayActionSheet("Please select seat: ", "NOT REQUIRED", null, new string[] { "S1", "S2", "S3", "S4", "S5", "S6", "S7", "S8", "S9", "S10", "S11", "S12", "S13", "S14", "S15", "S16", "S17", "S18", "S19", "S20", "S21", "S22", "S23", "S24", "S25", "S26", "S27", "S28", "S29", "S30" });
                // Cancelling or dismissing leaves any earlier seat in place.
                if (!string.IsNullOrEmpty(action) && !action.Equals("NOT REQUIRED")) {
                    _seatLocation = action;

                }
            }
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            // Runs on every appearance, including after returning from a pushed page.
            vm.LoadItemsCommand.Execute(null);
        }

        void ListProductBtn_Clicked(object sender, EventArgs e) {

        }

    }
}
