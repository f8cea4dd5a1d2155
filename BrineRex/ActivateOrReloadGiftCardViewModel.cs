/*
 * Submits gift-card activations or reloads for the items of a sale order and returns a two-element
 * array holding an item name (or empty) and a status message. ActivateOrReload uses
 * App.CentralizedGiftCardSystem to choose between two paths. The private path posts a one-card
 * list to the "GiftCards" endpoint, retrying up to three times, prints receipts on each configured
 * printer once the post succeeds, and then moves to the next item. The centralized path
 * authenticates, posts the card, and falls back to posting only the transaction for an existing
 * card; it never changes the current item. Calls share order, itemList, item and stt, so items are
 * handled one per successful call, in list order.
 */
using System;
using BrineRex.DtoModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using BrineRex.Interfaces;
using System.Linq;
using BrineRex.Payment;
using BrineRex.Helpers;
using Xamarin.Forms;

namespace BrineRex
{
    public class ActivateOrReloadGiftCardViewModel : BaseViewModel
    {
        SaleOrderDto order;
        List<SaleOrderItemDto> itemList;
        /// <summary>
        /// Item whose SubtotalBeforeTax and Notes fill the transaction; both paths read it without
        /// a null check, so the item list must not be empty.
        /// </summary>
        SaleOrderItemDto item;
        /// <summary>
        /// Number of items to skip when fetching the next one; it starts at 1 because the
        /// constructor has already taken the first item.
        /// </summary>
        int stt;
        IEloPaypointService eloSrv;
        ICardPayment paymentService;

        public ActivateOrReloadGiftCardViewModel(SaleOrderDto saleOrder, List<SaleOrderItemDto> saleItemDtoList)
        {
            Title = "GIFT CARD";
            // The Elo service comes from Xamarin's DependencyService and the card-payment service
            // from the Autofac container; the private path uses both only for printing.
            eloSrv = DependencyService.Get<IEloPaypointService>();

            paymentService = App.IoCContainer.Resolve<ICardPayment>();

            stt = 1;
            order = saleOrder;
            itemList = saleItemDtoList;
            item = saleItemDtoList.FirstOrDefault(); //activate or reload

        }

        /// <summary>
        /// Both paths return the array { item name or empty, status text }; callers read the status
        /// from index 1.
        /// </summary>
        public async Task<string[]> ActivateOrReload(string giftCardNumber)
        {
            if (App.CentralizedGiftCardSystem)
            {
                return await OnCentralizedGiftCardSystem(giftCardNumber);
            }
            else
            {
                return await OnPrivateGiftCardSystem(giftCardNumber);
            }

        }

        private async Task<string[]> OnPrivateGiftCardSystem(string giftCardNumber)
        {
            // Non-digits are stripped only from a non-empty number; null or empty is sent
            // unchanged.
            if (!string.IsNullOrEmpty(giftCardNumber)){
                giftCardNumber = giftCardNumber.GetDigitOnly();
            }

            string[] result = new string[2];

            PrinozoApi<List<GiftCardDto>> api = new PrinozoApi<List<GiftCardDto>>();
            List<GiftCardDto> cardList = new List<GiftCardDto>();

            GiftCardDto card = new GiftCardDto
            {
                CardNumber = giftCardNumber,
                ActivationTime = DateTime.Now,
                LastUseTime = DateTime.Now
            };

            // The transaction type is "Reload" for both activation and reload, with the sale
            // order's Id as the reference.
            card.Transactions.Add(new GiftCardTranDto
            {
                CardNumber = card.CardNumber,
                Amount = item.SubtotalBeforeTax,
                GiftCardTransType = "Reload",
                GiftCardRefType = "SaleOrder",
                RefId = order.Id,
                Ref = order.Id.ToString(),
                CustomerId = order.CustomerId,
                CustomerName = order.CustomerFullName,
                Note = item.Notes,
                Time = DateTime.Now
            });

            cardList.Add(card);

            IsBusy = true;

            string resultString = string.Empty;
            bool completed = false;

            // Success means the response contains "complete" in any letter case. For example,
            // responses "error" then "Complete" stop after the second attempt and print; three
            // failures return the last response and keep the current item.
            for (int i = 0; i < 3; i++)
            {
                resultString = await api.PostAsync("GiftCards", cardList);
                if (resultString.ToLower().Contains("complete"))
                {
                    // Printing conditions are independent, so one card can print on several
                    // devices.
                    if (App.UsePOSX)
                    {
                        PrinozoPrintService.PosxPrintGiftCardReceipt(card);
                    }

                    if (App.UseEloPaypoint)
                    {
                        eloSrv.PrintGiftCardReceipt(card);
                    }


                    if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
                    {
                        await PrinozoPrintService.PrintGiftCardReceipt(App.ReceiptPrinterIpAddress, card);
                    }

                    if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega &&  ! App.StopCreditCardTermPrint){
                        await paymentService.PrintGiftCardReceipt(card);
                    }

                    // Pax terminals get a text receipt built by PrintGiftCardOnTerminal, while
                    // Dejavoo Vega uses the payment service's own gift-card receipt.
                    if ((App.TerminalType == PaymentTerminalType.Pax_A_Series 
                        || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX 
                        || App.TerminalType == PaymentTerminalType.Pax_E_Series) && ! App.StopCreditCardTermPrint)
                    {
                        await PrintGiftCardOnTerminal(card);
                    }

                    completed = true;
                    break;

                }
            }

