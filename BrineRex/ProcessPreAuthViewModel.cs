/*
 * Drives a bar-tab pre-authorization screen: the user enters an amount, customer name and notes,
 * then one command either runs a pre-auth on an integrated card terminal or records an external
 * one. Both paths build a PreAuth from the shared _saleOrder and the bound properties, send it
 * with the sale order to the store server in a PUT, and report the outcome through
 * DisplayNotification. Customer-facing displays are updated when the screen opens and again right
 * after submit. DisplayNotification is invoked without a null check, so the view must assign it
 * before the command can run.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using Xamarin.Forms;
using BrineRex.Helpers;

namespace BrineRex
{
	public class ProcessPreAuthViewModel : CartBaseViewModel
	{
		/// <summary>
		/// Set by the view and invoked on approval, on decline, on terminal errors and with the
		/// server's reply.
		/// </summary>
		public Action<string> DisplayNotification;

		IDeviceInfo deviceInfo;
		IEloPaypointService eloPaypoint;
		IOpenAppService openApp;
		ICardPayment paymentService;

		private SaleOrderDto _saleOrder;
		private readonly bool _isMoto;
		private bool processBtnEnable;
		private bool isSubmitButtonEnabled;
		private string instructionText;

		private string customerName;
		private string preAuthNotes;
		private decimal paymentAmount;

		public ProcessPreAuthViewModel (SaleOrderDto saleOrder, bool isMoto)
		{
			paymentService = App.IoCContainer.Resolve<ICardPayment>();
			_isMoto = isMoto;
			deviceInfo = DependencyService.Get<IDeviceInfo>();
			eloPaypoint = DependencyService.Get<IEloPaypointService>();
			openApp = DependencyService.Get<IOpenAppService>();

			// Peripherals are enabled whether or not App.UseEloPaypoint is on.
			eloPaypoint.EnablePeripherals(true);

			Title = "PRE-AUTH";

			// The command has to exist before PaymentAmount is assigned below, because that setter
			// calls ChangeCanExecute on it.
			ProcessPaymentCommand = new Command(OnProcessCardPayment, CanProcessPayment);

			_saleOrder = saleOrder;
			PaymentAmount = 0;
			this.ProcessBtnEnable = true;
			InstructionText = "  BAR-TAB PRE-AUTHORIZATION  ";
			IsSubmitButtonEnabled = true;

			ShowVFD();
		}

		/// <summary>
		/// The Elo check is separate from the POSX branch. With Elo on and POSX off, both the Elo
		/// display and the HP display are written.
		/// </summary>
		private void ShowVFD()
		{
			if (App.UseEloPaypoint)
			{
				eloPaypoint.ShowCustomerDisplay("Payment:", "How much?");
			}
			if (App.UsePOSX)
			{
				VFDService.Print("Pre-Auth", "How much?");
				VFDService.PrintViceLCD(new VFDdata
				{
					type = "text",
					title = "Credit/Debit payment",
					content = "How much?"
				});
			}
			else
			{
				var data = new HPCFDdata();
				data.ScreenName = "Payment";
				data.CompanyName = App.BusinessName;
				data.ImageUrl = CFDEnum.PrinozoQR.ToString();
				data.Name = "HOW MUCH WOULD YOU LIKE TO AUTHORIZE?";
				// The QR payload is the store key followed by today's date as formatted by the
				// current culture.
				data.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
				HPCFDService.PrintHPCDF(data);
			}
		}

		/// <summary>
		/// The command stays disabled for zero or negative amounts.
		/// </summary>
		private bool CanProcessPayment()
		{
			return PaymentAmount > 0;
		}

		public bool ProcessBtnEnable
		{
			get { return processBtnEnable; }
			set { SetProperty(ref processBtnEnable, value); }
		}

		public bool IsSubmitButtonEnabled
		{
			get { return isSubmitButtonEnabled; }
			set { SetProperty(ref isSubmitButtonEnabled, value); }
		}

		public string InstructionText
		{
			get { return instructionText; }
			set { SetProperty(ref instructionText, value); }
		}

		public Command ProcessPaymentCommand { get; private set; }

		public string CustomerName
		{
			get { return customerName; }
			set { SetProperty(ref customerName, value); }
		}

		public string PreAuthNotes
		{
			get { return preAuthNotes; }
			set { SetProperty(ref preAuthNotes, value); }
		}

		public decimal PaymentAmount
		{
			get { return paymentAmount; }
			set
			{
				// Re-queries CanProcessPayment, so changing the amount from 0 to 12.50 enables the
				// bound button.
				SetProperty(ref paymentAmount, value);
				ProcessPaymentCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// In integrated mode, ProcessBtnEnable is cleared after the first start and is not set
		/// again here, so repeated taps start only one terminal transaction. The external path has
		/// no such guard. Neither async call is awaited, so the display updates below run as soon
		/// as the call starts.
		/// </summary>
		private void OnProcessCardPayment()
		{
			if (App.IntegratedPaymentMode)
			{
				if (ProcessBtnEnable)
				{
					// isGSeries is always passed as false from this screen.
					ProcessSimpleConnectPaymentAsync(false, _isMoto);
					ProcessBtnEnable = false;
				}
			}
			else
			{
				ExternalPaymentAsync();
			}

			if (App.UseEloPaypoint)
			{
				eloPaypoint.ShowCustomerDisplay("Pre Auth: ", $"{PaymentAmount:c}");
			}

			if (App.UsePOSX)
			{
				VFDService.Print("Pre Auth: ", $"{PaymentAmount:c}");
				var data = new VFDdata
				{
					type = "text",
					title = "Pre-Authorization",
					content = $"{PaymentAmount:c}"
				};
				VFDService.PrintViceLCD(data);
			}
			else
			{
				var data = new HPCFDdata();
				data.ScreenName = "Payment";
				data.CompanyName = App.BusinessName;
				data.ImageUrl = CFDEnum.PrinozoQR.ToString();
				data.Name = "PRE AUTHORIZATION";
				data.Amount = PaymentAmount;
				data.QRCodeData = $"{App.StoreKey}{DateTime.Today}";
				HPCFDService.PrintHPCDF(data);
			}
		}

		/// <summary>
		/// Hands the whole sale order to an ExadigmTerminalN5 client. No amount, name or notes from
		/// this screen are used.
		/// </summary>
		async void ProcessSmartConnectPaymentAsync()
		{
			var terminalN5Client = new ExadigmTerminalN5();
			await terminalN5Client.ProcessPayment(_saleOrder);
		}

		/// <summary>
		/// The order number serves as both invoice and reference number. The terminal ID is the
		/// device's unique identifier in upper case, and isMoto switches the request to manual card
		/// entry.
		/// </summary>
		async void ProcessSimpleConnectPaymentAsync(bool isGSeries, bool isMoto)
		{
			IsBusy = true;
			IsSubmitButtonEnabled = false;

			var DeviceInfo = DependencyService.Get<IDeviceInfo>();

			EMVSaleRequest request = new EMVSaleRequest(true);
			request.PrintReceiptOnPinPad = "YES";
			request.RequestGratuity = false;
			request.SignatureCapture = true;
			request.Station = App.TableName;
			request.Transaction.Amount.Purchase = (PaymentAmount);
			request.Transaction.InvoiceNo = _saleOrder.OrderNumber;
			request.Transaction.RefNo = _saleOrder.OrderNumber;
			request.Transaction.TerminalID = deviceInfo.GetUniqueIdentifier().ToUpper();
			request.Transaction.OperatorID = App.TerminalUser.UserName;
			request.Transaction.UserTrace = App.TerminalUser.UserName;
			request.Transaction.PinPadIpAddress = App.TerminalIpAddress;
			request.Transaction.PinPadIpPort = App.TerminalPort.ToString();

			request.ManualEntry = isMoto;

			EMVSaleResponse response = new EMVSaleResponse();

			try
			{
				response = await paymentService.EMVPreAuth(request, isGSeries);

				// For Pax AR terminals, control is handed back from the payment app after the call
				// returns.
				if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
				{
					openApp.ReturnToPRINOZOFromPaymentApp();
				}
			}
			catch (Exception ex)
			{
				// On a terminal exception the method returns early. IsSubmitButtonEnabled stays
				// false, and no PreAuth is built.
				DisplayNotification("Authorization failed");

				deviceInfo.LongToast("Payment terminal: " + ex.Message);
				IsBusy = false;
				return;
			}

			// Any status that contains "APPROV" after upper-casing counts as approved, for example
			// "Approved" or "APPROVAL". Every other status goes to the "PreAuth failed" branch.
			if (response.CmdResponse.CmdStatus.ToUpper().Contains("APPROV"))
			{
				var preAuth = new PreAuth();
				preAuth.OrderId = _saleOrder.Id;
				preAuth.OrderNumber = _saleOrder.OrderNumber;
				preAuth.CustomerName = CustomerName;
				preAuth.Notes = PreAuthNotes;
				// When the terminal address is loopback, the device's own IP address is stored
				// instead.
				if (App.TerminalIpAddress.Contains("127.0.0.1"))
				{
					preAuth.TerminalIPAddress = DeviceInfo.GetIPAdrress();
				}
				else
				{
					preAuth.TerminalIPAddress = App.TerminalIpAddress;
				}
				preAuth.TerminalPort = App.TerminalPort.ToString();

				// Null response fields leave the PreAuth defaults in place, except OperatorId,
				// which falls back to the logged-in user.
				if (response.TranResponse.MerchantID != null)
				{
					preAuth.MerchantId = response.TranResponse.MerchantID;
				}
				if (response.TranResponse.CardType != null)
				{
					preAuth.CardType = response.TranResponse.CardType;
				}
				if (response.TranResponse.AuthCode != null)
				{
					preAuth.AuthCode = response.TranResponse.AuthCode;
				}
				if (response.TranResponse.TerminalID != null)
				{
					preAuth.TerminalId = response.TranResponse.TerminalID;
				}
				if (response.TranResponse.OperatorID != null)
				{
					preAuth.OperatorId = response.TranResponse.OperatorID;
				}
				else
				{
					preAuth.OperatorId = App.TerminalUser.UserName;
				}
				if (response.TranResponse.AcctNo != null)
				{
					preAuth.AcctNo = response.TranResponse.AcctNo;
				}
				// The card holder is stored in ProcessData, and only when it is non-empty.
				if (!string.IsNullOrEmpty(response.TranResponse.CardHolder))
				{
					preAuth.ProcessData = response.TranResponse.CardHolder;
				}
				if (response.TranResponse.Amount != null)
				{
					preAuth.Amount = response.TranResponse.Amount.Authorize;
				}
				if (response.TranResponse.RecordNo != null)
				{
					preAuth.RecordNo = response.TranResponse.RecordNo;
				}
                if (response.TranResponse.EntryMethod != null)
                {
                    preAuth.EntryMethod = response.TranResponse.EntryMethod;
                }
				// Joins the terminal's own date and time strings with a space, with no parsing.
				preAuth.Time = response.TranResponse.Date + " " + response.TranResponse.Time;

				var api = new PrinozoApi<SaleOrderDto>();
				string result = String.Empty;

				try
				{
					var jsonHelpers = new JsonHelpers<PreAuth>();

					// The PreAuth JSON is URL-escaped into the query string, and the sale order is
					// sent as the request body.
					result = await api.PutAsync("saleorders?preAuth=" + Uri.EscapeDataString(jsonHelpers.JsonSerializer(preAuth)), _saleOrder);

					string message = String.Empty;
					// Success is judged by whether the reply text contains the order number. For
					// order 1042 and a reply of "1042", the message reads "PreAuth" followed by
					// the formatted amount and "for ticket #1042".
					if (result.Contains(_saleOrder.OrderNumber))
					{
						message = $"PreAuth {preAuth.Amount:c} for ticket #{result}";

						DisplayNotification(message);
					}
					else
					{
						message = result;

						var iMessage = $"Order #{_saleOrder.OrderNumber}" + $"{Environment.NewLine}PreAuth Amount: {preAuth.Amount:c}" + "Error: " + Environment.NewLine + message;

						DisplayNotification(iMessage);
					}
				}
				catch (Exception ex)
				{
					// A server failure only shows a toast. Because this catch does not return,
					// IsBusy is still cleared afterwards.
					deviceInfo.LongToast("Unable to connect store server: " + ex.Message);
				}
			}
			else
			{
				DisplayNotification("PreAuth failed");
			}

			IsBusy = false;
		}

		/// <summary>
		/// Records a pre-auth taken outside the app. The amount is the one the user entered, the
		/// address is marked "External", and MerchantId holds the user name. The time is local, as
		/// month/day/year with a 12-hour clock and an AM/PM marker. IsBusy is not touched on this
		/// path.
		/// </summary>
		async void ExternalPaymentAsync()
		{
			var preAuth = new PreAuth();
			preAuth.OrderId = _saleOrder.Id;
			preAuth.OrderNumber = _saleOrder.OrderNumber;
			preAuth.TerminalIPAddress = "External";
			preAuth.CustomerName = CustomerName;
			preAuth.Notes = PreAuthNotes;
			preAuth.Amount = PaymentAmount;
			preAuth.MerchantId = App.TerminalUser.UserName;
			preAuth.Time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

			var api = new PrinozoApi<SaleOrderDto>();

			try
			{
				var jsonHelpers = new JsonHelpers<PreAuth>();
				string result = await api.PutAsync("saleorders?preAuth=" + Uri.EscapeDataString(jsonHelpers.JsonSerializer(preAuth)), _saleOrder);

				string message = String.Empty;
				if (result.Contains(_saleOrder.OrderNumber))
				{
					message = $"PreAuth {preAuth.Amount:c} for ticket #{result}";

					DisplayNotification(message);
				}
				else
				{
					message = result;
					var iMessage = $"Order #{_saleOrder.OrderNumber}" + $"{Environment.NewLine}PreAuth Amount: {preAuth.Amount:c}" + "Error: " + Environment.NewLine + message;

					DisplayNotification(iMessage);
				}
			}
			catch (Exception ex)
			{
				deviceInfo.LongToast("Unable to connect store server: " + ex.Message);
			}
		}
	}
}
