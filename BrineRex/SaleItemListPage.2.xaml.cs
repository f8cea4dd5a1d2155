/*
 * Shows sale items for one customer: the page loads its compiled XAML layout, then binds it to a
 * view model built for that customer id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using BrineRex.Constants;
using BrineRex.ViewModels;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleItemListPage : ContentPage
    {
        public SaleItemListPage(long customerId)
        {
            InitializeComponent();
            BindingContext = new SaleItemListViewModel(customerId);
        }
    }
}
