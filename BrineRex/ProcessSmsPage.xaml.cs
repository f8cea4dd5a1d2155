/*
 * Hosts the SMS-sending screen as a modal page. The constructor builds a ProcessSmsViewModel for
 * the order and phone number, then binds it before the XAML loads. Cancel pops the modal directly.
 */
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessSmsPage : ContentPage
    {
        private SaleOrderDto _order;

        public ProcessSmsPage(SaleOrderDto order, string customerPhone)
        {
            _order = order;
            var vm = new ProcessSmsViewModel(order, customerPhone);
            // Gives the view model a way to close this modal after sending.
            if (vm.ReturnToPreviousScreen == null)
                vm.ReturnToPreviousScreen = async () => {
                    await Navigation.PopModalAsync();
                };

            BindingContext = vm;
            InitializeComponent();
        }

        private async void CancelButton_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
