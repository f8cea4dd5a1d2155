/*
 * Shows one product from a product DTO and its modifier list through a ProductViewModel, and gives
 * the view model its navigation and alert callbacks before binding it. When the view model calls
 * the navigation callback, the code opens a technician page or a modifier page, or adds the
 * product straight to the sale order. Tapping the cart opens the ticket page, and items load the
 * first time the page appears with an empty list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;
using BrineRex.Interfaces;

// ReSharper disable once CheckNamespace
namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductPage : ContentPage
    {
        ProductViewModel vm;
        private string _seatLocation;
        private IDeviceInfo deviceInfo;

        public ProductPage(ListProductDto lp, List<ModifierDto> m, string seat = null)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            InitializeComponent();

            vm = new ProductViewModel(lp, m);
            _seatLocation = seat;

            // The callback is set only when the view model has none, so a handler the view model
            // sets itself is kept.
            if (vm.NavigateToNextStep == null)
            {
                vm.NavigateToNextStep = async () =>
                {
                    // Gift cards skip technician selection even when the app requires a
                    // technician.
                    if (App.TechRequired && !vm.SelectedProduct.IsGiftCard)
                    {
                        // The realtime flag picks TechPage and any other value picks Tech2Page;
                        // both get the same modifiers, product and seat.
                        if (App.RealtimeTechInfo == true)
                        {
                            var x =
                            new TechPage(vm._modifierList, vm.SelectedProduct, _seatLocation)
                            {
                                Title = "Select Tech: " + vm.SelectedProduct.Name
                            };
                            await Navigation.PushAsync(x);
                        }
                        else
                        {
                            var x =
                            new Tech2Page(vm._modifierList, vm.SelectedProduct, _seatLocation)
                            {
                                Title = "Select Tech: " + vm.SelectedProduct.Name
                            };
                            await Navigation.PushAsync(x);
                        }
                    }
                    else if (App.ModifierRequired
                        && vm._modifierList.Any())
                    {
                        // This page opens only when modifiers are required and the list has at
                        // least one entry; an empty list falls through to adding the product
                        // directly.
                        var x = 
                            new SelectMultipleOptionPage<ModifierDto>(vm._modifierList, vm.SelectedProduct, _seatLocation)
                            {
                                Title = vm.SelectedProduct.Name ?? ""
                            };

                        await Navigation.PushAsync(x);
                    }
                    else
                    {
                        vm.AddProductToSaleOrder();
                        // After adding, the page stays with a toast if StayInCategoryWhenDone is
                        // set, and otherwise goes back one page.
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            if (App.StayInCategoryWhenDone)
                            {
                                deviceInfo.ShortToast("item added to ticket");
                            }
                            else
                            {
                                await Navigation.PopAsync();
                            }
                        }
                    }
                };
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = s => DisplayAlert("Product List", s, "OK");
            }

            shoppingCart.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new TicketPage());
                })
            });

            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading is skipped while busy, when nothing more can load, or once products exist,
            // so coming back to the page does not reload the list.
            if (vm == null || !vm.CanLoadMore || vm.IsBusy || vm.Products.Count > 0)
                return;

            vm.LoadItemsCommand.Execute(null);
        }
    }
}
