using System;
using System.Linq;
using BrineRex.DtoModels;

namespace BrineRex
{
    /// <summary>
    /// The ticket of Ticket3Page: TicketViewModel plus the few members that page also uses.
    /// </summary>
    public class Ticket3ViewModel : TicketViewModel
    {
        public Action<SaleOrderDto> ChangeOrderInCart;
        public Action ReturnToRootPage;

        internal void OnRefreshTicket()
        {
            OnRefreshTicket(null);
        }

        /// <summary>
        /// Makes the given order the current ticket, the way Tech3Page and SelectPaymentMethodPage
        /// load an order for editing.
        /// </summary>
        internal void ChangeCart(SaleOrderDto saleOrder)
        {
            App.SaleOrder = saleOrder;
            App.SaleItemQuantity = saleOrder.SaleOrderItems.Sum(x => x.Quantity);
            UpdateCart();
        }
    }
}
