/*
 * Drives a cash tender screen. The constructor receives the balance due, and the view sends typed
 * text through TenderAmountText, which works out the tender, the change and the amount applied,
 * and re-evaluates the command. Running the command may open the cash drawers, then either asks
 * the view to show the change or calls ProcessCashPayment directly. ProcessCashPayment builds a
 * cash sale record, sends the view back to checkout and prints a receipt. The Action callbacks are
 * invoked directly, so the view must assign them before they fire.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Payment;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Autofac;

namespace BrineRex
{
    class ProcessServerlessCashPaymentViewModel : BaseViewModel
    {
        /// <summary>
        /// Callbacks set by the view; DisplayChangeAmount receives the change already formatted as
        /// currency.
        /// </summary>
        public Action<string> DisplayPaymentConfirm;
        public Action<string> DisplayChangeAmount;
        public Action<string> DisplayNotification;
        public Action ReturnToCheckoutScreen;
        public IEloPaypointService eloPaypoint;
        public IStarMicronicService star;
        private ICardPayment paymentService;
        private decimal balanceDueAmount;
        private string tenderAmountText;
        private decimal changeAmount;

        /// <summary>
        /// The command is created before BalanceDueAmount is assigned, because that setter calls
        /// ChangeCanExecute on it and would throw while the command is still null.
        /// </summary>
        public ProcessServerlessCashPaymentViewModel(decimal paymenAmount)
        {
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            star = DependencyService.Get<IStarMicronicService>();
            Title = "CASH PAYMENT";
            ProcessCashPaymentCommand = new Command(OnProcessCashPayment, CanProcessPayment);

            BalanceDueAmount = paymenAmount;
            ProcessCashPaymentCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Empty or unparsable tender text parses to 0, so the command stays disabled until a
        /// positive amount is entered.
        /// </summary>
        bool CanProcessPayment(object arg)
        {
            return TenderAmount > 0;
        }

        /// <summary>
        /// When change is due, nothing is recorded here; that is left to whatever handles
        /// DisplayChangeAmount. Otherwise the payment is processed straight away.
        /// </summary>
        async void OnProcessCashPayment(object obj)
        {
            IsBusy = true;
            if (App.UseEloPaypoint)
            {
                // Task.Run moves both drawer calls off the calling thread; both drawers are opened
                // whenever App.UseEloPaypoint is set.
                await Task.Run(() =>
                {
                    eloPaypoint.OpenCashDrawer();
                    star.OpenCashDrawer();
                });
            }

            if(ChangeAmount > 0)
            {
                DisplayChangeAmount(string.Format("{0:c}", ChangeAmount)); //display change transaction popup
            }
            else
            {
                ProcessCashPayment();
            }

            IsBusy = false;
        }

        public Command ProcessCashPaymentCommand { get; private set; }

        public decimal BalanceDueAmount 
        { 
            get { return balanceDueAmount; }
            set
            {
                SetProperty(ref balanceDueAmount, value);
                ProcessCashPaymentCommand.ChangeCanExecute();
            }  
        }

        private decimal TenderAmount { get; set; }

        public string TenderAmountText
        {
            get { return tenderAmountText; }
            set
            {
                // TryParse uses the current culture and leaves result at 0 on failure, so invalid
                // text behaves like a zero tender.
                decimal result = 0;
                SetProperty(ref tenderAmountText, value);
                decimal.TryParse(tenderAmountText, out result);
                TenderAmount = result;

                // With a balance of 20.00, a tender of 25 gives change 5.00 and payment 20.00; a
                // tender of 15 gives change 0 and payment 15, a partial payment.
                if (TenderAmount > BalanceDueAmount)
                {
                    ChangeAmount = TenderAmount - BalanceDueAmount;
                    PaymentAmount = BalanceDueAmount;
                }
                else
                {
                    ChangeAmount = 0;
                    PaymentAmount = TenderAmount;
                }
                ProcessCashPaymentCommand.ChangeCanExecute();
            }
        }

        public decimal ChangeAmount
        {
            get { return changeAmount; }
            set
            {
                SetProperty(ref changeAmount, value);
            }
        }

        public decimal PaymentAmount { get; set; }

        internal async void ProcessCashPayment()
        {
            // Date and time parts are not zero-padded, so 9:05:03 is stored as "9:5:3".
            PaymentDto payment = new PaymentDto()
            {
                Amount = PaymentAmount,
                PaymentMethod = "Cash",
                PaymentType = "Sale",
                ServerDate = string.Format("{0}/{1}/{2}", DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Year),                
                ServerTime = string.Format("{0}:{1}:{2}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second),
                Time = DateTime.Now.ToString()
            };
            // The view returns to checkout before the receipt finishes printing; in this class the
            // record only feeds the receipt's Paid line.
            ReturnToCheckoutScreen();
            await PrintCashReceiptOnTerminal(payment);
           

        }

        async Task PrintCashReceiptOnTerminal(PaymentDto payment)
        {
            PrintTextRequest req = new PrintTextRequest();
            req.PrintData.PrintLines.Add(new PrintLine() { content = "       " + App.BusinessName });
            req.PrintData.PrintLines.Add(new PrintLine() { content = "CASH RECEIPT" });
            req.PrintData.PrintLines.Add(new PrintLine() { content = " " });
            req.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("Date: {0}", DateTime.Now) });
            req.PrintData.PrintLines.Add(new PrintLine() { content = "----------------------------" });
            // Sales shows the full balance due, while Paid shows the amount applied, which is
            // lower for a partial tender.
            req.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("Sales: {0:c}", BalanceDueAmount) });
            req.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("Tender Amount: {0:c}", TenderAmount) });
            req.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("Change Amount: {0:c}", ChangeAmount) });
            req.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("Paid: {0:c}", payment.Amount) });
            req.PrintData.PrintLines.Add(new PrintLine() { content = "                 ***" });
            req.PrintData.PrintLines.Add(new PrintLine() { content = "Thank you for your business" });
            // A failure on the payment-service printer shows a generic message and still goes on
            // to the local printers.
            try
            {
                await paymentService.PrintText(req);
            }
            catch
            {
                DisplayNotification("printer not found");
            }
            // The Star printer prints first; if it throws, the Elo print is skipped and the
            // exception message is shown.
            if (App.UsePOSX)
            {
                try
                {
                    star.PrintReceipt(req.PrintData, true);
                    eloPaypoint.Print(req.PrintData);
                }
                catch(Exception e)
                {
                    DisplayNotification(e.Message);
                }
            }
        }
    }
}
