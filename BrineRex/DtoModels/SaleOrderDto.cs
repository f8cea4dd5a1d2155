/*
 * Live order model: header, customer, table, delivery times, an optional pre-authorization kept as
 * JSON, and lists of items and payments. Money totals are derived on each read. Items give
 * quantity, subtotal, discount, tax and tips; payments give gratuity and surcharge; GrandTotal and
 * BalanceDue combine these with the stored Cashback and PaidAmount. Display properties pick colors
 * and labels from status, table name, tips and the pre-authorization. Nothing is cached, so
 * SaleOrderItems and Payments must be non-null whenever a total or label is read.
 */
using BrineRex.Helpers;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace BrineRex.DtoModels
{
    public class SaleOrderDto : INotifyPropertyChanged
    {
        public SaleOrderDto()
        {
            this.OrderDate = DateTime.Now;
            this.SaleOrderItems = new List<SaleOrderItemDto>();
            this.Payments = new List<PaymentDto>();
            // Both delivery times get non-null starting values: the request time is now, and the
            // confirmed time is a fixed constant.
            RequestDeliveryTime = DateTime.Now;
            ConfirmedDeliveryTime = new DateTime(1900, 1, 1);
        }

        public long Id { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public string OrderNumber { get; set; }
        public int LocalId { get; set; }
        public long CloudId { get; set; }
        public string Status { get; set; }
        public bool Paid { get; set; }
        public bool HasCardPayment { get; set; }
        /// <summary>
        /// Tips here is the item-level tip sum, not GratuityPaid. So a paid card order whose
        /// gratuity came only through payments still counts as untipped.
        /// </summary>
        public bool Untipped { get { return Paid && Tips == 0 && HasCardPayment; } }
        public Color TipColor
        {
            get
            {
                // Dark red marks untipped orders; everything else is gray.
                return Untipped ? Color.DarkRed : Color.Gray;
            }
        }
        public string TerminalId { get; set; }
        public bool IsMobile { get; set; }
        public DateTime RequestDeliveryTime { get; set; }
        public DateTime ConfirmedDeliveryTime { get; set; }
        public string TableName { get; set; }
        public long TableId { get; set; }
        public long CustomerId { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerEmailAddress { get; set; }
        public string CustomerKeyString { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }
        public string CustomerFullName
        {
            get
            {
                // Both names missing gives a single space, which CustomerOrProviderName treats as
                // blank.
                return this.CustomerFirstName + " " + this.CustomerLastName;
            }
        }

        public int GuestCount { get; set; }
        public decimal CustomerRewardPoints { get; set; }
        public string CustomerOrProviderName
        {
            get
            {

                if (this.SaleOrderItems.Any())
                {
                    // Uses the first item's provider only; the Any check above keeps
                    // FirstOrDefault from yielding null on an empty list.
                    var pName = SaleOrderItems.FirstOrDefault().ProviderName;

                    // When the customer name is blank the provider name shows alone. Otherwise the
                    // two are joined as customer "::" provider, e.g. "A B::P".
                    if (string.IsNullOrWhiteSpace(CustomerFullName))
                    {
                        return pName;
                    }
                    else
                        return CustomerFullName + "::" + pName;
                }
                
                // Without items only the first name is returned, which may be null.
                return this.CustomerFirstName;
            }
        }
            
        public string Notes { get; set; }
        public string OrderNumberTable
        {
            get
            {
                return this.OrderNumber + " " + this.TableName;
            }
        }

        public string ShortOrderNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(this.OrderNumber))
                {
                    // Same rule as ReportPaymentDto.ShortInvoiceNo: under 9 characters kept whole,
                    // otherwise the first 9 dropped.
                    return this.OrderNumber.Length < 9 ? this.OrderNumber : this.OrderNumber.Substring(9) ?? "";
                }
                return string.Empty;
            }
        }

        public string CreatedBy { get; set; }
        public decimal PaidAmount { get; set; }
        /// <summary>
        /// Raw JSON text of the pre-authorization; PreAuthObject parses it.
        /// </summary>
        public string PreAuth { get; set; }
        public PreAuth PreAuthObject
        {
            get
            {
                // Parses on every read with no caching. Each PreAuth property below reads
                // PreAuthObject twice, so one label parses the JSON twice.
                var jsonHelpers = new JsonHelpers<PreAuth>();
                try
                {
                    return jsonHelpers.JsonDeserializer(PreAuth);
                }
                catch
                {
                    // Any exception from parsing yields null, and the dependent properties then
                    // fall back to 0 or an empty string.
                    return null;
                }

            }
        }
        public decimal PreAuthAmount
        {
            get
            {
                return PreAuthObject != null ? PreAuthObject.Amount : 0;
            }
        }
        public string PreAuthCustomerNameNotes
        {
            get
            {
                // Customer name and notes are joined with two spaces.
                return PreAuthObject != null ? PreAuthObject.CustomerName + "  " + PreAuthObject.Notes : string.Empty;
            }
        }
        public string PreAuthNotes
        {
            get
            {
                return PreAuthObject != null ? PreAuthObject.Notes : string.Empty;
            }
        }
        public string PreAuthCustomerName
        {
            get
            {
                return PreAuthObject != null ? PreAuthObject.CustomerName : string.Empty;
            }
        }
        public Color BackgroundColor
        {
            get
            {
                // The order of checks sets precedence: a positive pre-auth amount wins over mobile
                // status, and mobile orders never reach the table-name check.
                if (PreAuthAmount > 0)
                {
                    return Color.Salmon;
                }
                if (this.IsMobile)
                {
                    switch (Status)
                    {
                        case "Processing":
                            return Color.DarkRed;

                        case "Preparing":
                            return Color.DarkViolet;
                        case "RFP":
                            return Color.DarkSlateGray;

                        default:
                            return Color.LightSeaGreen;
                    }
                }

                // Case-insensitive match anywhere in the name, so a table named "Catering 2" turns
                // dark blue.
                if (!string.IsNullOrEmpty(TableName) && TableName.ToUpper().Contains("CATER"))
                {
                    return Color.DarkBlue;
                }
                return Color.LightSeaGreen;
                
            }
        }
        #region SaleDetails
        public virtual List<SaleOrderItemDto> SaleOrderItems { get; set; }
        public virtual List<PaymentDto> Payments { get; set; }
        public decimal ItemCount
        {
            get
            {
                // Quantity is decimal, so fractional quantities add as they are; e.g. 1.5 and 2
                // give 3.5.
                return this.SaleOrderItems.Sum(x => x.Quantity);
            }
        }

        public decimal SubtotalBeforeTax
        {
            get
            {
                return this.SaleOrderItems.Sum(x => x.SubtotalBeforeTax);
            }
        }
        public decimal Discount
        {
            get
            {
                // Reported on its own; GrandTotal below does not subtract it.
                return this.SaleOrderItems.Sum(x => x.Discount);
            }
        }
        public decimal SaleTax
        {
            get
            {
                return this.SaleOrderItems.Sum(x => x.SaleTax);
            }
        }
        public decimal Tips
        {
            get
            {
                return this.SaleOrderItems.Sum(x => x.Tip);
            }
        }
        public decimal GratuityPaid
        {
            get
            {
                return Payments.Sum(x => x.Gratuity);
            }
        }
        /// <summary>
        /// Stored and set by callers, unlike Surcharge, which is summed from Payments.
        /// </summary>
        public decimal Cashback { get; set; }
        public decimal Surcharge
        {
            get
            {
                return Payments.Sum(x => x.Surcharge);
            }
        }
        public decimal GrandTotal
        {
            get
            {
                // Takes whichever is larger, the item tips or the gratuity recorded on payments,
                // so the tip enters the total once.
                var tip = Tips > GratuityPaid ? Tips : GratuityPaid;
                // E.g. SubtotalBeforeTax 100, SaleTax 8, Tips 10, GratuityPaid 15, Cashback 20 and
                // Surcharge 3 give 100 + 8 + 15 + 20 + 3 = 146.
                return this.SubtotalBeforeTax + this.SaleTax + tip + this.Cashback + Surcharge;
            }
        }
        /// <summary>
        /// PaidAmount is set from outside rather than summed from Payments. An overpayment makes
        /// this negative, e.g. 146 - 150 = -4.
        /// </summary>
        public decimal BalanceDue { get { return this.GrandTotal - this.PaidAmount; } }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns without raising when nobody has subscribed, since invoking a null event delegate
        /// would throw.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
