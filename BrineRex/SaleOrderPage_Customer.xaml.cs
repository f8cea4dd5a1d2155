/*
 * Builds a sale-order customer page bound to a view model created from a phone number, giving it a
 * back callback that pops this page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderPage_Customer : ContentPage
    {
        public SaleOrderPage_Customer(string phoneNumber)
        {
            var vm = new SaleOrder_CustomerViewModel(phoneNumber);

            if (vm.GoBackToSaleOrderPage == null)
            {
                vm.GoBackToSaleOrderPage = () => { this.Navigation.PopAsync(animated: true); };
            }

            // The context is set before InitializeComponent so the XAML bindings find the view
            // model as they are created.
            this.BindingContext = vm;

            InitializeComponent();            
            
        }
    }
}
