/*
 * Code-behind for a page listing eCard templates for one card number: it creates the view model,
 * loads templates on appearing, and sends the selected template before returning to the root page.
 */
using BrineRex.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftCardTemplatePage : ContentPage
    {
        GiftCardTemplateViewModel vm { get; }
        public GiftCardTemplatePage(string cardNumber)
        {
            InitializeComponent();
            BindingContext = vm = new GiftCardTemplateViewModel(cardNumber);
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await vm.OnAppearing();
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as GiftCard.ECardTemplate;
            if (item != null)
            {
                await vm.SendeCardAsync(item.TemplateCode);
                // Runs even after a cancelled or failed send, because SendeCardAsync reports those
                // cases itself and returns normally.
                await Navigation.PopToRootAsync();
            }
        }
    }
}
