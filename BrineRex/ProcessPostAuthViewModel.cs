/*
 * Lets the user capture a card payment for an order whose earlier pre-authorization is stored as
 * JSON on the order. The constructor parses that pre-authorization and caps the starting amount.
 * The command then runs one of two paths. In integrated mode it runs a terminal post-auth, records
 * an approved result on the store server, then reloads the order and runs SMS and printing once it
 * is paid. Otherwise it submits a pre-auth record for the amount to the store server. Either path
 * ends by showing the amount on the configured customer display.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class ProcessPostAuthViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Called directly, with no null check, in the failure paths and on every completed
        /// capture, so the owning view must assign it before the command can run.
        /// </summary>
        public Action<string> DisplayNotification;
        private IDeviceInfo deviceInfo;
        private IEloPaypointService eloPaypoint;
        private IOpenAppService openApp;
        private ICardPayment paymentService;
        private SaleOrderDto _saleOrder;
        /// <summary>
        /// Parsed from the order's stored JSON. Its Amount caps the capture, and its RecordNo,
        /// operator and pin-pad address and port route the post-auth to the original authorization.
        /// </summary>
        private PreAuth preAuth;
        /// <summary>
        /// One-shot guard: after the first integrated capture attempt it turns false, and further
        /// presses then skip the terminal but still refresh the customer display.
        /// </summary>
        private bool processBtnEnable;
        private bool isSubmitButtonEnabled;
        private string instructionText;
        private decimal paymentAmount;
        private decimal tipAmount;
        /// <summary>
        /// Resolves the card service from the Autofac container and the device services from
        /// Xamarin DependencyService, and turns the Elo peripherals on.
        /// </summary>
        public ProcessPostAuthViewModel(SaleOrderDto saleOrder)
        {
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            _saleOrder = saleOrder;
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            openApp = DependencyService.Get<IOpenAppService>();
            eloPaypoint.EnablePeripherals(true);
            this.Title = "POST-AUTH";
            JsonHelpers<PreAuth> jsHelper = new JsonHelpers<PreAuth>();
            preAuth = jsHelper.JsonDeserializer(_saleOrder.PreAuth);
            // The command is created before PaymentAmount is assigned because the PaymentAmount
            // setter calls ChangeCanExecute on it.
            ProcessPaymentCommand = new Command(
                execute: async () => { await OnProcessCardPayment(); },
                canExecute: CanProcessPayment
                );
            // Starts at the smaller of the pre-authorized amount and the balance due. With a 50.00
            // pre-auth and a 42.10 balance, 42.10 is offered; with a 30.00 pre-auth, 30.00.
            PaymentAmount = preAuth.Amount >= _saleOrder.BalanceDue ? _saleOrder.BalanceDue : preAuth.Amount;
            ProcessBtnEnable = true;
            InstructionText = "  please enter capture amount  ";
            IsSubmitButtonEnabled = true;
        }

        public bool ProcessBtnEnable
        {
            get => processBtnEnable; set
            {
                SetProperty(ref processBtnEnable, value);
            }
        }

        /// <summary>
        /// Set false when a terminal capture starts; nothing in this class sets it back to true.
        /// </summary>
        public bool IsSubmitButtonEnabled
        {
            get => isSubmitButtonEnabled; set
            {
                SetProperty(ref isSubmitButtonEnabled, value);
            }
        }
        public string InstructionText
        {
            get { return instructionText; }
            set
            {
                SetProperty(ref instructionText, value);
            }
        }
        
        public Command ProcessPaymentCommand { get; private set; }

        /// <summary>
        /// The backing field keeps whatever was entered; reads round to cents, half away from zero,
        /// so an entered 12.345 reads as 12.35 here, in the request and on the displays.
        /// </summary>
        public decimal PaymentAmount
        {
            get { return Math.Round(paymentAmount, 2, MidpointRounding.AwayFromZero); }
            set
            {
                SetProperty(ref paymentAmount, value);
                // Re-evaluates whether the capture command is allowed after every amount change.
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Sent to the terminal as the gratuity on top of the purchase amount; it does not count
        /// toward the positive-amount check.
        /// </summary>
        public decimal TipAmount
        {
            get { return Math.Round(tipAmount, 2, MidpointRounding.AwayFromZero); }
            set
            {
                SetProperty(ref tipAmount, value);
                ProcessPaymentCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Uses the rounded amount, so an entry of 0.004 reads as 0.00 and keeps the command
        /// disabled.
        /// </summary>
        private bool CanProcessPayment()
        {
            return PaymentAmount > 0.00M;
        }

        private async Task OnProcessCardPayment()
        {
            // The integrated path captures on the terminal against the stored authorization; the
            // other path only sends a pre-auth record to the store server.
            if(App.IntegratedPaymentMode)
            {
                if (ProcessBtnEnable)
                {
                    await ProcessSimpleConnectPaymentAsync(true, false);
                    ProcessBtnEnable = false;
                }
            }
            else
            {
                await ExternalPaymentAsync();
            }

            // Runs after either path, whatever the outcome, showing the capture amount on the Elo
            // display and on the POSX pole and LCD, or on the other customer-facing display when
            // POSX is off.
            if (App.UseEloPaypoint)
            {
                eloPaypoint.ShowCustomerDisplay("Post-Auth: ", $"{PaymentAmount:c}");
            }
            if (App.UsePOSX)
            {
                VFDService.Print("Post-Auth: ", $"{PaymentAmount:c}");
                VFDdata vFDdata = new VFDdata();
                vFDdata.type = "text";
                vFDdata.title = "Post-Authorization";
                vFDdata.content = $"{PaymentAmount:c}";
                VFDService.PrintViceLCD(vFDdata);
            }
            else
            {
                HPCFDdata cFDdata = new HPCFDdata();
                cFDdata.ScreenName = "Payment";
                cFDdata.CompanyName = App.BusinessName;
                cFDdata.ImageUrl = CFDEnum.PrinozoQR.ToString();
                cFDdata.Name = "POST ATHORIZATION";
                cFDdata.Amount = PaymentAmount;
                // The QR payload is the store key followed directly by today's date in its default
                // string form.
                cFDdata.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
                HPCFDService.PrintHPCDF(cFDdata);
            }
        }
        /// <summary>
        /// Sends the whole sale order to an ExadigmTerminalN5 instance. Being async void, nothing
        /// can await it or observe its exceptions.
        /// </summary>
        private async void ProcessSmartConnectPaymentAsync()
        {
            ExadigmTerminalN5 terminal = new ExadigmTerminalN5();
            await terminal.ProcessPayment(_saleOrder);
        }
        /// <summary>
        /// Builds an EMV post-auth request from the stored pre-authorization, sends it, and on an
        /// approved status copies the response into a PaymentDto posted to the store server. It
        /// then reloads the order and, if it is fully paid, sends the SMS receipt and prints.
        /// isMoto turns on manual entry, and isGSeries only passes through to the card service.
        /// </summary>
        private async Task ProcessSimpleConnectPaymentAsync(bool isGSeries, bool isMoto)
        {
            // IsBusy is cleared at the end and on the early return after a terminal error.
            IsBusy = true;
            IsSubmitButtonEnabled = false;
            var DeviceInfo = DependencyService.Get<IDeviceInfo>();
            EMVSaleRequest paymentRequest = new EMVSaleRequest(true);
            paymentRequest.PrintReceiptOnPinPad = "YES";
            paymentRequest.RequestGratuity = false;
            paymentRequest.SignatureCapture = true;
            paymentRequest.Station = App.TableName;
            // Capture can never exceed what was authorized: a 60.00 entry against a 50.00 pre-auth
            // sends 50.00 as the purchase.
            if (PaymentAmount <= preAuth.Amount)
            {
                paymentRequest.Transaction.Amount.Purchase = PaymentAmount;
            }
            else
            {
                paymentRequest.Transaction.Amount.Purchase = preAuth.Amount;
            }
            paymentRequest.Transaction.Amount.Gratuity = TipAmount;
            // RecordNo ties this capture to the original authorization; the original operator goes
            // in UserTrace, and the current user goes in OperatorID.
            paymentRequest.Transaction.RecordNo = preAuth.RecordNo;
            paymentRequest.Transaction.InvoiceNo = _saleOrder.OrderNumber;
            paymentRequest.Transaction.RefNo = _saleOrder.OrderNumber;
            // The terminal ID is this device's unique identifier in upper case.
            paymentRequest.Transaction.TerminalID = deviceInfo.GetUniqueIdentifier().ToUpper();
            paymentRequest.Transaction.OperatorID = App.TerminalUser.UserName;
            paymentRequest.Transaction.UserTrace = preAuth.OperatorId;
            paymentRequest.Transaction.PinPadIpAddress = preAuth.TerminalIPAddress;
            paymentRequest.Transaction.PinPadIpPort = preAuth.TerminalPort;
            paymentRequest.ManualEntry = isMoto;
            
            // Replaced by the awaited response; the empty instance only stands until the call
            // returns.
            EMVSaleResponse paymentResponse = new EMVSaleResponse();
            try
            {
                paymentResponse = await paymentService.EMVPostAuth(paymentRequest, isGSeries);
                // Pax AR terminals run a separate payment app, so control is handed back to this
                // app after the call.
                if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                {
                    openApp.ReturnToPRINOZOFromPaymentApp();
                }
            }
            catch (Exception ex)
            {
                // A thrown terminal error ends the method here, before any payment is recorded or
                // printed.
                DisplayNotification.Invoke("Authorization failed");
                deviceInfo.LongToast($"Payment terminal: {ex.Message}");
                IsBusy = false;
                return;
            }
            // Case-insensitive substring match, so any status containing "approv", such as
            // "Approved", counts as success; anything else ends in "Capture payment failed".
            if (paymentResponse.CmdResponse.CmdStatus.ToUpper().Contains("APPROV"))
            {
                PaymentDto payment = new PaymentDto();
                payment.OrderId = _saleOrder.Id;
                payment.LocalOrderId = _saleOrder.LocalId;
                payment.PaymentMethod = "BankCard";
                // A loopback terminal address means the terminal runs on this device, so the
                // device's own IP is recorded instead of the pre-auth's.
                if (App.TerminalIpAddress.Contains("127.0.0.1"))
                {
                    payment.TerminalIPAddress = DeviceInfo.GetIPAdrress();
                }
                else
                {
                    payment.TerminalIPAddress = preAuth.TerminalIPAddress;
                }
                payment.TerminalPort = preAuth.TerminalPort;
                // A default from the pre-auth that the response's TerminalID overrides when
                // present.
                payment.TerminalId = preAuth.TerminalId;
                if (paymentResponse.CmdResponse.CmdStatus != null)
                {
                    payment.ServerCmdStatus = paymentResponse.CmdResponse.CmdStatus;
                }
                if (paymentResponse.CmdResponse.TextResponse != null)
                {
                    payment.ServerTextResponse = paymentResponse.CmdResponse.TextResponse;
                }
                if (paymentResponse.TranResponse.MerchantID != null)
                {
                    payment.MerchantId = paymentResponse.TranResponse.MerchantID;
                }
                if (paymentResponse.TranResponse.CardType != null)
                {
                    payment.CardType = paymentResponse.TranResponse.CardType;
                }
                if (paymentResponse.TranResponse.TranCode != null)
                {
                    payment.TranCode = paymentResponse.TranResponse.TranCode;
                }
                if (paymentResponse.TranResponse.AuthCode != null)
                {
                    payment.AuthCode = paymentResponse.TranResponse.AuthCode;
                }
                if (paymentResponse.TranResponse.TerminalID != null)
                {
                    payment.TerminalId = paymentResponse.TranResponse.TerminalID;
                }
                // Falls back to the logged-in user when the response has no operator.
                if (paymentResponse.TranResponse.OperatorID != null)
                {
                    payment.OperatorId = paymentResponse.TranResponse.OperatorID;
                }
                else
                {
                    payment.OperatorId = App.TerminalUser.UserName;
                }
                if (paymentResponse.TranResponse.RefNo != null)
                {
                    payment.Ref = paymentResponse.TranResponse.RefNo;
                }
                if (paymentResponse.TranResponse.InvoiceNo != null)
                {
                    payment.InvoiceNo = paymentResponse.TranResponse.InvoiceNo;
                }
                if (paymentResponse.TranResponse.AcctNo != null)
                {
                    payment.AcctNo = paymentResponse.TranResponse.AcctNo;
                }
                // ProcessData first receives the card-holder name, but a non-null ProcessData from
                // the response below overwrites it, so the name survives only when that field is
                // null.
                if (!String.IsNullOrEmpty(paymentResponse.TranResponse.CardHolder))
                {
                    payment.ProcessData = paymentResponse.TranResponse.CardHolder;
                }
                // The recorded amount is the authorize amount reported by the terminal, not the
                // amount requested here.
                if (paymentResponse.TranResponse.Amount != null)
                {
                    payment.Amount = paymentResponse.TranResponse.Amount.Authorize;
                }
                if (paymentResponse.TranResponse.Amount != null)
                {
                    payment.Gratuity = paymentResponse.TranResponse.Amount.Gratuity;
                }
                if (paymentResponse.TranResponse.AcqRefData != null)
                {
                    payment.AcqRefData = paymentResponse.TranResponse.AcqRefData;
                }
                if (paymentResponse.TranResponse.ProcessData != null)
                {
                    payment.ProcessData = paymentResponse.TranResponse.ProcessData;
                }
                if (paymentResponse.TranResponse.RecordNo != null)
                {
                    payment.RecordNo = paymentResponse.TranResponse.RecordNo;
                }
                if (paymentResponse.TranResponse.CaptureStatus != null)
                {
                    payment.CaptureStatus = paymentResponse.TranResponse.CaptureStatus;
                }
                if (paymentResponse.TranResponse.EntryMethod != null)
                {
                    payment.EntryMethod = paymentResponse.TranResponse.EntryMethod;
                }
                if (paymentResponse.TranResponse.Date != null)
                {
                    payment.ServerDate = paymentResponse.TranResponse.Date;
                }
                if (paymentResponse.TranResponse.Time != null)
                {
                    payment.ServerTime = paymentResponse.TranResponse.Time;
                }
                if(paymentResponse.TranResponse.ApplicationLabel != null)
                {
                    payment.ApplicationLabel = paymentResponse.TranResponse.ApplicationLabel;
                }
                if(paymentResponse.PrintData != null)
                {
                    payment.PrintData = paymentResponse.PrintData;
                }
                payment.UserTrace = App.TerminalUser.UserName;
                // Time is the server date and time joined by one space, using whatever the two
                // fields hold after the copies above.
                payment.Time = payment.ServerDate + " " + payment.ServerTime;

                PrinozoApi<PaymentDto> api = new PrinozoApi<PaymentDto>();
                // If the post throws, a toast is shown and the result stays empty, so the check
                // below takes the failure branch.
                string apiResult = string.Empty;
                try
                {
                    apiResult = await api.PostAsync("payments", payment);
                }
                catch (Exception ex)
                {
                    deviceInfo.LongToast($"Unable to connect store server: {ex.Message}");
                }
                var displayInfo = string.Empty;
                // The server reply counts as success only when it contains the order number.
                // Otherwise the reply is shown under the order number and amount.
                if (apiResult.Contains(_saleOrder.OrderNumber))
                {
                    displayInfo = $"Payment completed";
                    DisplayNotification(displayInfo);
                }
                else
                {
                    displayInfo = apiResult;
                    string info = $"Order #{_saleOrder.OrderNumber}" + $"{Environment.NewLine}" + $"Amount: {payment.Amount:c}" + Environment.NewLine + displayInfo;
                    DisplayNotification(info);
                }

                //Print receipt if completed
                try
                {
                    // The order is reloaded so the balance includes this payment. Less than one
                    // cent due counts as paid, and only then do the SMS and printing run.
                    var myOrder = await ExecuteLoadSingleOrder(_saleOrder.Id);
                    if (myOrder.BalanceDue < 0.01M)
                    {
                        await SendCloudSmsReceiptAsync(myOrder);

                        if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                        {
                            // The kitchen print returns the order, and later receipts use that
                            // returned copy.
                            myOrder = await PrinozoPrintService.PrintKitchenOrder(App.KitchenPrinterIpAddress, myOrder, App.KitchenPrinterSmallFont);
                        }
                        if (App.UsePOSX)
                        {
                            await PrinozoPrintService.PosxPrintPaidReceiptAsync(myOrder);
                        }
                        if (App.UseEloPaypoint)
                        {
                            IEloPaypointService paypointService = DependencyService.Get<IEloPaypointService>();
                            paypointService.PrintPaidReceipt(myOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                        }
                        // This printer has its own try so a network print error only shows a toast
                        // and the salon tech receipts still run.
                        if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            try
                            {
                                await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, myOrder);
                            }
                            catch (Exception ex)
                            {
                                deviceInfo.LongToast($"Network printer unable to print: {ex.Message}");
                            }
                        }
                        // Tech receipts are only for salon businesses with the option on: one on
                        // the network printer when configured, and one from the card service on
                        // Pax A, A EX and E series terminals.
                        if (App.BusinessType.ToUpper().Contains("SALON")&& App.PrintTechReceipt)
                        {
                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                            {
                                await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, myOrder, true);
                            }
                            if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_E_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
                            {
                                await paymentService.PrintTechReceipt(myOrder);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the reload, SMS or printing steps are reported here; the payment
                    // itself is already recorded by then.
                    DisplayNotification($"Error: {ex.Message}");
                }
            }
            else
            {
                DisplayNotification("Capture payment failed");
            }
            
            IsBusy = false;
        }

        /// <summary>
        /// Builds a new local PreAuth that hides the field of the same name. It carries the current
        /// amount, the literal address "External", the user name as merchant ID, and a 12-hour
        /// local timestamp. It is sent as JSON in the query string of a PUT of the order.
        /// </summary>
        private async Task ExternalPaymentAsync()
        {
            PreAuth preAuth = new PreAuth();
            preAuth.OrderId = _saleOrder.Id;
            preAuth.OrderNumber = _saleOrder.OrderNumber;
            preAuth.TerminalIPAddress = "External";
            preAuth.Amount = PaymentAmount;
            preAuth.MerchantId = App.TerminalUser.UserName;
            preAuth.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"); ;

            PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
            try
            {
                JsonHelpers<PreAuth> jsonHelper = new JsonHelpers<PreAuth>();
                string apiResult = await api.PutAsync($"saleorders?preAuth={jsonHelper.JsonSerializer(preAuth)}", _saleOrder);
                var displayInfo = string.Empty;
                // As with captures, success means the reply contains the order number; the reply
                // text is also placed in the success message.
                if (apiResult.Contains(_saleOrder.OrderNumber))
                {
                    displayInfo = $"PreAuth {preAuth.Amount:c} for ticket #{apiResult}";
                    DisplayNotification(displayInfo);
                }
                else
                {
                    displayInfo = apiResult;
                    string info = $"Order #{_saleOrder.OrderNumber}" + $"{Environment.NewLine}" + $"PreAuth Amount: {preAuth.Amount:c}" +"Error: " + Environment.NewLine + displayInfo;
                    DisplayNotification(info);
                }
            }
            catch (Exception ex)
            {
                deviceInfo.LongToast($"Unable to connect store server: {ex.Message}");
            }
        }

        /// <summary>
        /// Fetches a single order by ID, toggling IsBusy around the call. On any exception it
        /// notifies the user and returns null instead of throwing.
        /// </summary>
        private async Task<SaleOrderDto> ExecuteLoadSingleOrder(long orderId)
        {
            try
            {
                PrinozoApi<SaleOrderDto> api = new PrinozoApi<SaleOrderDto>();
                IsBusy = true;
                SaleOrderDto orders = await api.GetAsync($"saleorders/{orderId}");
                IsBusy = false;
                return orders ?? null;
            }
            catch
            {
                IsBusy = false;
                DisplayNotification("Unable to load the specific sale order");
                return null;
            }
        }

        public async Task SendCloudSmsReceiptAsync(SaleOrderDto saleOrder)
        {
            // Sends only when the order has a customer phone and cloud SMS is enabled; otherwise
            // it does nothing.
            if (!string.IsNullOrEmpty(saleOrder.CustomerPhone) && App.UseCloudSms)
            {
                SmsMessageDto smsMessage = new SmsMessageDto();
                // Strips parentheses, spaces and hyphens, so "(555) 123-4567" becomes
                // "5551234567".
                smsMessage.ToPhone = saleOrder.CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-","");
                smsMessage.MessageBody = $"{App.BusinessName}\n" + $"* {App.PromoMessage}";

                PrinozoApi<SmsMessageDto> api = new PrinozoApi<SmsMessageDto>();
                // The message holds the business name and promo line, with the order number passed
                // in the query; the server's reply is shown as a toast.
                string info = await api.PostAsync($"SmsService?orderNumber={saleOrder.OrderNumber}", smsMessage);
                deviceInfo.LongToast(info);
            }
        }
    }
}
