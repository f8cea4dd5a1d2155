/*
 * Looks up a sale order from the digits typed into an entry and opens a tip allocation page when
 * the view model returns an order with a positive Id, otherwise shows a toast. The view model
 * fetches the order from the API, setting IsBusy around the request and returning null on failure.
 */
using System;
using System.Net.Http;

using Xamarin.Forms;
namespace BrineRex
{
	
	
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SearchOrder : global::Xamarin.Forms.ContentPage
	{
		
		private BrineRex.Interfaces.IDeviceInfo deviceInfo;

		private SearchOrderViewModel vm;

		public SearchOrder()
		{
			deviceInfo = DependencyService.Get<BrineRex.Interfaces.IDeviceInfo>();
			vm = new SearchOrderViewModel();
			this.BindingContext = vm;
			this.InitializeComponent();
		}
			
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Focusing the entry on appearance lets the user type an order number straight away.
			orderNumberEntry.Focus();
		}

		private async void orderNumberEntry_Completed(object sender, EventArgs e)
		{
			var saleOrderid = Helpers.StringHelpers.GetDigitOnly(orderNumberEntry.Text);
			var order = await vm.GetOrderAsync(saleOrderid);
			// Null covers both a missing order and a failed request; a failure has already shown
			// its own toast, so two toasts appear.
			if (order!=null && order.Id>0)
			{
				await Navigation.PushAsync(new TipAllocationPage(order,true));
			}
			else
			{
				deviceInfo.ShortToast("Order not found.");
			}
		}
	}

	public class SearchOrderViewModel : BaseViewModel
	{
		private BrineRex.Interfaces.IDeviceInfo deviceInfo;
		public SearchOrderViewModel()
		{
			this.Title = "TIP MONEY ALLOCATION";
			this.deviceInfo = DependencyService.Get<BrineRex.Interfaces.IDeviceInfo>();
		}
	
		public async System.Threading.Tasks.Task<DtoModels.SaleOrderDto> GetOrderAsync(string orderNumber)
		{
			try
			{
				var api = new Helpers.PrinozoApi<DtoModels.SaleOrderDto>();
				IsBusy = true;
				var orders = await api.GetAsync($"saleorders?ordernumber={orderNumber}");
				// The catch block also clears IsBusy, because an exception from GetAsync skips
				// this line.
				IsBusy = false;
				if (orders != null)
				{
					return orders;
				}

				return null;
			}
			catch(Exception)
			{
				IsBusy = false;
				deviceInfo.ShortToast("Unable to load the specific sale order");
				return null;
			}
		}
	
	}
}
