namespace BrineRex.GiftCard
{
    /// <summary>
    /// An eCard design of the gift-card service; several templates can share one Category.
    /// </summary>
    public class GiftCardTemplate
    {
        public string TemplateCode { get; set; }
        public string Category { get; set; }
        public string GoogleWalletImageFile { get; set; }
    }
}
