/*
 * Shows card-payment transactions in alerts on behalf of its view model. The constructor sets the
 * view model's DisplayNotification and DisplayTrans callbacks, but only those still null, then
 * binds it and loads the XAML. Both the toolbar item and the alert's Previous button go through
 * the view model's ViewTransactions.
 */
namespace BrineRex
{
    using Autofac;
    using Helpers;
    using Interfaces;
    using Payment;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectAdjustTipPage : ContentPage
    {
        private IFileOperation fileOperation;
        private ICardPayment paymentService;
        private DirectAdjustTipViewModel vm;

        public DirectAdjustTipPage()
        {
            vm = new DirectAdjustTipViewModel();
            fileOperation = DependencyService.Get<IFileOperation>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            // The toolbar passes an empty transaction number to ViewTransactions.
            this.ToolbarItems.Add(new ToolbarItem("View Trans ", null, async () =>
            {
                await DisplayTrans("");

            }, ToolbarItemOrder.Primary, 0));

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s, gotoRoot) =>
                {
                    await DisplayAlert("Payment", s, "Done");

                    // The page pops only when the caller asks for it and the stack is not empty.
                    if (gotoRoot && Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopAsync();
                    }
                };
            }

            if (vm.DisplayTrans == null)
            {
                vm.DisplayTrans = async trans =>
                {
                    var message = String.Empty;
                    message += "Trans No: " + trans.RefNum + "\n";
                    message += "Card Type: " + trans.CardType + "\n";
                    message += "Card No: ****" + trans.BogusAccountNum + "\n";

                    decimal approved = 0;
                    // If parsing fails, the amount stays 0.
                    decimal.TryParse(trans.ApprovedAmount, out approved);

                    // The amount is read as cents, so "1250" shows as 12.50 in the current
                    // culture's currency format.
                    message += String.Format("Approved Amount: {0:c}\n", approved / 100);

                    message += "Auth Code: " + trans.AuthCode + "\n";
                    message += "Message: " + trans.Message + "\n";
                    message += "Ticket No: " + trans.ECRRefNum + "\n";
                    message += "Timestamp: " + trans.Timestamp + "\n";

                    // DisplayAlert returns true for the accept button, here "Previous".
                    if (await DisplayAlert("Transaction", message, "Previous", "DONE"))
                    {
                        int refNum = 0;
                        int.TryParse(trans.RefNum, out refNum);
                        // A RefNum of "7" requests "6". A RefNum of 1, or one that fails to parse
                        // and stays 0, stops stepping back.
                        if (refNum > 1)
                        {
                            await vm.ViewTransactions((refNum - 1).ToString());
                        }
                    }
                };
            }

            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against vm.
            BindingContext = vm;

            InitializeComponent();
        }


        async Task GoToDirectPaymentPage()
        {
            await Navigation.PushAsync(new DirectPaymentPage());
        }

        async Task DisplayTrans(string transno = "")
        {
            await vm.ViewTransactions(transno);
        }
    }
}
