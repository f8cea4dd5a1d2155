/*
 * Product as shown for ordering: identity, pricing, stock, tax rate, duration, quantity limits,
 * image and printer name. Its logic is a stock label and an image flag that setting ImageUri turns
 * back on. The INotifyPropertyChanged event is declared, but no setter here raises it.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace BrineRex.DtoModels
{
    public class ProductDto : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so a new product shows its image until ShowImage is set false.
        /// </summary>
        bool showImage = true;
        public ProductDto()
        {

        }
        public long Id { get; set; }
        public long ListProductId { get; set; }
        public long FirstCategoryId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public string Details { get; set; }
        public string SKU { get; set; }
        public decimal StandardCost { get; set; }
        public decimal Price { get; set; }
        public bool IsGiftCard { get; set; }
        public decimal QOH { get; set; }
        public bool NonInventory { get; set; }
        public string AvailableQty
        {
            get
            {
                // Only a zero QOH hides the label, so negatives show too. The decimal keeps its
                // scale, so 2.50 prints as "Available Qty: 2.50".
                return QOH != 0 ? string.Format("Available Qty: {0}", QOH) : string.Empty;
            }
        }
        public TimeSpan Duration { get; set; }
        public decimal SaleTaxRate { get; set; }
        string imageUri;
        public string ImageUri
        {
            get
            {
                return imageUri;
            }
            set
            {
                imageUri = value;
                // Assigning ImageUri forces ShowImage back to true, so to hide an image set
                // ShowImage after ImageUri, not before.
                showImage = true;
            }
        }
        public bool ShowImage
        {
            get { return showImage; }
            set { showImage = value; }
        }

        public int MinQuantity { get; set; }
        public int MaxQuantity { get; set; }
        bool showOnApp;
        public bool ShowOnApp
        {
            get { return showOnApp; }
            set { showOnApp = value; }
        }

        string printerName;
        public string PrinterName {
            get { return printerName; }
            set { printerName = value; }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Returns early when nobody has subscribed, since invoking a null event delegate would
            // throw.
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
