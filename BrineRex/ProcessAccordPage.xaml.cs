/*
 * Code-behind for a page that shows a ProcessEmailViewModel and decides where to go once it
 * finishes. Each constructor builds the view model, gives it a ReturnToPreviousScreen callback if
 * it has none, and binds it to the page. For salon businesses, that callback asks whether to
 * allocate tips among providers. If the user says yes, it fetches the sale order and opens the tip
 * allocation page. Otherwise, like Cancel, it pops back to the root page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System.Linq;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessEmailPage : ContentPage
    {
        /// <summary>
        /// Kept so the return callback can look up the sale order later, after the constructor has
        /// finished.
        /// </summary>
        string _orderNumber;


        public ProcessEmailPage(string orderNumber, string customerEmailAddress)
        {
            _orderNumber = orderNumber;
            
            var viewModel = new ProcessEmailViewModel(orderNumber, customerEmailAddress);
            // A callback the view model already set is kept; this default is only filled in when
            // it is null.
            if (viewModel.ReturnToPreviousScreen == null)
                viewModel.ReturnToPreviousScreen = async () =>
                    {

                        // This is a case-insensitive substring test, so "Hair Salon" lowered to
                        // "hair salon" takes the salon path.
                        if (App.BusinessType.ToLower().Contains("salon"))
                            {
                            if (await DisplayAlert("Custom tip allocation?", "Allocate among providers", "YES", "NO"))
                            {

                                var getSaleOrderDto = new PrinozoApi<SaleOrderDto>();
                                var saleOrderDto = await getSaleOrderDto.GetAsync("SaleOrders?orderNumber=" + _orderNumber);

                                await Navigation.PushAsync(new TipAllocationPage(saleOrderDto, true));
                            }
                            else
                            {
                                if (Navigation.NavigationStack.Count > 0)
                                    await Navigation.PopToRootAsync();
                            }
                        }
                        else
                        {
                            if (Navigation.NavigationStack.Count > 0)
                                await Navigation.PopToRootAsync();
                        }
                    };
            BindingContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// This constructor has no order number, so it never offers tip allocation and only pops to
        /// the root page.
        /// </summary>
        public ProcessEmailPage(List<string> content)
        {

            var viewModel = new ProcessEmailViewModel(content);
            if (viewModel.ReturnToPreviousScreen == null)
                viewModel.ReturnToPreviousScreen = async () =>
                {
                    if (Navigation.NavigationStack.Count > 0)
                        await Navigation.PopToRootAsync();
                };
            BindingContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Cancel skips the tip prompt, even for salon businesses.
        /// </summary>
        async void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (Navigation.NavigationStack.Count > 0)
                await Navigation.PopToRootAsync();
        }
    }
}
