/*
 * Lets a cashier pay a sale order with a gift card, typed into an entry or read with the ZXing
 * camera scanner. Both inputs are reduced to digits and passed to CallPaymentProcess, which asks
 * the view model for the card balance and, after the cashier confirms, pays the full amount or
 * whatever the card holds. The constructor gives the view model page-level callbacks for alerts,
 * navigation and receipt printing, so the view model can reach the UI through them.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using BrineRex.Payment;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessGiftCardPayment2Page : ContentPage
	{
		/// <summary>
		/// Created in the constructor before BindingContext is set, so bindings and callbacks use
		/// the same instance.
		/// </summary>
		ProcessGiftCardPayment2ViewModel vm;
		public ProcessGiftCardPayment2Page(SaleOrderDto saleOrder)
		{
			vm = new ProcessGiftCardPayment2ViewModel(saleOrder);
			if (App.TerminalUser.UserName != null)
			{
				ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName ?? "", null, GoNoWhere, ToolbarItemOrder.Primary, 0));
			}

			// Each callback is assigned only when the view model has none, so one it already set
			// is kept.
			if (vm.ConfirmGiftcardBalance == null)
			{
				vm.ConfirmGiftcardBalance = async (decimal balance) =>
				{
					await DisplayAlert("Insuffient fund", $"Card balance is {balance:c}.", "OK");
				};
			}

			if (vm.ReturnToCheckoutScreen == null)
			{
				vm.ReturnToCheckoutScreen = async () =>
				{
					await this.Navigation.PopAsync();
				};
			}			

			if (vm.DisplaySendReceiptConfirm == null)
			{
				vm.DisplaySendReceiptConfirm = async (SaleOrderDto order, PaymentDto payment, string customerEmailAddress, string customerPhone) =>
				{
					if (order == null)
					{
						return; //something wrong, can't print if we don't have the sale order object with the payment and completion
					}

					int count = 0;
					bool askAgain = false;
					// The question is asked at least once, and each YES prints one copy on every
					// enabled printer path. The loop stops on NO or once count reaches
					// App.ReceiptCopies; with 2 copies, YES then YES prints twice and asks no
					// third time.
					do
					{
						askAgain = await this.DisplayAlert("Customer copy", "Does customer request a receipt copy?", "YES", "NO");
						if (askAgain)
						{
							if (App.UsePOSX)
							{
								await PrinozoPrintService.PosxPrintPaidReceiptAsync(order);
							}

							if (App.UseEloPaypoint)
							{
								DependencyService.Get<IEloPaypointService>().PrintPaidReceipt(order, App.BusinessName, App.BusinessAddress, App.BusinessCityState, App.BusinessPhone);
							}

							if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
							{
								await vm.paymentService.PrintCustomerReceipt(order);
							}

							if (!String.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
							{
								await PrinozoPrintService.PrintPaidReceiptAsync(App.ReceiptPrinterIpAddress, order);
							}

							if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
							{
								// A terminal print error becomes a toast, so the loop and the
								// return to root still run.
								try
								{
									await vm.PrintGiftCardReceiptOnTerminal(saleOrder, payment);
								}
								catch (Exception e)
								{
									vm.deviceInfo.LongToast("Terminal unable to print: " + e.Message);
								}
							}
							count++;
						}
					} while (count < App.ReceiptCopies && askAgain == true);
					// Runs after the prompt loop whether or not any copy was printed.
					await this.Navigation.PopToRootAsync(true);
				};
			}

			// The binding context is set before InitializeComponent, so XAML bindings resolve
			// against vm.
			this.BindingContext = vm;
			InitializeComponent();
		}

		void GoNoWhere()
		{

		}

		void giftCardEntry_Unfocused(object sender, FocusEventArgs e)
		{
			// Non-digits are dropped, so "6011-22 33" becomes "60112233"; an empty result makes
			// CallPaymentProcess do nothing.
			string cardNo = StringHelpers.GetDigitOnly(giftCardEntry.Text);
			CallPaymentProcess(cardNo);
		}

		async void scanButton_Clicked(object sender, EventArgs e)
		{
			var options = new MobileBarcodeScanningOptions();

			if (App.UseFrontCamera)
			{
				options.UseFrontCameraIfAvailable = true;
			}

			//Create a new instance of our ZXingScannerPage
			ZXingScannerPage scanPage = new ZXingScannerPage(options);
			scanPage.Title = "PRINOZO® code scanning";
			scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
			scanPage.DefaultOverlayShowFlashButton = true;
			//Subscribe for our scan event.  When an barcode is detected, we'll go out
			//and perform the desired action.
			scanPage.OnScanResult += (result) =>
			{
				// Stop scanning
				scanPage.IsScanning = false;

				// Pop the page and process the scanned card
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.PopAsync();
					string cardNo = StringHelpers.GetDigitOnly(result.Text);
					CallPaymentProcess(cardNo);
				});
			};

			// Navigate to our scanner page		
			await Navigation.PushAsync(scanPage);
		}


		async void CallPaymentProcess(string cardNo)
		{
			if (!String.IsNullOrEmpty(cardNo))
			{
				decimal cardBalanceAmount = await vm.GetGiftCardBalanceAsync(cardNo);
				// Full payment is offered when the balance covers the amount; a balance of 30.00
				// against 25.00 pays 25.00.
				if (cardBalanceAmount >= vm.PaymentAmount)
				{
					if (await DisplayAlert($"Payment amount: {vm.PaymentAmount:c}?", $"Your current amount on card is {cardBalanceAmount:c}", "Agree", "Cancel"))
					{
						await vm.ExecutePayment(cardNo, vm.PaymentAmount);
					}
				}
				else if (cardBalanceAmount > 0)
				{
					if (await DisplayAlert($"Insufficent fund. Only {cardBalanceAmount:c} is available on card", $"Do you want to continue paying {cardBalanceAmount:c} ?", "Agree", "Cancel"))
					{
						await vm.ExecutePayment(cardNo, cardBalanceAmount);
						if (Navigation.NavigationStack.Count > 0)
						{
							await Navigation.PopAsync(animated: true);
						}
					}
				}
				else
				{
					await DisplayAlert($"Insufficent fund. Only {cardBalanceAmount:c} is available on card", "Please try other card", "OK");
				}
			}
		}

	}
}
