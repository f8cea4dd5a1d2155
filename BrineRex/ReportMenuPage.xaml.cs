/*
 * Shows the report menu and wires it to a ReportMenuViewModel. The constructor adds toolbar items
 * when the app function starts with "POS", then gives the view model its navigation and alert
 * callbacks before binding to it. If the terminal is not authenticated, a passcode page is pushed
 * modally. Logout clears that flag and shows the passcode page again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
#pragma warning disable 4014

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportMenuPage : ContentPage
    {
        private ReportMenuViewModel vm;

        public ReportMenuPage()
        {
            // The match ignores case, so "pos" and "Pos" both add the two toolbar items.
            if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase))
            {
                ToolbarItems.Add(new ToolbarItem("Last ticket ", null, () => LastPaymentOptions(),
                    ToolbarItemOrder.Primary));
                ToolbarItems.Add(new ToolbarItem("Log out ", null, () => Logout(),
                ToolbarItemOrder.Primary));
            }


			vm = new ReportMenuViewModel();
			
            // Each callback is assigned only when the view model has not already set one, so any
            // handler it supplies is kept.
            if (vm.ProceedRunReport == null)
            {
				vm.ProceedRunReport = (string r) =>
                {
                    switch (r)
                    {
                        case "SALES": Navigation.PushAsync(new SaleReportPage()); break;
                        case "PAYMENTS": Navigation.PushAsync(new PaymentReportPage()); break;
                        case "CUSTOMERS": Navigation.PushAsync(new CustomerReportPage()); break;
                        case "TECH": Navigation.PushAsync(new ProviderReportPage()); break;
                        case "ITEMSOLD": Navigation.PushAsync(new SaleItemReportPage()); break;
                        case "ENDOFDAY": Navigation.PushAsync(new EndOfDayReportPage()); break;
                        case "GIFTCARDS": Navigation.PushAsync(new GiftCardReportPage()); break;
                        case "LOGS": Navigation.PushAsync(new LogPage()); break;
                        // Any key not matched above, such as an empty string, opens the sales
                        // report.
                        default: Navigation.PushAsync(new SaleReportPage()); break;
                    }
                };
                
            }
            if (vm.DisplayInvalidPassword == null)
            {
			    vm.DisplayInvalidPassword = async () => await DisplayAlert("Reports", "Invalid password", "OK");
			} 
            if (vm.DisplayMessage == null)
            {
				vm.DisplayMessage = async (string s) => await DisplayAlert("Report", s, "OK");
            }
            // The binding context is set before InitializeComponent, so bindings created while the
            // XAML loads resolve against the view model.
            BindingContext = vm;

            InitializeComponent();
            // The constructor does not wait for this async void call, so the page finishes
            // building before the passcode prompt appears.
            GetAuthenticated();
        }


        private async void LastPaymentOptions()
        {
            var selection = await this.DisplayActionSheet("Please select action:",
                                              "CANCEL", null, "REPRINT-TICKET");
                // Any result other than "REPRINT-TICKET", including CANCEL, does nothing.
                switch (selection)
                {
                    case "REPRINT-TICKET":
                        await vm.PrintLastPaidOrder();
                        break;
                }
        
        }

        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                 await Navigation.PushModalAsync(new PassCodePage(),true);
            }
        }

        private async void Logout()
        {
            App.TerminalAuthenticated = false;
            await Navigation.PushModalAsync(new PassCodePage(),true);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Makes controls bound to these commands recheck CanExecute each time the page
            // reappears.
            vm.RunReportCommand.ChangeCanExecute();
            vm.OpenCashDrawerCommand.ChangeCanExecute();
        }
    }
}
