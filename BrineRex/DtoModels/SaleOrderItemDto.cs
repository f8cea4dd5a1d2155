/*
 * Represents one line of a sale order: it prices the line, builds the display text for receipts
 * and the kitchen, and stores extra flags as JSON in CustomField1. SOItemCustomField_1 reads or
 * writes that JSON on every access. ComputeValues must be called after quantity, price, tax rate
 * or tip change, because the totals are plain settable fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Newtonsoft.Json;

namespace BrineRex.DtoModels
{
    public class SaleOrderItemDto : INotifyPropertyChanged
    {
        public SaleOrderItemDto()
        {
            CreatedOn = DateTime.Now;
            Modifiers = new HashSet<ModifierDto>();
            // Assigning through the setter writes the default flags into CustomField1 straight
            // away, so a new item starts with JSON holding OnHoldToKitchen false instead of an
            // empty string.
            SOItemCustomField_1 = new SOItemCustomField1();
        }
        public long Id { get; set; }
        public string OrderNumber { get; set; }
        public DateTime CreatedOn { get; set; }
        public long ProductId { get; set; }
        public long ListProductId { get; set; }        
        public long CategoryId { get; set; }
        public long ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string Location { get; set; }
        public string TerminalId { get; set; }
        public bool ServicePrinted { get; set; }
        public string PrinterName { get; set; }
        public string Name { get; set; }        
        public decimal Quantity { get; set; }
        public decimal SaleTaxRate { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal UnitPriceBeforeDiscount { get; set; }
        public decimal StandardCost { get; set; }
        public decimal Discount { get; set; }
        public decimal SaleTax { get; set; }
        public decimal Tip { get; set; }
        public decimal SubtotalBeforeTax { get; set; }
        public decimal GrandTotal { get; set; }
        public string Notes { get; set; }
        public string CustomField1 { get; set; }
        /// <summary>
        /// Each read deserializes a new object, so changing OnHoldToKitchen on the returned value
        /// has no lasting effect until the changed object is assigned back. Empty or unparseable
        /// text gives a default object.
        /// </summary>
        public SOItemCustomField1 SOItemCustomField_1
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.CustomField1))
                    {
                        return JsonConvert.DeserializeObject<SOItemCustomField1>(this.CustomField1);
                    }
                    return new SOItemCustomField1();
                }
                catch (Exception ex)
                {
                    return new SOItemCustomField1();
                }
            }
            set
            {
                try
                {
                    // Writes indented JSON and leaves out null members; if serialization throws,
                    // the exception is swallowed and CustomField1 keeps its previous text.
                    this.CustomField1 = JsonConvert.SerializeObject(value,
                        Formatting.Indented,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
                        });
                }
                catch(Exception ex)
                {

                }
            }
        }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        public string NameNotes
        {
            get
            {
                try
                {
                     StringBuilder noteBuilders = new StringBuilder();
                     noteBuilders.Append(Name ?? "");

                     // The provider line appears only when a provider name is present and
                     // App.BusinessType contains "Salon". Any exception while the text is being
                     // built, such as one from a null Modifiers collection, makes the property
                     // return Name alone.
                     if (!string.IsNullOrEmpty(ProviderName) && App.BusinessType.Contains("Salon"))
                            noteBuilders.Append("\n  . Provider: " + ProviderName);
                     if (!string.IsNullOrEmpty(Location))
                         noteBuilders.Append("\n  . Seat: " + Location);
                     foreach (var item in Modifiers)
                     {
                            // A modifier with a nonzero price shows that price in the current
                            // culture's currency format, while a price of 0 leaves the line ending
                            // in the note plus a trailing space.
                            var itemAdd = item.Price != 0 ? " + " + item.Price.ToString("c") : string.Empty;
                            noteBuilders.Append("\n  * " + item.Note + " " + itemAdd);
                     }
                    return noteBuilders.ToString();
                }     
                catch
                {
                    return Name;
                }
            }
        }

        public string KitchenNameNotes
        {
            get
            {
                var noteBuilders = NameNotes;
                if (this.ServicePrinted)
                    noteBuilders += " ✓";
                // Deserializes CustomField1 again to read the flag, and adds the clock without a
                // leading space, unlike the check mark.
                if (this.SOItemCustomField_1.OnHoldToKitchen)
                    noteBuilders += "🕒";
                return noteBuilders;
            }
        }

        public bool IsGiftCard { get; set; }
        public virtual ICollection<ModifierDto> Modifiers { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null) return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sale tax treats the rate as a percentage and rounds away from zero. Quantity 3 at 1.99
        /// with rate 8.25 gives subtotal 5.97 and tax 0.492525, which rounds to 0.49; with a tip of
        /// 1.00 the grand total is 7.46. Discount plays no part here.
        /// </summary>
        public void ComputeValues()
        {
            SubtotalBeforeTax = this.Quantity * this.UnitPrice;
            SaleTax = Math.Round(UnitPrice * Quantity * (SaleTaxRate / 100), 2, MidpointRounding.AwayFromZero);
            GrandTotal = SubtotalBeforeTax + SaleTax + Tip;
        }
    }

    public class SOItemCustomField1
    {
        public bool OnHoldToKitchen { get; set; }
    }
}
