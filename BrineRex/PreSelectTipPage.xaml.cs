/*
 * Lets the user enter tip amounts for a sale order's items through a TipAllocationViewModel built
 * from that order. The constructor sets the view model's result callback, binds the view model,
 * loads the XAML and then shows an instruction alert. Each entry clears when focused and shows a
 * toast. On completion, a positive amount is shown as currency and anything else leaves the field
 * empty.
 */
using System;
using System.Collections.Generic;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PreSelectTipPage : ContentPage
	{
		private TipAllocationViewModel vm;
		private SaleOrderDto _saleOrder;
		IDeviceInfo deviceInfo;
		private bool _popToRoot;

		public PreSelectTipPage(SaleOrderDto saleOrder = default(SaleOrderDto), bool popToRoot = false)
		{
			deviceInfo = DependencyService.Get<IDeviceInfo>();

			_saleOrder = saleOrder;
			_popToRoot = popToRoot;

			vm = new TipAllocationViewModel(_saleOrder);
			// The page's handler is attached only when the view model has none of its own.
			if (vm.DisplayUpdateResult == null)
			{
				vm.DisplayUpdateResult = async (s) =>
				{
					// Any result containing "Updated" counts as success. Any other string becomes
					// the alert title.
					if (s.Contains("Updated"))
					{  
						await this.DisplayAlert("Tips Updated", "", "OK");
                        vm.ResetTipGridToBlank();						
						// The constructor's popToRoot flag chooses between returning to the root
						// page and going back one page.
						if (_popToRoot)
						{
							await Navigation.PopToRootAsync();
						}
						else{
							await Navigation.PopAsync();
						}
					}
					else{
						this.DisplayAlert(s, "Please try again", "OK");
						// Clearing ItemsSource before setting it again makes the list re-bind to
						// the view model's items.
						ticketListView.ItemsSource = default(List<SaleOrderItemDto>);
						ticketListView.ItemsSource = vm.SaleOrderItems;
					}
				};
			}
			BindingContext = vm;

			InitializeComponent();

            DisplayPopup();
        }

        async void DisplayPopup()
        {
			System.Threading.Thread.Sleep(500);
			await this.DisplayAlert("Choose Tip amounts", "Number in ( ) is minimum tip allowed on that service.", "OKAY");
		}

		void TipEntry_Focused(object sender, FocusEventArgs e)
		{
			((Entry)sender).Text = "";
			deviceInfo.ShortToast("Please hit ENTER when done to confirm ammount");
		}

        void ProviderEntry_Focused(object sender, FocusEventArgs e)
        {
			((Entry)sender).Text = "";
			deviceInfo.ShortToast("Please hit ENTER when done to confirm ammount");
        }

		void ProviderEntry_Completed(object sender, EventArgs e)
		{
			Entry entry = (Entry)sender;
			decimal tip;
			// TryParse leaves tip at 0 when parsing fails. So unreadable text, zero or a negative
			// value all clear the field, while "5" becomes "$5.00" in a US culture.
			decimal.TryParse(entry.Text, out tip);
			if (tip > 0)
			{ 
				entry.Text = tip.ToString("c");
			}
			else { entry.Text = default(string); }

			// Only provider entries refresh the list view. Tip entries only reformat their own
			// text.
			vm.UpdateListView();
		}

		void TipEntry_Completed(object sender, EventArgs e)
		{
			Entry entry = (Entry)sender;
			decimal tip;
			decimal.TryParse(entry.Text, out tip);
			if (tip > 0)
			{
				entry.Text = tip.ToString("c");
			}
			else { entry.Text = default(string); }
		}

	}
}
