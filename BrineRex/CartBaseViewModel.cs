/*
 * Holds cart figures for display by copying quantity, tax, subtotal and grand total from the
 * app-wide sale order. The constructor calls UpdateCart once so a new view model starts current,
 * and subclasses may override it.
 */
namespace BrineRex
{
	public class CartBaseViewModel : BaseViewModel
	{
		private decimal cartQuantity;
		private decimal cartSubTotal;
		private decimal cartSaleTax;
		private decimal cartGrandTotal;

		public CartBaseViewModel()
		{
			UpdateCart();
		}

		/// <summary>
		/// Call this again after the app-wide order changes, because the copied values don't
		/// refresh on their own.
		/// </summary>
		public virtual void UpdateCart()
        {
			CartQuantity = App.SaleItemQuantity;
			CartSaleTax = App.SaleOrder.SaleTax;
			CartSubTotal = App.SaleOrder.SubtotalBeforeTax;
			CartGrandTotal = App.SaleOrder.GrandTotal;
		}

		public decimal CartQuantity
		{
			get { return cartQuantity; }
			set
			{
				SetProperty(ref cartQuantity, value);
			}
		}

		public decimal CartSubTotal
		{
			get { return cartSubTotal; }
			set
			{
				SetProperty(ref cartSubTotal, value);
			}
		}

		public decimal CartSaleTax
		{
			get { return cartSaleTax; }
			set
			{
				SetProperty(ref cartSaleTax, value);
			}
		}

		public decimal CartGrandTotal
		{
			get { return cartGrandTotal; }
			set
			{
				SetProperty(ref cartGrandTotal, value);
			}
		}
	}
}
