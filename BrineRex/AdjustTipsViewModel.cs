/*
 * Lets a user change the tip on an existing card payment and records the result. The view model
 * builds an adjust request from the stored payment and sends it through the resolved card payment
 * service. If the host approves, it records the adjustment against the cloud payment when a
 * payment id is known, and otherwise in the locally stored sale order. The report-row constructor
 * looks up a missing payment id with a blocking API call. The payment-and-order constructor closes
 * at once when the payment already has a tip. Editing TipAmount keeps TotalAmount equal to Sales
 * plus the tip.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
	class AdjustTipsViewModel : BaseViewModel
	{
		/// <summary>
		/// Set by the hosting view and called without a null check for every result or error
		/// message, so it must be assigned before a command runs.
		/// </summary>
		public Action<string> DisplayNotification;
		/// <summary>
		/// Called at the end of ProcessCloseAsync, which the second constructor may start itself,
		/// so it should be assigned right after construction.
		/// </summary>
		public Action CloseWindow;
		public IOpenAppService openApp;

		ICardPayment paymentService;
		IDeviceInfo deviceInfo;
		/// <summary>
		/// Supplies every request field, and its PaymentId decides whether the cloud payment or the
		/// local sale order is updated.
		/// </summary>
		internal PaymentDto _paymentDto;
		/// <summary>
		/// Left null by the report-row constructor, and the null checks below then skip every local
		/// sale order update.
		/// </summary>
		internal SaleOrderDto _saleOrderDto;
		PrinozoDatabase sqliteDatabase;

		decimal tipAmount;
		decimal totalAmount;


		public AdjustTipsViewModel(ReportPaymentDto reportPaymentDto)
		{
			_paymentDto = reportPaymentDto.ToPaymentDto();

			sqliteDatabase = new PrinozoDatabase();
			deviceInfo = DependencyService.Get<IDeviceInfo>();
			paymentService = App.IoCContainer.Resolve<ICardPayment>();
			openApp = DependencyService.Get<IOpenAppService>();

			//This PaymentId is required for update payment process, but not available from adjust tips from Report History
			if (_paymentDto.PaymentId == 0)
			{
				// The lookup blocks until the API answers, and the returned record must exist
				// because its PaymentId is read directly.
				_paymentDto.PaymentId = GetPaymentByAuthCode(
				   _paymentDto.RecordNo,
				   _paymentDto.AuthCode,
				   _paymentDto.OrderId,
				   _paymentDto.TerminalIPAddress).PaymentId;
			}

			Title = "ADJUST TIPS";

			// CanAdjustTip gates the command, and the TipAmount setter re-evaluates it on each
			// edit.
			ProcessAdjustTipsCommand = new Command(async x => await ProcessAdjustTipsAsync(), CanAdjustTip);

			ProcessCloseCommand = new Command(async () => await ProcessCloseAsync());

			// TotalAmount starts as Sales alone, then the TipAmount setter adds the gratuity, so
			// Sales 40 with Gratuity 6 gives 46.
			TotalAmount = Sales;
			TipAmount = reportPaymentDto.Gratuity;
		}

		public AdjustTipsViewModel(PaymentDto paymentDto, SaleOrderDto saleOrderDto)
		{
			_paymentDto = paymentDto;
			_saleOrderDto = saleOrderDto;

			sqliteDatabase = new PrinozoDatabase();
			deviceInfo = DependencyService.Get<IDeviceInfo>();
			paymentService = App.IoCContainer.Resolve<ICardPayment>();
			openApp = DependencyService.Get<IOpenAppService>();

			Title = "ADJUST TIPS";

			ProcessAdjustTipsCommand = new Command(async x => await ProcessAdjustTipsAsync(), CanAdjustTip);

			ProcessCloseCommand = new Command(async () => await ProcessCloseAsync());

			TotalAmount = Sales;
			TipAmount = paymentDto.Gratuity;

			// A payment that already carries a tip skips adjustment, closing starts at once and
			// the task is kept in ProcessCloseTask.
			if (paymentDto.Gratuity > 0)
			{
				ProcessCloseTask = ProcessCloseAsync();
			}
		}

		public Task ProcessCloseTask { get; private set; }

		private PaymentDto GetPaymentByAuthCode(string transId, string authCode, long orderId, string ipAddress)
		{
			var api = new PrinozoApi<PaymentDto>();

			var task = api.GetAsync($"PaymentReports?transId={transId}&authCode={authCode}&orderId={orderId}&ipAddress={ipAddress}");

			// Reading Result makes the caller wait synchronously for the lookup.
			return task.Result;
		}

		private bool CanAdjustTip(object arg)
		{
			// Zero is allowed so a tip can be cleared, and only a negative amount disables the
			// command.
			var ret = TipAmount >= 0;

			return ret;
		}

		public decimal Sales { get { return _paymentDto.Sales; } }

		public decimal TipAmount
		{
			get { return tipAmount; }
			set
			{
				SetProperty(ref tipAmount, value);

				// The total is rebuilt from Sales rather than the previous total, so edits never
				// accumulate: tips 5 then 8 on sales 40 give 45 then 48.
				TotalAmount = Sales + value;

				ProcessAdjustTipsCommand.ChangeCanExecute();
			}
		}

		public decimal TotalAmount
		{
			get { return totalAmount; }
			set
			{
				SetProperty(ref totalAmount, value);
			}
		}

		public Command ProcessAdjustTipsCommand { get; private set; }

		public Command ProcessCloseCommand { get; private set; }

		private async Task ProcessCloseAsync()
		{
			// Only a standalone business (case-insensitive match) posts the sale order on close,
			// and a failed post still stores it locally, flagged false.
			if (App.BusinessType.ToUpper().Contains("STANDALONE"))
			{
				try
				{
					var api = new PrinozoApi<SaleOrderDto>();
					var task = await api.PostAsync("saleorders", _saleOrderDto);
					// The server returns the order number as a quoted string, so the quotes are
					// stripped.
					_saleOrderDto.OrderNumber = task.Replace("\"", "");
					sqliteDatabase.UpdateSaleOrder(_saleOrderDto, true);
				}
				catch
				{
					sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
				}
			}

			// This forces the rest to run after the caller resumes, so in the auto-close path the
			// constructor returns before CloseWindow is called.
			await Task.Yield();

			CloseWindow();
		}
		

		private async Task ProcessAdjustTipsAsync()
		{
			var result = new AdjustByRecordNoResponse();

			IsBusy = true;

			var request = new AdjustByRecordNoRequest();

			request.Transaction.InvoiceNo = _paymentDto.InvoiceNo;
			request.Transaction.RefNo = _paymentDto.Ref;
			request.Transaction.AuthCode = _paymentDto.AuthCode;
			request.Transaction.RecordNo = _paymentDto.RecordNo;
			// Purchase is the untipped base, so Amount 56, Gratuity 6, Cashback 0 and Surcharge 2
			// give 48, and the new gratuity is sent on top of it.
			request.Transaction.Amount.Purchase = _paymentDto.Amount - _paymentDto.Gratuity - _paymentDto.Cashback - _paymentDto.Surcharge;
			request.Transaction.Account.AcctNo = _paymentDto.AcctNo;
			request.Transaction.TerminalID = App.TerminalName;
			request.Transaction.OperatorID = App.TerminalUser.UserName;

			// The payment's own terminal is used only when both its address and port were stored,
			// and otherwise the app's configured terminal is used.
			if (!string.IsNullOrEmpty(_paymentDto.TerminalIPAddress) && !string.IsNullOrEmpty(_paymentDto.TerminalPort))
			{
				request.Transaction.PinPadIpAddress = _paymentDto.TerminalIPAddress;
				request.Transaction.PinPadIpPort = _paymentDto.TerminalPort;
			}
			else
			{
				request.Transaction.PinPadIpAddress = App.TerminalIpAddress;
				request.Transaction.PinPadIpPort = App.TerminalPort.ToString();
			}

			request.Transaction.ApplicationLabel = _paymentDto.ApplicationLabel;

			request.Transaction.Amount.Gratuity = TipAmount;

			try
			{
				// The flag tells the service whether the terminal is Pax_AR_Series, and for that
				// type the next step returns to this app from the payment app.
				result = await paymentService.AdjustTip(request, App.TerminalType == PaymentTerminalType.Pax_AR_Series);

				if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
				{
					openApp.ReturnToPRINOZOFromPaymentApp();
				}

				if (!string.IsNullOrEmpty(result.CmdResponse.CmdStatus))
				{
					// Any of three status forms counts as approval, and anything else falls
					// through to the failure message with the host text.
					if (result.CmdResponse.CmdStatus.ToUpper().Contains("APPROV") || result.CmdResponse.CmdStatus.Contains("000000") ||
						result.CmdResponse.CmdStatus.Contains("Success"))
					{
						// An approval with no authorized amount is still reported as unconfirmed.
						if (result.TranResponse.Amount.Authorize > 0)
						{
							var paymentAdjust = new PaymentAdjustDto();

							paymentAdjust.BasePaymentId = _paymentDto.PaymentId;
							paymentAdjust.AcctNo = result.TranResponse.AcctNo;
							paymentAdjust.AcqRefData = result.TranResponse.AcqRefData;

							if (result.CmdResponse.CmdStatus != null) { paymentAdjust.ServerCmdStatus = result.CmdResponse.CmdStatus; }
							if (result.CmdResponse.TextResponse != null) { paymentAdjust.ServerTextResponse = result.CmdResponse.TextResponse; }
							if (result.TranResponse.MerchantID != null) { paymentAdjust.MerchantId = result.TranResponse.MerchantID; }
							if (result.TranResponse.CardType != null) { paymentAdjust.CardType = result.TranResponse.CardType; }
							if (result.TranResponse.TranCode != null) { paymentAdjust.TranCode = result.TranResponse.TranCode; }
							if (result.TranResponse.AuthCode != null) { paymentAdjust.AuthCode = result.TranResponse.AuthCode; }
							if (result.TranResponse.TerminalID != null) { paymentAdjust.TerminalId = result.TranResponse.TerminalID; }
							if (result.TranResponse.OperatorID != null) { paymentAdjust.OperatorId = result.TranResponse.OperatorID; }
							if (result.TranResponse.RefNo != null) { paymentAdjust.Ref = result.TranResponse.RefNo; }
							if (result.TranResponse.InvoiceNo != null) { paymentAdjust.InvoiceNo = result.TranResponse.InvoiceNo; }
							if (result.TranResponse.AcctNo != null) { paymentAdjust.AcctNo = result.TranResponse.AcctNo; }
							// Amount and Gratuity are taken from the host response, not from
							// TipAmount.
							if (result.TranResponse.Amount != null) { paymentAdjust.Amount = result.TranResponse.Amount.Authorize; }
							if (result.TranResponse.Amount != null) { paymentAdjust.Gratuity = result.TranResponse.Amount.Gratuity; }
							if (result.TranResponse.AcqRefData != null) { paymentAdjust.AcqRefData = result.TranResponse.AcqRefData; }
							if (result.TranResponse.ProcessData != null) { paymentAdjust.ProcessData = result.TranResponse.ProcessData; }
							if (result.TranResponse.RecordNo != null) { paymentAdjust.RecordNo = result.TranResponse.RecordNo; }
							if (result.TranResponse.CaptureStatus != null) { paymentAdjust.CaptureStatus = result.TranResponse.CaptureStatus; }
							if (result.TranResponse.EntryMethod != null) { paymentAdjust.EntryMethod = result.TranResponse.EntryMethod; }
							if (result.TranResponse.Date != null) { paymentAdjust.ServerDate = result.TranResponse.Date; }
							if (result.TranResponse.Time != null) { paymentAdjust.ServerTime = result.TranResponse.Time; }
							if (result.TranResponse.ApplicationLabel != null) { paymentAdjust.ApplicationLabel = result.TranResponse.ApplicationLabel; }

							try
							{
								// This joins the host date and time strings, and if they don't
								// parse the local clock is used instead.
								paymentAdjust.Time = Convert.ToDateTime(paymentAdjust.ServerDate + " " + paymentAdjust.ServerTime);
							}
							catch
							{
								paymentAdjust.Time = DateTime.Now;
							}

							var api = new PrinozoApi<PaymentAdjustDto>();

							//update the cloud service after the payment was confirmed
							if (_paymentDto.PaymentId > 0)
							{
								// A known cloud id gets the adjustment sent by PUT. A non-empty
								// reply is shown and marks the sale order synced, and an empty
								// reply marks it unsynced.
								var task = await api.PutAsync($"payments/{_paymentDto.PaymentId}", paymentAdjust);

								if (!string.IsNullOrEmpty(task))
								{
									DisplayNotification(task.Replace("\"", ""));
									
									if (_saleOrderDto != null)
									{
										sqliteDatabase.UpdateSaleOrder(_saleOrderDto, true);
									}
                                }
                                else
                                {
                                    if (_saleOrderDto != null)
                                    {
                                        sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
                                    }
                                }
                            }
							else
							{
								// Without a cloud id, the new tip is written into the sale order
								// only when that order is stored in the local database.
								if (_saleOrderDto != null && sqliteDatabase.GetSaleOrder(_saleOrderDto.LocalId) != null)
								{
									foreach (var payment in _saleOrderDto.Payments)
									{
										if (payment.RecordNo == _paymentDto.RecordNo)
										{	
											// This swaps the old tip for the new one in the
											// matching payment, so Amount 46 with Gratuity 6 and a
											// new tip of 8 becomes 48.
											payment.Amount -= payment.Gratuity;
											payment.Amount += result.TranResponse.Amount.Gratuity;
											payment.Gratuity = result.TranResponse.Amount.Gratuity;
										}
									}

									var totalTips = _saleOrderDto.Payments.Sum(x => x.Gratuity);

									var salesLines = _saleOrderDto.SaleOrderItems.Where(x => x.ProviderId > 0).ToList();

									var retailLines = _saleOrderDto.SaleOrderItems.Where(x => x.ProviderId == 0).ToList();

									var totalTipAllocated = 0m;

									if (salesLines.Any())
									{
										var totalSales = _saleOrderDto.SubtotalBeforeTax - retailLines.Sum(x => x.SubtotalBeforeTax);

										foreach (var sale in salesLines)
										{
											// Tips are split over service lines (ProviderId > 0)
											// by their share of the pre-tax subtotal, with retail
											// lines left out of the base, so lines of 30 and 10
											// sharing 8 get 6 and 2.
											sale.Tip = Math.Round(sale.SubtotalBeforeTax / totalSales * totalTips, 2);
											totalTipAllocated += sale.Tip;
											sale.ComputeValues();
										}

										// Rounding to cents can leave a remainder, which goes onto
										// the first item so the allocations add up to totalTips,
										// as when three equal lines sharing 10 get 3.33 each and
										// 0.01 more.
										var diff = totalTips - totalTipAllocated;

										if(diff!=0)
										{
											_saleOrderDto.SaleOrderItems.First().Tip += diff;
										}
									}

									// PaidAmount is summed again so it reflects the changed
									// payment amount.
									_saleOrderDto.PaidAmount = _saleOrderDto.Payments.Sum(x => x.Amount);

									//so far, the approved payment was stored in database, this needs to be updated and sent to update cloud database
									try
									{
										var saleOrderApi = new PrinozoApi<SaleOrderDto>();

										// Posting the whole order updates the cloud copy, and an
										// empty reply or any exception leaves it stored locally as
										// unsynced.
										var task = await saleOrderApi.PostAsync("saleorders", _saleOrderDto);

										if (!string.IsNullOrEmpty(task))
										{
											_saleOrderDto.OrderNumber = task.Replace("\"", "");
											sqliteDatabase.UpdateSaleOrder(_saleOrderDto, true);
										}
										else
										{
											sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
										}
									}
									catch
									{
										sqliteDatabase.UpdateSaleOrder(_saleOrderDto, false);
									}
								}

								// This is reported even when no local sale order was found.
								DisplayNotification($"{paymentAdjust.Gratuity:c} tip adjusted");
							}
						}
						else
						{
							DisplayNotification("Unable to confirm Tip Adjust :\nHost response:" + result.CmdResponse.TextResponse);
						}
					}
					else
					{
						DisplayNotification("Unable to confirm Tip Adjust :\nHost response:" + result.CmdResponse.TextResponse);
					}
				}
				else
				{
					DisplayNotification("Unable to confirm Tip Adjust :\nHost response:" + result.CmdResponse.TextResponse);
				}
			}
			catch (Exception ex)
			{
				// Any exception from the terminal or the API is shown as its message, and IsBusy
				// is still cleared below.
				DisplayNotification(ex.Message);
			}

			IsBusy = false;

			return;
		}
	}
}
