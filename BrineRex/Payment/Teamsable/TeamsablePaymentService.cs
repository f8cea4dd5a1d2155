/*
 * Carries out card sale, tip adjust, void and transaction lookup by turning the app's request
 * objects into terminal requests. It sends each one through TeamsableApi to App.TerminalIpAddress
 * and maps the reply back into the app's response types. For sale, tip adjust and void, the
 * reply's error field decides the outcome. "0" maps to CmdStatus "APPROVED", and any other value,
 * including the labels TeamsableApi makes for HTTP failures, is copied into CmdStatus as it
 * stands. Amounts go out as two-decimal strings and come back as strings read with TryParse, so a
 * value that cannot be parsed becomes zero. Each operation creates its own TeamsableApi in a using
 * declaration, which disposes it when the method returns.
 */
using BrineRex.DtoModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineRex.Payment.Teamsable
{
	public class TeamsablePaymentService : ICardPayment
	{
		public TeamsablePaymentService()
		{
		}
		
		/// <summary>
		/// The terminal is sent the total including tip. For example, Purchase 20.00 with Gratuity
		/// 3.50 sends Amount "23.50" and Tip "3.50".
		/// </summary>
		public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest req)
		{
			var response = new EMVSaleResponse();

			var request = new PaymentRequest();
			request.Sale.orderID = req.Transaction.InvoiceNo;
			request.Sale.Amount = (req.Transaction.Amount.Purchase + req.Transaction.Amount.Gratuity).ToString("0.00");
			request.Sale.Tip = req.Transaction.Amount.Gratuity.ToString("0.00");
            request.Sale.CardDataSource = "EMV";
			request.Sale.IncludeTechFee = false;

			using var _teamsableApi = new TeamsableApi();
			var responseData = await _teamsableApi.SaleApiCall(App.TerminalIpAddress, request);

			// On failure only CmdResponse is filled in. TranResponse is left as the new response
			// object has it.
			if (responseData.error != "0")
			{
				response.CmdResponse = new CmdResponse
				{
					CmdStatus = responseData.error,
					TextResponse = responseData.message
				};

				return response;
			}
			else
			{
				response.CmdResponse = new CmdResponse()
				{
					CmdStatus = "APPROVED",
					TextResponse = responseData.message
				};

				// Each discarded TryParse result means a missing or malformed amount becomes 0
				// rather than throwing.
				_ = Decimal.TryParse(responseData.transaction.amount, out decimal amount);
				_ = Decimal.TryParse(responseData.transaction.subtotalAmount, out decimal subTotal);
				_ = Decimal.TryParse(responseData.transaction.tipAmount, out decimal tipAmount);

				// RefNo and InvoiceNo both take the terminal's orderID. TranCode is "DEBIT" when a
				// PIN was entered and "CREDIT" otherwise.
				response.TranResponse = new TranResponse()
				{
					AcctNo = responseData.transaction.maskedPAN,
					Amount = new Amount()
					{
						Authorize = amount,
						Gratuity = tipAmount,
						Purchase = subTotal
					},
					AuthCode = responseData.transaction.approval,
					CaptureStatus = responseData.message,
					RefNo = responseData.transaction.orderID,
					InvoiceNo = responseData.transaction.orderID,
					RecordNo = responseData.transaction.onlineTransId,
					CardType = responseData.transaction.cardBrand,
					EntryMethod = responseData.transaction.posInputType,
					TranCode = responseData.transaction.pinEntered ? "DEBIT" : "CREDIT",
					AID = responseData.transaction.aid,
					TVR = responseData.transaction.tvr,
					TSI = responseData.transaction.tsi,
					Date = responseData.transaction.trans_date,
					TerminalID = App.TerminalName
				};

				return response;
			}
		}

		/// <summary>
		/// The terminal identifies the transaction only by its record number and receives just that
		/// number and the new tip.
		/// </summary>
		public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries)
		{
			var response = new AdjustByRecordNoResponse();

			var request = new TipAdjustRequest();
			request.TipAdjust.TransactionID = req.Transaction.RecordNo;
			request.TipAdjust.Tip = req.Transaction.Amount.Gratuity.ToString("0.00");

			using var _teamsableApi = new TeamsableApi();
			var responseData = await _teamsableApi.AdjustTipApiCall(App.TerminalIpAddress, request);

			if (responseData.tipAdjustResponse.error != "0")
			{
				response.CmdResponse = new CmdResponse
				{
					CmdStatus = responseData.tipAdjustResponse.error,
					TextResponse = responseData.tipAdjustResponse.errorMsg
				};

				return response;
			}
			else
			{
				response.CmdResponse = new CmdResponse()
				{
					CmdStatus = responseData.tipAdjustResponse.error == "0" ? "APPROVED" : responseData.tipAdjustResponse.errorMsg,
					TextResponse = responseData.tipAdjustResponse.errorMsg
				};

				_ = Decimal.TryParse(responseData.tipAdjustResponse.totalAmount, out decimal totalAmount);
				_ = Decimal.TryParse(responseData.tipAdjustResponse.tip, out decimal tip);

				// The account, auth code, reference and invoice are copied from the incoming
				// request, because the tip-adjust reply carries none of them. Purchase is left
				// unset; Authorize takes the reply's new total.
				response.TranResponse = new TranResponse()
				{
					AcctNo = req.Transaction.Account.AcctNo,
					Amount = new Amount()
					{
						Authorize = totalAmount,
						Gratuity = tip
					},
					AuthCode = req.Transaction.AuthCode,
					RefNo = req.Transaction.RefNo,
					InvoiceNo = req.Transaction.InvoiceNo,
					RecordNo = responseData.tipAdjustResponse.transactionID
				};

				return response;
			}
		}

		/// <summary>
		/// The invoice number is sent as orderID, the record number as TransactionID and the
		/// authorized amount as a two-decimal string. ReasonCode stays 0 and is therefore left out
		/// of the JSON.
		/// </summary>
		public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries)
		{
			var response = new VoidSaleByRecordNoResponse();

			var request = new VoidRequest();
			request.Void.orderID = req.Transaction.InvoiceNo;
			request.Void.TransactionID = req.Transaction.RecordNo;
			request.Void.Amount = req.Transaction.Amount.Authorize.ToString("0.00");

			using var _teamsableApi = new TeamsableApi();
			var responseData = await _teamsableApi.VoidApiCall(App.TerminalIpAddress, request);

			if (responseData.voidResponse.error != "0")
			{
				response.CmdResponse = new CmdResponse
				{
					CmdStatus = responseData.voidResponse.error,
					TextResponse = responseData.voidResponse.errorMsg
				};

				return response;
			}
			else
			{
				response.CmdResponse = new CmdResponse()
				{
					CmdStatus = "APPROVED",
					TextResponse = responseData.voidResponse.errorMsg
				};

				_ = Decimal.TryParse(responseData.voidResponse.voidedAmount, out decimal voidedAmount);

				// RefNo and InvoiceNo are echoed from the outgoing request, because the void reply
				// returns only the transaction ID, a timestamp and the voided amount.
				response.TranResponse = new TranResponse()
				{
					RefNo = request.Void.orderID,
					InvoiceNo = request.Void.orderID,
					RecordNo = responseData.voidResponse.transactionID,
					Amount = new Amount()
					{
						Authorize = voidedAmount > 0 ? -voidedAmount : voidedAmount
					},
					TerminalID = App.TerminalName
				};

				return response;
			}
		}

		public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
		{
			await Task.Delay(100);
			return new BatchSummaryResponse();
		}

		public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
		{
			await Task.Delay(100);
			return new BatchCloseResponse();
		}		

		public async Task Cancel()
		{
			await Task.Delay(100);
		}

		public async Task ClearMessage()
		{
			await Task.Delay(100);
		}

		public async Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isMobileDevice)
		{
			await Task.Delay(100);
			return new CustomUIResponse();
		}

		/// <summary>
		/// Sends a search request with no fields set and then picks out, on the client side, the
		/// first returned transaction whose orderID equals req.RefNum.
		/// </summary>
		public async Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
		{
			var response = new DisplayTransResponse();

			var request = new SearchRequest();

			using var _teamsableApi = new TeamsableApi();
			var responseData = await _teamsableApi.SearchApiCall(App.TerminalIpAddress, request);

			// Only a null reply is skipped here. When no entry matches, the response carries just
			// the message.
			if (responseData != null)
			{
				response.Message = responseData.searchResponse.errorMsg;

				var selectedResponse = responseData.searchResponse.response.Where(x => x.orderID == req.RefNum).FirstOrDefault();
				if (selectedResponse != null)
				{
					response.RefNum = selectedResponse.orderID;
					response.ApprovedAmount = selectedResponse.amount;
					response.AuthCode = selectedResponse.auth_code;
					// Maps the terminal's one-letter card code to the app's card type name. Any
					// other letter gives an empty string.
					switch (selectedResponse.card_payment_type)
					{
						case "X":
							response.CardType = "AMEX";
							break;
						case "M":
							response.CardType = "MASTERCARD";
							break;
						case "V":
							response.CardType = "VISA";
							break;
						case "D":
							response.CardType = "DISCOVER";
							break;
						default:
							response.CardType = string.Empty;
							break;
					}
				}
			}

			return response;
		}

		public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool cashback)
		{
			await Task.Delay(100);

			return new CustomUIResponse();
		}

		public async Task<string> DoSignature(string HRefNum, decimal amount)
		{
			await Task.Delay(100);
			return "";
		}

		public async Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
		{
			await Task.Delay(100);
			return new EMVSaleResponse();
		}

		public async Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
		{
			await Task.Delay(100);
			return new EMVSaleResponse();
		}

		public async Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion = "")
		{
			await Task.Delay(100);
			return string.Empty;
		}

		public async Task OpenCashDrawer()
		{
			await Task.Delay(100);
		}

		public async Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
		{
			await Task.Delay(100);
		}

		public async Task PrintCustomerReceipt(SaleOrderDto saleOrder)
		{
			await Task.Delay(100);
		}

		public async Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
		{
			await Task.Delay(100);
		}

		public async Task PrintDirectReturnReceipt(EMVReturnResponse response, bool signed)
		{
			await Task.Delay(100);
		}

		public async Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
		{
			await Task.Delay(100);
		}

		public async Task PrintGiftCardReceipt(GiftCardDto card)
		{
			await Task.Delay(100);
		}

		public async Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrderDto)
		{
			await Task.Delay(100);
		}

		public async Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
		{
			await Task.Delay(100);
		}

		public async Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider)
		{
			await Task.Delay(100);
		}

		public async Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			await Task.Delay(100);
		}

		public async Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
		{
			await Task.Delay(100);
		}

		public async Task PrintTechReceipt(SaleOrderDto saleOrder)
		{
			await Task.Delay(100);
		}

		public async Task PrintText(PrintTextRequest req)
		{
			await Task.Delay(100);
		}

		public async Task Reset(string ipAddress, int portNumber, string authCodeOrVersion = "")
		{
			await Task.Delay(100);
		}

		public async Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries)
		{
			await Task.Delay(100);
			return new EMVReturnResponse();
		}

		public async Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
		{
			await Task.Delay(100);
		}

		public async Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
		{
			await Task.Delay(100);
		}

		public async Task TerimnalFunctionSale()
		{
			await Task.Delay(100);
		}

		public async Task TerminalFunctions(bool isGSeries)
		{
			await Task.Delay(100);
		}
	}
}
