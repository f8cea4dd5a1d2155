/*
 * Drives the card-payment screen by creating a DirectPaymentViewModel and giving it UI callbacks
 * for the card-insert prompt, notifications and transaction display, which the view model then
 * invokes. The callbacks are set before BindingContext and InitializeComponent. Toolbar items open
 * the transaction viewer or push the tip-adjustment page. The signature buttons finish the payment
 * with or without an on-screen signature.
 */
using System;
using System.IO;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using System.Threading.Tasks;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DirectPaymentPage : ContentPage
	{

		readonly IFileOperation fileOperation = null;
		ICardPayment paymentService;
		DirectPaymentViewModel vm;

		public DirectPaymentPage()
		{

			vm = new DirectPaymentViewModel();
			fileOperation = DependencyService.Get<IFileOperation>();
			paymentService = App.IoCContainer.Resolve<ICardPayment>();

			ToolbarItems.Add(new ToolbarItem("View Trans ", null, async () => {

				await DisplayTrans();

			}, ToolbarItemOrder.Secondary, 0));

			ToolbarItems.Add(new ToolbarItem("Adjust Tip ", null, async () => {

				await GoToDirectAdjustTipPage();

			}, ToolbarItemOrder.Secondary, 0));

			// Each callback is assigned only when the view model has none, so a handler the view
			// model already holds is kept.
			if (vm.AskCustomeInsertCard == null)
			{
				vm.AskCustomeInsertCard = async () =>
				{
					if (await this.DisplayAlert("PLS GET PAYMENT CARD READY", "Make sure no payment is going on in the terminal. Tap CONTINUE and then insert payment card into the card reader within 30 seconds.", "CONTINUE", "CANCEL"))
					{
						// The submit button is enabled before awaiting ProcessCardPayment.
						vm.IsSubmitButtonEnabled = true;
						await vm.ProcessCardPayment();
					}
				};
			}

			if (vm.DisplayNotification == null)
			{
				vm.DisplayNotification = async (s, gotoRoot) =>
				{
					await DisplayAlert("Payment", s, "Done");

					// The count check means PopAsync is only attempted when the stack is not
					// empty.
					if (gotoRoot && Navigation.NavigationStack.Count > 0){
						await Navigation.PopAsync();
					}
				};
			}

			if (vm.DisplayTrans == null)
			{
				vm.DisplayTrans = async (trans) => 
				{ 
					string s = string.Empty;
					s += "Trans No: " + trans.RefNum + "\n";
					s += "Card Type: " + trans.CardType + "\n";
					s += "Card No: ****" + trans.BogusAccountNum + "\n";

					decimal am = 0;
					// ApprovedAmount is treated as cents and becomes 0 if unparseable, so "1250"
					// shows as 12.50 in the current culture's currency format.
					decimal.TryParse(trans.ApprovedAmount, out am);
					s += string.Format("Approved Amount: {0:c}\n", am/100);

					s += "Auth Code: " + trans.AuthCode + "\n";
					s += "Message: " + trans.Message + "\n";
					s += "Ticket No: " + trans.ECRRefNum + "\n";
					s += "Timestamp: " + trans.Timestamp + "\n";

					var btn1 = await DisplayAlert("Transaction", s, "Previous", "DONE");

					if (btn1)
					{
						// "Previous" loads the transaction one reference number lower, so "5"
						// loads "4"; refs of 1 or below, or unparseable ones (0), load nothing.
						int refNo = 0;
						int.TryParse(trans.RefNum, out refNo);
						if (refNo>1){
							await vm.ViewTransactions((refNo - 1).ToString());
						}
					}
				}; 
			};


			BindingContext = vm;
			InitializeComponent();
		}

		async Task DisplayTrans(string transno=""){

			await vm.ViewTransactions(transno);
		}

		async Task GoToDirectAdjustTipPage()
		{
			await Navigation.PushAsync(new DirectAdjustTipPage());
		}

		async void SaveBtn_Clicked(object sender, EventArgs e)
		{
			try
			{
				var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Jpeg, true, true);
				// The image file is named InvoiceNo_AcctNo_AuthCode from the last response.
				fileOperation.WriteStreamToFile((MemoryStream)stream, vm.response.TranResponse.InvoiceNo + "_" + vm.response.TranResponse.AcctNo + "_" + vm.response.TranResponse.AuthCode);
				await vm.ProcessPaymentCompletion(vm.req, vm.response, true);
				signatureView.Clear();
			}
			catch {
				await DisplayAlert("ON SCREEN SIGNATURE", "PRINOZO requires permission to store data on storage", "OK");
			}
		}

		void ClearBtn_Clicked(object sender, EventArgs e)
		{
			signatureView.Clear();
		}

		async void PaperSign_Clicked(object sender, EventArgs e)
		{
			// false marks completion without an on-screen signature image.
			await vm.ProcessPaymentCompletion(vm.req, vm.response, false);
		}
	}
}
