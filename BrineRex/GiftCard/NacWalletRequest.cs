namespace BrineRex.GiftCard
{
    /// <summary>
    /// Asks the gift-card service for a wallet link to a card; camel-case names as in the JSON.
    /// </summary>
    public class NacWalletRequest
    {
        public long businessId { get; set; }
        public string giftCardNumber { get; set; }
        public string templateCode { get; set; }
    }
}
