/*
 * Runs a refund screen for one reported payment. The entered amount, the paid amount and the
 * user's supervisor status decide whether ProcessRefundCommand is enabled. Running the command
 * either posts a negative cash payment or sends a card return through ICardPayment. An approved
 * card return is posted to the payments endpoint as a negative payment, after which the sale order
 * is fetched and a paid receipt is printed on whichever printers the App settings enable. All
 * results and errors reach the view only through the DisplayNotification delegate, and IsBusy is
 * set for the length of the run.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Text;
using Xamarin.Forms;

namespace BrineRex
{
    class RefundViewModel : BaseViewModel
    {
        /// <summary>
        /// Every result and error message of a refund goes through this delegate. It is invoked
        /// without a null check, so it must be assigned before the command executes.
        /// </summary>
        internal Action<string> DisplayNotification;

        /// <summary>
        /// IDeviceInfo and IOpenAppService come from the Xamarin.Forms DependencyService, while
        /// ICardPayment is resolved from the Autofac container on App. The payment is stored as
        /// given without any check, so a null payment makes OrderNumber and PaidAmount throw when
        /// read.
        /// </summary>
        public RefundViewModel(ReportPaymentDto payment)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            paymentService = App.IoCContainer.Resolve<ICardPayment>();
            openApp = DependencyService.Get<IOpenAppService>();
            Title = "REFUND";
            ProcessRefundCommand = new Command(OnProcessRefund, CanProcessRefund);
            _payment = payment;
        }

        private bool CanProcessRefund(object arg)
        {
            // The command is enabled only for an amount that is strictly positive and no larger
            // than the original payment, and only for a supervisor. For example, with 20.00 paid,
            // amounts from 0.01 to 20.00 enable it, but 0 or 20.01 disable it. App.TerminalUser is
            // read again on each evaluation.
            return RefundAmount > 0 && RefundAmount <= PaidAmount && App.TerminalUser.IsSupervisor;
        }

        private void OnProcessRefund(object obj)
        {
            // The command's Execute returns at the first await inside ProcessRefundAsync. Progress
            // is visible only through IsBusy and the notifications.
            ProcessRefundAsync();
        }

        public string OrderNumber { get { return _payment.InvoiceNo; } }

        public decimal PaidAmount { get { return _payment.Amount; } }

        public decimal RefundAmount
        {
            get { return refundAmount; }
            // Raising ChangeCanExecute after every set re-runs CanProcessRefund, so the bound
            // command's enabled state follows the typed amount.
            set { SetProperty(ref refundAmount, value); ProcessRefundCommand.ChangeCanExecute(); }
        }
        
        public Command ProcessRefundCommand { get; private set; }

        private ReportPaymentDto _payment;
        private IOpenAppService openApp;
        private ICardPayment paymentService;
        private IDeviceInfo deviceInfo;
        private decimal refundAmount;

        /// <summary>
        /// Runs as async void from the command, so an exception thrown outside the card try block
        /// is not caught here and IsBusy stays true. A failed cash post comes back from PrinozoApi
        /// as error text, which is shown.
        /// </summary>
        private async void ProcessRefundAsync()
        {
            IsBusy = true;
            // The match is exact and case-sensitive, so any other method string takes the card
            // path. A null PaymentMethod throws here.
            if (_payment.PaymentMethod.Equals("Cash"))
            {
                // The cash refund is recorded as a payment with a negated amount, so RefundAmount
                // 5.00 posts Amount -5.00. Dates come from the device's local clock with 12-hour
                // AM/PM time. DateTime.Now is read three times, so the three fields can fall on
                // different seconds.
                var payment = new PaymentDto()
                {
                    OrderId = _payment.OrderId,
                    LocalOrderId = 0,
                    UserTrace = App.TerminalUser.UserName,
                    TerminalId = App.TerminalUser.UserName,
                    InvoiceNo = _payment.InvoiceNo,
                    OperatorId = App.TerminalUser.UserName,
                    PaymentMethod = _payment.PaymentMethod,
                    Amount = -RefundAmount,
                    ServerDate = DateTime.Now.ToString("MM/dd/yyyy"),
                    ServerTime = DateTime.Now.ToString("hh:mm:ss tt"),
                    Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"),
                };
                var prinozo = new PrinozoApi<PaymentDto>();
                string result = await prinozo.PostAsync("payments", payment);

                // Quotation marks are stripped from the server's reply, and the reply is shown
                // whether it reports success or not.
                DisplayNotification.Invoke(result.Replace("\"", ""));
            }
            else
            {
                var di = DependencyService.Get<IDeviceInfo>();
                int port = 0;
                int.TryParse(_payment.TerminalPort, out port);

                // The return carries the references of the original payment (RefNo, AuthCode,
                // AcqRefData, RecordNo, ProcessData) together with the refund amount as a positive
                // Purchase value.
                var paymentTran = new EMVReturnRequest(false);
                paymentTran.Transaction.MerchantID = _payment.MerchantId;
                // The terminal ID is the device identifier in upper case. The null-conditional
                // leaves it null when no identifier is returned.
                paymentTran.Transaction.TerminalID = deviceInfo.GetUniqueIdentifier()?.ToUpper();
                paymentTran.Transaction.OperatorID = App.TerminalUser.UserName;
                paymentTran.Transaction.UserTrace = App.UserName;
                paymentTran.Transaction.Amount.Purchase = RefundAmount;
                paymentTran.Transaction.InvoiceNo = _payment.InvoiceNo;
                paymentTran.Transaction.RefNo = _payment.Ref;
                paymentTran.Transaction.AuthCode = _payment.AuthCode;
                paymentTran.Transaction.AcqRefData = _payment.AcqRefData;
                paymentTran.Transaction.RecordNo = _payment.RecordNo;
                paymentTran.Transaction.ProcessData = _payment.ProcessData;

                // App.Token is read as Base64 of UTF-8 text, and the part before the first colon
                // replaces the OperatorID set above. A token that is not valid Base64 throws
                // FormatException here, before the try block.
                byte[] encodedUserName = Convert.FromBase64String(App.Token);
                string decodedUserName = Encoding.UTF8.GetString(encodedUserName, 0, encodedUserName.Length);
                string[] nameParts = decodedUserName.Split(':');

                paymentTran.Transaction.OperatorID = nameParts[0];
                
                // The address and port come from the payment only when both are non-empty.
                // Otherwise both come from App settings, so the address and port never come from
                // different sources.
                if (!string.IsNullOrEmpty(_payment.TerminalIPAddress) && !string.IsNullOrEmpty(_payment.TerminalPort))
                {
                    paymentTran.Transaction.PinPadIpAddress = _payment.TerminalIPAddress;
                    paymentTran.Transaction.PinPadIpPort = _payment.TerminalPort;
                }
                else
                {
                    paymentTran.Transaction.PinPadIpAddress = App.TerminalIpAddress;
                    paymentTran.Transaction.PinPadIpPort = App.TerminalPort.ToString();
                }

                try
                {
                    // For the single terminal type tested here, Return gets true as its second
                    // argument. Afterwards openApp is asked to switch back from the payment app.
                    var response = await paymentService.Return(paymentTran, App.TerminalType == PaymentTerminalType.Pax_AR_Series);

                    if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
                    {
                        openApp.ReturnToPRINOZOFromPaymentApp();
                    }

                    // Approval is found by an upper-cased substring match on CmdStatus, so
                    // "Approved" passes. An empty or null status is treated as a decline.
                    if (!string.IsNullOrEmpty(response.CmdResponse.CmdStatus) && response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV"))
                    {
                        // The stored refund mirrors the processor's response. Each field is copied
                        // only when the response supplies it, otherwise the PaymentDto default
                        // stays. Amount and Gratuity are negated, so an authorized 5.00 is stored
                        // as -5.00.
                        var tendered = new PaymentDto();
                        tendered.OrderId = _payment.OrderId;
                        tendered.PaymentMethod = "BankCard";
                        tendered.AcctNo = response.TranResponse.AcctNo;
                        tendered.AcqRefData = response.TranResponse.AcqRefData;

                        if (response.CmdResponse.CmdStatus != null)
                            tendered.ServerCmdStatus = response.CmdResponse.CmdStatus;
                        if (response.CmdResponse.TextResponse != null)
                            tendered.ServerTextResponse = response.CmdResponse.TextResponse;
                        if (response.CmdResponse.UserTrace != null)
                            tendered.UserTrace = response.CmdResponse.UserTrace;
                        if (response.TranResponse.CardType != null)
                            tendered.CardType = response.TranResponse.CardType;
                        if (response.TranResponse.AuthCode != null)
                            tendered.AuthCode = response.TranResponse.AuthCode;
                        if (response.TranResponse.TerminalID != null)
                            tendered.TerminalId = response.TranResponse.TerminalID;
                        if (response.TranResponse.InvoiceNo != null)
                            tendered.InvoiceNo = response.TranResponse.InvoiceNo;
                        if (response.TranResponse.OperatorID != null)
                            tendered.OperatorId = response.TranResponse.OperatorID;
                        if (response.TranResponse.RefNo != null)
                            tendered.Ref = response.TranResponse.RefNo;
                        if (response.TranResponse.InvoiceNo != null)
                            tendered.InvoiceNo = response.TranResponse.InvoiceNo;
                        if (response.TranResponse.AcctNo != null)
                            tendered.AcctNo = response.TranResponse.AcctNo;
                        if (response.TranResponse.Amount != null)
                            tendered.Amount = -response.TranResponse.Amount.Authorize;
                        if (response.TranResponse.Amount != null)
                            tendered.Gratuity = -response.TranResponse.Amount.Gratuity;
                        if (response.TranResponse.AcqRefData != null)
                            tendered.AcqRefData = response.TranResponse.AcqRefData;
                        if (response.TranResponse.ProcessData != null)
                            tendered.ProcessData = response.TranResponse.ProcessData;
                        if (response.TranResponse.RecordNo != null)
                            tendered.RecordNo = response.TranResponse.RecordNo;
                        if (response.TranResponse.CaptureStatus != null)
                            tendered.CaptureStatus = response.TranResponse.CaptureStatus;
                        if (response.TranResponse.EntryMethod != null)
                            tendered.EntryMethod = response.TranResponse.EntryMethod;
                        if (response.TranResponse.Date != null)
                            tendered.ServerDate = response.TranResponse.Date;
                        if (response.TranResponse.Time != null)
                            tendered.ServerTime = response.TranResponse.Time;
                        if (response.TranResponse.ApplicationLabel != null)
                            tendered.ApplicationLabel = response.TranResponse.ApplicationLabel;
                        if (response.TranResponse.Time != null)
                            tendered.Time = response.TranResponse.Time;

                        var prinozo = new PrinozoApi<PaymentDto>();
                        string result = await prinozo.PostAsync("payments", tendered);

                        // The payment post's reply is shown before any receipt work begins.
                        DisplayNotification.Invoke(result.Replace("\"", ""));

                        var prinozoSaleOrder = new PrinozoApi<SaleOrderDto>();
                        // The order is fetched after the refund has been posted. A null result
                        // skips all three printing steps.
                        var saleOrder = await prinozoSaleOrder.GetAsync($"saleorders/{_payment.OrderId}");

                        // The three printer checks are independent of each other, so a single
                        // refund can print on more than one printer.
                        if (App.UsePOSX && saleOrder != null)
                        {
                            await PrinozoPrintService.PosxPrintPaidReceiptAsync(saleOrder);
                        }

                        if (App.UseEloPaypoint && saleOrder != null)
                        {
                            var eloPrinter = DependencyService.Get<IEloPaypointService>();
                            eloPrinter.PrintPaidReceipt(saleOrder, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
                        }

                        if (saleOrder != null && !string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
                        {
                            // Errors from the network receipt printer are swallowed here.
                            // Exceptions from the other two printers are not caught at this level
                            // and reach the outer catch.
                            try { await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder); }
                            catch { }
                        }
                    }
                    else
                    {
                        // This message is shown for any response whose status lacks the approval
                        // text, and nothing is posted in that case.
                        DisplayNotification.Invoke("Void sale FAILED");
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the return call, the posts, the order fetch or the first two
                    // printers are shown by their message, and the method then continues to clear
                    // IsBusy.
                    DisplayNotification.Invoke(e.Message);
                }
            }
            // Both the cash and card paths end here, and CanProcessRefund does not read IsBusy.
            IsBusy = false;
        }
    }
}
