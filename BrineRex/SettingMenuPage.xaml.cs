/*
 * Builds a settings menu page that sends the view model's setup commands to other pages and offers
 * SMS credit ordering and logout from its toolbar. The constructor puts a navigation callback on a
 * new SettingMenuViewModel, which the view model calls with a command string. It then binds the
 * view model before loading the XAML. Ordering credit asks for confirmation, reads the current
 * credit from the view model, and pushes a payment page with a fixed amount and a description
 * tagged with the business name and tenant. Each time the page appears, the setup command
 * re-checks whether it can run.
 */
using System;
using System.Linq;
using BrineRex.Admin;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingMenuPage : ContentPage
    {
        SettingMenuViewModel vm;

        public SettingMenuPage()
        {
            ToolbarItems.Add(new ToolbarItem("Order SMS credit ", null, () => { OrderSMSCredit(); }, ToolbarItemOrder.Primary, 0));
            ToolbarItems.Add(new ToolbarItem("Log out ", null, () => { Logout(); }, ToolbarItemOrder.Primary, 0));
            vm = new SettingMenuViewModel();

            // The callback is installed only when the view model has none. The switch maps each
            // command string to a new page, and any unknown string does nothing.
            if (vm.GoToSetupPage == null)
            {
                vm.GoToSetupPage = new Action<string>(
                    (commandText) => 
                    {
                        switch (commandText)
                        {
                            case "SERVERSETUP":
                                Navigation.PushAsync(new SettingServerPage());
                                break;
                            case "TERMINALSETUP":
                                Navigation.PushAsync(new SettingTerminalPage());
                                break;
                            case "APPSETUP":
                                Navigation.PushAsync(new SettingAppPage());
                                break;
                            case "LOGS":
                                Navigation.PushAsync(new LogPage());
                                break;
                            case "MENUSETUP":
                                Navigation.PushAsync(new BrineRex.Admin.AdminCategoryView());
                                break;

                            case "TABLESETUP":
                                Navigation.PushAsync(new TableSetupWebViewPage(string.Empty));
                                break;

                            default:
                                break;
                        }
                    }
                    );
            }
            
            // BindingContext is assigned before InitializeComponent, so the XAML bindings have the
            // view model as their source when they are created.
            BindingContext = vm;

            InitializeComponent();
        }

        async void OrderSMSCredit()
        {
            bool agree = await DisplayAlert("Have your SMS feature setup?", "Answer YES if your account has text messaging function setup", "YES", "NO");
            if (agree)
            {
                int smsCredit = await vm.GetCurrentSmsCredit();
                string action = await DisplayActionSheet(string.Format("Your current SMS credit: {0} ", smsCredit), "CANCEL", null, "order 500 sms $25.00","order 1000 sms $40.00", "order 2000 sms $75.00","order 3000 sms $105.00");

                var serverUriSeperated = App.ServerURL.Split('/');
                string tenatId = serverUriSeperated.Length > 3 ? serverUriSeperated.ToArray()[3] : string.Empty;
                if (string.IsNullOrEmpty(tenatId))
                {
                    tenatId = string.Empty;
                }
                else
                {
                    tenatId = "/" + tenatId;
                }

                // Choosing CANCEL or dismissing the sheet matches no case, so no page opens. Each
                // decimal has scale 2, so 2500 means 25.00.
                switch (action)
                {
                    case "order 500 sms $25.00":
                        await Navigation.PushAsync(new PpsPaymentPage(new decimal(2500, 0, 0, false, 2), "", "500 text msg credit $25.00 - " + App.BusinessName + tenatId, "{}"));
                        break;
                    case "order 1000 sms $40.00":
                        await Navigation.PushAsync(new PpsPaymentPage(new decimal(4000, 0, 0, false, 2), "", "1000 text msg credit $40.00 - " + App.BusinessName + tenatId, "{}"));
                        break;
                    case "order 2000 sms $75.00":
                        await Navigation.PushAsync(new PpsPaymentPage(new decimal(7500, 0, 0, false, 2), "", "2000 text msg credit $75.00 - " + App.BusinessName + tenatId + " ", "{}"));
                        break;
                    case "order 3000 sms $105.00":
                        await Navigation.PushAsync(new PpsPaymentPage(new decimal(10500, 0, 0, false, 2), "", "3000 text msg credit $105.00 - " + App.BusinessName + tenatId + " ", "{}"));
                        break;

                }
            }
        }

        async void Logout()
        {
            //log out
            App.TerminalAuthenticated = false;
            // The flag is cleared before the passcode page is shown modally. GetAuthenticated
            // reads this same flag.
            await Navigation.PushModalAsync(new PassCodePage(), true);

        }


        private async void GetAuthenticated()
        {
            // The passcode page is shown only while the terminal is not marked authenticated.
            if (!App.TerminalAuthenticated)
            {
                await Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The setup command re-checks whether it can run, so controls bound to it refresh
            // after the user comes back from a pushed page.
            vm.SetupCommand.ChangeCanExecute();
        }
    }
}
