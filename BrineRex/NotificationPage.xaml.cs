/*
 * Modal page that shows a message without double quotes, uppercased, then closes itself after six
 * seconds. The message must not be null, because Replace is called on it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : ContentPage
    {
        public NotificationPage(String message)
        {
            InitializeComponent();
            DisplayMessage(message);
        }

        async void DisplayMessage(string message)
        {
            notificationLabel.Text = message.Replace("\"","").ToUpper();
            await System.Threading.Tasks.Task.Delay(6000);
            await Navigation.PopModalAsync();
        }
    }
}