            IsBusy = false;

            // After a completed submission, advances to the next gift-card item for the following
            // call: stt starts at 1 because the constructor already took the first item. With 3
            // items, completed calls return names of items 2, 3, then empty.
            if (completed)
            {
                item = itemList.Skip(stt).FirstOrDefault();
                stt++;
            }
            // After a success this is the name of the next item to process, not the one just
            // posted; after a failure it is still the current item.
            if (item != null)
            {
                result[0] = item.Name;
                result[1] = resultString;
            }
            else
            {
                result[0] = string.Empty;
                result[1] = resultString;
            }

            return await Task.FromResult(result);
        }

        private async Task<string[]> OnCentralizedGiftCardSystem(string giftCardNumber)
        {
            if (!string.IsNullOrEmpty(giftCardNumber))
            {
                giftCardNumber = giftCardNumber.GetDigitOnly();
            }
            string[] result = new string[2];

            // The service is disposed only after both the card post and any fallback transaction
            // post are done.
            using (PrinozoGiftCard.PrinozoGiftCardService gcSrv = new PrinozoGiftCard.PrinozoGiftCardService())
            {

                // A failed authentication returns "Unauthorized" without posting anything.
                if (!await gcSrv.AuthenticateAsync()){
                    result[0] = string.Empty;
                    result[1] = "Unauthorized";
                    return result;
                }

                // Unlike the private path, the reference here is the order number, not the order
                // Id.
                var tran = new PrinozoGiftCard.GiftCardTran
                {
                    CardNumber = giftCardNumber,
                    Amount = item.SubtotalBeforeTax,
                    GiftCardTransType = "Reload",
                    GiftCardRefType = "SaleOrder",
                    Ref = order.OrderNumber.ToString(),
                    CustomerName = order.CustomerFullName,
                    CustomerId = (int)order.CustomerId,
                    Note = item.Notes,
                    Time = DateTime.Now
                };

                PrinozoGiftCard.GiftCard card = new PrinozoGiftCard.GiftCard
                {
                    CardNumber = giftCardNumber,
                    ActivationTime = DateTime.Now,
                    LastUseTime = DateTime.Now
                };

                card.Transactions.Add(tran);

                PrinozoGiftCard.GiftCard res = await gcSrv.PostSingleGiftCardAsync(card);

                // A returned card number of "Duplicate card" means the card exists, so only the
                // transaction is posted to reload it; the null-conditional lets a null reply skip
                // this and fall through to the null check.
                if (res?.CardNumber == "Duplicate card"){
                    res = await gcSrv.PostGiftCardTransactiondAsync(tran);
                }

                result[0] = string.Empty;
                // A null response from either post is reported instead of a balance.
                if (res == null)
                {
                    result[1] = "Gift card not posted";
                    return result;
                }
                // The balance uses the current culture's currency format; for example, 25 prints
                // as "$25.00" under en-US.
                result[1] = string.Format("Card #{0} balance {1:c}", res.CardNumber, res.Balance);

                return await Task.FromResult(result);

            }

        }

        /// <summary>
        /// Builds a text receipt for Pax terminals. Each line starts with a formatting prefix that
        /// is passed to the terminal unchanged.
        /// </summary>
        private async Task PrintGiftCardOnTerminal(GiftCardDto card)
        {
            PrintTextRequest textRequest = new PrintTextRequest();

            // The business name is always printed, while the address, city/state and phone lines
            // are added only when they are non-empty.
            textRequest.PrintData.PrintLines.Add(new PrintLine(){ content = "\\C" + App.BusinessName });
            if (!string.IsNullOrEmpty(App.BusinessAddress)){
                textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessAddress });
            }
            if (!string.IsNullOrEmpty(App.BusinessCityState))
            {
                textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessCityState });
            }
            if (!string.IsNullOrEmpty(App.BusinessPhone))
            {
                textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\C" + App.BusinessPhone });
            }

            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "" });
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\CGIFT CARD\n" });
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\LCard #:\\R" + card.CardNumber });
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("\\LFund loaded on:\\R{0}", card.LastUseTime) });
            // The amount line prints the card's CurrentBalance field, not the transaction Amount.
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = string.Format("\\LAmount loaded:\\R{0:c}", card.CurrentBalance) });
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = " " });
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\\CThank you for your business" });
            textRequest.PrintData.PrintLines.Add(new PrintLine() { content = "\n\n\n" });

            // Print errors are swallowed so that a terminal printing failure does not fail a
            // gift-card post that has already completed.
            try
            {
                await paymentService.PrintText(textRequest);
            }
            catch
            {
                
            }
        }
    }
}
