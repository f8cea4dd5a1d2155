/*
 * Drives payment for one sale order. The constructor builds the view model and fills each of its
 * callback delegates that is still null with page actions (alerts, receipt printing, navigation),
 * so the view model can prompt the user; delegates already set are kept. The binding context is
 * set before InitializeComponent. Viewing transactions forms a loop: the view model shows one
 * through DisplayTrans, and "Previous" asks for the one numbered one lower.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using System.Threading.Tasks;
using BrineRex.Payment;
using BrineRex.Helpers;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessStandAlonePage : ContentPage
	{
		IFileOperation fileOperation;
		ProcessStandAloneViewModel vm;

		public ProcessStandAlonePage(SaleOrderDto selectedSaleOrder)
		{
			vm = new ProcessStandAloneViewModel(selectedSaleOrder);
			fileOperation = DependencyService.Get<IFileOperation>();

			// View trans
			this.ToolbarItems.Add(new ToolbarItem("View Trans ", null, async () =>
			{
				await DisplayTrans();
			}, ToolbarItemOrder.Primary));

			if (vm.DisplaySendReceiptConfirm == null)
			{
				vm.DisplaySendReceiptConfirm = async (saleOrder, customerEmailAddress, customerPhone) =>
				{
					if (saleOrder == null) return;

					int count = 0;
					bool askAgain = false;
					// Asks at least once and repeats while copies printed stay below
					// App.ReceiptCopies and the answer is YES; with ReceiptCopies = 2, two YES
					// answers print two copies and stop, and any NO ends the loop. Each YES prints
					// on every enabled printer.
					do
					{
						askAgain = await DisplayAlert("Customer copy", "Does customer request a receipt copy?", "YES", "NO");
						if (askAgain)
						{
							if (App.UsePOSX)
							{
								await vm.PrintPOSXReceipt(saleOrder);
							}

							if (App.UseEloPaypoint)
							{
								vm.PrintEloReceipt(saleOrder);
							}

							if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
							{
								await vm.PrintNetworkReceipt(saleOrder);
							}
							count += 1;
						}

					} while (count < App.ReceiptCopies && askAgain == true);

					// Go to root page
					if (Navigation.NavigationStack.Count > 0) await Navigation.PopToRootAsync();

				  
				};
			}

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s) => {
                    // The page returns to the root after the user dismisses the message.
                    await DisplayAlert("Payment", s, "Done");
					// Go to root page
					if (Navigation.NavigationStack.Count > 0) await Navigation.PopToRootAsync();

				};
            }

			if (vm.ReturnToCheckoutScreen == null)
			{
				vm.ReturnToCheckoutScreen = async () =>
				{
					await Navigation.PopModalAsync(true);
				};
			}

			if (vm.ActivateOrReloadGiftCard == null)
			{
				vm.ActivateOrReloadGiftCard = async (saleOrder, cardList) =>
				{
					await Navigation.PushAsync(new ActivateOrReloadGiftCardPage(saleOrder, cardList));
				};
			}

			if (vm.DisplayTrans == null)
			{
				vm.DisplayTrans = async (trans) =>
				{
					string text = string.Empty;
					text += "Trans No: " + trans.RefNum + "\n";
					text += "Card Type: " + trans.CardType + "\n";
					text += "Card No: ****" + trans.BogusAccountNum + "\n";
					decimal approveAmount = 0;
					decimal.TryParse(trans.ApprovedAmount, out approveAmount);
					// ApprovedAmount is read as cents: "1250" shows as 12.50; an unparseable value
					// shows as zero.
					text += string.Format("Approved Amount: {0:c}\n", approveAmount / 100);
					text += "Auth Code: " + trans.AuthCode + "\n";
					text += "Message: " + trans.Message + "\n";
					text += "Ticket No: " + trans.ECRRefNum + "\n";
					text += "Timestamp: " + trans.Timestamp + "\n";
					if (await DisplayAlert("Transaction", text, "Previous", "DONE"))
					{
						int transValue = 0;
						int.TryParse(trans.RefNum, out transValue);
						// A RefNum of 1 or one that fails to parse asks for nothing, so no number
						// below 1 is requested.
						if (transValue > 1)
						{
							await vm.ViewTransactions((transValue - 1).ToString());
						}
					}
					else
					{
						if (await DisplayAlert("Apply Payment", "Apply this payment to the order/ticket?", "YES", "NO"))
						{
							int i = 0;
							int.TryParse(trans.RefNum, out i);
							vm.TransNo = i;
							vm.CardNo = trans.BogusAccountNum;
							vm.AuthCode = trans.AuthCode;
							vm.TotalAmount = approveAmount / 100;
							// Any approved amount above the payment becomes the tip: 55.00 against
							// 50.00 gives 5.00; otherwise TipAmount keeps its value.
							if (vm.TotalAmount > vm.PaymentAmount)
							{
								vm.TipAmount = vm.TotalAmount - vm.PaymentAmount;
							}
						}
					}
				};
			}

			this.BindingContext = vm;
			InitializeComponent();
		}

		void GoNoWhere() { }

		async Task DisplayTrans(string transno = "")
		{
			await vm.ViewTransactions(transno);
		}

		void tipOther_Clicked(object sender, EventArgs e)
		{
			// Empties the tip entry and focuses it so a custom tip can be typed.
			TipBox.Text = string.Empty;
			TipBox.Focus();
		}

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();
			// Returning true consumes the hardware back press, so the page stays open.
			return true;
		}
	}
}
