/*
 * Turns one gift card into a view model: its number and balance form the title, its transactions a
 * bindable list.
 */
using System.Collections.ObjectModel;
using BrineRex.DtoModels;
using Xamarin.Forms;

namespace BrineRex
{
    public class GiftCardReportDetailsViewModel : BaseViewModel
    {
        private ObservableCollection<GiftCardTranDto> giftCardTrans;

        public GiftCardReportDetailsViewModel(GiftCardDto giftCard)
        {
            // The c format follows the current culture, so under en-US a balance of 25.5 shows as
            // $25.50.
            Title = $"GIFT CARD: #{giftCard.CardNumber} | {giftCard.CurrentBalance:c}";
            // A null transaction list throws here.
            GiftCardTrans = new ObservableCollection<GiftCardTranDto>(giftCard.Transactions);
        }

        public ObservableCollection<GiftCardTranDto> GiftCardTrans
        {
            get { return giftCardTrans; }
            set { SetProperty(ref giftCardTrans, value); }
        }
    }
}
