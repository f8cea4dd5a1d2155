/*
 * Presents a sale order's line items so their tips can be adjusted, and sends the edited order
 * back to the server. The constructor copies the order's items into an observable list and seeds
 * the total from the order's Tips. The update command runs OnUpdateTips. It sends the order only
 * when the total equals Tips, then may print a tech receipt for salons, and reports every outcome
 * through DisplayUpdateResult.
 */
namespace BrineRex
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using Xamarin.Forms;
	using System.Runtime.CompilerServices;
	using System.Collections.ObjectModel;
	using BrineRex.DtoModels;
	using BrineRex.Helpers;
    using BrineRex.Payment;

    class TipAllocationViewModel : BaseViewModel
	{
		/// <summary>
		/// Must be assigned before the update command runs, because OnUpdateTips invokes it for
		/// every outcome without a null check.
		/// </summary>
		public Action<string> DisplayUpdateResult;
		public SaleOrderDto _saleOrder;

		public TipAllocationViewModel(SaleOrderDto saleOrder)
		{
			_saleOrder = saleOrder;
			Title = "ADJUST TIPS - #" + _saleOrder.OrderNumber;
			UpdateTipsCommand = new Command(async () => await OnUpdateTips());
			SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(_saleOrder.SaleOrderItems);
			TotalTipCollected = _saleOrder.Tips;
		}

		public void UpdateListView()
		{
			SaleOrderItems.Clear();
			// Assigning a new collection goes through the property setter, which raises a change
			// notification for the rebuilt list.
			SaleOrderItems = new ObservableCollection<SaleOrderItemDto>(_saleOrder.SaleOrderItems);
		}

		private async Task OnUpdateTips()
		{
			// For example, Tips 20.00 and a total of 20.00 proceeds, while a total of 19.50
			// reports a mismatch.
			if (TotalTipCollected == _saleOrder.Tips)
			{
				var api = new PrinozoApi<SaleOrderDto>();
				var result = await api.PutAsync("saleorders", _saleOrder);
				// Success is judged by the response text containing the order number.
				if (result.Contains(_saleOrder.OrderNumber))
				{
					if(App.BusinessType.ToUpper().Contains("SALON"))
					{
						if (App.PrintTechReceipt)
						{
							var saleOrderDetailApi = new PrinozoApi<SaleOrderDto>();
							var saleOrder = await saleOrderDetailApi.GetAsync($"saleorders/{_saleOrder.Id}");
							if (saleOrder != null)
							{
								// A receipt printer address with the merchant flag set takes
								// precedence over a Dejavoo Vega terminal.
								if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress) && App.PrintPRINOZOMerchantReceipt)
									await PrinozoPrintService.PrintTechOrder(App.ReceiptPrinterIpAddress, saleOrder, true);
								else if (App.TerminalType == PaymentTerminalType.Dejavoo_Vega)
									await DependencyService.Get<ICardPayment>().PrintTechReceipt(saleOrder);
							}
						}
					}
					DisplayUpdateResult("Updated");
				}
				else
				{
					DisplayUpdateResult("Update failed");
				}
			}
			else
			{
				DisplayUpdateResult("Total tip NOT match");
			}
		}


		public ObservableCollection<SaleOrderItemDto> SaleOrderItems
		{
			get { return saleOrderItems; }
			set { SetProperty(ref saleOrderItems, value); }
		}

		public SaleOrderItemDto SelectedSaleOrderItem
		{
			get { return selectedSaleOrderItem; }
			set
			{
				// Null is ignored, so clearing the selection keeps the previous item.
				if (value != null)
					SetProperty(ref selectedSaleOrderItem, value);
			}
		}

		public decimal TotalTipCollected
		{
			get { return totalTipCollected; }
			set { SetProperty(ref totalTipCollected, value); }
		}

		public Command UpdateTipsCommand { private set; get; }
		ObservableCollection<SaleOrderItemDto> saleOrderItems;
		SaleOrderItemDto selectedSaleOrderItem;
		decimal totalTipCollected;
	}
}
