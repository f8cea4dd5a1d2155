/*
 * Backs the template picker: loads templates from PrinozoGiftCardService into two bound
 * collections, and sends a chosen template to a phone number by SMS. OnAppearing sets IsBusy
 * around LoadGiftCardTemplates. SendeCardAsync asks for a phone number, requests a wallet link for
 * the card and template, then texts that link through the server SMS helper. Failures are shown as
 * alerts rather than passed to the caller.
 */
using BrineRex.GiftCard;
using BrineRex.PrinozoGiftCard;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BrineRex
{
    public class GiftCardTemplateViewModel : BaseViewModel
    {
        IAlertService alertService;
        PrinozoGiftCardService prinozoService;
        ObservableCollection<GiftCardTemplate> giftCardTemplates;
        ObservableCollection<ECardTemplate> data;
        public GiftCardTemplateViewModel(string cardNumber)
        {
            Title = "Select a name for card #" + cardNumber;
            CardNumber = cardNumber;
            alertService = new AlertService();
            prinozoService = new PrinozoGiftCardService();
        }
        internal async Task SendeCardAsync(string templateCode)
        {
            var phoneNumber = await alertService.RequirePhoneNumberInputAsync("Phone Number", "cell phone number to receive eCard", "Send", "Cancel");
            // An empty or null answer ends the send before any service request is made.
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return;
            }
            // The request ties the configured business id to this card number and the chosen
            // template code.
            var request = new NacWalletRequest
            {
                businessId = App.WalleteGiftBusinessId,
                giftCardNumber = CardNumber,
                templateCode = templateCode
            };
            // This call is outside the busy overlay; its exceptions are shown as an alert.
            string link;
            try
            {
                link = await prinozoService.NacGetCard4Wallet(request);
            }
            catch (System.Exception ex)
            {
                alertService.ShowAlert($"Error", ex.Message, "OK");
                return;
            }
            // An empty or null link counts as a failure and gets a generic alert instead of an
            // SMS.
            if (!string.IsNullOrEmpty(link))
            {
                try
                {
                    IsBusy = true;
                    await Helpers.SmsHelpers.SendSmsViaServerAsync(phoneNumber, phoneNumber, $"Click link below to download your eCard No: {CardNumber}\n" + link);
                    IsBusy = false;
                    alertService.ShowAlert($"eCard #{CardNumber}", $"if you have sms service subscription, eCard link has been sent", "OK");
                }
                catch (System.Exception ex)
                {
                    // IsBusy is cleared here too, so the busy state does not stay on after a
                    // failed SMS send.
                    IsBusy = false;
                    alertService.ShowAlert($"Error", ex.Message, "OK");
                }
            }
            else
            {
                alertService.ShowAlert("eCard", "Something wrong! Please try again", "OK");
            }
        }
        public async Task OnAppearing()
        {
            IsBusy = true;
            await LoadGiftCardTemplates(CardNumber);
            IsBusy = false;
        }
        /// <summary>
        /// Set once in the constructor and used in the title, the wallet request and the SMS text.
        /// </summary>
        string CardNumber { get; set; }
        public ObservableCollection<GiftCardTemplate> GiftCardTemplates { get { return giftCardTemplates; } set { SetProperty(ref giftCardTemplates, value); } }
        public ObservableCollection<ECardTemplate> Data
        {
            get { return data; }
            set { SetProperty(ref data, value); }
        }
        /// <summary>
        /// GiftCardTemplates keeps every fetched template. Data gets an entry only when no existing
        /// entry's Description equals the template's Category, so within a category only the first
        /// template seen is added.
        /// </summary>
        public async Task LoadGiftCardTemplates(string cardNumber)
        {
            try
            {
                var templates = await prinozoService.NacGetGiftCardTemplates();
                GiftCardTemplates = new ObservableCollection<GiftCardTemplate>(templates);
                Data = new ObservableCollection<ECardTemplate>();
                foreach (var item in templates)
                {
                    var title = Data.Where(x => x.Description == item.Category).FirstOrDefault();
                    if (title == null)
                    {
                        Data.Add(new ECardTemplate(item.TemplateCode, cardNumber, item.Category, item.GoogleWalletImageFile));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is shown and not rethrown, so OnAppearing still goes on to clear
                // IsBusy.
                await alertService.ShowAlertAsync("Failed to load templates", ex.Message, "OK");
            }
        }
    }
}
