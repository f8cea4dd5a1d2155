using System;
using BrineRex.DtoModels;

namespace BrineRex
{
    /// <summary>
    /// The ticket of CategoryCloud: MTicketViewModel plus the few members that page also uses.
    /// </summary>
    public class CategoryCloudViewModel : MTicketViewModel
    {
        public Action UpdateTitle;
        public Action<SaleOrderItemDto> DisplayPricePrompt;

        /// <summary>
        /// False in the kiosk functions, which get no toolbar, tables, discount or extra payment
        /// buttons; the same test CategoryViewModel uses before it lets a table be picked.
        /// </summary>
        public bool IsPOS => !App.AppFunction.ToUpper().Contains("KIOSK");
    }
}
