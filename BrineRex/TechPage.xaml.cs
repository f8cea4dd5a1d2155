/*
 * Shows a provider choice for one product and decides where navigation goes when the view model
 * fires its callback. The constructor creates a TechViewModel, gives it a navigation callback and
 * an alert callback, then binds it to the page. With a product, the callback either opens a
 * modifier picker carrying the product, seat and chosen provider, or adds the product to the sale
 * order and leaves. With no product, it returns to the root page.
 */
using DLToolkit.Forms.Controls;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TechPage : ContentPage
    {
        private TechViewModel vm;
        private string _seatLocation;
        private ProductDto _productDto;
        private IDeviceInfo deviceInfo;
        public TechPage(List<ModifierDto> modifiers, ProductDto productDto, string seat = null)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            _productDto = productDto;
            vm = new TechViewModel();
            _seatLocation = seat;

            if (vm.NavigateToOptionPage == null)
            {
                // Runs later, when the view model asks to move on, so vm.SelectedProvider is read
                // then and reflects the provider picked on this page.
                vm.NavigateToOptionPage = async () =>
                {
                    if (_productDto != null)
                    {
                        if (App.ModifierRequired)
                        {
                            var page = new SelectMultipleOptionPage<ModifierDto>(modifiers, _productDto, seat, vm.SelectedProvider)
                            {
                                Title = productDto.Name + "/" + vm.SelectedProvider.Name
                            };

                            await Navigation.PushAsync(page);
                        }
                        else
                        {
                            vm.AddProductToSaleOrder(_productDto, vm.SelectedProvider);

                            if (Navigation.NavigationStack.Count > 0)
                            {
                                if (App.StayInCategoryWhenDone)
                                {
                                    deviceInfo.ShortToast("item added to ticket");
                                    // With a stack of root, category, product and this page (count
                                    // 4), removing this page and then popping lands on category.
                                    // With three or fewer pages, only the single pop happens.
                                    if (Navigation.NavigationStack.Count > 3)
                                        Navigation.RemovePage(this);
                                    await Navigation.PopAsync();
                                }
                                else
                                {
                                    await Navigation.PopToRootAsync();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopToRootAsync();
                        }
                    }
                };
            }

            if (vm.DisplayNotification == null)
            {
                // Shows each view model message in a Product List alert. The alert's task is not
                // awaited.
                vm.DisplayNotification = (s) =>
                {
                    DisplayAlert("Product List", s, "OK");
                };
            }
            BindingContext = vm;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
