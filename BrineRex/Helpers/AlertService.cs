using System.Threading.Tasks;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
    /// <summary>
    /// Shows alerts and prompts on the application's current main page.
    /// </summary>
    public class AlertService : IAlertService
    {
        public Task<string> RequirePhoneNumberInputAsync(string title, string message, string accept, string cancel)
        {
            return Application.Current.MainPage.DisplayPromptAsync(title, message, accept, cancel, keyboard: Keyboard.Telephone);
        }

        /// <summary>
        /// Does not wait for the alert to be dismissed.
        /// </summary>
        public void ShowAlert(string title, string message, string cancel)
        {
            Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public Task ShowAlertAsync(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }
    }
}
