/*
 * Backs the settings menu. SetupCommand passes its string parameter to the GoToSetupPage callback
 * and is enabled only while the terminal user is a manager. GetCurrentSmsCredit reads the SMS
 * credit from the API as text and turns it into an int.
 */
using BrineRex.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class SettingMenuViewModel : BaseViewModel
    {
        public Action<string> GoToSetupPage;

        public SettingMenuViewModel()
        {
            SetupCommand = new Command<string>(OnOpenSetup, CanOpenSetup);
        }

        /// <summary>
        /// Ignores the argument. The result depends only on the current user's manager flag,
        /// checked whenever the command queries CanExecute.
        /// </summary>
        private bool CanOpenSetup(object arg)
        {
            return App.TerminalUser.IsManager;
        }

        void OnOpenSetup(string commandText)
        {
            this.GoToSetupPage(commandText);
        }

        public Command<string> SetupCommand { get; private set; }

        #region SMS

        internal async Task<int> GetCurrentSmsCredit()
        {
            IsBusy = true;
            var api = new PrinozoApi<string>();
            var currentSmsCredit = await api.GetAsync("SmsService");
            int currentSmsCreditResult = 0;
            // A reply that is not a whole number leaves the result at 0.
            int.TryParse(currentSmsCredit, out currentSmsCreditResult);
            IsBusy = false;
            return currentSmsCreditResult;
        }

        #endregion
    }
    /// <summary>
    /// Carries only a Name value.
    /// </summary>
    public class AppFunction
    {
        public string Name { get; set; }

    }
}
