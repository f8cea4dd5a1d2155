/*
 * A view model for a standalone card sale. The entered amount is shown on customer displays and
 * sent as an EMV sale request to the resolved card-payment service. Approval is judged from the
 * response status, and receipts are printed according to the terminal type. The command runs
 * OnProcessCardPayment, then ProcessCardPayment, then ProcessTerminalPaymentAsync, then
 * ProcessPaymentCompletion, then PrintPaymentReceipt. The PaymentAmount setter drives TotalAmount
 * and the command's enabled state, and the TotalAmount setter drives the Elo customer display.
 * Failures and results reach the view only through the DisplayNotification, DisplayTrans and
 * AskCustomeInsertCard actions, which are invoked without null checks.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Payment;
using Xamarin.Forms;
using PrinozoPrintService = BrineRex.Helpers.PrinozoPrintService;
using VFDService = BrineRex.Helpers.VFDService;
using VFDdata = BrineRex.Helpers.VFDdata;
using HPCFDService = BrineRex.Helpers.HPCFDService;
using HPCFDdata = BrineRex.Helpers.HPCFDdata;
using PrinozoApi = BrineRex.Helpers.PrinozoApi<BrineRex.DtoModels.SaleOrderDto>;
using BrineRex.Interfaces;

namespace BrineRex
{
    public class DirectPaymentViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Resolved from the Autofac container rather than DependencyService; it performs the sale,
        /// terminal-side receipt printing and transaction lookup.
        /// </summary>
        internal ICardPayment paymentService;
        readonly IDeviceInfo deviceInfo;
        /// <summary>
        /// Assigned only when App.UseEloPaypoint is true at construction, and used only for Elo
        /// receipt printing. The separate eloPaypoint field below is always resolved.
        /// </summary>
        IEloPaypointService eloPaypointService;
        public IEloPaypointService eloPaypoint;
        private readonly IOpenAppService openApp;
        /// <summary>
        /// Hold the most recent sale. ProcessTerminalPaymentAsync passes them explicitly to
        /// ProcessPaymentCompletion instead of completion reading the fields.
        /// </summary>
        internal EMVSaleRequest req;
        internal EMVSaleResponse response;
        public ReportPaymentDto reportPaymentDto { get; set; }
        #region notification & display handler
        /// <summary>
        /// Receives a message and a flag, and is called directly from the failure paths. The view
        /// must assign it before a payment or order load can fail.
        /// </summary>
        public Action<string, bool> DisplayNotification;
        public Action<DisplayTransResponse> DisplayTrans;
        #endregion

        public DirectPaymentViewModel()
        {
            // Services must be assigned before the amount properties are set further down, because
            // the TotalAmount setter calls eloPaypoint.
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            if (App.UseEloPaypoint)
            {
                eloPaypointService = DependencyService.Get<IEloPaypointService>();
            }

            dueAmountEditable = !App.DueAmountReadOnly;

            deviceInfo = DependencyService.Get<IDeviceInfo>();
            // Resolved regardless of App.UseEloPaypoint, and peripherals are enabled
            // unconditionally on the next lines.
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            openApp = DependencyService.Get<IOpenAppService>();
            eloPaypoint.EnablePeripherals(true);
            Title = "DIRECT CREDIT PAYMENT";
            // The command must exist before PaymentAmount is set, because that setter calls
            // ProcessPaymentCommand.ChangeCanExecute.
            ProcessPaymentCommand = new Command(OnProcessCardPayment, CanProcessPayment);
            // Grows with the order, for example 3 items give 3 * 100 + 300 = 600.
            ScrollViewHeight = (int)App.SaleOrder.ItemCount * 100 + 300;
            // Setting zero also sets TotalAmount to zero through the setter and leaves the command
            // disabled.
            PaymentAmount = 0;
            TotalAmount = PaymentAmount;

            ShowVFD();

            ProcessBtnEnable = true;
            IsSubmitButtonEnabled = true;
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
        }

        /// <summary>
        /// The Elo display is updated independently of the POSX-or-HPC choice, so with both flags
        /// set two displays show the total.
        /// </summary>
        public void ShowVFD(decimal paraTip = 0)
        {
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Total:", $"{TotalAmount:c}");
            }

            if (App.UsePOSX)
            {
                VFDService.Print("Total:", $"{TotalAmount:c}");
                var data = new VFDdata
                {
                    type = "text",
                    title = "Credit/Debit payment",
                    content = $"{TotalAmount:c}"
                };
                VFDService.PrintViceLCD(data);
            }
            else
            {
                // With a tip the HPC display shows sale and tip and charges their sum, for example
                // 20 + 3 = 23. Without a tip it asks the customer for one and shows TotalAmount.
                // Calls in this file pass no tip.
                if (paraTip > 0)
                {
                    HPCFDdata dataHPC = new HPCFDdata
                    {
                        ScreenName = "Payment",
                        CompanyName = App.BusinessName,

                        ImageUrl = CFDEnum.PrinozoQR.ToString(),
                        Name = $"Sales: {PaymentAmount:c}.\nTip: {paraTip:c}",
                        Amount = PaymentAmount + paraTip,
                        QRCodeData = $"{App.StoreKey}{DateTime.Today}"
                    };
                    HPCFDService.PrintHPCDF(dataHPC);
                }
                else
                {
                    HPCFDdata dataHPC = new HPCFDdata
                    {
                        ScreenName = "Payment",
                        CompanyName = App.BusinessName,

                        ImageUrl = CFDEnum.PrinozoQR.ToString(),
                        Name = $"Sales: {PaymentAmount:c}.\nHow much would you like to add as tip?",
                        Amount = TotalAmount,
                        QRCodeData = $"{App.StoreKey}{DateTime.Today}"
                    };
                    HPCFDService.PrintHPCDF(dataHPC);
                }
            }
        }

        /// <summary>
        /// Only TotalAmount is zeroed; PaymentAmount keeps its value, so CanProcessPayment still
        /// judges the old amount when ChangeCanExecute re-queries it.
        /// </summary>
        public void ClearPaymentScreen()
        {
            TotalAmount = 0;
            ProcessBtnEnable = false;
            InstructionText = "tap GO BACK Button";
            ProcessPaymentCommand.ChangeCanExecute();
        }

        public int ScrollViewHeight { get; set; }
        bool isSignaturePadVisible;

        public bool IsSignaturePadVisible
        {
            get { return isSignaturePadVisible; }
            set { SetProperty(ref isSignaturePadVisible, value); }
        }

        bool isNonSignaturePadVisible;

        public bool IsNonSignaturePadVisible
        {
            get { return isNonSignaturePadVisible; }
            set { SetProperty(ref isNonSignaturePadVisible, value); }
        }

        bool isRefVisible;

        public bool IsRefVisible
        {
            get { return isRefVisible; }
            set { SetProperty(ref isRefVisible, value); }
        }

        /// <summary>
        /// Zero or negative amounts disable the process command.
        /// </summary>
        bool CanProcessPayment()
        {
            return PaymentAmount > 0 ? true : false;
        }

        bool processBtnEnable;

        public bool ProcessBtnEnable
        {
            get { return processBtnEnable; }
            set { SetProperty(ref processBtnEnable, value); }
        }

        bool isSubmitButtonEnabled;

        public bool IsSubmitButtonEnabled
        {
            get { return isSubmitButtonEnabled; }
            set { SetProperty(ref isSubmitButtonEnabled, value); }
        }

        string instructionText;

        public string InstructionText
        {
            get { return instructionText; }
            set { SetProperty(ref instructionText, value); }
        }

        public Command ProcessPaymentCommand { get; private set; }
        string refText;

        public string RefText
        {
            get { return refText; }
            set { SetProperty(ref refText, value); }
        }

        public bool dueAmountEditable { get; set; }
        decimal paymentAmount;

        /// <summary>
        /// TotalAmount mirrors the payment amount on every set, so a tip is never kept in
        /// TotalAmount by this setter.
        /// </summary>
        public decimal PaymentAmount
        {
            get { return paymentAmount; }
            set
            {
                SetProperty(ref paymentAmount, value);
                TotalAmount = paymentAmount;
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }

        decimal totalAmount;

        /// <summary>
        /// Every change is pushed to the Elo customer display through eloPaypoint, whether or not
        /// App.UseEloPaypoint is set.
        /// </summary>
        public decimal TotalAmount
        {
            get { return totalAmount; }
            set
            {
                SetProperty(ref totalAmount, value);
                eloPaypoint.ShowCustomerDisplay("Total:", $"{TotalAmount:c}");
            }
        }

        /// <summary>
        /// Returns null both when the API returns null, with no message, and when the call throws,
        /// after notifying. IsBusy is cleared on both paths.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                var writeService = new PrinozoApi();
                IsBusy = true;
                var result = await writeService.GetAsync($"saleorders/{orderId}");
                IsBusy = false;
                if (result != null)
                {
                    return result;
                }
                else
                    return null;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order", true);
                return null;
            }
        }
        public Action AskCustomeInsertCard;
        /// <summary>
        /// When App.InsertCardWarning is set, a tap only invokes AskCustomeInsertCard and starts no
        /// sale here; the sale must then be begun through the internal ProcessCardPayment.
        /// </summary>
        async void OnProcessCardPayment()
        {
            if (App.InsertCardWarning)
            {
                AskCustomeInsertCard();
            }
            else
            {
                await ProcessCardPayment();
            }
        }

        internal async Task ProcessCardPayment()
        {
            // Writes the total to the VFD without checking App.UsePOSX, unlike ShowVFD.
            VFDService.Print("Total:", $"{TotalAmount:c}");

            var data = new VFDdata
            {
                type = "text",
                title = "Credit/Debit payment",
                content = $"{TotalAmount:c}"
            };
            VFDService.PrintViceLCD(data);

            // Picks the signature flags per terminal type. A-series and NP always request
            // on-screen signature, EX and E follow the app settings, and any other type requests
            // none.
            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_A_Series:
                case PaymentTerminalType.Pax_A_Series_NP:
                    await ProcessTerminalPaymentAsync(false, true);
                    break;

                case PaymentTerminalType.Pax_A_Series_EX:
                case PaymentTerminalType.Pax_E_Series:
                    await ProcessTerminalPaymentAsync(App.FrontScreenSignature, App.OnScreenSignature);
                    break;

                default:
                    await ProcessTerminalPaymentAsync(false, false);
                    break;
            }
        }

        private async Task ProcessTerminalPaymentAsync(bool usePaxSigPad, bool onScreenSig)
        {
            // The submit flag is cleared before the terminal call, so a second tap cannot start a
            // second sale while one runs; a finished payment sets it back (ProcessPaymentCompletion),
            // a failure does not.
            if (IsSubmitButtonEnabled == true)
            {
                IsBusy = true;
                ShowVFD();
                IsSubmitButtonEnabled = false;
                // Signature capture is requested if either flag is set, and ManualEntry follows
                // onScreenSig.
                req = new EMVSaleRequest(true)
                {
                    PrintReceiptOnPinPad = "YES",
                    RequestGratuity = false,
                    SignatureCapture = (usePaxSigPad || onScreenSig),
                    TerminalPromForInput = false,

                    //Request parameters
                    Station = App.TerminalType.ToString(),

                    Transaction =
                    {
                        Amount = { Purchase = PaymentAmount },

                        InvoiceNo = "DP" + new Random().Next(1000,10000),
                        TerminalID = App.TerminalSerialNo,
                        OperatorID = App.TerminalUser.UserName,
                        UserTrace = App.TerminalUser.UserName,
                        PinPadIpAddress = App.TerminalIpAddress,
                        PinPadIpPort = App.TerminalPort.ToString(),
                    },
                    ManualEntry = onScreenSig
                };

                // The reference number reuses the invoice number, so both identify the sale the
                // same way.
                req.Transaction.RefNo = req.Transaction.InvoiceNo;

                response = new EMVSaleResponse();

                try
                {
                    response = await paymentService.EMVSale(req);

                    // For S80 and S-series WP terminals, the returned application label is
                    // replaced by the configured terminal serial when one is set.
                    if (App.TerminalType == PaymentTerminalType.Pax_S80_Series
                        || App.TerminalType == PaymentTerminalType.Pax_S_Series_WP)
                    {
                        if (!string.IsNullOrEmpty(App.TerminalSerialNo))
                        {
                            response.TranResponse.ApplicationLabel = App.TerminalSerialNo;
                        }
                    }
                    // AR-series sales call openApp to return from the payment app after EMVSale
                    // completes.
                    if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                    {
                        openApp.ReturnToPRINOZOFromPaymentApp();
                    }
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    // The exception text is appended to the message; the submit flag stays false
                    // after this return.
                    DisplayNotification("Payment app didn't confirm payment.\n" + ex.Message, false);
                    return;
                }

                // Rejects only a non-empty status lacking "APPROV" after upper-casing. "Approved"
                // passes and "DECLINED" shows the host text, while an empty or null status goes on
                // to completion.
                if (!string.IsNullOrEmpty(response.CmdResponse.CmdStatus) && !response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV"))
                {
                    IsBusy = false;

                    DisplayNotification("Payment app didn't confirm payment.\nHost response:" + response.CmdResponse.TextResponse, false);
                    return;
                }

                // Direct sales are completed as unsigned.
                await ProcessPaymentCompletion(req, response, false);
            }
        }

        /// <summary>
        /// Printing finishes before the reset. PaymentAmount = 0 then zeroes TotalAmount and
        /// disables the command through the setters, and only afterwards is submit re-enabled.
        /// </summary>
        internal async Task ProcessPaymentCompletion(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {
            IsSignaturePadVisible = false;
            IsNonSignaturePadVisible = true;
            IsBusy = true;
            await PrintPaymentReceipt(req, response, signed);
            PaymentAmount = 0;
            IsSubmitButtonEnabled = true;
            IsBusy = false;
        }

        async Task PrintPaymentReceipt(EMVSaleRequest req, EMVSaleResponse response, bool signed)
        {
            // With zero or negative copies no receipt is printed on any path.
            if (App.ReceiptCopies <= 0)
                return;

            switch (App.TerminalType)
            {
                // These terminals print on the device. A_Series_NP is not listed here, so it falls
                // to the default branch.
                case PaymentTerminalType.Pax_A_Series:
                case PaymentTerminalType.Pax_A_Series_EX:
                case PaymentTerminalType.Pax_E_Series:
                    await paymentService.PrintDirectPaymentReceipt(response, signed);
                    break;

                case PaymentTerminalType.Pax_S_Series_WP:
                    break;

                // In the default branch POSX, Elo and the network printer are checked
                // independently, so up to three receipts can print.
                default:
                    if (App.UsePOSX)
                        PrinozoPrintService.PosxPrintDirectPaymentReceipt(response, signed);

                    if (App.UseEloPaypoint)
                        PrintDirectEloPaymentReceipt(response);

                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                    {
                        // Network print errors become a toast instead of propagating, so
                        // completion still resets the screen. The POSX and Elo calls are not
                        // guarded this way.
                        try
                        {
                            await PrinozoPrintService.PrintDirectPaymentReceipt(App.ReceiptPrinterIpAddress, response, signed);
                        }
                        catch (Exception printEx)
                        {
                            deviceInfo.LongToast("Network printer unable to print: " + printEx.Message);
                        }
                    }
                    break;
            }
        }

        public void PrintDirectEloPaymentReceipt(EMVSaleResponse response)
        {
            // Relies on eloPaypointService, which is set only when App.UseEloPaypoint was true at
            // construction; the caller checks the same flag.
            eloPaypointService.PrintDirectPaymentReceipt(response,
                                                        App.BusinessName,
                                                        App.BusinessAddress,
                                                        App.BusinessCityState,
                                                        App.BusinessPhone);
        }

        public async Task ViewTransactions(string transno = "")
        {
            DisplayTransRequest transReq;

            // Without a number the query covers every credit sale needing signature; with one,
            // RefNum narrows it to that reference.
            if (string.IsNullOrEmpty(transno))
            {
                transReq = new DisplayTransRequest()
                {
                    TransType = (int)PaymentHostTransType.Sale,
                    EDCType = (int)PaymentEDCType.Credit,
                    CardType = (int)PaymentCardType.All,
                    PaymentType = (int)PaymentType.NeedSignature
                };

            }
            else
            {
                transReq = new DisplayTransRequest()
                {
                    TransType = (int)PaymentHostTransType.Sale,
                    EDCType = (int)PaymentEDCType.Credit,
                    CardType = (int)PaymentCardType.All,
                    PaymentType = (int)PaymentType.NeedSignature,
                    RefNum = transno
                };
            }

            var result = await paymentService.DisplayTransaction(transReq);
            // The result goes straight to the view through DisplayTrans, which must be assigned.
            DisplayTrans(result);
        }
    }

}
