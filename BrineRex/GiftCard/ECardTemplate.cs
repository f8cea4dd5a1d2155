namespace BrineRex.GiftCard
{
    /// <summary>
    /// One row of the eCard page: a template category shown with its image.
    /// </summary>
    public class ECardTemplate
    {
        public ECardTemplate(string templateCode, string cardNumber, string category, string googleWalletImageFile)
        {
            TemplateCode = templateCode;
            CardNumber = cardNumber;
            Description = category;
            Image = googleWalletImageFile;
        }
        public string TemplateCode { get; set; }
        public string CardNumber { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
    }
}
