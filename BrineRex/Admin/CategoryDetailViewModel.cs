using BrineRex.DtoModels;
using Xamarin.Forms;

namespace BrineRex.Admin
{
    class CategoryDetailViewModel : BaseViewModel
    {
        public CategoryDetailViewModel(CategoryDto cat)
        {
            Cat = cat;
            Title = cat.Name;
        }

        public CategoryDto Cat { get; private set; }

        /// <summary>
        /// Nothing sets it: the code has no call that writes a category to the store server, so
        /// the Save button does nothing.
        /// </summary>
        public Command SaveCommand { get; private set; }
    }
}
