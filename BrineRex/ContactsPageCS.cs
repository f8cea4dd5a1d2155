/*
 * Shows a page titled Contacts Page whose only content is a centred, fixed-text label inside a
 * StackLayout, used as MainPageCS's first detail page.
 */
using Xamarin.Forms;

namespace BrineRex
{
    public class ContactsPageCS : ContentPage
    {

        public ContactsPageCS()
        {
            Title = "Contacts Page";

            var stack = new StackLayout { };

            var label = new Label
            {
                Text = "Contacts data goes here",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            stack.Children.Add(label);

            Content = stack;
        }

    }
}
