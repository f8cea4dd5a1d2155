/*
 * Shows a page titled Reminder Page whose only content is a centred, fixed-text label inside a
 * StackLayout.
 */
using Xamarin.Forms;

namespace BrineRex
{
    public class ReminderPageCS : ContentPage
    {

        public ReminderPageCS()
        {
            Title = "Reminder Page";

            var stack = new StackLayout { };

            var label = new Label
            {
                Text = "Reminder data goes here",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            stack.Children.Add(label);

            Content = stack;
        }

    }
}
