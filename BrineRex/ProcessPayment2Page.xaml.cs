/*
 * Runs a payment screen where the view model does the payment work and calls back into the page
 * through delegate properties for dialogs, printing and navigation. The constructor builds the
 * view model, resolves a file service and a card payment service, and fills each delegate only
 * when it is still null. After that it sets the binding context and loads the XAML. The signature
 * buttons finish the payment through the view model's completion method, and leaving the tip box
 * sends the parsed tip to the view model's display.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessPayment2Page : ContentPage
    {
        private readonly IFileOperation fileOperation;
        private readonly ProcessPayment2ViewModel vm;
        readonly ICardPayment paymentService;

        /// <summary>
        /// isMoto is only passed to the view model; the page itself never reads it.
        /// </summary>
        public ProcessPayment2Page(SaleOrderDto selectedSaleOrder, bool isMoto)
        {
            vm = new ProcessPayment2ViewModel(selectedSaleOrder, isMoto);

            fileOperation = DependencyService.Get<IFileOperation>();

            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            // With no argument, DisplayTrans asks the view model for transactions using an empty
            // transaction number.
            ToolbarItems.Add(new ToolbarItem("View Trans ", null, async () =>
            {
                await DisplayTrans();
            }, ToolbarItemOrder.Secondary));
            
            // Each null check keeps any handler the view model already assigned, so the page only
            // supplies defaults.
            if (this.vm.DisplaySendReceiptConfirm == null)
            {
                this.vm.DisplaySendReceiptConfirm = async (saleOrder, payment, customerEmailAddress, customerPhone) =>
                {
                    if (saleOrder == null) return;

                    // Kiosk mode sends an SMS receipt, shows a thank-you alert and returns to the
                    // root page, skipping the print prompts and the tip offer.
                    if (App.AppFunction.Contains("KIOSK"))
                    {
                        await vm.SendSmsReceiptAsync(saleOrder.OrderNumber, customerPhone);
                        await DisplayAlert("Order Complete", "We'll notify you when the order is ready for pickup/delivery.\nThank you", "Done");

                        if (Navigation.NavigationStack.Count > 0)
                            await Navigation.PopToRootAsync();

                        return;
                    }

                    int count = 0;
                    bool askAgain = false;

                    // The do-while asks at least once and stops on NO or when count reaches
                    // ReceiptCopies. With ReceiptCopies 2 and YES twice, two rounds print; NO on
                    // the first prompt prints nothing; ReceiptCopies 0 still asks once.
                    do
                    {
                        askAgain = await DisplayAlert("Customer copy", "Does customer request a receipt copy?", "YES", "NO");
                        // A YES prints to every output enabled in settings, so several receipts
                        // can come out in one round.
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

                            if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                            {
                                await vm.PrintNetworkReceipt(saleOrder);
                            }

                            if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
                            {
                                bool success = false;

                                // Retries the customer receipt every 500 ms, and any exception
                                // starts another attempt. The loop ends only when a call completes
                                // without throwing.
                                do
                                {
                                    try
                                    {
                                        await this.paymentService.PrintCustomerReceipt(saleOrder);
                                        success = true;
                                    }
                                    catch
                                    {
                                        success = false;
                                        await Task.Delay(500);
                                    }
                                }
                                while (!success);

                            }

                            if (App.TerminalType == PaymentTerminalType.Pax_A_Series || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX || App.TerminalType == PaymentTerminalType.Pax_E_Series)
                            {
                                await PrinozoPrintService.PrintPoslinkPaidReceipt(this.paymentService, saleOrder);
                            }

                            count += 1;
                        }
                    }
                    while (count < App.ReceiptCopies && askAgain);


                    // Offer tip adjustment if no tip recorded
                    if (payment != null && payment.Gratuity == 0.0M)
                        await Navigation.PushAsync(new AdjustTipsPage(payment, saleOrder, "PAYMENTPAGE"));


                };
            }

            if (this.vm.DisplayNotification == null)
            {
                // Shows the message, and when gotoRoot is true it pops one page with PopAsync, not
                // the whole stack.
                this.vm.DisplayNotification = async (s, gotoRoot) =>
                {
                    await DisplayAlert("Payment", s, "Done");

                    if (gotoRoot && Navigation.NavigationStack.Count > 0)
                        await Navigation.PopAsync();


                };
            }

            if (this.vm.DisplayUserVerifyPayment == null)
            {
                this.vm.DisplayUserVerifyPayment = async (s, gotoRoot) =>
                {
                    // YES marks the response as user confirmed and completes the payment with the
                    // signature flag false. NO skips completion, but the page still navigates back
                    // if gotoRoot is set.
                    if (await DisplayAlert("Please verify payment", s, "YES, Approved", "NO, Declined"))
                    {
                        // Set flag to auth card payment
                        vm.response.CmdResponse.CmdStatus = "USER CONFIRMED";
                        // A missing authorized amount takes the purchase amount; for example,
                        // Authorize 0 with a purchase of 25.00 becomes 25.00.
                        if (vm.response.TranResponse.Amount.Authorize == 0.0M)
                            vm.response.TranResponse.Amount.Authorize = vm.req.Transaction.Amount.Purchase;

                        await vm.ProcessPaymentCompletion(vm.req, vm.response, false);
                    }

                    if (gotoRoot && Navigation.NavigationStack.Count > 0)
                        await Navigation.PopAsync();


                };
            }

            if (this.vm.ActivateOrReloadGiftCard == null)
            {
                this.vm.ActivateOrReloadGiftCard = async (saleOrder, cardList) =>
                {
                    await Navigation.PushAsync(new ActivateOrReloadGiftCardPage(saleOrder, cardList));
                };
            }

            if (this.vm.TipBoxUnfocus == null)
            {
                this.vm.TipBoxUnfocus = async () =>
                {
                    // The 500 ms wait comes before the tip box loses focus.
                    await Task.Delay(500);
                    TipBox.Unfocus();
                };
            }

            if (this.vm.AskCustomeInsertCard == null)
            {
                this.vm.AskCustomeInsertCard = async () =>
                {
                    // Only CONTINUE enables submit and starts the card payment; CANCEL leaves the
                    // state as it was.
                    if (await DisplayAlert("PLS GET PAYMENT CARD READY",
                                      "Make sure no payment is going on in the terminal. Tap CONTINUE and then insert payment card into the card reader within 30 seconds.",
                                   "CONTINUE", "CANCEL"))
                    {
                        vm.IsSubmitButtonEnabled = true;
                        await vm.ProcessCardPayment();
                    }
                };
            }

            if (vm.DisplayTrans == null)
            {
                vm.DisplayTrans = async (DisplayTransResponse trans) =>
                {
                    string line = string.Empty;

                    line += "Trans No: " + trans.RefNum + "\n";
                    line += "Card Type: " + trans.CardType + "\n";
                    line += "Card No: ****" + trans.BogusAccountNum + "\n";

                    // ApprovedAmount is read as cents, so "1250" shows as 12.50 in currency
                    // format, and text that won't parse shows 0.
                    decimal dapproved = 0.00m;
                    decimal.TryParse(trans.ApprovedAmount, out dapproved);
                    line += string.Format("Approved Amount: {0:c}\n", dapproved / 100.0M);

                    line += "Auth Code: " + trans.AuthCode + "\n";
                    line += "Message: " + trans.Message + "\n";
                    line += "Ticket No: " + trans.ECRRefNum + "\n";
                    line += "Timestamp: " + trans.Timestamp + "\n";

                    // "Previous" loads the reference number minus one, so "5" loads "4". A value
                    // of "1" or a non-numeric one loads nothing.
                    if (await DisplayAlert("Transaction", line, "Previous", "DONE"))
                    {
                        // get previous trans
                        int iRef = 0;
                        int.TryParse(trans.RefNum, out iRef);
                        if (iRef > 1)
                            await vm.ViewTransactions((iRef - 1).ToString());
                    }
                };
            }

            // Named XAML elements such as paymentAmountEntry are only assigned inside
            // InitializeComponent, so focusing the entry must follow it. The delegates that use
            // TipBox run only later, once the element exists.
            BindingContext = vm;

            InitializeComponent();

            paymentAmountEntry.Focus();

        }

        private void GoNoWhere()
        {
        }

        private async Task DisplayTrans(string transno = "")
        {
            await vm.ViewTransactions(transno);
        }

        /// <summary>
        /// Clears the tip box and waits 500 ms before focusing it, so the software keyboard opens
        /// for a fresh entry.
        /// </summary>
        private async void tipOther_Clicked(object sender, EventArgs e)
        {
            // Allow user to manually enter tip amount
            // Show the software keyboard
            TipBox.Text = string.Empty;
            await Task.Delay(500);
            TipBox.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the page stays open.
            base.OnBackButtonPressed();

            return true;
        }

        async void SaveBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Captures the signature as PNG. The file name joins the invoice number, account
                // number and auth code with underscores, and the cast is needed because
                // WriteStreamToFile takes a MemoryStream.
                var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, true, true);

                fileOperation.WriteStreamToFile((MemoryStream)stream,
                    vm.response.TranResponse.InvoiceNo + "_" +
                    vm.response.TranResponse.AcctNo + "_" +
                    vm.response.TranResponse.AuthCode);

                // The signature flag true tells the completion that an on-screen signature was
                // stored.
                await vm.ProcessPaymentCompletion(vm.req, vm.response, true);
            }
            catch (Exception)
            {
                await this.DisplayAlert("ON SCREEN SIGNATURE", "PRINOZO requires permission to store data on storage", "OK");
            }
        }

        private void ClearBtn_Clicked(object sender, EventArgs e)
        {
            // Clears only the drawn strokes and saves nothing.
            signatureView.Clear();
        }

        async void PaperSign_Clicked(object sender, EventArgs e)
        {
            // Paper signing completes with the flag false and stores no image.
            await vm.ProcessPaymentCompletion(vm.req, vm.response, false);
        }

        private void TipBox_Unfocused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            decimal tipAmount = 0.0M;

            if (!string.IsNullOrEmpty(entry.Text))
            {
                // Strips "$" before parsing, so "$3.50" gives 3.50. Empty or unparsable text
                // leaves 0, which is still sent to ShowVFD.
                decimal.TryParse(entry.Text.Replace("$",string.Empty), out tipAmount);
            }

            this.vm.ShowVFD(tipAmount);

        }
    }
}
