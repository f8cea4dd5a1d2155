/*
 * Builds the sale item report page: it creates the view model, shows the model's notification
 * messages as alert dialogs, then binds the model and loads the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleItemReportPage : ContentPage
    {
        public SaleItemReportPage()
        {
            var vm = new SaleItemReportViewModel();

            // Only a missing handler is filled in, so one the view model already set is kept.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) => DisplayAlert("Sale Item Report", s, "Done");
            }

            BindingContext = vm;

            InitializeComponent();
        }
    }
}
