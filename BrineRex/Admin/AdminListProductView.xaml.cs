/*
 * Xamarin.Forms page whose bindings run against a view model built from the category passed to its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using BrineRex.Interfaces;

namespace BrineRex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminListProductView : ContentPage
	{
        IDeviceInfo deviceInfo;
        AdminListProductViewModel vm;

        public AdminListProductView (CategoryDto cat)
		{
			vm = new AdminListProductViewModel (cat);
            // This is set before InitializeComponent, so the XAML bindings attach with the view
            // model already in place.
            BindingContext = vm;
            InitializeComponent ();
        }
	}
}
