/*
 * Code-behind for the card payment screen. The constructor builds a ProcessPaymentViewModel, gets
 * file, device and card-payment services, and fills each view-model callback that is still unset
 * with page behaviour: alerts, toasts, receipt printing and navigation. The view model calls these
 * delegates during the payment flow. The page's event handlers (signature save, paper sign, tip
 * box) send results back through vm.ProcessPaymentCompletion and vm.ShowVFD. Callbacks and
 * BindingContext are set before InitializeComponent, and paymentAmountEntry is focused afterwards,
 * because the named controls exist only after that call.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.SimpleAudioPlayer;
using System.IO;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessPaymentPage : ContentPage
	{
		IFileOperation fileOperation;

		ProcessPaymentViewModel vm;
		/// <summary>
		/// Resolved from the Autofac container, unlike the other services, which come from
		/// DependencyService.
		/// </summary>
		readonly ICardPayment paymentService;
		IDeviceInfo deviceInfo;
		public ProcessPaymentPage(SaleOrderDto selectedSaleOrder, Boolean isMoto)
		{
			vm = new ProcessPaymentViewModel(selectedSaleOrder, isMoto);

			fileOperation = DependencyService.Get<IFileOperation>();
			paymentService = App.IoCContainer.Resolve<ICardPayment>();
			deviceInfo = DependencyService.Get<IDeviceInfo>();

			// Contains is a substring match, so any App.AppFunction containing KIOSK hides the
			// transaction viewer.
			if (!App.AppFunction.Contains("KIOSK"))
			{
				ToolbarItems.Add(new ToolbarItem("View Trans ", null, async () =>
				{
					await DisplayTrans();
				}, ToolbarItemOrder.Primary, 0));
			}
			// Each callback is assigned only when the view model has none, so a delegate the view
			// model already set is kept.
			if (vm.DisplayRemoveCard == null)
			{
				vm.DisplayRemoveCard = () =>
				{
					deviceInfo.LongToast("Please ask customer to remove card");
				};
			}

			if (vm.DisplaySendReceiptConfirm == null)
			{
				vm.DisplaySendReceiptConfirm = async (saleOrder, payment, customerEmailAddress, customerPhone) =>
				{
					if (saleOrder == null)
					{
						return;
					}

					// The kiosk path sends an SMS receipt, thanks the customer and returns to
					// root. It skips printing, tech receipts, tip adjustment and the App.SaleOrder
					// reset.
					if (App.AppFunction.Contains("KIOSK"))
					{
						await vm.SendSmsReceiptAsync(saleOrder.OrderNumber, customerPhone);
						await DisplayAlert("Order Complete", "We'll notify you when the order is ready for pickup/delivery.\nThank you", "Done");
						if (Navigation.NavigationStack.Count > 0)
						{
							await Navigation.PopToRootAsync();
						}
						return;
					}

					// The question is asked at least once. Each YES prints one round on every
					// enabled printer and counts it, and a NO ends the loop. For example, with
					// ReceiptCopies 2, answering YES then YES prints two rounds and stops.
					int count = 0;
					bool askAgain = false;

					do
					{
						askAgain = await DisplayAlert("Customer copy", "Does customer request a detailed receipt?", "YES", "NO");
						if(askAgain)
						{
							if(App.UsePOSX)
							{
								//POSX will pickup email automatically from order dto
								await PrinozoPrintService.PosxPrintPaidReceiptAsync(saleOrder);	
							}

							if (App.UseEloPaypoint)
							{	
								vm.PrintEloReceipt(saleOrder);
					
							}

							if (!App.StopCreditCardTermPrint)
							{
								if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega || App.TerminalType == PaymentTerminalType.Dejavoo_P_Series)
								{
									var success = false;
									// Retries every 500 ms with no cap, so it keeps calling until
									// a print attempt returns without throwing.
									do
									{
										try
										{
											await paymentService.PrintCustomerReceipt(saleOrder);
											success = true;
										}
										catch
										{
											success = false;
											await Task.Delay(500);
										}
									} while (!success);
								}
								if (
								    App.TerminalType == PaymentTerminalType.Pax_A_Series ||
								    App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
								    App.TerminalType == PaymentTerminalType.Pax_E_Series)
								{
									await PrinozoPrintService.PrintPoslinkPaidReceipt(paymentService, saleOrder);
								}
							}

							if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
							{
								await Helpers.PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder);
							}
							count = count + 1;
						}

					}while(count < App.ReceiptCopies & askAgain);

					// The salon tech receipt goes to the network printer when one is configured;
					// otherwise it prints only on a Dejavoo Vega terminal.
					if(App.BusinessType.ToUpper().Contains("SALON") && App.PrintTechReceipt)
					{
						if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
						{
							await Helpers.PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, saleOrder, true);
						}
						else if(App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
						{
							await paymentService.PrintTechReceipt(saleOrder);
						}
					}
					//Clear out order to start new Order and process complete tasks
					App.SaleOrder = new SaleOrderDto();

					// The tip adjustment page opens only when a payment exists with zero gratuity
					// and AskTip is on; every other case returns to root.
					if (payment != null && payment.Gratuity == decimal.Zero && App.AskTip)
					{
						await Navigation.PushAsync(new AdjustTipsPage(payment, saleOrder, "PAYMENTPAGE"));
					}
					else
					{
						await Navigation.PopToRootAsync();
					}
				};
			}

			if (vm.DisplayNotification == null)
			{
				vm.DisplayNotification = async (s, gotoRoot) =>
				{
					await DisplayAlert("Payment", s, "Done");
					if (gotoRoot)
					{
						// Despite the flag name, this pops only one page.
						await Navigation.PopAsync();
					}
				};
			}

			if (vm.DisplayUserVerifyPayment == null)
			{
				vm.DisplayUserVerifyPayment = async (s, gotoRoot) =>
				{
					if (await DisplayAlert("Please verify payment", s, "YES, Approved", "NO, Declined"))
					{
						// Marks the response as user-confirmed. When the authorized amount is 0,
						// it copies the requested purchase amount into it, then completes without
						// an on-screen signature.
						vm.response.CmdResponse.CmdStatus = "USER CONFIRMED";
						if (vm.response.TranResponse.Amount.Authorize == 0)
						{
							vm.response.TranResponse.Amount.Authorize = vm.req.Transaction.Amount.Purchase;
						}
						await vm.ProcessPaymentCompletion(vm.req, vm.response, false);

						if (gotoRoot)
						{
							if (Navigation.NavigationStack.Count > 0)
							{
								await Navigation.PopAsync();
							}
						}
					}
				};
			}
			if (vm.ActivateOrReloadGiftCard == null)
			{
				vm.ActivateOrReloadGiftCard = async (saleOrder, cardList) =>
				{
					await Navigation.PushAsync(new ActivateOrReloadGiftCardPage(saleOrder, cardList));
				};
			}
			if (vm.TipBoxUnfocus == null)
			{
				vm.TipBoxUnfocus = async () =>
				{
					await Task.Delay(500);
					TipBox.Unfocus();
				};
			}
			if(vm.AskCustomeInsertCard == null)
			{
				vm.AskCustomeInsertCard = async () =>
				{
					if (await DisplayAlert("PLS GET PAYMENT CARD READY", "Make sure no payment is going on in the terminal. Tap CONTINUE and then insert payment card into the card reader within 30 seconds.", "CONTINUE", "CANCEL"))
					{
						vm.IsSubmitButtonEnabled = true;
						await vm.ProcessCardPayment();
					}
				};	
			}
			if(vm.DisplayTrans == null)
			{
				vm.DisplayTrans = async (trans) =>
				{
					var s = string.Empty;
					s = s + "Trans No: " + trans.RefNum + "\n";
					s = s + "Card Type: " + trans.CardType + "\n";
					s = s + "Card No: ****" + trans.BogusAccountNum + "\n";
					decimal amtApproved;
					// A failed parse leaves 0. The value is in cents, so "1250" shows 12.50 in the
					// current culture's currency format.
					decimal.TryParse(trans.ApprovedAmount, out amtApproved);
					s = s + string.Format("Approved Amount: {0:c}\n", amtApproved / 100);
					s = s + "Auth Code: " + trans.AuthCode + "\n";
					s = s + "Message: " + trans.Message + "\n";
					s = s + "Ticket No: " + trans.ECRRefNum + "\n";
					s = s + "Timestamp: " + trans.Timestamp + "\n";

					// Previous shows the transaction whose number is one lower. This happens only
					// when RefNum parses above 1, so transaction 1 or a non-numeric RefNum just
					// closes.
					if (await DisplayAlert("Transaction", s, "Previous", "DONE"))
					{
						int transREF = 0;
						int.TryParse(trans.RefNum, out transREF);
						if (transREF > 1)
						{
							await vm.ViewTransactions((transREF - 1).ToString());
						}

					}
				};	
			}

			this.BindingContext = vm;

			InitializeComponent();

			paymentAmountEntry.Focus();
		}

		void GoNoWhere()
		{

		}
		async Task DisplayTrans(string transno = "")
		{
			await vm.ViewTransactions(transno);
		}

		private async void tipOther_Clicked(object sender, EventArgs e)
		{
			TipBox.Text = string.Empty;
			await Task.Delay(500);
			TipBox.Focus();
		}

		/// <summary>
		/// Returning true consumes the hardware back press, so the page stays open.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();
			return true;
		}

		async void SaveBtn_Clicked(object sender, EventArgs e)
		{
			try
			{
				// The PNG stream is cast to MemoryStream and saved under invoice_account_authcode.
				// Any exception, including one from the cast or from completion, shows the
				// storage-permission alert.
				var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, true, true);
				fileOperation.WriteStreamToFile((MemoryStream)stream, vm.response.TranResponse.InvoiceNo + "_" + vm.response.TranResponse.AcctNo + "_" + vm.response.TranResponse.AuthCode);
				await vm.ProcessPaymentCompletion(vm.req, vm.response, true);

			}
			catch
			{
				await DisplayAlert("ON SCREEN SIGNATURE", "PRINOZO requires permission to store data on storage", "OK");
			}
		}
		void ClearBtn_Clicked(object sender, EventArgs e)
		{
			signatureView.Clear();
		}

		async void PaperSign_Clicked(object sender, EventArgs e)
		{
			// Completes the payment with the flag set to false, the same value used for
			// user-verified payments, unlike the on-screen signature path.
			await vm.ProcessPaymentCompletion(vm.req, vm.response, false);
		}

		void TipBox_Unfocused(object sender, FocusEventArgs e)
		{
			// Strips "$" before parsing; empty or unparseable text passes 0 to ShowVFD, and "$5"
			// passes 5.
			var entrybox = (Entry)sender;
			decimal tipamount = 0;
			if (!string.IsNullOrEmpty(entrybox.Text))
			{
				decimal.TryParse(entrybox.Text.Replace("$", string.Empty), out tipamount);
			}
			vm.ShowVFD(tipamount);
		}


	}
}
