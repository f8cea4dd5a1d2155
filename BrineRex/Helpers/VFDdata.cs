/*
 * Two plain data holders with no behavior: one holds three strings, and the other holds names, an
 * image URL, an amount, an item count and QR code data.
 */
namespace BrineRex.Helpers
{
    public class VFDdata
    {
        public string type { get; set; }
        public string title { get; set; }
        public string content { get; set; }
    }

    public class HPCFDdata
    {
        public string ScreenName { get; set; }
        public string CompanyName { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public decimal Amount { get; set; }
        public decimal ItemCount { get; set; }
        public string QRCodeData { get; set; }
    }
}
