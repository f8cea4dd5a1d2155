using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.DtoModels;

namespace BrineRex.Peripherals
{
    /// <summary>
    /// The text lines of a Star receipt for an order, laid out like the app's other receipts
    /// (PrinozoPrintService, InternalPrintService) but as plain text, with no ESC/POS codes, in as many
    /// columns as the paper holds: the paper size in dots over 12-dot characters, e.g. 32 on two-inch
    /// paper. Only English labels exist, so the language is not used.
    /// </summary>
    public class LocalizeReceipts
    {
        readonly SaleOrderDto saleOrder;
        readonly string receiptTitle;
        readonly PaymentDto payment;
        readonly int width;

        /// <summary>
        /// payment may be null; then the paid receipt has no payment part.
        /// </summary>
        public LocalizeReceipts(SaleOrderDto saleOrderDto, string receiptTitle, LanguageIndex language, PaperSizeIndex paperSize, PaymentDto payment)
        {
            saleOrder = saleOrderDto;
            this.receiptTitle = receiptTitle;
            this.payment = payment;
            width = (int)paperSize / 12;
        }

        public List<string> UnpaidTextReceiptLines()
        {
            var lines = OrderLines();
            lines.Add(Columns("Total due:", $"{saleOrder.BalanceDue:c}"));
            lines.Add(" ");
            if (!string.IsNullOrEmpty(App.PromoMessage))
                lines.Add(Center(App.PromoMessage));
            return lines;
        }

        public List<string> PaidTextReceiptLines()
        {
            var lines = OrderLines();
            if (saleOrder.Surcharge > 0)
                lines.Add(Columns("Non cash adj:", $"{saleOrder.Surcharge:c}"));
            lines.Add(Columns("Total:", $"{saleOrder.GrandTotal:c}"));
            if (payment != null)
            {
                lines.Add(" ");
                lines.Add("PAYMENT: " + payment.PaymentMethod?.ToUpper());
                lines.Add(Columns("Paid Amount:", $"{payment.Amount:c}"));
                if (payment.PaymentMethod?.ToUpper() == "CASH")
                {
                    lines.Add(Columns("Tender:", $"{payment.Tender:c}"));
                    lines.Add(Columns("Change:", $"{payment.Change:c}"));
                }
                else if (!string.IsNullOrEmpty(payment.Ref))
                {
                    lines.Add("Ref#: " + payment.Ref);
                }
                lines.Add("Cashier: " + payment.UserTrace);
            }
            lines.Add(" ");
            if (!string.IsNullOrEmpty(App.PromoMessage))
                lines.Add(Center(App.PromoMessage));
            lines.Add(Center($"Printed {DateTime.Now}"));
            return lines;
        }

        /// <summary>
        /// Business, title, order header, items and the amounts before the total.
        /// </summary>
        List<string> OrderLines()
        {
            var lines = new List<string>();
            lines.Add(Center(App.BusinessName ?? ""));
            if (!string.IsNullOrEmpty(App.BusinessAddress))
                lines.Add(Center(App.BusinessAddress));
            if (!string.IsNullOrEmpty(App.BusinessCityState))
                lines.Add(Center(App.BusinessCityState));
            if (!string.IsNullOrEmpty(App.BusinessPhone))
                lines.Add(Center(App.BusinessPhone));
            lines.Add(" ");
            lines.Add(Center(receiptTitle ?? ""));
            lines.Add($"Time: {saleOrder.OrderDate:MM/dd/yyyy hh:mm tt}");
            var shortTicketNo = !string.IsNullOrEmpty(saleOrder.ShortOrderNumber) ? saleOrder.ShortOrderNumber : saleOrder.LocalId.ToString();
            lines.Add("Order #: " + shortTicketNo);
            if (!string.IsNullOrEmpty(saleOrder.TableName))
                lines.Add("Table: " + saleOrder.TableName);
            var firstItemWithTechName = saleOrder.SaleOrderItems.FirstOrDefault(x => !string.IsNullOrEmpty(x.ProviderName));
            lines.Add("Server: " + (firstItemWithTechName != null ? firstItemWithTechName.ProviderName : saleOrder.CreatedBy));
            if (!string.IsNullOrEmpty(saleOrder.CustomerFullName))
                lines.Add("Customer: " + saleOrder.CustomerFullName);
            if (!string.IsNullOrEmpty(saleOrder.Notes))
                lines.Add("Notes: " + saleOrder.Notes);
            lines.Add(" ");
            foreach (var item in saleOrder.SaleOrderItems)
            {
                // A whole quantity prints without decimals (2x), a fractional one as it is (1.5x).
                var quantity = item.Quantity % 1 > 0 ? item.Quantity.ToString() : ((int)item.Quantity).ToString();
                var nameLines = (item.NameNotes ?? "").Split('\n');
                lines.Add(Columns($"{quantity}x {nameLines[0]}", $"{item.SubtotalBeforeTax:c}"));
                foreach (var nameModifierLine in nameLines.Skip(1))
                    lines.Add("  " + nameModifierLine);
                if (item.Discount > 0)
                    lines.Add($"  ** saving {item.Discount:c}");
            }
            lines.Add(" ");
            lines.Add(Columns("Subtotal:", $"{saleOrder.SubtotalBeforeTax:c}"));
            if (saleOrder.Discount > 0)
                lines.Add(Columns("** You saved:", $"{saleOrder.Discount:c}"));
            lines.Add(Columns("Tax:", $"{saleOrder.SaleTax:c}"));
            if (saleOrder.Tips > 0)
                lines.Add(Columns("Tips:", $"{saleOrder.Tips:c}"));
            return lines;
        }

        /// <summary>
        /// Left text and a right-aligned amount on one line; text too long for both keeps one space
        /// before the amount and lets the printer wrap.
        /// </summary>
        string Columns(string left, string right)
        {
            return left.PadRight(Math.Max(width - right.Length, left.Length + 1)) + right;
        }

        string Center(string text)
        {
            return new string(' ', Math.Max(0, (width - text.Length) / 2)) + text;
        }
    }
}
