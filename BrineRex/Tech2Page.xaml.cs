/*
 * Hosts the tech/server picker for a single product. It creates the view model and gives it two
 * callbacks: one that runs after a provider is chosen and one that shows alerts. It then binds the
 * view model and builds the view. The first callback either opens the modifier picker or adds the
 * product directly to the shared sale order and navigates back.
 */
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Tech2Page : ContentPage
    {
        private Tech2ViewModel vm;
        string _seatLocation;
        ProductDto _productDto;
        IDeviceInfo deviceInfo;
        public Tech2Page(List<ModifierDto> modifiers,ProductDto productDto, string seat = null)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            _productDto = productDto;
            vm = new Tech2ViewModel();
            _seatLocation = seat;

            // The closure captures the constructor's modifiers, product and seat, so the view
            // model can trigger navigation without holding any page references.
            if (vm.NavigateToOptionPage == null)
            {
                vm.NavigateToOptionPage = async () =>
                {
                    if (_productDto != null)
                    {
                        // When modifiers are required, the sale item is not added here; the
                        // product, seat and chosen provider are passed on to the option page
                        // instead.
                        if (App.ModifierRequired)
                        {
                            var page = new SelectMultipleOptionPage<ModifierDto>(modifiers, _productDto, seat,vm.SelectedProvider)
                            {
                                Title = productDto.Name+"/"+vm.SelectedProvider.Name
                            };
                            await Navigation.PushAsync(page);
                        }
                        else
                        {
                            vm.AddProductToSaleOrder(_productDto,vm.SelectedProvider);
                            if (Navigation.NavigationStack.Count > 0)
                            {
                                if (App.StayInCategoryWhenDone)
                                {
                                    deviceInfo.ShortToast("item added to ticket");
                                     // With more than three pages stacked, this page is removed
                                     // before the pop, so the pop lands one page further back than
                                     // it would otherwise.
                                     if(Navigation.NavigationStack.Count > 3) { Navigation.RemovePage(this); }
                                    await Navigation.PopAsync();
                                }
                                else
                                    await Navigation.PopToRootAsync();
                            }
                        }
                    }
                    else if (Navigation.NavigationStack.Count > 0)
                        await Navigation.PopToRootAsync();
                };                    
            }
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    DisplayAlert("Product List", s, "OK");
                };
            }

            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against this view model as soon as they are created.
            BindingContext = vm;            
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
	}
}
