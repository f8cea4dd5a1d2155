using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// What the add-on page has chosen so far for one item: the added price and the chosen names.
    /// </summary>
    public class SaleOrderItemAddOn
    {
        public SaleOrderItemAddOn()
        {
            AddOnNameList = new List<string>();
        }
        public decimal AddOnValue { get; set; }
        public List<string> AddOnNameList { get; set; }
    }
}
