/*
 * Shows the report details of one gift card by binding the page to a
 * GiftCardReportDetailsViewModel built from that card.
 */
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftCardReportDetailsPage : ContentPage
    {
        public GiftCardReportDetailsPage(GiftCardDto giftCard)
        {
            BindingContext = new GiftCardReportDetailsViewModel(giftCard);
            InitializeComponent();
        }
    }
}
