/*
 * Builds a Xamarin.Forms page bound to a new MasterViewModel, exposes its XAML list as ListView,
 * and declares an empty ImageCell subclass.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        MasterViewModel vm;
        public ListView ListView { get { return listView; } }

        public string BusinessName { get; set; }
        public MasterPage()
        {
            vm = new MasterViewModel();
            // The view model is assigned before InitializeComponent, so bindings created while
            // loading the XAML already see it.
            BindingContext = vm;
            InitializeComponent();
        }
    }

    public class ListImageCell : ImageCell
    {

    }
}
