/*
 * Adjusts the tip on a card transaction that has already been processed, and shows the amount on
 * customer-facing displays. The constructor resolves the payment and device services and binds
 * ProcessPaymentCommand to ProcessAdjustTipsAsync, which is enabled only while TipAmount is
 * positive. Each TipAmount change is copied into TotalAmount, which echoes to the Elo display and
 * rechecks the command. ProcessAdjustTipsAsync sends TicketNo, TransNo, the device id, the
 * operator from App.Token and the terminal address with the tip, and reports through
 * DisplayNotification. ViewTransactions fetches credit transactions and hands them to
 * DisplayTrans; the view must assign both delegates before these methods run.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Plugin.SimpleAudioPlayer;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    class DirectAdjustTipViewModel : CartBaseViewModel
    {
        
        /// <summary>
        /// Card payment service from the Autofac container; it carries out both the tip adjustment
        /// and the transaction lookup.
        /// </summary>
        internal ICardPayment paymentService;
        
        private readonly IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        private readonly IOpenAppService openApp;
        IEloPaypointService eloPaypointService;
        /// <summary>
        /// Set by the view; takes the message and a flag passed as true only by the failed order
        /// load.
        /// </summary>
        public Action<string, bool> DisplayNotification;

        /// <summary>
        /// Set by the view; receives the result of ViewTransactions.
        /// </summary>
        public Action<DisplayTransResponse> DisplayTrans;

        public ReportPaymentDto reportPaymentDto { get; set; }
 
        public DirectAdjustTipViewModel()
        {
          
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            if (App.UseEloPaypoint)
            {
                eloPaypointService = DependencyService.Get<IEloPaypointService>();
                
            }
           
            this.deviceInfo = DependencyService.Get<IDeviceInfo>();
            // Resolved whether or not App.UseEloPaypoint is set, because the TotalAmount setter
            // calls it on every change.
            this.eloPaypoint = DependencyService.Get<IEloPaypointService>();
            this.openApp = DependencyService.Get<IOpenAppService>();
            eloPaypoint.EnablePeripherals(true);
           
            Title = "DIRECT TIP ADJUST";
          
            // The command must exist before TipAmount is assigned below, because the TipAmount
            // setter calls ProcessPaymentCommand.ChangeCanExecute.
            ProcessPaymentCommand = new Command(async () => await ProcessAdjustTipsAsync(), CanProcessPayment);
            // Grows 100 units per order item on a 300 base, so 3 items give 600.
            this.ScrollViewHeight =  ((int)App.SaleOrder.ItemCount *100)+300;
            this.TipAmount = 0;
            this.TotalAmount = TipAmount;
            ShowVFD();
            ProcessBtnEnable = true;
            IsSubmitButtonEnabled = true;
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
            
        }
        /// <summary>
        /// Sends the current total to whichever customer display is configured. The Elo display
        /// gets it when enabled. POSX gets both the VFD and the secondary LCD; otherwise the HP
        /// display gets a payment screen.
        /// </summary>
        public void ShowVFD(decimal paraTip = 0)
        {

            if (App.UseEloPaypoint)
                eloPaypoint.ShowCustomerDisplay("Total:", $"{TotalAmount:c}");

            if (App.UsePOSX)
            {
                VFDService.Print("Total:", $"{TotalAmount:c}");

                VFDdata data = new VFDdata();

                data.type = "text";
                data.title = "Credit/Debit payment";
                data.content = $"{TotalAmount:c}";

                VFDService.PrintViceLCD(data);
            }
            else
            {
                // With a tip supplied the screen shows a sales and tip breakdown and charges their
                // sum: TipAmount 20 with paraTip 3 shows Amount 23.
                if (paraTip > 0)
                {
                    HPCFDdata hPCFDdata = new HPCFDdata();
                    hPCFDdata.ScreenName = "Payment";
                    hPCFDdata.CompanyName = App.BusinessName;
                    hPCFDdata.ImageUrl = CFDEnum.PrinozoQR.ToString();
                    hPCFDdata.Name = $"Sales: {TipAmount:c}.\nTip: {paraTip:c}";
                    hPCFDdata.Amount = TipAmount + paraTip;
                    // Joins the store key with today's date in its default string form.
                    hPCFDdata.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                    HPCFDService.PrintHPCDF(hPCFDdata);
                }
                else
                {
                    HPCFDdata hPCFDdata = new HPCFDdata();
                    hPCFDdata.ScreenName = "Payment";
                    hPCFDdata.CompanyName = App.BusinessName;
                    hPCFDdata.ImageUrl = CFDEnum.PrinozoQR.ToString();
                    // Without a tip the screen asks the customer for one and shows TotalAmount
                    // unchanged.
                    hPCFDdata.Name = $"Sales: {TipAmount:c}.\nHow much would you like to add as tip?";
                    hPCFDdata.Amount = TotalAmount;
                    hPCFDdata.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                    HPCFDService.PrintHPCDF(hPCFDdata);
                }
            }
        }
        /// <summary>
        /// Zeroing TotalAmount also refreshes the Elo display. The command's enabled state is
        /// rechecked, but CanProcessPayment looks at TipAmount, so it stays enabled if a tip is
        /// still set.
        /// </summary>
        public void ClearPaymentScreen()
        {
            TotalAmount = 0;

            ProcessBtnEnable = false;
            InstructionText = "tap GO BACK Button";
            ProcessPaymentCommand.ChangeCanExecute();
        }
        public int ScrollViewHeight { get; set; }
        
        #region View properties

        private bool isSignaturePadVisible;
        public bool IsSignaturePadVisible
        {
            get { return isSignaturePadVisible; }
            set { SetProperty(ref isSignaturePadVisible, value); }
        }

        private bool isNonSignaturePadVisible;
        public bool IsNonSignaturePadVisible
        {
            get { return isNonSignaturePadVisible; }
            set { SetProperty(ref isNonSignaturePadVisible, value); }
        }

        private bool isRefVisible;
        public bool IsRefVisible
        {
            get { return isRefVisible; }
            set { SetProperty(ref isRefVisible, value); }
        }
        #endregion  View properties

        /// <summary>
        /// A zero or negative tip keeps ProcessPaymentCommand disabled.
        /// </summary>
        private bool CanProcessPayment()
        {
            return TipAmount > 0;
        }

        private bool processBtnEnable;
        public bool ProcessBtnEnable
        {
            get { return processBtnEnable; }
            set { SetProperty(ref processBtnEnable, value); }
        }

        private bool isSubmitButtonEnabled;
        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }

        private string instructionText ;
        public string InstructionText
        {
            get { return instructionText; }
            set { SetProperty(ref instructionText, value); }
        }

        public Command ProcessPaymentCommand { get; private set; }
        
        private string refText;
        public string RefText
        {
            get { return refText; }
            set { SetProperty(ref refText, value); }
        }

        private string transNo;
        public string TransNo
        {
            get { return transNo; }
            set { SetProperty(ref transNo, value); }
        }

        private string ticketNo;
        public string TicketNo
        {
            get { return ticketNo; }
            set { SetProperty(ref ticketNo, value); }
        }

        /// <summary>
        /// Backing field for TipAmount.
        /// </summary>
        private decimal paymentAmount;
        public decimal TipAmount
        {
            get
            {
                return paymentAmount;
            }
            set
            {
                // Copying into TotalAmount keeps the two equal after every tip change. The command
                // is then rechecked so the button follows the new value.
                SetProperty(ref paymentAmount, value);
                TotalAmount = paymentAmount;
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }
        
        private decimal totalAmount;
        public decimal TotalAmount
        {
            get
            {
                return totalAmount;
            }
            set
            {
                // Runs the Elo display call on every assignment, including the constructor's and
                // ClearPaymentScreen's.
                SetProperty(ref totalAmount, value);
                eloPaypoint.ShowCustomerDisplay("Total:", $"{TotalAmount:c}");

            }
        }
        #region Load
        /// <summary>
        /// Fetches one sale order through GET saleorders/{orderid} and clears IsBusy afterwards. It
        /// returns null when the API gives null. If the call throws, it also shows a notification
        /// before returning null.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderid)
        {


            try
            {
                PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                var result = await api.GetAsync($"saleorders/{orderid}");

                IsBusy = false;

                if (result != null)
                {
                    
                    return result;
                }
                else
                {
                   
                    return null;
                }
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order", true);
                return null;

            }

        }
        #endregion Load

        /// <summary>
        /// Builds an adjust-by-record request and sends it to the payment service. On approval it
        /// shows the host details and resets the form; otherwise it shows the host text. Any
        /// exception from the send or from reading the response is shown as its message, and IsBusy
        /// is cleared on every path that reaches the end.
        /// </summary>
        internal async Task ProcessAdjustTipsAsync()
        {
            AdjustByRecordNoResponse adjustByRecordNoResponse = new AdjustByRecordNoResponse();
          
            this.IsBusy = true;
           
            var deviceInfo = DependencyService.Get<IDeviceInfo>();
            var TerminalPort = App.TerminalPort;

           
            AdjustByRecordNoRequest adjustByRecordNoRequest = new AdjustByRecordNoRequest();
            // The ticket and transaction numbers typed by the user identify the original sale to
            // adjust.
            adjustByRecordNoRequest.Transaction.InvoiceNo = TicketNo; 
            adjustByRecordNoRequest.Transaction.RecordNo = this.transNo;
            adjustByRecordNoRequest.Transaction.TerminalID = this.deviceInfo.GetUniqueIdentifier()?.ToUpper();
            // App.Token is read as Base64 of a user:password pair, and the part before the first
            // colon becomes the operator ID, so a token decoding to clerk:pw gives clerk.
            var encodedBytes = Convert.FromBase64String(App.Token);
            var userNamePass = Encoding.UTF8.GetString(encodedBytes, 0, encodedBytes.Length);

            string[] splitToken = userNamePass.Split(':');
            adjustByRecordNoRequest.Transaction.OperatorID = splitToken[0];
            adjustByRecordNoRequest.Transaction.PinPadIpAddress = App.TerminalIpAddress; // IPddress;
            adjustByRecordNoRequest.Transaction.PinPadIpPort = App.TerminalPort.ToString(); // IPPort
            // Only the gratuity is set; the original sale amount is not part of this request.
            adjustByRecordNoRequest.Transaction.Amount.Gratuity = this.TipAmount;
 
            try
            {
 
                // The flag is true only for Pax AR series terminals, the same case in which
                // control is handed back from the external payment app below.
                adjustByRecordNoResponse = await paymentService.AdjustTip(adjustByRecordNoRequest, (App.TerminalType == PaymentTerminalType.Pax_AR_Series));

                if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                    openApp.ReturnToPRINOZOFromPaymentApp();

                 
                // Approval needs the command status to contain APPROV in any case, which matches
                // Approved or APPROVAL, and a positive authorized amount. Either failing sends the
                // response to the failure branch.
                if (adjustByRecordNoResponse.CmdResponse.CmdStatus.ToUpper().Contains("APPROV")  && adjustByRecordNoResponse.TranResponse.Amount.Authorize > 0)
                {
                    string msg = string.Empty;

                    if (!string.IsNullOrEmpty(adjustByRecordNoResponse.CmdResponse.TextResponse))
                    {
                        msg += "Status: " + adjustByRecordNoResponse.CmdResponse.TextResponse + "\n";
                    }
                    if (adjustByRecordNoResponse.TranResponse != null)
                    {
                        if (!string.IsNullOrEmpty(adjustByRecordNoResponse.TranResponse.RefNo))
                        {
                            // Prefixes the reference number with asterisks in the message.
                            msg += "Trans No: ****" + adjustByRecordNoResponse.TranResponse.RefNo + "\n";
                        }
                       
                        if (!string.IsNullOrEmpty(adjustByRecordNoResponse.TranResponse.AcctNo))
                        {
                            msg += "Card No: ****" + adjustByRecordNoResponse.TranResponse.AcctNo + "\n";
                        }
                        if (adjustByRecordNoResponse.TranResponse.Amount != null)
                        {
                            msg += $"Approved: {adjustByRecordNoResponse.TranResponse.Amount.Authorize:c}\n";
                        }
                    }
                    DisplayNotification(msg, false);
                    // Clearing the tip also zeroes TotalAmount and disables the command until a
                    // new tip is entered.
                    TipAmount = 0;
                    TicketNo = string.Empty;
                    TransNo = string.Empty;
                }
                else 
                {
                     // On failure TicketNo, TransNo and the tip are kept so the user can retry the
                     // same adjustment.
                     DisplayNotification("Unable to confirm Tip Adjust :\nHost response:" + adjustByRecordNoResponse.CmdResponse.TextResponse, false);
                }
              
            }
            catch (Exception ex)
            {
                DisplayNotification(ex.Message, false);
            }
           
            this.IsBusy = false;
        }

        /// <summary>
        /// Asks the terminal for credit transactions of all card types. A null or empty transno
        /// lists them all; otherwise the list is filtered by that reference number.
        /// </summary>
        public async Task ViewTransactions(string transno="")
        {
            DisplayTransRequest displayTransRequest;
            if ( string.IsNullOrEmpty(transno))
            {
                 displayTransRequest = new DisplayTransRequest
                {
                    TransType = 2,  //Show Transactions
                    EDCType = 1, // Credit only
                    CardType = 99, // ALL 
                    PaymentType = 2 //Credit
                };
            }
            else
            {
                 displayTransRequest = new DisplayTransRequest
                {
                    TransType = 2,  //Show Transactions
                    EDCType = 1, // Credit only
                    CardType = 99, // ALL 
                    PaymentType = 2, //Credit
                    RefNum= transno
                };
            }
                // The response is passed to DisplayTrans as returned, with no status check.
                var result = await paymentService.DisplayTransaction(displayTransRequest);

            DisplayTrans(result);
        }
    }
}
