/*
 * Looks up a gift card by its number for a balance screen, after cleaning up the entered number.
 * GetGiftCardDetails strips separator characters and raises IsBusy. It then gets the card either
 * from the centralized gift card service through CentralizedGiftCard or by a GET to
 * "GiftCards/{number}" on the REST API, depending on App.CentralizedGiftCardSystem. Any exception
 * from either path is caught, and the caller gets an empty GiftCardDto instead.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System;
using System.Threading.Tasks;

namespace BrineRex
{
    public class GiftCardBalanceViewModel : BaseViewModel
    {
        //------------------------------Constructor----------------------------
        #region Constructor
        public GiftCardBalanceViewModel()
        {
            Title = "GIFT CARD BALANCE";
        }
        #endregion

        //---------------------------GetGiftCardDetails()-----------------------
        #region GetGiftCardDetails()
        public async Task<GiftCardDto> GetGiftCardDetails(string giftCardNumber)
        {
            if (!string.IsNullOrEmpty(giftCardNumber)) 
            {
                // Removes dashes, spaces, semicolons and question marks, so "1234-5678 9012"
                // becomes "123456789012". Null or empty input skips this step and is passed on
                // unchanged.
                giftCardNumber = giftCardNumber.Replace("-", "").Replace(" ", "").Replace(";", "").Replace("?", "");
            }

            GiftCardDto giftCard = new GiftCardDto();
            // IsBusy is reset whether the lookup returns or throws; a failed lookup yields an empty card.
            IsBusy = true;
            try
            {
                if (App.CentralizedGiftCardSystem)
                    giftCard = await CentralizedGiftCard(giftCardNumber);
                else
                {
                    var giftCardApi = new PrinozoApi<GiftCardDto>();
                    giftCard = await giftCardApi.GetAsync(string.Concat("GiftCards/", giftCardNumber));
                }
            }
            catch (Exception)
            {
                // Callers see a failed lookup as a default card, not as an exception, so they
                // cannot tell a network error from a card that was not found.
                giftCard = new GiftCardDto();
            }
            finally
            {
                IsBusy = false;
            }
            return giftCard;
        }

        private async Task<GiftCardDto> CentralizedGiftCard(string giftCardNumber)
        {
            // The service is disposed when this block exits, including on the early Unauthorized
            // return.
            using (PrinozoGiftCard.PrinozoGiftCardService gcSrv = new PrinozoGiftCard.PrinozoGiftCardService())
            {

                // A failed authentication is reported by setting CardNumber to "Unauthorized"
                // rather than by throwing, so callers must check for that value.
                if (!await gcSrv.AuthenticateAsync())
                    return new GiftCardDto() { CardNumber = "Unauthorized" };
                PrinozoGiftCard.GiftCard cardInfo = await gcSrv.GetGiftCardTransactionsAsync(giftCardNumber);
                GiftCardDto giftCard = new GiftCardDto
                {
                    CardNumber = cardInfo.CardNumber,
                    ActivationTime = cardInfo.ActivationTime,
                    LastUseTime = cardInfo.LastUseTime
                };
                // Copies each service transaction field by field into the DTO's Transactions list,
                // keeping the order the service returned.
                foreach (PrinozoGiftCard.GiftCardTran trn in cardInfo.Transactions)
                {
                    giftCard.Transactions.Add(new GiftCardTranDto
                    {
                        CardNumber = trn.CardNumber,
                        Amount = trn.Amount,
                        CustomerId = trn.CustomerId,
                        CustomerName = trn.CustomerName,
                        GiftCardRefType = trn.GiftCardRefType,
                        Note = trn.Note,
                        GiftCardTransType = trn.GiftCardTransType,
                        Ref = trn.Ref,
                        Time = trn.Time
                    });
                    
                }

                return giftCard;
            }
        }
        #endregion
    }
}
