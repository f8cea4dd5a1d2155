using System.Threading.Tasks;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Alerts and prompts for view models, which have no page of their own to show them on.
    /// </summary>
    public interface IAlertService
    {
        /// <summary>
        /// The typed phone number, or null when cancelled.
        /// </summary>
        Task<string> RequirePhoneNumberInputAsync(string title, string message, string accept, string cancel);
        void ShowAlert(string title, string message, string cancel);
        Task ShowAlertAsync(string title, string message, string cancel);
    }
}
