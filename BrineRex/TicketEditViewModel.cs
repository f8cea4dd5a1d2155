using System;
using System.Linq;
using BrineRex.DtoModels;

namespace BrineRex
{
    /// <summary>
    /// The ticket of TicketEditPage: TicketViewModel on the order passed in, plus the few members
    /// that page also uses.
    /// </summary>
    public class TicketEditViewModel : TicketViewModel
    {
        public Action ReturnToPrevPage;
        public SaleOrderDto _saleOrder;

        /// <summary>
        /// Makes the given order the current ticket, the way Tech3Page loads an order for editing.
        /// autoLogout is not used.
        /// </summary>
        public TicketEditViewModel(SaleOrderDto saleOrder, bool autoLogout)
        {
            _saleOrder = saleOrder;
            App.SaleOrder = saleOrder;
            App.SaleItemQuantity = saleOrder.SaleOrderItems.Sum(x => x.Quantity);
            UpdateCart();
        }

        internal void OnRefreshTicket()
        {
            OnRefreshTicket(null);
        }
    }
}
