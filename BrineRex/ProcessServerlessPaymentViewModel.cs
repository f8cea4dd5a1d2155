/*
 * Drives a payment screen. The constructor takes the sale amount, and tip buttons or typed tip
 * text then set TipAmount and TotalAmount. ProcessPaymentCommand sends the chosen payment type
 * either to a card sale on a networked pin pad or to a printed cash receipt. The amount setters
 * keep TotalAmount equal to PaymentAmount plus TipAmount and refresh whether the command may run.
 * Results reach the view only through DisplayNotification, which must be assigned before any
 * payment runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using BrineRex.Payment;
using System;
using BrineRex.Interfaces;
using System.Text;
using Autofac;
using BrineRex.Helpers;

namespace BrineRex
{
    public class ProcessServerlessPaymentViewModel : BaseViewModel
    {
        public Action<string> DisplayPaymentConfirm;
        /// <summary>
        /// Invoked without a null check after every payment attempt, so the view must set it first.
        /// </summary>
        public Action<string> DisplayNotification;

        ICardPayment paymentService;
        IDeviceInfo deviceInfo;


        string instructionText;

        public ProcessServerlessPaymentViewModel(decimal amount)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            Title = "PAYMENT";
            // The commands are created before PaymentAmount is set below, because the
            // PaymentAmount setter calls ProcessPaymentCommand.ChangeCanExecute and would
            // otherwise hit a null command.
            ProcessPaymentCommand = new Command<string>(OnProcessPayment, CanProcessPayment);
            TipCommand = new Command<string>(OnAddTip);
            PaymentAmount = TotalAmount = amount;
            // Stays disabled until a tip is chosen or typed, since only the TipAmountText setter
            // turns it on.
            ProcessBtnEnable = false;

            InstructionText = "  please select TIP option  ";
        }

        void OnAddTip(string tipRate)
        {
            // tipRate is a whole percentage, so for a 20.00 payment "15" gives 3.00. Math.Round
            // uses banker's rounding, so 10.10 at 15% (1.515) becomes 1.52. A non-integer
            // parameter makes int.Parse throw.
            TipAmount = Math.Round(PaymentAmount * int.Parse(tipRate) / 100m, 2);
            // Going through TipAmountText reuses its setter to recompute TotalAmount and enable
            // processing.
            TipAmountText = TipAmount.ToString();
        }


        void OnProcessPayment(string paymentType)
        {
            // Matching is case-sensitive, and any other parameter does nothing.
            switch (paymentType)
            {
                case "BankCard":
                    ProcessCardPayment();
                    break;
                case "Cash":
                    ProcessNONCardPayment("Cash");
                    break;
                default:
                    break;
            }
        }

        bool CanProcessPayment(string paymentType) { return PaymentAmount > 0; }


        public Command<string> ProcessPaymentCommand { get; private set; }
        public Command<string> TipCommand { get; private set; }

        public string InstructionText
        {
            get { return instructionText; }
            set { SetProperty(ref instructionText, value); }
        }

        bool processBtnEnable;
        public bool ProcessBtnEnable
        {
            get { return processBtnEnable; }
            set { SetProperty(ref processBtnEnable, value); }
        }

        string paymentAmountText;
        public string PaymentAmountText
        {
            get
            {
                return paymentAmountText;
            }
            set
            {
                decimal amount = 0m;
                SetProperty(ref paymentAmountText, value);
                // Text that fails to parse leaves amount at 0, which disables
                // ProcessPaymentCommand through the PaymentAmount setter.
                decimal.TryParse(paymentAmountText, out amount);
                PaymentAmount = amount;
                TotalAmount = PaymentAmount + TipAmount;
            }
        }

        string tipAmountText;
        public string TipAmountText
        {
            get { return tipAmountText; }
            set
            {
                decimal amount = 0m;
                SetProperty(ref tipAmountText, value);
                decimal.TryParse(TipAmountText, out amount);
                TipAmount = amount;
                TotalAmount = PaymentAmount + TipAmount;
                // Enabled even when the text fails to parse and the tip falls back to 0.
                ProcessBtnEnable = true;
                InstructionText = "  tap PROCESS NOW  ";
            }
        }

        decimal paymentAmount;
        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set
            {
                SetProperty(ref paymentAmount, value);
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Raises no change notification itself; TotalAmount is recomputed only by the two text
        /// setters.
        /// </summary>
        public decimal TipAmount { get; set; }

        decimal totalAmount;
        public decimal TotalAmount
        {
            get { return totalAmount; }
            set
            {
                SetProperty(ref totalAmount, value);
            }
        }

        internal void ProcessCardPayment()
        {
            ProcessSimpleConnectPaymentAsync(false);
        }

        internal async void ProcessNONCardPayment(string paymentMethod)
        {
            IsBusy = false;
            // Only cash prints a receipt; other methods go straight to the completion message.
            if (paymentMethod.ToUpper() == "CASH")
            {
                var printTextRequest = new PrintTextRequest();
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "         CASH RECEIPT" });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " " });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Order#: n/a" });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("Date: {0:d}", DateTime.Now) });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "____________________________" });
                // Amounts use the current culture's currency format. A 20.00 sale with a 3.00 tip
                // prints Sales, Tips and Paid 23.00, and the Tips line is omitted when there is no
                // tip.
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("Sales: {0:c}", PaymentAmount) });
                if (TipAmount > 0)
                    printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("Tips: {0:c}", TipAmount) });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = string.Format("Paid: {0:c}", PaymentAmount + TipAmount) });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "              ***" });
                printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Thank you for your business" });
                try
                {
                    await paymentService.PrintText(printTextRequest);
                }
                catch (Exception ex)
                {
                   DisplayNotification(ex.Message);
                }
            }
            // Runs after the try block, so a print failure shows its error and then this message
            // as well.
            DisplayNotification("Payment complete.");
        }


        private async void ProcessSimpleConnectPaymentAsync(bool isN5)
        {
            IsBusy = true;

            DependencyService.Get<IDeviceInfo>();

            var emvSaleRequest = new EMVSaleRequest(true);
            emvSaleRequest.PrintReceiptOnPinPad = "YES";
            emvSaleRequest.RequestGratuity = true;
            emvSaleRequest.SignatureCapture = true;
            emvSaleRequest.Station = "Mobile";

            emvSaleRequest.Transaction.Amount.Purchase = PaymentAmount;
            emvSaleRequest.Transaction.Amount.Gratuity = TipAmount;

            // Invoice numbers are random values from 0 to 999.
            emvSaleRequest.Transaction.InvoiceNo = new Random().Next(1000).ToString();
            emvSaleRequest.Transaction.RefNo = " ";
            // A null device identifier leaves TerminalID null instead of throwing.
            emvSaleRequest.Transaction.TerminalID = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            byte[] data = Convert.FromBase64String(App.Token);
            string decodedString = Encoding.UTF8.GetString(data, 0, data.Length);
            // The token decodes to colon-separated text whose first segment becomes the operator
            // ID, so "a:b" gives "a". Malformed Base64 throws FormatException before the try
            // block.
            string[] decodedTokenStrings = decodedString.Split(':');
            emvSaleRequest.Transaction.OperatorID = decodedTokenStrings[0];

            emvSaleRequest.Transaction.PinPadIpAddress = App.TerminalIpAddress;
            emvSaleRequest.Transaction.PinPadIpPort = App.TerminalPort.ToString();

            try
            {
                var emvSaleResponse = await paymentService.EMVSale(emvSaleRequest);
                // Approval is a case-insensitive substring test, so a status such as "Approved"
                // counts, while a null or empty status counts as not completed.
                if (!string.IsNullOrEmpty(emvSaleResponse.CmdResponse.CmdStatus) && emvSaleResponse.CmdResponse.CmdStatus.ToUpper().Contains("APPROV"))
                    DisplayNotification("Payment Completed");
                else
                    DisplayNotification("Payment not completed");
            }
            catch (Exception ex)
            {
               DisplayNotification(ex.Message);
            }
            // Reached after success and after a caught exception, so the busy state clears either
            // way.
            IsBusy = false;
        }
    }
}
