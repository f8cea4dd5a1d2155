/*
 * Shows one payment from a report and lets a supervisor void it. A cash payment is voided by
 * posting a new payment record with the negated amount, and the sale order is then deleted. A card
 * payment is voided through the card payment service, which uses the stored processor record data;
 * on approval, a negated payment record built from the processor response is posted. If the server
 * accepts that record, the sale order is fetched again and receipts go to whichever printers are
 * enabled. Every result or error is passed to the DisplayNotification callback, and IsBusy is
 * raised for the duration of the work.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrineRex
{
   public class VoidSaleViewModel : BaseViewModel
   {
      /// <summary>
      /// Set by the owning page and called with every outcome message. It must be assigned before
      /// the command runs, because it is called without a null check.
      /// </summary>
      internal Action<string> DisplayNotification;
      internal Action GoBackToPreviousPage;
      /// <summary>
      /// The report row being voided. The displayed amounts and every field of both void requests
      /// are read from it.
      /// </summary>
      private ReportPaymentDto _payment;
      public IOpenAppService openApp;
      private ICardPayment paymentService;
      private IDeviceInfo deviceInfo;

      public VoidSaleViewModel(ReportPaymentDto payment)
      {
         deviceInfo = DependencyService.Get<IDeviceInfo>();
         // The card service comes from the Autofac container, while the other two services come
         // from the Xamarin.Forms DependencyService.
         paymentService = App.IoCContainer.Resolve<ICardPayment>();
         this.openApp = DependencyService.Get<IOpenAppService>();
         Title = "VOID SALE";
         
         // Whether the command is enabled is decided by CanProcessVoidSale each time the command's
         // CanExecute is queried.
         ProcessVoidSaleCommand = new Command(async (o) => await ProcessVoidSaleAsync(), CanProcessVoidSale);
         _payment = payment;
      }

      /// <summary>
      /// Only a supervisor may void a payment. The command parameter is ignored.
      /// </summary>
      private bool CanProcessVoidSale(object arg)
      {
         return App.TerminalUser.IsSupervisor;
      }

      public string OrderNumber { get { return _payment.InvoiceNo; } }

      public decimal SalesAmount { get { return _payment.Sales; } }

      public decimal TipsAmount { get { return _payment.Gratuity; } }

      /// <summary>
      /// Sum shown to the user, for example Sales 20.00 plus Gratuity 3.00 gives 23.00. The void
      /// requests use the stored Amount instead of this sum.
      /// </summary>
      public decimal TotalAmount { get { return _payment.Sales + _payment.Gratuity; } }

      public Command ProcessVoidSaleCommand { get; private set; }
      

      private async Task ProcessVoidSaleAsync()
      {
         IsBusy = true;
         // The comparison is case-sensitive, so a method stored as "cash" is handled by the card
         // branch.
         if (_payment.PaymentMethod.Equals("Cash"))
         {
            // Records the cash void as a payment with the sign flipped, for example Amount 25.00
            // becomes -25.00. The dates and times are local device time written as formatted
            // strings, and the user name fills the trace, terminal and operator fields.
            var myVoidPayment = new PaymentDto()
            {
               OrderId = _payment.OrderId,
               LocalOrderId = 0,
               UserTrace = App.TerminalUser.UserName,
               TerminalId = App.TerminalUser.UserName,
               InvoiceNo = _payment.InvoiceNo,
               OperatorId = App.TerminalUser.UserName,
               PaymentMethod = _payment.PaymentMethod,
               Amount = -_payment.Amount,
               ServerDate = DateTime.Now.ToString("MM/dd/yyyy"),
               ServerTime = DateTime.Now.ToString("hh:mm:ss tt"),
               Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt")
            };
            try
            {
               var posApi = new PrinozoApi<PaymentDto>();
               var apiResult = await posApi.PostAsync("payments", myVoidPayment);
               // The order is deleted only when the payment post response includes the original
               // invoice number, and deleteResult is not checked.
               if (apiResult.Contains(_payment.InvoiceNo))
               {
                  var deleteResult = await posApi.DeleteAsync($"saleorders/{_payment.OrderId}");
               }
               // Quote characters are removed from the raw server reply before it is shown.
               DisplayNotification(apiResult.Replace("\"", ""));
            }
            catch (Exception e)
            {
               DisplayNotification(e.Message);
            }
         }
         else
         {
            // Placeholder only; it is replaced by the result of the card service call.
            var voidSaleByRecordNoResponse = new VoidSaleByRecordNoResponse();
            var intPortValue = 0;
            var device = DependencyService.Get<IDeviceInfo>();
            int.TryParse(_payment.TerminalPort, out intPortValue);
            var request = new VoidSaleByRecordNoRequest();
            request.Transaction.MerchantID = _payment.MerchantId;
            // The terminal id is the device identifier in upper case, or null if the device
            // returns no identifier.
            request.Transaction.TerminalID = deviceInfo.GetUniqueIdentifier()?.ToUpper();
            request.Transaction.OperatorID = App.TerminalUser.UserName;
            request.Transaction.UserTrace = App.UserName;
            // Authorize carries the full stored amount and Purchase excludes the tip. For example,
            // Amount 23.00 with Gratuity 3.00 gives Purchase 20.00 and Gratuity 3.00.
            request.Transaction.Amount.Authorize = _payment.Amount;
            request.Transaction.Amount.Purchase = _payment.Amount - _payment.Gratuity;
            request.Transaction.Amount.Gratuity = _payment.Gratuity;
            request.Transaction.InvoiceNo = _payment.InvoiceNo;
            request.Transaction.RefNo = _payment.Ref;
            request.Transaction.AuthCode = _payment.AuthCode;
            request.Transaction.TranCode = _payment.TranCode;
            request.Transaction.AcqRefData = _payment.AcqRefData;
            request.Transaction.RecordNo = _payment.RecordNo;
            request.Transaction.ProcessData = _payment.ProcessData;

            // The pin pad address from the payment is used only when both its address and its port
            // are present. Otherwise both values come from the app-wide terminal settings, so a
            // record with an address but no port still uses the app's address.
            if (!string.IsNullOrEmpty(_payment.TerminalIPAddress) && !string.IsNullOrEmpty(_payment.TerminalPort))
            {
               request.Transaction.PinPadIpAddress = _payment.TerminalIPAddress;
               request.Transaction.PinPadIpPort = _payment.TerminalPort;
            }
            else
            {
               request.Transaction.PinPadIpAddress = App.TerminalIpAddress;
               request.Transaction.PinPadIpPort = App.TerminalPort.ToString();
            }

            try
            {
               // The flag is true only for that terminal type. For the same type, the app brings
               // itself back from the external payment app before the response is examined.
               voidSaleByRecordNoResponse = await paymentService.VoidSale(request, App.TerminalType == PaymentTerminalType.Pax_AR_Series);
               if(App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
               {
                  this.openApp.ReturnToPRINOZOFromPaymentApp();
               }
               // An empty command status skips the approval check, and the processor's text
               // response is shown instead.
               if (!string.IsNullOrEmpty(voidSaleByRecordNoResponse.CmdResponse.CmdStatus))
               {
                  // The void counts as approved when either the status or the text contains
                  // "APPROV" (status and text are upper-cased first) or contains "000000".
                  if (voidSaleByRecordNoResponse.CmdResponse.CmdStatus.ToUpper().Contains("APPROV") ||
                      voidSaleByRecordNoResponse.CmdResponse.CmdStatus.Contains("000000") ||
                      voidSaleByRecordNoResponse.CmdResponse.TextResponse.ToUpper().Contains("APPROV") ||
                      voidSaleByRecordNoResponse.CmdResponse.TextResponse.Contains("000000"))
                  {
                     // The new record starts from the original order id and payment method. Each
                     // following field is overwritten only when the response supplies a non-null
                     // value, so any field the processor leaves out keeps its default.
                     var newPayment = new PaymentDto
                     {
                        OrderId = _payment.OrderId,
                        LocalOrderId = 0,
                        PaymentMethod = _payment.PaymentMethod,
                        AcctNo = voidSaleByRecordNoResponse.TranResponse.AcctNo,
                        AcqRefData = voidSaleByRecordNoResponse.TranResponse.AcqRefData,
                        TerminalIPAddress = App.TerminalIpAddress
                     };

                     if (voidSaleByRecordNoResponse.CmdResponse.CmdStatus != null)
                        newPayment.ServerCmdStatus = voidSaleByRecordNoResponse.CmdResponse.CmdStatus;
                     if (voidSaleByRecordNoResponse.CmdResponse.TextResponse != null)
                        newPayment.ServerTextResponse = voidSaleByRecordNoResponse.CmdResponse.TextResponse;
                     if (voidSaleByRecordNoResponse.CmdResponse.UserTrace != null)
                        newPayment.UserTrace = voidSaleByRecordNoResponse.CmdResponse.UserTrace;
                     if (voidSaleByRecordNoResponse.TranResponse.CardType != null)
                        newPayment.CardType = voidSaleByRecordNoResponse.TranResponse.CardType;

                     if (voidSaleByRecordNoResponse.TranResponse.AuthCode != null)
                        newPayment.AuthCode = voidSaleByRecordNoResponse.TranResponse.AuthCode;
                     if (voidSaleByRecordNoResponse.TranResponse.TerminalID != null)
                        newPayment.TerminalId = voidSaleByRecordNoResponse.TranResponse.TerminalID;
                     if (voidSaleByRecordNoResponse.TranResponse.InvoiceNo != null)
                        newPayment.InvoiceNo = voidSaleByRecordNoResponse.TranResponse.InvoiceNo;
                     if (voidSaleByRecordNoResponse.TranResponse.OperatorID != null)
                        newPayment.OperatorId = voidSaleByRecordNoResponse.TranResponse.OperatorID;
                     if (voidSaleByRecordNoResponse.TranResponse.RefNo != null)
                        newPayment.Ref = voidSaleByRecordNoResponse.TranResponse.RefNo;
                     // InvoiceNo is assigned again from the same source, so the result is the same
                     // as the earlier assignment.
                     if (voidSaleByRecordNoResponse.TranResponse.InvoiceNo != null)
                        newPayment.InvoiceNo = voidSaleByRecordNoResponse.TranResponse.InvoiceNo;
                     if (voidSaleByRecordNoResponse.TranResponse.AcctNo != null)
                        newPayment.AcctNo = voidSaleByRecordNoResponse.TranResponse.AcctNo;

                     if (voidSaleByRecordNoResponse.TranResponse.Amount != null)
                     {
                           // Each response amount is forced to be zero or negative: positive
                           // values are negated and the rest are kept. For example, Authorize
                           // 23.00 becomes -23.00, while -23.00 and 0 stay as they are.
                           newPayment.Amount = voidSaleByRecordNoResponse.TranResponse.Amount.Authorize > 0M
                                               ? -voidSaleByRecordNoResponse.TranResponse.Amount.Authorize
                                               : voidSaleByRecordNoResponse.TranResponse.Amount.Authorize;
                           newPayment.Gratuity = voidSaleByRecordNoResponse.TranResponse.Amount.Gratuity > 0M
                                                 ? -voidSaleByRecordNoResponse.TranResponse.Amount.Gratuity
                                                 : voidSaleByRecordNoResponse.TranResponse.Amount.Gratuity;
                           newPayment.Cashback = voidSaleByRecordNoResponse.TranResponse.Amount.CashBack > 0M
                                                 ? -voidSaleByRecordNoResponse.TranResponse.Amount.CashBack
                                                 : voidSaleByRecordNoResponse.TranResponse.Amount.CashBack;
                           newPayment.Surcharge = voidSaleByRecordNoResponse.TranResponse.Amount.Surcharge > 0M
                                                  ? -voidSaleByRecordNoResponse.TranResponse.Amount.Surcharge
                                                  : voidSaleByRecordNoResponse.TranResponse.Amount.Surcharge;
                     }


                     if (voidSaleByRecordNoResponse.TranResponse.AcqRefData != null)
                        newPayment.AcqRefData = voidSaleByRecordNoResponse.TranResponse.AcqRefData;
                     if (voidSaleByRecordNoResponse.TranResponse.ProcessData != null)
                        newPayment.ProcessData = voidSaleByRecordNoResponse.TranResponse.ProcessData;
                     if (voidSaleByRecordNoResponse.TranResponse.RecordNo != null)
                        newPayment.RecordNo = voidSaleByRecordNoResponse.TranResponse.RecordNo;
                     if (voidSaleByRecordNoResponse.TranResponse.CaptureStatus != null)
                        newPayment.CaptureStatus = voidSaleByRecordNoResponse.TranResponse.CaptureStatus;
                     if (voidSaleByRecordNoResponse.TranResponse.EntryMethod != null)
                        newPayment.EntryMethod = voidSaleByRecordNoResponse.TranResponse.EntryMethod;
                     if (voidSaleByRecordNoResponse.TranResponse.Date != null)
                        newPayment.ServerDate = voidSaleByRecordNoResponse.TranResponse.Date;
                     if (voidSaleByRecordNoResponse.TranResponse.Time != null)
                        newPayment.ServerTime = voidSaleByRecordNoResponse.TranResponse.Time;
                     if (voidSaleByRecordNoResponse.TranResponse.ApplicationLabel != null)
                        newPayment.ApplicationLabel = voidSaleByRecordNoResponse.TranResponse.ApplicationLabel;
                     // Time receives the same response value as ServerTime.
                     if (voidSaleByRecordNoResponse.TranResponse.Time != null)
                        newPayment.Time = voidSaleByRecordNoResponse.TranResponse.Time;

                     var posApi = new PrinozoApi<PaymentDto>();
                     // Unlike the cash path, a failed post here is not caught locally. It goes to
                     // the outer catch and its message is shown.
                     var apiResult = await posApi.PostAsync("payments", newPayment);
                     apiResult = apiResult.Replace("\"", "");

                     // Success is judged by whether the cleaned reply contains the original
                     // invoice number. If it does not, the method ends without showing any
                     // message.
                     if (apiResult.Contains(_payment.InvoiceNo))
                     {
                        DisplayNotification(apiResult);
                        var orderApi = new PrinozoApi<SaleOrderDto>();
                        // The order is read again after the void so the printed receipts show its
                        // current state.
                        var saleOrder = await orderApi.GetAsync($"saleorders/{_payment.OrderId}");

                        // Each printer option below is checked independently, so several receipts
                        // can be printed for one void.
                        if (App.UsePOSX && saleOrder != null)
                        {
                           await PrinozoPrintService.PosxPrintPaidReceiptAsync(saleOrder);
                        }

                        if (App.UseEloPaypoint && saleOrder != null)
                        {
                           var eloPrintSevice = DependencyService.Get<IEloPaypointService>();
                           eloPrintSevice.PrintPaidReceipt(saleOrder, App.BusinessName, App.BusinessAddress,
                              App.BusinessCityState, App.BusinessPhone);
                        }

                        // Only failures from this merchant-receipt print are swallowed. An error
                        // from any other print step reaches the outer catch and is shown to the
                        // user.
                        if (saleOrder != null && App.PrintPRINOZOMerchantReceipt)
                        {
                           try
                           {
                              await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder);
                           }
                           catch
                           {
                              // ignored
                           }
                        }

                        // The payment service prints the customer receipt for these three terminal
                        // types. It receives the order without a null check.
                        if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
                        {
                           // print here...
                           await paymentService.PrintCustomerReceipt(saleOrder);
                        }
                     }
                  }
                  else
                  {
                     // The processor answered with a status that did not match the approval test.
                     DisplayNotification("Void sale FAILED");
                  }
               }
               else
               {
                  DisplayNotification(voidSaleByRecordNoResponse.CmdResponse.TextResponse);
               }
            }
            catch (Exception e)
            {
               DisplayNotification(e.Message);
            }
         }
         // IsBusy is reset only here, so an exception thrown outside the try blocks leaves it set.
         IsBusy = false;
      }

      /// <summary>
      /// Deletes the sale order with the given id. Any failure shows a fixed message rather than
      /// the exception text.
      /// </summary>
      private async Task ExecuteCancelOrder(long orderId)
      {
         try
         {
            var posApi = new PrinozoApi<string>();
            await posApi.DeleteAsync($"saleorders/{orderId}");
         }
         catch
         {
            DisplayNotification("Unable to cancel sale order.");
         }
      }
   }
}
