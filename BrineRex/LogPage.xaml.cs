using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogPage : ContentPage
    {
        public LogPage()
        {
            var vm = new LogViewModel();

            // Only fills DisplayNotification when unset; the view model calls it when a load
            // fails.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) => DisplayAlert("Logs", s, "Done");
            }

            BindingContext = vm;

            InitializeComponent();
        }
    }
}
