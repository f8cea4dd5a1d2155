using Xamarin.Forms;

namespace BrineRex
{
    /// <summary>
    /// Placeholder page built in code; CenterAndExpand lets the lone label take the stack's spare
    /// height, centering it vertically.
    /// </summary>
    public class TodoListPageCS : ContentPage
    {

        public TodoListPageCS()
        {
            Title = "TodoList Page";

            var stack = new StackLayout { };

            var label = new Label
            {
                Text = "Todo list data goes here",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            stack.Children.Add(label);

            Content = stack;
        }

    }
}
