/*
 * Binds each page's title and icon to the Title and Icon of its binding context.
 */
using Xamarin.Forms;

namespace BrineRex
{
    public class BaseView : ContentPage
    {
        public BaseView()
        {
            SetBinding(TitleProperty, new Binding("Title"));
            SetBinding(IconImageSourceProperty, new Binding("Icon"));
        }
    }
}
