/*
 * Fetches gift cards on construction, exposes them sorted by card number for binding, and turns an
 * exact search match or a selection into a call to the GoToDetailsPage callback, which must be
 * assigned before either happens. A busy flag from the base view model stops loads from
 * overlapping.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex
{
    public class GiftCardReportViewModel : BaseViewModel
    {
        public Action<GiftCardDto> GoToDetailsPage;
        private IDeviceInfo toast;

        private string searchTerm;
        
        private ObservableCollection<GiftCardDto> giftCards;
        private GiftCardDto selectedGiftCard;

        public GiftCardReportViewModel()
        {
            Title = "GIFT CARDS";

            toast = DependencyService.Get<IDeviceInfo>();
            // The constructor starts the load without awaiting it, so GiftCards stays null until
            // the fetch completes.
            LoadGiftCardsCommand = new Command(LoadGiftCards);

            LoadGiftCards();
        }

        public async void LoadGiftCards()
        {
            await ExecuteLoadGiftCards();
        }

        private async Task ExecuteLoadGiftCards()
        {
            // A call made while a load is running returns without fetching again.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                GiftCards = new ObservableCollection<GiftCardDto>((await new PrinozoApi<System.Collections.Generic.List<GiftCardDto>>().GetAsync("giftcards")).OrderBy(x => x.CardNumber));
            }
            catch
            {
                // Failures are swallowed here, so IsBusy is still reset below and GiftCards keeps
                // its previous value.
                toast.LongToast("Unable to load gift cards");
            }

            IsBusy = false;
        }

        public string SearchTerm
        {
            get { return searchTerm; }
            set
            {
                SetProperty(ref searchTerm, value);

                // Needs four or more characters and an exact card number match: "1234" selects a
                // card numbered exactly "1234", while "123" does nothing.
                if (!string.IsNullOrEmpty(value) && value.Length >= 4 && GiftCards != null)
                {
                    var items = GiftCards.Where(x => SearchTerm.Equals(x.CardNumber));
                    var foundCard = items.FirstOrDefault();

                    if (foundCard != null)
                    {
                        SelectedGiftCard = foundCard;
                    }
                }
            }
        }

        public ObservableCollection<GiftCardDto> GiftCards
        {
            get { return giftCards; }
            set { SetProperty(ref giftCards, value); }
        }

        public GiftCardDto SelectedGiftCard
        {
            get { return selectedGiftCard; }
            set
            {
                SetProperty(ref selectedGiftCard, value);
                // Setting the selection to null skips navigation.
                if (selectedGiftCard != null)
                    GoToDetailsPage(selectedGiftCard);
            }
        }

        public Command LoadGiftCardsCommand { get; private set; }
    }

}
