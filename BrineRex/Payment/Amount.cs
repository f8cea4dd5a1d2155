/*
 * Holds the money parts of a payment as separate decimal properties, each zero until set.
 */
using System.Xml.Serialization;
namespace BrineRex.Payment
{
    public class Amount
    {
        public decimal Purchase { get; set; }
        public decimal Authorize { get; set; }
        public decimal Gratuity { get; set; }
        public decimal CashBack { get; set; }
        public decimal Surcharge { get; set; }
    }
}
