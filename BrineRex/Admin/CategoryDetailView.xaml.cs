/*
 * Hosts a compiled XAML page for one category, binding it to a CategoryDetailViewModel built from
 * the passed CategoryDto before InitializeComponent runs.
 */
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryDetailView : ContentPage
    {
        CategoryDetailViewModel vm;
        public CategoryDetailView(CategoryDto catDto)
        {
            this.vm = new CategoryDetailViewModel(catDto);
            BindingContext = vm;
            
            InitializeComponent();
        }
    }
}
